/*
 * Tests of the right, role, service-authorisation, IP, image-code and sensitive-word checks with
 * RightManager.IsQyRight switched on. The first instance seeds platform i6.right in VISDB: sid
 * 906, organisation 906001, its rights provider, one right, roles, services, an IP entry and
 * sensitive words. It also seeds three departments, four sub-departments and three users in
 * DbDefault. Each fact calls actions through a Browser on that host and checks the return value or
 * the exception message. RightManager.Init and the switch run before every fact, Dispose turns the
 * switch off, and the "rights" collection keeps other tests from running while it is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveZa.action;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.valdevel;
using SelveZa.valdevel.orm;
using SelveZa.valdevel.right;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>Rights provider of platform i6.right (parameter 1000): user 906103 has no rights list.</summary>
    public class I6Rights : BaseOrgUserRight, IOrgUserRight
    {
        /// <summary>
        /// The class implements IOrgUserRight again, so interface calls reach this hiding method
        /// rather than the base one. User 906103 (i6user3) gets null, and the last fact expects
        /// that to be reported as missing rights information.
        /// </summary>
        public new List<VRight> getCurrUserRight(LoginSys u) { return u.UserID == 906103 ? null : base.getCurrUserRight(u); }
    }

    /// <summary>An action whose methods go through the right check.</summary>
    public class I6Probe : BaseAction
    {
        /// <summary>
        /// Its full name, I6.Ok, is the one seeded right, so only holders of i6role may call it.
        /// </summary>
        public int Ok() { return 1; }
        /// <summary>
        /// Free has no right row unless a fact adds one, so any logged-in user may call it. It also
        /// carries the refusing sensitive-word rule.
        /// </summary>
        public int Free() { return 2; }
        public string Echo(string w) { return w; }
        /// <summary>
        /// Both checks run against the same right, and the result is joined as "True|True" or
        /// "False|False".
        /// </summary>
        public string Has() { return HaveRight(I6.Ok) + "|" + HaveRights(I6.Ok); }
    }

    /// <summary>Tests that switch IsQyRight on run alone.</summary>
    [CollectionDefinition("rights", DisableParallelization = true)]
    public class I6 { public const string Probe = "SelveZa.Tests.I6Probe", Ok = Probe + ".Ok", Test = "SelveZa.action.TestAction"; }

    /// <summary>With IsQyRight on, which RightManager reads once from the settings (off in the test host).</summary>
    [Collection("rights")]
    public class RightTests : HostTest, IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every fact, so this static flag limits seeding to once
        /// per process.
        /// </summary>
        static bool seeded;
        public RightTests()
        {
            if (!seeded) Seed();
            seeded = true;
            // Init runs on every construction because RightManager reads IsQyRight from the
            // settings only once.
            RightManager.Init();
            RightManager.IsQyRight = true;
        }
        public void Dispose() { RightManager.IsQyRight = false; }

        static void Seed()
        {
            // Sets the application virtual path that System.Web reads from the AppDomain.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Loads the member mappings of these types before any seed row touches their tables.
            foreach (Type t in new[] { typeof(LoginSet), typeof(SerAuth), typeof(AuthLog), typeof(IpBmd) })
                ObjectManager.GetMemberMappings(t);
            using (Dao v = new Dao("VISDB"))
            {
                // Removes the rows of an earlier run first so the inserts below do not collide.
                foreach (string s in new[] { "SYS_EP_SYSCONFIG where kid=90600", "SYS_PARAM where OrgCode=906001", "Sys_VALDEVEL_RIGHT where RCode like 'SelveZa.Tests.I6%'", "Sys_VALDEVEL_Role_Right where Rid like 'i6%'",
                    "Sys_VALDEVEL_UO_Role where Rid like 'i6%'", "SYS_Valdevel_UnLoginConfig where UClassName like 'SelveZa.Tests.I6%'", "Sys_Valdevel_SerAuth where ServiceCode like 'i6%'",
                    "Sys_Valdevel_Auth_Log where ServiceCode like 'i6%'", "SYS_IpBmd where actionname like 'i6%'", "SYS_MGC where cid in (906,908)", "SYS_MGC_FIT where fid in (906,907)" })
                    v.En("delete from " + s);
                // Requests to host i6.right resolve to sid 906 and platform organisation 906001.
                v.En("insert into SYS_EP_SYSCONFIG (kid,sid,url,sysname,orgcode) values (?,?,?,?,?)", 90600, 906, "i6.right", "i6", 906001);
                // Parameter 1000 of the platform names I6Rights as the class that supplies user
                // rights.
                v.En("insert into SYS_PARAM (Id,OrgCode,PName,PValue) values (?,?,?,?)", 1000, 906001, "认证", "SelveZa.Tests.I6Rights");
                // RName "I6操作" is the name that appears in the refusal "没有【I6操作】权限！".
                v.En("insert into Sys_VALDEVEL_RIGHT (RCode,RName,RType) values (?,?,?)", I6.Ok, "I6操作", 3);
                v.En("insert into Sys_VALDEVEL_Role_Right (Rid,RCode) values (?,?)", "i6role", I6.Ok);
                // i6role is given to user 906101 (EType 2) and i6org to organisation 906002 (EType
                // 1).
                v.En("insert into Sys_VALDEVEL_UO_Role (Rid,UOCode,EType) values (?,?,?),(?,?,?)", "i6role", "906101", 2, "i6org", "906002", 1);
                v.En("insert into Sys_Valdevel_SerAuth (ServiceCode,SName,Pwd,ServiceClass,ifQy,ParamYz,IpYz) values (?,?,?,?,?,?,?),(?,?,?,?,?,?,?)",
                    "i6a", "I6服务", "i6pwd", I6.Test, 1, "k,1", "127.0.0.1", "i6b", "I6服务", "i6pwd", I6.Test, 1, "", "127.0.0.2");
                v.En("insert into SYS_IpBmd (ipadr,actionname) values (?,?)", "127.0.0.1", "i6app");
                v.En("insert into SYS_MGC (cid,cname) values (?,?)", 906, "i6坏词");
                // Word group 906 applies to Echo's w, where isErr 0 masks the word. Group 907
                // applies to Free, where isErr 1 refuses with the alert text.
                v.En("insert into SYS_MGC_FIT (fid,cclass,fnames,isErr,alertErr) values (?,?,?,?,?),(?,?,?,?,?)", 906, I6.Probe + ".Echo", "w", 0, null, 907, I6.Probe + ".Free", null, 1, "i6不能含敏感词");
            }
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("delete from Sys_LoginSession where UserID between 906101 and 906103");
                d.En("delete from Sys_LoginLog where UserID between 906101 and 906103");
                d.En("delete from DEPARTMENT where Orgcode between 906001 and 906003");
                // 906001 is the platform (Deptype 4). 906002 and 906003 are organisations under
                // it.
                d.En("insert into DEPARTMENT (Orgcode,Orgname,Deptype,Sid,Ifuse) values (?,?,?,?,?),(?,?,?,?,?),(?,?,?,?,?)", 906001, "I6平台", 4, 906, 1, 906002, "I6机构", 1, 906, 1, 906003, "I6他机构", 1, 906, 1);
                d.En("delete from DEPARTMENT_DEP where Depid between 906011 and 906014");
                // 906011 → 906012 → 906013 form one chain, and 906014 is a separate top
                // department.
                d.En("insert into DEPARTMENT_DEP (Depid,Depname,Suppid,Orgcode,Ifuse) values (?,?,?,?,?),(?,?,?,?,?),(?,?,?,?,?),(?,?,?,?,?)",
                    906011, "I6部", 0, 906002, 1, 906012, "I6科", 906011, 906002, 1, 906013, "I6组", 906012, 906002, 1, 906014, "I6他部", 0, 906002, 1);
                d.En("delete from DICTUSER where Userid between 906101 and 906103");
                for (int i = 1; i <= 3; i++)
                    d.En("insert into DICTUSER (Userid,Xname,UserName,Userpwd,Orgcode,Depid,Sid,Ifuse) values (?,?,?,?,?,?,?,?)",
                        906100 + i, "I6用户", "i6user" + i, StringUtil.GetMd5("i5pw"), i == 1 ? 906002 : 906003, i == 1 ? 906011 : 0, 906, 1);
            }
            // Drops the cached list of all rights so the seeded right is read again.
            RightManager.RemoveCurrAllRight();
        }

        /// <summary>A browser on i6.right, logged in as user when given ("admin": user 0 through the server-side login).</summary>
        static Browser As(string user)
        {
            Browser b = new Browser { Host = "i6.right" };
            // Admin logs in as user 0 of the platform organisation through the server-side login,
            // not with a password.
            if (user == "admin") b.On("SelveZa.Tests.LoginProbe", "Other", "userid", 0, "orgcode", 906001, "deptid", 0, "username", "i6admin");
            else if (user != null) b.Login(user);
            return b;
        }

        static string Err(Func<object> f) { return Assert.Throws<Exception>(() => f()).Message; }

        [Fact]
        public void Right_ConfiguredMethodRunsForItsHoldersOnly()
        {
            Browser u1 = As("i6user1"), u2 = As("i6user2"), none = As(null);
            // i6user1 holds I6.Ok through i6role, so Ok runs and both checks in Has are true.
            Assert.Equal("1|2|True|True", u1.On(I6.Probe, "Ok") + "|" + u1.On(I6.Probe, "Free") + "|" + u1.On(I6.Probe, "Has"));
            Assert.Equal(I6.Ok, ((List<VRight>)u1.On("SelveZa.action.SysAction", "getUserRight")).Single().RCode);
            // i6user2 has no role, and the refusal names the right.
            Assert.Equal("没有【I6操作】权限！", Err(() => u2.On(I6.Probe, "Ok")));
            Assert.Equal("2|False|False", u2.On(I6.Probe, "Free") + "|" + u2.On(I6.Probe, "Has"));
            // User 0 passes the check without holding the role.
            Assert.Equal(1, As("admin").On(I6.Probe, "Ok"));
            // Without a login even Free, which has no right row, is refused.
            Assert.Equal("没有操作的权限！", Err(() => none.On(I6.Probe, "Free")));
            Assert.Equal("x", none.On(I6.Probe, "Echo", "w", "x")); // LoginFilter setting
        }

        [Fact]
        public void Role_OfTheUserOrOrganisationAndLogoutDropsTheCache()
        {
            Browser u1 = As("i6user1");
            // HaveRole matches role ids, whether the user got the role directly (i6role) or
            // through the organisation (i6org). The user and organisation codes are not roles.
            Assert.Equal("True|True|False|False", string.Join("|", new[] { "i6role", "i6org", "906101", "906002" }.Select(r => u1.On(I6.Test, "HaveRole", "rcode", r))));
            Assert.Equal(false, As("i6user2").On(I6.Test, "HaveRole", "rcode", "i6role"));
            using (Dao v = new Dao("VISDB")) v.En("insert into Sys_VALDEVEL_UO_Role (Rid,UOCode,EType) values (?,?,?)", "i6late", "906101", 2);
            // A role added after login is not seen: the roles are cached for the session until
            // logout.
            Assert.Equal(false, u1.On(I6.Test, "HaveRole", "rcode", "i6late"));
            u1.Run("Out");
            u1.Login("i6user1");
            Assert.Equal(true, u1.On(I6.Test, "HaveRole", "rcode", "i6late"));
        }

        [Fact]
        public void GetMyDept_GivesTheDepartmentsBelow()
        {
            Browser u1 = As("i6user1");
            // With bhmy true the user's own department 906011 is included. With false only the two
            // below it are. 906014 is never included.
            Assert.Equal("906012,906013,906011|906012,906013", u1.On(I6.Test, "GetMyDept", "bhmy", "true") + "|" + u1.On(I6.Test, "GetMyDept", "bhmy", "false"));
        }

        [Fact]
        public void UnLoginConfig_AddEditGetFindDel()
        {
            const string c = "SelveZa.valdevel.right.UnLoginConfigAction", k = I6.Probe + ".Free";
            Browser u1 = As("i6user1");
            // Every call names the VISDB connection and the same UClassName, which is Free's full
            // name.
            Func<string, object[], object> on = (m, kv) => u1.On(c, m, new object[] { "DB_Conn", "VISDB", "UClassName", k }.Concat(kv).ToArray());
            Assert.Equal(k, on("add", new object[] { "Remark", "i6开放" }));
            Assert.Equal(k, on("edit", new object[] { "Remark", "i6开放2" }));
            Assert.Equal("i6开放2", ((UnLoginConfig)on("get", new object[0])).Remark);
            Assert.Contains((List<UnLoginConfig>)on("find", new object[0]), u => u.UClassName == k);
            // While the entry exists, Free runs without a login.
            Assert.Equal(2, As(null).On(I6.Probe, "Free"));
            Assert.Equal(true, on("del", new object[0]));
            Assert.Null(on("get", new object[0]));
            // After del the anonymous call is refused again, so the entry takes effect as soon as
            // it changes.
            Assert.Equal("没有操作的权限！", Err(() => As(null).On(I6.Probe, "Free")));
        }

        [Fact]
        public void Auth_ChecksSignatureClassParamsAndIp()
        {
            Browser b = As(null);
            Func<string, string, string, string, object> auth = (cls, svc, k, sign) =>
                b.On(cls, "Auth", "serviceCode", svc, "requestNo", "r1", "k", k, "signInfo", sign ?? StringUtil.Md5("i6pwd" + svc + "r1").ToLower());
            Assert.Equal("i6a", auth(I6.Test, "i6a", "1", null));
            using (Dao v = new Dao("VISDB"))
                Assert.Equal(I6.Test, v.Es("select OptClass from Sys_Valdevel_Auth_Log where ServiceCode=?", "i6a"));
            Assert.Equal("签名无效！", Err(() => auth(I6.Test, "i6a", "1", "bad")));
            // The class is not in i6a's ServiceClass, so it is refused before the parameter check.
            Assert.Equal("SelveZa.Tests.LoginProbe服务没有被授权！", Err(() => auth("SelveZa.Tests.LoginProbe", "i6a", "1", null)));
            // k=2 does not satisfy i6a's rule "k,1".
            Assert.Equal("无效的【k】参数", Err(() => auth(I6.Test, "i6a", "2", null)));
            Assert.Equal("没有权限访问！", Err(() => auth(I6.Test, "i6b", "1", null)));
            // An empty entry, or an entry that is only part of the name, allows nothing.
            using (Dao v = new Dao("VISDB"))
                v.En("insert into Sys_Valdevel_SerAuth (ServiceCode,SName,Pwd,ServiceClass,ifQy) values (?,?,?,?,?),(?,?,?,?,?)", "i6c", "I6服务", "i6pwd", I6.Probe + ";", 1, "i6d", "I6服务", "i6pwd", "action.Test", 1);
            Assert.Equal(I6.Test + "服务没有被授权！", Err(() => auth(I6.Test, "i6c", "1", null)));
            Assert.Equal(I6.Test + "服务没有被授权！", Err(() => auth(I6.Test, "i6d", "1", null)));
        }

        [Fact]
        public void VaildIpAndImgCode()
        {
            Browser b = As(null);
            // A null result means the IP is listed for action i6app.
            Assert.Null(b.On(I6.Test, "VaildIp", "action", "i6app"));
            Assert.Equal("未授权的IP=127.0.0.1", Err(() => b.On(I6.Test, "VaildIp", "action", "i6none")));
            // Generating the image puts the code into Session["CheckCode"].
            b.On("SelveZa.action.CheckCodeAction", "Img");
            Assert.Null(b.On(I6.Test, "VaildImgCode", "vercode", b.Session["CheckCode"]));
            Assert.Equal("验证码错误！", Err(() => b.On(I6.Test, "VaildImgCode", "vercode", "x")));
        }

        [Fact]
        public void Mgc_MasksOrRefusesListedWordsAfterReload()
        {
            Browser a = As("admin"), u = new Browser { Host = "i6.right" };
            // u logs in with the login id of another browser's session. It belongs to organisation
            // 906002, not the platform.
            u.Run("LoginByLoginId", "loginid", new Browser { Host = "i6.right" }.Login("i6user1").LoginId);
            // A fresh random word ensures only a reload can make it known.
            string w = "i6" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (Dao v = new Dao("VISDB")) v.En("insert into SYS_MGC (cid,cname) values (?,?)", 908, w);
            Assert.Equal(true, u.On("SelveZa.action.SysAction", "reloadMgc")); // not the super organisation: no reload
            // Before admin reloads, the new word passes unchanged.
            Assert.Equal(w, a.On(I6.Probe, "Echo", "w", w));
            Assert.Equal(true, a.On("SelveZa.action.SysAction", "reloadMgc"));
            // Each listed word, whatever its length, becomes six asterisks, and matching ignores
            // case: "I6坏词" matches the stored "i6坏词".
            Assert.Equal("a ****** ******", a.On(I6.Probe, "Echo", "w", "a I6坏词 " + w));
            Assert.Equal("i6不能含敏感词", Err(() => a.On(I6.Probe, "Free", "w", "i6坏词")));
            Assert.Equal("Mixed Case ******", a.On(I6.Probe, "Echo", "w", "Mixed Case I6坏词"));
            // A reload whose query fails keeps the words loaded before.
            using (Dao v = new Dao("VISDB"))
            {
                // Renaming the table makes the reload query fail. The finally block restores the
                // name even if the assertion fails.
                v.En("rename table SYS_MGC to SYS_MGC_I26");
                try { Assert.Equal(true, a.On("SelveZa.action.SysAction", "reloadMgc")); }
                finally { v.En("rename table SYS_MGC_I26 to SYS_MGC"); }
            }
            // The words loaded before the failed reload still mask.
            Assert.Equal("a ******", a.On(I6.Probe, "Echo", "w", "a i6坏词"));
        }

        [Fact]
        public void Right_AllRightsListStaysCachedUntilRemoved()
        {
            Browser u2 = As("i6user2");
            Assert.Equal(2, u2.On(I6.Probe, "Free"));
            using (Dao v = new Dao("VISDB"))
            {
                // Gives Free a right that i6user2 lacks.
                v.En("insert into Sys_VALDEVEL_RIGHT (RCode,RName,RType) values (?,?,?)", I6.Probe + ".Free", "I6后加", 3);
                try
                {
                    // The list of all rights is cached, so the new row has no effect yet.
                    Assert.Equal(2, u2.On(I6.Probe, "Free"));
                    RightManager.RemoveCurrAllRight();
                    // After the cache is removed, Free needs the new right, and the refusal names
                    // it.
                    Assert.Equal("没有【I6后加】权限！", Err(() => u2.On(I6.Probe, "Free")));
                }
                finally
                {
                    v.En("delete from Sys_VALDEVEL_RIGHT where RCode=?", I6.Probe + ".Free");
                    // Removing the cache again after deleting the row lets later facts see Free as
                    // open.
                    RightManager.RemoveCurrAllRight();
                }
            }
        }

        [Fact]
        public void Right_MissingUserRightsListIsReported()
        {
            // I6Rights returns null for user 906103, which the check reports instead of refusing a
            // named right.
            Assert.Equal("没有可用的用户权限信息", Err(() => As("i6user3").On(I6.Probe, "Ok")));
        }
    }
}
