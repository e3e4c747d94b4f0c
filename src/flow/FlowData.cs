/*
 * Declares one started flow instance as a row of SYS_Valdevel_Flow_Data on the VISDB connection:
 * which flow it runs, which business record it concerns, who started it and its overall status.
 * Its FDid key is repeated as FDid on FlowDataRunNode rows, which ties step rows back to their
 * instance.
 */
using System;
using SelveZa.db;

namespace SelveZa.flow
{
    [SelveZa.db.OTable(TableName = ("SYS_Valdevel_Flow_Data"), CName = "流程信息", DbConn="VISDB", AutoCreate = true)]

    public  class FlowData
    {
        [SelveZa.db.OField(IsKey = true, Name = "ID", InputType = "Hidden", DefValue = "{Guid}")]
        public string FDid { get; set; }
        [SelveZa.db.OField(Name = "名称", InputType = "TextBox", IsNull = false, Length = 500)]
        public String FName { get; set; }
        [SelveZa.db.OField(Name = "流程ID", InputType = "Hidden")]
        public String FlowId { get; set; }
        [SelveZa.db.OField(Name = "流程名称", InputType = "TextBox")]
        public String FlowName { get; set; }
        [SelveZa.db.OField(Name = "所属类", InputType = "TextBox")]
        public String FClassName { get; set; }
        /// <summary>
        /// FKeys and FKeyValue, together with FClassName, are the only columns that point at the
        /// business record; all three are plain strings.
        /// </summary>
        [SelveZa.db.OField(Name = "主键", InputType = "TextBox")]
        public String FKeys { get; set; }
        [SelveZa.db.OField(Name = "主键值", InputType = "TextBox")]
        public String FKeyValue { get; set; }
        [SelveZa.db.OField(Name = "启动用户ID", InputType = "Hidden", DefValue = "{UserId}")]
        public String FUserId { get; set; }
        [SelveZa.db.OField(Name = "启动用户", InputType = "TextBox", DefValue = "{XName}")]
        public String FUserName { get; set; }
        /// <summary>
        /// ItemStr lists value,label pairs separated by semicolons. The only stored codes are 1, 2,
        /// 3, 6 and 9, so 4, 5, 7 and 8 have no label. FlowDataRunNode.FStatus uses the same list.
        /// </summary>
        [SelveZa.db.OField(Name = "状态", InputType = "SelectComBox", ItemStr="1,已发送;2,运行中;3,暂停;6,已完成;9,作废")]
        public Int32 FStatus { get; set; }
        [SelveZa.db.OField(Name = "当前状态", InputType = "TextBox")]
        public String FDataStatus { get; set; }
        [SelveZa.db.OField(Name = "创建时间", InputType = "DateTime", DefValue = "{Now}")]
        public DateTime FAddDate { get; set; }
        [SelveZa.db.OField(Name = "修改时间", InputType = "DateTime", DefValue = "{Now}")]
        public DateTime FEditDate { get; set; }
        [SelveZa.db.OField(Name = "处理时间", InputType = "Hidden")]
        public Int32 FApplyTime { get; set; }
        [SelveZa.db.OField(Name = "机构ID", InputType = "Hidden", DefValue = "{OrgCode}")]
        public Int32 Orgcode { get; set; }
        [SelveZa.db.OField(Name = "所属连接", InputType = "Hidden")]
        public String DbConn { get; set; }
    }
}
