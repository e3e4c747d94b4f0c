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
    [OTable(TableName = "T_I9_ORDER", AutoCreate = true)]
    public class I9Order
    {
        [OField(IsKey = true)]
        public int OrderId { get; set; }
        [OField(Name = "合计")]
        public int Total { get; set; }
    }

    [OTable(TableName = "T_I9_LINE", AutoCreate = true)]
    public class I9Line
    {
        [OField(IsKey = true)]
        public int Lid { get; set; }
        public int OrderId { get; set; }
        public int Qty { get; set; }
    }

    [Collection("web")]
    public class ValdevelTests : HostTest
    {
        [Fact]
        public void DynamicClass_CompiledOnLookupSavedReadAndRecompiledAfterRemoveType()
        {
            SysAction a = new SysAction { IsLogin = true, Param = new YDict("Sid=1"), User = new LoginSys { UserID = 9, XName = "九", OrgCode = 90, OrgName = "九号机构" } };
            using (Dao vd = new Dao("VISDB"))
            using (Dao d = new Dao("DbDefault"))
            {
                OrmDao vis = new OrmDao(vd, a), orm = new OrmDao(d, a);
                vis.Save(new ValdevelClass { dcode = "i9dyn", dname = "动态" });
                vd.En("delete from SYS_Valdevel_ClassPro where dcode=?", "i9dyn");
                vis.Add(new ValdevelClassPro { dcode = "i9dyn", pcode = "Title", LName = "标题", InputType = "TextBox", isNull = true, IsRepeat = true, FLength = 50 });
                d.En("drop table if exists valdevel_i9dyn");
                a.removeType("i9dyn");
                object o = ObjectManager.CreateObject("Valdevel.i9dyn");
                o.GetType().GetField("Title").SetValue(o, "第一");
                orm.Add(o);
                object back = Assert.Single(orm.OFd("Valdevel.i9dyn", "*", "Title=?", new object[] { "第一" }));
                Assert.Equal("九号机构", back.GetType().GetField("valdevel_c_orgname").GetValue(back));
                Assert.Equal(90, back.GetType().GetField("valdevel_c_orgcode").GetValue(back));

                vis.Add(new ValdevelClassPro { dcode = "i9dyn", pcode = "Qty", LName = "数量", InputType = "IntInput", isNull = true, IsRepeat = true });
                a.removeType("i9dyn");
                d.En("drop table valdevel_i9dyn");
                o = ObjectManager.CreateObject("Valdevel.i9dyn");
                o.GetType().GetField("Qty").SetValue(o, 4);
                orm.Add(o);
                back = Assert.Single(orm.OFd("Valdevel.i9dyn", "*", "Qty=?", new object[] { 4 }));
                Assert.Equal(4, back.GetType().GetField("Qty").GetValue(back));
            }
        }

        [Fact]
        public void GetPro_WritesAStringArrayOnce()
        {
            Assert.Equal(" Items=new string[]{\"a\",\"b\"}", ValdevelManager.GetPro("Items", new[] { "a", "b" }));
        }

        [Fact]
        public void Eval_RunsExpressionsRightsAndFlowConditions()
        {
            OrmDao orm = new OrmDao((Dao)null, new SysAction { Param = new YDict("x=a") });
            Assert.Equal(3, Eval.Run("return that + data;", new object[] { 1, 2 }));
            Assert.True(Eval.EvalBool("{param.x}=='a' && {sysparam.SI90901}==0", orm, null));
            Assert.False(RightManager.HaveBdsRight(orm, "{param.x}!='a'"));
            EvalHandler h = new EvalHandler { Handler = (n, p) => n == "d" ? (object)p.Length : null };
            Assert.Equal(true, Eval.Run("{d.Amount}>5 && data=='r'", h, "r"));
            Exception e = Assert.Throws<Exception>(() => Eval.EvalBool("{param.x}==", orm, null));
            Assert.StartsWith("编译出错！", e.Message);
        }

        [Fact]
        public void StaEvent_WritesTheStatisticIntoTheTargetRow()
        {
            using (OrmDao orm = new OrmDao("DbDefault"))
            {
                YMemberMappingCollection m = ObjectManager.GetMemberMappings(typeof(I9Line));
                ObjectManager.GetMemberMappings(typeof(I9Order));
                orm.getDao().En("delete from T_I9_LINE");
                orm.getDao().En("delete from T_I9_ORDER");
                orm.Add(new I9Order { OrderId = 1 });
                I9Line l = new I9Line { Lid = 1, OrderId = 1, Qty = 3 };
                orm.Add(l);
                orm.Add(new I9Line { Lid = 2, OrderId = 1, Qty = 4 });
                string ev = "event=sta&type=add&orm=SelveZa.Tests.I9Order&sta=sum(Qty)&pro=Total";
                EventsManager.RunEvent(orm, m, l, ev, "add");
                Assert.Equal(7, orm.Get<I9Order>(1).Total);
                EventsManager.RunEvent(orm, m, l, ev + "&where=Lid={Lid}", "add");
                EventsManager.RunEvent(orm, m, l, ev, "upd");
                Assert.Equal(3, orm.Get<I9Order>(1).Total);
                Assert.Equal("合计超过最大值5", Assert.Throws<Exception>(() => EventsManager.RunEvent(orm, m, l, ev + "&max=5", "add")).Message);
                Assert.Equal("合计小于最小值8", Assert.Throws<Exception>(() => EventsManager.RunEvent(orm, m, l, ev + "&min=8", "add")).Message);
                l.OrderId = 2;
                Assert.Equal("更新目标失败！", Assert.Throws<Exception>(() => EventsManager.RunEvent(orm, m, l, ev, "add")).Message);
            }
        }

        [Fact]
        public void ActionCache_PageAnswersConfiguredActionsFromTheCacheUntilCleared()
        {
            using (OrmDao vis = new OrmDao("VISDB"))
            {
                vis.getDao().En("delete from SYS_Action_Cache where cparam=?", "i19,1");
                UtilTests.Page("t=acache").Close();
                vis.Add(new ActionCache { caction = "SelveZa.action.ItemAction.list", cparam = "i19,1", gqm = 5 });
                vis.Add(new ActionCache { caction = "SelveZa.action.SysAction.Print", cparam = "i19,1", gqm = 5 });
                UtilTests.Page("t=acache").Close();
            }
            string r = "&r=" + DateTime.Now.Ticks + "&pid=i19r&ItemStr=orm%3DSelveZa.valdevel.orm.BaseDictArea%26where%3DSUPERCODE%3D'i19r'";
            Func<string, string> list = q => WebFixture.Get("ClassName=SelveZa.action.ItemAction.list&i19=" + q + r);
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("delete from DictArea where SUPERCODE=?", "i19r");
                Assert.Contains("\"data\":[]", list("1"));
                Assert.Equal("[]", list("1&yt_directout=1"));
                d.En("insert into DictArea (CODE,NAME,SUPERCODE,OrgCode) values (?,?,?,?)", "i19a", "甲", "i19r", 0);
                Assert.Contains("甲", list("1"));
                Assert.Contains("甲", list("1&yt_directout=1"));
                d.En("update DictArea set NAME=? where CODE=?", "乙", "i19a");
            }
            Assert.Contains("甲", list("1"));
            Assert.Contains("乙", list("2"));
            Assert.Contains("乙", WebFixture.Get("ClassName=SelveZa.action.AreaDataAction.findTree&i19=1" + r));
            WebFixture.LoggedIn("ClassName=SelveZa.action.SysAction.DeleteAllCache&ctype=Action&vTag=SelveZa.action.ItemAction.list");
            Assert.Contains("乙", list("1"));
            Assert.Contains("没有操作的权限", WebFixture.Get("ClassName=SelveZa.action.SysAction.Print&i19=1" + r));
            Assert.Contains("AssemblysCount:", WebFixture.LoggedIn("ClassName=SelveZa.action.SysAction.Print&i19=1" + r));
        }
    }
}
