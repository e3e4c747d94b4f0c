/*
 * Posts the current parameters to an HTTP address and returns the response text. Addresses are
 * limited to the host of a fixed base or of a base read from settings. The action skips the right
 * check, login lookup and database access.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;
using System.Linq;
namespace SelveZa.action
{
    public class JavaCallAction : BaseAction
    {
        /// <summary>
        /// These routing and control keys are never forwarded to the remote page.
        /// </summary>
        static readonly string[] noParam = { "jurl", "isgetuser", "timeout", "ClassName", "YtOpt", "DB_Conn", "YtAction" };
        public override DaoCreateType CtrateDaoType(string Method)
        {
            return DaoCreateType.No;
        }
        /// <summary>
        /// //1:是否需要权限
        /// </summary>
        /// <param name="Method"></param>
        /// <returns></returns>
        public override bool IsValidRight(string Method)
        {
            return false;
        }
        public override bool IsGetLoginUser(string Method)
        {
            return false;
        }
        /// <summary>
        /// 访问JAVA页面
        /// </summary>
        /// <param name="jurl"></param>
        /// <param name="isgetuser"></param>
        /// <returns></returns>
        public string call(string jurl, bool isgetuser, int timeout)
        {
            SelveZa.net.HSvr hs = new SelveZa.net.HSvr();
            string backv;
            //处理jurl
            string jbase = "http://203.0.113.10:84/";
            if (jurl.StartsWith("{"))
            {
                string tvalue = jurl.Substring(0, jurl.IndexOf("}"));
                tvalue = tvalue.Substring(1);
                jurl = jurl.Replace("{" + tvalue + "}", SelveZa.util.StringUtil.AppStr(tvalue));
                if (jurl.StartsWith("http:") || jurl.StartsWith("https:")) jbase = SelveZa.util.StringUtil.AppStr(tvalue);
            }
            // A relative jurl is appended to the base, so it always lands on the allowed host.
            if (!jurl.StartsWith("http:") && !jurl.StartsWith("https:"))
            {
                jurl = jbase + jurl;
            }
            //只访问固定地址或{配置项}地址的主机
            if (new Uri(jurl).Host != new Uri(jbase).Host) throw new Exception("不允许访问的地址【" + jurl + "】");
            hs.setUrl(jurl);
            // The timeout is applied only when positive; zero or a negative value keeps the
            // request's own default.
            if (timeout > 0)
            {
                hs.package.TimeOut = timeout;//访问源地址是否超时
            }
            // All remaining parameters are forwarded as POST fields under their own names.
            foreach (string key in Param.Keys)
            {
                if (!noParam.Contains(key))
                {
                    hs.Add(key, Param[key]);
                }
            }
            hs.setMethod("post");
            // yt_outhtml is set after the fields are added, so it is not sent to the remote page.
            Param["yt_outhtml"] = 1;
            backv = hs.get();
            return backv;
        }
    }
}
