/*
 * Declares the ORM mapping for a dynamic property category, stored in SYS_Valdevel_ProClass. Each
 * category points to a ValdevelProType through Code and records who added it and when.
 */
using System;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.action;

namespace SelveZa.valdevel.orm
{
    /// <summary>
    /// 动态属性分类
    /// </summary>
    [OTable(TableName = "SYS_Valdevel_ProClass", CName = "动态属性分类", Level = OrmLevel.Sys, DbConn = "VISDB", AutoCreate = true)]
    public class ValdevelProClass
    {
        /// <summary>
        /// The key is declared with the {guid} default placeholder and a hidden input.
        /// </summary>
        [OField(IsKey = true, Name = "ID", InputType = "Hidden", DefValue = "{guid}")]
        public string Cid { get; set; }

        /// <summary>
        /// Choices come from ValdevelProType rows filtered by Sid against {sysid}, so Code holds a
        /// ValdevelProType.Code value.
        /// </summary>
        [OField(Name = "所属类", IsNull = false, IType = FiledInputType.SelectComBox, ItemStr = "orm=SelveZa.valdevel.orm.ValdevelProType&where=Sid={sysid}")]
        public string Code { get; set; }

        [OField(Name = "名称", IType = FiledInputType.TextBox, IsNull = false, IsSearch = true, IsShow = true)]
        public string CName { get; set; }

        [OField(Name = "说明", IType = FiledInputType.TextArea, Length = 500)]
        public string CRemark { get; set; }

        [OField(Name = "添加用户ID", DefValue = "{UserId}", IsShow = true)]
        public string UserId { get; set; }

        [OField(Name = "添加用户", DefValue = "{XName}", IsShow = true)]
        public string XName { get; set; }

        [OField(Name = "添加时间", DefValue = "{Now}", IsShow = true)]
        public DateTime AddDate { get; set; }
    }
}
