/*
 * Fills in default values for mapped object members from DefValue tokens such as {OrgCode}, {sid},
 * {guid}, {Seq:...}, {PX...} and {FORMAT...}. It also reads DataTable rows into mapped objects,
 * loading child members later, and builds CREATE TABLE statements for Oracle, MySQL and SQLite.
 * DaoDefaultValue resolves each token from the current action's login user, request parameters,
 * the curr_orgcode cookie, SysConfigManage.CurrSid or OrmDao queries. DataTableRead walks rows by
 * index, optionally filtered through setWhere. Its getValue only records parameter tuples for
 * child members, so End must be called after reading to run one query per child member and assign
 * the results. DbTypeUtil maps each member's value type, length and precision to a column type and
 * fills text templates by replacing bracketed placeholders.
 */
using System.Text;
using SelveZa.action;
using SelveZa.db;
using SelveZa.session;
using SelveZa.util;
using System.Collections.Generic;
using System;
using System.Data;

namespace SelveZa.valdevel
{
    /// <summary>
    /// Static helpers that turn a member's DefValue token into a concrete value. Context comes from
    /// the OrmDao argument (its action and Dao), the global SysConfigManage.CurrSid and the
    /// curr_orgcode cookie.
    /// </summary>
    public class DaoDefaultValue
    {
        /// <summary>
        /// 初始化系统默认值
        /// </summary>
        public static void IniDefOrgValue(OrmDao orm, YMemberMappingCollection mcoll, Object obj)
        {
            // Only org-code and sid tokens are handled here; other DefValue tokens are not touched
            // by this method. A member counts as empty when it is null, renders as an empty string
            // or renders as "0", so an int field still holding 0 is overwritten.
            String def="";
            foreach (YMemberMapping map in mcoll)
            {
                def = map.Att.DefValue;
                if (!String.IsNullOrEmpty(def))
                {
                    Object value = YReflectionUtils.GetMemberValue(map.Member, obj);
                    // For example, an int member of 0 with DefValue "{OrgCode}" receives
                    // getOrgcode's string converted by BaseType.GetObject to the member's value
                    // type, while a member already set to 15 is kept.
                    if (value == null || string.IsNullOrEmpty(value.ToString()) || "0".Equals(value.ToString()))
                    {
                        // The three org-code spellings are compared case-sensitively, but the sid
                        // branch lowers the token first, so "{SID}" and "{Sid}" also match.
                        if (def.Equals("{OrgCode}")||def.Equals("{Ui.OrgCode}")||def.Equals("{ui.OrgCode}"))
                        {
                            value = getOrgcode(orm);
                            YReflectionUtils.SetMemberValue(map.Member, obj, BaseType.GetObject(map.ValueType, value));
                        }
                        else if (def.ToLower().Equals("{sid}"))
                        {
                            // Reads the global SysConfigManage.CurrSid directly, even when it is
                            // 0. getCurrSid instead falls back to request parameters and throws
                            // when it finds nothing.
                            value = SysConfigManage.CurrSid;
                            YReflectionUtils.SetMemberValue(map.Member, obj, BaseType.GetObject(map.ValueType, value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests the branches in order and the first match wins, so a token containing both {sid}
        /// and {guid} yields the sid. The tests mix exact Equals, case-sensitive Contains and
        /// case-insensitive ToLower/ToUpper checks. Returns null for {autodb}, for unrecognised
        /// tokens, and when a PY/WB/QP-style source value is empty.
        /// </summary>
        public static Object GetDefValue(OrmDao orm, String def, YMemberMapping map, YMemberMappingCollection mcoll, Object obj)
        {
            if (def.Equals("auto") || def.Equals("{auto}"))
            {
                // With a composite key, a key member gets the next number scoped to the other key
                // values. Otherwise orm.GetNextNum is asked for the next number of this column
                // alone.
                if (mcoll.Keys != null && mcoll.Keys.Length > 1 && map.Att.IsKey)
                {
                    return GetAutoByKeys(orm, def, map, mcoll, obj);
                }
                else
                    return orm.GetNextNum(map.MappingName, null);
            }
            else if (def.Contains("{autodb}"))
            {
                // {autodb} yields null here. The same token on a key column makes MysqlFiled add
                // AUTO_INCREMENT and the SQLite branch of CreatTable add AUTOINCREMENT.
                return null;
            }
            else if (def.ToLower().Contains("{sid}"))
            {
                // {sid} is tested before {syssid}, and both resolve through getCurrSid, which
                // throws when no sid can be found.
                return getCurrSid(orm);
            } else if (def.ToLower().Contains("{syssid}"))
            {
                return getCurrSid(orm);
            }
                
            else if (def.ToLower().Contains("{guid}"))
            {
                // Removing the hyphens gives a 32-character hexadecimal string.
                String value = System.Guid.NewGuid().ToString().Replace("-", "");
                
                return value;
            }else  if(def.Contains("{LevelPath:")){
                // The text after the prefix names the parent member, e.g. "{LevelPath:ParentId}"
                // reads ParentId. A parent value of "0" marks a root, whose path is just its own
                // first key value.
                String type = def.Replace("{LevelPath:", "").Replace("}", "");
                String value1 = "" + (YReflectionUtils.GetMemberValue(mcoll[type].Member, obj));
                if ("0".Equals(value1))
                {
                    return YReflectionUtils.GetMemberValue(mcoll[mcoll.Keys[0]].Member, obj);
                }
                else
                {
                    // A null from orm.Es becomes an empty string through the concatenation. If it
                    // returns "1/5" and the first key value is 9, the result is "1/5/9".
                    String e_s = ""+orm.Es(mcoll, obj, map.MappingName, value1);
                    return (e_s + "/") + YReflectionUtils.GetMemberValue(mcoll[mcoll.Keys[0]].Member, obj);
                }
            }
            else if (def.Contains("{Depth:"))
            {//可不填根节点编码
                // Reads the parent member named in the token, as LevelPath does; a root parent
                // ("0") gets depth 0.
                String type = def.Replace("{Depth:", "").Replace("}", "");
                String value1 = "" + (YReflectionUtils.GetMemberValue(mcoll[type].Member, obj));
                if ("0".Equals(value1))
                {
                    return 0;
                }
                else
                {
                    String e_s = ""+orm.Es(mcoll, obj, map.MappingName, value1);
                    int depth = 0;
                    // TryParse leaves depth at 0 for null or non-numeric text, so such a parent
                    // yields depth 1, and a parent result of "2" yields 3.
                    int.TryParse(e_s, out depth);
                    return depth + 1;
                }
            }
            else if (def.Contains("{Seq:"))
            {
                // When getTag returns a tag, it is prefixed with a dot, e.g. tag "a" and
                // "{Seq:order}" ask Seq for "a.order"; without a tag the bare name is used.
                String type = def.Replace("{Seq:", "").Replace("}", "");
                String tag = orm.getTag();
                if (String.IsNullOrEmpty(tag)) return orm.getDao().Seq(type);
                else
                    return orm.getDao().Seq(tag + "."+type);
            }
            else if (def.Equals("{Now}")) {
                // {Now} and {IP} must match exactly, including case.
                return DateTime.Now;
            }
            else if (def.Equals("{IP}")) {
                return StringUtil.GetIPAddress();
            }
            else if (orm.action != null && (def.Equals("{OrgCode}")
                                           || def.Equals("{OOrgCode}")
                                           || def.Equals("{OrgName}")
                                           || def.Equals("{UserId}")
                                           || def.Equals("{OUserId}")
                                           || def.Equals("{UserName}")
                                           || def.Equals("{XName}")
                                           ||def.Equals("{Ui.OrgCode}")
                                           || def.Equals("{Ui.UserId}")
                                           || def.Equals("{Ui.UserName}")
                                           || def.Equals("{Ui.XName}")
                                           || def.Equals("{ui.OrgCode}")
                                           || def.Equals("{ui.UserId}")
                                           || def.Equals("{ui.UserName}")
                                           || def.Equals("{ui.XName}")
                                           || def.Equals("{AreaCode}")
                                           || def.Equals("{AreaName}"))){
                // Reached only with a non-null action and an exact token match. Stripping "Ui."
                // and "ui." lets the prefixed spellings share the branches below, so "{ui.UserId}"
                // is handled as "{UserId}". With a null action these tokens fall through to the
                // later checks and end in null.
                String Def1 = def.Replace("Ui.", "")
                    .Replace("ui.", "");

                // Without a login, only {OrgCode} can still come from the curr_orgcode cookie;
                // other tokens, or an empty cookie, continue to the column-name checks.
                if (!orm.action.IsLogin)
                {   //未登录

                    if (Def1.Equals("{OrgCode}"))
                    {//现登录人Orgcode
                        String _value = CookieManager.Get("curr_orgcode");
                        if (!string.IsNullOrEmpty(_value))
                            return _value;
                    }
                    
                  
                    // A missing login throws unless the column name starts with "valdevel_". For
                    // those columns, valdevel_c_userid and valdevel_c_orgcode get 0 and any other
                    // user token gets an empty string.
                    if (!map.MappingName.StartsWith("valdevel_"))
                        throw new Exception("登录信息无效！");
                    if ("valdevel_c_userid".Equals(map.MappingName))
                    {
                        return 0;
                    }
                    else if ("valdevel_c_orgcode".Equals(map.MappingName))
                    {
                        return 0;
                    }
                    return "";
                }
                // When logged in, each token maps to one property of orm.action.User.
                if (Def1.Equals("{OrgCode}"))
                {
                    return orm.action.User.OrgCode;
                }
                else if (Def1.Equals("{OOrgCode}"))
                {
                    return orm.action.User.OOrgCode;
                }
                else if (Def1.Equals("{OrgName}"))
                {
                    return orm.action.User.OrgName;
                }
                else if (Def1.Equals("{UserId}"))
                {
                    return orm.action.User.UserID;
                }
                else if (Def1.Equals("{OUserId}"))
                {
                    return orm.action.User.OUserId;
                }
                else if (Def1.Equals("{UserName}"))
                {
                    return orm.action.User.UserName;
                }
                else if (Def1.Equals("{XName}"))
                {
                    return orm.action.User.XName;
                }
                else if (Def1.Equals("{AreaName}"))
                {
                    return orm.action.User.AreaName;
                }
                else if (Def1.Equals("{AreaCode}"))
                {
                    return orm.action.User.AreaCode;
                }
                

            }
            else if (def.ToUpper().IndexOf("{PY.") > -1 || def.ToUpper().IndexOf("{WB.") > -1 || def.ToUpper().IndexOf("{QP.") > -1)
            {
                // Braces are removed and the rest is split on dots, so "{PY.Name.4}" gives
                // ["PY","Name","4"]. The second part names the source, and the optional third is
                // passed to NPyWbCode as back, defaulting to 9.
                String[] tmp = def.Replace("{", "").Replace("}", "").Split('.');
                // GetValue prefers a mapped member over a request parameter. An empty result skips
                // conversion, and the method ends with null.
                String value = GetValue(orm, mcoll, tmp[1], obj);
                if (!string.IsNullOrEmpty(value))
                {
                    int back = 9;
                    if (tmp.Length == 3)
                    {
                        back = int.Parse(tmp[2]);
                    }
                    if ("PY".Equals(tmp[0]))
                    {
                        // Results are upper-cased in this branch and lower-cased in the X-prefixed
                        // branch below, which uses the same token layout.
                        return NPyWbCode.getPyCode(value, back).ToUpper();
                    }
                    else if ("WB".Equals(tmp[0]))
                    {

                        return NPyWbCode.getWbCode(value, back).ToUpper();

                    }
                    else
                    {
                        return NPyWbCode.getQpCode(value).ToUpper();
                    }
                }
            }
            else if (def.ToUpper().IndexOf("{XPY.") > -1 || def.ToUpper().IndexOf("{XWB.") > -1 || def.ToUpper().IndexOf("{XQP.") > -1)
            {
                // Same layout with an X prefix, e.g. "{XWB.Title.6}". Here the optional number is
                // parsed before the source is read, so a non-numeric third part throws even when
                // the source value is empty.
                String[] tmp = def.Replace("{", "").Replace("}", "").Split('.');
                int back = 9;
                if (tmp.Length == 3)
                {
                    back = int.Parse(tmp[2]);
                }

                String value = GetValue(orm, mcoll, tmp[1], obj);
                if (!string.IsNullOrEmpty(value))
                {
                    if ("XPY".Equals(tmp[0]))
                    {
                        return NPyWbCode.getPyCode(value, back).ToLower();
                    }
                    else if ("XWB".Equals(tmp[0]))
                    {

                        return NPyWbCode.getWbCode(value, back).ToLower();

                    }
                    else
                    {
                        return NPyWbCode.getQpCode(value).ToLower();
                    }
                }
            }
            else
            {
                // The table name is the second dot-separated part without the closing brace.
                // orm.GetNextCode is asked for this column's next code, scoped by a parent member
                // and by the later key members.
                if (def.ToUpper().IndexOf("{CODE.") > -1)
                {
                    String table = def.Split('.')[1].Replace("}", "");
                    Dictionary<String, Object> codes = new Dictionary<string, object>();
                    // TreeConfig is a comma list whose second entry names the parent member. When
                    // it is absent, the list is built from the first three mapped member names,
                    // e.g. "Id,ParentId,Name", so the second mapped member is taken as the parent.
                    String cfg = mcoll.Att.TreeConfig;

                    if (String.IsNullOrEmpty(cfg))
                    {
                        int j = 0;
                        foreach (YMemberMapping attr in mcoll)
                        {
                            cfg += attr.Att.Name + ",";
                            if (j == 2)
                            {
                                break;
                            }

                            j++;
                        }
                        cfg = cfg.Substring(0, cfg.Length - 1);
                    }
                    String[] ptag = cfg.Split(',');
                    codes[ptag[1]] = YReflectionUtils.GetMemberValue(mcoll[ptag[1]].Member, obj);
                    // Key members from the second onward are added to the scope; the first key is
                    // left out.
                    if (mcoll.Keys.Length > 1)
                    {
                        for (int j = 1; j < mcoll.Keys.Length; j++)
                            codes[mcoll.Keys[j]] = YReflectionUtils.GetMemberValue(mcoll[mcoll.Keys[j]].Member, obj);
                    }

                    return orm.GetNextCode(table, map.MappingName, ptag[1], codes);
                }
                else
                    if (def.ToUpper().IndexOf("{PX") > -1)
                    {
                        // "{PX}" takes the column's maximum over the table plus 1. "{PX.a,b}"
                        // limits the maximum to rows whose columns a and b equal the values found
                        // for them. A maximum of 7 gives 8, and an empty or null maximum gives 1.
                        String value = def.Replace("{", "").Replace("}", "");
                        String[] tmp = value.Split('.');
                        Object max = null;
                        orm.tab(mcoll.TableName);
                        if (tmp.Length == 1)
                        {
                            max = orm.Max(map.MappingName);
                        }
                        else
                        {
                            StringBuilder sql = new StringBuilder();
                            String[] p1 = tmp[1].Split(',');
                            List<object> ps = new List<object>();
                            foreach (String p11 in p1)
                            {
                                sql.Append(p11 + "=? and ");
                                // Each condition value comes from the object's member when mapped,
                                // otherwise from the request parameter, otherwise the literal name
                                // itself when there is no action.
                                if (mcoll.Contains(p11))
                                {
                                    ps.Add(YReflectionUtils.GetMemberValue(mcoll[p11].Member, obj));
                                }
                                else
                                {
                                    if (orm.action != null)
                                    {
                                        ps.Add(orm.action.Param.Get(p11));
                                    }
                                    else
                                    {
                                        ps.Add(p11);
                                    }
                                }
                            }



                            // Cuts the trailing "and " (four characters), so "a=? and b=? and "
                            // becomes "a=? and b=? ".
                            if (sql.Length > 0) sql.Length -= 4;
                            max = orm.Max(map.MappingName, sql.ToString(), ps.ToArray());
                        }
                        if (max == null || string.IsNullOrEmpty(max.ToString())) return 1; else
                            return (int.Parse(max.ToString()) + 1);
                    }
                    else if (def.ToUpper().IndexOf("{FORMAT") > -1)
                    {
                        // Parts after the first '#' are appended in order, each a name with an
                        // optional '|' argument. For example, "{FORMAT#DF|yyyyMMdd#RN|4}" gives
                        // the current date followed by StringUtil.Random(1000, 9999).
                        String[] tmp = def.Replace("{", "").Replace("}", "").Split('#');
                        StringBuilder sb = new StringBuilder();
                        for (int j = 1; j < tmp.Length; j++)
                        {
                            String[] tt = tmp[j].Split('|');
                            String p = tt[0];
                            String f = null;
                            if (tt.Length == 2)
                                f = tt[1];
                            if ("DF".Equals(p.ToUpper()))
                            {
                                if (f == null)
                                {
                                    // DF without a format uses yyyyMMddHHmmss.
                                    f = "yyyyMMddHHmmss";
                                }
                                sb.Append(DateTime.Now.ToString(f));
                            }
                            else if ("RN".Equals(p.ToUpper()))
                            {
                                // RN defaults to 3 digits, giving bounds 100 and 999. The digit
                                // count must stay at 9 or below, because the all-nines bound for
                                // 10 digits no longer fits an int and int.Parse throws.
                                int rb = 3;
                                if (f != null)
                                {
                                    rb = int.Parse(f);
                                }
                                String r1 = "1";
                                if (rb > 1)
                                {
                                    for (int jj = 0; jj < rb - 1; jj++)
                                        r1 += "0";
                                }
                                sb.Append(SelveZa.util.StringUtil.Random(int.Parse(r1), int.Parse(r1.Replace("1", "9").Replace("0", "9"))));
                            }
                            else
                            {
                                // Any other part is looked up as a request parameter first, then
                                // as a mapped member, and otherwise copied as literal text, so
                                // "{FORMAT#NO-#DF|yyyy}" yields "NO-" followed by the year.
                                if (orm.action != null && orm.action.Param.ContainsKey(p))
                                {
                                    p = "" + orm.action.Param[p];
                                }
                                else
                                {
                                    if (mcoll.Contains(p))
                                    {
                                        p = "" + YReflectionUtils.GetMemberValue(mcoll[p].Member, obj);
                                    }
                                }
                                sb.Append(p);
                            }


                        }
                        return sb.ToString();

                    }


            }
            return null;
        }


        /// <summary>
        /// A non-zero SysConfigManage.CurrSid wins. Otherwise, a logged-in user with UserID 0 gives
        /// 0, then a Sid parameter is used (empty gives 0), then the department's sid is looked up
        /// for an OrgCode parameter. Without an action, or when none of these yields a value, it
        /// throws.
        /// </summary>
        public static int getCurrSid(OrmDao orm)
        {
            if (SysConfigManage.CurrSid == 0)
            {
                if (orm.action != null)
                {

                    if (orm.action.IsLogin && orm.action.User.UserID == 0)
                        return 0;

                    if (orm.action.Param.ContainsKey("Sid"))
                    {
                        String _p = "" + orm.action.Param["Sid"];
                        if (String.IsNullOrEmpty(_p)) return 0;
                        return int.Parse(_p);
                    }
                    else if (orm.action.Param.ContainsKey("OrgCode"))
                    {
                        // A null result falls through to the exception below.
                        Object sidno = orm.getDao().Es("select sid from $base.department where orgcode=?", orm.action.Param["OrgCode"]);
                        if (sidno != null)
                            return int.Parse(sidno.ToString());
                    }
                }
                throw new Exception("不能获取对应的Sid");
            }
            else
                return SysConfigManage.CurrSid;
        }



        /// <summary>
        /// Checked in order: the logged-in user's OrgCode, then an OrgCode request parameter, then
        /// the curr_orgcode cookie, then "0". Returns null only when there is no action.
        /// </summary>
        public static String getOrgcode(OrmDao orm)
        {
            if (orm.action != null)
            {
                if (orm.action.IsLogin)
                    return "" + orm.action.User.OrgCode;
                else if (orm.action.Param.ContainsKey("OrgCode"))
                    return orm.action.Param["OrgCode"].ToString();
                else {
                    String _value = CookieManager.Get("curr_orgcode");
                    if (!string.IsNullOrEmpty(_value))
                        return _value;
                    else
                        return "0";
                }

            }
            else return null;
        }

        /// <summary>
        /// Same order as getOrgcode without the cookie step: the user id when logged in, else the
        /// UserId parameter, else "0"; null without an action.
        /// </summary>
        public static String getUserId(OrmDao orm)
        {
            if (orm.action != null)
            {
                if (orm.action.IsLogin)
                    return "" + orm.action.User.UserID;
                else if (orm.action.Param.ContainsKey("UserId"))
                    return orm.action.Param["UserId"].ToString();
                else return "0";

            }
            else return null;
        }
        /// <summary>
        /// Same order for the department: DeptId of the logged-in user, else the DeptId parameter,
        /// else "0"; null without an action.
        /// </summary>
        public static String getDepId(OrmDao orm)
        {
            if (orm.action != null)
            {
                if (orm.action.IsLogin)
                    return "" + orm.action.User.DeptId;
                else if (orm.action.Param.ContainsKey("DeptId"))
                    return orm.action.Param["DeptId"].ToString();
                else return "0";

            }
            else return null;
        }

        /// <summary>
        /// A mapped member takes priority over a request parameter of the same name. Both are
        /// returned as strings, with a null member value becoming an empty string, and the method
        /// returns null when neither exists.
        /// </summary>
        public static String GetValue(OrmDao orm, YMemberMappingCollection mcoll, String p, Object obj)
        {
            if (mcoll.Contains(p))
            {
                return "" + YReflectionUtils.GetMemberValue(mcoll[p].Member, obj);
            }
            else if (orm.action.Param.ContainsKey(p))
            {
                return "" + orm.action.Param[p];
            }
            return null;
        }

        /// <summary>
        /// Builds "k1=? and k2=? " over every key except this column and passes "max(column) as
        /// CC", that filter and the values to orm.es. It returns the result plus 1, or 1 when the
        /// result is null or empty, so a result of 4 gives 5.
        /// </summary>
        private static int GetAutoByKeys(OrmDao orm, String def, YMemberMapping map, YMemberMappingCollection mcoll, Object obj)
        {
            List<Object> ps = new List<Object>();
            StringBuilder sql = new StringBuilder();

            foreach (String key in mcoll.Keys)
            {
                if (!key.Equals(map.MappingName))
                {
                    sql.Append(key + "=? and ");
                    Object value = YReflectionUtils.GetMemberValue(mcoll[key].Member, obj);
                    // An org-code key that is null or "0" and has an org-code default takes the
                    // logged-in user's OrgCode, else the curr_orgcode cookie, else its original
                    // value. Every other key value is used as read, even when null.
                    if ((value == null
                        || "0".Equals(value.ToString()))
                        && ("{OrgCode}".Equals(mcoll[key].Att.DefValue)
                        || "{Ui.OrgCode}".Equals(mcoll[key].Att.DefValue)
                        || "{ui.OrgCode}".Equals(mcoll[key].Att.DefValue))
                        )
                    {
                        if (orm.action != null&&orm.action.IsLogin)
                        {
                            ps.Add(orm.action.User.OrgCode);
                        }
                        else {
                            String _value = CookieManager.Get("curr_orgcode");
                            if (!string.IsNullOrEmpty(_value))
                                ps.Add(_value);
                            else
                                ps.Add(value);
                        }
                    }
                    else
                    {
                        ps.Add(value);
                    }

                }
            }
            // Removes the trailing "and "; with a single key the filter stays empty.
            if (sql.Length > 1)
                sql.Length -= 4;
            Object result = orm.es("max(" + map.MappingName + ") as CC", sql.ToString(), ps.ToArray());

            if (result == null) return 1;


            String r = "" + result;

            if (String.IsNullOrEmpty(r))
                return 1;
            return int.Parse(r) + 1;
        }

    }

    /// <summary>
    /// Describes how DataTableRead.End loads one child member. It selects Cols from Tag followed by
    /// the OrmCode mapping's table name, filtered by Where and one ChangeWhere clause per parent
    /// row. Params are read from each parent row, and MyParams are matched in the child rows.
    /// </summary>
    public class ChildDataConfig
    {
        /// <summary>
        /// 子类映射编码
        /// </summary>
        public String OrmCode { set; get; }

        /// <summary>
        /// 附加查询条件
        /// </summary>
        public String Where { set; get; }

        /// <summary>
        /// 等价于子类的id 等于某个值的SQL语句
        /// </summary>
        public String ChangeWhere { set; get; }

        /// <summary>
        /// 父对象中作为查询参数的属性名
        /// </summary>
        public String[] Params { set; get; }

        /// <summary>
        /// 子数据源标识 必须保持唯一
        /// </summary>
        public String Tag { set; get; }

        /// <summary>
        /// 排序语句
        /// </summary>
        public String Order { set; get; }

        /// <summary>
        /// 需要检索的列名
        /// </summary>
        public String Cols { set; get; }

        public GetDataType Gdt { set; get; }

        /// <summary>
        /// 子对象中用于匹配的属性名
        /// </summary>
        public String[] MyParams { set; get; }
    }


    /// <summary>
    /// Row cursor over a DataTable with mapping-aware value reads. Child members are collected
    /// while rows are read and loaded by End with one query per child member.
    /// </summary>
    public class DataTableRead : IDataReader
    {
        DataTable dt = null;

        OrmDao dao = null;
        DataRow currRow = null;
        YMemberMappingCollection mapp = null;
        /// <summary>
        /// Index of the next row to inspect; Read advances it past both matching and skipped rows.
        /// </summary>
        int i = 0;
 
        /// <summary>
        /// For each child member name, holds one parameter tuple per row whose child member was
        /// requested, in row order. End relies on that order to pair tuples with list items.
        /// </summary>
        Dictionary<String, List<object[]>> childs = new Dictionary<string, List<object[]>>();
        /// <summary>
        /// When pan is set, Read returns only rows whose pan columns, as strings, equal the
        /// matching pav entries. Because pav holds text, the cell 5 matches "5".
        /// </summary>
        String[] pan = null;//匹配的列名
        String[] pav = null;//值是string类型的
        /// <summary>
        /// mapp describes dt's rows, and _dao supplies request parameters and the Dao that End
        /// queries.
        /// </summary>
        public DataTableRead(DataTable _dt,YMemberMappingCollection mapp,OrmDao _dao)
        {
            dt = _dt;
            dao = _dao;
            this.mapp=mapp;
           
        }

        /// <summary>
        /// Installs the filter and rewinds to the first row, so one table can be scanned once per
        /// parent. pav1 needs at least as many entries as pan, and null entries become empty
        /// strings.
        /// </summary>
        public void setWhere(String[] pan, object[] pav1)
        {
            this.pan = pan;

            pav = new String[pan.Length];
            for (int j = 0; j < pan.Length; j++)
            {
                pav[j] = "" + pav1[j];
            }
            i = 0;
            currRow = null;
            
        }



        /// <summary>
        /// Reads the first row on demand when none is current. Returns the raw cell, or null when
        /// the column is absent or no row is available.
        /// </summary>
        public Object getValue(String pname)
        {
            if (currRow == null)
                Read();

            if (currRow != null)
            {
                if (dt.Columns.Contains(pname))
                {
                    return currRow[pname];
                }
            }
            return null;
        }
        /// <summary>
        /// Plain columns are converted to the member's value type. A configured child member
        /// instead records the parent's Params values, taken from columns or else from request
        /// parameters, and returns null; End fills the child in later.
        /// </summary>
        public Object getValue(YMemberMapping meb)
        {
            if (currRow == null)
                Read();

            if (currRow != null)
            {
                if (dt.Columns.Contains(meb.MappingName))
                {
                    return BaseType.GetObject(meb.ValueType,currRow[meb.MappingName]);
                }
                else
                {
                    //如果是数组
                    if (mapp.Childs.ContainsKey(meb.MappingName))
                    {
                        if (!childs.ContainsKey(meb.MappingName))
                        {
                            childs[meb.MappingName] = new List<object[]>();
                        }
                        Object[] tmp = new object[mapp.Childs[meb.MappingName].Params.Length];
                        String _key=null;
                        for (int j = 0; j < mapp.Childs[meb.MappingName].Params.Length; j++)
                        {
                            _key = mapp.Childs[meb.MappingName].Params[j];
                            if (dt.Columns.Contains(_key))
                                tmp[j] = currRow[_key];
                            else
                            {
                                if (dao.action != null)
                                {
                                    tmp[j] = dao.action.Param.Get(_key);
                                }
                                else
                                {
                                    tmp[j] = null;
                                }
                            }
                        }
                        childs[meb.MappingName].Add(tmp);
                    }
                    return null;
                }

            }
            return null;
        }

        /// <summary>
        /// Without a filter, steps through rows in order. With one, scans forward from i to the
        /// next matching row. After it returns false, later calls also return false until setWhere
        /// rewinds.
        /// </summary>
        public bool Read()
        {
            if (pan == null)
            {
                if (dt == null) return false;
                if (i < dt.Rows.Count)
                {
                    currRow = dt.Rows[i];
                    i++;
                    return true;
                }
                else return false;
            }
            else
            {
                bool success = true;
                while (i < dt.Rows.Count)
                {
                    success = true;
                    for (int j = 0; j < pan.Length; j++)
                    {
                        // Cells are compared by their string form, so DBNull matches an empty
                        // string.
                        if (!pav[j].Equals("" + dt.Rows[i][pan[j]]))
                        {
                            success = false;
                            break;
                        }
                    }
                    if (success)
                    {
                        currRow = dt.Rows[i];
                        i++;
                        return true;
                    }
                    i++;
                }
                return false;
            }
        }

        /// <summary>
        /// Call after all rows are read, passing either the built list or the single built object.
        /// For each child member, the query is "select Cols from TagTable where Where and
        /// (ChangeWhere or ...)", with one ChangeWhere per recorded tuple and all tuple values
        /// appended in order. The rows are then read through a nested DataTableRead.
        /// </summary>
        public void End(Object mobj)
        {
            if (childs.Count > 0)
            {
                List<object> ps = new List<object>();
                bool islist = mobj is System.Collections.IList;
                System.Collections.IList mlist = mobj as System.Collections.IList;
                foreach (String key in childs.Keys)
                {
                    ps.Clear();
                    StringBuilder sql = new StringBuilder();
                    ChildDataConfig cdcfg = mapp.Childs[key] as ChildDataConfig;
                    sql.Append("select ");
                    sql.Append(cdcfg.Cols+" ");
                    YMemberMappingCollection mcoll = ObjectManager.GetMemberMappings(cdcfg.OrmCode);
                    if (mcoll != null)
                    {

                        sql.Append(" from ");
                        if (!String.IsNullOrEmpty(cdcfg.Tag))
                        {
                            sql.Append(cdcfg.Tag);
                        }
                        sql.Append(mcoll.TableName);
                        if (!String.IsNullOrEmpty(cdcfg.ChangeWhere))
                        {
                            sql.Append(" where ");
                            if (!String.IsNullOrEmpty(cdcfg.Where))
                            {
                                sql.Append(cdcfg.Where + " and (");
                            }
                            else
                            {
                                sql.Append("(");
                            }
                            foreach (Object[] tmp in childs[key])
                            {
                                // Each clause is followed by " or ". Removing three characters
                                // leaves "(a=? or b=? " before ")" is appended.
                                sql.Append(cdcfg.ChangeWhere + " or ");
                                ps.AddRange(tmp);
                            }
                            sql.Length -= 3;
                            sql.Append(")");
                        }
                        if (!String.IsNullOrEmpty(cdcfg.Order))
                        {
                            // An Order beginning with "order " (ignoring case and leading spaces)
                            // is appended as is; otherwise " order by " is added first.
                            if (cdcfg.Order.Trim().ToLower().StartsWith("order "))
                            {
                                sql.Append(cdcfg.Order);
                            }
                            else
                            {
                                sql.Append(" order by " + cdcfg.Order);
                            }
                        }
                        using (DataTable ndt = dao.getDao().Fd(sql.ToString(), ps.ToArray()))
                        {
                            if (ndt != null && ndt.Rows.Count > 0)
                            {
                                DataTableRead dr = new DataTableRead(ndt, mcoll, dao);
                                // For a list, tuples and items are paired by position, so the p-th
                                // recorded tuple fills mlist[p]. setWhere rewinds the child reader
                                // each time, so each parent is built only from child rows matching
                                // its values.
                                if (islist)
                                {
                                    int p = 0;
                                    foreach (Object[] tmp in childs[key])
                                    {
                                        dr.setWhere(cdcfg.MyParams, tmp);
                                        Object c_obj = ObjectManager.CreateObject(dr, mapp[key].ValueType);
                                        YReflectionUtils.SetMemberValue(mapp[key].Member, mlist[p], c_obj);
                                        p++;
                                    }
                                }
                                else
                                {
                                    // A single parent receives what ObjectManager.CreateObject
                                    // builds from the unfiltered child reader.
                                    Object c_obj = ObjectManager.CreateObject(dr, mapp[key].ValueType);
                                    YReflectionUtils.SetMemberValue(mapp[key].Member, mobj, c_obj);
                                }

                            }
                        }

                    }

                }
            }

        }
    }



    /// <summary>
    /// Oracle 10g的常规类型
    ///number ：存储任何大小的数字
    ///date ：存储日期（和时间）
    ///char ：存储固定长度的字符串
    ///varchar2 ：存储可变长度的字符串，最大长度是32K
    ///clob ：存储最大为4GB的单字节或者多字节字符数据，LOB（Large Object）类型的一种。
    ///blob ：存储最大为4GB的二进制数据，参见clob。
    ///nclob ：存储多字节的clob数据。
    ///bfile ：文件类型，一个用来表示文件定位器的特殊值，该文件是放在表空间之外的一个BFILE（二进制文件）。
    ///long :可变长度的字符串，长度可达2147483648字节(2G)。一个表最多只能有1列为long类型.PL/SQL块里变量没有此类型。不能创建index。
    ///longraw：可变长度的二进制数据，长度可达2147483648字节(2G)。一个表最多只能有1列为longraw类型.PL/SQL块里变量没有此类型。不能创建index。
    ///
    /// </summary>
    public class DbTypeUtil
    {

        /// <summary>
        /// CreatTable replaces [TableName] and [Fileds]; the primary key is added by a separate
        /// OracleKey statement.
        /// </summary>
        public static String OracleTable()
        {
            return @"create table [TableName]
                (
                  [Fileds]
                )";
        }

        /// <summary>
        /// [Keys] is replaced either by the MysqlKey clause, which starts with its own comma, or by
        /// nothing.
        /// </summary>
        public static String MysqlTable()
        {
            return @"create table [TableName]
                (
                  [Fileds]
                  [Keys]
                )";
        }

        public static String GetDbLog()
        {
            // The returned text still contains [TAG], and GetDbLogKey uses the same placeholder
            // for the LID key, so both need the same replacement.
            return @"create table DbLog_[TAG](
               LID varchar2(100) not null,
               USERID varchar2(200),
               USERNAME varchar2(500),
               ORGNAME varchar2(500),
               ORGCODE varchar2(200),
               ADDDATE timestamp,
               TYPENAME varchar2(500),
               OPT varchar2(500),
               OPTIP varchar2(100),
               MSG clob
            )";
        }
        /// <summary>
        /// 获取动态代码输入表
        /// </summary>
        public static String GetDbValdevelInput()
        {
            return @"create table [TAG]_Valdevel_In(
               TCLASSNAME varchar2(100) not null,
               TVALUE varchar2(800),
               TINPUT varchar2(1500),
               DYCPROID  varchar2(100)

            )";
        }
        /// <summary>
        /// Composite key over TCLASSNAME and TVALUE; [TAG] must be replaced with the value used for
        /// GetDbValdevelInput.
        /// </summary>
        public static String GetDbValdevelInputKey()
        {
            return @"alter table [TAG]_Valdevel_In
                  add constraint PValdevel_In_[TAG] primary key (TCLASSNAME,TVALUE)
                  using index";
        }
        public static String GetDbLogKey()
        {
            return @"alter table DbLog_[TAG]
                  add constraint PK_DbLog_[TAG] primary key (LID)
                  using index";
        }
        public static String OracleKey()
        {
            return @"alter table [TableName]
                  add constraint PK_[TableName] primary key ([Keys])
                  using index";
        }

        public static String MysqlKey()
        {
            return @",primary key ([Keys])";
        }

        /// <summary>
        /// Appends "NAME TYPE[ not null]," for one member. Members whose Gdt is neither Dao nor
        /// Link, or is NoDB, get no column. Number lengths are capped at 20, so an int of Length 10
        /// gives NUMBER(10) and a long of Length 30 gives NUMBER(20).
        /// </summary>
        public static void OracleFiled(StringBuilder str, YMemberMapping map)
        {

            if (map.Att.Gdt != GetDataType.Dao && map.Att.Gdt != GetDataType.Link
                || map.Att.Gdt == GetDataType.NoDB)
            {
                return;
            }


            str.Append(map.MappingName + " ");
            if (map.ValueType == BaseType.Int
                || map.ValueType == BaseType.Long)
            {
                str.Append("NUMBER(" + (map.Att.Length < 20 ? map.Att.Length : 20) + ")");
            }
            else if (map.ValueType == BaseType.Decimal
                || map.ValueType == BaseType.Double
                || map.ValueType == BaseType.Float)
            {
                // Precision becomes the scale: Length 12 with Precision 2 gives NUMBER(12,2).
                str.Append("NUMBER(" + (map.Att.Length < 20 ? map.Att.Length : 20) + "," + map.Att.Precision + ")");
            }
            else if (map.ValueType == BaseType.DateTime)
            {
                // A {Now} default or a positive Precision gets TIMESTAMP(6); other dates get DATE.
                if ("{Now}".Equals(map.Att.DefValue))
                {
                    str.Append("TIMESTAMP(6)");
                }
                else
                {
                    if (map.Att.Precision > 0)
                    {
                        str.Append("TIMESTAMP(6)");
                    }
                    else
                    {
                        str.Append("DATE");
                    }
                }

            }
            else if (map.ValueType == BaseType.Bool)
            {
                str.Append("NUMBER(1)");
            }
            else
            {
                // Text longer than 3500 becomes clob; otherwise varchar2 of the exact Length, e.g.
                // 200 gives varchar2(200).
                if (map.Att.Length > 3500)
                {
                    str.Append("clob");
                }
                else
                {
                    str.Append("varchar2(" + map.Att.Length + ")");
                }
            }
            // Key columns are marked not null. Each field ends with a comma, which CreatTable
            // trims after the last field.
            if (map.Att.IsKey)
            {
                str.Append(" not null");
            }
            str.Append(",");
        }

        /// <summary>
        /// Same filter and cap as OracleFiled, with MySQL types: int or bigint,
        /// double(length,precision), datetime or date, tinyint(1), and MEDIUMTEXT above 3500.
        /// </summary>
        public static void MysqlFiled(StringBuilder str, YMemberMapping map)
        {
            if (map.Att.Gdt != GetDataType.Dao && map.Att.Gdt != GetDataType.Link
                || map.Att.Gdt == GetDataType.NoDB)
            {
                return;
            }

            str.Append(map.MappingName + " ");
            if (map.ValueType == BaseType.Int
                || map.ValueType == BaseType.Long)
            {
                str.Append((map.ValueType == BaseType.Int ? "int" : "bigint") + "(" + (map.Att.Length < 20 ? map.Att.Length : 20) + ")");
            }
            else if (map.ValueType == BaseType.Decimal
                || map.ValueType == BaseType.Double
                || map.ValueType == BaseType.Float)
            {
                str.Append("double(" + (map.Att.Length < 20 ? map.Att.Length : 20) + "," + map.Att.Precision + ")");
            }
            else if (map.ValueType == BaseType.DateTime)
            {
                // Also uses datetime when InputType is "DateTime".
                if ("{Now}".Equals(map.Att.DefValue)|| "DateTime".Equals(map.Att.InputType))
                {
                    str.Append("datetime");
                }
                else
                {
                    if (map.Att.Precision > 0)
                    {
                        str.Append("datetime");
                    }
                    else
                    {
                        str.Append("date");
                    }
                }

            }
            else if (map.ValueType == BaseType.Bool)
            {
                str.Append("tinyint(1)");
            }
            else
            {
                if (map.Att.Length > 3500)
                {
                    str.Append("MEDIUMTEXT");
                }
                else
                {
                    str.Append("varchar(" + map.Att.Length + ")");
                }
            }
            if (map.Att.IsKey)
            {
                str.Append(" not null");
                // {autodb} on a key, in any letter case, adds AUTO_INCREMENT.
                if (map.Att.DefValue != null && map.Att.DefValue.ToLower().Equals("{autodb}"))
                {
                    str.Append(" AUTO_INCREMENT");
                }
            }
            str.Append(",");
        }


        /// <summary>
        /// Builds DDL for dao.Db.DbType and passes it to dao.En. The Oracle and MySQL branches only
        /// pass members accepted by BaseType.IsBaseType to the field writers; other database types
        /// throw.
        /// </summary>
        public static void CreatTable(Dao dao, YMemberMappingCollection mapp)
        {
            String sql = "";
            if (dao.Db.DbType == DabaType.Oracle)
            {
                StringBuilder pk = new StringBuilder();
                foreach (YMemberMapping map in mapp)
                {
                    if (BaseType.IsBaseType(map.ValueType))
                    {
                        OracleFiled(pk, map);
                    }
                }
                // Drops the comma left by the last field.
                if (pk.Length > 0)
                    pk.Length -= 1;
                sql = OracleTable().Replace("[TableName]", mapp.TableName).Replace("[Fileds]", pk.ToString());

                // Oracle sends the table and its primary key as two statements; with no keys only
                // the table statement is sent.
                dao.En(sql);

                pk.Length = 0;
                foreach (String key in mapp.Keys)
                    pk.Append(key + ",");
                if (pk.Length > 0)
                    pk.Length -= 1;
                if (pk.Length > 0)
                {
                    sql = OracleKey().Replace("[TableName]", mapp.TableName).Replace("[Keys]", pk.ToString());
                    dao.En(sql);
                }
            }
            else if (dao.Db.DbType == DabaType.Mysql)
            {
                StringBuilder pk = new StringBuilder();
                foreach (YMemberMapping map in mapp)
                {
                    if (BaseType.IsBaseType(map.ValueType))
                    {
                        MysqlFiled(pk, map);
                    }
                }
                if (pk.Length > 0)
                    pk.Length -= 1;
                // MySQL puts the key inside the create statement, so a single statement is sent.
                // Keys Id and OrgCode put ",primary key (Id,OrgCode)" in place of [Keys].
                sql = MysqlTable().Replace("[TableName]", mapp.TableName).Replace("[Fileds]", pk.ToString());

                pk.Length = 0;
                foreach (String key in mapp.Keys)
                    pk.Append(key + ",");
                if (pk.Length > 0)
                    pk.Length -= 1;
                if (pk.Length > 0)
                {
                    sql = sql.Replace("[Keys]", MysqlKey().Replace("[Keys]", pk.ToString()));
                }
                else
                {
                    sql = sql.Replace("[Keys]", "");
                }
                dao.En(sql);
            }
            else if (dao.Db.DbType == DabaType.Sqlite)
            {
                StringBuilder pk = new StringBuilder();
                // Uses IF NOT EXISTS and double-quoted names. An {autodb} key becomes INTEGER
                // PRIMARY KEY AUTOINCREMENT, other keys are TEXT (with PRIMARY KEY only when there
                // is a single key), and non-key columns get no declared type.
                pk.Append("CREATE TABLE IF NOT EXISTS ");
                pk.Append(mapp.TableName);
                pk.Append(" ( ");
                foreach (YMemberMapping map in mapp)
                {
                    if (map.Att.IsKey && "{autodb}".Equals(map.Att.DefValue))
                    {
                        pk.Append("\"" + map.MappingName + "\" INTEGER PRIMARY KEY AUTOINCREMENT,");
                    }else if(map.Att.IsKey)
                    {
                        pk.Append("\"" + map.MappingName + (mapp.Keys.Length > 1 ? "\" TEXT," : "\" TEXT PRIMARY KEY,"));
                    }else{
                        pk.Append("\"").Append(map.MappingName);
                        pk.Append("\",");
                    }

                }
                // Composite keys become a table-level PRIMARY KEY list, e.g. ("Id","OrgCode").
                if (mapp.Keys.Length > 1) pk.Append("PRIMARY KEY (\"" + string.Join("\",\"", mapp.Keys) + "\"),");
                // Removes the final comma before the closing parenthesis.
                pk.Length -= 1;
                pk.Append(" )");
                dao.En(pk.ToString());
            }
            else
            {
                throw new Exception("还未实现【" + dao.Db.DbType + "】的自动创建表功能！");
            }
        }
    }

}
