using System;
using SelveZa.db;

namespace SelveZa.valdevel.orm
{
    /// <summary>
    /// 发送记录
    /// </summary>
    [OTable(TableName = "DXSENDINFO", CName = "短信发送记录",DbConn = "DbDefault", AutoCreate = true)]
    public class DxSendInfo
    {
        /// <summary>
        /// 短信ID
        /// </summary>
        [OField(IsKey = true, Name = "编码",IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string sendId { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        [OField(Name = "电话号码")]
        public string tel { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        [OField(Name = "发送时间", IType = FiledInputType.DateTime)]
        public DateTime sendDate { get; set; }
        /// <summary>
        /// 发送IP
        /// </summary>
        [OField(Name = "发送IP")]
        public string sendIp { get; set; }
        /// <summary>
        /// 发送内容
        /// </summary>
        [OField(Name = "发送内容")]
        public string Content { get; set; }
        /// <summary>
        /// 平台ID
        /// </summary>
        [OField(Name = "平台ID")]
        public int Sid { get; set; }
    }

    /// <summary>
    /// 短信上行
    /// </summary>
    [OTable(TableName = "DXSENDUP", CName = "短信上行",DbConn = "DbDefault", AutoCreate = true,Level = OrmLevel.Pt)]
    public class DxSendUp
    {
        /// <summary>
        /// 短信ID
        /// </summary>
        [OField(IsKey = true, Name = "编码", IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string upId { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        [OField(Name = "电话号码")]
        public string tel { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        [OField(Name = "发送时间")]
        public DateTime sendDate { get; set; }
        /// <summary>
        /// 发送IP
        /// </summary>
        [OField(Name = "发送IP")]
        public string sendIp { get; set; }
        /// <summary>
        /// 发送内容
        /// </summary>
        [OField(Name = "发送内容")]
        public string Content { get; set; }
        /// <summary>
        /// 附加参数
        /// </summary>
        [OField(Name = "参数", Length = 1500)]
        public string UParam { get; set; }
        /// <summary>
        /// 处理类
        /// </summary>
        [OField(Name = "处理类", Length = 500)]
        public string UClassName { get; set; }
        /// <summary>
        /// 数据连接
        /// </summary>
        [OField(Name = "数据连接", Length = 500)]
        public string DbConn { get; set; }
        /// <summary>
        /// 处理状态
        /// </summary>
        [OField(Name = "状态", Length = 2,ItemStr = "1,创建中;2,已处理;3,出错")]
        public int Status { get; set; }
        /// <summary>
        /// 处理结果
        /// </summary>
        [OField(Name = "处理结果", Length = 1500)]
        public string RunMsg { get; set; }
        /// <summary>
        /// 所属机构
        /// </summary>
        [OField(Name = "所属平台机构", DefValue = "{sorgcode}")]
        public int OrgCode { get; set; }
        /// <summary>
        /// 运行时间
        /// </summary>
        [OField(Name = "运行时间", DefValue = "{Now}")]
        public DateTime runDate { get; set; }
    }

    /// <summary>
    /// 短信配置
    /// </summary>
    [OTable(TableName = "DX_CONFIG",CName = "短信配置",DbConn = "VISDB", AutoCreate = true)]
    public class DxSendConfig
    {
        /// <summary>
        /// 机构ID
        /// </summary>
        [OField(IsKey = true, Name = "编码",IType = FiledInputType.Hidden, DefValue = "{OrgCode}")]
        public int Orgcode { get; set; }
        /// <summary>
        /// 账户名
        /// </summary>
        [OField(IsKey = true, Name = "帐号", IType = FiledInputType.TextBox)]
        public string Account { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [OField(Name = "名称", IType = FiledInputType.TextBox)]
        public string Name { get; set; }
        /// <summary>
        /// 秘钥
        /// </summary>
        [OField(Name = "密钥", IType = FiledInputType.TextBox)]
        public string AuthKey { get; set; }
        /// <summary>
        /// 发送通道
        /// </summary>
        [OField(Name = "通道", IType = FiledInputType.TextBox)]
        public string Cgid { get; set; }
        /// <summary>
        /// 主电话号码
        /// </summary>
        [OField(Name = "主电话", IType = FiledInputType.TextBox)]
        public string MainTel { get; set; }
        /// <summary>
        /// 短信模板
        /// </summary>
        [OField(Name = "模板", IType = FiledInputType.TextBox)]
        public string SendTemp { get; set; }
        /// <summary>
        /// 短信标识
        /// </summary>
        [OField(Name = "标志", IType = FiledInputType.TextBox)]
        public string Stag { get; set; }
        /// <summary>
        /// 接口地址
        /// </summary>
        [OField(Name = "接口地址", IType = FiledInputType.TextBox)]
        public string Url { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [OField(Name = "类型", IType = FiledInputType.SelectComBox, ItemStr = "dxw,中国短信网;md,MD;reqget,HTTP;jxt,集信通;inc,接口")]
        public string JkType { get; set; }
        /// <summary>
        /// 参数
        /// </summary>
        [OField(Name = "参数", IType = FiledInputType.TextBox)]
        public string Params { get; set; }
        /// <summary>
        /// 是否营销
        /// </summary>
        [OField(Name = "是否营销",IType = FiledInputType.ISNO,DefValue = "0")]
        public bool IfYx { get; set; }
        /// <summary>
        /// 是否使用
        /// </summary>
        [OField(Name = "是否使用", IType = FiledInputType.ISNO,DefValue = "1")]
        public bool IfUse { get; set; }
    }

    /// <summary>
    /// 短信子账号配置
    /// </summary>
    [OTable(TableName = "DX_CONFIG_CHILD", CName = "短信子账号配置", DbConn = "VISDB", AutoCreate = true)]
    public class DxSendChildConfig
    {
        /// <summary>
        /// 机构ID
        /// </summary>
        [OField(IsKey = true, Name = "编码", IType = FiledInputType.Hidden, DefValue = "{OrgCode}")]
        public int Orgcode { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [OField(Name = "类型",IsKey = true,IType = FiledInputType.Hidden)]
        public string JkType { get; set; }
        /// <summary>
        /// 标志
        /// </summary>
        [OField(Name = "标识", IsKey = true, IType = FiledInputType.TextBox)]
        public string AcTag { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [OField(Name = "名称", IType = FiledInputType.TextBox)]
        public string CName { get; set; }
        /// <summary>
        /// 帐号
        /// </summary>
        [OField(Name = "帐号", IType = FiledInputType.TextBox)]
        public string Account { get; set; }
        /// <summary>
        /// 密钥
        /// </summary>
        [OField(Name = "密钥", IType = FiledInputType.TextBox)]
        public string AuthKey { get; set; }
        /// <summary>
        /// 发送通道
        /// </summary>
        [OField(Name = "通道", IType = FiledInputType.TextBox)]
        public string Cgid { get; set; }
    }
}
