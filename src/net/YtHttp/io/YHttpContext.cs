/*
 * Sends HTTP requests through HttpWebRequest, mostly driven by an orm.RequestPackage that carries
 * the root and relative URL, parameters, headers, proxy, certificate path, cookies and timeout.
 * The fullest path is Send. It builds a GET query string or a request body with JoinParams,
 * applies headers through SetHeaderValue and a proxy through setProxy. It then writes response
 * cookies, response headers and the final URI back into the package, so a reused package carries
 * state from call to call. Most failures come back as an ArrayList with a different shape from a
 * success, and callers such as GetHtml and SendRStr tell the two apart by element count. HttpGet,
 * HttpPost and Downfile take a plain URL instead of a package.
 */
using System;
using System.Collections;
using System.Collections.Generic;using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Net.Sockets;
using System.Reflection;
using System.Collections.Specialized;

namespace SelveZa.net.YtHttp.io
{
    public static class YHttpContext
    {
        /// <summary>
        /// Separator that JoinParams places between key=value pairs.
        /// </summary>
        const char PARAM_SIGN = '&';
        /// <summary>
        /// Only builds the package, setting RootUrl next to the request URL given to the
        /// constructor; nothing is sent.
        /// </summary>
        public static orm.RequestPackage GetPackage(string rootUrl, string reqUrl)
        {
            orm.RequestPackage package = new orm.RequestPackage(reqUrl);
            package.RootUrl = rootUrl;
            return package;
        }
        /// <summary>
        /// 把Byte数组转为字符串
        /// </summary>
        /// <param name="by"></param>
        /// <param name="code">gbk|utf8</param>
        /// <returns></returns>
        public static string ByteToString(Byte[] by, string code)
        {
            // The name is lowercased and stripped of hyphens, so "UTF-8", "utf-8" and "Utf8" all
            // select UTF-8. A null name or any other name, "gbk" included, falls back to
            // Encoding.Default, the platform's default code page.
            if (code != null && "utf8".Equals(code.ToLower().Replace("-", "")))
                return Encoding.UTF8.GetString(by);
            else
                return Encoding.Default.GetString(by);
        }
        public static Encoding getEncoding(string encode)
        {
            // Uses the same name normalisation as ByteToString, but returns the Encoding instead
            // of decoding bytes.
            if (encode != null && "utf8".Equals(encode.ToLower().Replace("-", "")))
                return Encoding.UTF8;
            else
                return Encoding.Default;
        }
        /// <summary>
        /// 返回网页源码
        /// </summary>
        /// <param name="rooturl"></param>
        /// <param name="requrl"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        public static string GetHtml(string rooturl, string requrl, Encoding encode)
        {
            orm.RequestPackage package = new orm.RequestPackage(requrl);
            package.RootUrl = rooturl;
            // No cookie container is passed, so cookies are neither sent nor collected for this
            // fetch.
            ArrayList al = GetHtmlData(package, null, encode);
            // A successful GetHtmlData list has three entries (cookie container, page text, GUID),
            // while both failure shapes have two. A count of 3 is therefore the success test, and
            // on failure the last entry holds the error text.
            if (al != null && al.Count == 3)
            {
                return al[1].ToString();
            }
            else 
                throw new Exception(al[al.Count - 1].ToString());
        }
        /// <summary>
        /// 获取网页数据
        /// </summary>
        /// <param name="package">请求包</param>
        /// <param name="Cookie">http的Cookie</param>
        /// <param name="encode">编码</param>
        /// <returns>成功：0  Cookie，1  html，2  标识；失败：0  异常标记，1  错误信息</returns>
        public static ArrayList GetHtmlData(orm.RequestPackage package, CookieContainer Cookie, Encoding encode)
        {
            HttpWebRequest request;
            HttpWebResponse response;
            ArrayList al = new ArrayList();
            // The URL is RootUrl and RequestURL joined as plain strings; package.Params are not
            // appended here, unlike in Send and DownloadCode.
            request = WebRequest.Create(package.RootUrl + package.RequestURL) as HttpWebRequest;
            request.Referer = package.RootUrl + package.RefererURL;
            if (!string.IsNullOrEmpty(package.CertAddress))
            {
                // getCert also replaces the process-wide certificate policy, so this affects every
                // later request, not just this one.
                request.ClientCertificates.Add(getCert(package.CertAddress));
            }
            request.Timeout = package.TimeOut;
            request.Method = EHttpMethod.Get.ToString();
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; MALCJS; rv:11.0) like Gecko";            
            request.KeepAlive = true;
            // When Cookie is null, the request carries no cookies and the response cookies are not
            // kept.
            request.CookieContainer = Cookie;
            // setProxy leaves the default proxy in place when package.Proxy is null or empty.
            setProxy(package.Proxy, request);
            try
            {
                using (response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), encode))
                    {
                        // Response cookies are merged into the caller's container so it carries
                        // the session into later calls; the container itself, possibly null, goes
                        // to index 0.
                        if (Cookie != null) Cookie.Add(response.Cookies);
                        al.Add(Cookie);
                        al.Add(reader.ReadToEnd());
                        // Index 2 is a new GUID on every success.
                        al.Add(Guid.NewGuid().ToString());
                    }
                }
            }
            catch (WebException ex)
            {

                // Clearing discards any entries added before the failure, so the error list always
                // has exactly two entries: a marker and a message.
                al.Clear();
                al.Add("发生异常/n/r");
                // HTTP error statuses such as 404 or 500 come with a response whose body is read
                // with Encoding.Default and returned as the message. Failures with no response,
                // such as a timeout, return the exception message instead.
                WebResponse wr = ex.Response;
                if (wr != null)
                {
                    using (Stream stream = wr.GetResponseStream())
                    {
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(stream, System.Text.Encoding.Default))
                        {
                            al.Add(sr.ReadToEnd());
                        }
                    }
                }
                else
                {
                    al.Add(ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Non-web exceptions use the marker "5" plus a prefixed message, again giving two
                // entries.
                al.Clear();
                al.Add("5");
                al.Add("发生异常：" + ex.Message);
            }
            return al;
        }
        /// <summary>
        /// The proxy string is "host:port" or "host:port:user:password"; for example
        /// "proxyhost:8080:u:p" gives host proxyhost, port 8080 and credentials u/p. A missing or
        /// non-numeric port makes int.Parse or the index throw.
        /// </summary>
        private static void setProxy(string proxy,HttpWebRequest request)
        {
            if (!string.IsNullOrEmpty(proxy))
            {
                string[] tmp = proxy.Split(':');
                WebProxy wp = new WebProxy(tmp[0], int.Parse(tmp[1]));
                // Credentials are set only when there are exactly four parts; with three parts the
                // third is ignored.
                if (tmp.Length == 4)
                {
                    wp.Credentials = new NetworkCredential(tmp[2], tmp[3]);
                }
                request.Proxy = wp;
            }
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="package"></param>
        /// <param name="Cookie"></param>
        /// <returns></returns>
        public static Stream DownloadCode(orm.RequestPackage package, CookieContainer Cookie)
        {
            package.Location = null;
            // Stays null on any failure, so callers get null rather than an exception and no error
            // text.
            Stream _stream = null;
            string url = package.RootUrl + package.RequestURL;
            if (package.Params.Count > 0)
                url = string.Format("{0}?{1}", url, JoinParams(package.Params, package.UrlEnCode));
            HttpWebRequest myHttpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(url);
            myHttpWebRequest.AllowWriteStreamBuffering = true;
            if (!string.IsNullOrEmpty(package.CertAddress))
            {
                myHttpWebRequest.ClientCertificates.Add(getCert(package.CertAddress));
            }
            myHttpWebRequest.Timeout = package.TimeOut;
            // Sends the current process user's credentials to servers that ask for Windows
            // authentication.
            myHttpWebRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
            // A value of -1 removes the limit on response header length.
            myHttpWebRequest.MaximumResponseHeadersLength = -1;
            myHttpWebRequest.Accept = "image/png, image/svg+xml, image/*;q=0.8, */*;q=0.5";
            myHttpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; MALCJS; rv:11.0) like Gecko";
            myHttpWebRequest.Method = EHttpMethod.Get.ToString();
            myHttpWebRequest.Headers.Add("Accept-Language","zh-Hans-CN,zh-Hans;q=0.5");
            myHttpWebRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
            myHttpWebRequest.KeepAlive = true;
            myHttpWebRequest.CookieContainer = Cookie;
            setProxy(package.Proxy, myHttpWebRequest);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)myHttpWebRequest.GetResponse())
                {
                    using (Stream reader = response.GetResponseStream())
                    {
                        // The whole body is copied into memory before the response is disposed, so
                        // the returned stream stays readable after the connection closes.
                        _stream = new MemoryStream();
                        while (true)
                        {
                            int liTemp=reader.ReadByte();
                            if (liTemp == -1)
                            {
                                break;
                            }
                            _stream.WriteByte((byte)liTemp);
                        }
                        // Rewinds the stream so the caller reads from the first byte.
                        _stream.Position = 0;
                    }
                }
            }
            catch (WebException)
            {
                _stream = null;
            }
            catch (Exception)
            {
                _stream = null;
            }
            return _stream;
        }
        /// <summary>
        /// 请求数据，并返回结果列表
        /// </summary>
        /// <param name="package"></param>
        public static ArrayList Send(orm.RequestPackage package)
        {
            // Passes no cookie container and no user agent, so the default user agent and the
            // package's own cookie settings apply.
            return Send(package, null,null);
        }
        /// <summary>
        /// 返回字符串结果
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        public static string SendRStr(orm.RequestPackage package) {
            ArrayList _arr = Send(package);
            // Send returns one entry, the error text, on failure and two on success: the cookie
            // argument and the body bytes.
            if (_arr.Count == 1) throw new Exception(_arr[0].ToString());
            // This is a reference comparison with Encoding.UTF8; any other encoding is decoded
            // through ByteToString with "GBK", which maps to Encoding.Default.
            if (package.Encoding == Encoding.UTF8)
                return ByteToString(_arr[1] as byte[], "utf8");
            else
                return ByteToString(_arr[1] as byte[], "GBK");
        }
        /// <summary>
        /// On success the result holds [Cookie argument, body bytes], and on most failures a single
        /// string. The Cookie parameter is only echoed at index 0 and never attached to the
        /// request; cookies come from package.cookies. Errors while writing the request body are
        /// not caught and propagate as exceptions.
        /// </summary>
        public static ArrayList Send(orm.RequestPackage package, CookieContainer Cookie,string UserAgent)
        {
            // Start time for the slow-request log at the end.
            DateTime dt = DateTime.Now;
            ArrayList al = new ArrayList();
            HttpWebRequest hReq = null;
            HttpWebResponse hResp = null;
            string url = package.RootUrl + package.RequestURL;
            string meth = package.Method.ToString().ToLower();

            // The GET branch is chosen when Method equals "get" ignoring case. Every other method
            // takes the second branch, which sends a body.
            if (package.Method.ToLower() == EHttpMethod.Get.ToString().ToLower()) {
                if (package.Params.Count > 0)
                    {
                        // When the URL already has a query string, parameters are appended with
                        // "&"; for example "/list?page=1" with {q:x} becomes "/list?page=1&q=x".
                        if (url.IndexOf("?") > 0)
                            url = string.Format("{0}&{1}", url, JoinParams(package.Params, package.UrlEnCode));
                        else
                            url = string.Format("{0}?{1}", url, JoinParams(package.Params, package.UrlEnCode));
                    }
                hReq = System.Net.WebRequest.Create(url) as HttpWebRequest;
                    if (!string.IsNullOrEmpty(package.CertAddress))
                    {
                        hReq.ClientCertificates.Add(getCert(package.CertAddress));
                    }
                    hReq.Accept = package.Accept;
                    if(UserAgent!=null && UserAgent.Length>0)
                        hReq.UserAgent = UserAgent;
                    else
                        hReq.UserAgent = "Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; MALCJS; rv:11.0) like Gecko";
                    if (package.Header.Count > 0)
                    {
                        foreach (string s in package.Header.Keys)
                        {
                            // SetHeaderValue writes into the header collection directly, so
                            // headers that Headers.Add would reject can be set.
                            SetHeaderValue(hReq.Headers, s, package.Header[s]);
                        }
                    }
                    hReq.KeepAlive = package.KeepAlive;
                    hReq.AllowAutoRedirect = package.AllowAutoRedirect;
                    // With no container on the package and isSaveCookie set, a new container is
                    // created and stored on the package so later Send calls with the same package
                    // reuse it. An existing container is reused, and otherwise no cookies are
                    // handled.
                    if (package.cookies == null && package.isSaveCookie)
                    {
                        hReq.CookieContainer = new CookieContainer();
                        package.cookies = hReq.CookieContainer;
                        if (package.isBeforeGetCookie)
                        {
                            CookieCollection _coll = hReq.CookieContainer.GetCookies(hReq.RequestUri);
                        }
                    }
                    else if (package.cookies != null)
                    {
                        hReq.CookieContainer = package.cookies;
                    }
                    hReq.Referer = package.RootUrl + package.RefererURL;
                    hReq.Method = meth;
                    hReq.Timeout = package.TimeOut;
                    setProxy(package.Proxy, hReq);
            }
            else {
                // For non-GET methods the URL is used as given, and Params go into the body
                // instead of the query string.
                hReq = System.Net.WebRequest.Create(url) as HttpWebRequest;
                hReq.Timeout = package.TimeOut;
                string _cont = "";
                // A non-empty Content takes precedence; otherwise the parameters are joined in
                // form style.
                if (string.IsNullOrEmpty(package.Content))
                    _cont = JoinParams(package.Params, package.UrlEnCode);
                else
                    _cont = package.Content;
                // The body is encoded with package.Encoding, and ContentLength uses the byte
                // count, not the character count: "名=1" is 3 characters but 5 UTF-8 bytes.
                byte[] p = package.Encoding.GetBytes(_cont);
                if (package.ContentType != null && package.ContentType.Length > 0)
                    hReq.ContentType = package.ContentType;
                else
                    hReq.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                    if (!string.IsNullOrEmpty(package.CertAddress) )
                    {
                        hReq.ClientCertificates.Add(getCert(package.CertAddress));
                    }
                    hReq.Accept = package.Accept;
                    if(UserAgent!=null && UserAgent.Length>0)
                        hReq.UserAgent = UserAgent;
                    else
                        hReq.UserAgent = "Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; MALCJS; rv:11.0) like Gecko";
                    hReq.KeepAlive = package.KeepAlive;
                    hReq.AllowAutoRedirect = package.AllowAutoRedirect;
                    if (package.cookies == null && package.isSaveCookie)
                    {
                        hReq.CookieContainer = new CookieContainer();
                        package.cookies = hReq.CookieContainer;
                        if (package.isBeforeGetCookie)
                        {
                            CookieCollection _coll = hReq.CookieContainer.GetCookies(hReq.RequestUri);
                        }
                    }
                    else if (package.cookies != null)
                    {
                        hReq.CookieContainer = package.cookies;
                    }
                    if (package.Header.Count > 0)
                    {
                        foreach (string s in package.Header.Keys)
                            SetHeaderValue(hReq.Headers, s, package.Header[s]);
                    }
                    hReq.Referer = package.RootUrl + package.RefererURL;
                    hReq.Method = meth;
                    // ContentLength and the proxy must be set before GetRequestStream opens the
                    // connection, and the length must equal the bytes written.
                    hReq.ContentLength = p.Length;
                    setProxy(package.Proxy, hReq);
                    // The body is written here, before the try block, so a failure to connect
                    // while opening the request stream is thrown to the caller instead of being
                    // returned in the list.
                    using (Stream reqStream = hReq.GetRequestStream())
                    {
                        reqStream.Write(p, 0, p.Length);
                    }
            }
                    try
                    {
                        using (hResp = hReq.GetResponse() as HttpWebResponse)
                        {
                            using (Stream sReader = hResp.GetResponseStream())
                            {
                                // Response cookies are merged into package.cookies when there is
                                // one and are otherwise dropped.
                                if (hResp.Cookies.Count > 0)
                                {
                                    if (package.cookies != null)
                                        package.cookies.Add(hResp.Cookies);
                                }
                                if (hResp.Headers != null && hResp.Headers.Count > 0)
                                {
                                    // Every response header is copied into package.resHeards. A
                                    // name seen before has its value overwritten, and names from
                                    // earlier calls that are absent now are kept.
                                    foreach (string s in hResp.Headers.AllKeys)
                                        package.resHeards[s] = hResp.Headers[s];
                                }
                                al.Add(Cookie);
                                List<byte> list = new List<byte>();
                                while (true)
                                {
                                    // The body is read byte by byte until -1 and stored undecoded
                                    // at index 1; SendRStr decodes it.
                                    int i=sReader.ReadByte();
                                    if (i == -1)
                                    {
                                        al.Add(list.ToArray());
                                        break;
                                    }
                                    list.Add((byte)i);
                                }
                            }
                            // ResponseUri is the final address after any automatic redirects and
                            // is stored in package.Location.
                            if (hResp.ResponseUri != null)
                            {
                                package.Location = hResp.ResponseUri.AbsoluteUri;
                            }
                        }
                    }
                    catch (WebException ex)
                    {
                        // Logs the failure, then replaces the list with a single string: the error
                        // response body read as UTF-8, or the exception message when there is no
                        // response.
                        SelveZa.log.Log.WriteLogs("访问：" + url + "异常：" + ex.Message, "url", SelveZa.log.MsgLevel.Error);
                        al.Clear();
                        WebResponse wr = ex.Response;
                        if (wr != null)
                        {
                            using (Stream stream = wr.GetResponseStream())
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    al.Add(sr.ReadToEnd());
                                }
                            }
                        }
                        else
                        {
                            al.Add(ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions also become a single string entry after logging.
                        SelveZa.log.Log.WriteLogs("访问：" + url + "异常：" + ex.Message, "url", SelveZa.log.MsgLevel.Error);
                        al.Clear();
                        al.Add("发生异常/n/r" + ex.Message);
                    }
            double s1 = (DateTime.Now - dt).TotalMilliseconds;
            // s1 is in milliseconds, so dividing by 1000 compares seconds; for example 130000 ms
            // gives 130, which exceeds 120 and is logged.
            if (s1 / 1000 > 120)
            {
                SelveZa.log.Log.WriteLogs("访问：" + url + "时间过长：" + s1 + "S", "url", SelveZa.log.MsgLevel.Error);
            }
            return al;
        }
        /// <summary>
        /// Reads the non-public InnerCollection property by reflection and assigns the value on the
        /// underlying NameValueCollection. This skips WebHeaderCollection's checks on restricted
        /// headers and replaces any existing value. If the property is not found, nothing is set
        /// and no error is raised.
        /// </summary>
        public static void SetHeaderValue(WebHeaderCollection header, string name, string value)
        {
            var property = typeof(WebHeaderCollection).GetProperty("InnerCollection",
            System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);
            if (property != null)
            {
                var collection = property.GetValue(header, null) as NameValueCollection;
                collection[name] = value;
            }
        }
        /// <summary>
        /// Loads the certificate from the file at path ad. It also installs CertPolicy as the
        /// process-wide policy for ServicePointManager, which applies to all later requests, not
        /// only this one.
        /// </summary>
        public static System.Security.Cryptography.X509Certificates.X509Certificate getCert(string ad)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate myCertificate
                = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(ad);
            System.Net.ServicePointManager.CertificatePolicy = new CertPolicy();
            return myCertificate;
        }

        /// <summary>
        /// Values are URL-encoded unless urencode is false; keys are not. Dictionary keys are unique,
        /// so the separator is skipped only after the last pair. For example, {a:1, b:x y} gives
        /// "a=1&amp;b=x+y". A null or empty dictionary gives "".
        /// </summary>
        private static string JoinParams(Dictionary<string, string> param, bool urencode)
        {
            StringBuilder sb = new StringBuilder();
            if (param != null && param.Count > 0)
            {
                string last = param.Keys.Last<String>();
                foreach (string s in param.Keys)
                {
                    string tmp = param[s];
                    sb.AppendFormat("{0}={1}", s, urencode ? System.Web.HttpUtility.UrlEncode(tmp) : tmp);
                    if (s != last)
                        sb.Append(PARAM_SIGN);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Times out after 15 seconds and does not follow redirects, so a redirect response body is
        /// returned as is. The body is decoded as UTF-8, and exceptions, including HTTP error
        /// statuses, are rethrown to the caller, unlike Send.
        /// </summary>
        public static string HttpGet(string url)
        {
            var request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            request.Accept = "*/*";
            request.Timeout = 15000;
            request.AllowAutoRedirect = false;
            WebResponse response = null;
            string responseStr = null;
            try
            {
                response = request.GetResponse();
                if (response != null)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                    responseStr = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                request = null;
                response = null;
            }
            return responseStr;
        }
        /// <summary>
        /// HTTP POST方式请求数据
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">POST的数据</param>
        /// <returns></returns>
        public static string HttpPost(string url, string param)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "*/*";
            request.Timeout = 15000;
            request.AllowAutoRedirect = false;
            StreamWriter requestStream = null;
            WebResponse response = null;
            string responseStr = null;
            try
            {
                requestStream = new StreamWriter(request.GetRequestStream());
                requestStream.Write(param);
                // Closing the writer flushes and finishes the request body, which must happen
                // before GetResponse.
                requestStream.Close();
                response = request.GetResponse();
                if (response != null)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                    responseStr = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                request = null;
                requestStream = null;
                response = null;
            }
            return responseStr;
        }

        /*文件下载函数*/
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">文件URL全路径</param>
        /// <param name="desPath">存放文件根目录路径</param>
        /// <returns>返回文件存放位置全路径，如果文件不存在返回null</returns>
        public static string Downfile(string url, string desPath)
        {
            // DownloadFile throws on HTTP or write failures, and a relative desPath is resolved
            // against the current directory.
            using (WebClient l_WebClient = new WebClient())
            {
                l_WebClient.DownloadFile(url, desPath);
            }
            desPath = System.IO.Path.GetFullPath(desPath);
            if (!File.Exists(desPath))
            {
                return null;
            }
            return desPath;
        }
    }
    /// <summary>
    /// Accepts a server certificate only when certificateProblem is 0, meaning no problem was
    /// reported; getCert installs it for the whole process.
    /// </summary>
    class CertPolicy : System.Net.ICertificatePolicy
    {
        public bool CheckValidationResult(
            ServicePoint srvPoint,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            WebRequest request, int certificateProblem)
        {
            return certificateProblem == 0;
        }
    }
}
