/*
 * Handles user login and logout for the action layer. Every login path ends in SetSession, which
 * stores the LoginSys in the session under "SysAdmin_Login" and writes a LoginLog row and a
 * LoginSession row. The login paths are: password with optional captcha and SMS code, an external
 * API identity, a remembered browser IP, and a one-time login id. Browser tracking uses a
 * "browse_guid" cookie and a base64 JSON "browse_guid_login" cookie. The password-free period uses
 * a "login_day" cookie together with a LoginSet row; LoginByIp reads both, and setMmDay writes
 * both. Out closes the current LoginLog and clears the session keys that GetLogin reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveZa.valdevel;
using SelveZa.orm;
using SelveZa.session;
using SelveZa.util;
using Newtonsoft.Json;
using SelveZa.log;
using SelveZa.valdevel.right;
using SelveZa.valdevel.orm;

namespace SelveZa.action
{
    public class LoginAction : BaseAction
    {

        /// <summary>
        /// "Login" and any unlisted method get a transactional DAO. "Get" and "Sessionid" get none,
        /// because they only read session state.
        /// </summary>
        public override DaoCreateType CtrateDaoType(string Method)
        {

            if ("Login".Equals(Method))
                return DaoCreateType.Transaction;
            else if ("Get".Equals(Method) || "Sessionid".Equals(Method))
                return DaoCreateType.No;
            else
                return DaoCreateType.Transaction;
        }

        /// <summary>
        /// Returns false for every method name.
        /// </summary>
        public override bool IsValidRight(string Method)
        {
            return false;
        }

        /// <summary>
        /// 用户登陆
        /// </summary>
        public LoginSys Login(string username, string password, string othercode, string vercode,bool isTelLogin,string telCode)
        {
            if (string.IsNullOrEmpty(username)) throw new Exception("用户名不能为空！");
            if (string.IsNullOrEmpty(password)) throw new Exception("密码不能为空！");

            // The oauth provider decides whether the image captcha is on and also checks the
            // credentials later in this method.
            var o = RightManager.getOauth();
            // The captcha check is skipped whenever a non-empty "OS" request parameter is present.
            string osid = Param.GetStr("OS", null);
            if (o.isUseImgValid())
            {
                if (string.IsNullOrEmpty(osid))
                {
                    // Prefixing with "" turns a missing session value into an empty string, so a
                    // session with no stored code fails with the retrieval error instead of a null
                    // reference.
                    string vcode = "" + SessionManager.Get("CheckCode");
                    // 验证码只能用一次，不论登录成败
                    SessionManager.Remove("CheckCode");

                    if (string.IsNullOrEmpty(vcode))
                        throw new Exception("获取验证码失败");
                   
                    if (string.IsNullOrEmpty(vercode))
                        throw new Exception("验证码不能为空！");

                    // The comparison ignores case, so an entered "ab3D" matches a stored "AB3d".
                    if (!vcode.ToLower().Equals(vercode.ToLower()))
                        throw new Exception("验证码错误！");

                }
            }
            // For phone login the username may be either a mobile number or a user name. The other
            // value is looked up in dictuser within the current sid, so the SMS code can be
            // checked against the phone number.
            if (isTelLogin)
            {
                string tel = "";
                if (StrValid.IsMobilePhoneNumber(username))
                {
                    tel = username;
                    // When no user has this phone number, username becomes an empty string and is
                    // passed on to the credential check.
                    username = ""+ormDao.getDao().Es("select username from $base.dictuser where sid=? and tel=?", SysConfigManage.CurrSid, username);
                }
                else {
                    tel = "" + ormDao.getDao().Es("select tel from $base.dictuser where sid=? and username=?", SysConfigManage.CurrSid, username);
                    if (string.IsNullOrEmpty(tel))
                    {
                        throw new Exception("未获取到用户的手机号！");
                    }
                }
                // The SMS code is validated against the resolved phone number, not against the
                // typed username.
                if (!DXLog.Volid(telCode, tel))
                {
                    throw new Exception("短信验证码错误！");
                }
            }
            // Out runs only after every captcha and SMS check has passed, so a failed attempt
            // leaves the current session untouched. A success closes the previous LoginLog before
            // the new one is written.
            this.Out();

            LoginSys u = o.Login(ormDao,username, password, othercode);
            // Marks the session as a password login. The other paths set Api, CIp or Sid instead.
            u.LoginLevel = LoginLevel.Pwd;

            SetSession(ormDao, u);

            return u;
        }

        /// <summary>
        /// Shared by all login paths. It creates the session id and LoginId, stores the user in the
        /// session, records client tracking info, and adds one LoginLog and one LoginSession row
        /// through the given DAO, so both rows commit or roll back with the caller's transaction.
        /// </summary>
        private static void SetSession(SelveZa.db.OrmDao ormDao, LoginSys u)
        {
            // "OS" is stored on the log as Os. "osid" is the device id used to bind the one-time
            // LoginSession.
            string osid = ormDao.action.Param.GetStr("OS", null);
            string os = ormDao.action.Param.GetStr("osid", "");
            string sessionid = SessionManager.GetGuid(null);
            u.SessionId = sessionid;
            // The LoginId is an MD5 of session id, device id, user id and a millisecond timestamp,
            // so two logins in the same session still get different LoginIds.
            u.LoginId = StringUtil.GetMd5(sessionid + os + u.UserID + DateTime.Now.ToString("yyyyMMddHHmmss.fff"));
            SessionManager.Set("SysAdmin_Login", u);

            if (string.IsNullOrEmpty(sessionid))
                throw new Exception("登录错误");

            // Returns the browser guid. It is stored on the log as cilentid, which lets LoginByIp
            // find this login again from the same browser and IP.
            string cilentid = setLoginCkInfo(u.UserID);

            var ll = new LoginLog();

            ll.LoginId = u.LoginId;
            ll.UserID = u.UserID;
            ll.UserName = u.UserName;
            ll.XName = u.XName;
            ll.OrgCode = u.OrgCode;
            ll.OrgName = u.OrgName;
            // LoginTime starts at 0. Out later sets it to the session length in seconds.
            ll.LoginTime = 0;
            ll.LoginIp = StringUtil.GetIPAddress();
            ll.LoginDate = DateTime.Now;
            ll.Os = osid;
            ll.LoginLevel = 0;
            ll.cilentid = cilentid;
            // Without an osid parameter, the device id falls back to the MD5 of the client IP.
            // LoginByLoginId applies the same rule, so a token issued here only verifies from the
            // same IP.
            if (string.IsNullOrEmpty(os))
                os = StringUtil.GetMd5(ll.LoginIp ?? "");
            ll.Osid = os;
            ormDao.Add(ll);
            SessionManager.Remove("CheckCode");

            // The LoginSession is keyed by LoginId, not by the session id. LoginByLoginId looks it
            // up by that value and deletes it.
            var se = new LoginSession();
            se.SessionId = u.LoginId;
            se.UserID = u.UserID;
            se.LoginDate = DateTime.Now;
            se.Osid = os;

            ormDao.Add(se);
        }

        /// <summary>
        /// Builds a login from an identity supplied by an external caller. It fills area and
        /// external user id from DICTUSER and organisation details from DEPARTMENT, then opens a
        /// session with LoginLevel Api.
        /// </summary>
        public static LoginSys LoginByOtherApi(SelveZa.db.OrmDao ormDao,int userid, int orgcode, int departid, string username, string xname, object obind, object tbind)
        {
            LoginSys sys = new LoginSys();
            sys.UserID = userid;
            sys.OrgCode = orgcode;
            sys.UserName = username;
            sys.XName = xname;
            sys.OBind = obind;
            sys.TBind = tbind;
            var ds=ormDao.getDao().Fd("select areacode,areaname, ouserid from DICTUSER where userid=?", userid);
            if (ds != null && ds.Rows.Count > 0) {
                sys.OUserId = "" + ds.Rows[0]["ouserid"];

                sys.AreaCode = "" + ds.Rows[0]["areacode"];
                sys.AreaName = "" + ds.Rows[0]["areaname"];
            }

            // Users other than "admin" whose organisation differs from the configured one may log
            // in only when their organisation exists in DEPARTMENT for the current sid.
            if (!"admin".Equals(username) && sys.OrgCode != SysConfigManage.getConfig().orgcode)
            {
                if (!ormDao.getDao().Exits("DEPARTMENT", "orgcode=? and sid=?", sys.OrgCode, SysConfigManage.CurrSid))
                {
                    throw new Exception("非平台用户不能登录！");
                }

            }

            var ds1=ormDao.getDao().Fd("select * from DEPARTMENT where orgcode=?", sys.OrgCode);
            if (ds1 != null && ds1.Rows.Count > 0)
            {
                sys.OrgName = "" + ds1.Rows[0]["orgname"];
                string porgcode = "" + ds1.Rows[0]["porgcode"];
                if (!string.IsNullOrEmpty(porgcode))
                    sys.POrgCode = int.Parse(porgcode);
                // Maps Deptype to OrgType: 1 becomes GL, 4 becomes PT, and 2 or 3 becomes YB. Any
                // other value leaves OrgType unchanged. int.Parse throws when the column is empty
                // or not numeric.
                int type =int.Parse(ds1.Rows[0]["Deptype"].ToString());
                if (type == 1)
                {
                    sys.OrgType = SysOrgType.GL;
                }
                else if (type == 4)
                {
                    sys.OrgType = SysOrgType.PT;
                }
                else if (type == 2 || type == 3)
                {
                    sys.OrgType = SysOrgType.YB;
                }

                sys.OOrgCode = "" + ds1.Rows[0]["oorgcode"];

            }
            // User id 0 is always given OrgType CJ, overriding whatever the department type set.
            if (sys.UserID == 0)
            {
                sys.OrgType = SysOrgType.CJ;
            }
            sys.DeptId = departid;
            // A department id of 0 or below gets the fixed name "未知" instead of a lookup.
            if (sys.DeptId > 0)
            {

                sys.DeptName = "" + ormDao.getDao().Es("select DEPNAME from DEPARTMENT_DEP where DEPID=?", sys.DeptId);

            }
            else
                sys.DeptName = "未知";

            string cilentid = setLoginCkInfo(sys.UserID);

            sys.LoginLevel = LoginLevel.Api;

            // When system parameter 1101 names a class, that class is executed through EveAction
            // with the user id before the session is created.
            string paramname = SysConfigManage.GetSParamStr(1101);

            if (!string.IsNullOrEmpty(paramname))
            {
                EveAction ao = new EveAction();
                Dictionary<string, object> parm1 = new Dictionary<string, object>();
                parm1["ClassName"] = paramname;
                parm1["userid"] = userid;
                string msg1 = "";
                object o = ao.Exe(parm1, null, null, null, null, out msg1);
            }
            SetSession(ormDao,sys);

            return sys;
        }

        /// <summary>
        /// Creates a session with no database lookup; every field comes from the arguments. UserID
        /// and OrgCode are both set to -3.
        /// </summary>
        public static LoginSys LoginByComOtherApi(SelveZa.db.OrmDao ormDao, string username, string ouserid, string xname,
            string oorgcode,string orgname,string areacode,string areaname)
        {
            LoginSys sys = new LoginSys();
            sys.UserID = -3;
            sys.OrgCode = -3;
            sys.UserName = username;
            sys.XName = xname;
            sys.OOrgCode = oorgcode;
            sys.OrgName = orgname;
            sys.OUserId = ouserid;

            sys.AreaCode = areacode;
            sys.AreaName = areaname;
            sys.LoginLevel = LoginLevel.Api;

            SetSession(ormDao, sys);

            return sys;
        }

        /// <summary>
        /// Restores a login for a returning browser. It first returns any login already in the
        /// session. Otherwise all of these must hold: a LoginLog row exists for this browser guid
        /// and IP and has not been logged out, the "login_day" cookie is at least 1, and a LoginSet
        /// row exists for this browser and user. Each failed condition returns null rather than
        /// throwing, except a missing IP or guid.
        /// </summary>
        public LoginSys LoginByIp()
        {
            var sys=Get();
            if (sys != null)
            {

                return sys;
            }
            string ip = StringUtil.GetIPAddress();
            if (string.IsNullOrEmpty(ip)) {
                throw new Exception("客服端IP无效");
            }

            string guid = getClientGuid();
            if (string.IsNullOrEmpty(guid)) {
                throw new Exception("未获取服务端ID");
            }
            // Paging is set only around this query so that it fetches a limited page of matching
            // log rows, and it is cleared right afterwards. Only the first returned row is used.
            setPageInfo(2, 1);
            var list = ormDao.Fd<LoginLog>("*", "cilentid=? and LoginIp=?", guid, ip);
            clearPageInfo();
            if (list == null || list.Count == 0)
            {
                return null;
            }

            int userid = 0;

            LoginLog log = list[0];
            // An OutDate later than LoginDate means the user logged out explicitly, so no
            // automatic login is given.
            if (log.OutDate > log.LoginDate) {
                
                return null;
            }
            userid = log.UserID;
            int minuteday = getMmDay();
            if (minuteday < 1)
            {

                return null;
            }
            var set = ormDao.Get<LoginSet>("*", "clientid=? and UserID=?", guid, userid);
            if (set == null)
            {

                return null;
            }
            // The period comes from the LoginSet row, not from the cookie value. With MmDay 7 and
            // SetDate 8.5 days ago, 8.5 > 7, so the cookie is cleared and null is returned.
            Double chaday = (DateTime.Now - set.SetDate).TotalDays;
            if (chaday > set.MmDay)
            {
                CookieManager.Clear("login_day");

                return null;
            }
            // Any exception from the user lookup, the hook or SetSession makes this method return
            // null.
            try
            {

                LoginSys baseUser = BaseOrgUserRight.Login(ormDao,userid);

                // When system parameter 1102 names a class, that class's result is stored on the
                // user as TBind.
                string paramname = SysConfigManage.GetSParamStr(1102);

                if (!string.IsNullOrEmpty(paramname))
                {
                    EveAction ao = new EveAction();
                    Dictionary<string, object> parm1 = new Dictionary<string, object>();
                    parm1["ClassName"] = paramname;
                    parm1["userid"] = userid;
                    string msg1 = "";
                    baseUser.TBind = ao.Exe(parm1, null, null, null, null, out msg1);
                }

                baseUser.LoginLevel = LoginLevel.CIp;

                SetSession(ormDao, baseUser);

              
                return baseUser;
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Stores "guid###1001###go" in the "oauth_info" cookie, encrypted with StringUtil.enDes.
        /// The random guid makes each stored value distinct. Always returns true.
        /// </summary>
        public bool InitLoginGoto(string go) {
            string goid = Guid.NewGuid().ToString().Replace("-", "");            
            string dd = StringUtil.enDes(goid + "###" + 1001 + "###" + go, "oau_key_placeholder");
            CookieManager.Set("oauth_info", dd);                            
            return true;
        }

        /// <summary>
        /// 绑定手机号
        /// </summary>
        /// <returns></returns>
        public bool bindTel(string tel, string telCode)
        {
            // The checks run in order: the user must be logged in, the SMS code must match the new
            // number, the user row must exist, and the number must not belong to another user in
            // the same sid. Only then is the Tel column updated.
            if (!this.IsLogin) throw new Exception("未登录不能操作！");
            if (!DXLog.Volid(telCode, tel))
            {
                throw new Exception("短信验证码错误！");
            }
            var user = ormDao.Get<BaseDictUser>(User.UserID);
            if (user == null)
            {
                throw new Exception("用户不存在！");
            }
            bool isExit = ormDao.orm<BaseDictUser>().Exits("userid<>? and tel=? and Sid=?", User.UserID, tel, SysConfigManage.CurrSid);
            if (isExit) throw new Exception("您输入的手机号已被使用！");
            user.Tel = tel;
            ormDao.Update(user, "Tel");
            return true;
        }

        /// <summary>
        /// Lets the super user (UserID 0) act as another organisation by rewriting the session's
        /// LoginSys. Both branches return "1".
        /// </summary>
        public string ChangeUserLoginByOrgcode(int orgcode)
        {
            var sys = Get();
            if (sys == null) {
                throw new Exception("未登录，不能操作");
            }

            LoginSys sys1 = sys;
            if (sys1.UserID != 0) {
                throw new Exception("不是超级用户不能操作！");
            }

            // Organisation 0 resets to the super organisation with empty codes and areas. OrgType
            // is left as it was.
            if (orgcode == 0)
            {
                sys1.OOrgCode = "";
                sys1.OrgCode = 0;
                sys1.OrgName = "超级机构";
                sys1.AreaCode = "";
                sys1.AreaName = "";
                SessionManager.Set("SysAdmin_Login", sys1);
                return "1";
            }
            var dm = ormDao.Get<BaseDepartMent>(orgcode);
            if (dm == null) {
                throw new Exception("机构不存在！");
            }

            sys1.OOrgCode = dm.OOrgCode;
            sys1.OrgCode = dm.Orgcode;
            sys1.OrgName = dm.Orgname;
            sys1.AreaCode = dm.AreaCode;
            sys1.AreaName = dm.AreaName;

            // Uses the same Deptype to OrgType mapping as LoginByOtherApi. Other values keep the
            // previous OrgType.
            int type = dm.Deptype;
            if (type == 1)
            {
                sys1.OrgType = SysOrgType.GL;
            }
            else if (type == 4)
            {
                sys1.OrgType = SysOrgType.PT;
            }
            else if (type == 2 || type == 3)
            {
                sys1.OrgType = SysOrgType.YB;
            }
            // Writes the changed object back to the session so that later requests see the new
            // organisation.
            SessionManager.Set("SysAdmin_Login", sys1);

    

            return "1";
        }

        public string Sessionid() {
            return SessionManager.GetGuid("");
        }

        /// <summary>
        /// Exchanges a one-time login id for a new session. The LoginSession row must exist, and
        /// its Osid must match the osid parameter or the MD5 of the client IP. The row is deleted
        /// before the user is loaded, so the same id cannot be used twice. SetSession then adds a
        /// fresh LoginSession.
        /// </summary>
        public LoginSys LoginByLoginId(string loginid) {
            if (string.IsNullOrEmpty(loginid)) throw new Exception("会话ID不能为空！");
            var ss = ormDao.Get<LoginSession>("*", "SessionId=?", loginid);
            if (ss == null) throw new Exception("无效会话Id");
            string os = Param.GetStr("osid","");
            if (string.IsNullOrEmpty(os))os = StringUtil.GetMd5(""+StringUtil.GetIPAddress());
            if (!os.Equals(ss.Osid)) {
                throw new Exception("无效osid");
            }
            ormDao.Delete(ss);
            var ds= dao.find("select * from dictuser where USERID=?", ss.UserID);
            if (ds == null || ds.Rows.Count == 0)
                throw new Exception("用户不存在！");
            var dr = ds.Rows[0];
            LoginSys u = new LoginSys();

            u.UserID = int.Parse(dr["userid"].ToString());
            // UserName is filled from the tel column, not from a username column.
            u.UserName = dr["tel"].ToString();
            u.XName = dr["xname"].ToString();

            u.OrgCode = int.Parse(dr["orgcode"].ToString());
            u.OrgName = "" + dao.Es("select orgname from DEPARTMENT where orgcode=?", u.OrgCode);

            // Depid is read only when the table has that column. Otherwise DeptId keeps its
            // default and the name becomes "未知".
            if (dr.Table.Columns.Contains("Depid")) u.DeptId =int.Parse( dr["Depid"].ToString());
            if (u.DeptId > 0)
                u.DeptName = "" + dao.Es("select DEPNAME from DEPARTMENT_DEP where DEPID=?", u.DeptId);
            else
                u.DeptName = "未知";
            u.LoginLevel = LoginLevel.Sid;

            SetSession(ormDao, u);

            return u;
        }

        /// <summary>
        /// 获取登陆信息
        /// </summary>
        public LoginSys Get() {

            return GetLogin();
        }

        /// <summary>
        /// 退出
        /// </summary>
        public bool Out()
        {
            // Closes the current LoginLog. LoginTime becomes the whole seconds between login and
            // logout, for example 330 for a login at 10:00:00 and a logout at 10:05:30.
            var u = Get();
            if (u != null) {
                var r = ormDao.Get<LoginLog>("*", "LoginId=?", u.LoginId);
                if (r != null) {
                    r.OutDate = DateTime.Now;
                    r.LoginTime =(int)(r.OutDate - r.LoginDate).TotalSeconds;
                    ormDao.Save(r);
                }

            }
           
            // Removes cached roles and rights and both session keys that GetLogin reads. Failures
            // here are ignored, and the method returns true either way.
            try
            {
                if (u != null)
                {
                    RightManager.RemoveUserRoloeAndRight("" + u.UserID);
                    SessionManager.Remove("USERLOGIN");
                    SessionManager.Remove("SysAdmin_Login");
                }
            }
            catch
            {
            }

            return true;
        }

        #region 登录统计

        /// <summary>
        /// Updates the browser statistics cookie on each login and returns the browser guid. Within
        /// 12 hours of the cookie's start date, a login by a different non-zero user adds one to
        /// lunum. For example, user 7 followed by user 9 three hours later gives lunum + 1. The
        /// cookie then records the current session and user.
        /// </summary>
        public static string setLoginCkInfo(int userid) {
            
            string guid = getClientGuid();
            if (!string.IsNullOrEmpty(guid))
            {
                LoginCilentInfo ll = getByCilentInfo();
                if (ll != null) {
                    int ss = ll.getHour();
                    // getHour truncates, so 11.9 hours counts as 11 and still falls inside the
                    // window.
                    if (ss < 12)
                    {
                        if (ll.userid != 0 && ll.userid != userid)
                        {
                            ll.lunum++;
                        }
                    }
                    ll.sessionid = SessionManager.GetGuid("");
                    ll.userid = userid;
                }
                ll.isnewlogin = true;
                saveByCilentInfo(ll);
            }
            return guid;
            
        }

        
        /// <summary>
        /// Reads the statistics cookie as base64-encoded JSON. A missing cookie, or one that fails
        /// to decode, yields a fresh object dated now. Decode errors are logged together with the
        /// raw cookie text.
        /// </summary>
        public static LoginCilentInfo getByCilentInfo() {
            string loginSS = "";
            try
            {

                loginSS = CookieManager.Get("browse_guid_login");              

                if (string.IsNullOrEmpty(loginSS))
                {
                    return new LoginCilentInfo() { date = DateTime.Now };
                }

                string json = StringUtil.fromBase64ToString(loginSS);

                LoginCilentInfo ll = StringUtil.toObjByJson<LoginCilentInfo>(json);

                return ll;
            }catch(Exception ex)
            {
                SelveZa.log.Log.WriteLogs(ex);
                SelveZa.log.Log.WriteLogs(loginSS, "", MsgLevel.Error);
                return new LoginCilentInfo() { date = DateTime.Now };
            }
        }

        /// <summary>
        /// ToString produces the base64 JSON form that getByCilentInfo decodes.
        /// </summary>
        public static void saveByCilentInfo(LoginCilentInfo ll) {
           
            CookieManager.Set("browse_guid_login", ll.ToString());
        }

        /// <summary>
        /// Returns the persistent browser id as 32 lowercase hex characters, creating it on first
        /// use. Creating it also resets the statistics cookie to a new object dated now.
        /// </summary>
        public static string getClientGuid() {
            string guid = CookieManager.Get("browse_guid");
            if (string.IsNullOrEmpty(guid))
            {
                guid = Guid.NewGuid().ToString().Replace("-", "").ToLower();
                CookieManager.Set("browse_guid", guid);
                LoginCilentInfo ll = new LoginCilentInfo();
                ll.date = DateTime.Now;
                saveByCilentInfo(ll);
            }

            return guid;
        }
        #endregion
        #region 免密设置
        /// <summary>
        /// Returns -1 when the cookie is absent. int.Parse throws on a non-numeric value.
        /// </summary>
        public int getMmDay() {
            string v = CookieManager.Get("login_day");
            if (string.IsNullOrEmpty(v)) {
                return -1;
            }

            return int.Parse(v);
        }

        /// <summary>
        /// Requires a login. Writes the day count both to the "login_day" cookie and to a LoginSet
        /// row keyed by browser guid and user. LoginByIp needs both of them.
        /// </summary>
        public bool setMmDay(int days)
        {
            if (IsLogin == false)
            {

                throw new Exception("未登录不能操作！");
            }
            CookieManager.Set("login_day",""+days);

            string guid = getClientGuid();
            LoginSet set = new LoginSet();
            set.clientid = guid;
            set.MmDay = days;
            set.UserID = User.UserID;
            set.SetDate = DateTime.Now;
            ormDao.Save(set);
            return true;
        }
        #endregion
        /// <summary>
        /// Returns the session's LoginSys. If "SysAdmin_Login" is absent, it rebuilds the user from
        /// the "USERLOGIN" value: the user id is the text before the first '_', so "42_xyz" gives
        /// 42. The rebuilt user is cached under "SysAdmin_Login". If "SysAdmin_Login" holds another
        /// type, or any step throws, the result is null.
        /// </summary>
        public static LoginSys GetLogin() {
            try
            {
                object o = SessionManager.Get("SysAdmin_Login");
                if (o != null)
                {
                    if (o is LoginSys)
                        return o as LoginSys;
                }
                else
                {
                    object webLogin = SessionManager.Get("USERLOGIN");
                    if (webLogin != null)
                    {
                        SelveZa.log.Log.write("WEBLOGIN", "WEBLOGIN:-" + webLogin.ToString());
                        string[] parts = webLogin.ToString().Split('_');
                        if (!string.IsNullOrEmpty(parts[0]))
                        {
                            // Opens its own Dao, which the using block disposes. The method is
                            // static, so it has no action DAO to use.
                            using (SelveZa.db.Dao d = new SelveZa.db.Dao())
                            {
                                var ds = d.find("select * from dictuser where USERID=?", parts[0]);
                                if (ds == null || ds.Rows.Count == 0)
                                    throw new Exception("用户不存在！");
                                var dr = ds.Rows[0];
                                LoginSys u = new LoginSys();
                                u.UserID = int.Parse(dr["userid"].ToString());
                                u.UserName = dr["tel"].ToString();
                                u.XName = dr["xname"].ToString();
                                u.OrgCode = int.Parse(dr["orgcode"].ToString());
                                u.OrgName = "" + d.Es("select orgname from DEPARTMENT where orgcode=?", u.OrgCode);
                                if (dr.Table.Columns.Contains("Depid")) u.DeptId = int.Parse(dr["Depid"].ToString());
                                if (u.DeptId > 0)
                                    u.DeptName = "" + d.Es("select DEPNAME from DEPARTMENT_DEP where DEPID=?", u.DeptId);
                                else
                                    u.DeptName = "未知";
                                string sessionid = SessionManager.Set("SysAdmin_Login", u);
                                u.SessionId = sessionid;
                                return u;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    /// <summary>
    /// State carried in the "browse_guid_login" cookie. date is when the current count window
    /// started, userid and sessionid are the latest login, and lunum counts switches between users.
    /// </summary>
    public class LoginCilentInfo
    {
        public DateTime date { set; get; }

        public int userid { set; get; }

        public int lunum { set; get; }

        public string sessionid { set; get; }

        public bool isnewlogin { set; get; }

        public List<int> alts { set; get; }

        public override string ToString()
        {

            return StringUtil.toBase64ByString(StringUtil.toJson(this));
            
        }

        /// <summary>
        /// Both helpers truncate the elapsed time since date to whole units.
        /// </summary>
        public int getHour() {
            return (int)(DateTime.Now - date).TotalHours;
        }

        public int getMinute()
        {
            return (int)(DateTime.Now - date).TotalMinutes;
        }

    }    
}
