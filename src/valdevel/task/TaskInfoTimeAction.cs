/*
 * Manages individual scheduled occurrences of a task. Deleting is a soft cancel: waiting rows are
 * switched to Status 7 and kept, and find hides status-7 rows, optionally narrowing the list to
 * one status.
 */
using System;
using System.Collections.Generic;
using SelveZa.action;
using SelveZa.db;

namespace SelveZa.valdevel.task
{
    public class TaskInfoTimeAction : BaseAction
    {

        public string edit(TaskInfoTime task)
        {
  
            this.ormDao.Update(task);
            return task.Rid;
        }

        public TaskInfoTime get(string Rid)
        {
            return this.ormDao.Get<TaskInfoTime>(Rid);
        }

        public bool del(string Rid)
        {
            if (string.IsNullOrEmpty(Rid)) throw new Exception("没有可删除的记录！");
            var ids = Rid.Split(new char[] { ';' });
            foreach (var id in ids)
            {
                var a = id.Split(new char[] { ',' });
                TaskInfoTime task =  this.ormDao.Get<TaskInfoTime>(a[0]);
                // Only waiting rows can be cancelled. Any other status throws, and ids earlier in
                // the list stay updated.
                if (task.Status == 1)
                {
                    task.Status= 7;
                }
                else
                {
                    throw new Exception("只能删除等待运行的任务");
                }
                this.ormDao.Update(task);
            }
            return true;
        }

        public List<TaskInfoTime> find(string Tid,int Status)
        {
            // A Status of 0 or less lists every non-cancelled row for the task.
            if (Status > 0)
                return this.ormDao.Fd<TaskInfoTime>("*", "Tid=? AND STATUS<>7 and Status=?", Tid, Status);
            else
                return this.ormDao.Fd<TaskInfoTime>("*", "Tid=? AND STATUS<>7", Tid);
        }
    }
}
