using System;
using SelveZa.db;

namespace SelveZa.valdevel.orm
{
    /* * 动态类定义表 * 需要创建这个类才能创建一个动态类 */
    [OTable(TableName = "SYS_Valdevel_Class", CName = "动态类", Level = OrmLevel.Sys,DbConn = "VISDB", AutoCreate = true, DelBz = "ifuse")]
    public class ValdevelClass
    {
        /// <summary>
        /// 编码
        /// </summary>
        [OField(IsKey = true, IsSearch = true, Name = "编码", IType = FiledInputType.TextBox)]
        public string dcode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [OField(Name = "名称", IsSearch = true, IType = FiledInputType.TextBox)]
        public string dname { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [OField(Name = "备注", IType = FiledInputType.TextArea, Length = 2000)]
        public string remark { get; set; }
        /// <summary>
        /// 数据连接
        /// </summary>
        [OField(Name = "所属连接", IType = FiledInputType.TextBox, IsLine = true)]
        public string dbconn { get; set; }
        /// <summary>
        /// 树配置
        /// </summary>
        [OField(Name = "树配置", IType = FiledInputType.TextBox, IsLine = true)]
        public string treecoinfg { get; set; }
        /// <summary>
        /// 删除标记
        /// </summary>
        [OField(Name = "删除标志", IType = FiledInputType.TextBox, Length = 1000)]
        public string deftag { get; set; }
        /// <summary>
        /// 状态标记
        /// </summary>
        [OField(Name = "状态标志", IType = FiledInputType.TextBox, Length = 1000)]
        public string statag { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        [OField(Name = "排序", IType = FiledInputType.TextBox, Length = 1000)]
        public string porder { get; set; }
        /// <summary>
        /// 特殊字段
        /// </summary>
        [OField(Name = "文本属性", IType = FiledInputType.TextBox)]
        public string TextFiled { get; set; }
        /// <summary>
        /// 属性定义 (SelveZa.db.Valdevel.ValdevelTableField/json串)
        /// </summary>
        [OField(Name = "属性配置", IType = FiledInputType.Hidden, Length = 5000)]
        public string fcontent { get; set; }
        /// <summary>
        /// 平台ID
        /// </summary>
        [OField(Name = "所属平台", DefValue = "{Sid}")]
        public int Sid { get; set; }
        /// <summary>
        /// 机构代码
        /// </summary>
        [OField(Name = "所属机构", DefValue = "{OrgCode}")]
        public int OrgCode { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        [OField(Name = "添加用户ID", DefValue = "{UserId}")]
        public string UserId { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        [OField(Name = "添加用户", DefValue = "{XName}")]
        public string XName { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        [OField(Name = "添加时间", DefValue = "{Now}")]
        public DateTime addDate { get; set; }
        /// <summary>
        /// 是否使用
        /// </summary>
        [OField(Name = "添加时间", DefValue = "1")]
        public bool ifuse { get; set; }
    }
}
