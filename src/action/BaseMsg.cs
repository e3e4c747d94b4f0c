using System.Web;

namespace SelveZa.action
{
    /// <summary>
    /// 字符串基础类型
    /// </summary>
    public class BaseMsg
    {
        /// <summary>
        /// 输出CODE
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 输出消息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// layui中总条数
        /// </summary>
        public int count { get; set; }
    }
}
