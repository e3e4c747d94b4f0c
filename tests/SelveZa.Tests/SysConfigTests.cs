/*
 * Seeds a platform once, with sid 907 bound to host i7.sys: a config row, parameter definitions
 * with per-organisation values, dictionary values, project types, departments, users and areas
 * across VISDB and DbDefault. Each test then calls actions through Browser instances, logged in as
 * the platform user, the GL user, the YB user or none, and compares the answers with the seeded
 * rows. The parameter tests trace which organisation's value or which definition default an action
 * returns, and which callers are refused. Cache tests change a row in the database and check that
 * the old value stays until a clear action runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using SelveZa.cache;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.valdevel.orm;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>Platform sid 907 on host i7.sys (organisation 907001) with a GL, a YB and a foreign organisation.</summary>
    public class SysConfigTests : HostTest
    {
        /// <summary>
        /// Class names for the parameter action, the item action and the system action, used with
        /// Par and On.
        /// </summary>
        const string P = "SelveZa.valdevel.orm.SysParamAction", A = "SelveZa.action.ItemAction", S = "SelveZa.action.SysAction";
        /// <summary>
        /// Static, because xUnit makes a new instance for each test; with parallel runs disabled,
        /// the seeding runs only once per test run.
        /// </summary>
        static bool seeded;
        public SysConfigTests()
        {
            if (seeded) return;
            seeded = true;
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            foreach (Type t in new[] { typeof(BaseDictValue), typeof(ValdevelProType), typeof(SysDurl), typeof(LoginSet) })
                SelveZa.valdevel.ObjectManager.GetMemberMappings(t);
            using (Dao v = new Dao("VISDB"))
            {
                v.En("delete from SYS_EP_SYSCONFIG where kid=?", 90700);
                // Binds host i7.sys to sid 907, organisation 907001, and the usesys list
                // "i7a,i7b".
                v.En("insert into SYS_EP_SYSCONFIG (kid,sid,url,sysname,orgcode,usesys) values (?,?,?,?,?,?)", 90700, 907, "i7.sys", "i7", 907001, "i7a,i7b");
                v.En("delete from SYS_PARAM_SET where Id between ? and ?", 907001, 907999);
                // Three definitions: 907001 (usesys i7a, default def1, a remark), 907002 (usesys
                // ALL, value 12.5) and 907003 (usesys i7z, value x).
                v.En("insert into SYS_PARAM_SET (Id,PName,usesys,sLevel,PValue,Remark) values (?,?,?,?,?,?),(?,?,?,?,?,?),(?,?,?,?,?,?)",
                    907001, "i7一", "i7a", "2,3", "def1", "备注一", 907002, "i7二", "ALL", "4", "12.5", "", 907003, "i7三", "i7z", "2", "x", "");
                v.En("delete from SYS_PARAM where Id between ? and ?", 907001, 907999);
                // Organisation 907002 stores "mine" for 907001, and organisation 907001 stores "7"
                // for 907002.
                v.En("insert into SYS_PARAM (Id,OrgCode,PValue) values (?,?,?),(?,?,?)", 907001, 907002, "mine", 907002, 907001, "7");
                v.En("delete from SYS_DICTVALUE where Gid=?", "i7g");
                // Group i7g has two sid 907 rows with ShowNum 2 and 1 and one sid 905 row; the
                // list test expects b then a, so only sid 907 rows come back, ordered by ShowNum.
                v.En("insert into SYS_DICTVALUE (Id,Gid,Sid,DName,DValue,ShowNum) values (?,?,?,?,?,?),(?,?,?,?,?,?),(?,?,?,?,?,?)",
                    "i7d1", "i7g", 907, "甲", "a", 2, "i7d2", "i7g", 907, "乙", "b", 1, "i7d3", "i7g", 905, "丙", "c", 0);
                v.En("delete from SYS_Valdevel_ProType where Code like ?", "i7p%");
                // One project type per sid; only the sid 907 one may appear in the list test.
                v.En("insert into SYS_Valdevel_ProType (Code,Name,Sid) values (?,?,?),(?,?,?)", "i7p1", "类一", 907, "i7p2", "类二", 905);
            }
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("delete from DEPARTMENT where Orgcode between ? and ?", 907001, 907005);
                // 907001 is the platform (Deptype 4); 907002 is an organisation under it, with
                // 907003 (Deptype 2) and 907005 below it; 907004 has parent 0 and sid 908.
                d.En("insert into DEPARTMENT (Orgcode,Orgname,Deptype,POrgCode,Sid,Ifuse) values (?,?,?,?,?,?),(?,?,?,?,?,?),(?,?,?,?,?,?),(?,?,?,?,?,?),(?,?,?,?,?,?)",
                    907001, "I7平台", 4, 0, 907, 1, 907002, "I7机构", 1, 907001, 907, 1, 907003, "I7医保", 2, 907002, 907, 1,
                    907004, "I7外机构", 1, 0, 908, 1, 907005, "I7子机构", 1, 907002, 907, 1);
                d.En("delete from DICTUSER where Userid between ? and ?", 907101, 907103);
                // The platform, GL and YB users belong to 907001, 907002 and 907003, and all use
                // the MD5 of password i5pw.
                foreach (object[] u in new[] { new object[] { 907101, "i7pt", 907001 }, new object[] { 907102, "i7gl", 907002 }, new object[] { 907103, "i7yb", 907003 } })
                    d.En("insert into DICTUSER (Userid,Xname,UserName,Userpwd,Orgcode,Depid,Sid,Ifuse) values (?,?,?,?,?,?,?,?)", u[0], u[1], u[1], StringUtil.GetMd5("i5pw"), u[2], 0, 907, 1);
                d.En("delete from DictArea where CODE like ?", "i7%");
                // Area i7a1 and its child belong to organisation 907002; i7z1 and its child belong
                // to organisation 0.
                d.En("insert into DictArea (CODE,NAME,SUPERCODE,OrgCode) values (?,?,?,?),(?,?,?,?),(?,?,?,?),(?,?,?,?)",
                    "i7a1", "甲区", "i7r", 907002, "i7a1001", "甲子", "i7a1", 907002, "i7z1", "零区", "i7r", 0, "i7z1001", "零子", "i7z1", 0);
            }
        }

        static Browser Login(string user)
        {
            Browser b = new Browser { Host = "i7.sys" };
            b.Login(user);
            return b;
        }
        /// <summary>
        /// Adds DB_Conn=VISDB so the parameter action works on the VISDB tables seeded above.
        /// </summary>
        static object Par(Browser b, string opt, params object[] kv) { return b.On(P, opt, kv.Concat(new object[] { "DB_Conn", "VISDB" }).ToArray()); }
        /// <summary>
        /// Assert.Throws matches the exact type, so a subclass of Exception fails the test; the
        /// message is returned for comparison.
        /// </summary>
        static string Err(Func<object> f) { return Assert.Throws<Exception>(f).Message; }

        [Fact]
        public void SysParamAction_AddEditGetFindByOrganisationType()
        {
            // cj has no login until the probe call below.
            Browser pt = Login("i7pt"), gl = Login("i7gl"), yb = Login("i7yb"), cj = new Browser { Host = "i7.sys" };
            Assert.Equal("非超级管理单位不能添加参数！", Err(() => Par(pt, "add", "Id", 907009, "OrgCode", 907001, "PValue", "z")));
            // After this call, cj's add of Id 907009 succeeds where the platform user's add
            // failed.
            cj.On("SelveZa.Tests.LoginProbe", "Other", "userid", 0, "orgcode", 907001, "deptid", 0, "username", "i7cj");
            Assert.Equal(907009, Par(cj, "add", "Id", 907009, "OrgCode", 907001, "PValue", "z"));
            // GL is refused for the foreign 907004, YB for its parent 907002, and the platform
            // user for 907004, which lies outside sid 907.
            Assert.Equal("没有操作权限", Err(() => Par(gl, "edit", "Id", 907001, "OrgCode", 907004, "PValue", "n")));
            Assert.Equal("没有操作权限", Err(() => Par(yb, "edit", "Id", 907001, "OrgCode", 907002, "PValue", "n")));
            Assert.Equal("没有操作权限", Err(() => Par(pt, "edit", "Id", 907001, "OrgCode", 907004, "PValue", "n")));
            // GL may write to its child 907005, and YB to its own 907003.
            Par(gl, "edit", "Id", 907001, "OrgCode", 907005, "PValue", "child");
            Par(yb, "edit", "Id", 907001, "OrgCode", 907003, "PValue", "own");
            Func<int, string> get = org => { SysParam p = (SysParam)Par(pt, "get", "Id", 907001, "OrgCode", org); return p.PValue + "|" + p.Remark; };
            // 907002, 907005 and 907003 have their own values; 907001 has no row for Id 907001 and
            // falls back to the default def1; every result carries the definition's remark.
            Assert.Equal("mine|备注一;child|备注一;own|备注一;def1|备注一", string.Join(";", new[] { 907002, 907005, 907003, 907001 }.Select(get)));
            Assert.Equal("907999参数未定义！", Err(() => Par(pt, "get", "Id", 907999, "OrgCode", 907001)));
            Assert.Equal("child|own", ((SysParam)Par(gl, "get", "Id", 907001, "OrgCode", 907005)).PValue + "|" + ((SysParam)Par(yb, "get", "Id", 907001, "OrgCode", 907003)).PValue);
            // YB reading its parent, GL reading the foreign organisation, and the platform user
            // reading it are all refused.
            Assert.Equal("没有操作权限|没有操作权限|没有操作权限", Err(() => Par(yb, "get", "Id", 907001, "OrgCode", 907002)) + "|"
                + Err(() => Par(gl, "get", "Id", 907001, "OrgCode", 907004)) + "|" + Err(() => Par(pt, "get", "Id", 907001, "OrgCode", 907004)));
            // Integer division keeps only Ids 907000 to 907999: 907001/1000 is 907.
            Func<Browser, int, string> find = (b, org) => string.Join(";", ((List<SysParam>)Par(b, "find", "OrgCode", org)).Where(p => p.Id / 1000 == 907).Select(p => p.Id + "=" + p.PValue));
            Assert.Equal("907001=mine", find(gl, 907001));
            // For 907002, Id 907001 gives its stored "mine", and Id 907002 gives the definition
            // value 12.5, since 907002 stores nothing for it.
            Assert.Equal("907001=mine;907002=12.5", find(pt, 907002));
            Assert.Equal("输入的机构编码不是，当前平台的机构", Err(() => find(pt, 907004)));
            // del takes the Id as a string and answers true.
            Assert.Equal(true, Par(pt, "del", "Id", "907001"));
        }

        [Fact]
        public void SysParam_ReadInActionsForUserOrPlatform_ClearParamRereads()
        {
            Browser gl = Login("i7gl");
            // For GL (organisation 907002), Id 907001 reads "mine"; the Int read of 907002 gives
            // 7, the value stored for 907001; the Decimal read gives the default 12.5; and a
            // caller without a login gets def1.
            Assert.Equal("mine|7|12.5|def1", gl.On(A, "GetSysParamStr", "id", 907001) + "|" + gl.On(A, "GetSysSParamInt", "id", 907002) + "|"
                + gl.On(A, "GetSysParamDecimal", "id", 907002) + "|" + new Browser { Host = "i7.sys" }.On(A, "GetSysParamStr", "id", 907001));
            Assert.Equal("x", gl.On(A, "GetSysParamStr", "id", 907003));
            Par(gl, "edit", "Id", 907003, "OrgCode", 907002, "PValue", "y");
            // The edit is not seen yet, because the first read was cached.
            Assert.Equal("x", gl.On(A, "GetSysParamStr", "id", 907003));
            gl.On(S, "ClearParam");
            // ClearParam drops the cache, and the next read finds the edited value.
            Assert.Equal("y", gl.On(A, "GetSysParamStr", "id", 907003));
            // An unknown parameter name gives null.
            Assert.Null(gl.On(S, "getOParam", "paramname", "x"));
        }

        [Fact]
        public void Config_IsTheRowOfTheHost_ClearConfigRereads()
        {
            Browser b = new Browser { Host = "i7.sys" };
            Assert.Equal(907001, b.On(A, "GetSOrgCode"));
            Assert.Equal(0, new Browser { Host = "i17.unbound" }.On(A, "GetSOrgCode")); // a host with no row: organisation 0
            using (Dao v = new Dao("VISDB"))
            {
                v.En("update SYS_EP_SYSCONFIG set orgcode=? where kid=?", 907002, 90700);
                try
                {
                    // The old organisation is still served from the cached config after the row
                    // changed.
                    Assert.Equal(907001, b.On(A, "GetSOrgCode"));
                    b.On(S, "ClearConfig");
                    Assert.Equal(907002, b.On(A, "GetSOrgCode"));
                }
                finally
                {
                    // Restores the row and clears the config cache in this process, so later tests
                    // see 907001 again.
                    v.En("update SYS_EP_SYSCONFIG set orgcode=? where kid=?", 907001, 90700);
                    SelveZa.valdevel.SysConfigManage.ClearConfig();
                }
            }
        }

        [Fact]
        public void ItemList_LiteralDictionaryAndOrmForms()
        {
            Browser b = new Browser { Host = "i7.sys" };
            // Each item is shown as Value,PValue,Text; PValue is empty except in the tree form.
            Func<string, string> list = s => string.Join(";", ((List<DTextValue>)b.On(A, "list", "ItemStr", s)).Select(t => t.Value + "," + t.PValue + "," + t.Text));
            // The literal form "value,text;value,text" is split as given.
            Assert.Equal("1,,已发送;2,,运行中", list("1,已发送;2,运行中"));
            Assert.Equal("b,,乙;a,,甲", list("SDict.i7g"));
            // Only i7p1, of sid 907, comes back, so {sysid} was filled with the host's sid.
            Assert.Equal("i7p1,,类一", list("orm=SelveZa.valdevel.orm.ValdevelProType&where=Sid={sysid}"));
            // With treeconfig, SUPERCODE becomes the PValue and NAME the text, and the where
            // clause picks the children of i7a1.
            Assert.Equal("i7a1001,i7a1,甲子", list("orm=SelveZa.valdevel.orm.BaseDictArea&treeconfig=CODE,SUPERCODE,NAME&where=SUPERCODE='i7a1'"));
            Assert.Equal("无效的选项配置【OrgType】", Err(() => list("OrgType")));
        }

        [Fact]
        public void AreaTree_OfTheUsersOrganisationElseOrganisationZero()
        {
            Func<Browser, string, string> tree = (b, pid) => string.Join(";", ((List<TreeNode>)b.On("SelveZa.action.AreaDataAction", "findTree", "pid", pid)).Select(n => n.id + "," + n.pid + "," + n.name));
            Browser gl = Login("i7gl");
            // GL sees only its own organisation's i7a1 under i7r, not organisation 0's i7z1.
            Assert.Equal("i7a1,i7r,甲区", tree(gl, "i7r"));
            // Under i7z1, where GL's organisation has no area, organisation 0's child is returned.
            Assert.Equal("i7z1001,i7z1,零子", tree(gl, "i7z1"));
            // Without a login, only organisation 0's area is listed.
            Assert.Equal("i7z1,i7r,零区", tree(new Browser { Host = "i7.sys" }, "i7r"));
        }

        [Fact]
        public void GetDUrl_StoresTheUrlExpiringInTwentyMinutes()
        {
            // Act.Run calls the action in-process on DbDefault; the return value is the stored
            // code.
            string code = (string)Act.Run("SelveZa.action.Api", "getDUrl", "url", "http://i7.sys/a?b=1");
            using (Dao v = new Dao("VISDB"))
            {
                DataTable t = v.Fd("select UUrl,GqDate from Sys_Valdevel_DURL where UCode=?", code);
                // The row is deleted before the asserts, so a failing assert leaves nothing
                // behind.
                v.En("delete from Sys_Valdevel_DURL where UCode=?", code);
                Assert.Equal("http://i7.sys/a?b=1", t.Rows[0][0]);
                // The expiry lies 19 to 21 minutes from now.
                Assert.InRange(((DateTime)t.Rows[0][1] - DateTime.Now).TotalMinutes, 19, 21);
            }
        }

        [Fact]
        public void Maintenance_PrintCachesAndLog()
        {
            // (?s) lets .* cross lines; the sections must appear in this order, with a numeric
            // config count.
            Assert.Matches("(?s)^ClassFactory.*AssemblyLocator.*SysConfigManage\\s+ConfigsCount:\\d+.*ObjectManager", (string)Act.Run(S, "Print"));
            CacheManage.Add("i7/a.b", 1, "i7c", 0, "i7t");
            CacheManage.Add("i7/c", 2, "i7c", 0, "i7t");
            // Two entries of type i7c carry tag i7t, and one sits in DxConfig.
            CacheManage.Add("i7", 3, "DxConfig", 0, null);
            // After this call only i7/a.b of type i7c reads 0, so this key form names that one
            // entry.
            Act.Run(S, "DeleteCache", "vKey", "i7_yt_ayt_ytb", "ctype", "i7c");
            Act.Run(S, "ClearDxConfig");
            // A missing entry reads as 0 through Get<int>.
            Assert.Equal("0|2|0", CacheManage.Get<int>("i7/a.b", "i7c") + "|" + CacheManage.Get<int>("i7/c", "i7c") + "|" + CacheManage.Get<int>("i7", "DxConfig"));
            Act.Run(S, "PrintKey");
            // Removes the remaining entries of type i7c with tag i7t.
            Act.Run(S, "DeleteAllCache", "ctype", "i7c", "vTag", "i7t");
            Assert.Equal(0, CacheManage.Get<int>("i7/c", "i7c"));
            // Polls the log up to 50 times, 100 ms apart, since the delete's tab-separated line
            // may not be there at once.
            for (int i = 0; i < 50 && !((string)Act.Run(S, "log")).Contains("i7c\ti7/c\t"); i++) Thread.Sleep(100);
            Assert.Contains("i7c\ti7/c\t", (string)Act.Run(S, "log"));
        }
    }
}
