/*
 * Builds and runs SQL for one table on top of a Dao connection object, collecting column values in
 * a parameter dictionary and optional column-to-alias pairs through chained addParam and addList
 * calls. Each operation clears the Dao's parameters, copies the collected values into it,
 * executes, then empties both dictionaries and, unless a transaction is open, disposes the Dao.
 * Short SQL fragments are completed with the table name, so a bare condition becomes a select,
 * update or delete on tableName. Begin keeps the Dao open across calls until Submit or Rollback.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;

namespace SelveZa.db
{
    /// <summary>
    /// 数据表访问类,基于参数管理
    /// </summary>
    public class TableDao:IDisposable
    {

        /// <summary>
        /// 使用一个链接字符串表示
        /// </summary>
        public String ConnStr;

        /// <summary>
        /// 数据库链接驱动
        /// </summary>
        public String ConnQd;

        /// <summary>
        /// 使用一个枚举表示
        /// </summary>
        public String Appkey="DbDefault";

        /// <summary>
        /// 该类使用的表名
        /// </summary>
        protected String tableName;

        /// <summary>
        /// 当不使用连接池设定为true的时候启用
        /// </summary>
        public Boolean isTx = false;

        /// <summary>
        /// 表名
        /// </summary>
        public String TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        /// <summary>
        /// 操作的表主键
        /// </summary>
        protected String key="id";


        /// <summary>
        /// 操作的表主键
        /// </summary>
        public String Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// 是否可以插入
        /// </summary>
        protected Boolean isAdd=true;


        /// <summary>
        /// 是否可以插入
        /// </summary>
        public Boolean IsAdd
        {
            get { return isAdd; }
            set { isAdd = value; }
        }

        /// <summary>
        /// 主操作对象，线程安全
        /// </summary>
        private Dao dao;

        /// <summary>
        /// 使用一个dao代表数据库连接
        /// </summary>
        public Dao Dao { get { return dao; } set { dao = value; } }

        /// <summary>
        /// When false, initDao leaves dao untouched, so the Dao property must then be assigned by
        /// the caller; only initTableDao(Boolean) changes this flag.
        /// </summary>
        private Boolean isInitDao = true;

        /// <summary>
        /// Column name to value, copied into the Dao as named parameters before each operation and
        /// emptied afterwards, so values must be added again for every call.
        /// </summary>
        private Dictionary<String, Object> pas;

        /// <summary>
        /// Column to alias pairs that getListSql turns into "col AS alias"; emptied after each
        /// operation like pas.
        /// </summary>
        private Dictionary<String, String> list;

        /// <summary>
        /// 是否返回ID
        /// </summary>
        public bool ruturnId = true;

        /**
         * 无参数的时候确保tableName
         * */
        public TableDao(String tableName,String key, Boolean isAdd)
        {
            this.tableName = tableName;
            this.key = key;
            this.isAdd = isAdd;
            // Object initializers run only after the constructor, so ConnStr and ConnQd are still
            // null here and the Dao built during construction always comes from Appkey.
            initTableDao();
        }

        /// <summary>
        /// 实例化当前对象的表名
        /// </summary>
        /// <param name="tableName">表名</param>
        public TableDao(String tableName)
        {
            this.tableName = tableName;
            initTableDao();
        }

        /// <summary>
        /// 实例化当前对象
        /// </summary>
        public TableDao()
        {
            initTableDao();
        }


        /// <summary>
        /// With isNdao true nothing is initialised: pas, list and dao stay null, so a derived class
        /// must call initTableDao before any parameter, list or query method.
        /// </summary>
        public TableDao(Boolean isNdao)
        {
            if (!isNdao)
                initTableDao();
        }

        /// <summary>
        /// 公共初始化方法
        /// </summary>
        protected void initTableDao()
        {
            pas = new Dictionary<string, object>();
            list = new Dictionary<string, string>();
            initDao();
        }


        /// <summary>
        /// 公共初始化方法
        /// </summary>
        protected void initTableDao(Boolean init)
        {
            pas = new Dictionary<string, object>();
            list = new Dictionary<string, string>();
            // Setting this false skips Dao creation in initDao; the Dao must then be supplied
            // through the Dao property.
            isInitDao = init;
            initDao();
        }

        /// <summary>
        /// 清空当前参数集合，但不处理链接
        /// </summary>
        public void clearParam()
        {
            pas.Clear();
        }

        /// <summary>
        /// 清空当前列集合，但不处理链接
        /// </summary>
        public void clearList()
        {
            list.Clear();
        }


        /// <summary>
        /// 设置链接appkey
        /// </summary>
        /// <param name="appkey"></param>
        /// <returns></returns>
        public TableDao setAppkey(String appkey)
        {
            Appkey = appkey;
            // Dropping the current reference makes initDao build a new Dao; it uses Appkey only
            // while ConnQd or ConnStr is null.
            dao = null;
            initDao();
            return this;
        }


        /// <summary>
        /// 输入参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public TableDao addParam(string key, object v)
        {
            // A repeated key replaces the earlier value; returning this allows chains such as
            // addParam("name", n).addParam("age", 3).
            if (!pas.ContainsKey(key))
                pas.Add(key, v);
            else
                pas[key] = v;
            return this;
        }


        public void initDao()
        {
            // Creates a Dao only when allowed and none exists yet; ConnQd and ConnStr are used
            // only when both are set, otherwise Dao(Appkey) is built.
            if (isInitDao)
            {
                if (dao == null)
                {
                    if(ConnQd!=null&&ConnStr!=null){
                        dao = new Dao(ConnQd,ConnStr);
                    }else{
                        dao = new Dao(Appkey);
                    } 
                } 
            }
        }

        public static Dao getTempDao()
        {
            // The temporary TableDao is discarded without Dispose, so the returned Dao belongs to
            // the caller, who must dispose it.
            TableDao tt = new TableDao();
            return tt.dao;
        }

        public static Dao getTempDao(String appkey)
        {
            TableDao tt = new TableDao();
            // The constructor first builds a Dao from the default Appkey; setAppkey replaces it
            // and the replacement is what gets returned.
            tt.setAppkey(appkey);
            return tt.dao;
        }


        private void QBegin()
        {
            // Removes parameters left on the Dao by an earlier call before this operation adds its
            // own.
            dao.ClearParam();
        }

        private void QEnd()
        {
            if (pas != null)
            {
                pas.Clear();
            }
            if (list != null)
            {
                list.Clear();
            }
            // isTx, set by Begin and cleared by Submit or Rollback, keeps the Dao open between
            // operations inside a transaction.
            if (!isTx)
            {
                dao.Dispose();
            }
        }

        /// <summary>
        /// 关闭dao连接
        /// </summary>
        /// <returns></returns>
        public void Close()
        {
            dao.Dispose();
        }

        /// <summary>
        /// 启动事务
        /// </summary>
        public void Begin()
        {
            // Marks the transaction open so QEnd stops disposing the Dao until Submit or Rollback.
            isTx = true;
            dao.Begin();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void Submit()
        {
            // Clearing isTx lets the next operation's QEnd dispose the Dao again; Submit itself
            // does not dispose it.
            isTx = false;
            dao.Submit();
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void Rollback()
        {
            isTx = false;
            dao.Rollback();
        }

        /// <summary>
        /// 添加表字段
        /// </summary>
        /// <param name="m"></param>
        /// <param name="bm"></param>
        /// <returns></returns>
        public TableDao addList(String m, String bm)
        {
            if (!list.ContainsKey(m))
                list.Add(m, bm);
            else
                list[m] = bm;
            return this;
        }

        /// <summary>
        /// 替换字段列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public TableDao addList(Dictionary<String, String> list)
        {
            // Stores the caller's dictionary itself rather than a copy, so the next operation's
            // QEnd empties the caller's dictionary too.
            this.list = list;
            return this;
        }


        /// <summary>
        /// 添加表字段为实体字段
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public TableDao addList(String m)
        {
            // Maps the column to itself, giving "m AS m" in the select list.
            return addList(m, m);
        }

        /// <summary>
        /// 返回一个参数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Object Value(string key)
        {
            // Returns null for unknown keys; because every operation clears pas, a value is
            // readable only until the next query or write.
            if (pas.ContainsKey(key))
                return pas[key];
            else
                return null;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public int save()
        {
            int t=-1;
            QBegin();
            foreach (String ke in pas.Keys)
            {
                // When inserting, the key column is left out so its value is not sent; the
                // comparison ignores case, so "ID" matches key "id".
                if (isAdd && ke.ToLower().Equals(key.ToLower()))
                    continue;
                dao.addParam(ke, pas[ke]);
            }
            // InsertId is used only when both ruturnId and IsAdd are true; otherwise the result of
            // Insert is returned as is.
            if (ruturnId && IsAdd)
                t =dao.InsertId(tableName, key);
            else
                t = dao.Insert(tableName);
            if (t > -1)
                addParam(key, t);
            QEnd();
            return t;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public int update(String w, params Object[] param)
        {
            int t=-1;
            w = w.Trim();
            QBegin();
            // w is trimmed first and gets "where " prepended unless DaoUtil.startContainWhere(w)
            // returns true, e.g. "id=5" becomes "where id=5".
            if (!DaoUtil.startContainWhere(w))
            {
                w = "where " + w;
            }
            foreach (String ke in pas.Keys)
            {
                // The key column is always skipped here, whatever isAdd is, so it is never passed
                // as a value to dao.Update.
                if (ke.ToLower().Equals(key.ToLower()))
                    continue;
                dao.addParam(ke, pas[ke]);
            }
            t = dao.Update(tableName, w, param);
            QEnd();
            return t;
        }


        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable find(string sql)
        {
            DataTable dt = null;
            sql = getListSql(sql);
            QBegin();
            if (pas.Count > 0)
            {
                foreach (String ke in pas.Keys)
                {
                    dao.addParam(ke, pas[ke]);
                }
            }
            dt = dao.find(sql);
            QEnd();
            return dt;
        }



        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable find(string sql, Object[] param)
        {
            DataTable dt = null;
            // This overload passes only param to the Dao; values collected with addParam are not
            // sent but are still cleared by QEnd.
            sql = getListSql(sql);
            QBegin();
            dt = dao.find(sql, param);
            QEnd();
            return dt;
        }



        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable find(string sql, int start, int maxRow)
        {
            DataTable dt = null;
            sql = getListSql(sql);
            QBegin();
            if (pas.Count > 0)
            {
                foreach (String ke in pas.Keys)
                {
                    dao.addParam(ke, pas[ke]);
                }
            }
            dt = dao.find(sql, start, maxRow);
            QEnd();
            return dt;
        }


        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable find(string sql,int start,int maxRow,Object[] param)
        {
            DataTable dt = null;
            sql = getListSql(sql);
            QBegin();
            // As with find(sql, param), collected addParam values are not sent, only cleared.
            dt = dao.find(sql,start,maxRow, param);
            QEnd();
            return dt;
        }

        /// <summary>
        /// 数据集函数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public ObjItem get(string sql)
        {
            sql = sql.Trim();
            // Expressions that DaoUtil.startContainSelect does not accept get "select " prepended,
            // e.g. "count(*) from users" becomes "select count(*) from users".
            if (!DaoUtil.startContainSelect(sql))
            {
                sql = "select " + sql;
            }
            Object obj = null;
            QBegin();
            if (pas.Count > 0)
            {
                foreach (String ke in pas.Keys)
                {
                    dao.addParam(ke, pas[ke]);
                }
            }
            // The scalar result is wrapped in ObjItem even when it is null.
            obj = dao.ExecuteScalar(sql);
            QEnd();
            return new ObjItem(obj);
        }


        /// <summary>
        /// 判断数据是否存在
        /// </summary>
        /// <returns></returns>
        public Boolean isHave()
        {
            // Matches every collected parameter by equality joined with AND, e.g. name and age
            // give "SELECT count(*)  from users WHERE  name=Pname AND age=Page " with P from
            // dao.Db.getTpf(); get() then binds the values.
            String sql = "SELECT count(*)  from " + tableName + " WHERE " + getWheSql("AND");
            return get(sql).ToInt() > 0;
        }

        /// <summary>
        /// 判断数据是否存在
        /// </summary>
        /// <returns></returns>
        public Boolean isHave(String sql)
        {
            // Any scalar that ObjItem.ToInt turns into a number above zero gives true.
            return get(sql).ToInt() > 0;
        }

        private String getWheSql(String w)
        {
            StringBuilder ww = new StringBuilder();
            foreach (String a in pas.Keys)
            {
                ww.Append(" " + a + "=" + dao.Db.getTpf() + a);
                ww.Append(" " + w);
            }
            // Removes the last separator word and keeps the space before it; with no parameters
            // the length would go negative and StringBuilder throws ArgumentOutOfRangeException,
            // so isHave() needs at least one addParam first.
            ww.Length = ww.Length - w.Length;
            return ww.ToString();
        }


        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        public Boolean del(string w, params Object[] param)
        {
            // Null or blank conditions return false without running anything, so no call here can
            // reach a delete without a condition.
            if (w == null || w.Trim().Length == 0)
                return false;
            else
            {
                // Unless w already starts with a delete statement it is wrapped: "id=5" becomes
                // "DELETE  FROM users WHERE  id=5" and "where id=5" becomes "DELETE  FROM users
                // where id=5"; w is not trimmed first.
                if (!DaoUtil.startContainDelete(w)) {
                    String sqlH="DELETE  FROM " + tableName;
                    if (!DaoUtil.startContainWhere(w))
                    {
                        w = sqlH+ " WHERE  " + w;
                    }
                    else
                    {
                        w = sqlH + " " + w;
                    }
                }
                int t = -1;
                QBegin();
                if (pas.Count > 0)
                {
                    foreach (String ke in pas.Keys)
                    {
                        dao.addParam(ke, pas[ke]);
                    }
                }
                t = dao.ExecuteNonQuery(w, param);
                QEnd();
                // True only when at least one row was affected; zero or a negative count gives
                // false.
                if (t > 0)
                    return true;
                else
                    return false;
            }

        }


        /// <summary>
        /// 进行查询
        /// </summary>
        /// <returns></returns>
        private String getListSql(String sql)
        {//判断是否只给了查询条件
            // Completes a partial query: with no aliases, a "from ..." fragment gets "select * "
            // and anything else is taken as a condition, e.g. "age>3" on users becomes "select *
            // from users where age>3".
            if (!DaoUtil.startContainSelect(sql))
            {
                if (list.Count == 0)
                {
                    if (DaoUtil.startContain(sql, "from "))
                    {
                        sql = "select * " + sql;
                    }
                    else
                    {
                        sql = "select * from " + tableName + " where " + sql;
                    }
                }
                else
                {
                    // With aliases the fragment must supply the from clause itself: list {name:n,
                    // id:id} and "from users" give "select name AS n,id AS id from users", in
                    // dictionary enumeration order.
                    StringBuilder sb = new StringBuilder();
                    sb.Append("select ");
                    foreach (String a in list.Keys)
                    {
                        sb.Append(a + " AS " + list[a].ToString());
                        sb.Append(",");
                    }
                    // Drops the trailing comma; list is non-empty on this branch, so at least one
                    // column was written.
                    sb.Length = sb.Length - 1;
                    sb.Append(" " + sql);
                    sql = sb.ToString();
                }
            }
            return sql;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            // Disposes the Dao whether or not a transaction is open.
            if (dao != null)
                dao.Dispose();
        }

        #endregion
    }
}
