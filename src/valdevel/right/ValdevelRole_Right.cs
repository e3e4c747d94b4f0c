/*
 * Link table that joins roles to right codes, keyed by the Rid and RCode pair so each right
 * appears once per role.
 */
namespace SelveZa.valdevel.right
{
	/// <summary>
	/// 安全权限操作对象
	/// </summary>
	[SelveZa.db.OTable(TableName = "Sys_VALDEVEL_Role_Right", DbConn = "VISDB", AutoCreate = true)]
	public class ValdevelRole_Right
	{
		[SelveZa.db.OField(IsKey = true)]
		public string Rid { get; set; }

		[SelveZa.db.OField(IsKey = true)]
		public string RCode { get; set; }

		
	}
}
