/*
 * Builds and caches a per-type description of public instance fields and properties, then uses it
 * to create objects and fill them from an IDataReader or a dictionary. GetMemberMappings checks
 * the shared _typeMemberMappings cache, and on a miss CreateMemberMappings reads the OTable and
 * OField attributes. From them it derives the table name, keys, non-repeatable fields, script
 * bindings, child data sources and extra join text, and checkTable may then create the table.
 * PopulateObject sets every mapped member from read.getValue. List targets are filled one row per
 * Read, and read.End is called once after filling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SelveZa.db;
using SelveZa.util;

namespace SelveZa.valdevel
{
    public static class ObjectManager
    {
        /// <summary>
        /// Only Clear takes this lock; the lookups and writes in GetMemberMappings do not.
        /// </summary>
        private static readonly object _loc = new object();
        /// <summary>
        /// GetMemberMappings(Type) keys entries by Type.FullName, while GetMemberMappings(string)
        /// keys them by the name exactly as passed. One type can therefore be cached under two
        /// keys.
        /// </summary>
        public readonly static SelveZa.cache.SafeDictionary<string, YMemberMappingCollection> _typeMemberMappings = new SelveZa.cache.SafeDictionary<string, YMemberMappingCollection>();

        /// <summary>
        /// ValdevelManager.Init runs before any ObjectManager member is first used.
        /// </summary>
        static ObjectManager()
        {
            ValdevelManager.Init();
        }
        /// <summary>
        /// Appends a header line and the current number of cached entries to st.
        /// </summary>
        public static void Print(StringBuilder st)
        {
            st.AppendLine("ObjectManager");
            st.AppendLine("_typeMemberMappingsCount:" + _typeMemberMappings.Count);
        }
        /// <summary>
        /// Removes every cached entry whose key starts with c; for example, "SelveZa.m." drops all
        /// types under that namespace. Keys are gathered first so nothing is removed while Keys is
        /// being enumerated.
        /// </summary>
        public static void Clear(string c)
        {
            lock (_loc)
            {
                List<string> ss = new List<string>();
                foreach (string t in _typeMemberMappings.Keys)
                {
                    // IndexOf(c) == 0 is a prefix test. An empty c matches every key, so the whole
                    // cache is cleared.
                    if (t.IndexOf(c) == 0)
                    {
                        ss.Add(t);
                    }
                }
                foreach (string s in ss)
                {
                    _typeMemberMappings.Remove(s);
                }
            }
        }
        #region CreateObject and Populate
        /// <summary>
        /// 直接通过传值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="param"></param>
        /// <returns></returns>
        public static T CreateObject<T>(Dictionary<string, object> param)
        {
            // Only members whose MappingName is a key in param and whose ValueType passes
            // BaseType.IsBaseType are set. Every other member keeps the value it had after
            // construction. MappingName is the OField PropertyName when one is given, otherwise
            // the member name.
            T obj = (T)CreateObject(typeof(T));
            YMemberMappingCollection mapp = ObjectManager.GetMemberMappings(typeof(T));
            foreach (YMemberMapping mp in mapp)
            {
                if (param.ContainsKey(mp.MappingName))
                {
                    if (SelveZa.action.BaseType.IsBaseType(mp.ValueType))
                        YReflectionUtils.SetMemberValue(mp.Member, obj, SelveZa.action.BaseType.GetObject(mp.ValueType, param[mp.MappingName]));
                }
            }
            return obj;
        }
        public static object CreateObject(string typeName)
        {
            // TypeFactory resolves the name. If it yields null, Activator.CreateInstance throws
            // ArgumentNullException.
            Type type = SelveZa.action.TypeFactory.GetType(typeName);
            return Activator.CreateInstance(type);
        }
        public static object CreateObject(Type type)
        {
            return Activator.CreateInstance(type);
        }

        public static T CreateObject<T>(IDataReader read)
        {
            return (T)CreateObject(read, typeof(T));
        }
        public static object CreateObject(IDataReader read,Type type)
        {
            // The instance is created first only to test whether it is an IList; on the list path
            // it is discarded and a new list is built. A single object is filled from the reader's
            // current position without calling Read, and then passed to read.End.
            object obj = Activator.CreateInstance(type);
            if (obj is IList)
            {
                return CreateAndPopulateList(read, type);
            }
            else
            {
                PopulateObject(obj, read, type);
                read.End(obj);
                return obj;
            }
        }
        public static List<object> CreateObjectList(IDataReader read, Type type)
        {
            // Gives one new instance of type per row, in row order; no rows gives an empty list.
            List<object> objs=new List<object>();
            PopulateList(objs, type, read);
            return objs;
        }
        private static object CreateAndPopulateList(IDataReader read,Type objectType)
        {
            // The item type comes from GetListItemType on the list type. YCollectionUtils creates
            // the list and runs the lambda to fill it.
            return YCollectionUtils.CreateAndPopulateList(objectType, l => PopulateList(l, YReflectionUtils.GetListItemType(objectType), read));
        }
        private static IList PopulateList(IList list, Type listItemType, IDataReader reader)
        {
            // Each successful Read produces one new item, which is created, filled and appended.
            // read.End receives the whole list once Read returns false.
            while (reader.Read())
            {
                object value = CreateObject(listItemType);
                PopulateObject(value, reader, listItemType);
                list.Add(value);
            }
            reader.End(list);
            return list;
        }
        public static void PopulateObject(object newObject,IDataReader read, Type objectType)
        {
            YMemberMappingCollection mappings = GetMemberMappings(objectType);
            // Mappings are visited in insertion order, which follows the member order from
            // GetFieldsAndProperties. Every mapping is written with whatever getValue returns for
            // it.
            for (int i = 0; i < mappings.Count; i++)
			{
                YMemberMapping memberMapping = mappings[i];
                object readn =read.getValue(memberMapping);
                YReflectionUtils.SetMemberValue(memberMapping.Member, newObject, readn);
		    }
        }
        #endregion

        #region Resolve types
        public static YMemberMappingCollection GetMemberMappings(Type objectType)
        {
            // On a miss the mapping is built and stored under FullName. Building it can recurse
            // into GetMemberMappings for linked types and can reach the database through
            // checkTable.
            String ks = objectType.FullName;
            YMemberMappingCollection rt;
            if (_typeMemberMappings.TryGetValue(ks, out rt))
                return rt;
            rt = CreateMemberMappings(objectType);
            _typeMemberMappings[ks] = rt;
            return rt;
        }
        public static YMemberMappingCollection GetMemberMappings(string TypeName)
        {
            // A null or empty name throws, and so does a name TypeFactory cannot resolve. A newly
            // built mapping is cached under the name as given.
            if (string.IsNullOrEmpty(TypeName)) throw new Exception("类名不能为空！");
            YMemberMappingCollection rt;
            if (_typeMemberMappings.ContainsKey(TypeName) && _typeMemberMappings.TryGetValue(TypeName, out rt))
                return rt;
            Type objectType = SelveZa.action.TypeFactory.GetType(TypeName);
            if (objectType == null) throw new Exception("未知类型");
            rt = CreateMemberMappings(objectType);
            _typeMemberMappings[TypeName] = rt;
            return rt;
        }
        #endregion

        #region Result Mapping
        #region help Method
        /// <summary>
        /// Builds the mapping in one pass over the public instance members, collecting keys,
        /// repeats, script text and join text along the way. After the pass it derives defaults
        /// that need the whole member list.
        /// </summary>
        private static YMemberMappingCollection CreateMemberMappings(Type objectType)
        {
            List<System.Reflection.MemberInfo> members = GetSerializableMembers(objectType);
            if (members == null)
                throw new Exception("Null collection of seralizable members returned.");

            YMemberMappingCollection rt = new YMemberMappingCollection();
            rt.BaseType = objectType;
            StringBuilder jsbds = new StringBuilder();
            StringBuilder sbother = new StringBuilder();
            StringBuilder sotherWhere = new StringBuilder();
            // The OTable lookup includes inherited attributes. When none is found, a fresh OTable
            // is attached so later steps can read and write TextFiled and DbConn without null
            // checks.
            OTable ot = YReflectionUtils.GetAttribute<OTable>(objectType, true);
            if (ot != null)
            {
                rt.Att = ot;
            }
            else
            {
                rt.Att = new OTable();
                ot = rt.Att;
            }
            // The table name falls back to the short type name, without its namespace, when
            // TableName is empty.
            if (string.IsNullOrEmpty(ot.TableName))
            {
                rt.TableName = objectType.Name;
            }
            else
            {
                rt.TableName = ot.TableName;
            }
            rt.RepeatsAlert = ot.RepeatAlert;
            List<string> Keys = new List<string>();
            List<string> Repeats = new List<string>();
            List<string> HdmNames = new List<string>();
            rt.Childs = new Dictionary<string, ChildDataConfig>();
            foreach (var item in members)
            {
                // field is null for members without OField. Such members are still mapped, under
                // their own name, but take no part in the keys, repeats or data sources below.
                OField field = YReflectionUtils.GetAttribute<OField>(item, true);
                bool has = item.IsDefined(typeof(OField), true);
                string inname = (field != null && field.PropertyName != null) ? field.PropertyName : item.Name;
                bool HasSubData = false;
                bool ss = YReflectionUtils.CanReadMemberValue(item);
                bool gg = YReflectionUtils.CanSetMemberValue(item);
                // The second argument joins the table and mapping names with '_', e.g. table
                // "User" and member "Id" give "User_Id". AddMapping throws if another non-ignored
                // member already uses the same mapping name.
                YMemberMapping pm = new YMemberMapping(inname, rt.TableName + "_" + inname, field, item, HasSubData, ss, gg);
                rt.AddMapping(pm);
                if (field != null )
                {
                    //关键字处理 一般不能重复
                    if (field.IsKey)
                    {
                        Keys.Add(inname);
                    }
                    //不能重复
                    if (!field.IsRepeat)
                    {
                        Repeats.Add(inname);
                    }
                    //绑定数据
                    if (!string.IsNullOrEmpty(field.JsBds))
                    {
                        // Every "this" in the expression becomes the mapping name, and a ';' is
                        // appended. For example, "this>0" on member Age gives "Age>0;".
                        jsbds.Append(field.JsBds.Replace("this", inname)+";");
                    }
                    if (!string.IsNullOrEmpty(field.DataSource))
                    {
                        YDict d;
                        // Text with '=' after its first character is read as key/value settings;
                        // this includes the "=>" form handled below. Text without '=' matters only
                        // for Link fields, where it is used as a raw column list.
                        if (field.DataSource.IndexOf('=') > 0)
                        {
                            d = new YDict(field.DataSource);
                            string orm = d.GetStr("orm", "");
                            string tableName= d.GetStr("table", "");
                            string where = d.GetStr("where", "");
                            string cols = d.GetStr("cols", "*");
                            string tag = d.GetStr("tag", "");
                            string order = d.GetStr("order", "");
                            string ats = "";//ors别名
                            if (field.Gdt == GetDataType.Dao)
                            {
                                // When orm or table is missing from the settings, the text is read
                                // as "[cols=>]Type where condition [order ...]" and must contain "
                                // where ". Example: "Name=>SelveZa.m.Dept where Id={DeptId} order
                                // by Name" gives cols "Name", orm "SelveZa.m.Dept", where "
                                // Id={DeptId}" and order "order by Name".
                                if (string.IsNullOrEmpty(orm) || string.IsNullOrEmpty(tableName))
                                {
                                    String[] ks = StringUtil.SplitExt(field.DataSource, "=>");
                                    string curl=""; 
                                    if (ks.Length == 1)
                                    {
                                        curl = ks[0];
                                    }
                                    else
                                    {
                                        cols = ks[0];
                                        curl=ks[1];
                                    }
                                    int rsp = curl.ToLower().IndexOf(" where ");
                                    orm = curl.Substring(0, rsp);
                                    // A '$' in orm moves the text before the first '.' into tag,
                                    // e.g. "$db.SelveZa.m.Dept" gives tag "$db" and orm
                                    // "SelveZa.m.Dept". The tag later gains a trailing '.'.
                                    if (orm.IndexOf("$") > -1)
                                    {
                                        tag = orm.Substring(0, orm.IndexOf("."));
                                        orm = orm.Substring(orm.IndexOf(".") + 1);
                                    }
                                    where = curl.Substring(rsp + 6);
                                    int xs=where.ToLower().IndexOf(" order ");
                                    if(xs>0)
                                    {
                                        order=where.Substring(xs).Trim();
                                        where=where.Substring(0,xs);
                                    }

                                }
                                // A space splits off an alias: "SelveZa.m.Dept d" gives orm
                                // "SelveZa.m.Dept" and ats " d".
                                if(orm.IndexOf(" ")>0)
                                {
                                    string[] orms = orm.Split(' ');
                                    orm = orms[0];
                                    ats = " "+orms[1];
                                }
                                if(!string.IsNullOrEmpty(tag)) tag+=".";
                                ChildDataConfig cr = new ChildDataConfig();
                                cr.OrmCode = orm;
                                //处理参数
                                string[] sss = StringUtil.getFormatParam(where);
                                List<string> rss = new List<string>();
                                if (sss != null && sss.Length > 0)
                                {
                                    
                                    foreach (var s in sss)
                                    {
                                        // For each placeholder, the text before it is trimmed and
                                        // cut at its comparison operator, and the last word left
                                        // is recorded as the column. Example: "x=1 and
                                        // b.Code={Code}" gives "x=1 and b.Code=", which becomes
                                        // "b.Code". If no operator is found, the whole trimmed
                                        // prefix is kept.
                                        string[] mys = StringUtil.SplitExt(where, "{" + s + "}");
                                        string tsc= mys[0].Trim();
                                        int tkkp=FindOpt(tsc);
                                        if(tkkp>0)
                                        {
                                            tsc = tsc.Substring(0, tkkp).Trim();
                                            if (tsc.LastIndexOf(' ') > 0) tsc = tsc.Substring(tsc.LastIndexOf(' ')).Trim();
                                        }
                                        rss.Add(tsc);
                                        where = where.Replace("{"+s+"}", "?");
                                    }
                                    // After the replacements, text before a comma becomes the
                                    // fixed Where and text after it becomes ChangeWhere. Without a
                                    // comma, everything goes to ChangeWhere. With no placeholders,
                                    // neither is set.
                                    string[] kss = where.Split(',');
                                    cr.MyParams = rss.ToArray();
                                    if (kss.Length>1)
                                    {
                                        cr.Where = kss[0];
                                        cr.ChangeWhere = kss[1];
                                    }
                                    else
                                    {
                                        cr.ChangeWhere = kss[0];
                                    }
                                }
                                // Params holds the raw placeholder names, possibly null. MyParams
                                // holds one column per placeholder in the same order. The entry is
                                // stored under the mapping name.
                                cr.Params = sss;
                                cr.Tag = tag;
                                cr.Order = order;
                                cr.Cols = cols;
                                cr.Gdt = field.Gdt;
                                rt.Childs[inname] = cr;
                            }
                            else if (field.Gdt == GetDataType.Link)
                            {
                                // orm wins over table when both are given. Resolving orm builds
                                // that type's mapping too, table check included, unless orm names
                                // this type itself (a self join), whose mapping is being built.
                                if (!string.IsNullOrEmpty(orm) || !string.IsNullOrEmpty(tableName))
                                {
                                    // Column texts from all Link fields accumulate in sbother,
                                    // separated by commas.
                                    if (!string.IsNullOrEmpty(cols))
                                    {
                                        if (sbother.Length > 0) sbother.Append(",");
                                        sbother.Append(cols);
                                    }
                                    if (!string.IsNullOrEmpty(orm))  //有orm
                                    {
                                        YMemberMappingCollection ot1 = SelveZa.action.TypeFactory.GetType(orm) == objectType ? rt : ObjectManager.GetMemberMappings(orm);
                                        if (ot1 != null)
                                        {
                                            // Produces, for example, " left join Dept on
                                            // Dept.Id=DeptId" when orm is "SelveZa.m.Dept", its
                                            // TableName is "Dept" and where is "Dept.Id=DeptId".
                                            sotherWhere.Append(" left join " + tag + ot1.TableName + ats + " on " + where);
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(tableName))  //有tableName
                                    {
                                        sotherWhere.Append(" left join " + tag + tableName + " on " + where);
                                    }
                                }
                                else
                                {
                                    // Without orm or table settings, the text is read as
                                    // "[cols=>][left|right|inner] join Target on condition". A
                                    // lone clause adds only a space to sbother, not a column.
                                    string[] ks = StringUtil.SplitExt(field.DataSource, "=>");
                                    string curl = "";
                                    if (ks.Length == 1)
                                    {
                                        sbother.Append(" ");
                                        curl = ks[0];
                                    }
                                    else //完整一点的
                                    {
                                        if (sbother.Length > 0)
                                        {
                                            sbother.Append(",");
                                        }
                                        curl = ks[1];
                                        sbother.Append(ks[0]);
                                    }
                                    curl = curl.Trim();

                                    string linkType = "";
                                    //链接模型
                                    int sds = curl.ToLower().IndexOf("join ");
                                    // For "left join Dept on ..." the index of "join " is 5.
                                    // Substring(9) keeps " Dept on ...", which is trimmed below.
                                    // Text that starts with none of the three words is kept whole
                                    // and joined as left.
                                    if (curl.ToLower().StartsWith("left "))
                                    {
                                        linkType = "left";
                                        curl = curl.Substring(sds + 4);
                                    }
                                    else if (curl.ToLower().StartsWith("right "))
                                    {
                                        linkType = "right";
                                        curl = curl.Substring(sds + 4);
                                    }
                                    else if (curl.ToLower().StartsWith("inner "))
                                    {
                                        linkType = "inner";
                                        curl = curl.Substring(sds + 4);
                                    }
                                    else
                                    {
                                        linkType = "left";
                                    }
                                    curl = curl.Trim();
                                    string tg = "";
                                    // A '$' anywhere moves the text up to and including the first
                                    // '.' into tg.
                                    if (curl.IndexOf('$') > -1)
                                    {
                                        tg = curl.Substring(0, curl.IndexOf('.')) + ".";
                                        curl = curl.Substring(curl.IndexOf('.') + 1);
                                    }
                                    // A '.' before "on " marks a type name. The first word is
                                    // swapped for that type's mapped TableName, for example in
                                    // "SelveZa.m.User u on u.Id=Uid".
                                    if (curl.IndexOf(".") > 0 && curl.IndexOf(".") < curl.IndexOf("on "))
                                    {
                                        string ots = curl.Substring(0, curl.IndexOf(" ")).Trim();
                                        curl = curl.Substring(curl.IndexOf(" "));
                                        YMemberMappingCollection ot1 = SelveZa.action.TypeFactory.GetType(ots) == objectType ? rt : ObjectManager.GetMemberMappings(ots);
                                        if (ot1 != null)
                                        {
                                            curl = ot1.TableName+" "+curl;
                                        }
                                    }
                                    sotherWhere.Append(" "+linkType+" join "+tg+curl);
                                }
                            }
                        }
                        else
                        {
                            // A Link DataSource without '=' is appended as-is to the extra column
                            // list.
                            if (field.Gdt == GetDataType.Link)
                            {
                                if (sbother.Length > 0)
                                {
                                    sbother.Append(",");
                                }
                                sbother.Append(field.DataSource);
                            }
                        }
                    }
                }
                // The flag is set by the first member whose OField has IsSearch and is never
                // cleared.
                if(!rt.ExitsKeyWord)
                {
                    if(field != null && field.IsSearch)
                    {
                        rt.ExitsKeyWord=true;
                    }
                }

                if(field !=null && !string.IsNullOrEmpty(field.HdmName))
                {
                    HdmNames.Add(field.HdmName);
                }
            }
            //默认第一个主键
            if (Keys.Count == 0)
            {
                // With no IsKey field, the first mapped member becomes the key. A type with no
                // public instance fields or properties makes rt[0] throw here.
                Keys.Add(rt[0].MappingName);
            }
            // OtherCols and OtherWhere are set together, and only when some column text was
            // collected. Otherwise both stay unset, even if join text was built.
            if(sbother.Length>0)
            {
                rt.OtherCols = sbother.ToString();
                rt.OtherWhere = sotherWhere.ToString();
            }
            rt.Keys = Keys.ToArray();
            rt.Repeats = Repeats.ToArray();
            // The default message names the first non-repeatable field, using its OField Name when
            // set, otherwise its mapping name.
            if (rt.Repeats.Length > 0)
            {
                if (string.IsNullOrEmpty(rt.RepeatsAlert))
                {
                   string mi=rt.Repeats[0];
                   if(rt[Repeats[0]].Att !=null && !string.IsNullOrEmpty(rt[Repeats[0]].Att.Name))
                   {
                       mi=rt[Repeats[0]].Att.Name;
                   }
                    rt.RepeatsAlert = "[" + mi+ "]已存在，请修改！";
                }
            }
            // The display field defaults to the second mapping when there are at least two, else
            // the first. It is written back onto the OTable instance itself.
            if(string.IsNullOrEmpty(ot.TextFiled))
            {
                if (rt.Count > 1) ot.TextFiled = rt[1].MappingName;
                else ot.TextFiled = rt[0].MappingName;
            }
            if(jsbds.Length>1)
            {
                // Drops the trailing ';', so "a;b;" becomes "a;b".
                jsbds.Length=jsbds.Length-1;
                rt.JsBds=jsbds.ToString();
            }
            //更新程度处理
            if (HdmNames.Count > 0)
            {
                rt.HdmNames = HdmNames.ToArray();
            }
            if (rt.Att.DbConn != null && rt.Att.DbConn.Contains(":"))
            {
                // For "x:y", DbConn becomes "y" when StringUtil.AppStr("x") is null or empty. Any
                // text after a second ':' is dropped.
                string[] sps=rt.Att.DbConn.Split(':');
                if (string.IsNullOrEmpty(StringUtil.AppStr(sps[0])))
                {
                    rt.Att.DbConn = sps[1];
                }
            }
            //数据表检查处理
            checkTable(rt);
            return rt;
        }
        /// <summary>
        /// Tried in list order; the first one found past position 0 wins, not the rightmost.
        /// "&lt;&gt;" comes first so "a&lt;&gt;" yields "a" rather than "a&lt;"; an "=" found
        /// right after '&gt;', '&lt;' or '!' yields the position of that character, so "a&gt;="
        /// yields "a". Matches at position 0 are ignored, and -1 means none.
        /// </summary>
        private static string[] opts=new string[]{"<>","=",">","<","like"};
        private static int FindOpt(string tsc)
        {
            string ss=tsc.ToLower();
            int index = 0;
            foreach(var s in opts)
            {
                // LastIndexOf makes the operator nearest the placeholder count. For "x=1 and
                // b.Code=" this gives 14, not 1.
                index = ss.LastIndexOf(s);
                if (index > 0) return s == "=" && "<>!".IndexOf(ss[index - 1]) > -1 ? index - 1 : index;
            }
            return -1;
        }
        public static void checkTable(YMemberMappingCollection mapp)
        {
            // Acts only when AutoCreate is set. The probe query returns no rows; any ErrMsg after
            // it is taken as a missing table, and CreatTable builds it. The Dao is disposed by the
            // using block.
            if (mapp.Att.AutoCreate)
            {
                using (SelveZa.db.Dao rn = new SelveZa.db.Dao(mapp.Att.DbConn))
                {
                    string sql = "select count(1) from  " + mapp.TableName + " where 1<>1";
                    rn.Es(sql);
                    if(!string.IsNullOrEmpty(rn.ErrMsg))
                    {
                        DbTypeUtil.CreatTable(rn,mapp);
                    }
                }
            }
        }
        private static List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
        {
             // Only public instance fields and properties are mapped; static and non-public
             // members never are.
             return YReflectionUtils.GetFieldsAndProperties(objectType, System.Reflection.BindingFlags.Public| System.Reflection.BindingFlags.Instance);
        }
        #endregion
        #endregion
    }
}
