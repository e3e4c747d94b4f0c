/*
 * Runs scheduled tasks on a single background thread. Start reads the TaskSid setting, sets up a
 * queue that writes TaskInfoLog rows through its own OrmDao, and launches RunTask. RunTask waits a
 * minute, then polls every 20 seconds for waiting occurrences that are due and whose task belongs
 * to the configured sids. Each due occurrence is marked running, executed through EveAction with
 * parameters built from its task, then marked complete or failed; after a successful repeating
 * run, getNextTask inserts the next waiting occurrence. Dispose and the finalizer clear _state,
 * which ends the poll loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SelveZa.action;
using SelveZa.db;
using SelveZa.log;
using SelveZa.util;

namespace SelveZa.valdevel.task
{
    public class TaskManager : IDisposable
    {
        private Thread TaskMain;
        /// <summary>
        /// Serialises the setup block in Start.
        /// </summary>
        readonly object loc;

        YQueue<TaskInfoLog> logque;
        OrmDao LogDao = null;
        /// <summary>
        /// RunTask checks this at the top of each loop and returns once it is false.
        /// </summary>
        private bool _state = false;

        private static TaskManager _instance = null;
        private static readonly object _synObject = new object();
        /// <summary>
        /// A double-checked lock creates one shared instance on first access; the task actions also
        /// use it to call getNextTask.
        /// </summary>
        public static TaskManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_synObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new TaskManager();
                        }
                    }
                }
                return _instance;
            }
        }


        /// <summary>
        /// Comma-separated sid list from the TaskSid setting. It is spliced into the poll's SQL as
        /// the body of an IN clause, so "1,2" gives sid in(1,2).
        /// </summary>
        string Sid = null;





        /// <summary>
        /// Set once setup succeeds. A later Start call then only logs and returns.
        /// </summary>
        private bool isRing = false;
        /// <summary>
        /// RunCount counts every attempted occurrence and ErrCount every failed one. Neither is
        /// ever reset.
        /// </summary>
        public int RunCount = 0;
        public int ErrCount = 0;
        public TaskManager()
        {
            this.loc = new object();
            this._state = true;
        }
        /// <summary>
        /// Stops the log queue and clears _state, and swallows any exception raised along the way.
        /// </summary>
        ~TaskManager()
        {
            try
            {
                SelveZa.log.Log.WriteLogs("任务停止", "Task", MsgLevel.Error);
                logque.Stop();


                _state = false;
                Dispose();
            }
            catch { }
        }

        /// <summary>
        /// The queue callback gives each entry a fresh id just before inserting it. A failed insert
        /// goes to the general log instead of being rethrown.
        /// </summary>
        private void Logque_OnRun(TaskInfoLog tl)
        {
            tl.Lid = Guid.NewGuid().ToString();
            try
            {
                LogDao.Add(tl);
            }
            catch (Exception e)
            {
                SelveZa.log.Log.WriteLogs(e);
            }
        }

        /// <summary>
        /// Builds the next waiting occurrence (Status 1) without saving it, so the caller must add
        /// it. RunType decides how RunTime is parsed.
        /// </summary>
        public TaskInfoTime getNextTask(TaskInfo task)
        {
            TaskInfoTime rtask = new TaskInfoTime();
            rtask.Tid = task.Tid;
            rtask.TName = task.TName;
            rtask.Status = 1;
            //任务设置为等待状态,定周期循环时间运行的. 

            if (task.RunType == 1) //按周期运行,每多少分钟运行一次 每60分钟
            {
                var scs = 0;
                int.TryParse(task.RunTime, out scs);
                // Rejects zero, negative and non-numeric values, because TryParse leaves scs at 0
                // on failure. For example, "60" read at 10:00 gives 11:00.
                if (!(scs > 0))
                {
                    throw new Exception("运行时间只能是大于0的整数！");
                }
                rtask.RunDateTime = DateTime.Now.AddMinutes(double.Parse(task.RunTime));
            }
            else if (task.RunType == 2)//每天运行
            {
                try
                {
                    // RunTime is HH:mm, placed after today's date with seconds appended. If that
                    // moment has passed, tomorrow's is used, so "15:30" read at 16:00 gives 15:30
                    // the next day.
                    var dest = DateTime.Now.ToString("yyyy-MM-dd") + " " + task.RunTime + ":00";
                    rtask.RunDateTime = DateTime.ParseExact(dest, "yyyy-MM-dd HH:mm:ss", null);
                    if (DateTime.Now>rtask.RunDateTime)
                    {
                        rtask.RunDateTime = DateTime.ParseExact(DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + " " + task.RunTime + ":00", "yyyy-MM-dd HH:mm:ss", null);
                    }
                }
                catch
                {
                    throw new Exception("每天运行的运行时间只能是[HH:mm]格式，例如：15:30 !");
                }
            }
            else if (task.RunType == 3)//每月运行
            {
                try
                {
                    // RunTime is "dd HH:mm", placed after the current year and month. "23 15:30"
                    // read on the 25th rolls to the 23rd of next month. A day that does not exist
                    // in that month fails parsing and throws the format message.
                    rtask.RunDateTime = DateTime.ParseExact(DateTime.Now.ToString("yyyy-MM")+"-" + task.RunTime + ":00", "yyyy-MM-dd HH:mm:ss", null);
                    if (DateTime.Now > rtask.RunDateTime)
                    {
                        rtask.RunDateTime = DateTime.ParseExact(DateTime.Now.AddMonths(1).ToString("yyyy-MM") + "-" + task.RunTime + ":00", "yyyy-MM-dd HH:mm:ss", null);
                    }
                }
                catch
                {
                    throw new Exception("每月运行的运行时间只能是[dd HH:mm]格式，例如：23 15:30 !");
                }
            }
            else if (task.RunType == 4) //只运行一次
            {
                try
                {
                    // RunTime is a full date and time with no future check, so a past value is
                    // picked up by the next poll.
                    rtask.RunDateTime = DateTime.ParseExact(task.RunTime + ":00", "yyyy-MM-dd HH:mm:ss", null);
                }
                catch
                {
                    throw new Exception("每月运行的运行时间只能是[yyyy-MM-dd HH:mm]格式，例如：2018-01-23 15:30 !");
                }
            }
            else if (task.RunType == 5)
            {
                try
                {
                    // Works like RunType 1 but without the positive check. "0" schedules the run
                    // for now, and a non-integer throws.
                    rtask.RunDateTime =DateTime.Now.AddMinutes(int.Parse(task.RunTime)); ;
                }
                catch
                {
                    throw new Exception("运行时间只能是分钟数");
                }

            }
            // Any other RunType returns the row with RunDateTime left at its default value.
            return rtask;
        }

        public void Start()
        {
            if (isRing)
            {
                SelveZa.log.Log.WriteLogs("任务不能重复加载", "Task", MsgLevel.Error);
                return;
            }

            lock (loc)
            {
                this.Sid = SysConfigManage.AppConfig("TaskSid");
                // Without TaskSid nothing starts and isRing stays false, so Start can be tried
                // again later.
                if (string.IsNullOrEmpty(this.Sid)) return;
                SelveZa.log.Log.WriteLogs("任务启动TaskSid=" + Sid, "Task", MsgLevel.Error);
                this.isRing = true;

                // The queue and LogDao must exist before the thread starts, because Log and
                // Logque_OnRun use them.
                this.logque = new YQueue<TaskInfoLog>();
                this.LogDao = new OrmDao("VISDB");
                ObjectManager.GetMemberMappings(typeof(TaskInfo)); // creates the table the poll's subquery reads
                this.logque.OnRun += Logque_OnRun;
                this.logque.SleepTime = 100;
                this.logque.Start();

                TaskMain = new Thread(RunTask);
                TaskMain.IsBackground = true;
                TaskMain.Start();
            }
        }

        /// <summary>
        /// Reads ta.Task, so it needs the related task to be loaded.
        /// </summary>
        private void Log(TaskInfoTimeRun ta, string msg)
        {
            TaskInfoLog log = new TaskInfoLog();
            log.Tid = ta.Tid;
            log.Rid = ta.Rid;
            log.CrateDate = DateTime.Now;
            log.LogInfo = msg;
            log.RunClassName = ta.Task.RunClassName;
            log.DbConn = ta.Task.DbConn;
            this.logque.Add(log);
        }
        /// <summary>
        /// Writes an entry tied to no occurrence, with empty ids.
        /// </summary>
        private void Log( string msg)
        {
            TaskInfoLog log = new TaskInfoLog();
            log.Tid = "";
            log.Rid = "";
            log.CrateDate = DateTime.Now;
            log.LogInfo = msg;
            this.logque.Add(log);
        }

        private  void RunTask()
        {
            int i = 0;
            // The one-minute wait plus the 20-second sleep in each loop puts the first poll about
            // 80 seconds after Start.
            Thread.Sleep(60000);
            while (true)
            {
                if (this._state == false) return;
                Thread.Sleep(20000);

                // On every third pass (i = 0, 3, 6, …), roughly once a minute, this posts to the
                // configured TestUrl and logs the response. Failures are only logged.
                if (i%3==0)
                {
                    try
                    {
                        string testUrl = System.Configuration.ConfigurationManager.AppSettings["TestUrl"]??"";
                        if (!string.IsNullOrEmpty(testUrl))
                        {
                            testUrl = testUrl + "/ytbase/system/default.aspx?yt_out_lay=1&ClassName=SelveZa.action.TestAction.Test";
                            var pck= WebSop.GetPackage(testUrl);
                            pck.Method = "post";
                            pck.Encoding = Encoding.UTF8;
                            SelveZa.log.Log.write("TestUrl", WebSop.Send(pck));
                        }
                    }
                    catch(Exception e)
                    {
                        SelveZa.log.Log.WriteLogs(e);
                    }
                    
                }

                i++;
                List<TaskInfoTimeRun> rtasks = null;
                rtasks = null;
                try
                {
                    using (OrmDao Dao = new OrmDao("VISDB"))
                    {
                        // Selects waiting rows whose planned time has passed and whose task's sid
                        // is in the configured list. A failed query leaves rtasks null, and
                        // nothing runs that pass.
                        rtasks=Dao.Fd<TaskInfoTimeRun>("*", "Status=1 and RunDateTime<? and Tid in(select tid from Sys_valdevel_taskinfo where sid in("+Sid+"))", DateTime.Now);
                    }
                }
                catch (Exception e)
                {
                    // A failed poll is logged; the next poll tries again.
                    SelveZa.log.Log.WriteLogs(e);
                }
                if (rtasks != null && rtasks.Count > 0)
                {
                    foreach (var ta in rtasks)
                    {
                        // Counted before execution, so failed runs are included.
                        RunCount++;
                        Dictionary<string, object> parm = new Dictionary<string, object>();
                        try
                        {
                            // RunDateTime goes in first, then name=value pairs from RunParam, then
                            // fixed keys that override any pair with the same name. "a=1; b = 2;c"
                            // gives a=1 and b=2, and "c" is skipped because it has no '='.
                            parm["RunDateTime"] = ta.RunDateTime;
                            if (!string.IsNullOrEmpty(ta.Task.RunParam))
                            {
                                var ps = StringUtil.toListByStr(ta.Task.RunParam, new char[] { ';' });
                                if (ps != null)
                                {
                                    foreach (var p in ps)
                                    {
                                        var strarr = p.Split(new char[] { '=' });
                                        if (strarr.Length > 1)
                                            parm[strarr[0].Trim()] = strarr[1].Trim();
                                    }
                                }
                            }

                            EveAction action = new EveAction();
                            string tx = null;
                            var DB_Conn = ta.Task.DbConn;

                            // An empty DbConn falls back to DbDefault.
                            if (string.IsNullOrEmpty(ta.Task.DbConn))
                            {
                                DB_Conn = "DbDefault";
                            }
                            parm["ClassName"] = ta.Task.RunClassName;

                            parm["Sid"] = ta.Task.Sid;

                            parm["DB_Conn"] = DB_Conn;

                            // The row is saved as running before execution, which blocks edits and
                            // deletes of the task meanwhile. The task's RunCout is incremented and
                            // saved on the same connection.
                            ta.Status = 2;
                            using (OrmDao Dao = new OrmDao("VISDB"))
                            {
                                Dao.Update(ta);
                                ta.Task.RunCout++;
                                // These are set after ta was saved, so they reach the database
                                // with a later update.
                                ta.SJRunDateTime = DateTime.Now;
                                ta.RunSc = (ta.SJRunDateTime - ta.RunDateTime).TotalSeconds;
                                Dao.Update(ta.Task);

                            }


                            // Executes the task with these parameters. A non-null result becomes
                            // ResMsg, and any exception goes to the catch below.
                            var res = action.Exe(parm, null, null, null, null, out tx);

                            if (res != null)
                            {
                                ta.ResMsg= res.ToString();
                            }

                            ta.Status = 6;
                            ta.WcDateTime = DateTime.Now;
                            ta.RunTime = (ta.WcDateTime - ta.SJRunDateTime).TotalSeconds;

                            using (OrmDao Dao = new OrmDao("VISDB"))
                            {
                                Dao.Update(ta);
                                // Run-once tasks get no successor. Other types are rescheduled
                                // only here, after success; a failed run adds no successor.
                                if (ta.Task.RunType != 4) Dao.Add(getNextTask(ta.Task));
                            }
                        }
                        catch (Exception e)
                        {
                            // Records Status 3 and the message plus any inner message. The save
                            // has its own try, so a database error is only logged and the loop
                            // moves on to the next row.
                            this.ErrCount++;
                            ta.Status = 3;
                            ta.ErrMsg = e.Message+" "+e.InnerException?.Message;
                            ta.WcDateTime = DateTime.Now;
                            ta.RunTime = (ta.WcDateTime - ta.SJRunDateTime).TotalSeconds;
                            try
                            {
                                using (OrmDao Dao = new OrmDao("VISDB"))
                                {
                                    Dao.Update(ta);
                                }
                            }
                            catch (Exception e2)
                            {
                                SelveZa.log.Log.WriteLogs(e2);
                            }
                            // Also queues the failure, with both stack traces, to the task log.
                            Log(ta, "执行错误： " + ta.ToString() + e.Message + Environment.NewLine + e.StackTrace + Environment.NewLine + e.InnerException?.Message + Environment.NewLine + e.InnerException?.StackTrace);
                        }
                    }
                }

            }
        }

        public void Dispose()
        {
            // Only clears the flag. RunTask exits at its next loop check, which can follow one
            // more poll.
            this._state = false;
        }
    }
}
