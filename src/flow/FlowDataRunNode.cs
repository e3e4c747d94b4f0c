/*
 * Declares one step of a running flow instance as a row of SYS_Valdevel_Flow_Data_Run on VISDB:
 * which node it is, who may act on it by role, level or user list, its run state and the review
 * outcome. FDid points at the FlowData instance the step belongs to, and FStatus repeats the
 * instance status codes. The FInt and FStr columns are extra integer and text slots with no fixed
 * meaning in this declaration.
 */
using System;
using SelveZa.db;

namespace SelveZa.flow
{
    [SelveZa.db.OTable(TableName = ("SYS_Valdevel_Flow_Data_Run"), CName = "流程信息", DbConn="VISDB",AutoCreate = true)]
    public class FlowDataRunNode
    {
        /// <summary>
        /// The key comes from the SEQSSYS_VALDEVEL_FLOW_DATA_RUN sequence, so that sequence must exist
        /// on the VISDB connection before inserts.
        /// </summary>
        [SelveZa.db.OField(IsKey = true, Name = "ID", InputType = "TextBox", DefValue = "{Seq:SEQSSYS_VALDEVEL_FLOW_DATA_RUN}")]
        public Int32 Nid { get; set; }
        /// <summary>
        /// This is the second IsKey field, so a row is keyed by the sequence number together with
        /// the owning instance's FDid.
        /// </summary>
        [SelveZa.db.OField(IsKey = true, Name = "ID", InputType = "TextBox")]
        public string FDid { get; set; }
        [SelveZa.db.OField(Name = "节点ID", InputType = "TextBox")]
        public String Tid { get; set; }
        [SelveZa.db.OField(Name = "名称", InputType = "TextBox",Length = 500)]
        public String Title { get; set; }
        [SelveZa.db.OField(Name = "任务名称", InputType = "TextBox")]
        public String RName { get; set; }
        [SelveZa.db.OField(Name = "备注", InputType = "TextBox",Length=2000)]
        public String RRmark { get; set; }
        [SelveZa.db.OField(Name = "流程ID", InputType = "Hidden")]
        public String FlowId{ get; set; }
        [SelveZa.db.OField(Name = "所属流程", InputType = "TextBox")]
        public String FlowName { get; set; }
        [SelveZa.db.OField(Name = "状态", InputType = "IntIput",IsEndLine = true)]
        public String RStatus { get; set; }
        public String RRight { get; set; }
        /// <summary>
        /// Choices for RRole come from the ValdevelRoleBase ORM type named in ItemStr. RRole,
        /// RLevel and RUserIds line up with the Right, Level and UserIds fields of FlowProtype.
        /// </summary>
        [SelveZa.db.OField(Name = "角色", InputType = "GridSelect", ItemStr = "orm=EPro.manage.ValdevelRoleBase")]
        public String RRole { get; set; }
        [SelveZa.db.OField(Name = "级别", InputType = "IntIput",IsEndLine=true)]
        public Int32 RLevel { get; set; }
        [SelveZa.db.OField(Name = "用户", InputType = "TextBox")]
        public String RUserIds { get; set; }
        /// <summary>
        /// Only codes 1 or 6 are allowed. This is kept apart from FStatus, which holds the
        /// instance-wide code list.
        /// </summary>
        [SelveZa.db.OField(Name = "运行状态", InputType = "SelectComBox",ItemStr="1,待执行;6,已执行")]
        public Int32 MStatus { get; set; }
        [SelveZa.db.OField(Name = "状态", InputType = "SelectComBox", ItemStr = "1,已发送;2,运行中;3,暂停;6,已完成;9,作废")]
        public Int32 FStatus { get; set; }
        [SelveZa.db.OField(Name = "创建时间", InputType = "Hidden", DefValue = "{Now}")]
        public DateTime AddDate { get; set; }
        /// <summary>
        /// Defaults to 0. The reviewer columns after it default to the {UserId}, {XName} and
        /// {OrgCode} tokens rather than being left empty.
        /// </summary>
        [SelveZa.db.OField(Name = "审核通过",  DefValue = "0")]
        public Int32 IsApplyTg { get; set; }
        [SelveZa.db.OField(Name = "审核用户ID", InputType = "Hidden", DefValue = "{UserId}")]
        public Int32 ApplyUserId { get; set; }
        [SelveZa.db.OField(Name = "审核用户", InputType = "Hidden", DefValue = "{XName}")]
        public String ApplyUserName { get; set; }
        [SelveZa.db.OField(Name = "审核机构", InputType = "Hidden", DefValue = "{OrgCode}")]
        public Int32 ApplyOrgCode { get; set; }
        [SelveZa.db.OField(Name = "审核意见", InputType = "TextBox",Length = 3000)]
        public String ApplyRes { get; set; }
        [SelveZa.db.OField(Name = "审核时间",Precision=2)]
        public DateTime ApplyDate { get; set; }
        [SelveZa.db.OField(Name = "处理时间",Length=20)]
        public Int32 ApplyTime { get; set; }
        /// <summary>
        /// Free text of up to 3000 characters, the same width as ApplyRes.
        /// </summary>
        [SelveZa.db.OField(Name = "处理条件", InputType = "TextBox", Length = 3000)]
        public String InputCon { get; set; }
        [SelveZa.db.OField(Name = "所属类", InputType = "TextBox")]
        public String NClassName { get; set; }
        [SelveZa.db.OField(Name = "所属连接", InputType = "Hidden")]
        public String DbConn { get; set; }
        [SelveZa.db.OField(Name = "附整数", DefValue = "0")]
        public Int32 FInt { get; set; }
        [SelveZa.db.OField(Name = "附整数1", DefValue = "0")]
        public Int32 FInt1 { get; set; }
        [SelveZa.db.OField(Name = "附整数1", DefValue = "0")]
        public Int32 FInt2 { get; set; }
        /// <summary>
        /// The text slot widths grow from 200 for FStr, to 500 for FStr1, to 1000 for FStr2.
        /// </summary>
        [SelveZa.db.OField(Name = "附字符",  Length = 200 )]
        public String FStr { get; set; }
        [SelveZa.db.OField(Name = "附字符1", Length = 500 )]
        public String FStr1 { get; set; }
        [SelveZa.db.OField(Name = "附字符2", Length = 1000 )]
        public String FStr2 { get; set; }
    }
}
