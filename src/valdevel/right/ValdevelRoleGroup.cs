/*
 * Maps Sys_VALDEVEL_Role_Group, the groups that roles point to through their own Gid field, laid
 * out as a tree by the TreeConfig setting.
 */
namespace SelveZa.valdevel.right
{
	/// <summary>
	/// 安全权限操作对象
	/// </summary>
    [SelveZa.db.OTable(TableName = "Sys_VALDEVEL_Role_Group", CName = "角色分组", TreeConfig = "Gid,0,GName", DbConn = "VISDB", AutoCreate = true)]
    public class ValdevelRoleGroup
    {
        /// <summary>
        /// Integer key with the {auto} default; ValdevelRole.Gid holds this value.
        /// </summary>
        [SelveZa.db.OField(DefValue = "{auto}", IsKey = true, Name = "ID", InputType = "Hidden", IsSearch = true)]
        public int Gid { get; set; }

        [SelveZa.db.OField(Name = "分组名称", IsNull = false, InputType = "TextBox", IsSearch = true)]
        public string GName { get; set; }

        [SelveZa.db.OField(Name = "是否默认", IType = SelveZa.db.FiledInputType.ISNO)]
        public bool IfDefault { get; set; }

        [SelveZa.db.OField(Name = "备注", InputType = "TextArea")]
        public string GRemark { get; set; }

    }
}
