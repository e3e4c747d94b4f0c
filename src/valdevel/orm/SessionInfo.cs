/*
 * Declares SessionInfo, a record whose OTable settings name table SYS_SESSION on connection VISDB
 * and hold one string Svalue of up to 2000 characters per Sessionid and Skey. Both of those are
 * marked IsKey, so the key is the pair of them. Gqdate and Adddate default to the {Now} token, and
 * Ipaddress defaults to {IP}.
 */
using System;
using SelveZa.db;

namespace SelveZa.valdevel.orm
{
    /// 系统session信息变
    [OTable(TableName = "SYS_SESSION", CName = "部门", DbConn = "VISDB", AutoCreate = true)]
    public class SessionInfo
    {
        [OField(IsKey = true, Name = "Sessionid", InputType = "TextBox")]
        public string Sessionid { get; set; }

        [OField(IsKey = true, Name = "Skey", InputType = "TextBox")]
        public string Skey { get; set; }

        [OField(Name = "Svalue", InputType = "TextBox", Length = 2000)]
        public string Svalue { get; set; }

        [OField(Name = "Stype", InputType = "TextBox")]
        public int Stype { get; set; }

        [OField(Name = "Gqdate", DefValue = "{Now}")]
        public DateTime Gqdate { get; set; }

        [OField(Name = "Ipaddress", DefValue = "{IP}")]
        public string Ipaddress { get; set; }

        [OField(Name = "Adddate", DefValue = "{Now}")]
        public DateTime Adddate { get; set; }
    }
}
