namespace SelveZa.db.pool
{
    /// <summary>
    /// 连接池的资源统计（OraSqlDB/OracSqlDB.print 输出）。
    /// </summary>
    public class ConnectionPool
    {
        /// <summary>实际连接(包含失效的)</summary>
        public int RealFormPool { get; internal set; }
        /// <summary>实际连接(不包含失效的)</summary>
        public int PotentRealFormPool { get; internal set; }
        /// <summary>目前可以提供的连接数</summary>
        public int SpareFormPool { get; internal set; }
        /// <summary>空闲的实际连接</summary>
        public int SpareRealFormPool { get; internal set; }
        /// <summary>已分配的实际连接</summary>
        public int UseRealFormPool { get; internal set; }
        /// <summary>已分配连接数</summary>
        public int UseFormPool { get; internal set; }
        /// <summary>已分配只读连接</summary>
        public int ReadOnlyFormPool { get; internal set; }
    }
}
