/*
 * Shapes one step row of a flow instance together with the instance's own title and status. The
 * step fields match FlowDataRunNode, while FName, FStatus and FDataStatus carry header values that
 * FlowData also holds. Unlike the other classes here, it has no OTable attribute, so no table name
 * or connection is declared for it.
 */
using SelveZa.db;
using System;

namespace SelveZa.flow
{
    public class FlowDataRun
    {
        /// <summary>
        /// Both Nid and FDid are marked IsKey and share the label "ID", so the declared key is the
        /// pair. Nid uses the {auto} token, whereas FlowDataRunNode.Nid takes a named sequence.
        /// </summary>
        [SelveZa.db.OField(IsKey = true, Name = "ID", InputType = "TextBox", DefValue = "{auto}")]
        public Int32 Nid { get; set; }
        [SelveZa.db.OField(IsKey = true, Name = "ID", InputType = "TextBox")]
        public string FDid { get; set; }
        [SelveZa.db.OField(Name = "节点ID", InputType = "TextBox")]
        public String Tid { get; set; }
        [SelveZa.db.OField(Name = "流程ID", InputType = "Hidden")]
        public String FlowId { get; set; }
        [SelveZa.db.OField(Name = "标题", InputType = "TextBox", IsNull = false, IsSearch = true, Length = 500)]
        public String FName { get; set; }
        [SelveZa.db.OField(Name = "所属流程", InputType = "TextBox")]
        public String FlowName { get; set; }
        [SelveZa.db.OField(Name = "节点名称", InputType = "TextBox")]
        public String RName { get; set; }
        [SelveZa.db.OField(Name = "备注", InputType = "TextBox", Length = 2000)]
        public String RRmark { get; set; }
        /// <summary>
        /// RStatus is a string with an integer input type. It sits beside the integer FStatus,
        /// which has the same label, but the two are separate columns.
        /// </summary>
        [SelveZa.db.OField(Name = "状态", InputType = "IntIput", IsEndLine = true)]
        public String RStatus { get; set; }
        [SelveZa.db.OField(Name = "状态", InputType = "SelectComBox", ItemStr = "1,已发送;2,运行中;3,暂停;6,已完成;9,作废")]
        public Int32 FStatus { get; set; }
        [SelveZa.db.OField(Name = "当前状态", InputType = "TextBox")]
        public String FDataStatus { get; set; }
        /// <summary>
        /// Only codes 1 and 6 are listed, so a step has two run states, kept apart from the
        /// instance-wide FStatus codes.
        /// </summary>
        [SelveZa.db.OField(Name = "运行状态", InputType = "SelectComBox", ItemStr = "1,待执行;6,已执行")]
        public Int32 MStatus { get; set; }
        [SelveZa.db.OField(Name = "创建时间", InputType = "Hidden", DefValue = "{Now}")]
        public DateTime AddDate { get; set; }
        [SelveZa.db.OField(Name = "审核通过", InputType = "Hidden")]
        public Int32 IsApplyTg { get; set; }
        [SelveZa.db.OField(Name = "审核用户ID", InputType = "Hidden", DefValue = "{UserId}")]
        public Int32 ApplyUserId { get; set; }
        [SelveZa.db.OField(Name = "审核用户", InputType = "Hidden", DefValue = "{XName}")]
        public String ApplyUserName { get; set; }
        [SelveZa.db.OField(Name = "审核机构", InputType = "Hidden", DefValue = "{OrgCode}")]
        public Int32 ApplyOrgCode { get; set; }
        [SelveZa.db.OField(Name = "审核意见", InputType = "TextBox")]
        public String ApplyRes { get; set; }
        [SelveZa.db.OField(Name = "审核时间", InputType = "Hidden")]
        public DateTime ApplyDate { get; set; }
        [SelveZa.db.OField(Name = "处理时间", InputType = "Hidden")]
        public Int32 ApplyTime { get; set; }
        [SelveZa.db.OField(Name = "所属连接", InputType = "Hidden")]
        public String DbConn { get; set; }

    }
}
