/*
 * Runs the program's task scheduler, event timer, plug-ins and worker threads end to end. TaskRuns
 * adds six tasks over HTTP as the logged-in user, waits once for the scheduler to run them, and
 * deletes their rows on dispose. TaskTests reads those tasks' runs through the shared Tid map and
 * checks run times, the next queued run, the failure log, and the guards on editing and deleting.
 * The TaskRuns constructor must finish its wait before any TaskTests method reads runs.
 * SysEventTests registers handlers into SysEvent's static list, and TaskThreadTests drives two
 * TaskThread instances directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using SelveZa.action;
using SelveZa.db;
using Xunit;
using static SelveZa.Tests.TaskRuns;

namespace SelveZa.Tests
{
    /// <summary>A task of each RunType (key) and a failing one (key 0), added over HTTP and waited for once.</summary>
    public class TaskRuns : IDisposable
    {
        /// <summary>
        /// Every Call appends an action such as "TaskInfoAction.add" to this prefix, so action
        /// names below are relative to the task namespace.
        /// </summary>
        public const string Q = "ClassName=SelveZa.valdevel.task.";
        /// <summary>
        /// Maps the index t (0 to 5) to the Tid that the add call returned; keys 1 to 5 use RunType
        /// t, and key 0 uses RunType 5 with the Fail class.
        /// </summary>
        public readonly Dictionary<int, string> Tid = new Dictionary<int, string>();

        /// <summary>
        /// Every request goes out as the logged-in user on connection VISDB; the reply is parsed as
        /// a JSON object.
        /// </summary>
        public static JObject Call(string query) { return JObject.Parse(WebFixture.LoggedIn(Q + query + "&DB_Conn=VISDB")); }
        public static JToken Data(string query) { return Call(query)["data"]; }
        /// <summary>
        /// The returned rows carry several statuses (1, 2, 3 and 6 are read below), so the Status=0
        /// argument does not restrict them to status 0.
        /// </summary>
        public static JArray Runs(string tid) { return (JArray)Data("TaskInfoTimeAction.find&Status=0&Tid=" + tid); }

        public TaskRuns()
        {
            // m is one minute ahead, written in the form each run type takes: if now is 10:15:30,
            // type 2 gets "10:16", type 3 "dd 10:16" with today's day, and type 4 the full date
            // and time.
            DateTime m = DateTime.Now.AddMinutes(1);
            string[] times = { "0", "1", m.ToString("HH:mm"), m.ToString("dd HH:mm"), m.ToString("yyyy-MM-dd HH:mm"), "1" };
            // Task 5 gets RunParam b=2 and every other task a=1, which lets the test tell each
            // run's parameters apart; the add call's data is the new Tid.
            for (int t = 0; t <= 5; t++)
                Tid[t] = (string)Data("TaskInfoAction.add&Sid=0&TName=t" + t + "&RunType=" + (t == 0 ? 5 : t) + "&RunTime=" + Uri.EscapeDataString(times[t])
                    + "&RunParam=" + (t == 5 ? "b%3D2" : "a%3D1") + "&RunClassName=PlugProbe.PlugAction." + (t == 0 ? "Fail" : "Echo"));
            // The scheduler polls every 20 s, the first time 80 s after the program came up.
            for (int i = 0; i < 30 && Tid.Values.Any(id => Runs(id).All(r => (int)r["Status"] < 3)); i++) Thread.Sleep(5000);
            // The loop above ends once every task has a run of Status 3 or more, or after 30 polls
            // of 5 s, 150 s in all.
            Thread.Sleep(1000); // the log queue
        }

        public void Dispose()
        {
            // Removes each task's rows from the task table and its _time and _log tables; task 2,
            // already deleted by the test, just matches no rows.
            using (Dao d = new Dao("VISDB"))
                foreach (string id in Tid.Values)
                    foreach (string t in new[] { "", "_time", "_log" }) d.En("delete from Sys_valdevel_taskinfo" + t + " where Tid=?", id);
        }
    }

    /// <summary>
    /// Shares the WebFixture, so the program is started before the fixture adds any task.
    /// </summary>
    [Collection("web")]
    public class TaskTests : HostTest, IClassFixture<TaskRuns>
    {
        readonly TaskRuns runs;
        public TaskTests(TaskRuns r) { runs = r; }

        [Fact]
        public void Tasks_RunAtTheirTimeQueueTheNextAndLogFailures()
        {
            foreach (int t in new[] { 1, 2, 3, 5 })
            {
                // For example, on 31 January AddMonths(1) gives a day of 28 or 29, so the monthly
                // task 3 is skipped.
                if (t == 3 && DateTime.Now.AddMonths(1).Day != DateTime.Now.Day) continue; // next month lacks the day
                JArray rs = Runs(runs.Tid[t]);
                // Single requires exactly one finished run (Status 6) and exactly one waiting run
                // (Status 1) per task.
                JToken done = rs.Single(r => (int)r["Status"] == 6), next = rs.Single(r => (int)r["Status"] == 1);
                Assert.Equal(t == 5 ? "echo 2" : "echo 1", (string)done["ResMsg"]); // only its own RunParam
                Assert.InRange((double)done["RunSc"], 0, 100); // not before its time
                DateTime at = (DateTime)done["RunDateTime"], sj = (DateTime)done["SJRunDateTime"];
                // Added, started and finished times keep their time of day.
                if (t == 1) Assert.InRange((at - (DateTime)Data("TaskInfoAction.get&Tid=" + runs.Tid[t])["AddDate"]).TotalSeconds, 59, 61);
                // The start time must lie RunSc seconds after the scheduled time, within a second,
                // so RunSc is the start delay.
                Assert.InRange((sj - at).TotalSeconds - (double)done["RunSc"], -1, 1);
                // The finish time must follow the start by RunTime seconds, within a second.
                Assert.InRange(((DateTime)done["WcDateTime"] - sj).TotalSeconds - (double)done["RunTime"], -1, 1);
                // Types 2 and 3 repeat a day or a month after the scheduled time; types 1 and 5
                // repeat 60 s after the start: scheduled 10:16:00 with RunSc 12 gives 10:17:12.
                DateTime want = t == 2 ? at.AddDays(1) : t == 3 ? at.AddMonths(1) : at.AddSeconds((double)done["RunSc"] + 60);
                Assert.InRange(((DateTime)next["RunDateTime"] - want).TotalSeconds, -2, 2);
            }
            // The failing task has exactly one run, in Status 3.
            JToken f = Runs(runs.Tid[0]).Single();
            Assert.Equal(3, (int)f["Status"]);
            Assert.Contains("plug-in failed", (string)f["ErrMsg"]);
            using (Dao d = new Dao("VISDB"))
            {
                // The failure is written exactly once to the log table.
                Assert.Equal(1L, Convert.ToInt64(d.Es("select count(*) from Sys_valdevel_taskinfo_log where Tid=?", runs.Tid[0])));
                // The log row is created between 0 and 2 s after the run's finish time.
                Assert.InRange(((DateTime)d.Es("select CrateDate from Sys_valdevel_taskinfo_log where Tid=?", runs.Tid[0]) - (DateTime)f["WcDateTime"]).TotalSeconds, 0, 2);
            }
            // The trailing space in the expected text keeps a longer class name from matching.
            Assert.Contains("\"POST /ytbase/system/default.aspx?yt_out_lay=1&ClassName=SelveZa.action.TestAction.Test ",
                File.ReadAllText(Path.Combine(WebFixture.Root, ".local/web/nginx-access.log")));

            // The other actions; a run in progress (Status 2) blocks edit and del of its task.
            string tid = runs.Tid[2];
            // Of all tasks listed, exactly the six fixture tasks carry Tids from the map.
            Assert.Equal(6, ((JArray)Data("TaskInfoAction.find")).Count(x => runs.Tid.ContainsValue((string)x["Tid"])));
            // Task 2 has two rows: its finished run and its waiting run.
            Assert.Equal(2, ((JArray)Data("TaskInfoAction.findMx&Tid=" + tid)).Count);
            JObject wait = (JObject)Runs(tid).Single(r => (int)r["Status"] == 1);
            wait["Status"] = 2;
            // The edit takes the whole run row as escaped JSON, so the changed Status travels with
            // its other fields.
            Data("TaskInfoTimeAction.edit&task=" + Uri.EscapeDataString(wait.ToString()));
            Assert.Equal(2, (int)Data("TaskInfoTimeAction.get&Rid=" + wait["Rid"])["Status"]);
            // The task row is kept as escaped JSON and sent again unchanged at the edit further
            // down.
            string task = Uri.EscapeDataString(Data("TaskInfoAction.get&Tid=" + tid).ToString());
            Assert.Equal("任务正在运行，不能编辑！", (string)Call("TaskInfoAction.edit&task=" + task)["msg"]);
            Assert.Equal("任务正在运行，不能删除！", (string)Call("TaskInfoAction.del&Tid=" + tid)["msg"]);
            // A run that is not waiting cannot be deleted either.
            Assert.Equal("只能删除等待运行的任务", (string)Call("TaskInfoTimeAction.del&Rid=" + wait["Rid"])["msg"]);
            wait["Status"] = 1;
            // Status goes back to 1 first, since only a waiting run can be deleted.
            Data("TaskInfoTimeAction.edit&task=" + Uri.EscapeDataString(wait.ToString()));
            Data("TaskInfoTimeAction.del&Rid=" + wait["Rid"]);
            Assert.Single(Runs(tid));
            // Saving the unchanged task queues a fresh waiting run beside the finished one.
            Data("TaskInfoAction.edit&task=" + task);
            Assert.Equal(2, Runs(tid).Count);
            Data("TaskInfoAction.del&Tid=" + tid);
            // After del, get answers with a null data token.
            Assert.Equal(JTokenType.Null, Data("TaskInfoAction.get&Tid=" + tid).Type);
        }

        [Fact]
        public void RunOnceTask_QueuesNoFurtherRun()
        {
            // The run-once task has exactly one run, finished, and no waiting run behind it.
            Assert.Equal(6, (int)Runs(runs.Tid[4]).Single()["Status"]);
        }
    }

    [Collection("web")]
    public class PluginTests : HostTest
    {
        [Fact]
        public void StartUpAction_RanOnceWhenTheProgramCameUp()
        {
            // The comma after 1 keeps a count such as 10 from matching.
            Assert.Contains("\"data\":1,", WebFixture.Get("ClassName=PlugProbe.PlugAction.Boots"));
        }

        [Fact]
        public void PlugIn_ClassAnswersAndResourceIsServed()
        {
            Assert.Contains("\"data\":\"echo x\"", WebFixture.Get("ClassName=PlugProbe.PlugAction.Echo&a=x"));
            Assert.Equal("plug-in resource", WebFixture.Get("ClassName=SelveZa.valdevel.ResManage.loadstr&name=PlugProbe.res.txt"));
            Assert.Contains("\"msg\":\"无效的资源！\"", WebFixture.Get("ClassName=SelveZa.valdevel.ResManage.loadstr&name=nope"));
            // The \n inside the JSON string shows the newline came back escaped in the reply.
            Assert.Contains("\\nAssemblysCount:", WebFixture.LoggedIn("ClassName=SelveZa.action.SysAction.Print"));
            // Removing a type that is not loaded still answers true.
            Assert.Contains("\"data\":true", WebFixture.LoggedIn("ClassName=SelveZa.action.SysAction.removeType&typeName=nope"));
        }
    }

    public class SysEventTests : HostTest
    {
        /// <summary>Registers one handler of each time type for the present moment, and one for another hour.</summary>
        static SysEventHandler[] RegNow()
        {
            while (DateTime.Now.Second > 55) Thread.Sleep(500);
            // The wait above leaves at least 4 s in the current minute, so the Minute and Hour
            // handlers still match while the test watches.
            DateTime n = DateTime.Now;
            // Five handlers match now (a 1 s delay, today's day, this hour, this minute, this day
            // and hour); the sixth names the next hour, wrapping 23 to 0, and must not run.
            SysEventHandler[] hs = {
                new SysEventHandler { Type = EventType.DelayedOnce, Delay = 1 }, new SysEventHandler { Type = EventType.Day, Delay = n.Day },
                new SysEventHandler { Type = EventType.Hour, Delay = n.Hour }, new SysEventHandler { Type = EventType.Minute, Delay = n.Minute },
                new SysEventHandler { Type = EventType.DayHour, Delay = n.Day, Delay1 = n.Hour }, new SysEventHandler { Type = EventType.Hour, Delay = (n.Hour + 1) % 24 } };
            // Start runs after each registration batch; both tests call RegNow, so handlers from
            // one test stay in the static list for the other.
            foreach (SysEventHandler h in hs) { h.Handler = () => { }; SysEvent.Reg(h); }
            SysEvent.Start();
            return hs;
        }

        [Fact]
        public void Handlers_RunByTheirTypeAndRemoveStopsOne()
        {
            SysEventHandler[] hs = RegNow();
            SysEventHandler every = new SysEventHandler { Type = EventType.Delayed, Delay = 0 };
            SysEvent.Reg(every);
            // The Delay 0 handler runs repeatedly while the others settle; the check below accepts
            // 3 to 5 runs in these 3.5 s.
            Thread.Sleep(3500);
            SysEvent.Remove(every);
            int n = every.RunNum;
            Thread.Sleep(1500);
            // Each of the five current handlers ran exactly once; the next-hour one never ran.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 0 }, hs.Select(h => h.RunNum));
            Assert.InRange(n, 3, 5);
            // The extra 1.5 s after Remove added no run.
            Assert.Equal(n, every.RunNum);
        }

        [Fact]
        public void Clear_DropsOnlyFinishedOnceHandlers()
        {
            SysEventHandler[] hs = RegNow();
            // Waits up to 5 s for the DelayedOnce handler's single run.
            for (int i = 0; i < 10 && hs[0].RunNum == 0; i++) Thread.Sleep(500);
            // After the private static Num is set to 999, the check 2 s later expects the finished
            // handler to be gone.
            typeof(SysEvent).GetField("Num", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 999L);
            Thread.Sleep(2000);
            List<SysEventHandler> left = (List<SysEventHandler>)typeof(SysEvent).GetField("events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Only hs[0] may be missing; the other five must still be in the list, and handlers
            // from other tests are ignored.
            Assert.Equal(hs.Skip(1), hs.Where(left.Contains));
        }
    }

    public class TaskThreadTests
    {
        [Fact]
        public void Workers_OutliveAnErrorAndStopReportsWhenAllEnded()
        {
            int calls = 0, inits = 0, stops = 0;
            // a's work throws only on its first call; later calls return normally.
            SelveZa.valdevel.task.TaskThread a = new SelveZa.valdevel.task.TaskThread(() => { if (Interlocked.Increment(ref calls) == 1) throw new Exception("i26"); }) { sleepTime = 5, MsgHandler = m => { } };
            SelveZa.valdevel.task.TaskThread b = new SelveZa.valdevel.task.TaskThread(() => { }) { threadNum = 2, sleepTime = 5, MsgHandler = m => { } };
            // b has two threads, and its InitHandler throws only on the first init.
            b.InitHandler = () => { if (Interlocked.Increment(ref inits) == 1) throw new Exception("i26"); };
            a.StopHandler = b.StopHandler = () => Interlocked.Increment(ref stops);
            a.Start();
            b.Start();
            Thread.Sleep(300);
            a.Stop();
            b.Stop();
            Thread.Sleep(300);
            // At least two calls show a kept calling its work after the first exception.
            Assert.InRange(calls, 2, int.MaxValue);
            // StopHandler fires once per TaskThread, not per thread: b runs two threads, yet the
            // total is 2.
            Assert.Equal(2, stops);
        }
    }
}
