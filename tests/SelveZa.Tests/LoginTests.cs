/*
 * Drives LoginAction and related actions in process. Browser fakes one ASP.NET request per call,
 * keeping cookies and an in-process session across calls. Data for platform 905 (host i5.login) is
 * seeded once. The tests cover password login with an image code, its log and session rows, later
 * actions seeing the user, logout, and login by id and osid or by client IP. They also cover
 * organisation switching, client cookie helpers, and api logins made by server code in LoginProbe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using SelveZa.action;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.valdevel;
using SelveZa.valdevel.orm;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>Server code that logs in through LoginAction's static calls, and a later action.</summary>
    public class LoginProbe : BaseAction
    {
        public override bool IsValidRight(string Method) { return false; }
        /// <summary>
        /// OrgCode, UserId and DeptId are read from the request parameters that BaseAction fills
        /// for the logged-in user.
        /// </summary>
        public string Seen() { return User.UserName + "|" + Param["OrgCode"] + "|" + Param["UserId"] + "|" + Param["DeptId"]; }
        /// <summary>
        /// Passes "x" and two nulls for the remaining arguments of the api login.
        /// </summary>
        public LoginSys Other(int userid, int orgcode, int deptid, string username) { return LoginAction.LoginByOtherApi(ormDao, userid, orgcode, deptid, username, "x", null, null); }
        public LoginSys Com() { return LoginAction.LoginByComOtherApi(ormDao, "i5com", "ou1", "xn", "oo1", "on", "ac", "an"); }
    }

    /// <summary>A browser on host Host (i5.login, platform sid 905, unless set): its cookies and ASP.NET session carry over between requests.</summary>
    public class Browser
    {
        /// <summary>
        /// Supplies the browser's cookie header and host name to ASP.NET; all other headers come
        /// from the base request.
        /// </summary>
        class Req : SimpleWorkerRequest
        {
            readonly string cookie, host;
            /// <summary>
            /// Uses app path "/" and the test directory as the physical root, with an empty query,
            /// and writes the response to a throwaway StringWriter.
            /// </summary>
            public Req(string cookie, string host) : base("/", AppDomain.CurrentDomain.BaseDirectory, "default.aspx", "", new StringWriter()) { this.cookie = cookie; this.host = host; }
            public override string MapPath(string p) { return AppDomain.CurrentDomain.BaseDirectory + p; }
            public override string GetServerName() { return host; }
            public override string GetKnownRequestHeader(int i) { return i == HeaderCookie ? cookie : base.GetKnownRequestHeader(i); }
        }
        public string Host = "i5.login";
        /// <summary>
        /// Session and Sid persist across calls; assigning new ones simulates a new ASP.NET session
        /// while the cookies are kept.
        /// </summary>
        public SessionStateItemCollection Session = new SessionStateItemCollection();
        public string Sid = Guid.NewGuid().ToString("N");
        public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();

        public object Run(string opt, params object[] kv) { return On("SelveZa.action.LoginAction", opt, kv); }
        /// <summary>
        /// Each call builds a fresh HttpContext with a cookie header formed from Cookies. It
        /// attaches the same session (20-minute timeout, cookie mode, InProc) and makes that
        /// context current while Act.Run handles the class, method and key/value pairs.
        /// </summary>
        public object On(string cls, string opt, params object[] kv)
        {
            HttpContext c = new HttpContext(new Req(string.Join("; ", Cookies.Select(k => k.Key + "=" + k.Value)), Host));
            SessionStateUtility.AddHttpSessionStateToContext(c, new HttpSessionStateContainer(Sid, Session, new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = c;
            try { return Act.Run(cls, opt, kv); }
            finally
            {
                // Runs even when the action throws. Response cookies overwrite same-named ones, so
                // later requests send them back.
                foreach (string k in c.Response.Cookies.AllKeys) Cookies[k] = c.Response.Cookies[k].Value;
                HttpContext.Current = null;
            }
        }
        public LoginSys Login(string user, params object[] kv)
        {
            // Extra key/value pairs go after the fixed user name, password "i5pw" and OS "t".
            return (LoginSys)Run("Login", new object[] { "username", user, "password", "i5pw", "OS", "t" }.Concat(kv).ToArray());
        }
    }

    public class LoginTests : HostTest
    {
        static bool seeded;
        // Seeds once, after HostTest's static set-up (a static constructor here would run before it).
        public LoginTests()
        {
            if (seeded) return;
            seeded = true;
            AppDomain.CurrentDomain.SetData(".appVPath", "/"); // HttpCookie reads web configuration through it
            foreach (Type t in new[] { typeof(LoginSet) })
                ObjectManager.GetMemberMappings(t);
            using (Dao v = new Dao("VISDB"))
            {
                v.En("delete from SYS_EP_SYSCONFIG where kid=?", 90500);
                v.En("insert into SYS_EP_SYSCONFIG (kid,sid,url,sysname,orgcode) values (?,?,?,?,?)", 90500, 905, "i5.login", "i5", 905001);
            }
            using (Dao d = new Dao("DbDefault"))
            {
                // Sessions are removed first because their ids are looked up through Sys_LoginLog
                // rows, which are deleted next.
                d.En("delete from Sys_LoginSession where SessionId in (select LoginId from Sys_LoginLog where UserName like ? or UserID in (?,?))", "i5%", 905101, 905102);
                d.En("delete from Sys_LoginLog where UserName like ? or UserID in (?,?)", "i5%", 905101, 905102);
                d.En("delete from Sys_LoginSet where UserID in (?,?)", 905101, 905102);
                d.En("delete from DEPARTMENT where Orgcode in (?,?)", 905001, 905002);
                // 905001 is the platform (Deptype 4, no area); 905002 is the organisation with
                // area "i5a".
                d.En("insert into DEPARTMENT (Orgcode,Orgname,Deptype,Sid,Ifuse,AreaCode,AreaName) values (?,?,?,?,?,?,?),(?,?,?,?,?,?,?)",
                    905001, "I5平台", 4, 905, 1, "", "", 905002, "I5机构", 1, 905, 1, "i5a", "I5区");
                d.En("delete from DEPARTMENT_DEP where Depid=?", 905011);
                d.En("insert into DEPARTMENT_DEP (Depid,Depname,Orgcode,Ifuse) values (?,?,?,?)", 905011, "I5部门", 905002, 1);
                d.En("delete from DICTUSER where Userid in (?,?)", 905101, 905102);
                // 905101 becomes "i5user1" and 905102 "i5user2", both in department 905011 of
                // 905002.
                foreach (int id in new[] { 905101, 905102 })
                    d.En("insert into DICTUSER (Userid,Xname,UserName,Tel,Userpwd,Orgcode,Depid,Sid,Ifuse) values (?,?,?,?,?,?,?,?,?)",
                        id, "I5用户", "i5user" + (id - 905100), "1390500" + id % 10000, StringUtil.GetMd5("i5pw"), 905002, 905011, 905, 1);
            }
        }

        [Fact]
        public void Login_ChecksImageCodeAndPasswordThenWritesRowsAndSession()
        {
            Browser b = new Browser();
            // Each attempt uses up the image code: the next one needs a new image.
            Func<string> img = () => { b.On("SelveZa.action.CheckCodeAction", "Img"); return (string)b.Session["CheckCode"]; };
            string code = img();
            // A wrong image code fails before the password is checked.
            Assert.Equal("验证码错误！", Assert.Throws<Exception>(() => b.Run("Login", "username", "i5user1", "password", "i5pw", "vercode", "x" + code)).Message);
            code = img();
            Assert.Equal("用户名或密码错误！", Assert.Throws<Exception>(() => b.Run("Login", "username", "i5user1", "password", "no", "vercode", code)).Message);
            // The code was used by the attempt just before, so it is gone from the session.
            Assert.Equal("获取验证码失败", Assert.Throws<Exception>(() => b.Run("Login", "username", "i5user1", "password", "i5pw", "vercode", code)).Message);
            code = img();
            // An unknown user gets the same message as a wrong password.
            Assert.Equal("用户名或密码错误！", Assert.Throws<Exception>(() => b.Run("Login", "username", "i5nobody", "password", "i5pw", "vercode", code)).Message);
            code = img();
            // The code is accepted in lower case.
            LoginSys u = (LoginSys)b.Run("Login", "username", "i5user1", "password", "i5pw", "vercode", code.ToLower());
            Assert.Equal("905101|i5user1|905002|I5机构|905011|I5部门|i5a|GL|Pwd|" + b.Sid,
                string.Join("|", u.UserID, u.UserName, u.OrgCode, u.OrgName, u.DeptId, u.DeptName, u.AreaCode, u.OrgType, u.LoginLevel, u.SessionId));
            // A successful login clears the image code, keeps the user in the session and sets the
            // browse_guid_login cookie.
            Assert.True(b.Session["CheckCode"] == null && b.Session["SysAdmin_Login"] == u && b.Cookies.ContainsKey("browse_guid_login"));
            using (Dao d = new Dao("DbDefault"))
            {
                Assert.Equal(b.Cookies["browse_guid"], d.Es("select cilentid from Sys_LoginLog where LoginId=? and UserID=?", u.LoginId, 905101));
                Assert.Equal(StringUtil.GetMd5("127.0.0.1"), d.Es("select Osid from Sys_LoginSession where SessionId=?", u.LoginId));
            }
        }

        [Fact]
        public void GetLogin_LaterActionsSeeTheUser()
        {
            Browser b = new Browser();
            LoginSys u = b.Login("i5user1");
            Assert.Equal(u.LoginId, ((LoginSys)b.Run("Get")).LoginId);
            // Sessionid returns the ASP.NET session id that Browser supplied.
            Assert.Equal(b.Sid, b.Run("Sessionid"));
            Assert.Equal("i5user1|905002|905101|905011", b.On("SelveZa.Tests.LoginProbe", "Seen"));
        }

        [Fact]
        public void Out_StampsTheLoginRowAndEndsTheSession()
        {
            Browser b = new Browser();
            LoginSys u = b.Login("i5user1");
            b.Run("setMmDay", "days", 7);
            // Backdating the login by 5 seconds makes the LoginTime that Out records fall between
            // 5 and 6.
            using (Dao d = new Dao("DbDefault")) d.En("update Sys_LoginLog set LoginDate=? where LoginId=?", DateTime.Now.AddSeconds(-5), u.LoginId);
            Assert.Equal(true, b.Run("Out"));
            Assert.Null(b.Run("Get"));
            Assert.Null(b.Run("LoginByIp")); // logged out: the remembered browser is not logged in again
            using (Dao d = new Dao("DbDefault"))
                Assert.InRange(Convert.ToInt32(d.Es("select LoginTime from Sys_LoginLog where LoginId=?", u.LoginId)), 5, 6);
        }

        [Fact]
        public void LoginByLoginId_TakesTheIdOnceWithItsOsid()
        {
            LoginSys u = new Browser().Login("i5user1", "osid", "i5os");
            Browser b = new Browser();
            // A login id taken with an osid is refused when another osid is given.
            Assert.Equal("无效osid", Assert.Throws<Exception>(() => b.Run("LoginByLoginId", "loginid", u.LoginId, "osid", "other")).Message);
            LoginSys s = (LoginSys)b.Run("LoginByLoginId", "loginid", u.LoginId, "osid", "i5os");
            Assert.Equal(905101 + "|Sid", s.UserID + "|" + s.LoginLevel);
            // The id can be used only once; a second use is refused.
            Assert.Equal("无效会话Id", Assert.Throws<Exception>(() => b.Run("LoginByLoginId", "loginid", u.LoginId, "osid", "i5os")).Message);
        }

        [Fact]
        public void LoginByLoginId_WithoutOsidMatchesTheClientIp()
        {
            LoginSys u = new Browser().Login("i5user1");
            // With no osid, a different browser from the same client address is accepted.
            Assert.Equal(905101, ((LoginSys)new Browser().Run("LoginByLoginId", "loginid", u.LoginId)).UserID);
        }

        [Fact]
        public void LoginByIp_LogsInAgainFromTheRememberedBrowser()
        {
            Browser b = new Browser();
            b.Login("i5user2");
            Assert.Equal(true, b.Run("setMmDay", "days", 7));
            Assert.Equal(7, b.Run("getMmDay"));
            // A new session and Sid keep the cookies, so only the remembered browser remains.
            b.Session = new SessionStateItemCollection();
            b.Sid = Guid.NewGuid().ToString("N");
            LoginSys u = (LoginSys)b.Run("LoginByIp");
            Assert.Equal(905102 + "|CIp|" + b.Sid, u.UserID + "|" + u.LoginLevel + "|" + u.SessionId);
        }

        [Fact]
        public void ChangeUserLoginByOrgcode_OnlyForTheSuperUser()
        {
            Browser b = new Browser();
            b.Login("i5user1");
            // An ordinary organisation user is refused.
            Assert.Equal("不是超级用户不能操作！", Assert.Throws<Exception>(() => b.Run("ChangeUserLoginByOrgcode", "orgcode", 905002)).Message);
            // Logs in through the api as user 0 on platform organisation 905001; after that, the
            // same call succeeds.
            b.On("SelveZa.Tests.LoginProbe", "Other", "userid", 0, "orgcode", 905001, "deptid", 0, "username", "i5admin");
            Assert.Equal("1", b.Run("ChangeUserLoginByOrgcode", "orgcode", 905002));
            LoginSys u = (LoginSys)b.Run("Get");
            // The session user now carries 905002's name, area and organisation type.
            Assert.Equal("905002|I5机构|i5a|GL", string.Join("|", u.OrgCode, u.OrgName, u.AreaCode, u.OrgType));
        }

        [Fact]
        public void ClientCookies_GuidGotoAndClientInfo()
        {
            Browser b = new Browser();
            Assert.Equal(true, b.Run("InitLoginGoto", "go", "/i5"));
            // InitLoginGoto stores the target in the oauth_info cookie.
            Assert.False(string.IsNullOrEmpty(b.Cookies["oauth_info"]));
            string guid = (string)b.Run("getClientGuid");
            Assert.Equal(guid, b.Run("setLoginCkInfo", "userid", 905101));
            // setLoginCkInfo returns the client guid and keeps it in the browse_guid cookie.
            Assert.Equal(guid, b.Cookies["browse_guid"]);
            LoginCilentInfo ci = (LoginCilentInfo)b.Run("getByCilentInfo");
            Assert.True(ci.isnewlogin);
            Assert.Equal(b.Sid, ci.sessionid);
        }

        [Fact]
        public void SetLoginCkInfo_CountsAnotherUserOnTheBrowser()
        {
            Browser b = new Browser();
            b.Run("setLoginCkInfo", "userid", 905101);
            b.Run("setLoginCkInfo", "userid", 905102);
            // A second user id on the same browser gives lunum 1.
            Assert.Equal(1, ((LoginCilentInfo)b.Run("getByCilentInfo")).lunum);
        }

        [Fact]
        public void OtherApi_LogsInForServerCode()
        {
            Browser b = new Browser();
            LoginSys u = (LoginSys)b.On("SelveZa.Tests.LoginProbe", "Other", "userid", 905101, "orgcode", 905002, "deptid", 905011, "username", "i5user1");
            Assert.Equal("905101|I5机构|I5部门|GL|Api", string.Join("|", u.UserID, u.OrgName, u.DeptName, u.OrgType, u.LoginLevel));
            u = (LoginSys)b.On("SelveZa.Tests.LoginProbe", "Com");
            // The company api login gives user id −3 and takes OOrgCode from its "oo1" argument.
            Assert.Equal(-3 + "|oo1|Api", u.UserID + "|" + u.OOrgCode + "|" + u.LoginLevel);
            // Get returns the same object the api login stored in the session.
            Assert.Same(u, b.Run("Get"));
        }
    }
}
