/*
 * Forwards a page-visit record as a form POST to a host set by the "FwUrl" setting. It adds the
 * session id, the client IP and, when someone is logged in, the user's identity. The action needs
 * no right check and no database access.
 */
using System.Web.UI;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;
using SelveZa.session;
namespace SelveZa.action
{
    public class FwAction : BaseAction
    {
        /// <summary>
        /// //1:是否需要权限
        /// </summary>
        /// <param name="Method"></param>
        /// <returns></returns>
        public override bool IsValidRight(string Method)
        {
            // No right is required for any method, so EveAction skips RightManager.
            return false;
        }
        public override DaoCreateType CtrateDaoType(string Method)
        {
            //没有dao
            return DaoCreateType.No;
        }
        /// <summary>
        /// The target must have the same host as the "FwUrl" setting. An empty setting, or a
        /// different host, throws before any request is built, and a malformed sendUrl throws from
        /// the Uri constructor.
        /// </summary>
        public string coll(string sendUrl, string title, string fwUrl, string refUrl, string keywords, string brotype, string brover, string dycode, string atype, string areacode)
        {
            SelveZa.net.HSvr hs = new SelveZa.net.HSvr();
            //只发往配置项FwUrl地址的主机
            string fwbase = SelveZa.util.StringUtil.AppStr("FwUrl");
            if (string.IsNullOrEmpty(fwbase) || new System.Uri(sendUrl).Host != new System.Uri(fwbase).Host) throw new System.Exception("不允许访问的地址【" + sendUrl + "】");
            hs.setUrl(sendUrl);
            hs.Add("title", title);
            hs.Add("fwUrl", fwUrl);
            hs.Add("refUrl", refUrl);
            hs.Add("brotype", brotype);
            hs.Add("brover", brover);
            hs.Add("keywords", keywords);
            hs.Add("atype", atype);
            hs.Add("areacode", areacode);
            hs.Add("dycode", dycode);
            hs.Add("sessionId", SessionManager.GetGuid(""));
            hs.Add("addressIp", SelveZa.util.StringUtil.GetIPAddress());
            SelveZa.orm.LoginSys ls = LoginAction.GetLogin();
            if (ls != null)
            {
                hs.Add("userid", ls.UserID);
                hs.Add("xname", ls.XName);
                hs.Add("username", ls.UserName);
                hs.Add("usercode", ls.OUserId);
            }
            // The timeout is set to 1000 and the response is not read: "1" is returned whenever
            // the request call does not throw.
            hs.package.TimeOut = 1000;//访问源地址是否超时
            hs.setMethod("post");
            hs.get();
            return "1";
        }
    }
}
