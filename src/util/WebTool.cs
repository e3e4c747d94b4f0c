/*
 * Helpers tied to the current request: virtual path mapping, and the image captcha check against
 * the session value "CheckCode".
 */
using SelveZa.session;

namespace SelveZa.util
{
    /// <summary>
    /// 网站工具
    /// </summary>
    public static class WebTool
    {
        /// <summary>
        /// 虚拟路径转物理路径（当前请求）
        /// </summary>
        public static string GetMapPath(string path)
        {
            return UTool.MapPath(path);
        }

        /// <summary>
        /// 校验图片验证码（会话中的 CheckCode，不区分大小写）
        /// </summary>
        public static bool CheckImgYzm(string code)
        {
            // Appending "" turns a missing session value into "", so the check returns false
            // instead of throwing.
            string rnd = SessionManager.Get("CheckCode") + "";
            // Lower-casing both sides makes "AbC" match "abc". An empty code never matches.
            return !string.IsNullOrEmpty(rnd) && !string.IsNullOrEmpty(code) && rnd.ToLower().Equals(code.ToLower());
        }
    }
}
