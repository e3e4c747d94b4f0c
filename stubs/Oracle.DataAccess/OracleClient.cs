// Stand-in for Oracle ODP.NET unmanaged (Oracle.DataAccess.dll, namespace Oracle.DataAccess.Client)
// and, built with DEVART by stubs/Devart.Data.Oracle, for Devart dotConnect for Oracle
// (Devart.Data.Oracle.dll, commercial); not the vendors' code: no registry serves either package
// (NuGet has only Oracle's managed driver, under another namespace). It carries what SelveZa.db.OraSqlDB
// and OracSqlDB use, on the System.Data.Common base classes, so the adapters' own code (parameters,
// SQL rewriting, paging) runs; there is no Oracle server here, so opening a connection or running a
// command fails with a clear message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

#if DEVART
namespace Devart.Data.Oracle
#else
namespace Oracle.DataAccess.Client
#endif
{
    /// <summary>
    /// Oracle parameter types (0 = not set: the type follows DbType).
    /// </summary>
    public enum OracleDbType
    {
#if DEVART
        Raw = 1
#else
        RefCursor = 1
#endif
    }

    /// <summary>
    /// A connection that stores its connection string; it can never be opened here.
    /// </summary>
    public sealed class OracleConnection : DbConnection
    {
        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

#if DEVART
        /// <summary>
        /// No connection is ever opened, so no pool holds any: there is nothing to clear.
        /// </summary>
        public static void ClearAllPools() { }
#endif

        internal static Exception NoServer()
        {
            return new InvalidOperationException(typeof(OracleConnection).Assembly.GetName().Name + " stand-in: no Oracle server is available on this machine");
        }

        public override string ConnectionString { get; set; }
        public override string Database { get { return string.Empty; } }
        public override string DataSource
        {
            get
            {
                object v;
                return new DbConnectionStringBuilder { ConnectionString = ConnectionString }.TryGetValue("Data Source", out v) ? (string)v : string.Empty;
            }
        }
        public override string ServerVersion { get { throw NoServer(); } }
        public override ConnectionState State { get { return ConnectionState.Closed; } }
        public override void Open() { throw NoServer(); }
        /// <summary>Never open, so there is nothing to close.</summary>
        public override void Close() { }
        public override void ChangeDatabase(string databaseName) { throw NoServer(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw NoServer(); }
        protected override DbCommand CreateDbCommand() { return new OracleCommand { Connection = this }; }
    }

    /// <summary>
    /// A command holding its text, type, connection and parameters; executing needs a server.
    /// </summary>
    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>Nothing is ever running, so there is nothing to cancel.</summary>
        public override void Cancel() { }
        public override void Prepare() { throw OracleConnection.NoServer(); }
        public override int ExecuteNonQuery() { throw OracleConnection.NoServer(); }
        public override object ExecuteScalar() { throw OracleConnection.NoServer(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { throw OracleConnection.NoServer(); }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(); }
    }

    /// <summary>
    /// A parameter; every property is simply stored.
    /// </summary>
    public sealed class OracleParameter : DbParameter
    {
        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
            OracleDbType = 0;
        }
    }

    /// <summary>
    /// The parameters of an OracleCommand, in a list.
    /// </summary>
    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> list = new List<DbParameter>();

        public override int Count { get { return list.Count; } }
        public override object SyncRoot { get { return ((ICollection)list).SyncRoot; } }
        public override int Add(object value) { list.Add((DbParameter)value); return list.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { list.Clear(); }
        public override bool Contains(object value) { return list.Contains(value as DbParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return list.GetEnumerator(); }
        public override int IndexOf(object value) { return list.IndexOf(value as DbParameter); }
        public override int IndexOf(string parameterName) { return list.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { list.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { list.Remove(value as DbParameter); }
        public override void RemoveAt(int index) { list.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { list.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return list[index]; }
        protected override DbParameter GetParameter(string parameterName) { return list[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { list[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { list[IndexOf(parameterName)] = value; }
    }

    /// <summary>
    /// Fills from its select command, which opens the command's connection (and so fails here).
    /// </summary>
    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }
}
