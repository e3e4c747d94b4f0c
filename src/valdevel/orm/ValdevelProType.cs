/*
 * Declares the ORM mapping for dynamic property types in SYS_Valdevel_ProType, the rows that
 * ValdevelProClass.Code is chosen from. Each type is keyed by a Code with the {guid} default and
 * is tagged with a platform Sid.
 */
using System;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.action;

namespace SelveZa.valdevel.orm
{
    /// <summary>
    /// (动态属性)分类
    /// </summary>
    [OTable(TableName = "SYS_Valdevel_ProType", CName = "动态属性", Level = OrmLevel.Sys, DbConn = "VISDB", AutoCreate = true,TreeConfig = "Code,0,Name")]
    public class ValdevelProType
    {
        [OField(IsKey = true, Name = "编码", IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string Code { get; set; }

        [OField(Name = "名称", IType = FiledInputType.TextBox, IsNull = false, IsSearch = true, IsShow = true)]
        public string Name { get; set; }

        [OField(Name = "说明", IType = FiledInputType.TextArea, Length = 500)]
        public string Remark { get; set; }

        [OField(Name = "添加用户ID", DefValue = "{UserId}", IsShow = true)]
        public string UserId { get; set; }

        [OField(Name = "添加用户", DefValue = "{XName}", IsShow = true)]
        public string XName { get; set; }

        [OField(Name = "添加时间", DefValue = "{Now}", IsShow = true)]
        public DateTime AddDate { get; set; }

        /// <summary>
        /// ValdevelProClass lists types by matching this Sid against {sysid}, so a type with the
        /// wrong Sid is not offered there.
        /// </summary>
        [OField(Name = "平台ID", DefValue = "{sid}")]
        public int Sid { get; set; }
    }
}
