/*
 * Writes tagged lines through the NLog singleton. Debug, Info and Error each prefix the text with
 * the level name, the class name and the client IP, and all three log at MsgLevel.Infor.
 */
using SelveZa.log;
using System.Web;

namespace SelveZa.log
{
    public class SysLog
    {
        public  const int LOG_LEVENL = 3;

        public static void Debug(string className, string content)
        {
            WriteLog("DEBUG", className, content);
        }

        public static void Info(string className, string content)
        {
            WriteLog("INFO", className, content);
        }
        public static void Error(string className, string content)
        {
            WriteLog("ERROR", className, content);
        }

        protected static void WriteLog(string type, string className, string content)
        {
            NLog.Instance.LogWrite("[" + type + "][" + className +"]["+ GetIPAddress()+"]" + content, MsgLevel.Infor);

        }
        public static string GetIPAddress()
        {
            string ip = "";
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {

                // When HTTP_VIA is present, the request is treated as proxied and X-Forwarded-For
                // is returned as sent, which may be a comma-separated list. Without HTTP_VIA,
                // REMOTE_ADDR is used, and outside a request the result is empty.
                if (null != HttpContext.Current.Request.ServerVariables["HTTP_VIA"])
                {
                    if (null != HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"])
                        ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
                    else
                        ip = HttpContext.Current.Request.UserHostAddress;
                }
                else
                    ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString();
                return ip;
            }
            else return "";
        }
    }
}
