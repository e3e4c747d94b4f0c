/*
 * Wraps one connection and one reusable command from an IDataBase dialect, chosen either directly
 * or through DbFactory from configuration, and runs SQL text, stored procedures and paged queries
 * through them. Each execute method follows the same path: format rewrites "$key." prefixes from
 * the static uconn map; iniExecute opens the connection, rebuilds the command, attaches the
 * current transaction and any parameters queued with addParam; the statement runs; and end()
 * clears the queue in finally. Statement errors are caught, stored in ErrMsg and CommandMsg and
 * logged, and the caller gets null, -1 or an empty table instead of an exception. Begin must come
 * before Submit or Rollback, and Dispose releases the connection, which Open can replace later.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Data;
using SelveZa.util;
using System.Data.Common;
using SelveZa.log;
using System.Data.SqlClient;
using System.Collections;
using System.Threading;


using System.Data.OleDb;
using System.Data.Odbc;

using Devart.Data.Oracle;
using SelveZa.valdevel;
using System.Web;

namespace SelveZa.db
{
    public class Dao : IDisposable
    {
        /// <summary>
        /// Dialect object that supplies connections, commands, parameters and SQL rewriting; stays
        /// null when the class name is empty or the bool constructor is used.
        /// </summary>
        private IDataBase db;
        public String connStr;
        public String className;
        /// <summary>
        /// Static switch shared by every instance: when true, successful calls also log their SQL
        /// with getFmtSql.
        /// </summary>
        public static Boolean isOutSql = false;
        private IDbConnection conn;
        // set by Dispose: a disposed SQLiteConnection cannot be opened again (even its State throws), so Open takes a new one
        private bool connDisposed;
        /// <summary>
        /// Parameters queued by addParam or AddParams. InitParam copies them into the next command
        /// and end() clears them, so each queue serves exactly one execute call.
        /// </summary>
        private IList<IDataParameter> pas;
        /// <summary>
        /// Reused slot: iniExecute clears and disposes the previous command before creating a new
        /// one on every call.
        /// </summary>
        private IDbCommand cmd;
        private string _appkey;

        public IDataBase Db
        {
            get { return db; }
        }

        public string ErrMsg { get; set; }
        public string CommandMsg { get; set; }

        /// <summary>
        /// Counts initConfig attempts for this instance and is never reset, so the retry budget
        /// covers all lookups together.
        /// </summary>
        int InitCount = 0;
        /// <summary>
        /// Set by Begin and cleared by Submit or Rollback; while it is set, iniExecute enlists
        /// every new command in it.
        /// </summary>
        IDbTransaction tx = null;
        /// <summary>
        /// Static map from key to replacement prefix, built once per process from the UserDbConfig
        /// setting and read by format.
        /// </summary>
        public static Hashtable uconn = null;

        /// <summary>
        /// The connection is created here but not opened; each execute call opens it through Open.
        /// </summary>
        public Dao(IDataBase db, String connStr)
        {
            this.db = db;
            this.connStr = connStr;

            conn = db.getConn(connStr);
            iuconn();

        }

        public IDbConnection GetConn() { return conn; }

        /// <summary>
        /// 初始化数据用户映射
        /// </summary>
        void iuconn()
        {
            // Parses "key:value;key:value". For example "a:x;b:y" gives uconn["a"]="x" and
            // uconn["b"]="y". An empty setting leaves an empty map, so the check does not run
            // again.
            if (uconn == null)
            {
                string userdbs = StringUtil.AppStr("UserDbConfig");
                uconn = new Hashtable();
                if (!string.IsNullOrEmpty(userdbs))
                {
                    string[] us = userdbs.Split(';');
                    lock (uconn.SyncRoot)
                    {
                        foreach (string up in us)
                        {
                            string[] upc = up.Split(':');
                            uconn[upc[0]] = upc[1];
                        }
                    }
                }
            }
        
        }

        /// <summary>
        /// Resolves the dialect by class name through DbFactory. With an empty class name, db and
        /// conn stay null.
        /// </summary>
        public Dao(String className, String connStr)
        {
            iuconn();
            this.className = className;
            this.connStr = connStr;
            initDao();
        }

        /// <summary>
        /// Reads the dialect class name from the setting named appkey and the connection string
        /// from appkey + "_Conn".
        /// </summary>
        public Dao(string appkey)
        {
            iuconn();
            initConfig(appkey);
            initDao();
        }
        /// <summary>
        /// Performs no setup: db, conn and connStr stay null, and this constructor does not load
        /// uconn.
        /// </summary>
        public Dao(bool j)
        {

        }
        public Dao()
        {
            iuconn();
                initConfig("DbDefault");
                initDao();
        }

        /// <summary>
        /// Returns the configuration key passed to initConfig, not the connection string; null for
        /// instances built without one.
        /// </summary>
        public string DbConn { get { return _appkey; } }


        void initConfig(string appkey)
        {
            // Retries until both settings are present: after each miss it sleeps 100 ms and calls
            // itself again. Because InitCount increments first, the tenth call that still misses
            // sees InitCount 10 and throws, so there are at most 10 lookups and about 900 ms of
            // waiting.
            InitCount++;
            _appkey = appkey;
            className = SysConfigManage.AppConfig(appkey);
            connStr = SysConfigManage.AppConfig(appkey + "_Conn");
            if (className == null || connStr == null)
            {
                if (InitCount < 10)
                {
                    Thread.Sleep(100);
                    initConfig(appkey);
                }
                else
                {
                    throw new Exception("没有获取数据库" + appkey + "相关的配置信息！");
                }

            }

        }
        private void initDao()
        {
            if (!string.IsNullOrEmpty(className))
            {
                this.db = DbFactory.getDataBase(className);
                if (db == null)
                {
                    // DbFactory returning null for the class name ends construction with this
                    // exception.
                    throw new Exception(className + "不能实例化！");
                }
                conn = db.getConn(connStr);
            }
        }


        #region 事务

        public bool IsTx { get { return tx != null; } }
        /// <summary>
        /// Opens first because BeginTransaction needs an open connection. Executes that follow are
        /// enlisted through iniExecute until Submit or Rollback.
        /// </summary>
        public void Begin()
        {
            Open();
            tx = conn.BeginTransaction();

        }

        public void Submit()
        {
            if (tx != null)
                tx.Commit();
            // Cleared even when no transaction existed, so IsTx reads false afterwards.
            tx = null;
        }
        public void Rollback()
        {
            if (tx != null)
            {
                tx.Rollback();
            }
            tx = null;
        }

        #endregion

        #region 连接，关闭

        public void Open()
        {
            // Replaces a null connection or one released by Dispose with a fresh one from the
            // dialect.
            if (conn == null || connDisposed)
            {
                conn = db.getConn(connStr);
                connDisposed = false;
            }
            // For pooled dialects Open does nothing more, and the connection is not opened here.
            if (this.db.IsPool())
            {
           
            }
            else
            {

                if (conn.State == ConnectionState.Closed)
                {
                    try
                    {
                        // On failure the connection is closed and disposed, the dialect's pool is
                        // discarded, and one new connection is tried. Errors during that cleanup
                        // are swallowed.
                        conn.Open();
                    }
                    catch (Exception e)
                    {
                        GC.Collect();
                        if (conn != null)
                        {

                            try
                            {
                                conn.Close();
                                conn.Dispose();
                            }
                            catch
                            {
                            }
                            finally
                            {
                                db.DisposePool();
                            }
                        }

                        conn = db.getConn(connStr);
                        Log.WriteLogs(e);
                        Log.WriteLogs(new Exception(connStr));

                        // Second attempt, outside any try: if it fails, the exception leaves Open.
                        // Execute methods call iniExecute before their own try, so connection
                        // failures reach their callers rather than ErrMsg.
                        conn.Open();

                        // Reached only when the retry succeeded, so this entry records a recovered
                        // failure.
                        Log.write("DB", e.Message);
                    }
                }
            }
        }

      
        public void Dispose()
        {
            // Does nothing when no dialect was set. Pooled dialects only discard the pool;
            // otherwise Close and Dispose are tried separately, so a failing Close still lets
            // Dispose run. The transaction field is not touched.
            if (db == null)
            {
           
            }
            else
                if (this.db.IsPool())
                {
                    this.db.DisposePool();
                    
                }
                else if (conn != null)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch (Exception e)
                    {
                        Log.write("Close", e.Message);
                        Log.WriteLogs(e.Message, "dao", MsgLevel.Error);

                    }

                    try
                    {
                        conn.Dispose();
                        connDisposed = true;
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLogs(ex.Message, "dao", MsgLevel.Error);
                    }
                }
        }

        #endregion

        #region 参数
        /// <summary>
        /// Each dictionary key becomes a parameter name through addParam, so the dialect's prefix
        /// is added to every key.
        /// </summary>
        public void AddParams(Dictionary<String, Object> pas)
        {
            foreach (String key in pas.Keys)
            {
                this.addParam(key, pas[key]);
            }

        }

        public Dao addParam(String name, Object value)
        {
            if (pas == null)
            {
                pas = new List<IDataParameter>();
            }

            // The name gets the prefix from db.getTpf(). The method returns this so calls can be
            // chained before Insert or Update.
            pas.Add(this.db.CreateParameter(db.getTpf() + name, value));
            return this as Dao;
        }


        public Dao addParam(String name, DbType type, Object value)
        {
            if (pas == null)
            {
                pas = new List<IDataParameter>();
            }

            pas.Add(this.db.CreateParameter(db.getTpf() + name, type, value));
            return this as Dao;
        }


        public void ClearParam()
        {
            if (pas != null)
                pas.Clear();
        }

        /// <summary>
        /// Returns DbType.String for any value, whatever its runtime type.
        /// </summary>
        private DbType getType(Object value)
        {
            return DbType.String;
        }
        #endregion

        #region 执行
        void iniExecute()
        {
            // ErrMsg is reset so that after the call it describes only this execution.
            ErrMsg = null;
            Open();

            if (cmd != null)
            {
                // Detaches the previous command's parameters before disposing it; a fresh command
                // is built for every call.
                cmd.Parameters.Clear();
                cmd.Dispose();
            }

            cmd = db.CreateCommand();
            // A CommandTimeout of 0 or less keeps the provider's default.
            if (CommandTimeout > 0)
                cmd.CommandTimeout = CommandTimeout;

            cmd.Connection = conn;
            if (tx != null)
                cmd.Transaction = tx;
            // Queued parameters go in first; positional values added later by setParamsCmd follow
            // them in cmd.Parameters.
            InitParam();
        }

        void InitParam()
        {
            if (pas != null && pas.Count > 0)
            {
                foreach (IDataParameter p in pas)
                {
                    cmd.Parameters.Add(p);
                }
            }
        }

        void end()
        {

            // Only the queue is cleared; the command keeps its parameters until the next
            // iniExecute disposes it.
            if (pas != null)
            {
                pas.Clear();
            }

        }


        string format(string SelectStr)
        {
            // Rewriting runs only when the text contains '$'. With uconn["u1"]="S1", "select *
            // from $u1.T" becomes "select * from S1.T"; "$u1" without a trailing dot is left
            // unchanged.
            if (SelectStr.IndexOf('$') > -1)
            {
                foreach (string k in uconn.Keys)
                {
                    SelectStr = SelectStr.Replace("$" + k + ".", uconn[k] + ".");
                }
            }
            return SelectStr;
        }

 
        /// <summary>
        /// Returns null when there is no row, when the value is DBNull, and when the statement
        /// fails; only ErrMsg tells these cases apart.
        /// </summary>
        public Object ExecuteScalar(String SelectStr)
        {
            SelectStr = format(SelectStr);
            iniExecute();
            cmd.CommandText = db.sqlAdjust(SelectStr);
            try
            {
                if (isOutSql)
                {
                    CommandMsg = getFmtSql(SelectStr, null);
                    Log.write("DB", CommandMsg);

                }

                object o = cmd.ExecuteScalar();
                if (o == null || Convert.IsDBNull(o)) return null;
                return o;
            }
            catch (Exception msg)
            {
                CommandMsg = getFmtSql(SelectStr, null);
                ErrMsg = msg.Message;
                Log.write("DB", CommandMsg, msg);
                return null;
            }
            finally
            {
                end();
            }
        }

        /// <summary>
        /// 执行第一行第一列
        /// </summary>
        public Object Es(String SelectStr)
        {
            return ExecuteScalar(SelectStr);
        }
        public object Es(string SelectStr, params object[] param) { return ExecuteScalar(SelectStr, param); }

        public Object ExecuteScalar(String SelectStr, object[] param)
        {
            SelectStr = format(SelectStr);
            iniExecute();
            // The placeholder count comes from the formatted text, before sqlAdjust, and tells
            // setParamsCmd how many values to bind.
            int paramnum = DaoUtil.getParamNum(SelectStr);
            cmd.CommandText = db.sqlAdjust(SelectStr);
            try
            {
                if (isOutSql)
                {
                    CommandMsg = getFmtSql(SelectStr, param);
                    Log.write("DB", CommandMsg);

                }
                setParamsCmd(param, paramnum);

                Object o = cmd.ExecuteScalar();
                if (o == null || Convert.IsDBNull(o)) return null;
                return o;

            }
            catch (Exception msg)
            {
                CommandMsg = getFmtSql(SelectStr, null);
                ErrMsg = msg.Message;
                Log.write("DB", CommandMsg, msg);
                return null;
            }
            finally
            {
                end();
            }

        }

        /// <summary>
        /// Expects sql to return the highest existing code as a string; any other result type makes
        /// the cast throw. With supcode "0", l 3 and result "007", the code is 7+1 padded to "008".
        /// With supcode "01" and result "01007", the part after the prefix gives "01008". With no
        /// row the code is "001" or "01001". A failed query also returns null and so is handled
        /// like no row.
        /// </summary>
        public String GetCode(String sql, int l, string supcode, params Object[] param)
        {
            string code = (string)ExecuteScalar(sql, param);
            int codeStartIndex = 1;
            
            if (code != null)
            {

                if ("0".Equals(supcode))
                    return getCode(int.Parse(code) + 1, l);
                else
                    return supcode + getCode(int.Parse(code.Substring(supcode.Length)) + 1, l);
            }
            else
            {
               
                if ("0".Equals(supcode))
                    return getCode(codeStartIndex, l);
                else
                    return supcode + getCode(1, l);
            }


        }

        /// <summary>
        /// Left-pads i with zeros to l digits, for example i 8 and l 3 give "008"; throws once i
        /// has more than l digits, for example 1000 with l 3.
        /// </summary>
        String getCode(int i, int l)
        {
            if (i.ToString().Length > l)
            {
                throw new Exception("已达最大编码！");
            }
            string value = i + "";
            if (value.Length == l) return value;
            int vl = value.Length;
            for (int j = 0; j < l - vl; j++)
            {
                value = "0" + value;
            }
            return value;

        }

        /// <summary>
        /// Returns the affected-row count, or -1 when the statement throws. After success,
        /// DataVisContrl.SaveDataVis receives the formatted text, before sqlAdjust.
        /// </summary>
        public int ExecuteNonQuery(String SelectStr)
        {
            SelectStr = format(SelectStr);
            iniExecute();
            cmd.CommandText = db.sqlAdjust(SelectStr);
            try
            {
                if (isOutSql)
                {
                    CommandMsg = getFmtSql(SelectStr, null);
                    Log.write("DB", CommandMsg);

                }
                int ret=cmd.ExecuteNonQuery();
                DataVisContrl.SaveDataVis(SelectStr);
                return ret;
            }
            catch (Exception msg)
            {
                // Logs the adjusted command text without parameter values.
                CommandMsg = cmd.CommandText;
                ErrMsg = msg.Message;
                Log.write("DB", cmd.CommandText, msg);
                return -1;
            }
            finally
            {
                end();
            }
        }

        public int En(string SelectStr) { return ExecuteNonQuery(SelectStr); }
        public int En(string SelectStr, params object[] param) { return ExecuteNonQuery(SelectStr, param); }

        public int ExecuteNonQuery(String SelectStr, object[] param)
        {
            SelectStr = format(SelectStr);
            iniExecute();
            int paramnum = DaoUtil.getParamNum(SelectStr);
            cmd.CommandText = db.sqlAdjust(SelectStr);
            try
            {
                if (isOutSql)
                {
                    CommandMsg = getFmtSql(SelectStr, param);
                    Log.write("DB", CommandMsg);
                    
                }
                setParamsCmd(param, paramnum);

                int ret= cmd.ExecuteNonQuery();
                DataVisContrl.SaveDataVis(SelectStr);
                return ret;
                
            }
            catch (Exception msg)
            {
                // On failure the logged text has the values substituted, so the failing call can
                // be reproduced from the log.
                CommandMsg = getFmtSql(SelectStr, param);
                ErrMsg = msg.Message;
                Log.write("DB", CommandMsg, msg);
                return -1;
            }
            finally
            {
                end();
            }

        }


        /// <summary>
        /// Runs a stored procedure. ProParam entries of type Return are not bound; they, or any
        /// Data entry, switch the call to DataSet mode. It returns 0 on success, -1 when execution
        /// throws, and the error is kept only in ErrMsg.
        /// </summary>
        public int ExeProcedure(string proName, params ProParam[] param)
        {
            proName = format(proName);
            int ret = -1;
            iniExecute();
            cmd.CommandText = proName;
            cmd.CommandType = CommandType.StoredProcedure;
            bool useDs = false;
            try
            {
                if (param != null)
                {
                    foreach (ProParam p in param)
                    {
                        if (p.DbType != YtDbType.Return)
                        {
                            // Parameters are created from value and type only; the name is
                            // overridden just below when it contains "@".
                            IDataParameter ip = db.CreateParameter(p.Value, p.DbType);
                            
                            {
                                ip.Direction = p.Direction;
                                if (p.Name != null && p.Name.IndexOf("@") > -1)
                                    ip.ParameterName = p.Name;
                                cmd.Parameters.Add(ip);
                            }
                            
                            
                            if (!useDs)
                            {
                                if (p.DbType == YtDbType.Data)
                                    useDs = true;
                            }
                        }
                        else
                        {
                            useDs = true;
                        }
                    }
                }

                DataSet ds = null;

                if (useDs)
                {

                    // In DataSet mode an adapter fills every result set; a Return entry in
                    // position 0 receives the first table in Value and the second in Value1 when
                    // there is one.
                    IDataAdapter da = db.GetDataAdapter(cmd);
                    ds = new DataSet();
                    da.Fill(ds);
                    ret = 0;

                    if (param != null && param.Length > 0 && param[0].DbType == YtDbType.Return)
                    {
                        param[0].Value = ds.Tables[0];
                        if (ds.Tables.Count > 1)
                        {
                            param[0].Value1 = (object)ds.Tables[1];
                        }
                    }


                    
                }
                else
                {
                    ret = cmd.ExecuteNonQuery();
                    // Negative counts, which providers report when no row count applies, are
                    // reported as 0.
                    if (ret < 0) ret = 0;
                }
                

                // i tracks positions in cmd.Parameters and counts only bound entries, so Return
                // entries do not shift it. This assumes no parameters were queued with addParam,
                // since InitParam placed those first.
                int i = 0;
                int dsi = 0;
                if (param != null)
                {
                    foreach (ProParam p in param)
                    {

                        if (p.DbType != YtDbType.Return)
                        {
                            // Scalar output values are read back from the command; Data outputs
                            // take the filled tables in order through dsi.
                            if (p.Direction == ParameterDirection.Output && p.DbType != YtDbType.Data)
                            {
                                p.Value = (cmd.Parameters[i] as IDataParameter).Value;
                            }
                            else if (p.Direction == ParameterDirection.Output && p.DbType == YtDbType.Data)
                            {
                                if (ds != null)
                                {
                                    p.Value = (Object)ds.Tables[dsi];
                                    dsi++;
                                }
                            }

                            i++;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                ErrMsg = e.Message;
            }
            finally
            {
                end();
            }

            // Builds a log line such as name('v1','v2') from the values after the call, so outputs
            // appear with their returned values; the trailing comma is removed.
            StringBuilder sb = new StringBuilder();
            if (param != null)
            {
                foreach (ProParam p in param)
                { sb.Append("'" + p.Value+"',"); }
            }
            if (sb.Length > 0)
                sb.Length = sb.Length - 1;
            CommandMsg = proName + "(" + sb.ToString() + ")";
            Log.write("DB", CommandMsg);

            return ret;
        }

        #endregion


        #region  查询

        /// <summary>
        /// 查询
        /// </summary>
        public DataTable find(String SelectStr)
        {
            SelectStr = format(SelectStr);
            iniExecute();
            cmd.CommandText = db.sqlAdjust(SelectStr);
            // The result table is named "row". On failure it comes back empty, and ErrMsg holds
            // the reason.
            DataTable dt = new DataTable("row");
            try
            {
                if (isOutSql)
                {
                    CommandMsg = getFmtSql(SelectStr, null);
                    Log.write("DB", CommandMsg);

                }
                using (System.Data.IDataReader idr = cmd.ExecuteReader())
                {
                    dt.Load(idr);
                    idr.Close();
                }
            }
            catch (Exception msg)
            {
                ErrMsg = msg.Message;
                CommandMsg = cmd.CommandText;
                Log.write("DB", cmd.CommandText, msg);
            }
            finally
            {
                end();
            }

            return dt;
        }


        string getFmtSql(String sql, object[] param)
        {
            // Builds text for logs only, quoting each value in place of a '?'. With "a=? and b=?"
            // and {1,"x"} it gives "a='1' and b='x'".
            if (param != null && sql.IndexOf('?') > 0)
            {
                string[] sps = sql.Split('?');
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < sps.Length - 1; i++)
                {
                    if (i < param.Length)
                    {
                        sb.Append(sps[i] + "'" + param[i] + "'");
                    }
                }
                sb.Append(sps[sps.Length - 1]);
                return sb.ToString();
            }
            return sql;
        }

        /// <summary>
        /// 查询
        /// </summary>
        public DataTable Fd(String SelectStr)
        {
            return find(SelectStr);
        }

        public DataTable Fd(string SelectStr, params object[] param)
        {
            return find(SelectStr, param);
        }

        public DataTable Find(String SelectStr)
        {
            return find(SelectStr);
        }

        public DataTable Find(string SelectStr, object[] param)
        {

            return find(SelectStr, param);
        }

        public DataTable Find(string SelectStr, int startRow, int maxRow)
        {
            return find(SelectStr, startRow, maxRow);
        }
        public DataTable Find(string SelectStr, int startRow, int maxRow, object[] param)
        {
            return find(SelectStr, startRow, maxRow, param);
        }
        public DataTable find(String SelectStr, params object[] param)
        {
            SelectStr = format(SelectStr);
            iniExecute();
            int paramnum = DaoUtil.getParamNum(SelectStr);
            cmd.CommandText = db.sqlAdjust(SelectStr);
            DataTable dt = new DataTable("row");
            try
            {

                // The timing covers binding, execution and loading rows. Calls over 3 seconds are
                // always logged at Error level under "DB>3S", whatever isOutSql is set to.
                DateTime dt1 = DateTime.Now;
                setParamsCmd(param, paramnum);

                using (System.Data.IDataReader idr = cmd.ExecuteReader())
                {
                    dt.Load(idr);
                    idr.Close();
                }
                DateTime dt2 = DateTime.Now;
                double sec = (dt2 - dt1).TotalSeconds;

                if (sec > 3)
                {

                    CommandMsg = getFmtSql(SelectStr, param);
                    Log.WriteLogs(CommandMsg + "   RUNTIMS:" + sec.ToString("0.00"), "DB>3S", MsgLevel.Error);

                }
                else
                {


                    if (isOutSql)
                    {
                        CommandMsg = getFmtSql(SelectStr, param);
                        Log.write("DB", CommandMsg);

                    }
                }


            }
            catch (Exception msg)
            {

                    // Records the command text and the number of values, or an empty count when
                    // param is null.
                    Log.write("NEWSQL", cmd.CommandText + " PARAM:" + (param == null ? (int?)null : param.Length));

                CommandMsg = getFmtSql(SelectStr, param);
                ErrMsg = msg.Message;

                Log.write("DB", CommandMsg, msg);
            }
            finally
            {
                end();
            }

            return dt;
        }


        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="SelectStr">非分页语句 </param>
        /// <param name="startRow">开始行</param>
        /// <param name="maxRow">结束行</param>
        public DataTable find(String SelectStr, int startRow, int maxRow)
        {
            // startRow and maxRow are 1-based and inclusive. For rows 11 to 20, FillDataTable
            // receives 10 (startRow-1) and 10 (maxRow-startRow+1). The reader runs the unpaged
            // statement.
            SelectStr = format(SelectStr);
            iniExecute();
            cmd.CommandText = db.sqlAdjust(SelectStr);
            DataTable dt = new DataTable("row");
            YDataAdapter da = new YDataAdapter();
            try
            {

                if (isOutSql)
                {
                    CommandMsg = getFmtSql(SelectStr, null);
                    Log.write("DB", CommandMsg);

                }

                using (System.Data.IDataReader idr = cmd.ExecuteReader())
                {
                    da.FillDataTable(dt, idr, startRow - 1, maxRow - startRow + 1);
                    idr.Close();
                }

            }
            catch (Exception msg)
            {
                CommandMsg = cmd.CommandText;
                ErrMsg = msg.Message;

                Log.write("DB", cmd.CommandText, msg);
            }
            finally
            {
                da.Dispose();
                end();
            }

            return dt;
        }

        void setParamsCmd(object[] param, int paramnum)
        {

            if (param != null)
            {
                // Named dialects get names made from the prefix, "P" and the index; other dialects
                // bind by position. Values beyond paramnum are ignored. When the text has more
                // placeholders than values, the last value repeats: paramnum 3 with {a,b} binds a,
                // b, b.
                if (db.isNameParam())
                {

                    for (int i = 0; i < param.Length && i < paramnum; i++)
                        cmd.Parameters.Add(this.db.CreateParameter(db.getTpf() + "P" + i, param[i]));

                    if (paramnum > param.Length && param.Length > 0)
                    {
                        Object lastP = param[param.Length - 1];
                        for (int i = param.Length; i < paramnum; i++)
                        {
                            cmd.Parameters.Add(this.db.CreateParameter(db.getTpf() + "P" + i, lastP));
                        }
                    }

                }
                else
                {
                    for (int i = 0; i < param.Length && i < paramnum; i++)
                        cmd.Parameters.Add(this.db.CreateParameter(param[i]));
                    if (paramnum > param.Length)
                    {
                        Object lastP = param[param.Length - 1];
                        for (int i = param.Length; i < paramnum; i++)
                            cmd.Parameters.Add(this.db.CreateParameter(lastP));
                    }
                }
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="SelectStr">非分页语句 </param>
        /// <param name="startRow">开始行</param>
        /// <param name="maxRow">结束行</param>
        public DataTable find(String SelectStr, int startRow, int maxRow, object[] param)
        {
            SelectStr = format(SelectStr);
            iniExecute();
            int paramnum = DaoUtil.getParamNum(SelectStr);
            cmd.CommandText = db.sqlAdjust(SelectStr);
            DataTable dt = new DataTable("row");


            YDataAdapter da = new YDataAdapter();
            try
            {

                setParamsCmd(param, paramnum);


                using (System.Data.IDataReader idr = cmd.ExecuteReader())
                {
                    da.FillDataTable(dt, idr, startRow - 1, maxRow - startRow + 1);
                    idr.Close();
                }

                // Unlike the unpaged overload, this logs only after the rows were read.
                if (isOutSql)
                {
                    CommandMsg = getFmtSql(SelectStr, param);
                    Log.write("DB", CommandMsg);

                }
            }
            catch (Exception msg)
            {
                ErrMsg = msg.Message;
                CommandMsg = getFmtSql(SelectStr, param);
                Log.write("DB", CommandMsg, msg);

            }
            finally
            {
                da.Dispose();
                end();
            }

            return dt;
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// 数据更新方法
        /// </summary>
        public int Update(String table, string where)
        {
            // Adds "WHERE " unless the clause already starts with "where " in any case. The SET
            // list comes from the queued parameters, which are still present when getUpdateStr
            // runs; ExecuteNonQuery then binds them and clears them.
            if (!where.Trim().ToLower().StartsWith("where "))
            {
                where = "WHERE " + where;
            }
            return ExecuteNonQuery(DaoUtil.getUpdateStr(pas, table, where, db.getTpf()));
        }

        /// <summary>
        /// 数据更新方法
        /// </summary>
        public int Update(String table, string where, object[] objs)
        {
            if (!where.Trim().ToLower().StartsWith("where "))
            {
                where = "WHERE " + where;
            }
            // objs supplies the '?' values of the where clause; they are bound after the queued
            // SET parameters.
            return ExecuteNonQuery(DaoUtil.getUpdateStr(pas, table, where, db.getTpf()), objs);
        }

        /// <summary>
        /// 数据插入方法
        /// </summary>
        public int Insert(String table)
        {
            return ExecuteNonQuery(DaoUtil.getInsertStr(pas, table, db.getTpf()));
        }

        public int InsertId(String table, String id)
        {
            // The dialect's template has [id] and [table] replaced. Without an [Open] marker it is
            // appended to the INSERT and both run as one scalar call; with the marker the INSERT
            // runs first and the template, minus the marker, runs as a separate query on this
            // Dao's connection.
            string sql = db.getReturnStr().Replace("[id]", id).Replace("[table]", table);
          
            if (sql.IndexOf("[Open]") == -1)
            {
                Object vlue = ExecuteScalar(DaoUtil.getInsertStr(pas, table, db.getTpf()) + sql);
                // -1 when the combined call failed or returned nothing; otherwise the returned id
                // is parsed as int.
                if (vlue == null)
                    return -1;
                else
                    return int.Parse(vlue.ToString());
            }
            else
            {
                int re = ExecuteNonQuery(DaoUtil.getInsertStr(pas, table, db.getTpf()));
                if (re > -1)
                {
                    Object vlue = ExecuteScalar(sql.Replace("[Open]", ""));
                    // If the id query returns nothing, the insert's row count is returned instead.
                    if (vlue == null)
                        return re;
                    else
                        return int.Parse(vlue.ToString());

                }
                else
                    return re;
            }
        }

        public string GetPageSql(string sql, int s, int e)
        {
            return db.GetPageSql(sql, s, e);
        }

        public long Seq(String sequenceName)
        {
            // Oracle uses a real sequence. A null nextval, which includes the case where the
            // sequence is missing, creates it starting at 1 and retries once; a second null
            // throws.
            if (db.DbType == DabaType.Oracle)
            {

                sequenceName = format(sequenceName);
                Object vlue = ExecuteScalar("select " + sequenceName + ".nextval as id from dual");
                if (vlue == null)
                {
                    string sql = @"create sequence " + sequenceName + @"
                            minvalue 1
                            maxvalue 999999999999999
                            start with 1
                            increment by 1
                            nocache";

                    En(sql);

                    vlue = ExecuteScalar("select " + sequenceName + ".nextval as id from dual");


                }
                if (vlue == null)
                {
                    throw new Exception("获取【" + sequenceName + "】失败，请检查序列是否存在！");

                }
                return long.Parse(vlue.ToString());
            }
            else if (db.DbType == DabaType.Mysql)
            {
                // MySQL imitates a sequence with an auto-increment table: each call inserts a row
                // and reads LAST_INSERT_ID() in the same batch. The table is created only when the
                // error text mentions its name; other errors throw.
                sequenceName = format(sequenceName);
                string sql = "insert into " + sequenceName + "(n)values(null);select LAST_INSERT_ID();";

                Object vlue = ExecuteScalar(sql);

                if (vlue == null)
                {
                    if (ErrMsg != null && ErrMsg.ToLower().Contains(sequenceName.ToLower()))
                    {
                        string cr = "create table " + sequenceName + "(Id bigint not null auto_increment,n varchar(20), PRIMARY KEY(Id) )";
                        En(cr);
                        vlue = ExecuteScalar(sql);

                    }
                    else
                    {
                        throw new Exception("获取序列【" + sequenceName + "】失败");
                    }

                }

                if (vlue != null)
                {

                    // int.Parse throws OverflowException once the id passes int.MaxValue, even
                    // though the result is a long.
                    long now = int.Parse(vlue.ToString());
                    return now;
                }

            }
            else if (db.DbType == DabaType.Mssql)
            {
                sequenceName = format(sequenceName);
                // SQL Server follows the same table pattern, reading @@identity after the insert.
                string sql = "insert into " + sequenceName + "(n)values(null);select @@identity;";
                Object  vlue=ExecuteScalar(sql);

                if (vlue == null)
                {
                    if (ErrMsg != null && ErrMsg.ToLower().Contains(sequenceName.ToLower()))
                    {
                        string cr = "create table " + sequenceName + "(Id int IDENTITY(1,1),n nvarchar(20), PRIMARY KEY(Id) )";
                        En(cr);
                        vlue = ExecuteScalar(sql);
                    }
                    else
                    {
                        throw new Exception("获取序列【" + sequenceName + "】失败");
                    }
                }

                if (vlue != null)
                {
                    long s = int.Parse(vlue.ToString());
                    return s;
                }
            }
            // Reached for other database types and when the retry still yields nothing.
            throw new Exception("获取序列【" + sequenceName + "】失败");
        }

        ///SYS_SEQ 
        ///CODE NEXTVALUE STEP GETDATE 
        public long SeqSys(string sequenceName, string orgcode, int len,string date)
        {
            // Uses its own Dao on the VISDB settings, disposed at the end. Each SYS_SEQ row is
            // keyed by code and orgcode; nextvalue is raised by step first and then read, so the
            // returned value already includes the step.
            using (Dao visDao = new Dao("VISDB"))
            {
                object val_olddate = null;
                // date is a DateTime format string. The previous stamp is read before the update
                // overwrites it.
                if (date != null)
                    val_olddate = visDao.Es(" select getdate   from SYS_SEQ  where code=? and orgcode=? ", new object[] { sequenceName, orgcode });
         

                // The update runs even when no row exists; it then affects 0 rows, which is not an
                // error.
                int re1 = visDao.En("  update SYS_SEQ set  nextvalue  = nextvalue  +step,getdate=? where code=? and orgcode=? ", new object[] { DateTime.Now, sequenceName, orgcode });
                if (re1 < 0)
                    throw new Exception("更新序列失败！");

                object val = null;

                if (date != null)
                {
                    if (val_olddate != null)
                    {
                        // The stored getdate must hold a date-time value for this cast to succeed.
                        DateTime olddate = (DateTime)val_olddate;

                        // Resets when the stamp and now differ in the given format: with
                        // "yyyyMMdd", the first call on a new day sets nextvalue to 1 and returns
                        // 1.
                        if (!DateTime.Now.ToString(date).Equals(olddate.ToString(date)))
                        {
                           

                            int re = visDao.ExecuteNonQuery("update SYS_SEQ set nextvalue=1 ,getdate=? where  code=? and orgcode=?", new object[] { DateTime.Now, sequenceName, orgcode });
                            if (re < 0)
                                throw new Exception("重置序列失败");

                            return 1;
                        }
                    }
                }




                val = visDao.Es(" select nextvalue ,getdate   from SYS_SEQ  where code=? and orgcode=? ", new object[] { sequenceName, orgcode });
                // A missing row is created with nextvalue 1 and step 1, and the first call returns
                // 1.
                if (val == null)
                {
                    visDao.ClearParam();
                    visDao.addParam("CODE", sequenceName);
                    visDao.addParam("ORGCODE", orgcode);
                    visDao.addParam("nextvalue", 1);
                    visDao.addParam("getdate", DateTime.Now);
                    visDao.addParam("step", 1);

                    if (visDao.Insert("SYS_SEQ") < 0)
                    {
                        throw new Exception("初始化序列【" + sequenceName + "】失败！");
                    }

                    return 1;
                }
                long nextval = long.Parse(val.ToString());

                if (len != 0)
                {
                    // Upper limit of len digits: len 3 gives 999. Above it the counter restarts at
                    // 1, unless date is set, in which case it throws.
                    double ma = Math.Pow(10, len) - 1;

                    if (nextval > ma)
                    {

                        if (date!=null)  throw new Exception("编码已经达最大！");

                        int re = visDao.ExecuteNonQuery("update SYS_SEQ set nextvalue=1 ,getdate=? where  code=? and orgcode=?", new object[] { DateTime.Now, sequenceName, orgcode });
                        if (re < 0)
                            throw new Exception("重置序列失败");
                        return 1;

                    }

                    return nextval;

                }
                else
                {
                    return nextval;
                }
            }
        }

        public List<Tabcolumn> GetTableColumns(String tabname)
        {

            // The always-false condition returns no rows but the full column schema. If the query
            // fails, the table has no columns and the list comes back empty.
            DataTable dat = this.Fd("SELECT * FROM " + tabname + " WHERE 1<>1");
            List<Tabcolumn> columns = new List<Tabcolumn>();
            foreach (DataColumn dc in dat.Columns)
            {
                Tabcolumn t = new Tabcolumn();
                t.Name = dc.ColumnName.ToUpper();
                // Type is the CLR type name, such as "System.String", and Def is the column's
                // DefaultValue as text.
                t.Type = dc.DataType.ToString();
                t.Def = dc.DefaultValue + "";
                columns.Add(t);
            }

            return columns;
        }

        public DataTable Fd(YSqlStr ysql)
        {
            string sql = ysql.Sql;
            // No paging when PageIndex and StartRow are both 0. Otherwise page 3 of size 10 gives
            // rows 21 to 30, or StartRow and EndRow are used when StartRow is set.
            if (ysql.PageIndex == 0 && ysql.StartRow == 0)
            {
                return Fd(sql, ysql.Param);

            }
            else
            {
                int startRow = 0, endRow = 0;
                if (ysql.StartRow == 0)
                {
                    startRow = (ysql.PageIndex - 1) * ysql.PageSize + 1;
                    endRow = ysql.PageIndex * ysql.PageSize;

                }
                else
                {
                    startRow = ysql.StartRow;
                    endRow = ysql.EndRow;
                }

                string nsql = GetPageSql(sql, startRow, endRow);
                // If the dialect returns the text unchanged, paging happens while reading;
                // otherwise the rewritten statement runs.
                if (nsql.Equals(sql))
                {
                    return find(sql, startRow, endRow, ysql.Param);
                }
                else
                {
                    return Fd(nsql, ysql.Param);
                }

            }



        }

        public YSqlStr SqlStr(Dictionary<String, Object> pa)
        {
            YSqlStr ysql = new YSqlStr();

            // The page size defaults to 10. With pa null, the values come from the current HTTP
            // request's query string, so an HttpContext must exist; non-numeric values make
            // int.Parse throw.
            ysql.PageSize = 10;
            if (pa == null)
            {
                if (HttpContext.Current.Request.QueryString["pageindex"] != null)
                    ysql.PageIndex = int.Parse(HttpContext.Current.Request.QueryString["pageindex"]);

                if (HttpContext.Current.Request.QueryString["pagesize"] != null)
                    ysql.PageSize = int.Parse(HttpContext.Current.Request.QueryString["pagesize"]);

            }
            else
            {
                if (pa.ContainsKey("pageindex"))
                {
                    if (string.Concat(pa["pageindex"]).Length > 0)
                        ysql.PageIndex = int.Parse(string.Concat(pa["pageindex"]));

                }
                if (pa.ContainsKey("pagesize"))
                {
                    if (string.Concat(pa["pagesize"]).Length > 0)
                        ysql.PageSize = int.Parse(string.Concat(pa["pagesize"]));
                }
            }

            return ysql;
        }

        public YSqlStr SqlStr(int pagesize, int pageindex)
        {
            YSqlStr ysql = new YSqlStr();
            ysql.PageSize = pagesize;
            ysql.PageIndex = pageindex;
            return ysql;
        }
        public YSqlStr SqlStr(int pageindex)
        {
            YSqlStr ysql = new YSqlStr();
            ysql.PageSize = 10;
            ysql.PageIndex = pageindex;
            return ysql;
        }

        public YSqlStr SqlStr()
        {
            return SqlStr(null);
        }

        public Boolean Exits(String tab, String w, params object[] obj)
        {
            if (Count(tab, w, obj) > 0)
                return true;
            return false;
        }

        public int Count(String tab, String w, params Object[] obj)
        {
            String sql = "select count(1) from " + tab + " ";
            // w is appended as it is only when it contains lowercase "where "; otherwise "where "
            // is put in front of it.
            if (w.Contains("where "))
            {
                sql += w;
            }
            else
            {
                sql = sql + "where " + w;
            }

            Object cou = this.Es(sql, obj);

            // A null result means the count query failed, and here that throws rather than
            // returning 0.
            if (cou == null)
                throw new Exception("执行错误！");

            int a = int.Parse(cou.ToString());

            return a;
        }

        public Boolean Exits(String sql, params Object[] obj)
        {
            // sql must return a number as its first value: true when it is positive, and an
            // exception when the query fails.
            Object cou = this.Es(sql, obj);
            if (cou == null)
                throw new Exception("执行错误！");
            long a = long.Parse(cou.ToString());
            if (a > 0)
                return true;
            return false;
        }




        /// <summary>
        /// Command timeout in seconds, applied by iniExecute only when positive.
        /// </summary>
        public int CommandTimeout = 0;
        #endregion

        public JsDao JsDao()
        {

            return new JsDao(this);
           
        }
    }
}
