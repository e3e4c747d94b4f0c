/*
 * Maps Sys_VALDEVEL_UO_Role, which links roles to UOCode values of an EType under a three-part
 * key, and also defines VRole, a two-column view of the same table.
 */
using SelveZa.orm;
using SelveZa.db;
using SelveZa.action;
using SelveZa.util;
using SelveZa.cache;

namespace SelveZa.valdevel.right
{
	/// <summary>
	/// 安全权限操作对象
	/// </summary>
	[SelveZa.db.OTable(TableName = "Sys_VALDEVEL_UO_Role", DbConn = "VISDB", AutoCreate = true)]
	public class ValdevelUORole
	{
		[SelveZa.db.OField(IsKey = true)]
		public string Rid { get; set; }

		[SelveZa.db.OField(IsKey = true)]
		public string UOCode { get; set; }

		[SelveZa.db.OField(IsKey = true)]
		public int EType { get; set; }

	}

    /// <summary>
    /// HaveRole compares the requested code with the Rid of these rows, for both the org and the
    /// user role lists.
    /// </summary>
    [SelveZa.db.OTable(TableName = "Sys_VALDEVEL_UO_Role", DbConn = "VISDB", AutoCreate = true)]
    public class VRole
    {
        public string UOCode { get; set; }

        public string Rid { get; set; }
    }
}
