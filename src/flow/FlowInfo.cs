/*
 * Declares two views of the same Sys_Valdevel_Flow table, both keyed by a Guid Flowid. FlowInfo
 * holds the tree of flow definitions on VISDB. FlowInfoBase holds content, view text and a list of
 * status values, and is declared on the DbDefault connection. FlowInfoBase reaches StatusValue
 * rows through its Sid and StatusType values.
 */
using System;
using System.Collections.Generic;
using SelveZa.db;

namespace SelveZa.flow
{
    /// <summary>
    /// DelBz names the Ifuse column, which defaults to 1. TextFiled names Title as the display
    /// text.
    /// </summary>
    [SelveZa.db.OTable(TableName = "Sys_Valdevel_Flow",CName = "流程节点信息",DbConn = "VISDB", DelBz = "Ifuse", AutoCreate = true, TextFiled="Title")]

    public class FlowInfo
    {
        [SelveZa.db.OField(IsKey = true, Name = "流程ID",IsLine= true, InputType = "Hidden", DefValue = "{Guid}")]
        public String Flowid { get; set; }
        /// <summary>
        /// Parent flow id, defaulting to "0". FlowUse's tree picker reads Flowid, SuperFlowid and
        /// Title as the id, parent and text of each node.
        /// </summary>
        [SelveZa.db.OField(Name = "父流程", InputType = "TextBox", DefValue = "0")]
        public String SuperFlowid { get; set; }
        [SelveZa.db.OField(Name = "流程名称", InputType = "TextBox", DefValue = "0")]
        public String Title { get; set; }
        [SelveZa.db.OField(Name = "添加时间", InputType = "Hidden", DefValue = "{Now}")]
        public DateTime AddDate { get; set; }
        [SelveZa.db.OField(Name = "是否目录", InputType = "ISNO", DefValue = "0")]
        public Boolean IsMl { get; set; }
        [SelveZa.db.OField(Name = "添加用户", InputType = "Hidden", DefValue = "{UserId}")]
        public String UserId { get; set; }
        [SelveZa.db.OField(Name = "添加用户", InputType = "Hidden", DefValue = "{XName}")]
        public String UserName { get; set; }
        [SelveZa.db.OField(Name = "是否使用", InputType = "Hidden", DefValue = "1")]
        public Boolean Ifuse { get; set; }
        [SelveZa.db.OField(Name = "所属机构", InputType = "Hidden", DefValue = "{OrgCode}")]
        public Int32 OrgCode { get; set; }
        [SelveZa.db.OField(Name = "Sid", DefValue = "{Sid}")]
        public Int32 Sid { get; set; }
        /// <summary>
        /// Picks a status group. In FlowInfoBase, the same column fills {StatusType} in the
        /// StausList filter.
        /// </summary>
        [SelveZa.db.OField( Name = "状态类型", IType = SelveZa.db.FiledInputType.SelectComBox, ItemStr = "StatusGroup")]
        public String StatusType { get; set; }
    }
    [SelveZa.db.OTable(TableName = "Sys_Valdevel_Flow", CName = "流程节点信息", DbConn = "DbDefault", DelBz = "Ifuse", AutoCreate = true)]
    public class FlowInfoBase
    {
        [SelveZa.db.OField(IsKey = true, Name = "流程ID", IsLine = true, InputType = "Hidden", DefValue = "{Guid}")]
        public String Flowid { get; set; }
        [SelveZa.db.OField(Name = "内容", InputType = "Hidden")]
        public String FContent { get; set; }
        [SelveZa.db.OField(Name = "试图", InputType = "Hidden")]
        public String FView { get; set; }
        public Int32 Sid { get; set; }
        public String StatusType { get; set; }
        /// <summary>
        /// Loaded through a Dao query on StatusValue whose {Sid} and {StatusType} placeholders
        /// match this class's Sid and StatusType properties, so both must hold values before the
        /// list is read.
        /// </summary>
        [SelveZa.db.OField(Name = "状态选择", Gdt = SelveZa.db.GetDataType.Dao, DataSource = "SelveZa.flow.StatusValue where Sid={Sid} and Gid={StatusType}", InputType = "Hidden")]
        public List<StatusValue> StausList { get; set; }
    }
}
