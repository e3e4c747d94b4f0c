/*
 * Declares one named status value within a group. Gid and Sid select the rows that
 * FlowInfoBase.StausList loads, and DName and DValue, both required, give the value's label and
 * its stored value.
 */
using System;
using SelveZa.db;

namespace SelveZa.flow
{
    [SelveZa.db.OTable(TableName = "$vis.SYS_VALDEVEL_STVALUE", CName = "状态数据", DbConn = "VISDB", AutoCreate = true)]
    public class StatusValue
    {
        [SelveZa.db.OField(IsKey = true, Name = "Id", InputType = "Hidden", DefValue="{guid}")]
        public String Id { get; set; }
        [SelveZa.db.OField(Name = "Gid", InputType = "Hidden")]
        public String Gid { get; set; }
        /// <summary>
        /// Defaults to the {Sid} token, the same token FlowInfo.Sid uses.
        /// </summary>
        [SelveZa.db.OField(Name = "Sid", DefValue = "{Sid}")]
        public Int32 Sid { get; set; }
        [SelveZa.db.OField(Name = "状态名称", InputType = "TextBox", IsNull = false)]
        public String DName { get; set; }
        [SelveZa.db.OField(Name = "状态值", InputType = "TextBox", IsNull = false)]
        public String DValue { get; set; }
        [SelveZa.db.OField(Name = "备注", InputType = "TextBox")]
        public String DRemark { get; set; }
      
    }
}
