/*
 * HTTP methods, Get or Post, for sending requests.
 */
namespace SelveZa.net.YtHttp.io
{
    /// <summary>
    /// HTTP请求方式（名称即发送的方法名）
    /// </summary>
    public enum EHttpMethod
    {
        Get,
        Post
    }
}
