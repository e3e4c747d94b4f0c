using System;
using SelveZa.db;
namespace SelveZa.valdevel
{
    /// <summary>
    /// DelBz names the IfUse column used for soft delete; DbConn selects the VISDB connection.
    /// </summary>
    [OTable(TableName = "SYS_Valdevel_Table_Kz", CName = "模型扩展", DbConn = "VISDB", DelBz = "Ifuse", AutoCreate = true)]
    public class YValdevelKzInfo
    {
        #region 属性

        /// <summary>
        /// 编码
        /// </summary>
        [OField(IsKey = true, Name = "PID", DefValue = "{Guid}", IsSearch = true, InputType = "Hidden")]
        public string Kid { get; set; }
        /// <summary>
        /// 扩展名称
        /// </summary>
        [OField(Name = "实体名称", InputType = "TextBox", IsNull = false, IsSearch = true, Length = 500)]
        public string KClassName { get; set; }
        /// <summary>
        /// 扩展名称
        /// </summary>
        [OField(Name = "名称", InputType = "TextBox", IsNull = false, IsSearch = true, Length = 500)]
        public string KzName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [OField(Name = "备注", InputType = "TextArea", Length = 8000)]
        public string Remark { get; set; }
        /// <summary>
        /// A bool edited through the ISNO control, which ValdevelManager maps to int by default.
        /// </summary>
        [OField(Name = "是否发布", IsLine = true, InputType = "ISNO")]
        public bool IfFb { get; set; }
        /// <summary>
        /// 扩展内容
        /// </summary>
        [OField(Name = "扩展代码", InputType = "TextArea", Length = 50000, Style = "height:600px;")]
        public string PContent { get; set; }
        /// <summary>
        /// 添加用户ID
        /// </summary>
        [OField(Name = "添加用户ID", DefValue = "{UserId}")]
        public string UserId { get; set; }
        /// <summary>
        /// 添加用户
        /// </summary>
        [OField(Name = "添加用户", DefValue = "{XName}")]
        public string XName { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        [OField(Name = "添加时间", DefValue = "{Now}")]
        public DateTime AddDate { get; set; }
        /// <summary>
        /// 删除标志
        /// </summary>
        [OField(DefValue = "1")]
        public int IfUse { get; set; }
        #endregion
    }
}
