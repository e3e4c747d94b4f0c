using System;
using SelveZa.db;

namespace SelveZa.valdevel.task
{
    /// <summary>
    /// Task definition. TaskManager runs RunClassName through EveAction on the schedule given by
    /// RunType and RunTime, and only for tasks whose Sid is in the TaskSid setting.
    /// </summary>
    [OTable(TableName = "Sys_valdevel_taskinfo", CName = "任务"
            , DbConn = "VISDB", AutoCreate = true, Order = "AddDate desc")]
    public class TaskInfo
    {
        [OField(Name = "任务ID", IsKey = true, IType = FiledInputType.Hidden, DefValue = "{guid}")]
        public string Tid { set; get; }

        [OField(Name = "任务名称", IType = FiledInputType.TextBox, IsNull = false, IsSearch = true)]
        public string TName { set; get; }

        [OField(Name = "所属平台", IType = FiledInputType.Hidden, DefValue = "{Sid}")]
        public int Sid { set; get; }

        /// <summary>
        /// 1 every RunTime minutes, 2 daily at "HH:mm", 3 monthly at "dd HH:mm", 4 once at
        /// "yyyy-MM-dd HH:mm", 5 RunTime minutes after each run (TaskManager.getNextTask).
        /// </summary>
        [OField(Name = "运行方式", IType = FiledInputType.SelectComBox, IsNull = false
            , ItemStr = "1,按周期运行;2,每天运行;3,每月运行;4,只运行一次;5,延迟运行")]
        public int RunType { set; get; }

        [OField(Name = "运行时间", IType = FiledInputType.TextBox, IsNull = false)]
        public string RunTime { set; get; }

        [OField(Name = "运行接口", IType = FiledInputType.TextBox, IsNull = false, Length = 500)]
        public string RunClassName { set; get; }

        /// <summary>
        /// ';'-separated key=value pairs passed to the action, e.g. "a=1;b=2".
        /// </summary>
        [OField(Name = "运行参数", IType = FiledInputType.TextArea, Length = 2000)]
        public string RunParam { set; get; }

        /// <summary>
        /// Connection name passed as DB_Conn; empty means DbDefault.
        /// </summary>
        [OField(Name = "数据连接", IType = FiledInputType.TextBox)]
        public string DbConn { set; get; }

        [OField(Name = "运行次数", IType = FiledInputType.Hidden)]
        public int RunCout { set; get; }

        [OField(Name = "添加时间", IType = FiledInputType.Hidden, Precision = 1)]
        public DateTime AddDate { set; get; }

        [OField(Name = "是否使用", IType = FiledInputType.ISNO, DefValue = "1")]
        public int Ifuse { set; get; }
    }
}
