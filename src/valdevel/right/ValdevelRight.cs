/*
 * Maps the Sys_VALDEVEL_RIGHT right catalogue twice: ValdevelRight is the full editable entity,
 * and VRight is a two-column view of code and name.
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
	[SelveZa.db.OTable(TableName = "Sys_VALDEVEL_RIGHT", CName = "权限字典", DbConn = "VISDB", AutoCreate = true)]
	public class ValdevelRight
	{
		[SelveZa.db.OField(Name = "权限编码", IsNull = false, IsKey = true, IsSearch = true, InputType = "TextBox")]
		public string RCode { get; set; }

		[SelveZa.db.OField(Name = "权限名称", IsNull = false, IsSearch = true, InputType = "TextBox")]
		public string RName { get; set; }

		[SelveZa.db.OField(Name = "备注", InputType = "TextArea")]
		public string Remark { get; set; }

        /// <summary>
        /// Stores the numeric code from ItemStr, 1 to 5.
        /// </summary>
        [SelveZa.db.OField(Name = "权限类型", IsNull = false, ItemStr = "1,系统权限;2,机构权限;3,用户权限;4,通用权限;5,平台权限", IType = SelveZa.db.FiledInputType.Radio)]
        public int RType { get; set; }

	}

    /// <summary>
    /// RightManager caches lists of this type for the all-rights catalogue and for each user's
    /// rights, and compares RCode with the requested code.
    /// </summary>
    [SelveZa.db.OTable(TableName = "Sys_VALDEVEL_RIGHT", CName = "权限字典", DbConn = "VISDB", AutoCreate = true)]
    public class VRight
    {
        public string RCode { get; set; }

        public string RName { get; set; }
    }
}
