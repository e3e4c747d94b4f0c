/*
 * Declares which flow an organization uses for a given class name, stored in SYS_Valdevel_Flow_Use
 * on VISDB.
 */
using System;
using SelveZa.db;

namespace SelveZa.flow
{
    [SelveZa.db.OTable(TableName = "SYS_Valdevel_Flow_Use", CName = "机构流程配置", DbConn = "VISDB", AutoCreate = true)]
    public class FlowUse
    {
        [SelveZa.db.OField(IsKey = true, Name = "ID", InputType = "Hidden", DefValue = "{Guid}")]
        public String FUid { get; set; }
        /// <summary>
        /// Picked from a tree built on FlowInfo's Flowid, SuperFlowid and Title. TextName points at
        /// FlowName, the hidden copy of the chosen flow's title.
        /// </summary>
        [SelveZa.db.OField(Name = "流程ID", IsSearch = true, InputType = "TreeSelect", ItemStr = "orm=EPro.flow.FlowInfo&treeconfig=Flowid,SuperFlowid,Title&TextName=FlowName")]
        public String Flowid { get; set; }
        [SelveZa.db.OField(Name = "对应类", InputType = "TextBox", IsSearch = true)]
        public String FClassName { get; set; }
        /// <summary>
        /// TextName points at Orgname in the same way, keeping the organization's name next to its
        /// code.
        /// </summary>
        [SelveZa.db.OField(Name = "机构ID", InputType = "GridSelect", ItemStr = "orm=EPro.manage.DepartMent&TextName=Orgname")]
        public Int32 Orgcode { get; set; }
        [SelveZa.db.OField(Name = "流程名称", IsSearch = true, InputType = "Hidden")]
        public String FlowName { get; set; }
        [SelveZa.db.OField(Name = "机构名称", IsSearch = true, InputType = "Hidden")]
        public String Orgname { get; set; }
        [SelveZa.db.OField(Name = "创建时间", InputType = "Hidden", DefValue = "{Now}")]
        public DateTime AddDate { get; set; }
    }
}
