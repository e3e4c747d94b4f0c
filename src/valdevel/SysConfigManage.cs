using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using SelveZa.action;
using SelveZa.cache;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.valdevel.orm;

namespace SelveZa.valdevel
{
    /// <summary>
    /// Platform configuration (the SYS_EP_SYSCONFIG row bound to the requested host) and system
    /// parameters (SYS_PARAM per organisation, defaults from SYS_PARAM_SET); both are cached until
    /// cleared.
    /// </summary>
    public static class SysConfigManage
    {
        private static readonly SafeDictionary<string, ValdevelSysConfig> configs = new SafeDictionary<string, ValdevelSysConfig>();
        private static readonly SafeDictionary<int, SafeDictionary<int, SysParam>> sysParams = new SafeDictionary<int, SafeDictionary<int, SysParam>>();

        /// <summary>
        /// sid of the current platform; 0 outside a request or when the host has no configuration.
        /// </summary>
        public static int CurrSid
        {
            get
            {
                ValdevelSysConfig c = getConfig();
                return c == null ? 0 : c.sid;
            }
        }

        /// <summary>
        /// The configuration whose url is the requested host name; null outside a request. A host
        /// with no row bound to it gets a configuration of sid 0 and organisation 0.
        /// </summary>
        public static ValdevelSysConfig getConfig()
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx == null) return null;
            string host = ctx.Request.Url.Host;
            ValdevelSysConfig c;
            if (configs.TryGetValue(host, out c)) return c;
            using (OrmDao orm = new OrmDao("VISDB"))
            {
                c = orm.Get<ValdevelSysConfig>("*", "url=?", host) ?? new ValdevelSysConfig { usesys = "" };
            }
            configs[host] = c;
            return c;
        }

        /// <summary>
        /// appSettings value, null when the key is missing.
        /// </summary>
        public static string AppConfig(string key)
        {
            return UTool.getValueByConfig(key);
        }

        public static void ClearConfig()
        {
            configs.Clear();
        }

        public static void ClearSysParam()
        {
            sysParams.Clear();
        }

        public static void ClearSysParam(int orgcode)
        {
            sysParams.Remove(orgcode);
        }

        /// <summary>
        /// Parent organisation (DEPARTMENT.porgcode); 0 when there is none.
        /// </summary>
        public static int GetPOrgCode(int orgcode)
        {
            using (Dao dao = new Dao())
            {
                int p;
                int.TryParse(dao.Es("select porgcode from DEPARTMENT where orgcode=?", orgcode) + "", out p);
                return p;
            }
        }

        /// <summary>
        /// Parameter of the current user's organisation (the platform's when nobody is logged in).
        /// </summary>
        public static string GetParamStr(int id)
        {
            return GetSysParam(id, UserOrgCode())?.PValue;
        }

        public static int GetParamInt(int id)
        {
            return GetSysParam(id, UserOrgCode())?.toInt() ?? 0;
        }

        public static decimal GetParamDecimal(int id)
        {
            return GetSysParam(id, UserOrgCode())?.toDecimal() ?? 0;
        }

        /// <summary>
        /// Parameter of the platform's organisation (ValdevelSysConfig.orgcode, 0 without configuration).
        /// </summary>
        public static string GetSParamStr(int id)
        {
            return GetSysParam(id, PtOrgCode())?.PValue;
        }

        public static int GetSParamInt(int id)
        {
            return GetSysParam(id, PtOrgCode())?.toInt() ?? 0;
        }

        public static decimal GetSParamDecimal(int id)
        {
            return GetSysParam(id, PtOrgCode())?.toDecimal() ?? 0;
        }

        /// <summary>
        /// The organisation's SYS_PARAM row, else the SYS_PARAM_SET default; null when the
        /// parameter is not defined. Also cached when null.
        /// </summary>
        private static SysParam GetSysParam(int id, int orgcode)
        {
            SafeDictionary<int, SysParam> ps;
            if (!sysParams.TryGetValue(orgcode, out ps))
            {
                ps = new SafeDictionary<int, SysParam>();
                sysParams[orgcode] = ps;
            }
            SysParam pa;
            if (ps.TryGetValue(id, out pa)) return pa;
            using (OrmDao orm = new OrmDao("VISDB"))
            {
                pa = orm.Get<SysParam>("*", "id=? and orgcode=?", id, orgcode);
                if (pa == null)
                {
                    SysParamSet set = orm.Get<SysParamSet>(id);
                    if (set != null)
                        pa = new SysParam { Id = id, OrgCode = orgcode, PName = set.PName, PValue = set.PValue, POValue = set.POValue, PTValue = set.PTValue };
                }
            }
            ps[id] = pa;
            return pa;
        }

        private static int PtOrgCode()
        {
            ValdevelSysConfig c = getConfig();
            return c == null ? 0 : c.orgcode;
        }

        private static int UserOrgCode()
        {
            LoginSys u = LoginAction.GetLogin();
            return u != null ? u.OrgCode : PtOrgCode();
        }

        /// <summary>
        /// Options of an OField.ItemStr: "value,text;value,text", "SDict.&lt;gid&gt;" (SYS_DICTVALUE group
        /// of the platform) or "orm=&lt;class&gt;[&amp;where=...][&amp;treeconfig=value,parent,text]" (rows of an
        /// ORM class; {sysid}, {sysorgcode} and request parameters in where become SQL parameters).
        /// </summary>
        public static List<DTextValue> GetListByItemStr(OrmDao orm, string itemStr)
        {
            List<DTextValue> rt = new List<DTextValue>();
            if (string.IsNullOrEmpty(itemStr)) throw new Exception("选项配置不能为空！");
            if (itemStr.StartsWith("SDict."))
            {
                foreach (BaseDictValue v in orm.tag("$vis").Fd<BaseDictValue>("*", "Gid=? and Sid=?", itemStr.Substring(6), CurrSid))
                    rt.Add(new DTextValue { Id = v.Id, Value = v.DValue, Text = v.DName, IfDef = v.IfDefvalue, DRemark = v.DRemark });
            }
            else if (itemStr.Contains("="))
            {
                YDict d = new YDict(itemStr);
                string cname = d.GetStr("orm");
                if (string.IsNullOrEmpty(cname)) throw new Exception("无效的选项配置【" + itemStr + "】");
                YMemberMappingCollection mc = ObjectManager.GetMemberMappings(cname);
                // value,parent,text; without a tree: key, no parent, TextFiled.
                string[] cfg = d.GetStr("treeconfig", mc.Att.TreeConfig ?? mc.Keys[0] + ",," + mc.Att.TextFiled).Split(',');
                List<object> ps = new List<object>();
                string where = Regex.Replace(d.GetStr("where", ""), @"\{(\w+)\}", m =>
                {
                    string k = m.Groups[1].Value;
                    ps.Add("sysid".Equals(k) ? CurrSid : "sysorgcode".Equals(k) ? PtOrgCode() : orm.action == null ? null : orm.action.Param.Get(k));
                    return "?";
                });
                OrmDao o = "VISDB".Equals(mc.Att.DbConn) ? orm.tag("$vis") : orm;
                foreach (object r in o.OFd(cname, "*", where, ps.ToArray()))
                    rt.Add(new DTextValue { Value = MemberStr(mc, r, cfg[0]), PValue = MemberStr(mc, r, cfg[1]), Text = MemberStr(mc, r, cfg[2]) });
            }
            else if (itemStr.Contains(","))
            {
                foreach (string s in itemStr.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] vt = s.Split(new[] { ',' }, 2);
                    rt.Add(new DTextValue { Value = vt[0], Text = vt.Length > 1 ? vt[1] : vt[0] });
                }
            }
            else throw new Exception("无效的选项配置【" + itemStr + "】");
            return rt;
        }

        /// <summary>
        /// Value of the member named name (case ignored, "x as y" gives x) as text; null when no
        /// such member exists, e.g. "0" for a tree without parent column.
        /// </summary>
        private static string MemberStr(YMemberMappingCollection mc, object obj, string name)
        {
            name = Regex.Replace(name, @"\s+as\s+.*$", "", RegexOptions.IgnoreCase).Trim();
            foreach (YMemberMapping m in mc)
            {
                if (m.MappingName.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return YReflectionUtils.GetMemberValue(m.Member, obj) + "";
            }
            return null;
        }

        /// <summary>
        /// Creates a short address: a SYS_VALDEVEL_DURL row for url that expires after len minutes;
        /// returns its code.
        /// </summary>
        public static string creatDUrl(string url, int len)
        {
            string id = Guid.NewGuid().ToString("N");
            SysDurl du = new SysDurl { DUID = id, UCode = id.Substring(0, 8), UUrl = url, AddDate = DateTime.Now };
            du.GqDate = du.AddDate.AddMinutes(len);
            using (OrmDao orm = new OrmDao("VISDB"))
            {
                orm.Add(du);
            }
            return du.UCode;
        }

        public static void Print(StringBuilder st)
        {
            st.AppendLine("SysConfigManage");
            st.AppendLine("ConfigsCount:" + configs.Count);
            st.AppendLine("SysParamOrgsCount:" + sysParams.Count);
        }
    }
}
