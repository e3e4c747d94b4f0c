/*
 * Holds the settings for one HTTP request, plus fields for response headers and a redirect
 * location. Callers set the URL, method (default "post"), headers, parameters, encoding and flags
 * on one instance. GetParams then joins the parameter dictionary into a query-style string. Params
 * is created on first read, while Header and resHeards exist from construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelveZa.net.YtHttp.io;
using System.Net;
namespace SelveZa.net.YtHttp.orm
{
    /// <summary>
    /// 请求参数实体
    /// </summary>
    [Serializable]
    public class RequestPackage
    {
        private string _certAddress;

        /// <summary>
        /// get cookie 离开需要提交的键值对
        /// </summary>
        public Dictionary<string, string> cookievalues;
        /// <summary>
        /// Neither constructor assigns this, so it stays null until a caller sets a container.
        /// </summary>
        public CookieContainer cookies;


        /// <summary>
        /// 代理IP
        /// </summary>
        public String Proxy { get; set; }

        /// <summary>
        /// 请求内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 超时时间
        /// </summary>
        public int TimeOut { get; set; }

        public RequestPackage()
        {
            // Both constructors set TimeOut to 60000, so a timeout is always set without a caller
            // assigning it.
            this.TimeOut = 60000;
        }

        public RequestPackage(string requestUrl)
        {
            this.TimeOut = 60000;
            // Field initializers run before this body, so this overrides the empty-string default
            // of _requestURL; the value is stored as given, without checks.
            this._requestURL = requestUrl;
        }

        /// <summary>
        /// 发起请求URL
        /// </summary>
        private string _requestURL = string.Empty;
        public string RequestURL
        {
            get
            {
                return _requestURL;
            }
            set
            {
                _requestURL = value;
            }
        }

        /// <summary>
        /// Referer内容
        /// </summary>
        private string _refererURL = string.Empty;
        public string RefererURL
        {
            get
            {
                return _refererURL;
            }
            set
            {
                _refererURL = value;
            }
        }
        /// <summary>
        /// 设置请求URLEncode启用（默认启用，false时参数值按原样发送）
        /// </summary>
        public bool UrlEnCode = true;
        /// <summary>
        /// 请求参数
        /// </summary>
        private Dictionary<string, string> _params = null;
        public Dictionary<string, string> Params {
            get
            {
                // Creating the dictionary on first access means Params never returns null, and a
                // package whose parameters are never read allocates none.
                if (_params == null) _params = new Dictionary<string, string>(); return _params;
            }
        }

        /// <summary>
        /// Header标头内容
        /// </summary>
        private Dictionary<string, string> _header = new Dictionary<string, string>();
        public Dictionary<string, string> Header
        {
            get
            {
                return _header;
            }
        }
        /// <summary>
        /// 返回头字符串
        /// </summary>
        public Dictionary<string, string> resHeards = new Dictionary<string, string>();

        /// <summary>
        /// 请求方式
        /// </summary>
        private string _method = "post";
        public string Method
        {
            get
            {
                return _method;
            }
            set
            {
                _method = value;
            }
        }
        /// <summary>
        /// 支持的文件类型
        /// </summary>
        private string _accept = "*/*";
        public string Accept
        {
            get
            {
                return _accept;
            }
            set
            {
                _accept = value;
            }
        }
        /// <summary>
        /// 编码格式
        /// </summary>
        private Encoding _encoding = Encoding.ASCII;
        /// <summary>
        /// Starts as ASCII until set directly or through SetEncoding.
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                _encoding = value;
            }
        }

        public void SetEncoding(string encode)
        {
            // The name is resolved by YHttpContext.getEncoding and its result is assigned as
            // returned, replacing any previous Encoding.
            this.Encoding = YHttpContext.getEncoding(encode);
        }

        /// <summary>
        /// 上一页面的RootUrl
        /// </summary>
        private string _rootUrl = "";
        public string RootUrl
        {
            get
            {
                return _rootUrl;
            }
            set
            {
                _rootUrl = value;
            }
        }

        /// <summary>
        /// 开启保存掉线继续使用
        /// </summary>
        public bool isSaveCookie = false;
        /// <summary>
        /// 开启请求前刷新一下
        /// </summary>
        public bool isBeforeGetCookie = false;

        public bool KeepAlive = true;

        /// <summary>
        /// 是否自动重定向
        /// </summary>
        public bool AllowAutoRedirect = true;


        /// <summary>
        /// 返回地址重定向
        /// </summary>
        public string Location = null;

        public string CertAddress
        {
            get
            {
                return _certAddress;
            }
            set
            {
                _certAddress = value;
            }
        }

        /// <summary>
        /// content-type
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 获取参数字符串拼接
        /// </summary>
        /// <returns></returns>
        public string GetParams()
        {
            StringBuilder ParamString = new StringBuilder();
            // The loop reads the Params property rather than _params, so the dictionary is created
            // before _params[key] is used; on a fresh package this gives an empty loop instead of
            // a null dereference. Keys and values are appended as they are: UrlEnCode is not
            // applied here, and a null value contributes nothing after the "=".
            foreach (string key in Params.Keys)
            {
                ParamString.Append(key + "=" + _params[key] + "&");
            }
            // Every pair ends with "&", so one character is cut: {a:1, b:2} builds "a=1&b=2&" and
            // returns "a=1&b=2"; no parameters returns "".
            if (ParamString.Length > 0) ParamString.Length = ParamString.Length - 1;

            return ParamString.ToString();
        }

    }
}
