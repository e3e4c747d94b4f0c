/*
 * Central authorisation checks. HaveRole and HaveRight decide whether a user or an anonymous
 * caller may reach a code, GetChildDepartIds expands a department into its descendants, and Auth
 * validates signed service calls. Anonymous access depends on the static LoginFilter list, which
 * the static constructor fills through Init. Role and right lists come from the IOrgUserRight
 * class named in system parameter 1000 and are cached under the Right category, so changed data is
 * seen before the cache lifetime ends only after the matching Remove method runs. Service
 * credentials are kept in serauths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelveZa.cache;
using SelveZa.valdevel.orm;
using SelveZa.orm;
using SelveZa.action;
using SelveZa.db;
using SelveZa.util;
using System.Data;
using SelveZa.log;

namespace SelveZa.valdevel.right
{
	/// <summary>
	/// 安全权限操作对象
	/// </summary>
    public class RightManager
    {

        /// <summary>
        /// Master switch that Init reads from the IsQyRight app setting; it is true only for the
        /// exact text "true", and while it is false HaveRole and HaveRight grant every request
        /// without looking at roles.
        /// </summary>
        public static bool IsQyRight = false;

        /// <summary>
        /// Lifetime argument passed to every CacheManage.Add here, for role lists, user rights and
        /// the full right catalogue.
        /// </summary>
        private static readonly int cacheMitu = 1440;

        /// <summary>
        /// Cache category for every key here; the Remove methods delete under the same category, so
        /// the two sides must stay in step.
        /// </summary>
        private static readonly string cachectype = "Right";

        /// <summary>
        /// Names reachable without a logged-in user, matched exactly or after dropping the last
        /// dotted segment; Init rebuilds the list from scratch.
        /// </summary>
        private static List<string> LoginFilter;

        /// <summary>
        /// Cache of SerAuth rows per service code for Auth, and nothing in this class removes
        /// entries. A code not found in the database is stored as null, so later calls for it fail
        /// without a new query.
        /// </summary>
        public static SafeDictionary<string, SerAuth> serauths = new SafeDictionary<string, SerAuth>();

        /// <summary>
        /// 获取当前登录系统获得认证接口
        /// </summary>
        /// <returns></returns>
        public static IOrgUserRight getOauth()
        {
            // The class name comes from system parameter 1000 and falls back to BaseOrgUserRight
            // when unset. ObjectManager is asked for an object on each call, and the object is
            // rejected unless it implements IOrgUserRight.
            string oathclass = SelveZa.valdevel.SysConfigManage.GetSParamStr(1000);
            if (string.IsNullOrEmpty(oathclass))
            {
                oathclass = "SelveZa.valdevel.BaseOrgUserRight";
            }
            object obj = ObjectManager.CreateObject(oathclass);
            if (obj == null)
            {
                throw new Exception("创建认证对象失败【" + oathclass + "】");
            }
            IOrgUserRight orgoauth = obj as IOrgUserRight;
            if (orgoauth == null) throw new Exception("认证对象不能转化为IOrgUserRight接口");
            return orgoauth;
        }

        /// <summary>
        /// Changes the live list at once, so the name becomes reachable without login right away;
        /// Init drops it again unless it is also stored as an UnLoginConfig row.
        /// </summary>
        public static void AddFilter(string t)
        {
            LoginFilter.Add(t);
        }

        public static void RemoveFilter(string t)
        {
            LoginFilter.Remove(t);
        }

        /// <summary>
        /// An empty expression means allowed. IsPt allows only users whose OrgCode equals the
        /// configured orgcode. A code without a brace goes to action.HaveRight, and anything
        /// containing { goes to Eval.EvalBool. Both of the first two forms allow everything when
        /// the OrmDao has no action.
        /// </summary>
        public static bool HaveBdsRight(OrmDao orm,string BdsRight){
            if(!string.IsNullOrEmpty(BdsRight)){
                if("IsPt".Equals(BdsRight)){
                    if(orm.action==null){
                        return true;
                    }
                    return SysConfigManage.getConfig().orgcode == orm.action.User.OrgCode;
                }else if(!BdsRight.Contains("{")){
                    if(orm.action==null)return true;
                    return orm.action.HaveRight(BdsRight);
                }else{
                    return Eval.EvalBool(BdsRight,orm,orm.action);
                }
            }
            return true;
        }

        /// <summary>
        /// Runs Init once before any member is used, so LoginFilter is set before the checks read
        /// it.
        /// </summary>
        static RightManager()
        {
            Init();
        }

        public static void Init()
        {
            // Replacing the list drops names added through AddFilter that are not stored as
            // UnLoginConfig rows.
            LoginFilter = new List<string>();
            IsQyRight = "true".Equals(SelveZa.util.StringUtil.AppStr("IsQyRight"));
            LoginFilter.Add("SelveZa.action.LoginAction");
            LoginFilter.Add("EPro.page.TreeAction.menufind");
            LoginFilter.Add("EPro.page.BaseView");
            LoginFilter.Add("EPro.manage.DictUserAction.add");
            LoginFilter.Add("SelveZa.valdevel.ResManage");
            LoginFilter.Add("SelveZa.action.DxSendAction.SendValid");
            // Split keeps empty segments, so stray commas add empty strings to the list.
            string lf = SelveZa.util.StringUtil.AppStr("LoginFilter");
            if (!string.IsNullOrEmpty(lf))
            {
                LoginFilter.AddRange(lf.Split(','));
            }
            // A database failure is only logged, which leaves anonymous access to the built-in and
            // app-setting names.
            try
            {
                using (OrmDao orm = new OrmDao("VISDB"))
                {
                    List<UnLoginConfig> ucs = orm.Fd<UnLoginConfig>();
                    if (ucs != null)
                    {
                        foreach (UnLoginConfig uc in ucs)
                        {
                            LoginFilter.Add(uc.UClassName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.write("R:", e.Message);
            }
        }

        /// <summary>
        /// 判断当前用户是否具有访问当前页面的权限
        /// </summary>
        /// <param name="User"></param>
        /// <param name="rcode"></param>
        /// <returns></returns>
        public static bool HaveRole(LoginSys User, string rcode)
        {
            // Role-based check. The requested code is compared with the Rid values of the org's
            // roles and then of the user's roles, and both lists are cached, per org code and per
            // user id. A user id of 0 passes every check.
            string msg = "";
            string orgcode = "-1";
            string userid = "-1";
            if (!IsQyRight) return true;
            if (User != null)
            {
                orgcode = User.OrgCode + "";
                userid = User.UserID + "";
                if (User.UserID == 0) return true;
            }else{
                if (LoginFilter.Contains(rcode))
                {
                    return true;
                }
                else
                {
                    // Only one trailing segment is dropped: EPro.page.BaseView.list is reduced to
                    // the listed EPro.page.BaseView and passes, but a.b.c.d is tested only as
                    // a.b.c, never as a.b.
                    if (rcode.IndexOf('.') > 0)
                    {
                        rcode = rcode.Substring(0, rcode.LastIndexOf('.'));
                        return LoginFilter.Contains(rcode);
                    }
                    return false;
                }
            }
            // On a cache miss the IOrgUserRight loader is called and its result is stored; the org
            // list is keyed by OrgCode and the user list by user id.
            IOrgUserRight orgoauth = getOauth();
            //机构权限特殊
            List<SelveZa.valdevel.right.VRole> co = SelveZa.cache.CacheManage.Get<List<SelveZa.valdevel.right.VRole>>("sysOrgRole_" + User.OrgCode, cachectype);
            if (co == null)
            {
                co = orgoauth.getCurrOrgRole(User);
                SelveZa.cache.CacheManage.Add("sysOrgRole_" + User.OrgCode, co, cachectype, cacheMitu, User.OrgCode + "");
            }
            //取得用户拥有的方法
            List<SelveZa.valdevel.right.VRole> uc = SelveZa.cache.CacheManage.Get<List<SelveZa.valdevel.right.VRole>>("sysUserRole_" + userid, cachectype);
            if (uc == null)
            {
                uc = orgoauth.getCurrUserRole(User);
                SelveZa.cache.CacheManage.Add("sysUserRole_" + userid, uc, cachectype, cacheMitu, userid);
            }

            //判断当前方法是不是当前机构可用的方法
            foreach (var r in co)
            {
                // Org roles are checked first, and a match there admits any user of that org
                // without looking at personal roles.
                if (r.Rid.Equals(rcode))
                {
                    return true;
                }
            }
            //判断当前方法是不是当前用户可用的方法
            foreach (var r in uc)
            {
                if (r.Rid.Equals(rcode))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the user's rights from the sysUserRight_ entry keyed by UserID and loads them
        /// through ilogin on a miss; HaveRight gets user rights through here.
        /// </summary>
        public static List<VRight> getUserRight(IOrgUserRight ilogin, LoginSys User)
        {
            List<SelveZa.valdevel.right.VRight> ucs = SelveZa.cache.CacheManage.Get<List<SelveZa.valdevel.right.VRight>>("sysUserRight_" + User.UserID, cachectype);
            if (ucs == null)
            {
                ucs = ilogin.getCurrUserRight(User);
                SelveZa.cache.CacheManage.Add("sysUserRight_" + User.UserID, ucs, cachectype, cacheMitu, User.UserID+"");
            }
            return ucs;
        }

        /// <summary>
        /// 移除用户缓存的权限和角色
        /// </summary>
        /// <param name="userid">UserId.</param>
        public static void RemoveUserRoloeAndRight(string userid)
        {
            // Cached user rights and roles refresh only on expiry or after this call, so it
            // belongs after any change to a user's assignments.
            SelveZa.cache.CacheManage.Delete("sysUserRight_" + userid, cachectype);
            SelveZa.cache.CacheManage.Delete("sysUserRole_" + userid, cachectype);
        }
        /// <summary>
        /// 根据机构编码移除缓存的角色
        /// </summary>
        /// <param name="orgcode"></param>
        public static void RemoveOrgRoloe(string orgcode)
        {
            // Changes to an org's roles reach HaveRole only after this call or after the cache
            // expires.
            SelveZa.cache.CacheManage.Delete("sysOrgRole_" + orgcode, cachectype);
        }

        public static void RemoveCurrAllRight()
        {
            // Clears the catalogue of configured rights that HaveRight uses to decide which codes
            // are guarded at all.
            SelveZa.cache.CacheManage.Delete("sysAllRight", cachectype);
        }

        /// <summary>
        /// 判断当前用户是否具有访问当前页面的权限
        /// </summary>
        /// <param name="User"></param>
        /// <param name="rcode"></param>
        /// <returns></returns>
        public static bool HaveRight(LoginSys User, string rcode, out string msg)
        {
            // Uses the same anonymous and user id 0 rules as HaveRole. A catalogued code needs a
            // matching RCode among the user's rights; on refusal msg gets that right's name for
            // display.
            string sxid = "";
            msg = "";
            string orgcode = "-1";
            string userid = "-1";
            if (!IsQyRight) return true;
            if (User != null)
            {
                orgcode = User.OrgCode + "";
                userid = User.UserID + "";
                if (User.UserID == 0) return true;
            }
            else
            {
                if (LoginFilter.Contains(rcode))
                {
                    return true;
                }
                else
                {
                    // Same one-segment fallback as in HaveRole.
                    if (rcode.IndexOf('.') > 0)
                    {
                        rcode = rcode.Substring(0, rcode.LastIndexOf('.'));
                        return LoginFilter.Contains(rcode);
                    }
                    return false;
                }
            }
            IOrgUserRight orgoauth = getOauth();
            //取得配置的所有的权限

            List<SelveZa.valdevel.right.VRight> crs = SelveZa.cache.CacheManage.Get<List<SelveZa.valdevel.right.VRight>>("sysAllRight", cachectype);
            if (crs == null)
            {
                // The catalogue is loaded for SysConfigManage.CurrSid and cached under one key.
                crs = orgoauth.getAllRight(SysConfigManage.CurrSid);
                SelveZa.cache.CacheManage.Add("sysAllRight", crs, cachectype, cacheMitu, null);
            }
            //取得用户拥有的方法
            List<SelveZa.valdevel.right.VRight> uc = getUserRight(orgoauth, User);

            // A null catalogue or a null user list ends in an exception rather than a denial.
            if (crs == null)
            {
                throw new Exception("没有可用的系统权限信息");
            }
            if (uc == null)
            {
                throw new Exception("没有可用的用户权限信息");
            }
            VRight vr = null;
            foreach (var r in crs)
            {
                if (r.RCode.Equals(rcode))
                {
                    vr = r;
                    break;
                }
            }
            //如果没有配置权限，允许访问
            if (vr == null) return true;
            //判断当前方法是不是当前用户可用的方法
            foreach (var r in uc)
            {
                if (r.RCode.Equals(rcode))
                {
                    return true;
                }
            }
            msg = vr.RName;
            return false;
        }

        /// <summary>
        /// 根据部门内码，取得当前部门下级所有部门的内码
        /// </summary>
        /// <param name="u"></param>
        /// <param name="dao">Dao对象</param>
        /// <returns></returns>
        public static string GetChildDepartIds(LoginSys u, Dao dao, bool bxmy)
        {
            // Collects the descendants of the user's department from active DEPARTMENT_DEP rows of
            // the same org. Example: DeptId 5 with rows 6→5 and 7→6 gives "6,7", or "6,7,5" when
            // bxmy is true. A department with no children gives "5" whatever bxmy is. It returns
            // null for a null user, for a DeptId of 0 or less, or when no rows come back.
            if (u == null) return null;
            if (u.DeptId <= 0) return null;
            StringBuilder srr = new StringBuilder();
            //首先取得系统中所有的部门数据
            DataTable dt = dao.Fd("select Depid,Suppid from $base.DEPARTMENT_DEP where Ifuse=1 and Orgcode=?", u.OrgCode);
            if (dt != null && dt.Rows.Count > 0)
            {
                findchild(dt, srr, u.DeptId + "");
                if (srr.Length > 0)
                {
                    //删除最好的逗号
                    srr.Length = srr.Length - 1;
                    if (bxmy)
                    {
                        return srr.ToString() + "," + u.DeptId;
                    }
                }
                else
                {
                    return u.DeptId + "";
                }
                return srr.ToString();
            }
            return null;
        }

        /// <summary>
        /// Depth-first walk that appends each child of did and then that child's own descendants,
        /// scanning the whole table at every level. The Suppid links must form a tree, since a
        /// cycle would keep recursing.
        /// </summary>
        private static void findchild(DataTable dt, StringBuilder srr, string did)
        {
            string suppid = null;
            string depid = null;
            foreach (DataRow dr in dt.Rows)
            {
                suppid = dr["Suppid"] + "";
                depid = dr["Depid"] + "";
                if (suppid.Equals(did))
                {
                    srr.Append(depid + ",");
                    // The child test only skips a call that would append nothing.
                    if (haveChilddep(dt, depid))
                    {
                        findchild(dt, srr, depid);
                    }
                }
            }
        }

        /// <summary>
        /// 查看当前部门是否有子部门
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        private static bool haveChilddep(DataTable dt, string d)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["Suppid"].ToString().Equals(d))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 验证服务授权
        /// </summary>
        /// <param name="orm"></param>
        public static string Auth(BaseAction orm)
        {
            // Reads serviceCode, requestNo, signInfo and ClassName from the request parameters,
            // each defaulting to an empty string; with a null action the AuthInfo keeps its
            // initial values.
            AuthInfo ai = new AuthInfo();
            if (orm != null)
            {
                ai.serviceCode = orm.Param.GetStr("serviceCode", "");
                ai.requestNo = orm.Param.GetStr("requestNo", "");
                ai.signInfo = orm.Param.GetStr("signInfo", "");
                ai.ClassName = orm.Param.GetStr("ClassName", "");
            }
            return Auth(ai, orm);
        }

        /// <summary>
        /// Checks a signed service call in this order: required fields, credential lookup,
        /// signature, allowed service classes, fixed parameter values and client IP. It then writes
        /// an AuthLog row and returns the service code. Every rejection is an exception, so a
        /// normal return means success.
        /// </summary>
        public static string Auth(AuthInfo info, BaseAction orm)
        {
            if (string.IsNullOrEmpty(info.serviceCode))
            {
                throw new Exception("服务编码不能为空！");
            }
            if (string.IsNullOrEmpty(info.signInfo))
            {
                throw new Exception("签名信息不能为空！");
            }
            if (string.IsNullOrEmpty(info.requestNo))
            {
                throw new Exception("请求号不能为空！");
            }
            SerAuth sa = null;
            if (serauths.ContainsKey(info.serviceCode))
            {
                sa = serauths[info.serviceCode];
            }
            else
            {
                using (OrmDao dao = new OrmDao("VISDB"))
                {
                    sa = dao.Get<SerAuth>(info.serviceCode);
                }
                serauths[info.serviceCode] = sa;
            }
            if (sa == null) throw new Exception("无效的serviceCode");
            // The expected signature is the lowercase MD5 of the stored Pwd, the service code and
            // the request number joined in that order, and the sent value is compared
            // case-insensitively.
            string Md5Text = StringUtil.Md5(sa.Pwd + info.serviceCode + info.requestNo).ToLower();
            if (!info.signInfo.ToLower().Equals(Md5Text))
            {
                throw new Exception("签名无效！");
            }
            //判断服务范围
            if (!string.IsNullOrEmpty(sa.ServiceClass))
            {
                // A name matches an entry exactly or as a dotted child, so the entry EPro.API
                // admits EPro.API.Foo but not EPro.APIX. Empty entries are skipped.
                string[] lst = sa.ServiceClass.Split(';');
                bool f = false;
                //判断访问的服务
                string classname = info.ClassName;
                if(string.IsNullOrEmpty(classname)) throw new Exception("访问服务不能为空！");
                // Calls routed through EPro.API.ApiAction are judged by the jkname parameter
                // instead, and the resolved name is written back to info.ClassName for the log
                // row.
                if (classname.Equals("EPro.API.ApiAction"))
                {
                    classname = orm.Param.GetStr("jkname") + "";
                    if (string.IsNullOrEmpty(classname)) throw new Exception("接口名称不能为空！");
                }
                info.ClassName = classname;
                foreach (var s in lst)
                {
                    if (s.Length > 0 && (classname == s || classname.StartsWith(s + ".")))
                    {
                        f = true;
                        break;
                    }
                }
                if (!f)
                {
                    throw new Exception(classname + "服务没有被授权！");
                }
            }
            if (!string.IsNullOrEmpty(sa.ParamYz))
            {
                // ParamYz holds name,value pairs separated by semicolons. Each named request
                // parameter must equal its value exactly, and a pair without exactly two parts is
                // ignored.
                string[] lst = sa.ParamYz.Split(';');
                foreach (string l in lst)
                {
                    if (!string.IsNullOrEmpty(l))
                    {
                        string[] ll = l.Split(',');
                        if (ll.Length == 2)
                        {
                            string v = orm.Param.GetStr(ll[0]);
                            if (!ll[1].Equals(v))
                            {
                                throw new Exception("无效的【" + ll[0] + "】参数");
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(sa.IpYz))
            {
                // The IP list is comma-separated and matched exactly; when no client IP can be
                // read, this check is not applied.
                string ip = StringUtil.GetIPAddress();
                if (!string.IsNullOrEmpty(ip))
                {
                    string[] ips = sa.IpYz.Split(',');
                    if (!ips.Contains(ip))
                    {
                        throw new Exception("没有权限访问！");
                    }
                }
            }
            // Each accepted call writes a log row on its own VISDB connection.
            AuthLog al = new AuthLog();
            al.ServiceCode = info.serviceCode;
            al.SName = sa.SName;
            al.OptClass = info.ClassName;
            al.OptDate = DateTime.Now;
            using (OrmDao tmporm = new OrmDao("VISDB"))
            {
                tmporm.Add(al);
            }
            return info.serviceCode;
        }
    }
}
