/*
 * Creates, edits, deletes and looks up task definitions while keeping their pending occurrences in
 * step. Adding or editing a task also inserts a new waiting TaskInfoTime built by
 * TaskManager.getNextTask. Editing first cancels the task's existing waiting rows, so only the new
 * schedule remains. Edits and deletes are refused while any occurrence of the task has Status 2.
 */
using System;
using System.Collections.Generic;
using SelveZa.action;
using SelveZa.db;

namespace SelveZa.valdevel.task
{
    public class TaskInfoAction : BaseAction
    {
        public string add(TaskInfo task)
        {
            task.AddDate = DateTime.Now;
            this.ormDao.Add(task);
            // getNextTask throws on a badly formatted RunTime, and by then the task row above has
            // already been added.
            this.ormDao.Add(TaskManager.Instance.getNextTask(task));
            return task.Tid;
        }

        public string edit(TaskInfo task)
        {
            if (this.ormDao.orm("Sys_valdevel_taskinfo_time").Exits("Status=2 AND tid=?",task.Tid))
            {
                throw new Exception("任务正在运行，不能编辑！");
            }
            this.ormDao.Update(task);

            // Moves waiting rows from 1 to 7 before the new occurrence is added below, so the
            // poller does not also run the old schedule.
            this.ormDao.getDao().En("update Sys_valdevel_taskinfo_time set Status=7 where Status=1 and  tid=?", task.Tid);

            this.ormDao.Add(TaskManager.Instance.getNextTask(task));
            return task.Tid;
        }

        public TaskInfo get(string Tid)
        {
            return this.ormDao.Get<TaskInfo>(Tid);
        }

        public bool del(string Tid)
        {
            if (string.IsNullOrEmpty(Tid)) throw new Exception("没有可删除的记录！");
            // Entries are separated by ';' and each may carry ','-separated extras. Only the part
            // before the first comma is used as the id, so "a1,x;b2" deletes a1 and b2.
            var ids = Tid.Split(new char[]{';'});
            foreach (var id in ids)
            {
                var a = id.Split(new char[]{','});
                TaskInfo task = new TaskInfo();
                task.Tid = a[0];
                // The check runs per id, so ids earlier in the list are already deleted when a
                // later running one throws.
                if (this.ormDao.orm("Sys_valdevel_taskinfo_time").Exits("Status=2 AND tid=?", task.Tid))
                {
                    throw new Exception("任务正在运行，不能删除！");
                }
                this.ormDao.Delete(task);

            }
            return true;
        }

        public List<TaskInfoTime> findMx(string Tid)
        {
            return this.ormDao.Fd<TaskInfoTime>("*", "Tid=?",Tid);
        }

        public List<TaskInfo> find()
        {
            return this.ormDao.Fd<TaskInfo>("*", "ifuse=1 and  sid=?", SysConfigManage.CurrSid);
        }
    }
}
