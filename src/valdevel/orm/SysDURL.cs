/*
 * Declares SysDurl, a record for table Sys_Valdevel_DURL on VISDB. It pairs an address code UCode
 * with a URL UUrl of up to 1000 characters, and adds an added date and an expiry date.
 */
using System;
using SelveZa.db;

namespace SelveZa.valdevel.orm
{
    [OTable(TableName = "Sys_Valdevel_DURL", CName = "短地址", DbConn = "VISDB", AutoCreate = true, Level = OrmLevel.Sys)]
    public class SysDurl
    {
        /// <summary>
        /// DUID defaults to the {guid} token. UCode and UUrl are the only fields marked IsNull =
        /// false.
        /// </summary>
        [OField(IsKey = true, Name = "服务编码", DefValue = "{guid}")]
        public string DUID { get; set; }

        [OField(Name = "地址编码", IType = FiledInputType.TextBox, IsNull = false)]
        public string UCode { get; set; }

        [OField(Name = "地址", IType = FiledInputType.TextBox, IsNull = false, Length = 1000)]
        public string UUrl { get; set; }

        [OField(Name = "添加时间")]
        public DateTime AddDate { get; set; }
        [OField(Name = "过期时间", IType = FiledInputType.DateTime)]
        public DateTime GqDate { get; set; }

    }
}
