/*
 * Tests dynamic classes built from SYS_Valdevel class and property rows, attribute-driven member
 * mappings, helper functions, a worker queue, expression evaluation, statistic events and the
 * action cache. The database tests use two connections: "VISDB" holds metadata and cache rules,
 * and "DbDefault" holds business rows. Each test deletes its own rows first so that it can run
 * again. The web tests go through `UtilTests.Page` and `WebFixture`, and the xUnit "web"
 * collection keeps them from running in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using SelveZa.action;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.valdevel;
using SelveZa.valdevel.eventbs;
using SelveZa.valdevel.orm;
using SelveZa.valdevel.right;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>
    /// Target of the statistic event test; the Name "合计" on Total is the text the event's min/max
    /// error messages start with.
    /// </summary>
    [OTable(TableName = "T_I9_ORDER", AutoCreate = true)]
    public class I9Order
    {
        [OField(IsKey = true)]
        public int OrderId { get; set; }
        [OField(Name = "合计")]
        public int Total { get; set; }
    }

    /// <summary>
    /// Source rows for the statistic event; Qty is summed into the I9Order row with the same
    /// OrderId.
    /// </summary>
    [OTable(TableName = "T_I9_LINE", AutoCreate = true)]
    public class I9Line
    {
        [OField(IsKey = true)]
        public int Lid { get; set; }
        public int OrderId { get; set; }
        public int Qty { get; set; }
    }

    /// <summary>A parent-child self join (Link) and child rows read with a two-character operator (Dao).</summary>
    [OTable(TableName = "T_I26_NODE")]
    public class I26Node
    {
        [OField(IsKey = true)]
        public int Id { get; set; }
        public int Pid { get; set; }
        /// <summary>
        /// The mapping test expects this join text to appear in OtherWhere as "left join T_I26_NODE
        /// on p.Id=a.Pid".
        /// </summary>
        [OField(Gdt = GetDataType.Link, DataSource = "orm=SelveZa.Tests.I26Node&where=p.Id=a.Pid&cols=p.Pid PPid")]
        public int PPid { get; set; }
        /// <summary>
        /// The "&gt;=" operator is the two-character case; the mapping test expects MyParams for
        /// Lines to be exactly { "Qty" }.
        /// </summary>
        [OField(Gdt = GetDataType.Dao, DataSource = "SelveZa.Tests.I9Line where Qty>={Pid}")]
        public List<I9Line> Lines { get; set; }
    }

    [Collection("web")]
    public class ValdevelTests : HostTest
    {
        [Fact]
        public void DynamicClass_CompiledOnLookupSavedReadAndRecompiledAfterRemoveType()
        {
            // The user's OrgCode 90 and OrgName are what the assertions below expect stamped into
            // the saved row's valdevel_c_orgcode and valdevel_c_orgname fields.
            SysAction a = new SysAction { IsLogin = true, Param = new YDict("Sid=1"), User = new LoginSys { UserID = 9, XName = "九", OrgCode = 90, OrgName = "九号机构" } };
            using (Dao vd = new Dao("VISDB"))
            using (Dao d = new Dao("DbDefault"))
            {
                // vis writes class metadata into VISDB; orm writes the dynamic rows into
                // DbDefault.
                OrmDao vis = new OrmDao(vd, a), orm = new OrmDao(d, a);
                vis.Save(new ValdevelClass { dcode = "i9dyn", dname = "动态" });
                // Old property rows are cleared so a rerun starts with Title as the only defined
                // property.
                vd.En("delete from SYS_Valdevel_ClassPro where dcode=?", "i9dyn");
                vis.Add(new ValdevelClassPro { dcode = "i9dyn", pcode = "Title", LName = "标题", InputType = "TextBox", isNull = true, IsRepeat = true, FLength = 50 });
                // Dropping the table and the cached type makes the lookup below build both from
                // the current metadata.
                d.En("drop table if exists valdevel_i9dyn");
                a.removeType("i9dyn");
                object o = ObjectManager.CreateObject("Valdevel.i9dyn");
                // Dynamic members are public fields, so they are read with GetField, not
                // GetProperty.
                o.GetType().GetField("Title").SetValue(o, "第一");
                orm.Add(o);
                object back = Assert.Single(orm.OFd("Valdevel.i9dyn", "*", "Title=?", new object[] { "第一" }));
                Assert.Equal("九号机构", back.GetType().GetField("valdevel_c_orgname").GetValue(back));
                Assert.Equal(90, back.GetType().GetField("valdevel_c_orgcode").GetValue(back));

                // Qty is not in the type built above, so GetField("Qty") below only succeeds on a
                // type rebuilt after removeType.
                vis.Add(new ValdevelClassPro { dcode = "i9dyn", pcode = "Qty", LName = "数量", InputType = "IntInput", isNull = true, IsRepeat = true });
                a.removeType("i9dyn");
                // The old table has no Qty column, so it is dropped before the rebuilt type saves
                // a row.
                d.En("drop table valdevel_i9dyn");
                o = ObjectManager.CreateObject("Valdevel.i9dyn");
                o.GetType().GetField("Qty").SetValue(o, 4);
                orm.Add(o);
                back = Assert.Single(orm.OFd("Valdevel.i9dyn", "*", "Qty=?", new object[] { 4 }));
                Assert.Equal(4, back.GetType().GetField("Qty").GetValue(back));
            }
        }

        [Fact]
        public void DynamicClass_QuotesAndBackslashesStayInTheirValues()
        {
            SysAction a = new SysAction { IsLogin = true, Param = new YDict("Sid=1"), User = new LoginSys { UserID = 9 } };
            using (Dao vd = new Dao("VISDB"))
            {
                OrmDao vis = new OrmDao(vd, a);
                // The quote in dname, the backslash in RegStr and the quote in DefValue must reach
                // the built type's attributes unchanged.
                vis.Save(new ValdevelClass { dcode = "i26q", dname = "引\"号" });
                vd.En("delete from SYS_Valdevel_ClassPro where dcode=?", "i26q");
                vis.Add(new ValdevelClassPro { dcode = "i26q", pcode = "Code", LName = "编码", InputType = "TextBox", isNull = true, IsRepeat = true, RegStr = @"^\d+$", DefValue = "a\"b" });
                a.removeType("i26q");
                Type t = ObjectManager.CreateObject("Valdevel.i26q").GetType();
                OField f = (OField)t.GetField("Code").GetCustomAttributes(typeof(OField), true)[0];
                // The three values are joined with '|', so the expected text is the raw inputs
                // ^\d+$, a"b and 引"号 in that order.
                Assert.Equal("^\\d+$|a\"b|引\"号", f.RegStr + "|" + f.DefValue + "|" + ((OTable)t.GetCustomAttributes(typeof(OTable), true)[0]).CName);
            }
        }

        [Fact]
        public void Mappings_SelfJoinAndTwoCharacterOperator()
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(typeof(I26Node));
            Assert.Contains("left join T_I26_NODE on p.Id=a.Pid", m.OtherWhere);
            Assert.Equal(new[] { "Qty" }, m.Childs["Lines"].MyParams);
        }

        [Fact]
        public void Function_RetriesInALoopAndRanksTiedZerosAlike()
        {
            int n = 0;
            // The predicate is true only on its 1,000,000th call, so n ending at exactly 1000000
            // shows it was called until true and never again after.
            ValdevelFunction.Recursion(() => ++n == 1000000);
            Assert.Equal(1000000, n);
            // Values 0, 0 and 5: c ranks 1, and the tied a and b both get rank 2, not 2 and 3.
            List<PmjsObj> l = new List<PmjsObj> { new PmjsObj { key = "a", value = 0 }, new PmjsObj { key = "b", value = 0 }, new PmjsObj { key = "c", value = 5 } };
            Dictionary<string, int> pm = ValdevelFunction.JsPm(l);
            Assert.Equal("1|2|2", pm["c"] + "|" + pm["a"] + "|" + pm["b"]);
        }

        [Fact]
        public void YQueue_OfAValueTypeRunsOnlyAddedItems()
        {
            YQueue<int> q = new YQueue<int>();
            int runs = 0, got = -1;
            // Runs and the last value received are counted so the asserts can tell an empty queue
            // from one that handled default(int).
            q.OnRun += x => { runs++; got = x; };
            q.Start();
            // With nothing added, 200 ms passes and OnRun must not fire.
            System.Threading.Thread.Sleep(200);
            Assert.Equal(0, runs);
            q.Add(7);
            System.Threading.Thread.Sleep(200);
            q.Stop();
            // Exactly one run with 7 shows only the added item was handled.
            Assert.Equal("1|7", runs + "|" + got);
        }

        [Fact]
        public void GetPro_WritesAStringArrayOnce()
        {
            // The expected output is C# initializer text with a leading space, and the array is
            // written once.
            Assert.Equal(" Items=new string[]{\"a\",\"b\"}", ValdevelManager.GetPro("Items", new[] { "a", "b" }));
        }

        [Fact]
        public void Eval_RunsExpressionsRightsAndFlowConditions()
        {
            // A null Dao is enough here because these expressions read only the action's
            // parameters.
            OrmDao orm = new OrmDao((Dao)null, new SysAction { Param = new YDict("x=a") });
            // The object array's values 1 and 2 are bound to `that` and `data`, so the sum is 3.
            Assert.Equal(3, Eval.Run("return that + data;", new object[] { 1, 2 }));
            Assert.True(Eval.EvalBool("{param.x}=='a' && {sysparam.SI90901}==0", orm, null));
            // The rule is false because param x is "a", so HaveBdsRight returns false.
            Assert.False(RightManager.HaveBdsRight(orm, "{param.x}!='a'"));
            // The handler answers placeholder names equal to "d" with p.Length and anything else
            // with null; "r" is passed as `data`.
            EvalHandler h = new EvalHandler { Handler = (n, p) => n == "d" ? (object)p.Length : null };
            Assert.Equal(true, Eval.Run("{d.Amount}>5 && data=='r'", h, "r"));
            Assert.True(Eval.EvalBool("{param.variety}=='b'", new OrmDao((Dao)null, new SysAction { Param = new YDict("variety=b") }), null));
            // An incomplete comparison fails to compile, and the exception message starts with
            // "编译出错！".
            Exception e = Assert.Throws<Exception>(() => Eval.EvalBool("{param.x}==", orm, null));
            Assert.StartsWith("编译出错！", e.Message);
        }

        [Fact]
        public void StaEvent_WritesTheStatisticIntoTheTargetRow()
        {
            using (OrmDao orm = new OrmDao("DbDefault"))
            {
                YMemberMappingCollection m = ObjectManager.GetMemberMappings(typeof(I9Line));
                // I9Order's mappings are built too, though only I9Line's are passed to RunEvent.
                ObjectManager.GetMemberMappings(typeof(I9Order));
                orm.getDao().En("delete from T_I9_LINE");
                orm.getDao().En("delete from T_I9_ORDER");
                orm.Add(new I9Order { OrderId = 1 });
                I9Line l = new I9Line { Lid = 1, OrderId = 1, Qty = 3 };
                orm.Add(l);
                orm.Add(new I9Line { Lid = 2, OrderId = 1, Qty = 4 });
                string ev = "event=sta&type=add&orm=SelveZa.Tests.I9Order&sta=sum(Qty)&pro=Total";
                // sum(Qty) over lines with OrderId 1 is 3 + 4 = 7, which is written into Total.
                EventsManager.RunEvent(orm, m, l, ev, "add");
                Assert.Equal(7, orm.Get<I9Order>(1).Total);
                // The where clause narrows the sum to Lid 1, which sets Total to 3.
                EventsManager.RunEvent(orm, m, l, ev + "&where=Lid={Lid}", "add");
                // The event is declared with type=add, and Total staying 3 shows the "upd" run
                // changes nothing.
                EventsManager.RunEvent(orm, m, l, ev, "upd");
                Assert.Equal(3, orm.Get<I9Order>(1).Total);
                // The sum of 7 is above max 5 and below min 8, so both calls throw messages built
                // from the field name "合计" and the limit.
                Assert.Equal("合计超过最大值5", Assert.Throws<Exception>(() => EventsManager.RunEvent(orm, m, l, ev + "&max=5", "add")).Message);
                Assert.Equal("合计小于最小值8", Assert.Throws<Exception>(() => EventsManager.RunEvent(orm, m, l, ev + "&min=8", "add")).Message);
                // No I9Order row has OrderId 2, so the target update fails and throws.
                l.OrderId = 2;
                Assert.Equal("更新目标失败！", Assert.Throws<Exception>(() => EventsManager.RunEvent(orm, m, l, ev, "add")).Message);
            }
        }

        [Fact]
        public void ActionCache_PageAnswersConfiguredActionsFromTheCacheUntilCleared()
        {
            using (OrmDao vis = new OrmDao("VISDB"))
            {
                // Only rules whose cparam starts with "i19," are removed, so other tests' cache
                // rules stay.
                vis.getDao().En("delete from SYS_Action_Cache where cparam like ?", "i19,%");
                UtilTests.Page("t=acache").Close();
                // Both rules key on i19=1 with gqm 5, and the Page call reloads them.
                vis.Add(new ActionCache { caction = "SelveZa.action.ItemAction.list", cparam = "i19,1", gqm = 5 });
                vis.Add(new ActionCache { caction = "SelveZa.action.SysAction.Print", cparam = "i19,1", gqm = 5 });
                UtilTests.Page("t=acache").Close();
            }
            // The ticks make every run's URLs new, and ItemStr selects DictArea rows under the
            // test's SUPERCODE.
            string r = "&r=" + DateTime.Now.Ticks + "&pid=i19r&ItemStr=orm%3DSelveZa.valdevel.orm.BaseDictArea%26where%3DSUPERCODE%3D'i19r'";
            Func<string, string> list = q => WebFixture.Get("ClassName=SelveZa.action.ItemAction.list&i19=" + q + r);
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("delete from DictArea where SUPERCODE=?", "i19r");
                // The plain answer and the yt_directout answer are checked separately; the direct
                // output is a bare JSON array.
                Assert.Contains("\"data\":[]", list("1"));
                Assert.Equal("[]", list("1&yt_directout=1"));
                d.En("insert into DictArea (CODE,NAME,SUPERCODE,OrgCode) values (?,?,?,?)", "i19a", "甲", "i19r", 0);
                // "甲" appears here even though the same request returned an empty list before the
                // insert.
                Assert.Contains("甲", list("1"));
                Assert.Contains("甲", list("1&yt_directout=1"));
                d.En("update DictArea set NAME=? where CODE=?", "乙", "i19a");
            }
            // The rename to "乙" is not visible for i19=1, which is served from the cache, while
            // i19=2 and findTree have no rule and read fresh data.
            Assert.Contains("甲", list("1"));
            Assert.Contains("乙", list("2"));
            Assert.Contains("乙", WebFixture.Get("ClassName=SelveZa.action.AreaDataAction.findTree&i19=1" + r));
            // Clearing ItemAction.list's cache makes the next i19=1 request show the renamed "乙".
            WebFixture.LoggedIn("ClassName=SelveZa.action.SysAction.DeleteAllCache&ctype=Action&vTag=SelveZa.action.ItemAction.list");
            Assert.Contains("乙", list("1"));
            // A cache rule for Print does not skip its permission check: anonymous calls are
            // refused, and logged-in calls get the real output.
            Assert.Contains("没有操作的权限", WebFixture.Get("ClassName=SelveZa.action.SysAction.Print&i19=1" + r));
            Assert.Contains("AssemblysCount:", WebFixture.LoggedIn("ClassName=SelveZa.action.SysAction.Print&i19=1" + r));

            // An edited rule (same number of rows) applies after the reload; the key holds each
            // parameter's name and value unless the name is excluded as a whole.
            using (OrmDao vis = new OrmDao("VISDB"))
                vis.getDao().En("update SYS_Action_Cache set cparam=?, pcparam=? where caction=?", "i19,2", "ItemStrX", "SelveZa.action.ItemAction.list");
            // The reload picks up the edited rule, so i19=2 is now cached and still shows "乙"
            // after the rename to "丙".
            UtilTests.Page("t=acache").Close();
            Assert.Contains("乙", list("2"));
            using (Dao d = new Dao("DbDefault")) d.En("update DictArea set NAME=? where CODE=?", "丙", "i19a");
            Assert.Contains("乙", list("2"));
            string r2 = "&r=" + DateTime.Now.Ticks;
            Func<string, string> lit = q => WebFixture.Get("ClassName=SelveZa.action.ItemAction.list&i19=2" + r2 + q);
            // ItemStr is not excluded by the rule's "ItemStrX", so a different ItemStr value gets
            // a different cache entry and lacks "甲".
            Assert.Contains("甲", lit("&ItemStr=" + Uri.EscapeDataString("1,甲")));
            Assert.DoesNotContain("甲", lit("&ItemStr=" + Uri.EscapeDataString("1,乙")));
            Assert.Contains("甲", lit("&a=&ItemStr=" + Uri.EscapeDataString("1,甲;2,乙")));
            // Joined as text, these values would equal the previous request's values, but no "甲"
            // shows that a and ItemStr stay apart in the key.
            Assert.DoesNotContain("甲", lit("&a=" + Uri.EscapeDataString("1,甲;") + "&ItemStr=" + Uri.EscapeDataString("2,乙")));
        }
    }
}
