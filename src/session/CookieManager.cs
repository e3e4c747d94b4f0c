/*
 * Reads, sets and expires URL-encoded string cookies on the current HttpContext. Each method does
 * nothing, or returns null, when there is no context. Set and Clear both use path "/", so Clear
 * replaces what Set wrote.
 */
using System;
using System.Linq;
using System.Web;

namespace SelveZa.session
{
    /// <summary>
    /// 当前请求的字符串 Cookie（值经 URL 编码，路径 "/"，保存一年）
    /// </summary>
    public static class CookieManager
    {
        /// <summary>
        /// 取 Cookie 值：本次响应已设置的优先，否则取请求中的；没有返回 null
        /// </summary>
        public static string Get(string key)
        {
            HttpContext c = HttpContext.Current;
            if (c == null) return null;
            // AllKeys is checked first because indexing Response.Cookies by a missing name would
            // add an empty cookie to the response.
            HttpCookie ck = c.Response.Cookies.AllKeys.Contains(key) ? c.Response.Cookies[key] : c.Request.Cookies[key];
            return ck == null || ck.Value == null ? null : HttpUtility.UrlDecode(ck.Value);
        }

        public static void Set(string key, string value)
        {
            HttpContext c = HttpContext.Current;
            if (c == null) return;
            // Set replaces any cookie of the same name already added to this response.
            c.Response.Cookies.Set(new HttpCookie(key, HttpUtility.UrlEncode(value)) { Path = "/", Expires = DateTime.Now.AddYears(1) });
        }

        /// <summary>
        /// 删除 Cookie（置为过期）
        /// </summary>
        public static void Clear(string key)
        {
            HttpContext c = HttpContext.Current;
            if (c == null) return;
            // An expiry one day in the past tells the browser to drop the cookie; the path must
            // match the "/" used by Set.
            c.Response.Cookies.Set(new HttpCookie(key, "") { Path = "/", Expires = DateTime.Now.AddDays(-1) });
        }
    }
}
