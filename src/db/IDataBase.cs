/*
 * Declares three interfaces. The main one is the adapter through which connections, commands,
 * parameters, adjusted SQL and paging statements are produced for one database type. The other two
 * are small contracts for log records and for SQL that lists a table's columns.
 */
using System.Data;

namespace SelveZa.db
{
    /// <summary>
    /// 数据库适配器：Dao 通过它创建连接、命令和参数，并调整 SQL
    /// </summary>
    public interface IDataBase
    {
        DabaType DbType { get; }
        bool IsPool();
        void DisposePool();
        IDbConnection getConn(string connect);
        IDataParameter CreateParameter(string paramName, DbType paramType, object value);
        IDataParameter CreateParameter(string paramName, object value);
        IDataParameter CreateParameter(object value);
        IDataParameter CreateParameter(string paramName, DbType paramType);
        /// <summary>
        /// The YtDbType overload is for stored-procedure parameters, where the enum value can
        /// double as a parameter size.
        /// </summary>
        IDataParameter CreateParameter(object value, YtDbType paramType);
        IDbCommand CreateCommand();
        /// <summary>把 ? 占位符等调整为本数据库的写法</summary>
        string sqlAdjust(string sql);
        /// <summary>插入后取新编号的语句，[Open] 开头表示单独执行</summary>
        string getReturnStr();
        bool isNameParam();
        /// <summary>参数名前缀</summary>
        string getTpf();
        /// <summary>分页语句，行号从 1 开始且包含两端</summary>
        string GetPageSql(string sql, int startrow, int endRow);
        IDataAdapter GetDataAdapter(IDbCommand cmd);
    }

    /// <summary>
    /// 记录操作日志信息（DelInfo、UpDateInfo）
    /// </summary>
    public interface ILogInfo
    {
        string Table { get; set; }
    }

    /// <summary>
    /// 能给出查询表列信息 SQL 的数据库
    /// </summary>
    public interface ITableColums
    {
        string GetColumnsSql(string tabname);
    }
}
