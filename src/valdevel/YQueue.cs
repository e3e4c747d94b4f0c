/*
 * Thread-backed work queue. Add enqueues under a lock, and Start launches ThreadNum background
 * threads that each dequeue one item at a time under the same lock and pass it to OnRun outside
 * the lock. A thread that finds the queue empty raises OnEnd if AllowEnd is set and then sleeps
 * SleepTime milliseconds. Stop clears the running flag, and each loop exits after its current
 * pass.
 */
using System.Collections.Generic;
using System.Threading;
using SelveZa.valdevel.events;

namespace SelveZa.valdevel
{
    /// <summary>
    /// 简易消息队列（可跳过的，可敬待下一次再发送的） 
    /// </summary>
    public class YQueue<T>
    {
        private Queue<T> qs = new Queue<T>();
        private readonly object loc=new object();
        ///线程数，默认为1
        public int ThreadNum=1;
        ///线程睡眠时间
        public int SleepTime=10;
        //  控制
        private bool isRuning = false;
        //允许线程自动结束
        public bool AllowEnd=false;
        public event YQueueEventHandler<T> OnRun;
        public event YQeueEndHandler OnEnd;
        public void Add(T t)
        {
            lock (loc)
            {
                qs.Enqueue(t);
            }
        }
        public void Start()
        {
            isRuning = true;
            for (int i = 0; i < ThreadNum; i++)
            {
                // Each call to Start adds another ThreadNum threads.
                Thread th = new Thread(new ThreadStart(run));
                th.IsBackground = true;
                th.Start();
            }
        }
        public int Count
        {
            // Reads the count without taking the lock.
            get { return qs.Count; }
        }
        public string CurrId
        {
            get
            {
                // Reports the calling thread's id, not a worker's.
                return Thread.CurrentThread.ManagedThreadId.ToString(); 
            }
        }
        public void Clear()
        {
            lock (loc)
            {
                qs.Clear();
            }
        }
        private void run()
        {
            while (isRuning)
            {
                T dat = default(T);
                bool has = false;
                lock (loc)
                {
                    if (qs.Count > 0)
                    {
                        dat = qs.Dequeue();
                        has = true;
                    }
                    else
                    {
                        // OnEnd runs while the lock is held and fires again on every empty pass
                        // until Stop, because the loop does not exit by itself.
                        if (AllowEnd)
                        {
                            if(OnEnd!=null)
                            {
                                OnEnd();
                            }
                        }
                    }
                }
                // A null item is dequeued and dropped, and the thread then sleeps as if the queue
                // were empty.
                if(has && dat !=null)
                {
                    if (OnRun != null)
                    {
                        OnRun(dat);
                    }
                }
                else
                {
                    Thread.Sleep(SleepTime);
                }
            }
        }
        public void Stop()
        {
            isRuning = false;
        }
    }
}
