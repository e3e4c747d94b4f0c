/*
 * Runs registered callbacks from one background thread that wakes about once a second. Reg and
 * Remove change the shared list under a lock, and each pass works on a copy. Delay types count
 * passes, while clock types compare the current day of month, hour or minute and fire once per
 * matching period. Every thousand passes, one-shot events that have fired are dropped from the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SelveZa.log;
namespace SelveZa.action
{
    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// For Delayed types Delay counts one-second passes. For Day it is the day of month, for
        /// Hour the hour and for Minute the minute; DayHour uses Delay as the day of month and
        /// Delay1 as the hour.
        /// </summary>
        DelayedOnce=0,//延时运行一次
        Delayed,//延时周期性运行
        Day,//每天
        Hour,//每小时
        Minute,//每分钟
        DayHour//每天的那个小时
    }
    public class SysEventHandler
    {
        /// <summary>
        /// 延时，秒
        /// </summary>
        public int Delay { get; set; }
        public int Delay1 { get; set; }
        public EventType Type { get; set; }
        public SysDelegate Handler { get; set; }
        /// <summary>
        /// DelayNum counts passes toward Delay. IsRun marks that the handler ran in the current
        /// matching period, or, for one-shot events, at all. runnum counts successful runs.
        /// </summary>
        internal int DelayNum { get; set; }
        internal int runnum;
        internal bool IsRun { get; set; }
        public int RunNum
        {
            get { return runnum; }
        }
    }

    /// <summary>
    /// 系统运行事件
    /// </summary>
    public class SysEvent
    {
        private static readonly object ob = new object();
        static bool isRunInit = false;
        private static List<SysEventHandler> events = new List<SysEventHandler>();
        /// <summary>
        /// Events may be registered or removed at any time, even while Run is looping; changes take
        /// effect on the next pass.
        /// </summary>
        public static void Reg(SysEventHandler e)
        {
            lock (ob)
            {
                events.Add(e);
            }
        }
        public static void Remove(SysEventHandler e)
        {
            lock (ob)
            {
                events.Remove(e);
            }
        }
        /// <summary>
        /// Only the first call starts the thread; later calls return at once. The thread is a
        /// background thread, so it does not keep the process alive.
        /// </summary>
        public static void Start()
        {
            if (isRun) return;
            Thread thr = new Thread(Run);
            thr.IsBackground = true;
            Num = 1;
            thr.Start();
            isRun = true;
        }

        /// <summary>
        /// Drops only DelayedOnce events that have run; every other type stays registered until
        /// removed.
        /// </summary>
        private static void Clear()
        {
            lock (ob)
            {
                List<SysEventHandler> list = new List<SysEventHandler>();
                foreach (SysEventHandler seh in events)
                {
                    if (seh.IsRun && seh.Type == EventType.DelayedOnce) list.Add(seh);
                }
                foreach (SysEventHandler seh in list) events.Remove(seh);
            }
        }
        private static long Num=0;

        private static long CZNum = 60 * 60 * 24;//最大循环
        static bool isRun = false;
        /// <summary>
        /// 运行
        /// </summary>
        private static void Run()
        {
            while (true)
            {
                List<SysEventHandler> current;
                lock (ob)
                {
                    // Handlers run on a copy taken under the lock, so they can call Reg or Remove
                    // without breaking the loop or holding the lock.
                    current = new List<SysEventHandler>(events);
                }
                foreach (SysEventHandler seh in current)
                {
                    try
                    {
                        // DelayNum starts at 0 and is checked before it grows, so Delay 3 fires on
                        // the fourth pass, about three seconds in. If the handler throws, IsRun
                        // stays false and it is retried on the next pass.
                        if (seh.Type == EventType.DelayedOnce && !seh.IsRun)
                        {
                            if (seh.Delay == seh.DelayNum)
                            {
                                if (seh.Handler != null) seh.Handler();
                                seh.runnum++;
                                seh.IsRun = true;
                            }
                            else
                            {
                                seh.DelayNum++;
                            }
                        }
                        else if (seh.Type == EventType.Delayed)
                        {
                            if (seh.Delay == seh.DelayNum)
                            {
                                // The counter is reset before the handler runs, so Delay 3 repeats
                                // every four passes.
                                seh.DelayNum = 0;
                                if (seh.Handler != null) seh.Handler();
                                seh.runnum++;
                            }
                            else
                            {
                                seh.DelayNum++;
                            }
                        }
                        else if (seh.Type == EventType.Day)
                        {
                            // The handler runs once on the matching day; any other day clears
                            // IsRun so it can fire again on the next matching day.
                            if (DateTime.Now.Day == seh.Delay)
                            {
                                if (!seh.IsRun)
                                {
                                    if (seh.Handler != null) seh.Handler();
                                    seh.runnum++;
                                    seh.IsRun = true;
                                }
                            }
                            else
                            {
                                seh.IsRun = false;
                            }
                        }
                        else if (seh.Type == EventType.Hour)
                        {
                            if (DateTime.Now.Hour == seh.Delay)
                            {
                                if (!seh.IsRun)
                                {
                                    if (seh.Handler != null) seh.Handler();
                                    seh.runnum++;
                                    seh.IsRun = true;
                                }
                            }
                            else
                            {
                                seh.IsRun = false;
                            }
                        }
                        else if (seh.Type == EventType.Minute)
                        {
                            // For whole minutes this holds only when the minute equals Delay:
                            // Delay 30 matches minute 30 alone.
                            if (DateTime.Now.Minute < seh.Delay + 1 && DateTime.Now.Minute > seh.Delay - 1)
                            {
                                if (!seh.IsRun)
                                {
                                    if (seh.Handler != null) seh.Handler();
                                    seh.runnum++;
                                    seh.IsRun = true;
                                }
                            }
                            else
                            {
                                seh.IsRun = false;
                            }
                        }
                        else if (seh.Type == EventType.DayHour)
                        {
                            // Both the day of month and the hour must match; leaving that hour
                            // clears IsRun so it can fire again.
                            if (DateTime.Now.Day == seh.Delay && DateTime.Now.Hour == seh.Delay1)
                            {
                                if (!seh.IsRun)
                                {
                                    if (seh.Handler != null) seh.Handler();
                                    seh.runnum++;
                                    seh.IsRun = true;
                                }
                            }
                            else
                            {
                                seh.IsRun = false;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing handler is logged and the loop moves on, so one event cannot
                        // stop the others.
                        Log.WriteLogs("运行出错：" + seh.Type + " " + e.Message, "sysevent", MsgLevel.Error);
                    }
                }
                // Num only paces Clear, running it every 1000 passes, and wraps to 1 after a day's
                // worth of seconds.
                Num++;
                if (Num % 1000 == 0) Clear();
                if (Num > CZNum)
                {
                    Num = 1;//重新开始
                }
                System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
