/*
 * Defines the ORM-mapped records for scheduled task occurrences and their log entries.
 * TaskInfoTime is one planned run of a task: it is keyed by Rid, linked to its task by Tid, and
 * carries the planned, actual-start and completion times, two computed second counts, result or
 * error text and a numeric Status. TaskInfoTimeRun adds the owning TaskInfo, looked up by Tid, so
 * the scheduler can read the task's run settings. TaskInfoLog rows are messages the scheduler
 * queues, stored in their own table and listed newest first.
 */
using System;
using SelveZa.db;
using SelveZa.util;

namespace SelveZa.valdevel.task
{
    [OTable(TableName = "Sys_valdevel_taskinfo_time", CName = "任务"
            , DbConn = "VISDB", AutoCreate = true, Order = "RunDateTime desc")]
    public class TaskInfoTime
    {

        /// <summary>
        /// Rid identifies this single occurrence. Tid below has the same display label but holds
        /// the owning task's id, so many occurrences share one Tid.
        /// </summary>
        [OField(Name = "任务ID", IsKey = true, IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string Rid { set; get; }

        [OField(Name = "任务ID", IType = FiledInputType.Hidden)]
        public string Tid { set; get; }

        [OField(Name = "任务名称", IType = FiledInputType.TextBox)]
        public string TName { set; get; }

        [OField(Name = "运行时间", IType = FiledInputType.DateTime)]
        public DateTime RunDateTime { set; get; }

        /// <summary>
        /// TaskManager sets this when it marks the row running. RunSc is this value minus
        /// RunDateTime in seconds, so a run planned for 10:00:00 that starts at 10:00:20 gets 20.
        /// </summary>
        [OField(Name = "实际运行时间", IType = FiledInputType.DateTime)]
        public DateTime SJRunDateTime { set; get; }

        [OField(Name = "延迟", Precision = 3, Length = 10)]
        public double RunSc { set; get; }

        [OField(Name = "完成时间", IType = FiledInputType.DateTime)]
        public DateTime WcDateTime { set; get; }

        /// <summary>
        /// Seconds from SJRunDateTime to WcDateTime, written when a run succeeds and when it fails.
        /// </summary>
        [OField(Name = "耗时", Precision = 3, Length = 10)]
        public double RunTime { set; get; }



        [OField(Name = "返回信息", Length = 5000, IType = FiledInputType.TextArea)]
        public string ResMsg { set; get; }

        [OField(Name = "错误原因", Length = 2000, IType = FiledInputType.TextArea)]
        public string ErrMsg { set; get; }

        /// <summary>
        /// Rows are created with 1, move to 2 while executing and end at 6 or 3. Setting 7 cancels
        /// a pending row, and the list queries then leave it out.
        /// </summary>
        [OField(Name = "状态", IType = FiledInputType.SelectComBox
            , ItemStr = "1,等待运行;2,运行中;3,运行出错;4,挂起;6,运行完成;7,注销")]
        public int Status { set; get; }

    }

    public class TaskInfoTimeRun : TaskInfoTime
    {
        /// <summary>
        /// The DataSource filter puts this row's Tid into the lookup. TaskManager reads
        /// RunClassName, DbConn, RunParam, Sid and RunType from it for every polled row.
        /// </summary>
        [OField(Name = "任务信息", Gdt = GetDataType.Dao, DataSource = "SelveZa.valdevel.task.TaskInfo where Tid={Tid}")]
        public TaskInfo Task { set; get; }

        public override string ToString()
        {
            return this.TName + "/" + this.Rid;
        }
    }

    /// <summary>
    /// Written asynchronously through TaskManager's log queue, never directly by the scheduler
    /// thread.
    /// </summary>
    [OTable(TableName = "Sys_valdevel_taskinfo_log", CName = "任务"
        , DbConn = "VISDB", AutoCreate = true, Order = "CrateDate desc")]
    public class TaskInfoLog
    {

        [OField(Name = "日志ID", IsKey = true, IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string Lid { set; get; }

        [OField(Name = "任务ID")]
        public string Rid { set; get; }

        [OField(Name = "任务ID", IType = FiledInputType.Hidden)]
        public string Tid { set; get; }

        [OField(Name = "任务名称", IType = FiledInputType.TextArea, Length = 2000)]
        public string LogInfo { set; get; }

        [OField(Name = "运行接口", IType = FiledInputType.TextBox)]
        public string RunClassName { set; get; }

        [OField(Name = "数据连接", IType = FiledInputType.TextBox)]
        public string DbConn { set; get; }

        [OField(Name = "运行时间", IType = FiledInputType.DateTime)]
        public DateTime CrateDate { set; get; }
    }
}
