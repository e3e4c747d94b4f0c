/*
 * Adapts the shared database interface to DB2 through the IBM DB2 provider. It hands out DB2
 * connections, commands, adapters and parameters, and supplies the SQL fragments that callers
 * splice into their statements. Parameters are positional "?" markers, so isNameParam reports
 * false and sqlAdjust returns the SQL unchanged. IsPool reports false and DisposePool does
 * nothing.
 */
using System;
using System.Data;

namespace SelveZa.db
{
   public  class DB2DB:IDataBase
    {
       #region IDataBase 成员


       public DabaType DbType
       {
           get {
               return DabaType.Db2;
           }
       }

       public bool IsPool()
       {
           return false;
       }

       public void DisposePool()
       {
          
       }

       /// <summary>
       /// Returns a new connection that is not yet opened; the caller opens and disposes it.
       /// </summary>
       public IDbConnection getConn(string connect)
       {           
           return new IBM.Data.DB2.DB2Connection(connect);
       }

       public IDataParameter CreateParameter(string  paramName, DbType paramType,object value)
       {
           IBM.Data.DB2.DB2Parameter p = new IBM.Data.DB2.DB2Parameter();
           p.ParameterName = paramName;
           p.DbType = paramType;
           // A null value becomes DBNull.Value so the provider sends SQL NULL.
           if (value == null)
           {
               p.Value = DBNull.Value;
           }
           else
           {
               p.Value = value;
           }

           return p;
       }
       public IDataParameter CreateParameter(string paramName, object value)
       {
           IBM.Data.DB2.DB2Parameter p = new IBM.Data.DB2.DB2Parameter();
           p.ParameterName = paramName;
           if (value == null)
           {
               p.Value = DBNull.Value;
           }
           else
           {
               p.Value = value;
           }

           return p;
       }
       public IDataParameter CreateParameter(object value)
       {
           IBM.Data.DB2.DB2Parameter p = new IBM.Data.DB2.DB2Parameter();
           if (value == null)
           {
               p.Value = DBNull.Value;
           }
           else
           {
               p.Value = value;
           }
           return p;
       }
       /// <summary>
       /// Sets no value, so the caller must assign Value before the command runs.
       /// </summary>
       public IDataParameter CreateParameter(string paramName, DbType paramType)
       {
           IBM.Data.DB2.DB2Parameter p = new IBM.Data.DB2.DB2Parameter();
           p.ParameterName = paramName;
           p.DbType = paramType;
           return p;
       }
       public IDbCommand CreateCommand()
       {
           IBM.Data.DB2.DB2Command cmd = new IBM.Data.DB2.DB2Command();
           cmd.CommandType = CommandType.Text;
           return cmd;
       }
       public string sqlAdjust(string sql)
       {
           return sql;
       }
       public string getReturnStr()
       {
           // IDENTITY_VAL_LOCAL() gives the identity value most recently assigned in this session,
           // so the text only makes sense appended right after an insert.
           return "; values(IDENTITY_VAL_LOCAL())";
       }
       public bool isNameParam()
       {
           return false;
       }
       public string getTpf()
       {
           // The placeholder is positional, so parameter order must match the order of "?" markers
           // in the SQL.
           return "?";
       }

       public string GetPageSql(string sql,int startrow,int endRow)
       {
           // ROWNUMBER() with an empty OVER() numbers rows from 1 in the order the inner query
           // yields them, and BETWEEN is inclusive, so startrow 11 and endRow 20 return rows 11
           // through 20.
           return "SELECT * FROM (SELECT AAA.*, rownumber()  OVER()  AS  RN FROM ("+sql+")  AS AAA ) AS BBB WHERE BBB.RN BETWEEN "+startrow+" AND "+endRow;
       }

       public IDataAdapter GetDataAdapter(IDbCommand cmd)
       {
           // The command must be a DB2Command, such as one from CreateCommand.
           return new IBM.Data.DB2.DB2DataAdapter(cmd as IBM.Data.DB2.DB2Command);
       }

       /// <summary>
       /// paramType is ignored; only the value is used, with null mapped to DBNull as in the
       /// one-argument overload.
       /// </summary>
       public IDataParameter CreateParameter(object value, YtDbType paramType)
       {
           return CreateParameter(value);
       }
       #endregion
    }
}
