/*
 * A thin wrapper over YHttpContext: GetPackage builds a request package for a full address, and
 * Send sends it and returns the response text.
 */
using SelveZa.net.YtHttp.io;
using SelveZa.net.YtHttp.orm;

namespace SelveZa.util
{
    /// <summary>
    /// 简单的HTTP请求（基于 YHttpContext）
    /// </summary>
    public static class WebSop
    {
        /// <summary>
        /// 以完整地址创建请求包
        /// </summary>
        public static RequestPackage GetPackage(string url)
        {
            return YHttpContext.GetPackage("", url);
        }

        /// <summary>
        /// 发送请求，返回响应文本；失败时抛出异常
        /// </summary>
        public static string Send(RequestPackage pck)
        {
            return YHttpContext.SendRStr(pck);
        }
    }
}
