/*
 * Decides whether an action response can be served from, or stored in, a shared cache. The rules
 * are ActionCache rows from the VISDB database, held in a static dictionary keyed by action name.
 * They are loaded on first use and reloaded by checkEd when the rows differ. getActionGet matches
 * a request against its rule, builds an MD5 key from the action key, the request parameters and
 * optionally the user, and returns that key with any cached string. add stores a response under
 * the MD5 key with the rule's gqm value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelveZa.cache;
using SelveZa.action;
using System.Web;
using SelveZa.util;
using SelveZa.valdevel.orm;
using SelveZa.db;

namespace SelveZa.valdevel
{
    public class ActionCacheManager
    {
        /// <summary>
        /// Rules keyed by caction, which is the class name or "class.opt".
        /// </summary>
        private static readonly SafeDictionary<String, ActionCache> caches;
        static ActionCacheManager()
        {
            caches = new SafeDictionary<String, ActionCache>();
            rload();
        }

        /// <summary>
        /// Rows with an empty caction are not stored.
        /// </summary>
        private static void rload()
        {
            using (OrmDao dao = new OrmDao("VISDB"))
            {
                List<ActionCache> maps = dao.Fd<ActionCache>();
                if (caches.Count > 0) caches.Clear();
                foreach (ActionCache m in maps)
                {
                    if (!String.IsNullOrEmpty(m.caction)) caches[m.caction] = m;
                }
            }
        }
        /**
         * 检测缓存配置变化
         */
        public static void checkEd()
        {
            using (OrmDao dao = new OrmDao("VISDB"))
            {
                List<ActionCache> maps = dao.Fd<ActionCache>();
                // Reloads when the row count differs, when a row's caction is not a key, or when a
                // row's JSON differs from the cached rule.
                if (maps.Count != caches.Count || maps.Exists(m => !caches.ContainsKey(m.caction ?? "") || StringUtil.toJson(m) != StringUtil.toJson(caches[m.caction])))
                {
                    caches.Clear();
                    foreach (ActionCache m in maps)
                    {
                        if (!String.IsNullOrEmpty(m.caction)) caches[m.caction] = m;
                    }
                }
            }
        }

        /**
         * 获取操作缓存数据
         */
        public static ActionData getActionGet(String classname, String opt, HttpRequest Request)
        {//首先判断是否能缓存？
            // Example: class User with opt list gives the key "User.list". When no rule exists for
            // the key, null is returned and nothing is cached.
            String key = classname;
            if (!String.IsNullOrEmpty(opt))
            {
                key += "." + opt;
            }
            if (caches.ContainsKey(key))
            {
                ActionCache ac = caches[key];

                // Wrapped in commas, so a parameter name is looked up as a whole ",name," entry.
                String noParams = "," + ac.pcparam + ",";

                // cparam holds ';'-separated rules of the form name,value[,value...]. A two-part
                // rule sets canCache from equality, so it can override an earlier match; a longer
                // rule only sets it true on a match; a one-part rule changes nothing. Example:
                // "type,1;mode,a,b" with type=2 and mode=b gives true.
                if (!String.IsNullOrEmpty(ac.cparam))
                {
                    Boolean canCache = false;
                    String[] ss = ac.cparam.Split(';');
                    foreach (String pp in ss)
                    {

                        String[] cs = pp.Split(',');
                        // getPa prefers a non-empty query-string value and falls back to the form.
                        String n = getPa(Request, cs[0]);
                        if (cs.Length == 2)
                        {
                            if (n.Equals(cs[1]))
                            {
                                canCache = true;
                            }
                            else
                            {
                                canCache = false;
                            }
                        }
                        else
                        {
                            for (int i = 1; i < cs.Length; i++)
                            {
                                if (n.Equals(cs[i]))
                                {
                                    canCache = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!canCache) return null; //如果参数不相符合不缓存
                }

                //方法参数都匹配 可以缓存判断
                ActionData retd = new ActionData();
                retd.key = key;
                // Builds the request part of the key from query and form parameters, skipping
                // names listed in pcparam.
                StringBuilder kss = new StringBuilder();
                foreach (String kk in Request.QueryString.Keys)
                {
                    // Each name and value, URL-encoded, in request order, so different parameters
                    // give different hashes.
                    if (kk != null && !noParams.Contains("," + kk + ",")) kss.Append(HttpUtility.UrlEncode(kk) + "=" + HttpUtility.UrlEncode(Request.QueryString[kk]) + "&");
                }
                if (Request.Form != null)
                {
                    foreach (String kf in Request.Form.Keys)
                    {
                        if (kf != null && !noParams.Contains("," + kf + ",")) kss.Append(HttpUtility.UrlEncode(kf) + "=" + HttpUtility.UrlEncode(Request.Form[kf]) + "&");
                    }
                }
                // With isLogin, the user id, org and department join the key, so each user gets a
                // separate entry.
                if (ac.isLogin)  //添加用户参数
                {
                    SelveZa.orm.LoginSys us = action.LoginAction.GetLogin();
                    if (us != null) kss.Append(us.UserID + "_" + us.OrgCode + "_" + us.DeptId);
                }

                // Example: key "User.list" with query page=2 and no form fields hashes
                // "User.listpage=2&".
                String md5 = StringUtil.Md5(key + kss.ToString());

                retd.md5 = md5;
                // Reads from the "Action" region; retd is returned even on a miss, carrying key
                // and md5.
                retd.data = CacheManage.Get<String>(md5, "Action");
                // Cached responses with empty data (also the bare [] of yt_directout) or an error
                // code are ignored, except for opt "emp".
                if (!"emp".Equals(opt) && retd.data!=null && (retd.data.Contains("\"data\":[]") || "[]".Equals(retd.data) || retd.data.Contains("\"code\":\"-1\"")))
                {//如果数据为空时或Err不使用缓存
                    retd.data = null;
                }
                return retd;
            }
            else return null;
        }

        /// <summary>
        /// Returns the query value when it is non-empty, else the form value or ""; null only when
        /// reading the request throws.
        /// </summary>
        private static string getPa(HttpRequest Request, string p)
        {
            try
            {

                String v = Request.QueryString[p] ?? "";
                if (!String.IsNullOrEmpty(v)) return v;
                return Request.Form[p] ?? "";
            }
            catch { }
            return null;
        }

        /**
         * 添加缓存
         */
        public static void add(String md5, String key, String data)
        {

            // Stores data only for keys that have a rule, passing the rule's gqm and the key to
            // CacheManage.Add.
            if (caches.ContainsKey(key))
            {
                CacheManage.Add(md5, data, "Action", caches[key].gqm, key);
            }


        }

    }
}
