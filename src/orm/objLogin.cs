/*
 * Maps the login tables on connection DbDefault, each with AutoCreate set. LoginLog records one
 * login with user, organisation, department, IP, login and logout times and client details,
 * ordered by LoginDate descending. LoginSession holds a guid-keyed session for a user, and
 * LoginSet holds settings for a client and user. RegSuccessInfo is an unmapped pair of login id
 * and password. These classes give InputType as strings where the other mapped classes use the
 * IType enum.
 */
using System;



namespace SelveZa.orm
{
    /// <summary>
    /// LoginId is the key and defaults to {Guid}, so ids are text rather than numbers; LoginTime is
    /// an Int32 kept apart from the two DateTime columns.
    /// </summary>
    [SelveZa.db.OTable(TableName = "Sys_LoginLog", CName = "登录信息", DbConn = "DbDefault", AutoCreate = true, Order = "LoginDate desc")]
	public class LoginLog
	{
        /// <summary>
        /// 主键
        /// </summary>

        [SelveZa.db.OField(DefValue = "{Guid}",IsKey=true,Name="ID",InputType="Hidden")]
        public String LoginId { get; set; }

        [SelveZa.db.OField(Name = "用户ID",  InputType = "TextBox")]
        public Int32 UserID { get; set; }

        [SelveZa.db.OField(Name="用户名",InputType="TextBox",IsSearch=true)]
        public String UserName { get; set; }
        [SelveZa.db.OField(Name = "用户姓名", InputType = "TextBox", IsSearch = true)]
        public String XName { get; set; }

        [SelveZa.db.OField(Name = "机构ID", InputType = "TextBox")]
        public Int32 OrgCode { get; set; }
        [SelveZa.db.OField(Name = "所属机构", InputType = "TextBox", IsSearch = true)]
        public String OrgName { get; set; }
        [SelveZa.db.OField(Name = "部门ID", InputType = "TextBox")]
        public Int32 DeptId { get; set; }
        [SelveZa.db.OField(Name = "所属部门", InputType = "TextBox")]
        public String DeptName { get; set; }

        /// <summary>
        /// Ip
        /// </summary>

        [SelveZa.db.OField(Name = "登录IP", InputType = "TextBox")]
        public String LoginIp { get; set; }
        /// <summary>
        /// 登录时间
        /// </summary>

        [SelveZa.db.OField(Name = "登录时间", InputType = "DateTime")]
        public DateTime LoginDate { get; set; }
        /// <summary>
        /// 退出时间
        /// </summary>
        [SelveZa.db.OField(Name = "退出时间", InputType = "DateTime")]
        public DateTime  OutDate { get; set; }
        /// <summary>
        /// 在线时长
        /// </summary>

        [SelveZa.db.OField(Name = "在线时长", InputType = "TextBox")]
        public Int32 LoginTime { get; set; }
        /// <summary>
        /// Osid and Os are text columns of length 500.
        /// </summary>
        [SelveZa.db.OField(Name = "在线时长", InputType = "TextBox",Length=500)]
        public String Osid { get; set; }
        [SelveZa.db.OField(Name = "在线时长", InputType = "TextBox", Length = 500)]
        public string Os { get; set; }
        [SelveZa.db.OField(Name = "客服端ID", InputType = "TextBox", Length = 500)]
        public String cilentid { get; set; }
        [SelveZa.db.OField(Name = "登录级别", Length = 1)]
        public Int32 LoginLevel { get; set; }
     
	}

    /// <summary>
    /// SessionCode is the guid key, SessionId holds up to 1000 characters, and LoginDate defaults
    /// to {Now}.
    /// </summary>
    [SelveZa.db.OTable(TableName = "Sys_LoginSession", CName = "登录会话",DbConn="DbDefault",AutoCreate=true)]
    public class LoginSession
    {


        /// <summary>
        /// 主键
        /// </summary>
        [SelveZa.db.OField(DefValue = "{Guid}", IsKey = true,Name="ID", InputType = "Hidden")]
        public string SessionCode { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        [SelveZa.db.OField(Name = "用户ID", InputType = "TextBox")]
        public int UserID { get; set; }
        [SelveZa.db.OField(Name = "用户名", InputType = "TextBox",Length=1000)]
        public string SessionId { get; set; }
        /// <summary>
        /// 登录时间
        /// </summary>
        [SelveZa.db.OField(Name = "登录时间", InputType = "TextBox", DefValue = "{Now}")]
        public DateTime LoginDate { get; set; }
        [SelveZa.db.OField(Name = "在线时长", InputType = "TextBox",Length=500)]
        public string Osid { get; set; }
    }

    /// <summary>
    /// Both clientid and UserID carry IsKey = true; SetDate defaults to {Now}.
    /// </summary>
    [SelveZa.db.OTable(TableName = "Sys_LoginSet", CName = "登录设置",DbConn="DbDefault",AutoCreate=true)]
    public class LoginSet
    {
        [SelveZa.db.OField( Name = "客服端ID", IsKey = true, InputType = "TextBox",Length=100)]
        public string clientid { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        [SelveZa.db.OField(Name = "用户ID", IsKey = true, InputType = "TextBox")]
        public int UserID { get; set; }

        [SelveZa.db.OField(Name = "设置时间", InputType = "TextBox", DefValue = "{Now}")]
        public DateTime SetDate { get; set; }
        /// <summary>
        /// MmDay carries no OField attribute, unlike the other columns of this class.
        /// </summary>
        public int MmDay { get; set; }
    }

    /// <summary>
    /// Not mapped to a table: it only carries a login id and a password string.
    /// </summary>
    public class RegSuccessInfo
    {
        public string LoginId { get; set; }
        public string Pwd { get; set; }
    }

}
