/*
 * Supplies the MySQL-specific pieces of IDataBase: commands, parameters, adapters, connections,
 * paging SQL, and the rewriting of generic SQL into MySQL form. Null parameter values are stored
 * as DBNull.Value. sqlAdjust turns positional "?" markers into numbered ones and Oracle-style
 * rownum limits into LIMIT clauses. No connection pool is kept.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace SelveZa.db
{
    public class MySqlDB : IDataBase
    {
        #region DbType 数据库类型

        /// <summary>
        /// 数据库类型
        /// </summary>
        public DabaType DbType
        {
            get { return DabaType.Mysql; }
        }
        #endregion

        #region CreateCommand 创建数据库命令对象

        /// <summary>
        /// 创建数据库命令对象
        /// </summary>
        public IDbCommand CreateCommand()
        {
            MySqlCommand mysqlCommand = new MySqlCommand();
            mysqlCommand.CommandType = CommandType.Text;
            return mysqlCommand;
        }
        #endregion

        #region CreateParameter 创建数据库 参数对象
        public IDataParameter CreateParameter(object value, YtDbType paramType)
        {

                MySqlParameter parm = new MySqlParameter();
                if (value == null)
                {
                  parm.Value = DBNull.Value;
                }
                else
                {
                  parm.Value = value;
                }
                // String parameters get a size of at least 500. For example, a 20-character value
                // gets 500 and an 800-character one gets 800; Convert.ToString turns null into an
                // empty string here.
                if (paramType == YtDbType.String)
                {
                  parm.Size = Math.Max(500, Convert.ToString(value).Length);
                }
                return parm;
        }
        public IDataParameter CreateParameter(object value)
        {
                MySqlParameter parm = new MySqlParameter();
                if (value == null)
                {
                  parm.Value = DBNull.Value;
                }
                else
                {
                  parm.Value = value;
                }
                return parm;
        }
        public IDataParameter CreateParameter(string paramName, object value)
        {
                MySqlParameter parm = new MySqlParameter();
                parm.ParameterName = paramName;
                if (value == null)
                {
                    parm.Value = DBNull.Value;
                }
                else
                {
                    parm.Value = value;
                }
                return parm;
        }
        /// <summary>
        /// Only name and type are set; the value is left unset.
        /// </summary>
        public IDataParameter CreateParameter(string paramName, DbType paramType)
        {
                MySqlParameter parm = new MySqlParameter();
                parm.ParameterName = paramName;
                parm.DbType = paramType;
                return parm;

        }
        public IDataParameter CreateParameter(string paramName, DbType paramType, object value)
        {
                MySqlParameter parm = new MySqlParameter();
                parm.ParameterName = paramName;
                parm.DbType = paramType;
                if (value == null)
                {
                    parm.Value = DBNull.Value;
                }
                else
                {
                    parm.Value = value;
                }
                return parm;

        }
        #endregion

        #region GetDataAdapter 获取数据库数据适配器
        public IDataAdapter GetDataAdapter(IDbCommand cmd)
        {
                return new MySqlDataAdapter(cmd as MySqlCommand);
        }
        #endregion

        #region GetPageSql 获取通常的分页SQL

        /// <summary>
        /// Rows are 1-based and inclusive: startrow 11 and endRow 20 give LIMIT 10,10.
        /// </summary>
        public string GetPageSql(string sql, int startrow,
                                      int endRow)
        {
            return sql + " LIMIT " + (startrow - 1) + "," + (endRow - startrow + 1);
        }

        #endregion

        #region getConn 获取数据库连接
        public IDbConnection getConn(string connect)
        {
            return new MySqlConnection(connect);
        }
        #endregion 

        #region getReturnStr 获取特别时候使用的select语句
        public string getReturnStr()
        {
            return"[Open]select @@identity";
        }
        #endregion

        #region getTpf 获取特别时候参数值
        public string getTpf()
        {
            return "?";
        }
        #endregion

        #region isNameParam 判断是否需要写参数名字
        public bool isNameParam()
        {
            return true;
        }
        #endregion

        #region sqlAdjust 调整sql
        /// <summary>
        /// Oracle-style limits are rewritten. For "select * from t where a=1 and rownum&lt;=10",
        /// the word before rownum (here "and") is dropped and leading &lt; and = are trimmed off
        /// the limit, giving "select * from t where a=1 LIMIT 0,10". Any text after the number
        /// stays before LIMIT.
        /// </summary>
        public string sqlAdjust(string sql)
        {
          if (sql.ToLower().Contains(" rownum"))
          {
            // Only the last rownum occurrence is rewritten.
            int rowStart = sql.ToLower().LastIndexOf(" rownum");
            string left = sql.Substring(0, rowStart).Trim();
            string right = sql.Substring(rowStart + 7).Trim();
            left = left.Substring(0, left.LastIndexOf(' '));
            right = right.TrimStart('<', '=').Trim();
            string count = "";
            if (right.IndexOf(' ') > 0)
            {
              count = right.Substring(0, right.IndexOf(' '));
              right = right.Substring(right.IndexOf(' '));
            }
            else
            {
              count = right;
              right = "";
            }
            sql = left + right + " LIMIT 0," + count;
          }
            // Every positional ? is then numbered in order. For example, "a=? and b=?NAME and c=?"
            // becomes "a=?P0 and b=?NAME and c=?P1", so values bound to those markers must carry
            // the names P0, P1 and so on.
            string[] ss=sql.Split('?');
            StringBuilder sb=new StringBuilder();
            // z is the last segment, which has no ? after it.
            int z = ss.Length - 1, n = 0;
            for (int i = 0; i < ss.Length; i++)
            {
                if (i != z)
                {
                    // "?NAME" (getTpf() + name, as Insert/Update build) is a named parameter and stays
                    sb.Append(ss[i] + (ss[i + 1].Length > 0 && (char.IsLetter(ss[i + 1][0]) || ss[i + 1][0] == '_') ? "?" : "?P" + n++));
                }
                else
                {
                    sb.Append(ss[i]);
                }
            }
            return sb.ToString();
        }
        #endregion


        #region IsPool 判断是否连接池
        /// <summary>
        /// No pool is used, so DisposePool has nothing to release.
        /// </summary>
        public bool IsPool()
        {
            return false;
        }
        #endregion

        #region DisposePool 释放连接池
        public void DisposePool()
        {
        }
        #endregion
    }
}
