/*
 * Maps Sys_VALDEVEL_Role, one row per role with a generated key, a group and a display name. Its
 * DelBz setting refers to the Sys_VALDEVEL_Role_Right table with a Rid condition filled from the
 * row.
 */
using System;

namespace SelveZa.valdevel.right
{
	/// <summary>
	/// 安全权限操作对象
	/// </summary>
    [SelveZa.db.OTable(TableName = "Sys_VALDEVEL_Role", CName = "角色字典", DbConn = "VISDB",  DelBz = ":orm=$vis.Sys_VALDEVEL_Role_Right&where=Rid={Rid}", AutoCreate = true)]
    public class ValdevelRole
    {
        /// <summary>
        /// The key defaults from {Guid}.
        /// </summary>
        [SelveZa.db.OField(DefValue = "{Guid}", IsKey = true, Name = "ID", InputType = "Hidden", IsSearch = true)]
        public string Rid { get; set; }

        [SelveZa.db.OField(Name = "所属角色组", IType = SelveZa.db.FiledInputType.SelectComBox, ItemStr = "RoleGroups")]
        public int Gid { get; set; }

        [SelveZa.db.OField(Name = "角色名称", IsNull = false, InputType = "TextBox", IsSearch = true)]
        public string EName { get; set; }

        [SelveZa.db.OField(Name = "备注", InputType = "TextArea")]
        public string ERemark { get; set; }

    }
}
