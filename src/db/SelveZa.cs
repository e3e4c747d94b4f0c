/*
 * Implements one database interface for SQL Server, OleDb (Access), Oracle and SQLite. Each class
 * hands out its provider's connections, commands, parameters and data adapters. It rewrites `?`
 * markers into the dialect's parameter names and wraps a query so it returns only a page of rows.
 * Around these sit several helpers. Params is a small chainable name-to-value map, and
 * QQueryManager keeps a set of table codes loaded from the "ZnQueryDb" database and records saves
 * there. SaveDao turns marked fields into INSERT and UPDATE statements, ProParam describes one
 * stored-procedure argument, and YSqlStr collects SQL fragments together with their parameter
 * values in matching order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Microsoft.JScript;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Collections;
using System.Data.Odbc;
using Oracle.DataAccess.Client;
using System.Web.Caching;
using System.Drawing;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.Routing;
using System.Drawing.Drawing2D;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Diagnostics.Contracts;
using System.Web.Hosting;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Xml.Serialization;
using System.IO.Compression;

using System.Data.SqlClient;
using IBM.Data.DB2;
using System.Runtime.Serialization.Formatters.Binary;
using SelveZa.db.pool;
using System.ServiceModel;
using SelveZa.valdevel;
using SelveZa.orm;
using SelveZa.db;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.Data.SQLite;

namespace SelveZa.db
{
    /// <summary>
    /// 数据库操作类
    /// </summary>
    public class MsSqlDB : IDataBase
    {
        /// <summary>
        /// Static and shared by every MsSqlDB instance: while true, GetPageSql hands back the SQL
        /// untouched, so callers get the whole result instead of one page.
        /// </summary>
        public static bool unPage = false;
        public static bool isL = false;
        public static int tmp = 0;

        public DabaType DbType
        {
            get { return DabaType.Mssql; }
        }

        /// <summary>
        /// No pooling is done for SQL Server here, so DisposePool has nothing to release.
        /// </summary>
        public bool IsPool() { return false; }

        public void DisposePool() { }

        /// <summary>
        /// Each call builds a new, unopened SqlConnection that this class does not keep, so opening
        /// and disposing it is up to the caller.
        /// </summary>
        public IDbConnection getConn(string connect)
        {
            return new SqlConnection(connect);
        }

        /// <summary>
        /// A null value becomes DBNull.Value, which ADO.NET sends as SQL NULL; the same mapping is
        /// used by the other value-taking overloads of this class.
        /// </summary>
        public IDataParameter CreateParameter(string paramName, DbType paramType, object value)
        {
            SqlParameter par = new SqlParameter();
            par.ParameterName = paramName;
            par.DbType = paramType;
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            return par;
        }

        public IDataParameter CreateParameter(string paramName, object value)
        {
            SqlParameter par = new SqlParameter();
            par.ParameterName = paramName;
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            return par;
        }

        /// <summary>
        /// Only the value is filled in; ParameterName stays unset.
        /// </summary>
        public IDataParameter CreateParameter(object value)
        {
            SqlParameter par = new SqlParameter();
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            return par;
        }

        /// <summary>
        /// Sets name and type only; Value is left unset.
        /// </summary>
        public IDataParameter CreateParameter(string paramName, DbType paramType)
        {
            SqlParameter par = new SqlParameter();
            par.ParameterName = paramName;
            par.DbType = paramType;
            return par;
        }

        public IDbCommand CreateCommand()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            return cmd;
        }

        public string sqlAdjust(string sql)
        {
            string[] ss = sql.Split('?');
            StringBuilder str = new StringBuilder();
            int max = ss.Length - 1;
            for (int i = 0; i < ss.Length; i++)
            {
                if (i != max)
                {
                    str.Append(ss[i]+"@P"+i);
                }
                else
                    str.Append(ss[i]);
            }
            return str.ToString();
        }

        public string getReturnStr()
        {
            // @@identity is the last identity value generated on this session; the leading
            // "[Open]" token is returned as part of the string.
            return "[Open]select @@identity";
        }

        public bool isNameParam() { return true; }

        public string getTpf() { return "@"; }

        /// <summary>
        /// Rows are numbered from 1 and both bounds are inclusive. The query's first "select " is
        /// found case-insensitively and given a TOP limit plus a constant column temp_num_yt. The
        /// wrapper then numbers rows with row_number ordered by that constant, so the row order is
        /// whatever the inner query yields. The result carries the extra columns rn_yt and
        /// temp_num_yt.
        /// </summary>
        public string GetPageSql(string sql, int startrow, int endRow)
        {
            if (unPage) return sql;
            int ng = sql.ToLower().IndexOf("select ");
            if (ng > -1)
            {
                // Substring(ng + 6) keeps the space after "select". Example: "select a from t"
                // with endRow 40 becomes "select top  40 0 as temp_num_yt , a from t". If no
                // "select " is found, no TOP is added.
                sql = "select top  " + (endRow) + " 0 as temp_num_yt ," + sql.Substring(ng + 6);
            }
            // Lowering startrow lets the strict "rn_yt >" test include the first requested row.
            // Example: startrow 21 and endRow 40 keep rn_yt > 20 out of the top 40, which is rows
            // 21 to 40.
            startrow--;
            string tpsql = @"select * 
                from (
                select row_number()over(order by temp_num_yt) rn_yt,*from (" + sql + @")yt_tabl)yt_tablyt_tabl
                where rn_yt>" + startrow;
            return tpsql;
        }

        public IDataAdapter GetDataAdapter(IDbCommand cmd)
        {
            // The `as` cast yields null when cmd is not a SqlCommand.
            return new SqlDataAdapter(cmd as SqlCommand);
        }
        public IDataParameter CreateParameter(object value, YtDbType paramType)
        {
            SqlParameter par = new SqlParameter();
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            // Strings get a size of 500, or their length when longer. Image values are forced to the
            // Image SQL type. Other types are inferred from the value.
            if (paramType == YtDbType.String) par.Size = Math.Max(500, Convert.ToString(value).Length);
            if (paramType == YtDbType.Image) par.SqlDbType = SqlDbType.Image;
            return par;
        }
    }


    /// <summary>
    /// IDataBase over OleDb, reported as Access; no pooling, no SQL rewriting and no paging are
    /// done here.
    /// </summary>
    public class OleDB : IDataBase
    {

        public DabaType DbType
        {
            get { return DabaType.Access; }
        }

        public bool IsPool() { return false; }

        public void DisposePool() { }

        public IDbConnection getConn(string connect)
        {
            return new OleDbConnection(connect);
        }

        public IDataParameter CreateParameter(string paramName, DbType paramType, object value)
        {
            OleDbParameter par = new OleDbParameter();
            par.ParameterName = paramName;
            par.DbType = paramType;
            // A null value is handed to OleDb as DBNull.
            par.Value = value ?? DBNull.Value;
            return par;
        }

        public IDataParameter CreateParameter(string paramName, object value)
        {
            OleDbParameter par = new OleDbParameter();
            par.ParameterName = paramName;
            par.Value = value ?? DBNull.Value;
            return par;
        }

        public IDataParameter CreateParameter(object value)
        {
            OleDbParameter par = new OleDbParameter();
            par.Value = value ?? DBNull.Value;
            return par;
        }

        public IDataParameter CreateParameter(string paramName, DbType paramType)
        {
            OleDbParameter par = new OleDbParameter();
            par.ParameterName = paramName;
            par.DbType = paramType;
            return par;
        }

        public IDbCommand CreateCommand()
        {
            return new OleDbCommand();
        }

        public string sqlAdjust(string sql)
        {
            // Returned unchanged because the OleDb provider binds positional '?' markers by
            // itself, so parameters match by the order they are added, not by name.
            return sql;
        }

        public string getReturnStr()
        {
            return "[Open]select @@identity";
        }

        public bool isNameParam() { return true; }

        public string getTpf() { return "@"; }

        public string GetPageSql(string sql, int startrow, int endRow)
        {
            // No paging clause is added; the full result of the query is returned.
            return sql;
        }

        public IDataAdapter GetDataAdapter(IDbCommand cmd)
        {
            return new OleDbDataAdapter(cmd as OleDbCommand);
        }
        public IDataParameter CreateParameter(object value, YtDbType paramType)
        {
            // paramType is ignored; the value alone decides the parameter.
            return CreateParameter(value);
        }
    }

    #region Oracle数据库
    /// <summary>
    /// 数据库操作类
    /// </summary>
    public class OraSqlDB : IDataBase, ITableColums
    {
        /// <summary>
        /// 静态锁
        /// </summary>
        public static readonly object loc = new object();
        /// <summary>
        /// Static table keyed by connection, each value read as a ConnectionPool; print is the only
        /// reader here.
        /// </summary>
        private static Hashtable dbc = new Hashtable();
        private object apply = new object();
        private ConnectionPool c = null;
        /// <summary>
        /// Holds the connection most recently created by getConn on this instance; every call
        /// replaces it.
        /// </summary>
        private OracleConnection conn;

        public DabaType DbType
        {
            get { return DabaType.Oracle; }
        }
        /// <summary>
        /// Builds a text report with one block per entry in dbc: seven pool counters (real
        /// connections with and without invalid ones, available, idle real, allocated real,
        /// allocated, read-only), then a dashed separator line.
        /// </summary>
        public static string print()
        {
            StringBuilder str = new StringBuilder();
            foreach (var k in dbc.Keys)
            {
                ConnectionPool p = dbc[k] as ConnectionPool;
                str.Append("链接:" + k + "的资源情况：\n");
                str.Append("实际连接(包含失效的)：" + p.RealFormPool);
                str.Append("\n");
                str.Append("实际连接(不包含失效的)：" + p.PotentRealFormPool);
                str.Append("\n");
                str.Append("目前可以提供的连接数：" + p.SpareFormPool);
                str.Append("\n");
                str.Append("空闲的实际连接：" + p.SpareRealFormPool);
                str.Append("\n");
                str.Append("已分配的实际连接：" + p.UseRealFormPool);
                str.Append("\n");
                str.Append("已分配连接数：" + p.UseFormPool);
                str.Append("\n");
                str.Append("已分配只读连接：" + p.ReadOnlyFormPool);
                str.Append("\n");
                str.Append("----------------------------------------------------\n");
            }
            return str.ToString();
        }
        public IDbConnection getConn(string connect)
        {
            conn = new OracleConnection(connect);
            return conn;
        }

        public IDataParameter CreateParameter(string paramName, DbType paramType, object value)
        {
            OracleParameter par = new OracleParameter();
            par.ParameterName = paramName;
            par.DbType = paramType;
            if (value != null)
                par.Value = value;
            else
                par.Value = DBNull.Value;
            return par;
        }

        public IDataParameter CreateParameter(string paramName, object value)
        {
            OracleParameter par = new OracleParameter();
            par.ParameterName = paramName;
            if (value != null)
                par.Value = value;
            else
                par.Value = DBNull.Value;
            return par;
        }

        /// <summary>
        /// Unlike the named overloads of this class, a null value is left unset here instead of
        /// being mapped to DBNull.
        /// </summary>
        public IDataParameter CreateParameter(object value)
        {
            OracleParameter par = new OracleParameter();
            if (value != null)
                par.Value = value;
            return par;
        }

        public IDataParameter CreateParameter(string paramName, DbType paramType)
        {
            OracleParameter par = new OracleParameter();
            par.ParameterName = paramName;
            // DbType.Guid is taken as a request for a REF CURSOR parameter; any other DbType is
            // applied as given.
            if (paramType != System.Data.DbType.Guid)
                par.DbType = paramType;
            else
                par.OracleDbType = OracleDbType.RefCursor;
            return par;
        }

        public IDbCommand CreateCommand()
        {
            return new OracleCommand();
        }

        /// <summary>
        /// Same splitting as the SQL Server version but with Oracle's ':' prefix. Example: "id=?
        /// and n=?" becomes "id=:P0 and n=:P1".
        /// </summary>
        public string sqlAdjust(string sql)
        {
            string[] ss = sql.Split('?');
            StringBuilder str = new StringBuilder();
            int max = ss.Length - 1;
            for (int i = 0; i < ss.Length; i++)
            {
                if (i != max)
                {
                    str.Append(ss[i] + ":P" + i);
                }
                else
                    str.Append(ss[i]);
            }
            return str.ToString();
        }
        
        public string getReturnStr()
        {
            // Instead of a separate identity query, Oracle gets a RETURNING clause text that
            // carries an [id] token.
            return "returning  [id]";
        }

        public bool isNameParam() { return true; }

        public string getTpf() { return ":"; }

        /// <summary>
        /// Nested because ROWNUM is assigned as rows pass the filter, so a direct "ROWNUM &gt;= 21"
        /// never matches. The inner level caps at endRow and the outer level keeps RN from startrow
        /// on, both inclusive. Example: startrow 21 and endRow 40 give rows 21 to 40.
        /// </summary>
        public string GetPageSql(string sql, int startrow, int endRow)
        {
            return "SELECT * FROM (SELECT A.*, ROWNUM RN FROM (" + sql + ") A WHERE ROWNUM <=" + endRow + ")WHERE RN >=" + startrow;
        }

        public IDataParameter CreateParameter(object value, YtDbType paramType)
        {
            OracleParameter par = new OracleParameter();
            if (value != null)
                par.Value = value;
            else
                par.Value = DBNull.Value;
            // Data maps to a REF CURSOR and Object leaves the type to be inferred. For every other
            // YtDbType member, its numeric value becomes the parameter's Size.
            if (paramType == YtDbType.Data || paramType == YtDbType.Object) 
            {
                if (paramType == YtDbType.Data) par.OracleDbType = OracleDbType.RefCursor;
            }
            else 
                par.Size = (int)paramType;
            return par;
        }

        public bool IsPool() { return false; }

        public void DisposePool() { }

        public IDataAdapter GetDataAdapter(IDbCommand cmd)
        {
            return new OracleDataAdapter(cmd as OracleCommand);
        }



        #region ITableColums 成员

        public string GetColumnsSql(string tabname)
        {
            // Reads name, type and default of each column from user_tab_columns, which covers
            // tables of the connected schema only. Single quotes are doubled and null becomes an
            // empty name. Oracle stores unquoted names in upper case, so tabname must match the
            // stored case.
            string colonmssql = @"select COLUMN_NAME,DATA_TYPE,data_DEFAULT
                from user_tab_columns 
                where table_name ='" + (tabname ?? "").Replace("'", "''") + "'";
            return colonmssql;
        }

        #endregion

    }


    #endregion
    /// <summary>
    /// 参数构建
    /// </summary>
    public class Params
    {

        /// <summary>
        /// Map from parameter name to value; a name used twice keeps only the last value.
        /// </summary>
        private Dictionary<string, object> pas;

        private Params()
        {
            pas = new Dictionary<string, object>();
        }

        public static Params Create()
        {
            return new Params();
        }


        public Params Add(string pname,object obj)
        {
            // Overwrites any earlier value for the same name and returns this instance so calls
            // can be chained.
            pas[pname] = obj;
            return this;
        }

        public ObjItem this[string pname]
        {
            get {

                // A name that was never added throws KeyNotFoundException.
                return new ObjItem(pas[pname]);
            }
        }
    }
    /// <summary>
    /// 查询查询管理
    /// </summary>
    public class QQueryManager
    {
        /// <summary>
        /// Used as a set of lower-cased table codes (every stored value is true); filled by the
        /// static constructor and by ReLoad.
        /// </summary>
        private static readonly Dictionary<string, bool> tabdict = new Dictionary<string, bool>();

       static QQueryManager() { 
           // The static constructor runs ReLoad once, before the first use of any member of this
           // class.
           ReLoad();
       }

       /// <summary>
       /// 重新载入数据
       /// </summary>
       public static void ReLoad() { 
            // Any failure (database unreachable, QTABLE missing) is swallowed, leaving the set as
            // it was. Codes are only ever added, so a reload keeps codes that have since left
            // QTABLE.
            try
            { //重新载入
                using (Dao dao = new Dao("ZnQueryDb"))
                {
                    DataTable d = dao.Fd("select tabCode from QTABLE");
                    if (d != null)
                    {
                        foreach (DataRow dr in d.Rows)
                        {
                            tabdict[dr["tabCode"].ToString().ToLower()] = true;
                        }
                    }
                }
            }
            catch {
            
            }
       }

       /// <summary>
       /// 是否是查询库
       /// </summary>
       /// <param name="tabname"></param>
       /// <returns></returns>
       public static bool IsQuery(string tabname)
       {
           // The lookup ignores case because stored codes are lower-cased; tabname must not be
           // null.
           return tabdict.ContainsKey(tabname.ToLower());
       }

       /// <summary>
       /// 数据库保存
       /// </summary>
       /// <param name="ty"></param>
       /// <param name="obj"></param>
       /// <param name="mcoll"></param>
       public static void Save(QQueryType ty, object obj, YMemberMappingCollection mcoll)
       {
           
           // Builds two comma-separated lists in the key order of mcoll: member names, and their
           // values turned into text, so position n in one list matches position n in the other.
           // mcoll needs at least one member, since trimming the last comma from an empty builder
           // throws.
           StringBuilder v = new StringBuilder();
           StringBuilder k = new StringBuilder();
           foreach (string t in mcoll.Keys)
           {
               k.Append(t + ",");
               v.Append(YReflectionUtils.GetMemberValue(mcoll[t].Member, obj)+",");
           }
           v.Length = v.Length - 1;
           k.Length = k.Length - 1;
           using (OrmDao dao = new OrmDao("ZnQueryDb"))
           {
               int opt;
               // The operation is stored as a code: Add is 1, Update is 2, anything else is 3.
               switch (ty)
               {
                   case QQueryType.Add: opt = 1; break;
                   case QQueryType.Update: opt = 2; break;
                   default: opt = 3; break;
               }
               dao.Add(new QData() { 
               tabName=mcoll.TableName,optstatues=opt,keyvalues=v.ToString(),keyfileds=k.ToString()
               });
           }
       }
    }

    /// <summary>
    /// 
    /// 保存类工具。方便对象的保存操作
    /// </summary>
    public class SaveDao
    {
        /// <summary>
        /// Writes go through this Dao; SaveDao neither creates nor disposes it.
        /// </summary>
        private Dao dao;
        /// <summary>
        /// Dictionary supplied by the caller and written to by AddParam and AddId, so the caller's
        /// own dictionary receives those values.
        /// </summary>
        private Dictionary<string, Object> param;
        /// <summary>
        /// Ordered list of field names marked for the next Save or Update, without duplicates; both
        /// methods empty it.
        /// </summary>
        private List<string> fileds;

        /// <summary>
        /// When set through Err, replaces the default message of the exception thrown on a negative
        /// result.
        /// </summary>
        string Errmsg = null;

        public SaveDao(Dao dao, Dictionary<string, Object> param)
        {
            this.dao = dao;
            this.param = param;
            fileds = new List<string>();
        }


        /// <summary>
        /// 添加参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="obj"></param>
        public void AddParam(string key, object obj)
        {
            param[key] = obj;
        }



        public void Clear() {
            fileds.Clear();
        }


        /// <summary>
        /// 添加字段标记
        /// </summary>
        /// <param name="fi"></param>
        public SaveDao Add(params string[] fi)
        {
            // Names keep the order in which they are first added; a repeat is ignored.
            foreach (string f in fi)
            {
                if (!isHave(f))
                {
                    fileds.Add(f);
                }
            }
            return this;
        }

        /// <summary>
        /// 获取ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 添加ID
        /// </summary>
        /// <param name="s">ID字段名称</param>
        /// <param name="seq">当前数据库序列</param>
        public SaveDao AddId(string s,string seq)
        {
            // Marks the field, takes a new value from the sequence and stores it both as the
            // field's value and as Id, so a later Save returns it. Without AddId, Save returns
            // whatever Id holds, null at first.
            Add(s);
            long id = Seq(seq);
            AddParam(s, id);
            Id = id.ToString();
            return this;
        }

        /// <summary>
        /// 获取序列
        /// </summary>
        /// <param name="sequenceName"></param>
        /// <returns></returns>
        public long Seq(string sequenceName)
        {
           
            // Uses Oracle's sequence.nextval from dual; each call consumes one value even if the
            // insert later fails. A null result raises an exception naming the sequence.
            Object idobj = dao.ExecuteScalar("select "+ sequenceName + ".nextval as id from dual");
            if (idobj == null)
            {
                throw new Exception("序列【" + sequenceName + "】不存在！");
            }
            return long.Parse(idobj.ToString());
        }

        /// <summary>
        /// 自定义异常信息
        /// </summary>
        /// <param name="msg"></param>
        public SaveDao Err(string msg) {
            Errmsg = msg;
            return this;
        }

        /// <summary>
        /// Counts as empty: null, DateTime.MinValue, and any value whose text is blank after
        /// trimming. Example: 0 and false are kept, "" and "  " are skipped. Such fields are left
        /// out of the statement, so Save and Update cannot write them as empty or NULL.
        /// </summary>
        private bool IsNull(Object v)
        {
            if (v == null) return true;
            else { 
                if(v is DateTime){
                    DateTime dt = DateTime.MinValue;
                    if (dt.Equals((DateTime)v)) return true;
                }
                if(v.ToString().Trim().Length==0)return true;
                return false;
            }
        }

        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="tabName"></param>
        /// <returns></returns>
        public string Save(string tabName)
        {
            // Only marked fields that have a non-empty value in param take part; the names, '?'
            // markers and values are added in the same order. Example: fields name and age give
            // "INSERT INTO t(name,age)VALUES(?,?)" with values [name, age].
            StringBuilder k = new StringBuilder();
            StringBuilder v = new StringBuilder();
            List<Object> ol = new List<object>();
            foreach (string f in fileds)
            {
                if (param.ContainsKey(f))
                {
                    if (!IsNull(param[f]))
                    {
                        k.Append(f + ",");
                        v.Append("?,");
                        ol.Add(param[f]);
                    }
                }
            }
            if (k.Length > 0)
            {
                k.Length = k.Length - 1;
                v.Length = v.Length - 1;
            }
            string sql = string.Format("INSERT INTO {0}({1})VALUES({2})", tabName, k.ToString(), v.ToString());
            // Marks are cleared before the statement runs, so they are gone even if it throws.
            fileds.Clear();
            int res = dao.ExecuteNonQuery(sql, ol.ToArray());
            if (res < 0)
            {
                if (Errmsg == null) throw new Exception("添加失败！");
                else
                    throw new Exception(Errmsg);
            }
            
            return Id;
        }

        /// <summary>
        /// 更新操作
        /// </summary>
        /// <param name="tabName"></param>
        /// <param name="w"></param>
        /// <param name="objv"></param>
        public void Update(string tabName,string w,params string[] objv) { 
             // Builds "f=?" pairs from the marked, non-empty fields. The values in objv are
             // appended after them, so the markers in w must come after all SET markers. Example:
             // fields name and age, w "id=?" and objv "5" give "UPDATE t SET name=?,age=? WHERE
             // id=?" with values [name, age, "5"].
             StringBuilder k = new StringBuilder();
            List<Object> ol = new List<object>();
            foreach (string f in fileds)
            {
                if (param.ContainsKey(f))
                {
                    if (!IsNull(param[f]))
                    {
                        k.Append(f + "=?,");
                        ol.Add(param[f]);
                    }
                }
            }
            if (k.Length > 0)
            {
                k.Length = k.Length - 1;
            }
            foreach (object obj in objv) ol.Add(obj);
            string sql = string.Format("UPDATE {0} SET {1} WHERE {2}", tabName, k.ToString(), w);
            fileds.Clear();
            int res = dao.ExecuteNonQuery(sql, ol.ToArray());
            if (res < 0)
            {
                if (Errmsg == null) throw new Exception("添加失败！");
                else
                    throw new Exception(Errmsg);
            }
        }


        private bool isHave(string d)
        {
            // Comparison is ordinal and case-sensitive, so "Name" and "name" count as two fields.
            foreach (string s in fileds) if (s.Equals(d)) return true;
            return false;
        }

    }


    /// <summary>
    ///  定义属性类型时会用到
    /// </summary>
    public class ProParam
    {
        /// <summary>
        /// 当有in 输入和输出时，输入放到value里，输出就放到value1里
        /// </summary>
        public Object Value { set; get; }

        /// <summary>
        /// 当有in 输入和输出时，输入放到value里，输出就放到value1里
        /// </summary>
        public Object Value1 { set; get; }

        /// <summary>
        /// 数据的类型
        /// </summary>
        public YtDbType DbType { set; get; }

        /// <summary>
        /// 用来标志传递参数的方向
        /// 只针对Oracle数据库
        /// </summary>
        public ParameterDirection Direction { set; get; }

        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// Direction defaults to Input; a string value is typed String and anything else, null
        /// included, is typed Object.
        /// </summary>
        public ProParam(Object v)
        {
            Value = v;
            Direction = ParameterDirection.Input;
            if (v != null && v is string)
            {
                DbType = YtDbType.String;
            }
            else {
                DbType = YtDbType.Object;
            }
        }

        public ProParam(Object v,YtDbType dbType)
        {
            Value = v;
            Direction = ParameterDirection.Input;
            DbType = dbType;
        }
        /// <summary>
        /// Direction is taken as given, so output and return parameters need this or the next
        /// constructor.
        /// </summary>
        public ProParam(Object v, YtDbType dbType,ParameterDirection sdirection)
        {
            Value = v;
            Direction = sdirection;
            DbType = dbType;
        }

        public ProParam(Object v, ParameterDirection sdirection)
        {
            Value = v;
            Direction = sdirection;
            if (v != null && v is string)
            {
                DbType = YtDbType.String;
            }
            else {
                DbType = YtDbType.Object;
            }
        }

    }

    /// <summary>
    /// IDataBase over SQLite that can also create the database file on first use; no pooling is
    /// done.
    /// </summary>
    public class SQLiteDB:IDataBase
    {
        /// <summary>
        /// The used to created database
        /// </summary>
        /// <param name="dbPath">the db path</param>
        static void CreateDB(string dbPath)
        {
            //empty database
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath))
            {
                // Opening a connection on a missing file creates it. The table is created and
                // dropped only so that schema data is written to the new file.
                connection.Open();
                using (var command = new SQLiteCommand(connection))
                {
                    command.CommandText = "CREATE TABLE Demo(id integer NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE)";
                    command.ExecuteNonQuery();

                    command.CommandText = "DROP TABLE Demo";
                    command.ExecuteNonQuery();
                }
            }
        }

        public DabaType DbType
        {
            get { return DabaType.Sqlite; }
        }

     

     /// <summary>
     /// Static record of file paths already checked; a path's existence is tested once per process,
     /// so a file deleted afterwards is not re-created.
     /// </summary>
     private static Dictionary<string, bool> isR = new Dictionary<string, bool>();

        public IDbConnection getConn(string connect)
        {
            // A value with no ':' and no DataDirectory is a file path: a relative one is taken
            // under the application base directory ("db\\a.db" becomes BaseDirectory +
            // "db\\a.db"), an absolute one (no drive letter, e.g. "/data/a.db") as it is.
            if (connect.IndexOf(":") < 0&&!connect.Contains("DataDirectory"))
            {
                string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, connect);
          
                if (!isR.ContainsKey(dbPath))
                {
                   if(!File.Exists(dbPath)){
                       CreateDB(dbPath);
                   }
                   isR[dbPath] = true;
                }
                
                connect = dbPath;
            }
            // A value containing ':' or DataDirectory skips the check above and is used as-is
            // after "Data Source=".
            return new SQLiteConnection("Data Source=" + connect);
        }

        /// <summary>
        /// 强类型创建参数操作。需要手动的进行类型选择
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="paramType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public IDataParameter CreateParameter(string paramName, DbType paramType, object value)
        {
            SQLiteParameter par = new SQLiteParameter();
            par.ParameterName = paramName;
            par.DbType = paramType;
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            return par;
        }

        /// <summary>
        /// 没有强制指定参数类型
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public IDataParameter CreateParameter(string paramName, object value)
        {
            SQLiteParameter par = new SQLiteParameter();
            par.ParameterName = paramName;
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            return par;
        }

        public IDataParameter CreateParameter(object value)
        {
            SQLiteParameter par = new SQLiteParameter();
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            return par;
        }

        public IDataParameter CreateParameter(string paramName, DbType paramType)
        {
            SQLiteParameter par = new SQLiteParameter();
            par.ParameterName = paramName;
            par.DbType = paramType;
            return par;
        }

        public IDbCommand CreateCommand()
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandType = CommandType.Text;
            return cmd;
        }

        /// <summary>
        /// 将sql 的？参数转换成对方数据库的参数样式。这个方法最好由用户自己实现。性能会比较好
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string sqlAdjust(string sql)
        {
            // Same '@P' numbering as the SQL Server version. Example: "x=?" becomes "x=@P0".
            string[] ss = sql.Split('?');
            StringBuilder str = new StringBuilder();
            int max = ss.Length - 1;
            for (int i = 0; i < ss.Length; i++)
            {
                if (i != max)
                {
                    str.Append(ss[i] + "@P" + i);
                }
                else
                    str.Append(ss[i]);
            }
            return str.ToString();


        }

        /// <summary>
        /// 通过插入的方式获取最新插入的ID
        /// </summary>
        /// <returns></returns>
        public string getReturnStr()
        {
            // last_insert_rowid() gives the rowid of the last row inserted on the same connection.
            return "[Open]select LAST_INSERT_ROWID() ";
        }

        /// <summary>
        /// 判断数据库是否使用的参数名称
        /// </summary>
        /// <returns></returns>
        public bool isNameParam() { return true; }

        /// <summary>
        /// 返回参数前导符,如sqlserver 前导符是@
        /// </summary>
        /// <returns></returns>
        public string getTpf() { return "@"; }

        /// <summary>
        /// 获取翻页sql
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="startrow">开始行</param>
        /// <param name="endRow">结束行</param>
        /// <returns></returns>
        public string GetPageSql(string sql, int startrow, int endRow)
        {
            // Converts inclusive 1-based bounds into LIMIT and OFFSET. Example: startrow 21 and
            // endRow 40 give "limit 20 offset 20", which is rows 21 to 40.
            return sql + "  limit " + (endRow - startrow + 1) + " offset " + (startrow - 1);
        }

        public IDataAdapter GetDataAdapter(IDbCommand cmd)
        {
            return new SQLiteDataAdapter(cmd as SQLiteCommand);
        }


        public static bool unPage = false;
        public static bool isL = false;
        public static int tmp = 0;



        public IDataParameter CreateParameter(object value, YtDbType paramType)
        {
            SQLiteParameter par = new SQLiteParameter();
            if (value == null) par.Value = DBNull.Value;
            else
                par.Value = value;
            // Strings get a fixed Size of 500; for every other type the size is left alone.
            if (paramType == YtDbType.String) par.Size = 500;
            return par;
        }

        public bool IsPool() { return false; }

        public void DisposePool() { }
    }

    /// <summary>
    /// 动态可变的sql存储类。可以用于构建sql时避免字符相加操作
    /// </summary>
    public class YSqlStr
    {

        /// <summary>
        /// SQL text gathered so far; every fragment is prefixed by a space.
        /// </summary>
        private StringBuilder str;
        /// <summary>
        /// Values for the '?' markers, kept in the order they were added so they line up with the
        /// markers in str.
        /// </summary>
        private List<object> param;

        public int PageIndex = 0;
        public int PageSize = 20;
        public int StartRow = 0;
        public int EndRow = 0;

        public YSqlStr()
        {
            str = new StringBuilder();
            param = new List<object>();
        }

        /// <summary>
        /// 原始构造
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public YSqlStr Add(string s)
        {
            // Null or empty text is ignored, so no stray space is added.
            if (!string.IsNullOrEmpty(s)) str.Append(" " + s);
            return this;
        }

        /// <summary>
        /// 添加SQL
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public YSqlStr Add(string s, params object[] args)
        {
            if (!string.IsNullOrEmpty(s)) str.Append(" " + s);
            // The values are added even when s is empty. A call like Add("a=?", null) binds null
            // to the whole args array, which adds no value; a single null value needs new object[]
            // { null }.
            if (args != null) param.AddRange(args);
            return this;
        }

        /// <summary>
        /// 获取原始sql
        /// </summary>
        public string Sql
        {
            get
            {
                // A trailing space lets callers append text directly; with no text the result is
                // "".
                if (str.Length > 0) return str.ToString() + " ";
                else return "";
            }
        }

        /// <summary>
        /// 获取原始的count查询
        /// </summary>
        public string CountSql
        {
            get
            {
                // The SQL must contain " FROM" (any case), or Substring throws. Everything from
                // the first " FROM" on is kept. Example: " select a from t order by a " becomes
                // "select count(1) as cn from t  ".
                string str = this.Sql;
                // A closing " ORDER BY" (not one inside brackets) is dropped, as SQL Server takes no
                // ORDER BY in an aggregate query.
                int o = str.ToUpper().LastIndexOf(" ORDER BY ");
                if (o > -1 && str.Substring(o).Split('(').Length == str.Substring(o).Split(')').Length) str = str.Substring(0, o) + " ";
                return "select count(1) as cn " + str.Substring(str.ToUpper().IndexOf(" FROM"));
            }
        }

        /// <summary>
        /// 修剪开头的AND OR 算子
        /// </summary>
        public string WSql
        {
            get
            {
                // Strips one leading "or " or "and " (any case) so collected conditions can start
                // with a joiner. Example: " and a=? " becomes "a=?". "order" does not match
                // because a space is required. Text without a joiner is returned untouched, with
                // its leading space.
                string str = Sql;
                str = str.Trim().ToLower();
                if (str.IndexOf("or ") == 0 || str.IndexOf("and ") == 0)
                {
                    int ix = str.IndexOf("or ");
                    if (ix == 0) return Sql.Trim().Substring(3);
                    else
                        return Sql.Trim().Substring(4);
                }
                else return Sql;
            }
        }

        /// <summary>
        /// 获取原始参数
        /// </summary>
        public Object[] Param
        {
            get
            {
                return param.ToArray();
            }
        }

        /// <summary>
        /// 替换最后一个参数。
        /// </summary>
        /// <param name="obj"></param>
        public void ReplaceLastParam(object obj)
        {
            // Throws ArgumentOutOfRangeException when no value has been added.
            param[param.Count - 1] = obj;
        }

        /// <summary>
        /// 获取打印用参数
        /// </summary>
        public string ParamStr
        {
            get
            {
                // Null values print as NULL. Example: [1, null] gives " 1,NULL". With no values,
                // the start " " is cut away and "" is returned.
                StringBuilder str = new StringBuilder(" ");
                foreach (Object o in param)
                {
                    if (o != null) str.Append(o.ToString() + ",");
                    else
                    {
                        str.Append("NULL,");
                    }
                }
                str.Length = str.Length - 1;
                return str.ToString();
            }
        }
        /// <summary>
        ///  这个方法不建议大家使用。会扰乱参数的顺序！请使用替换方法
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public YSqlStr removeLast(int i)
        {
            // Only text is cut, never values; an i larger than the current length throws.
            str.Length = str.Length - i;
            return this;
        }

        public int Length
        {
            get
            {
                if (str != null) return str.Length;
                else
                    return 0;
            }
            // Setting a smaller length cuts the SQL text; a larger one pads it with '\0'
            // characters, as StringBuilder does.
            set
            {
                if (str != null)
                {
                    str.Length = value;
                }
            }
        }

    }
}
