namespace SelveZa.action
{
    /// <summary>
    /// 操作执行器（OpFactory 按名称创建，如 OptDB）的生命周期
    /// </summary>
    public interface IRunOperate
    {
        /// <summary>初始化资源</summary>
        void install();
        /// <summary>开始（开启事务）</summary>
        void start();
        /// <summary>执行一个操作</summary>
        void run(Operate opt);
        /// <summary>单个操作执行后的清理</summary>
        void runEnd();
        /// <summary>全部完成（提交）</summary>
        void end();
        /// <summary>出错回退</summary>
        void excBack();
        /// <summary>释放资源</summary>
        void unInstall();
    }
}
