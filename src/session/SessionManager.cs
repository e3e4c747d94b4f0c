/*
 * Null-tolerant access to the current request's session, plus an id manager that takes the session
 * id from a "Yt_SessionId" request value before falling back to the cookie.
 */
using System.Web;
using System.Web.SessionState;

namespace SelveZa.session
{
    /// <summary>
    /// 当前请求的会话（HttpContext.Current.Session）
    /// </summary>
    public static class SessionManager
    {
        private static HttpSessionState Session
        {
            // Null when there is no HttpContext or when the current handler has no session state.
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }

        /// <summary>
        /// 取会话值，无会话或无此键返回 null
        /// </summary>
        public static object Get(string key)
        {
            HttpSessionState s = Session;
            return s == null ? null : s[key];
        }

        /// <summary>
        /// 存入会话，返回会话ID（无会话时返回 null）
        /// </summary>
        public static string Set(string key, object value)
        {
            HttpSessionState s = Session;
            if (s == null) return null;
            s[key] = value;
            // The id is returned so that the caller can hand it to a client that does not use
            // cookies.
            return s.SessionID;
        }

        public static void Remove(string key)
        {
            HttpSessionState s = Session;
            if (s != null) s.Remove(key);
        }

        /// <summary>
        /// 当前会话ID；没有会话时返回 s
        /// </summary>
        public static string GetGuid(string s)
        {
            HttpSessionState ss = Session;
            // Returns the caller's fallback s when there is no session.
            return ss == null ? s : ss.SessionID;
        }
    }

    /// <summary>
    /// 会话ID：请求带 Yt_SessionId（HSvr.setSessionid）时取它，否则取 Cookie（web.config sessionIDManagerType）
    /// </summary>
    public class YtSessionIDManager : SessionIDManager, ISessionIDManager
    {
        string ISessionIDManager.GetSessionID(HttpContext context)
        {
            // The HttpRequest indexer searches the query string, form, cookies and server
            // variables. Re-implementing the interface member makes calls through
            // ISessionIDManager reach this method, while base.GetSessionID still gives the
            // cookie-based id.
            return context.Request["Yt_SessionId"] ?? base.GetSessionID(context);
        }
    }
}
