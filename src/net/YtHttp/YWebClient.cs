/*
 * WebClient that applies its Timeout property to every request it creates.
 */
using System;
using System.Net;

namespace SelveZa.net.YtHttp
{
    /// <summary>
    /// 可设置超时的 WebClient
    /// </summary>
    public class YWebClient : WebClient
    {
        /// <summary>
        /// 请求超时（毫秒）
        /// </summary>
        public int Timeout { get; set; } = 100000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest req = base.GetWebRequest(address);
            // Set on each request, so a change takes effect on the next call; the default 100000
            // ms is 100 seconds.
            req.Timeout = Timeout;
            return req;
        }
    }
}
