/*
 * Runs a handler repeatedly on a set number of background threads until Stop clears the running
 * flag. Each worker delays its start, runs InitHandler, then loops sleeping and calling the
 * handler, reporting handler errors without stopping. As each worker ends it counts itself under
 * locobj, and the last one calls StopHandler. Each worker then disposes any object bound to its
 * thread id through setThreadBind.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SelveZa.cache;
using SelveZa.valdevel.events;

namespace SelveZa.valdevel.task
{
    public class TaskThread
    {
        private VoidHandler handler;
        public VoidHandler StopHandler;
        public VoidHandler InitHandler;
        public VoidStrHandler MsgHandler;
        /// <summary>
        /// Number of worker threads Start creates; StopHandler fires once stopnum reaches this
        /// count.
        /// </summary>
        public int threadNum = 1;
        public readonly object locobj = new object();
        private int stopnum = 0;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep before every handler call, so it is also the pause
        /// between calls.
        /// </summary>
        public int sleepTime = 10;
        /// <summary>
        /// Start offset in milliseconds per thread index: with 3 threads and a value of 100, the
        /// workers begin after 0, 100 and 200 ms.
        /// </summary>
        public int startSleepTime = 0;
        /// <summary>
        /// Objects bound per managed thread id, set and read by code running inside the handler on
        /// that thread.
        /// </summary>
        private SafeDictionary<int, object> binds = new SafeDictionary<int, object>();
        private bool isRuning = false;

        public TaskThread(VoidHandler handler)
        {
            this.handler = handler;
        }

        private int getCurrId()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        //设置当前线程绑定的连接对象
        public void setThreadBind(object obj)
        {
            // Overwrites any earlier binding for this thread without disposing it.
            binds[getCurrId()] = obj;
        }

        //取当前线程绑定的连接对象
        public T getThreadBind<T>()
        {
            int id = getCurrId();
            // The stored object is cast to T, so asking for the wrong type throws
            // InvalidCastException; a thread with no binding gets default(T).
            if (binds.ContainsKey(id)) return (T)binds[id];
            else return default(T);
        }

        //清空当前线程绑定的连接对象
        private void clearThreadBind()
        {
            // Runs as each worker exits, so a bound IDisposable is disposed on that worker's own
            // thread.
            int id = getCurrId();
            if (binds.ContainsKey(id))
            {
                object obj = binds[id];
                binds.Remove(id);
                if (obj is IDisposable)
                {
                    (obj as IDisposable).Dispose();
                }
            }
        }

        public void Sleep(int t)
        {
            Thread.Sleep(t);
        }

        public void Stop()
        {
            // Only clears the flag. Each worker leaves its loop after its current sleep and
            // handler call, and StopHandler signals when all of them have.
            isRuning = false;
        }

        public void Start()
        {
            isRuning = true;
            // Resetting the counter lets StopHandler fire again after a later run.
            stopnum = 0;
            for (int i = 0; i < threadNum; i++)
            {
                // Copies the loop variable so each delegate keeps its own index for the start
                // offset.
                int index = i;
                Thread th = new Thread(new ThreadStart(
                 delegate
                 {
                     try
                     {
                         try
                         {
                             if (startSleepTime > 0)
                             {
                                 Thread.Sleep(startSleepTime * index);
                             }
                             if (InitHandler != null)
                             {
                                 InitHandler();
                             }
                             while (isRuning)
                             {
                                 Sleep(sleepTime);
                                 if (handler != null)
                                 {
                                     try
                                     {
                                         handler();
                                     }
                                     catch (Exception e)
                                     {
                                         // Handler errors are reported and the loop goes on, with
                                         // the stack trace sent to MsgHandler when one is set.
                                         if (MsgHandler != null) MsgHandler(e.Message + e.StackTrace); else SelveZa.log.Log.WriteLogs(e);
                                     }
                                 }
                             }
                         }
                         finally
                         {
                             // A worker that ended by an exception counts as stopped too.
                             lock (locobj)
                             {
                                 stopnum++;
                                 if (stopnum == threadNum)
                                 {
                                     // StopHandler runs inside the lock, on the thread of the last
                                     // worker to finish.
                                     if (StopHandler != null)
                                     {
                                         StopHandler();
                                     }
                                 }
                             }
                             clearThreadBind();
                         }
                     }
                     catch (Exception e)
                     {
                         // Catches what escapes the finally path, such as an InitHandler exception
                         // after the worker has been counted, or one from StopHandler or disposal.
                         if (MsgHandler != null)
                         {
                             MsgHandler(e.Message + e.StackTrace);
                         }
                         else
                         {
                             SelveZa.log.Log.WriteLogs(e);
                         }
                     }
                 }
                ));
                // Background threads do not keep the process alive, so the workers end with the
                // process even without Stop.
                th.IsBackground = true;
                th.Start();
            }
        }
    }
}
