/*
 * Answers role and right queries, and builds a logged-in user from the database tables reached
 * through the "VISDB" connection. The two `Login` methods differ only in how they find the
 * `dictuser` row: by user id without a password, or by phone number and then user name with a
 * password. Both then map the row and check platform membership through `DEPARTMENT` for the
 * current sid. They also set organisation type and area from the department row and look up the
 * department name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelveZa.db;
using SelveZa.valdevel.orm;
using SelveZa.valdevel.right;
using SelveZa.orm;
using SelveZa.util;

namespace SelveZa.valdevel
{
   public class BaseOrgUserRight:IOrgUserRight
    {
        /// <summary>
        /// Selects only the `Rid` column of roles whose `UOCode` is the user's org code with
        /// `EType` 1.
        /// </summary>
        public List<VRole> getCurrOrgRole(LoginSys User)
        {
            string sql = "UOCode=? and EType=?";
            using (OrmDao Dao = new OrmDao("VISDB"))
            {
                return Dao.Fd<VRole>("Rid", sql, User.OrgCode, 1);
            }

        }

        /// <summary>
        /// Same lookup as for organisations, but keyed by user id with `EType` 2.
        /// </summary>
        public List<VRole> getCurrUserRole(LoginSys User)
        {
            string sql = "UOCode=? and EType=?";
            using (OrmDao Dao = new OrmDao("VISDB"))
            {
                return Dao.Fd<VRole>("Rid", sql, User.UserID, 2);
            }
        }

        public List<VRight> getCurrUserRight(LoginSys User)
        {
            // Right codes granted through the user's own roles (`EType` 2). Roles assigned to the
            // user's organisation are not included. The WHERE clause on `b` columns drops any
            // unmatched left-join rows.
            string sql = @"select RCode  from Sys_VALDEVEL_RIGHT where  RCode in(select a.RCode 
                from  Sys_VALDEVEL_Role_Right a 
                left join Sys_VALDEVEL_UO_Role b on a.Rid=b.Rid 
                where  b.UOCode=? and b.EType=?)";
            using (OrmDao Dao = new OrmDao("VISDB"))
            {
                return Dao.Fd<VRight>(null, sql, User.UserID, 2);
            }
        }

        public List<VRight> getAllRight(int sid)
        {
            using (OrmDao Dao = new OrmDao("VISDB"))
            {
                // Returns every `VRight` row without filtering by `sid`.
                return Dao.Fd<VRight>();
            }
        }

        public bool isUseImgValid()
        {
            return true;
        }

        /// <summary>
        /// Builds the user from the `dictuser` row with this id, with no password check. A missing
        /// row throws.
        /// </summary>
        public static LoginSys Login(OrmDao orm, int userid) {
            int sid = SysConfigManage.CurrSid;
            Dao dao = orm.getDao();
            
            DataTable dtb = dao.find("select * from dictuser where userid=?", userid);

            if (dtb == null || dtb.Rows.Count == 0)
            {
                throw new Exception("用户无效！");
            }
            DataRow row = dtb.Rows[0];
            LoginSys user = new LoginSys();
            user.UserID = int.Parse(row["userid"].ToString());
            // Concatenating with "" turns `DBNull` into an empty string, which lets the phone
            // number fill in for a missing user name.
            user.UserName = (row["username"] + "");
            if (String.IsNullOrEmpty(user.UserName)) user.UserName = row["tel"].ToString();
            user.XName = row["xname"].ToString();
            user.OrgCode = int.Parse(row["orgcode"].ToString());
            user.OUserId = (row["OUserId"] + "");
            user.AreaCode = (row["areacode"] + "");
            user.AreaName = (row["areaname"] + "");
            // The platform check is skipped when the display name `XName` is "admin" or the user's
            // org is the configured platform org. Otherwise a `DEPARTMENT` row with that org code
            // and the current sid must exist.
            if (!"admin".Equals(user.XName) && user.OrgCode!=SysConfigManage.getConfig().orgcode) {
                if (!dao.Exits("DEPARTMENT","orgcode=? and sid=?", user.OrgCode, SysConfigManage.CurrSid))
                {
                    throw new Exception("非平台用户不能登录！");
                }
            }
            DataTable dorg = dao.Fd("select * from DEPARTMENT where orgcode=?", user.OrgCode);
            if (dorg != null && dorg.Rows.Count > 0)
            {
                user.OOrgCode = (dorg.Rows[0]["oorgcode"] + "");
                user.OrgName = (dorg.Rows[0]["orgname"] + "");
                string porgcode = (dorg.Rows[0]["porgcode"] + "");
                if (!String.IsNullOrEmpty(porgcode)) user.POrgCode = int.Parse(porgcode);
                // `Deptype` 1 maps to GL, 4 to PT, and 2 or 3 to YB. Any other value leaves
                // `OrgType` at its default. An empty value makes `int.Parse` throw.
                int Deptype = int.Parse(dorg.Rows[0]["Deptype"].ToString());
                if (Deptype == 1)
                {
                    user.OrgType = SysOrgType.GL;
                }
                else if (Deptype == 4)
                {
                    user.OrgType = SysOrgType.PT;
                }
                else if (Deptype == 2 || Deptype == 3)
                {
                    user.OrgType = SysOrgType.YB;
                }
                string tareacode = (dorg.Rows[0]["areacode"] + "");
                // The department's area fills in only when the user has no area and the department
                // has one.
                if (!String.IsNullOrEmpty(tareacode) && String.IsNullOrEmpty(user.AreaCode))
                {
                    user.AreaCode = (dorg.Rows[0]["areacode"] + "");
                    user.AreaName = (dorg.Rows[0]["areaname"] + "");
                }
            }
            // User id 0 is always given type CJ, overriding the department mapping above.
            if (user.UserID == 0)
            {
                user.OrgType = SysOrgType.CJ;
            }

            // A positive `Depid` looks up the department name, and 0 or less gets a fixed fallback
            // text.
            user.DeptId = int.Parse(row["Depid"].ToString());
            if (user.DeptId > 0)
            {
                user.DeptName = (dao.Es("select DEPNAME from DEPARTMENT_DEP where DEPID=?",
                                user.DeptId) + "");
            }
            else user.DeptName = "未知";

            return user;
        }
        /// <summary>
        /// 验证是否登录成开
        /// </summary>
        public LoginSys Login(OrmDao orm, string username, string password, string othercode)
        {

            int sid = SysConfigManage.CurrSid;
            // The "admin" login is matched only against rows with sid 0, and every other login
            // against the current platform sid.
            if (username.Equals("admin"))
            {
                sid = 0;
            }
            Dao dao = orm.getDao();

            // The phone number is tried first, then the user name. The stored password may equal
            // either the uppercase `GetMd5` or the uppercase `GetMd5Old` hash of the input. The
            // first matching row is used.
            DataTable dtb = dao.find("select * from dictuser where tel=? and (Userpwd=? or Userpwd=?) and sid=?",
                username, StringUtil.GetMd5(password).ToUpper(), StringUtil.GetMd5Old(password).ToUpper(), sid);

            

            if (dtb == null || dtb.Rows.Count == 0)
            {
                dtb = dao.find("select * from dictuser where username=? and (Userpwd=? or Userpwd=?) and sid=?",
                username, StringUtil.GetMd5(password).ToUpper(), StringUtil.GetMd5Old(password).ToUpper(), sid);
               
                if (dtb == null || dtb.Rows.Count == 0)
                {
                    throw new Exception("用户名或密码错误！");
                }

            }
            DataRow row = dtb.Rows[0];
            LoginSys user = new LoginSys();
            user.UserID = int.Parse(row["userid"].ToString());
            user.UserName = (row["username"] + "");
            if (String.IsNullOrEmpty(user.UserName)) user.UserName = row["tel"].ToString();
            user.XName = row["xname"].ToString();
            user.OrgCode = int.Parse(row["orgcode"].ToString());
            user.OUserId = (row["OUserId"] + "");
            user.AreaCode = (row["areacode"] + "");
            user.AreaName = (row["areaname"] + "");
            // Here the admin exemption checks the login name, where the by-id overload checks
            // `XName`.
            if (!"admin".Equals(username) && user.OrgCode!=SysConfigManage.getConfig().orgcode)
            {
                if (!dao.Exits("DEPARTMENT","orgcode=? and sid=?", user.OrgCode, SysConfigManage.CurrSid))
                {
                    throw new Exception("非平台用户不能登录！");
                }
            }
            DataTable dorg = dao.Fd("select * from DEPARTMENT where orgcode=?",  user.OrgCode);
            if (dorg != null && dorg.Rows.Count > 0)
            {
                user.OOrgCode = (dorg.Rows[0]["oorgcode"] + "");
                user.OrgName = (dorg.Rows[0]["orgname"] + "");
                string porgcode = (dorg.Rows[0]["porgcode"] + "");
                if (!String.IsNullOrEmpty(porgcode)) user.POrgCode = int.Parse(porgcode);
                int Deptype = int.Parse(dorg.Rows[0]["Deptype"].ToString());
                if (Deptype == 1)
                {
                    user.OrgType = SysOrgType.GL;
                }
                else if (Deptype == 4)
                {
                    user.OrgType = SysOrgType.PT;
                }
                else if (Deptype == 2 || Deptype == 3)
                {
                    user.OrgType = SysOrgType.YB;
                }
                // Unlike the by-id overload, the department's area replaces an empty user area
                // even when the department's area is itself empty.
                if (String.IsNullOrEmpty(user.AreaCode))
                {
                    user.AreaCode = (dorg.Rows[0]["areacode"] + "");
                    user.AreaName = (dorg.Rows[0]["areaname"] + "");
                }
            }
            if (user.UserID == 0)
            {
                user.OrgType = SysOrgType.CJ;
            }

            user.DeptId = int.Parse(row["Depid"].ToString());
            if (user.DeptId > 0)
            {
                user.DeptName = (dao.Es("select DEPNAME from DEPARTMENT_DEP where DEPID=?",
                                user.DeptId) + "");
            }
            else user.DeptName = "未知";

            return user;


        }

        /// <summary>
        /// 根据机构编码，名称获取参数
        /// </summary>
        /// <param name="oorgcode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<SysParam> getOParam(string oorgcode, string name)
        {
           // Always returns null.
           return null;
        }


    }
}
