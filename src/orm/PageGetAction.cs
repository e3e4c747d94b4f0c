/*
 * Maps table SYS_PAGE_GETACTION on connection VISDB through the OTable and OField attributes. Each
 * row has an auto key Pid, a searchable sstr flagged IsRepeat = false, a Name, a GAction string
 * and an IfUse flag.
 */
using System;
using SelveZa.db;

namespace SelveZa.orm
{
    /// <summary>
    /// DelBz names ifuse, the IfUse column's name in lower case, and AutoCreate is set.
    /// </summary>
    [SelveZa.db.OTable(TableName = "SYS_PAGE_GETACTION", DelBz = "ifuse", AutoCreate = true, CName = "页面跳转处理", DbConn = "VISDB")]
    public class PageGetAction
    {
        /// <summary>
        /// 主键
        /// </summary>

        [SelveZa.db.OField(IsKey = true, Name = "Key", IType = SelveZa.db.FiledInputType.Hidden, DefValue = "{auto}")]
        public Int32 Pid { get; set; }


        [SelveZa.db.OField(Name = "开头匹配", Length = 200, IType = SelveZa.db.FiledInputType.TextBox, IsRepeat = false, IsSearch = true)]
        public String sstr { get; set; }

        [SelveZa.db.OField(Name = "名称", Length = 500, IType = SelveZa.db.FiledInputType.TextBox)]
        public String Name { get; set; }

        [SelveZa.db.OField(Name = "Action", Length = 500, IType = SelveZa.db.FiledInputType.TextBox)]
        public String GAction { get; set; }
        /// <summary>
        /// 是否使用
        /// </summary>

        [SelveZa.db.OField(Name = "是否使用", DefValue = "1")]
        public Boolean IfUse { get; set; }
    }
}
