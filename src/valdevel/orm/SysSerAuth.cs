/*
 * Declares SerAuth, keyed by ServiceCode. It holds a name, an access password, the accessible
 * classes, an enabled flag defaulting to "1", and parameter and IP check strings of up to 500
 * characters. AuthLog, keyed by lid with the {guid} token, records a ServiceCode, SName, OptClass
 * and OptDate. Both carry OTable settings for VISDB at Level Sys.
 */
using System;
using SelveZa.db;

namespace SelveZa.valdevel.orm
{
    /// 数据服务授权清单表
    [OTable(TableName = "Sys_Valdevel_SerAuth", CName = "业务授权", DbConn = "VISDB", AutoCreate = true, Level = OrmLevel.Sys)]
    public class SerAuth
    {
        /// 服务编码
        [OField(IsKey = true, Name = "服务编码", IType = FiledInputType.TextBox, IsNull = false)]
        public string ServiceCode { get; set; }
        /// 名称
        [OField(Name = "名称", IType = FiledInputType.TextBox, IsNull = false)]
        public string SName { get; set; }
        /// 访问密码
        [OField(Name = "密码", IType = FiledInputType.TextBox, IsNull = false)]
        public string Pwd { get; set; }
        /// 说明
        [OField(Name = "说明", IType = FiledInputType.MapSelect)]
        public string Remark { get; set; }
        /// 可访问的类
        [OField(Name = "可访问接口", IType = FiledInputType.TextArea)]
        public string ServiceClass { get; set; }
        /// 是否启用/状态是否正常
        [OField(Name = "是否启用", IType = FiledInputType.ISNO, DefValue = "1")]
        public bool ifQy { get; set; }
        /// <summary>
        /// 参数验证
        /// </summary>
        [OField(Name = "参数验证", IType = FiledInputType.TextBox, Length = 500)]
        public string ParamYz { get; set; }
        /// <summary>
        /// IP地址验证
        /// </summary>
        [OField(Name = "Ip地址验证", IType = FiledInputType.TextBox, Length = 500)]
        public string IpYz { get; set; }
    }

    /// <summary>
    /// The Order setting names OptDate descending, and OptDate defaults to the {Now} token.
    /// </summary>
    [OTable(TableName = "Sys_Valdevel_Auth_Log", CName = "授权接口访问日志", DbConn = "VISDB", AutoCreate = true, Level = OrmLevel.Sys, Order = "OptDate desc")]
    public class AuthLog
    {

        [OField(IsKey = true, Name = "服务编码", DefValue = "{guid}")]
        public string lid { get; set; }

        /// 服务编码
        [OField(Name = "服务编码", IType = FiledInputType.TextBox, IsNull = false)]
        public string ServiceCode { get; set; }
        /// 名称
        [OField(Name = "名称", IType = FiledInputType.TextBox, IsNull = false)]
        public string SName { get; set; }
        /// 访问接口
        [OField(Name = "访问接口", IType = FiledInputType.TextArea)]
        public string OptClass { get; set; }
        [OField(Name = "访问时间", IType = FiledInputType.DateTime, DefValue = "{Now}")]
        public DateTime OptDate { get; set; }
    }


    /// <summary>
    /// AuthInfo has no OTable or OField attributes, unlike the other two classes here, and contains
    /// no logic. It only groups signInfo, serviceCode, requestNo and ClassName as strings.
    /// </summary>
    public class AuthInfo
    {
        public string signInfo { get; set; }

        public string serviceCode { get; set; }

        public string requestNo { get; set; }

        public string ClassName { get; set; }

    }

}
