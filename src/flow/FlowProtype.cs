/*
 * Declares a flow node template as a row of Sys_Flow_FlowProtype on VISDB: who may act (Right,
 * Level, UserIds), plus free-text update values, input conditions and events. Its ProId key
 * declares no default token, unlike the Guid and sequence keys elsewhere.
 */
using System;

namespace SelveZa.flow
{
    [SelveZa.db.OTable(TableName = "Sys_Flow_FlowProtype", CName = "流程节点信息", DbConn = "VISDB", DelBz = "Ifuse", AutoCreate = true)]
    public class FlowProtype
    {
        [SelveZa.db.OField(IsKey = true, Name = "节点ID", IType = SelveZa.db.FiledInputType.Hidden)]
        public String ProId { get; set; }
        [SelveZa.db.OField(Name = "名称", IType = SelveZa.db.FiledInputType.TextBox)]
        public String Name { get; set; }  
        /// <summary>
        /// Marked as required, but no ItemStr supplies its choice list in this declaration.
        /// </summary>
        [SelveZa.db.OField( Name = "更新状态",IType = SelveZa.db.FiledInputType.SelectComBox, IsNull = false)]
        public Int32 Status { get; set; }
        /// <summary>
        /// The permission list is read from the ValdevelRightBase ORM type named in ItemStr, so renaming
        /// that type breaks this selector.
        /// </summary>
        [SelveZa.db.OField(Name = "权限", IType = SelveZa.db.FiledInputType.SelectComBox, ItemStr = "orm=EPro.manage.ValdevelRightBase")]
        public String Right { get; set; }
        [SelveZa.db.OField(Name = "级别", InputType = "IntIput")]
        public Int32 Level { get; set; }
        [SelveZa.db.OField(Name = "用户", InputType = "TextBox")]
        public String UserIds { get; set; }
        /// <summary>
        /// MainUpdate, ApplyFields and EventStr are multi-line text areas with no declared length.
        /// </summary>
        [SelveZa.db.OField(Name = "更新值", IType = SelveZa.db.FiledInputType.TextArea)]
        public String MainUpdate { get; set; }
        [SelveZa.db.OField(Name = "输入/条件", IType = SelveZa.db.FiledInputType.TextArea)]
        public String ApplyFields { get; set; }
        [SelveZa.db.OField(Name = "事件", IType = SelveZa.db.FiledInputType.TextArea)]
        public String EventStr { get; set; }
    }
}
