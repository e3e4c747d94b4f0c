/*
 * Static helpers for ASP.NET pages that read request parameters, URL fragments, config settings
 * and session values through HttpContext.Current, plus MD5 hashing, date strings, random numbers
 * and a table name pulled from SQL text. getRequestInt builds on getRequestValue, and the
 * three-argument Random keeps calling the two-argument one until it draws a value outside a given
 * array. The request, response and session helpers need a live request context; of these, only
 * getAttSession and removeSession check for one first.
 */
using System;
using System.Web;

namespace SelveZa.util
{
    public class UTool
    {
        /*
         * 输出到页面
         * */
        public static void outResponse(String msg)
        {
            System.Web.HttpContext.Current.Response.Write(msg);
        }

        /*
         * 获取请求参数
         * */
        public static string getRequestValue(String pa)
        {
            HttpRequest request = System.Web.HttpContext.Current.Request;
            // The query string wins over form fields, and Params, which also covers cookies and
            // server variables, is the last fallback; a name found in none of them gives null.
            if (request.QueryString[pa] != null) // get
            {
                return request.QueryString[pa] as String;
            }
            else if (request.Form[pa] != null)//post
            {
                return request.Form[pa] as String;
            }
            else if (request.Params[pa] != null)
            {
                return request.Params[pa] as String;
            }
            else
            {
                return null;
            }
        }
       
        /*
         * 获取请求参数(int)
         * */
        public static int getRequestInt(String pa)
        {
            string str = getRequestValue(pa);
            // Null or whitespace-only input becomes 0; any other text is trimmed and parsed, so
            // non-numeric text makes int.Parse throw a FormatException.
            if (str == null || str.Trim().Length == 0)
                return 0;
            else
                return int.Parse(str.Trim());

        }
        /// <summary>
        /// 根据key() 获取WebConfig的静态应用配置
        /// </summary>
        public static string getValueByConfig(String config)
        {
            try
            {
                // A missing key makes the AppSettings indexer return null, so ToString throws and
                // the catch turns that into a null result.
                return System.Configuration.ConfigurationSettings.AppSettings[config].ToString();
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// 取得当前地址后的参数 如.aspx?xxx=xxx&xx=xx
        /// </summary>
        public static string getRequesturlParam()
        {
            string ss = HttpContext.Current.Request.RawUrl;
            // Keeps everything from the first '&' on, including the '&' itself, so
            // "/a.aspx?id=1&x=2" gives "&x=2"; a URL with no '&' gives "".
            if (ss.IndexOf('&') > -1)
            {


                ss = ss.Substring(ss.IndexOf('&'));
            }
            else
            {
                ss = "";
            }
            return ss;
        }
        /// <summary>
        /// 取得URL路径
        /// </summary>
        public static string getURL()
        {
            string ss = HttpContext.Current.Request.Url.AbsoluteUri;
            ss = ss.Replace("http://", "").Trim();

            if (ss.IndexOf('/') > -1)
            {
                ss = ss.Substring(0, ss.LastIndexOf('/'));

            }
            return ss.Trim();
        }
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="str">原文</param>
        /// <returns>密文</returns>
        public static string md5(string str)
        {
            // Returns the MD5 digest as an uppercase hexadecimal string.
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }
        /// <summary>
        /// 获得系统当前时间 短格式
        /// </summary>
        public static string DateNow()
        {
            return System.DateTime.Now.ToString("yyyy-MM-dd");
        }
        public static string DateNow(string format)
        {
            return System.DateTime.Now.ToString(format);
        }
        /// <summary>
        /// 获得系统当前时间 长格式
        /// </summary>
        public static string DateNowLong()
        {
            return System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /*
        * 存入Session
        * */
        public static void setAttSession(string key, object o)
        {            
            // The session's string form is passed to log.Log before the value is stored.
            log.Log.write("s", System.Web.HttpContext.Current.Session.ToString());
            System.Web.HttpContext.Current.Session[key] = o;
        }
        /**
         * 根据key获取Session
         */
        public static object getAttSession(string key)
        {
            if (System.Web.HttpContext.Current != null)
            {
                // The key is wrapped in an Exception object and passed to log.Log.WriteLogs; the
                // exception is not thrown.
                log.Log.WriteLogs(new Exception(key));
                return System.Web.HttpContext.Current.Session[key];
            }
            else
                return null;

        }
       
        public static void removeSession(string key)
        {
            if (System.Web.HttpContext.Current != null)
            {
                log.Log.WriteLogs(new Exception(key));
                System.Web.HttpContext.Current.Session.Remove(key);
            }
        }

        /// <summary>
        /// 获取绝对物理路径
        /// </summary>
        public static string MapPaths(string p)
        {
            // Joins the application's physical root and p with a backslash after turning each '/'
            // into '\', so "img/a.png" becomes root + "\img\a.png"; the text of p is not otherwise
            // resolved.
            return System.Web.HttpContext.Current.Request.PhysicalApplicationPath + @"\" + p.Replace("/", @"\");
        }
        /// <summary>
        /// 获取绝对物理路径
        /// </summary>
        public static string MapPath(string p)
        {
            return System.Web.HttpContext.Current.Request.MapPath(p);
        }

        // Shared by both Random overloads, so calls within one clock tick still differ.
        static readonly Random random = new Random();
        /// <summary>
        /// 获取4位随机数
        /// </summary>
        public static int Random()
        {
            // Random is not thread-safe, so every draw takes the lock; the upper bound of Next is
            // exclusive, which gives values from 1000 to 9998.
            lock (random) return random.Next(1000, 9999);
        }
        /// <summary>
        /// 获取n至m的 随机数
        /// </summary>
        public static int Random(int strat, int end)
        {
            // Adding 1 to end makes end itself reachable, so Random(1, 6) returns 1 to 6.
            lock (random) return random.Next(strat, end + 1);
        }
        /// <summary>
        /// 获取n至m的数组的 随机数
        /// </summary>
        public static int Random(int strat, int end,int[]p)
        {
            // Returns -1 when p has more entries than end - strat; for the range 1 to 3 that means
            // three or more entries. Otherwise it keeps drawing until a value not found in p comes
            // up.
            if (p.Length > end - strat)
                return -1;

            while (true)
            {


                int num = Random(strat, end);
                if (!isHaveByArray(num, p))
                {
                    return num;
                }

            }
        }
        /*
         * 判断整型是否在数组内
         * */
        public static bool isHaveByArray(int d, int[] p)
        {
            // Linear scan; an empty array gives false.
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == d)
                {
                    return true;
                }

            }
            return false;

        }
        /*
		 * 获取最后的执行的Table
		 * */
        public static string getTableNameBySQL(string sql)
        {
            if(sql==null||sql.Trim().Length==0)
                return "";
            // Splits on single spaces only, so tabs and newlines stay inside tokens; the first
            // token equal to FROM, ignoring case, sets num. For "select * from users where id=1"
            // the result is "users".
            String[] ac = sql.Split(' ');
            int num = 0;
            for (int i = 0; i < ac.Length; i++)
            {
                if (ac[i].Trim().ToUpper().Equals("FROM"))
                {
                    num = i;
                    break;
                }
            }
            // Empty tokens from repeated spaces are skipped. With no FROM, num stays 0 and the
            // first non-empty token after the first one is returned, so "update t set x=1" gives
            // "t".
            for (int i = num + 1; i < ac.Length; i++)
            {
                if (ac[i].Trim().Length > 0)
                {
                    return ac[i].Trim();
                }
            }
            return "";

        }



    }
}
