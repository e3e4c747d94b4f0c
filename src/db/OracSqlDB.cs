/*
 * Adapts the shared database interface to Oracle through the Devart Oracle provider. Callers write
 * "?" markers; sqlAdjust renames them to ":P0", ":P1"…, and isNameParam and getTpf report named
 * parameters with a ":" prefix. The class also builds Oracle paging SQL and a column-listing query
 * for ITableColums, and print reports statistics for each ConnectionPool registered in the static
 * dbc table. IsPool reports false; DisposePool clears the provider's own connection pools.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections;

using SelveZa.db.pool;

namespace SelveZa.db
{
    public class OracSqlDB : IDataBase,ITableColums
    {
        public DabaType DbType
        {
            get {
                return DabaType.Oracle;
            }
        }
        private object apply = new object();

        /// <summary>
        /// A static lock shared by all instances, so pool clearing in DisposePool never runs twice
        /// at once.
        /// </summary>
        public static readonly object loc = new object();

        private static Hashtable dbc = new Hashtable();

        private ConnectionPool c = null;

        public static string print()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string key in dbc.Keys)
            {
                // Each dbc entry must be a ConnectionPool; the report writes one block of counters
                // per key.
                ConnectionPool p = dbc[key] as ConnectionPool;
                sb.Append("链接:" + key + "的资源情况：\n");
                sb.Append("实际连接(包含失效的)：" + p.RealFormPool.ToString());
                sb.Append("\n");
                sb.Append("实际连接(不包含失效的)：" + p.PotentRealFormPool.ToString());
                sb.Append("\n");
                sb.Append("目前可以提供的连接数：" + p.SpareFormPool.ToString());
                sb.Append("\n");
                sb.Append("空闲的实际连接：" + p.SpareRealFormPool.ToString());
                sb.Append("\n");
                sb.Append("已分配的实际连接：" + p.UseRealFormPool.ToString());
                sb.Append("\n");
                sb.Append("已分配连接数：" + p.UseFormPool.ToString());
                sb.Append("\n");
                sb.Append("已分配只读连接：" + p.ReadOnlyFormPool.ToString());
                sb.Append("\n");
                sb.Append("----------------------------------------------------\n");
            }
            return sb.ToString();
        }

        #region IDataBase 成员

 

        public IDbConnection getConn(string connect)
        {
            return new Devart.Data.Oracle.OracleConnection(connect);
 
 
        }

        public IDataParameter CreateParameter(string paramName, DbType paramType, object value)
        {
            Devart.Data.Oracle.OracleParameter p = new Devart.Data.Oracle.OracleParameter();
            p.ParameterName = paramName;            
            p.DbType = paramType;
            if (value != null)
                p.Value = value;
            else
                p.Value = DBNull.Value;
            return p;
        }
        public IDataParameter CreateParameter(string paramName,object value)
        {
            Devart.Data.Oracle.OracleParameter p = new Devart.Data.Oracle.OracleParameter();
            p.ParameterName = paramName;           
            if (value != null)
                p.Value = value;
            else
                p.Value = DBNull.Value;
            return p;
        }
        /// <summary>
        /// Unlike the other overloads, a null value leaves Value unassigned instead of setting
        /// DBNull.
        /// </summary>
        public IDataParameter CreateParameter(object value)
        {
            Devart.Data.Oracle.OracleParameter p = new Devart.Data.Oracle.OracleParameter();
            if (value != null)
                p.Value = value;
            return p;
        }
        public IDataParameter CreateParameter(string paramName, DbType paramType)
        {
            Devart.Data.Oracle.OracleParameter p = new Devart.Data.Oracle.OracleParameter();
            p.ParameterName = paramName;
            // Guid parameters get OracleDbType.Raw; every other type is set through DbType.
            if (paramType == System.Data.DbType.Guid)
                p.OracleDbType = Devart.Data.Oracle.OracleDbType.Raw;
            else
                p.DbType = paramType;
            return p;
        }
        public IDataParameter CreateParameter(object value, YtDbType paramType)
        {
            Devart.Data.Oracle.OracleParameter p = new Devart.Data.Oracle.OracleParameter();
            if (value != null)
                p.Value = value;
            else
                p.Value = DBNull.Value;
            // Data maps to OracleDbType.Raw, and Object sets no type. For any other member, the
            // enum's numeric value becomes the parameter Size.
            if (paramType == YtDbType.Data || paramType == YtDbType.Object)
            {
                
                if (paramType == YtDbType.Data)
                {
                    p.OracleDbType = Devart.Data.Oracle.OracleDbType.Raw;
                }
            }
            else
            {                
                p.Size = (int)paramType;
            }
            return p;
        }
        public IDbCommand CreateCommand()
        {
            return new Devart.Data.Oracle.OracleCommand();
        }
        public string sqlAdjust(string sql)
        {
            // "a=? and b=?" splits into "a=", " and b=" and "", and le is 2, so the result is
            // "a=:P0 and b=:P1". SQL with no "?" comes back unchanged. A "?" inside a literal is
            // renamed too.
            string[] pa = sql.Split('?');
            StringBuilder sb = new StringBuilder();
            int le = pa.Length-1;
            for (int i = 0; i < pa.Length; i++)
            {
                if (i != le)
                {
                    sb.Append(pa[i] + ":P" + i);
                }
                else
                {
                    sb.Append(pa[i]);
                }
            }
            return sb.ToString();
        }
        public string getReturnStr()
        {
            return "returning  [id]";
        }
        public bool isNameParam()
        {
            return true;
        }
        public string getTpf()
        {
            return ":";
        }

        public string GetPageSql(string sql,int startrow,int endRow)
        {
            // ROWNUM is assigned as rows pass the inner filter, so it is capped there and the
            // lower bound is checked on the captured RN outside. With startrow 11 and endRow 20,
            // rows 11 through 20 are returned, both bounds inclusive.
            return "SELECT * FROM (SELECT A.*, ROWNUM RN FROM ("+ sql+ ") A WHERE ROWNUM <="+endRow+")WHERE RN >="+startrow;
        }
        #endregion

        #region IDataBase 成员


        public bool IsPool()
        {
            return false;
        }

        public void DisposePool()
        {
            lock (OracSqlDB.loc)
            {
                // A failure is logged and not rethrown, and the closing message is written either
                // way. All three messages use the Error level.
                try
                {
                    log.Log.WriteLogs("清理数据库连接池", "Dao", log.MsgLevel.Error);
                    Devart.Data.Oracle.OracleConnection.ClearAllPools();

                }
                catch (Exception e)
                {
                    log.Log.WriteLogs("清理数据库连接池失败"+e.Message, "Dao", log.MsgLevel.Error);
                }
                log.Log.WriteLogs("清理数据库连接池结束", "Dao", log.MsgLevel.Error);
            }
        }
        #endregion

        #region IDataBase 成员


        public IDataAdapter GetDataAdapter(IDbCommand cmd)
        {
            // The command must be a Devart OracleCommand, such as one from CreateCommand.
            return new Devart.Data.Oracle.OracleDataAdapter(cmd as Devart.Data.Oracle.OracleCommand);
        }

        #endregion

        #region ITableColums 成员

        public string GetColumnsSql(string tabname)
        {
            // Single quotes are doubled so the name fits inside the literal, and null becomes an
            // empty name. user_tab_columns covers only the current schema, and the name is
            // compared exactly as given, including case.
            return @"select COLUMN_NAME,DATA_TYPE,data_DEFAULT
                from user_tab_columns 
                where table_name ='" + (tabname ?? "").Replace("'", "''") + "'";
        }

        #endregion
    }
}
