/*
 * Drives the flow engine through I10BillAction for the I10Bill record class. The Flow definition,
 * the flow-use binding for platform organisation 910001, and users of child organisation 910002
 * are seeded once per process. Each test inserts a bill and starts its flow as a logged-in Browser
 * on host i10.flow. It then moves steps through the action, or reads them through it, and checks
 * the instance, run-node and bill rows. The instance and run-node rows are read from VISDB and the
 * bill from DbDefault. Bill ids differ per test because T_I10_BILL is cleared only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using SelveZa.action;
using SelveZa.db;
using SelveZa.flow;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.valdevel.orm;
using Xunit;

namespace SelveZa.Tests
{
    [OTable(TableName = "T_I10_BILL", CName = "报销表", StatusFiled = "Status", TextFiled = "Title", AutoCreate = true)]
    public class I10Bill
    {
        [OField(IsKey = true)]
        public int BillId { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public int Amount { get; set; }
        public int Applicant { get; set; }
    }

    /// <summary>A business action on I10Bill that drives the flow engine.</summary>
    public class I10BillAction : BaseAction
    {
        /// <summary>
        /// Matches the FClassName stored in the seeded flow-use row, which is how the engine finds
        /// this flow.
        /// </summary>
        const string C = "SelveZa.Tests.I10Bill";
        public override bool IsValidRight(string Method) { return false; }
        public string Start() { return FlowFun.Start(ormDao, C); }
        /// <summary>
        /// Rebuilds the engine state for a stored instance on every call.
        /// </summary>
        FlowRun Run(string fdid) { return new FlowRun(ormDao, C, FlowDataAction.GetFlow(ormDao, fdid), null); }
        public FlowDataRunNode Step(string fdid) { return Run(fdid).GetRunNode(); }
        public string Lines(string fdid) { return string.Join(",", Run(fdid).getToLine().Select(l => l.lid + l.name)); }
        /// <summary>
        /// Sets the approval text on the current node, then moves along the given line. The result
        /// joins Next's return value, the request's ClassName, and the value the Done event left in
        /// Param under its "...Done.rs" key.
        /// </summary>
        public string Next(string fdid, string line, string res)
        {
            FlowRun r = Run(fdid);
            FlowDataRunNode n = r.GetRunNode();
            n.ApplyRes = res;
            return r.Next(n, line) + "|" + Param["ClassName"] + "|" + Param.Get("SelveZa.Tests.I10BillAction.Done.rs");
        }
        /// <summary>
        /// Run as the end node's event: the event string sets memo from Title, so bill "单3" yields
        /// "单3!".
        /// </summary>
        public string Done() { return Param["memo"] + "!"; }
        public string NextAlone(string fdid, string line)
        {
            using (OrmDao o = new OrmDao("DbDefault"))
            {
                // Uses its own OrmDao and a YDict holding only score 8 in place of the request
                // values; the test below shows fint2 set to 8 and no event result.
                FlowRun r = new FlowRun(o, C, FlowDataAction.GetFlow(o, fdid), new YDict(new Dictionary<string, object> { { "score", 8 } }));
                return r.Next(r.GetRunNode(), line);
            }
        }
        public string Lists()
        {
            // The first part lists pending run nodes matching the key, as title plus step name.
            // The second lists instances of the user's organisation, as FName:FDataStatus.
            return string.Join(",", new FlowRun(ormDao).GetRunData(C, null, Param.GetStr("key")).Select(r => r.FName + r.RName))
                + "|" + string.Join(",", FlowDataAction.FindFlowData(ormDao, C, User.OrgCode).Select(f => f.FName + ":" + f.FDataStatus));
        }
    }

    [Collection("web")]
    public class FlowTests : HostTest
    {
        /// <summary>
        /// Nodes n0..n4 run from start through fill-in (n1), review (n2) and decision (n3) to end
        /// (n4). From n2, line l3 approves and l4 rejects back to n1. Line l5 from n3 to n4 carries
        /// the condition Amount &lt; 1000. n2 is assigned to user 910101, and n4 sets status 2,
        /// sets fint2 from score and runs the Done event.
        /// </summary>
        const string Flow = "{'Flowid':'i10flow','FlowName':'I10报销','Nodes':[{'nid':'n0','name':'开始','type':'start round mix'},"
            + "{'nid':'n1','name':'填报','type':'task'},{'nid':'n2','name':'审核','type':'task'},{'nid':'n3','name':'金额判断','type':'node'},{'nid':'n4','name':'结束','type':'end round'}],"
            + "'Lines':[{'lid':'l1','from':'n0','to':'n1'},{'lid':'l2','from':'n1','to':'n2','name':'提交'},{'lid':'l3','from':'n2','to':'n3','name':'同意'},"
            + "{'lid':'l4','from':'n2','to':'n1','name':'不通过'},{'lid':'l5','from':'n3','to':'n4','name':'小额'}],"
            + "'Data':[{'Tid':'n1','Status':'0'},{'Tid':'n2','Status':'1','UserIds':'910101','MainUpdate':'UM:Applicant={UserId}'},{'Tid':'n3','Status':'1'},"
            + "{'Tid':'n4','Status':'2','MainUpdate':'UF:fint2={score}','EventStr':'memo=Title;SelveZa.Tests.I10BillAction.Done'},{'Tid':'l5','ApplyFields':'{d.Amount}<1000'}]}";
        const string A = "SelveZa.Tests.I10BillAction";
        /// <summary>
        /// The constructor runs for every test, and the static flag limits seeding to the first
        /// one.
        /// </summary>
        static bool seeded;

        public FlowTests()
        {
            if (seeded) return;
            seeded = true;
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            foreach (Type t in new[] { typeof(I10Bill), typeof(FlowData), typeof(FlowDataRunNode), typeof(FlowUse), typeof(LoginSet) })
                SelveZa.valdevel.ObjectManager.GetMemberMappings(t);
            using (Dao v = new Dao("VISDB"))
            {
                v.En("delete from SYS_EP_SYSCONFIG where kid=?", 91000);
                // Maps host i10.flow to platform sid 910 and organisation 910001; As logs in on
                // this host.
                v.En("insert into SYS_EP_SYSCONFIG (kid,sid,url,sysname,orgcode) values (?,?,?,?,?)", 91000, 910, "i10.flow", "i10", 910001);
                v.En("delete from Sys_Valdevel_Flow where Flowid=?", "i10flow");
                // The definition is written with single quotes to stay readable, and the quotes
                // are turned into double quotes before it is stored.
                v.En("insert into Sys_Valdevel_Flow (Flowid,Title,FContent) values (?,?,?)", "i10flow", "I10报销", Flow.Replace('\'', '"'));
                v.En("delete from SYS_Valdevel_Flow_Use where FUid=?", "i10use");
                // The flow is bound to 910001, while the users belong to 910002, whose parent is
                // 910001.
                v.En("insert into SYS_Valdevel_Flow_Use (FUid,Flowid,FClassName,Orgcode) values (?,?,?,?)", "i10use", "i10flow", "SelveZa.Tests.I10Bill", 910001);
                v.En("delete from SYS_Valdevel_Flow_Data_Run where NClassName=?", "SelveZa.Tests.I10Bill");
                v.En("delete from SYS_Valdevel_Flow_Data where FClassName=?", "SelveZa.Tests.I10Bill");
            }
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("delete from T_I10_BILL");
                d.En("delete from DEPARTMENT where Orgcode in (?,?)", 910001, 910002);
                // Two rows: 910001 (Deptype 4, no parent) and 910002 (Deptype 1, parent 910001).
                d.En("insert into DEPARTMENT (Orgcode,Orgname,Deptype,Sid,Ifuse,porgcode) values (?,?,?,?,?,?),(?,?,?,?,?,?)",
                    910001, "I10平台", 4, 910, 1, 0, 910002, "I10机构", 1, 910, 1, 910001);
                d.En("delete from DICTUSER where Userid in (?,?)", 910101, 910102);
                // 910101 becomes "i10user1" and 910102 "i10user2", both with the password hash of
                // "i5pw".
                foreach (int id in new[] { 910101, 910102 })
                    d.En("insert into DICTUSER (Userid,Xname,UserName,Tel,Userpwd,Orgcode,Depid,Sid,Ifuse) values (?,?,?,?,?,?,?,?,?)",
                        id, "I10用户" + (id - 910100), "i10user" + (id - 910100), "1391000" + id % 10000, StringUtil.GetMd5("i5pw"), 910002, 0, 910, 1);
            }
        }

        static Browser As(string user)
        {
            Browser b = new Browser { Host = "i10.flow" };
            b.Login(user);
            return b;
        }

        /// <summary>
        /// Adds the bill with status 0, then starts its flow as the browser's user and returns the
        /// new instance id.
        /// </summary>
        static string Started(Browser b, int id, int amount)
        {
            using (OrmDao orm = new OrmDao("DbDefault"))
                orm.Add(new I10Bill { BillId = id, Title = "单" + id, Status = "0", Amount = amount });
            return (string)b.On(A, "Start", "BillId", id);
        }

        [Fact]
        public void GetFlow_OverHttpFallsBackToTheParentOrganisation()
        {
            CookieContainer jar = new CookieContainer();
            Assert.Contains("\"UserID\":910101", WebFixture.Get("ClassName=SelveZa.action.LoginAction.Login&username=i10user1&password=i5pw&OS=t", jar, "i10.flow"));
            string r = WebFixture.Get("ClassName=SelveZa.action.FlowAction.getFlow&TClassName=SelveZa.Tests.I10Bill", jar, "i10.flow");
            Assert.Contains("\"Flowid\":\"i10flow\"", r);
            Assert.Contains("\"Orgcode\":910001", r);
            // A class with no flow bound yields a null data field rather than an error.
            Assert.Contains("\"data\":null", WebFixture.Get("ClassName=SelveZa.action.FlowAction.getFlow&TClassName=SelveZa.Tests.None", jar, "i10.flow"));
        }

        [Fact]
        public void FlowCache_ParsesTheStoredDefinition()
        {
            Flow f = FlowCache.Get("i10flow");
            Assert.Equal("I10报销|5|5|{d.Amount}<1000", f.FlowName + "|" + f.Nodes.Count + "|" + f.Lines.Count + "|" + f.Data.Last().ApplyFields);
            Assert.Null(FlowCache.Get("i10none"));
            // Cleared so that later reads reload the stored definition.
            FlowCache.Clear("i10flow");
        }

        static object Row(string sql, string fdid)
        {
            // Flow instance and run-node tables live on the VISDB connection.
            using (Dao v = new Dao("VISDB")) return v.Es(sql, fdid);
        }

        static string Bill(int id)
        {
            using (OrmDao orm = new OrmDao("DbDefault")) { I10Bill x = orm.Get<I10Bill>(id); return x.Status + "|" + x.Applicant; }
        }

        [Fact]
        public void Start_WritesTheInstanceItsFirstStepAndTheRecordStatus()
        {
            string fdid = Started(As("i10user2"), 1, 500);
            // The instance is keyed by BillId=1 and belongs to 910002, the starter's organisation.
            Assert.Equal("2|1|BillId|1|910002", Row("select concat(FStatus,'|',FDataStatus,'|',FKeys,'|',FKeyValue,'|',Orgcode) from SYS_Valdevel_Flow_Data where FDid=?", fdid));
            // Start moves past n1 straight to n2, assigned to 910101.
            Assert.Equal("n2|1|910101|[报销]单1", Row("select concat(Tid,'|',MStatus,'|',RUserIds,'|',Title) from SYS_Valdevel_Flow_Data_Run where FDid=?", fdid));
            // Entering n2 set the bill's status to 1 and set Applicant to the starter's id,
            // 910102.
            Assert.Equal("1|910102", Bill(1));
        }

        [Fact]
        public void GetRunNode_GivesTheStepOnlyToAUserItNames()
        {
            string fdid = Started(As("i10user2"), 2, 500);
            Browser a = As("i10user1");
            FlowDataRunNode n = (FlowDataRunNode)a.On(A, "Step", "fdid", fdid);
            Assert.Equal("审核|1", n.RName + "|" + n.RStatus);
            Assert.Equal("l3同意,l4不通过", a.On(A, "Lines", "fdid", fdid));
            using (OrmDao v = new OrmDao("VISDB")) Assert.Equal(fdid, FlowDataAction.GetRunNodeByNid(v, n.Nid).FDid);
            // The step and its lines are given only to a user named on it, so the starter gets
            // none.
            Assert.Null(As("i10user2").On(A, "Step", "fdid", fdid));
            Assert.Equal("", As("i10user2").On(A, "Lines", "fdid", fdid));
        }

        [Fact]
        public void Next_ApprovesThroughTheDecisionToTheEndRunningItsFieldsAndEvents()
        {
            string fdid = Started(As("i10user2"), 3, 500);
            Browser a = As("i10user1");
            // The two-second wait lets FApplyTime, checked below as a digit from 2 to 9, reach 2.
            System.Threading.Thread.Sleep(2000);
            // The extra "score" value 7 in the request ends up in n4's FInt2.
            Assert.Equal(fdid + "|" + A + "|单3!", a.On(A, "Next", "fdid", fdid, "line", "l3", "res", "好", "score", "7"));
            Assert.Matches("^6\\|2\\|[2-9]$", (string)Row("select concat(FStatus,'|',FDataStatus,'|',FApplyTime) from SYS_Valdevel_Flow_Data where FDid=?", fdid));
            // n2 records the approval text and user, n3 records that it was reached by the approve
            // line, and n4 records the Amount condition and score 7.
            Assert.Equal("n2:6,1,好,910101,0;n3:6,1,条件：线=同意,0;n4:6,1,条件：{d.Amount}<1000,7",
                Row("select group_concat(concat(Tid,':',MStatus,',',IsApplyTg,',',if(Tid='n2',concat(ApplyRes,',',ApplyUserId),RRmark),',',FInt2) order by Nid separator ';') from SYS_Valdevel_Flow_Data_Run where FDid=?", fdid));
            Assert.Equal("2|910102", Bill(3));
            Assert.DoesNotContain("单3:", ((string)a.On(A, "Lists")).Split('|')[1]);
            // A finished bill cannot be started again.
            Assert.Equal("Flow:该审批已经结束！", Assert.Throws<Exception>(() => As("i10user2").On(A, "Start", "BillId", 3)).Message);
            fdid = Started(As("i10user2"), 4, 5000);
            // With Amount 5000, l5's condition fails at n3. Next returns "begin", no event runs,
            // and the bill goes back to status 0.
            Assert.Equal("begin|" + A + "|", a.On(A, "Next", "fdid", fdid, "line", "l3", "res", "好"));
            Assert.Equal("0|910102", Bill(4));
        }

        [Fact]
        public void Next_WithNoCallerActionEndsTheFlowWithoutItsEventAction()
        {
            string fdid = Started(As("i10user2"), 7, 500);
            Assert.Equal(fdid, As("i10user1").On(A, "NextAlone", "fdid", fdid, "line", "l3"));
            Assert.Equal("n2:6,0;n3:6,0;n4:6,8", Row("select group_concat(concat(Tid,':',MStatus,',',FInt2) order by Nid separator ';') from SYS_Valdevel_Flow_Data_Run where FDid=?", fdid));
        }

        [Fact]
        public void Next_RejectionTakesTheOtherLineBackToTheFirstStep()
        {
            string fdid = Started(As("i10user2"), 5, 500);
            As("i10user1").On(A, "Next", "fdid", fdid, "line", "l4", "res", "否");
            Assert.Equal("2|0", Row("select concat(FStatus,'|',FDataStatus) from SYS_Valdevel_Flow_Data where FDid=?", fdid));
            // The rejected n2 node is closed as not approved, and a new n1 node opens with status
            // 1.
            Assert.Equal("n2:6,0;n1:1,0", Row("select group_concat(concat(Tid,':',MStatus,',',IsApplyTg) order by Nid separator ';') from SYS_Valdevel_Flow_Data_Run where FDid=?", fdid));
            Assert.Equal("0|910102", Bill(5));
        }

        [Fact]
        public void Lists_PendingStepsOfTheOrganisationAndRunningInstances()
        {
            Started(As("i10user2"), 6, 500);
            string[] r = ((string)As("i10user1").On(A, "Lists", "key", "单6")).Split('|');
            Assert.Equal("[报销]单6审核", r[0]);
            Assert.Contains("单6:1", r[1]);
        }
    }
}
