using System;

namespace SelveZa.action
{
    /// <summary>
    /// Action 方法执行后的事件
    /// </summary>
    public static class ActionEvent
    {
        /// <summary>
        /// 方法执行后触发，参数为 "类名.方法" 与返回值
        /// </summary>
        public static event Action<string, object> AfterRun;

        public static void Run(string name, object obj)
        {
            Action<string, object> h = AfterRun;
            if (h != null) h(name, obj);
        }
    }
}
