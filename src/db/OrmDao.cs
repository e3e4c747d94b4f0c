/*
 * Maps objects to table rows using the OTable/OField mappings from ObjectManager, and runs the
 * generated SQL through a shared Dao. Writes fill defaults, check required and unique columns,
 * execute the statement, then record the change for registered query tables. Reads build a select
 * with optional linked columns, level filters, ordering and paging, then build objects from the
 * DataTable. Each Dao call is wrapped in Chk, which turns a Dao error message into an exception.
 * The tag and orm methods return copies that share the Dao and action but carry their own alias
 * and table, so chaining them leaves the original untouched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using SelveZa.action;
using SelveZa.valdevel;

namespace SelveZa.db
{
    /// <summary>
    /// ORM 操作：按 OTable/OField 映射 (ObjectManager) 读写对象，SQL 由 Dao 执行。
    /// tag("$vis") 给表名加库别名前缀（Dao 按 UserDbConfig 替换），orm()/orm&lt;T&gt;() 指定下一步操作的表，
    /// 二者都返回共用同一 Dao 的新 OrmDao。数据库出错时抛出异常，外层事务据此回滚。
    /// </summary>
    public class OrmDao : IDisposable
    {
        private readonly Dao dao;
        /// <summary>
        /// True only for the connection-name constructor; Scope copies and instances given a Dao
        /// leave it false, so only the creator closes the Dao.
        /// </summary>
        private readonly bool own;
        private string _tag;
        /// <summary>
        /// An explicit table that overrides the mapped table name; null means each method uses its
        /// type's mapping.
        /// </summary>
        private string _table;

        /// <summary>
        /// 所属的 BaseAction：提供登录用户、Param（默认值、分页、级别过滤）
        /// </summary>
        public BaseAction action { get; set; }

        /// <summary>
        /// 按连接配置名创建自己的 Dao，Dispose 时关闭
        /// </summary>
        public OrmDao(string dbconn)
        {
            dao = new Dao(dbconn);
            own = true;
        }
        public OrmDao(Dao dao) : this(dao, null) { }
        public OrmDao(Dao dao, BaseAction action)
        {
            this.dao = dao;
            this.action = action;
        }

        public Dao getDao() { return dao; }

        /// <summary>
        /// 当前库别名，如 "$vis"，没有为 null
        /// </summary>
        public string getTag() { return _tag; }

        /// <summary>
        /// 返回使用库别名 t（如 "$vis"、"$base"）的 OrmDao
        /// </summary>
        public OrmDao tag(string t)
        {
            // Keeps the current table and changes only the alias on the copy.
            OrmDao o = Scope(_table);
            o._tag = t;
            return o;
        }

        /// <summary>
        /// 返回操作指定表的 OrmDao；带 '.' 且不以 '$' 开头的名称按类名取其映射表
        /// </summary>
        public OrmDao orm(string tableOrClass)
        {
            // "users" and "$vis.users" are used as given; "Ns.User" is resolved as a class name to
            // its mapped table.
            return Scope(tableOrClass.StartsWith("$") || tableOrClass.IndexOf('.') < 0 ? tableOrClass : ObjectManager.GetMemberMappings(tableOrClass).TableName);
        }
        public OrmDao orm<T>()
        {
            return Scope(ObjectManager.GetMemberMappings(typeof(T)).TableName);
        }

        /// <summary>
        /// 设置本对象后续 Max/es/GetNextNum/GetNextCode/Exits 使用的表
        /// </summary>
        public void tab(string table)
        {
            // Unlike orm, this changes the current instance.
            _table = table;
        }

        #region 增删改
        /// <summary>
        /// 新增：先按 OField.DefValue 给空值赋默认值（DaoDefaultValue），再做非空、不重复检查后插入
        /// </summary>
        public void Add(object obj)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(obj.GetType());
            // The default-value helper receives a scoped copy that carries the target table.
            OrmDao op = Scope(_table ?? m.TableName);
            foreach (YMemberMapping p in m)
            {
                string def = p.Att.DefValue;
                // Only empty members that have a DefValue are filled; see Empty for what counts as
                // empty, so a member already set to 0 or false is overwritten by its default.
                if (string.IsNullOrEmpty(def) || !Empty(YReflectionUtils.GetMemberValue(p.Member, obj))) continue;
                object v = DaoDefaultValue.GetDefValue(op, def, p, m, obj);
                // 不带 {} 的默认值就是值本身，如 DefValue = "1"
                if (v == null && def.IndexOf('{') < 0 && def != "auto") v = def;
                // The value is converted to the member's type before it is set.
                if (v != null) YReflectionUtils.SetMemberValue(p.Member, obj, BaseType.GetObject(p.ValueType, v));
            }
            // Runs the required and uniqueness checks over all columns after defaults are applied,
            // so a default can satisfy a required column.
            Check(m, obj, true, new string[0]);
            Dictionary<string, object> d = new Dictionary<string, object>();
            YMemberMapping auto = null;
            foreach (YMemberMapping p in m)
            {
                if (!IsCol(m, p)) continue;
                object v = Val(p, obj);
                // An {autodb} key is kept out of the column list; null values are also left out,
                // so the insert omits those columns.
                if (p.Att.IsKey && "{autodb}".Equals(p.Att.DefValue, StringComparison.OrdinalIgnoreCase)) auto = p;
                else if (v != null) d[p.MappingName] = v;
            }
            if (auto == null)
            {
                List<object> ps = new List<object>();
                Chk(dao.En(DaoUtil.getInsertStr(d, Tab(m), ps), ps.ToArray()));
            }
            else
            {
                // 数据库自增主键：由 Dao.InsertId 插入并取回新值
                dao.ClearParam();
                dao.AddParams(d);
                // The new key comes back as an int and is written onto the object, so callers see
                // it after Add.
                int id = Chk(dao.InsertId(Tab(m), auto.MappingName));
                YReflectionUtils.SetMemberValue(auto.Member, obj, BaseType.GetObject(auto.ValueType, id));
            }
            // Reached only if the insert raised no error, since Chk throws first.
            Sync(QQueryType.Add, obj, m);
        }

        /// <summary>
        /// 按主键修改；给出 fields 时只修改这些列
        /// </summary>
        public void Update(object obj, params string[] fields)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(obj.GetType());
            DaoDefaultValue.IniDefOrgValue(this, m, obj);
            Check(m, obj, false, fields);
            Dictionary<string, object> d = new Dictionary<string, object>();
            foreach (YMemberMapping p in m)
            {
                // Key columns never appear in SET, and field names match case-insensitively. Null
                // values are included, unlike in Add, so they clear the column.
                if (IsCol(m, p) && Array.IndexOf(m.Keys, p.MappingName) < 0 && Listed(fields, p.MappingName)) d[p.MappingName] = Val(p, obj);
            }
            object[] kv;
            string kw = KeyWhere(m, obj, out kv);
            List<object> ps = new List<object>();
            Chk(dao.En(DaoUtil.getUpdateStr(d, Tab(m), ps, "where " + kw, kv), ps.ToArray()));
            Sync(QQueryType.Update, obj, m);
        }

        /// <summary>
        /// 主键对应的记录存在则修改，否则新增
        /// </summary>
        public void Save(object obj)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(obj.GetType());
            DaoDefaultValue.IniDefOrgValue(this, m, obj);
            object[] kv;
            string kw = KeyWhere(m, obj, out kv);
            // The existence check uses the current key values; Update then runs with no field
            // list, so every column is written.
            if (dao.Exits(Tab(m), kw, kv)) Update(obj);
            else Add(obj);
        }

        /// <summary>
        /// 按主键删除。OTable.DelBz 为列名时只把该列置 0（软删除）；
        /// 以 ':' 开头时（":orm=表或类&amp;where=Rid={Rid}"）先删除关联表中的记录，再删除本记录
        /// </summary>
        public void Delete(object obj)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(obj.GetType());
            DaoDefaultValue.IniDefOrgValue(this, m, obj);
            object[] kv;
            string kw = KeyWhere(m, obj, out kv);
            string bz = m.Att.DelBz;
            // For ":orm=Child&where=Rid={Rid}", the where text is formatted from obj into a
            // parameterised condition and run against the table resolved by orm. bz is then
            // cleared, so the record itself is hard-deleted.
            if (!string.IsNullOrEmpty(bz) && bz.StartsWith(":"))
            {
                YDict d = new YDict(bz.Substring(1));
                string w;
                object[] ps = SelveZa.util.StringUtil.getFormatSql(d.GetStr("where"), obj, m, out w);
                Chk(dao.En("delete from " + orm(d.GetStr("orm")).Tab(m) + " where " + w, ps));
                bz = null;
            }
            if (string.IsNullOrEmpty(bz)) Chk(dao.En("delete from " + Tab(m) + " where " + kw, kv));
            else Chk(dao.En("update " + Tab(m) + " set " + bz + "=0 where " + kw, kv));
            Sync(QQueryType.Delete, obj, m);
        }
        #endregion

        #region 查询
        /// <summary>
        /// 按主键取对象；多主键时 key 为按 Keys 顺序的 object[]。没有记录返回 null
        /// </summary>
        public T Get<T>(object key)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(typeof(T));
            // A single value is wrapped in an array; with keys Id and Code, new object[] { 5, "a"
            // } gives "Id=? and Code=?".
            object[] kv = key as object[] ?? new object[] { key };
            StringBuilder w = new StringBuilder();
            for (int i = 0; i < kv.Length && i < m.Keys.Length; i++)
            {
                w.Append((i > 0 ? " and " : "") + m.Keys[i] + "=?");
            }
            return Get<T>(null, w.ToString(), kv);
        }

        /// <summary>
        /// 取第一条；where 可为条件、"where ..."、带 "order by" 或整条 select 语句
        /// </summary>
        public T Get<T>(string cols, string where, params object[] ps)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(typeof(T));
            // Queried without paging; only the first row is turned into an object.
            DataTable dt = Query(m, cols, where, ps, false);
            if (dt.Rows.Count == 0) return default(T);
            return ObjectManager.CreateObject<T>(new DataTableRead(dt, m, this));
        }

        public List<T> Fd<T>()
        {
            return Fd<T>(null, null);
        }

        /// <summary>
        /// 查询列表（含 Gdt=Dao 的子列表）。action.Param 中 ispage=1 时按 page/pagesize 分页，
        /// 未设置 notOutDataCount 时把总条数写入 Param["Page_DataCount"]
        /// </summary>
        public List<T> Fd<T>(string cols, string where, params object[] ps)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(typeof(T));
            // Unlike Get and OFd, this passes page = true, so Param can page the result and
            // receive the total count.
            return ObjectManager.CreateObject<List<T>>(new DataTableRead(Query(m, cols, where, ps, true), m, this));
        }

        /// <summary>
        /// 按类名（TypeFactory 解析）查询对象列表
        /// </summary>
        public List<object> OFd(string className, string cols, string where, object[] ps)
        {
            YMemberMappingCollection m = ObjectManager.GetMemberMappings(className);
            // The list element type is the mapping's BaseType; no paging is applied.
            return ObjectManager.CreateObjectList(new DataTableRead(Query(m, cols, where, ps, false), m, this), m.BaseType);
        }

        /// <summary>
        /// 取上级记录（主键第一列 = value，其余主键取 obj 的值）的 name 列，用于 {LevelPath:}、{Depth:}
        /// </summary>
        public object Es(YMemberMappingCollection mcoll, object obj, string name, object value)
        {
            List<object> ps = new List<object> { value };
            // For keys Id and Pid, the condition is "Id=? and Pid=?", with value first and obj's
            // Pid second.
            StringBuilder w = new StringBuilder(mcoll.Keys[0] + "=?");
            for (int i = 1; i < mcoll.Keys.Length; i++)
            {
                w.Append(" and " + mcoll.Keys[i] + "=?");
                ps.Add(Val(mcoll[mcoll.Keys[i]], obj));
            }
            return Chk(dao.Es("select " + name + " from " + Tab(mcoll.TableName) + " where " + w, ps.ToArray()));
        }

        /// <summary>
        /// 当前表 select col ... where 的第一行第一列
        /// </summary>
        public object es(string col, string where, object[] ps)
        {
            // Throws when no table was set with orm or tab; an empty where selects over the whole
            // table.
            return Chk(dao.Es("select " + col + " from " + Tab(_table) + (string.IsNullOrEmpty(where) ? "" : " where " + where), ps));
        }

        public object Max(string field)
        {
            return Max(field, null, null);
        }
        public object Max(string field, string where, object[] ps)
        {
            return es("max(" + field + ")", where, ps);
        }

        /// <summary>
        /// 当前表 field 的最大值 + 1（无记录为 1）；p 为 IDictionary&lt;string, object&gt; 时作为 列=值 条件
        /// </summary>
        public object GetNextNum(string field, object p)
        {
            List<object> ps = new List<object>();
            object v = es("max(" + field + ")", Where(p as IDictionary<string, object>, ps), ps.ToArray());
            // A max of 41 gives 42; when es returns null the result is 1. The result is a long in
            // both cases.
            return v == null ? 1L : Convert.ToInt64(v) + 1;
        }

        /// <summary>
        /// 树形编码 {Code.001}：fmt 的长度为每级位数；codes 为条件（含上级编码列 ptag），
        /// 结果为上级编码 + 本级下一编号（上级为 "0" 时只有本级），由 Dao.GetCode 生成
        /// </summary>
        public object GetNextCode(string fmt, string field, string ptag, Dictionary<string, object> codes)
        {
            List<object> ps = new List<object>();
            string w = Where(codes, ps);
            string sql = "select max(" + field + ") from " + Tab(_table) + (w == null ? "" : " where " + w);
            // codes must contain ptag, or the lookup throws; a null parent value becomes an empty
            // string. fmt's length, such as 3 for "001", is passed as the digits per level.
            return Chk(dao.GetCode(sql, fmt.Length, "" + codes[ptag], ps.ToArray()));
        }

        /// <summary>
        /// 当前表（orm/tab 指定）是否有满足条件的记录
        /// </summary>
        public bool Exits(string where, params object[] ps)
        {
            return dao.Exits(Tab(_table), where, ps);
        }
        #endregion

        public void Dispose()
        {
            // Disposing a scoped copy, or an instance built from a Dao, leaves the Dao open.
            if (own) dao.Dispose();
        }

        #region 内部
        private OrmDao Scope(string table)
        {
            // The copy shares dao and action and inherits the alias; own stays false.
            return new OrmDao(dao, action) { _tag = _tag, _table = table };
        }

        /// <summary>
        /// 表名加库别名前缀（已带前缀的不加）
        /// </summary>
        private string Tab(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new Exception("未指定操作的表！");
            // With alias "$vis", "users" becomes "$vis.users"; any name that already contains a
            // dot is left unchanged.
            return string.IsNullOrEmpty(_tag) || name.IndexOf('.') > -1 ? name : _tag + "." + name;
        }
        private string Tab(YMemberMappingCollection m)
        {
            return Tab(_table ?? m.TableName);
        }

        private T Chk<T>(T r)
        {
            // The argument is evaluated before this runs, so ErrMsg reflects the Dao call just
            // made.
            if (!string.IsNullOrEmpty(dao.ErrMsg)) throw new Exception(dao.ErrMsg);
            return r;
        }

        /// <summary>
        /// 存储的列：基础类型、Gdt=Dao（Link 来自关联表，NoDB 不存），不是子列表
        /// </summary>
        private static bool IsCol(YMemberMappingCollection m, YMemberMapping p)
        {
            // Child lists are excluded even when their Gdt is Dao.
            return p.Att.Gdt == GetDataType.Dao && !p.Ignored && !m.Childs.ContainsKey(p.MappingName) && BaseType.IsBaseType(p.ValueType);
        }

        /// <summary>
        /// 写入数据库的值，未赋值的日期 (MinValue) 作为 null
        /// </summary>
        private static object Val(YMemberMapping p, object obj)
        {
            object v = YReflectionUtils.GetMemberValue(p.Member, obj);
            // DateTime.MinValue stands for an unset date and is written as null.
            return v is DateTime && (DateTime)v == DateTime.MinValue ? null : v;
        }

        /// <summary>
        /// 需要默认值的空值：null、""、"0"、false、未赋值日期
        /// </summary>
        private static bool Empty(object v)
        {
            string s = v == null || v is DateTime && (DateTime)v == DateTime.MinValue ? "" : v.ToString();
            // 0, 0.0 and false count as empty, but decimal 0.00 gives "0.00" and does not.
            return s == "" || s == "0" || s == "False";
        }

        private static bool Listed(string[] fields, string name)
        {
            // No field list means every column is included.
            if (fields == null || fields.Length == 0) return true;
            return Array.Exists(fields, f => name.Equals(f, StringComparison.OrdinalIgnoreCase));
        }

        private static string KeyWhere(YMemberMappingCollection m, object obj, out object[] kv)
        {
            kv = new object[m.Keys.Length];
            for (int i = 0; i < kv.Length; i++)
            {
                kv[i] = Val(m[m.Keys[i]], obj);
            }
            // Values in kv follow the order of m.Keys, matching the placeholders.
            return string.Join(" and ", Array.ConvertAll(m.Keys, k => k + "=?"));
        }

        private static string Where(IDictionary<string, object> d, List<object> ps)
        {
            // Returns null when there are no conditions; parameters are appended to ps in the same
            // order as the placeholders.
            if (d == null || d.Count == 0) return null;
            StringBuilder w = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in d)
            {
                w.Append((w.Length > 0 ? " and " : "") + kv.Key + "=?");
                ps.Add(kv.Value);
            }
            return w.ToString();
        }

        /// <summary>
        /// OField.IsNull = false 的列不能为空；IsRepeat = false 的列不能与其他记录重复
        /// （Pt/PtAndOrg 级别的表只在同一平台 PtTag 内比较）
        /// </summary>
        private void Check(YMemberMappingCollection m, object obj, bool add, string[] fields)
        {
            foreach (YMemberMapping p in m)
            {
                if (!IsCol(m, p) || !Listed(fields, p.MappingName)) continue;
                object v = Val(p, obj);
                string name = string.IsNullOrEmpty(p.Att.Name) ? p.MappingName : p.Att.Name;
                // Here only null and "" count as empty, so "0" passes the required check.
                if (v == null || v.ToString() == "")
                {
                    if (!p.Att.IsNull) throw new Exception("[" + name + "]不能为空！");
                    continue;
                }
                // IsRepeat = true allows duplicates, so no lookup is made.
                if (p.Att.IsRepeat) continue;
                List<object> ps = new List<object> { v };
                string w = p.MappingName + "=?";
                string pt = m.Att.PtTag;
                if ((m.Att.Level == OrmLevel.Pt || m.Att.Level == OrmLevel.PtAndOrg) && !string.IsNullOrEmpty(pt) && m.Contains(pt))
                {
                    w += " and " + pt + "=?";
                    ps.Add(Val(m[pt], obj));
                }
                if (!add)
                {
                    object[] kv;
                    // For an update keyed on Id, the condition becomes "Code=? and not (Id=?)", so
                    // the record being saved is not counted as its own duplicate.
                    w += " and not (" + KeyWhere(m, obj, out kv) + ")";
                    ps.AddRange(kv);
                }
                if (dao.Exits(Tab(m), w, ps.ToArray()))
                    throw new Exception(string.IsNullOrEmpty(m.Att.RepeatAlert) ? "[" + name + "]已存在，请修改！" : m.Att.RepeatAlert);
            }
        }

        /// <summary>
        /// action.IsAutoWhere 且已登录时按 OTable.Level 加的机构/平台/用户条件
        /// </summary>
        private string LevelWhere(OTable t, List<object> ps)
        {
            // The parameters are appended after the caller's, matching where Query places this
            // condition.
            if (action == null || !action.IsAutoWhere || !action.IsLogin) return null;
            List<string> w = new List<string>();
            if (t.Level == OrmLevel.Org || t.Level == OrmLevel.PtAndOrg)
            {
                w.Add(t.OrgTag + "=?");
                ps.Add(action.User.OrgCode);
            }
            // Org level adds the organisation condition whether or not OrgTag is set, while the
            // platform condition also needs PtTag.
            if ((t.Level == OrmLevel.Pt || t.Level == OrmLevel.PtAndOrg) && !string.IsNullOrEmpty(t.PtTag))
            {
                w.Add(t.PtTag + "=?");
                ps.Add(SysConfigManage.CurrSid);
            }
            if (t.Level == OrmLevel.User)
            {
                w.Add(t.UserTag + "=?");
                ps.Add(action.User.UserID);
            }
            return w.Count == 0 ? null : string.Join(" and ", w);
        }

        /// <summary>
        /// 拼 select（关联列 OtherCols/OtherWhere、级别条件、OTable.Order）并执行，可分页
        /// </summary>
        private DataTable Query(YMemberMappingCollection m, string cols, string where, object[] ps, bool page)
        {
            List<object> pl = new List<object>(ps ?? new object[0]);
            string w = (where ?? "").Trim(), order = "", sql;
            // A full select runs as given: no level filter, alias, default order or linked columns
            // are added.
            if (w.StartsWith("select", StringComparison.OrdinalIgnoreCase)) sql = w;
            else
            {
                int oi = w.ToLower().IndexOf("order by");
                if (oi >= 0)
                {
                    // "where Age>? order by Name" splits into "Age>?" and " order by Name"; the
                    // table's default order applies only when none is given.
                    order = " " + w.Substring(oi);
                    w = w.Substring(0, oi).Trim();
                }
                else if (!string.IsNullOrEmpty(m.Att.Order)) order = " order by " + m.Att.Order;
                if (w.StartsWith("where ", StringComparison.OrdinalIgnoreCase)) w = w.Substring(6).Trim();
                string lw = LevelWhere(m.Att, pl);
                // The caller's condition is bracketed so that an OR inside it cannot escape the
                // level filter.
                if (lw != null) w = w.Length == 0 ? lw : "(" + w + ") and " + lw;
                string from = Tab(m);
                if (string.IsNullOrEmpty(cols)) cols = "*";
                if (!string.IsNullOrEmpty(m.OtherCols))
                {
                    from += " a" + m.OtherWhere;
                    // 建表时 Link 列也建在本表（DbTypeUtil），a.* 会带出同名空列，故只取本表存储的列
                    cols = (cols == "*" ? string.Join(",", m.Where(c => IsCol(m, c)).Select(c => "a." + c.MappingName)) : cols) + "," + m.OtherCols;
                }
                sql = "select " + cols + " from " + from + (w.Length > 0 ? " where " + w : "");
            }
            object[] pa = pl.ToArray();
            YDict p = action == null ? null : action.Param;
            // Paging happens only for Fd, and only when Param's ispage is true.
            if (!page || p == null || !p.GetBool("ispage")) return Chk(dao.Fd(sql + order, pa));
            if (!p.ContainsKey("notOutDataCount"))
                p["Page_DataCount"] = Convert.ToInt32(Chk(dao.Es("select count(1) from (" + sql + ") yt_c", pa)));
            YSqlStr ys = new YSqlStr();
            ys.Add(sql + order, pa);
            // Missing page and pagesize default to 1 and 10.
            ys.PageIndex = p.GetInt("page", 1);
            ys.PageSize = p.GetInt("pagesize", 10);
            return Chk(dao.Fd(ys));
        }

        /// <summary>
        /// 查询库 (QTABLE) 登记的表，把变动记入 QData
        /// </summary>
        private static void Sync(QQueryType t, object obj, YMemberMappingCollection m)
        {
            // Called after each successful add, update or delete.
            if (QQueryManager.IsQuery(m.TableName)) QQueryManager.Save(t, obj, m);
        }
        #endregion
    }
}
