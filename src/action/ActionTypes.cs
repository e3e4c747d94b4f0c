namespace SelveZa.action
{
    /// <summary>
    /// 执行 Action 方法时如何创建 Dao
    /// </summary>
    public enum DaoCreateType
    {
        /// <summary>不建连接</summary>
        No,
        /// <summary>建连接并开启事务，成功提交、异常回滚</summary>
        Transaction,
        /// <summary>建连接，不开事务</summary>
        NoTransaction
    }

    /// <summary>
    /// 系统事件处理方法
    /// </summary>
    public delegate void SysDelegate();
}
