/*
 * Serializable property bag for a logged-in user: account, names, organisation, department, area,
 * login and session ids, login method, and two untyped bound objects.
 */
using System;

namespace SelveZa.orm
{
    /// <summary>
    /// 当前登录用户（存于会话 "SysAdmin_Login"，也以 JSON 传给 HSvr 客户端）
    /// </summary>
    [Serializable]
    public class LoginSys
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>姓名</summary>
        public string XName { get; set; }
        public int OrgCode { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// Without a value, for example in JSON that lacks the field, the type defaults to YB.
        /// </summary>
        public SysOrgType OrgType { get; set; } = SysOrgType.YB;
        /// <summary>上级机构</summary>
        public int POrgCode { get; set; }
        /// <summary>外部（平台）机构编码</summary>
        public string OOrgCode { get; set; }
        /// <summary>外部用户ID</summary>
        public string OUserId { get; set; }
        public int DeptId { get; set; }
        public string DeptName { get; set; }
        public string AreaCode { get; set; }
        public string AreaName { get; set; }
        /// <summary>本次登录标识（Sys_LoginLog/Sys_LoginSession）</summary>
        public string LoginId { get; set; }
        /// <summary>会话ID</summary>
        public string SessionId { get; set; }
        /// <summary>
        /// Defaults to Pwd, the zero value.
        /// </summary>
        public LoginLevel LoginLevel { get; set; }
        /// <summary>外部接口登录时绑定的对象</summary>
        public object OBind { get; set; }
        /// <summary>登录后处理接口（参数 1101/1102）返回的对象</summary>
        public object TBind { get; set; }
    }
}
