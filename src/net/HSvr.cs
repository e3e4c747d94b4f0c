/*
 * Builds and sends requests to a remote action service and turns the replies into strings or
 * objects. An instance collects named parameters in package. When get runs it adds routing values
 * (class name, database connection, method and session id), sends the request through
 * YHttpContext.Send and decodes the reply as UTF-8 or GBK. get<T> and Submit<T> then convert that
 * text to a base type or deserialize it from JSON, returning default on any failure. Static state,
 * filled by initLoginInfo after login, holds the session id, the logged-in user, a set of right
 * codes and a map of settings, which HaveRight and GetParam read without further requests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Collections;
using SelveZa.net.YtHttp.orm;
using SelveZa.net.YtHttp.io;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.action;
using SelveZa.db;
using SelveZa.valdevel;
using SelveZa.valdevel.right;
using SelveZa.valdevel.orm;
namespace SelveZa.net
{
    /// <summary>
    /// HSvr 远程访问类服务器类
    /// </summary>
    public partial class HSvr
    {
        /// <summary>
        /// 请求基础的Url
        /// </summary>
        public static string BaseUrl;

        /**
         * 请求的Servlet类名
         */
        protected String className;

        /// <summary>
        /// Sent as DB_Conn; get fills in DbDefault when it is empty, and that value then stays on
        /// the instance.
        /// </summary>
        protected String dbconn;

        /**
        * 请求的Url
        */
        protected String url;

        private CookieContainer Cookie;

        /// <summary>
        /// 请求SD的session id
        /// </summary>
        private static String SessionId = null;
        /// <summary>
        /// 请求数据的数据
        /// </summary>
        public RequestPackage package = new RequestPackage();
        private Encoding _encoding = Encoding.UTF8;

        private String _requeststr;
        /// <summary>
        /// 请求后返回的字符串内容
        /// </summary>
        public String RequestStr
        {
            get
            {
                return _requeststr;
            }
        }
        private String UserAgent = null;

        /// <summary>
        /// Set by initLoginInfo; while it is null, GetParam(string) returns an empty SysParam.
        /// </summary>
        private static SelveZa.orm.LoginSys login_info = null;

        /// <summary>
        /// Used as a set: only the presence of a key matters, since every value written is true.
        /// </summary>
        private static Dictionary<string, bool> UserRights = new Dictionary<string, bool>();
        /// <summary>
        /// Keyed as org code, underscore, then the setting's Id, or its POValue when Id is 0; e.g.
        /// org 12 and Id 5 give 12_5.
        /// </summary>
        private static Dictionary<string, SelveZa.valdevel.orm.SysParam> Params = new Dictionary<string, SelveZa.valdevel.orm.SysParam>();
        private static readonly object loc = new object();
		private static bool isLoadParam;

        /// <summary>
        /// Caches session, rights and settings for the logged-in user. Must run before GetParam or
        /// HaveRight return anything real. Rights replace the previous user's; settings are merged
        /// into the existing map, keyed by organisation.
        /// </summary>
        public static void initLoginInfo(SelveZa.orm.LoginSys sys)
        {
            login_info = sys;
            // Stored before the first request so that both calls below already carry Yt_SessionId.
            SessionId = sys.SessionId;

            HSvr svrm = new HSvr("SelveZa.action.SysAction.getUserRight", "VISDB");
            List<VRight> rs = svrm.post<List<VRight>>();
            // The previous rights are dropped first; a null reply leaves the map empty, so
            // HaveRight then returns false for every code.
            UserRights.Clear();
            if (rs != null) {
				foreach (VRight r in rs)
                {
                    UserRights[r.RCode] = true;
                }
            }



            svrm = new HSvr("SelveZa.action.SysAction.getOParamByOrgCode", "VISDB");
            string oorgcode = "";
            // OOrgCode takes precedence over OrgCode when set, the same choice GetParam(string)
            // makes, so the keys written here match the keys read there.
            if (string.IsNullOrEmpty(login_info.OOrgCode))
            {
                oorgcode = login_info.OrgCode + "";
                svrm.Add("oorgcode", login_info.OrgCode);
            }
            else
            {
                oorgcode = login_info.OOrgCode + "";
                svrm.Add("oorgcode", login_info.OOrgCode);
            }
                
            List<SelveZa.valdevel.orm.SysParam> ps = svrm.post<List<SelveZa.valdevel.orm.SysParam>>();
			if(ps != null) {
                foreach (SelveZa.valdevel.orm.SysParam r in ps)
                {
                    // An Id of 0 falls back to POValue as the key suffix; a later entry with the
                    // same key replaces the earlier one.
                    if (r.Id == 0)
                    {
                        Params[oorgcode + "_" + r.POValue] = r;
                    }
                    else{
                        Params[oorgcode + "_" + r.Id] = r;
                    }
                }
            }
        }

		
		/// <summary>
		/// The number becomes its decimal text, e.g. 5 becomes "5", so int and string lookups hit
		/// the same key.
		/// </summary>
		public static SelveZa.valdevel.orm.SysParam GetParam(int paramname) {
			return GetParam(paramname + "");
		}
		
		/// <summary>
		/// Looks up under the logged-in user's OOrgCode, or OrgCode when that is empty; before
		/// login it returns a new, empty SysParam rather than null.
		/// </summary>
		public static SelveZa.valdevel.orm.SysParam GetParam(string paramname) {
            if (login_info != null)
            {
                if (!string.IsNullOrEmpty(login_info.OOrgCode))
                {
                    return GetParam(login_info.OOrgCode, paramname);
                }
                else
                {
                    return GetParam(login_info.OrgCode, paramname);
                }
            }
            else return new SelveZa.valdevel.orm.SysParam();
		}

        public static SelveZa.valdevel.orm.SysParam GetParam(int orgcode, string paramname)
        {
			return GetParam(orgcode + "",paramname);
		}
		
		public static SelveZa.valdevel.orm.SysParam GetParam(int orgcode, int paramname) {
			return GetParam(orgcode + "",paramname + "");
		}
		
		public static SelveZa.valdevel.orm.SysParam GetParam(string oorgcode, int paramname) {
			return GetParam(oorgcode,paramname + "");
		}
		
		public static SelveZa.valdevel.orm.SysParam GetParam(string oorgcode, string paramname) {
            string ckey = oorgcode + "_" + paramname;
            // A missing key also yields a fresh empty SysParam, so callers get an object either
            // way; e.g. oorgcode "12" and paramname "5" look up 12_5.
            if (Params.ContainsKey(ckey)) return Params[ckey]; else return new SelveZa.valdevel.orm.SysParam();
		}

		
		public static bool HaveRight(string rcode) {
			// Null or empty codes are refused up front; otherwise a right exists only if
			// getUserRight returned that code during the last initLoginInfo.
			if(string.IsNullOrEmpty(rcode)) {
				return false;
			}
			return UserRights.ContainsKey(rcode);
		}

		
		public static bool HaveRight(int rcode) {
			return HaveRight(rcode + "");
		}
		
        public static SelveZa.orm.LoginSys SysUser
        {
            get
            {
                return login_info;
            }
        }
        /// <summary>
        /// 添加COOKIE
        /// </summary>
        /// <param name="n"></param>
        /// <param name="v"></param>
        public void AddCookie(string n, string v)
        {
            // Only stored here; get turns each entry into a cookie for the request URL, and a
            // repeated name replaces the earlier value.
            cookievalues[n] = v;
        }
        /// <summary>
        /// 指插入后面无论返回什么都直接输出，方便直接输出数据
        /// 预设参数yt_directout控制
        /// </summary>
        public void directOut()
        {
            // The parameter is what matters on the server: PageAction compares yt_directout with
            // "1" and, on code 0, serializes only the data instead of the whole message.
            isDirectOut = true;
            Add("yt_directout", 1);
        }

        public void unDirectOut()
        {
            isDirectOut = false;
            // Removal only happens when the parameter is present, so this can be called whether or
            // not directOut ran.
            if (package.Params.ContainsKey("yt_directout"))
            {
                package.Params.Remove("yt_directout");
            }
        }

        public void setBaseUri(String url)
        {
            // new Uri throws UriFormatException for a relative or malformed string.
            this.baseUri = new Uri(url);

        }
        public HSvr(String classsname)
        {
            this.className = classsname;
        }

        public HSvr(String classsname, String dbconn)
        {
            this.className = classsname;
            this.dbconn = dbconn;
        }

        public void setMethod(String m)
        {
            package.Method = m;
        }

        public void setUrl(string url)
        {
            // When this is left empty, get falls back to the static BaseUrl.
            this.url = url;
            package.RequestURL = this.url;
        }

        public HSvr()
        {

        }

        public static void setSessionid(String sessionid)
        {
            // Replaces the shared session id for every instance; get attaches it as Yt_SessionId
            // whenever it is non-empty.
            SessionId = sessionid;
        }
        /// <summary>
        /// 添加请求参数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public HSvr Add(String param, Object p)
        {

            // Null values are skipped, so an earlier value under the same name stays. DateTime
            // goes out as yyyy-MM-dd HH:mm:ss text, lists and non-base objects as JSON, base types
            // through ToString (e.g. 5 becomes "5"). Returns this so calls can be chained.
            if (p != null)
            {
                if (p is DateTime)
                {
                    package.Params[param] = ((DateTime)p).ToString("yyyy-MM-dd HH:mm:ss");
                }

                else if (p is IList)
                {
                    package.Params[param] = StringUtil.toJson(p);
                }
                else if (BaseType.IsBaseType(p.GetType()))
                {
                    package.Params[param] = p.ToString();
                }
                else
                {
                    package.Params[param] = StringUtil.toJson(p);
                }

            }
            return this;
        }
        /// <summary>
        /// Spreads one object into many parameters: an IDictionary or YDict entry by entry with
        /// null values skipped, otherwise each mapped member under its MappingName. A base-typed
        /// member that is null is written as an empty string, while a null non-base member is
        /// skipped.
        /// </summary>
        public HSvr Add(Object obj)
        {
            if (obj != null)
            {
                if (obj is IDictionary)
                {
                    IDictionary dic = obj as IDictionary;
                    foreach (object key in dic.Keys)
                    {
                        object val = dic[key];
                        if (val != null)
                        {
                            if (BaseType.IsBaseType(val.GetType()))
                            {
                                // Only IDictionary entries get the fixed date format; YDict
                                // values, base-typed ones included, go through plain string
                                // concatenation.
                                if (val is DateTime)
                                {
                                    package.Params[key.ToString()] = ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss") + "";
                                }
                                else
                                {
                                    package.Params[key.ToString()] = val + "";
                                }
                            }
                            else
                            {
                                package.Params[key.ToString()] = StringUtil.toJson(val);
                            }
                        }
                    }
                    return this;
                }
                else if (obj is YDict)
                {
                    YDict dic = obj as YDict;
                    foreach (String key in dic.Keys)
                    {
                        Object val = dic[key];
                        if (val != null)
                        {
                            if (BaseType.IsBaseType(val.GetType()))
                            {
                                package.Params[key] = val + "";
                            }
                            else
                            {
                                package.Params[key] = StringUtil.toJson(val);
                            }
                        }
                    }
                    return this;
                }
                YMemberMappingCollection mms = ObjectManager.GetMemberMappings(obj.GetType());
                // An object with no member mappings cannot be flattened, so this throws with the
                // type's full name.
                if (mms == null) throw new Exception("不能获取:[" + obj.GetType().FullName + "]的配置信息！");
                foreach (YMemberMapping mm in mms)
                {
                    Object val = YReflectionUtils.GetMemberValue(mm.Member, obj);
                    if (BaseType.IsBaseType(mm.ValueType))
                    {
                        if (mm.ValueType == BaseType.DateTime)
                            package.Params[mm.MappingName] = ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss");
                        else
                        {
                            package.Params[mm.MappingName] = val + "";
                        }

                    }
                    else
                    {
                        if (val != null)
                            package.Params[mm.MappingName] = StringUtil.toJson(val);
                    }
                }
            }

            return this;
        }
        public String GetParams()
        {
            return package.GetParams();
        }
        public String get(String svrmethod)
        {
            _requeststr = "";
            // The fallback is written into package, so later calls on this instance keep it.
            if (string.IsNullOrEmpty(package.RequestURL)) package.RequestURL = BaseUrl;
            if (cookievalues.Count > 0)
            {
                package.cookievalues = cookievalues;
                if (package.cookies == null) package.cookies = new CookieContainer();
                // Each stored cookie is bound to RootUrl plus RequestURL, so that joined text has
                // to form an absolute URI.
                foreach (var c in cookievalues) package.cookies.Add(new Uri(package.RootUrl + package.RequestURL), new Cookie(c.Key, c.Value));
            }
            package.Encoding = this._encoding;
            // Routing values are added only when a class name is set; because Add overwrites by
            // name, calling get again resends the same values instead of duplicating them.
            if (!string.IsNullOrEmpty(className))
            {
                Add("ClassName", className);
                if (string.IsNullOrEmpty(dbconn))
                {
                    dbconn = "DbDefault";
                }
                Add("DB_Conn", dbconn);
                Add("yt_out_lay", 1);
            }
            // With no method given, YtOpt stays unset and the receiving page splits the method off
            // the end of ClassName.
            if (!String.IsNullOrEmpty(svrmethod)) Add("YtOpt", svrmethod);
            if (!String.IsNullOrEmpty(SessionId))
            {
                Add("Yt_SessionId", SessionId);
            }

            ArrayList rs = YHttpContext.Send(package, Cookie,UserAgent);
            // A one-element result means failure and carries the error text, and an empty text
            // becomes a generic server error; otherwise element 1 is read as the body bytes.
            if (rs.Count == 1)
            {
                if (rs[0] != null && rs[0].ToString().Length == 0)
                {
                    throw new Exception("500服务器内部错误");
                }
                throw new Exception(rs[0].ToString());
            }
           

            // Any encoding other than UTF-8 is decoded as GBK.
            if (package.Encoding == Encoding.UTF8)
            {
                _requeststr = YHttpContext.ByteToString(rs[1] as byte[], "utf8");
            }
            else
            {
                _requeststr = YHttpContext.ByteToString(rs[1] as byte[], "GBK");
            }


            return _requeststr;
        }

        public void setUserAgent(String ua)
        {
            UserAgent = ua;
        }
        public String get()
        {
            return get(null);
        }
        public T get<T>()
        {
            // An empty reply or any exception, a failed send or bad JSON included, yields
            // default(T), so a null or zero result can also mean failure; base types go through
            // BaseType.GetObject and everything else is read as JSON.
            try{
            setMethod("get");
            String rs = get();
            if (String.IsNullOrEmpty(rs)) return default(T);
            Type t = typeof(T);
            if (BaseType.IsBaseType(t))
            {
                return (T)BaseType.GetObject(t, rs);
            }
            return JsonHelper.DeserializeJsonToObject<T>(rs);
            }
            catch(Exception){
            return default(T);
            }
        }

        private Uri baseUri = null;

        private Dictionary<string, String> cookievalues = new Dictionary<string, string>();


        /// <summary>
        /// 指插入后面无论返回什么都直接输出，方便直接输出数据
        /// 预设参数yt_directout控制
        /// </summary>
        private bool isDirectOut = false;

        /// <summary>
        /// 返回调用结果，提交完成正常输出返回true否则输出false
        /// </summary>
        public bool Success = false;
        /// <summary>
        /// post调用完的后结果
        /// </summary>
        public BaseMsg RevMsg;

        /// <summary>
        /// 调用提交返回数据,响应结果
        /// </summary>

        public T Submit<T>()
        {
            // Same conversion as get<T>, except that package.Method is left as setMethod last set
            // it.
            try{
            String rs = get();
            if (String.IsNullOrEmpty(rs))
            {
                return default(T);
            }
            Type t = typeof(T);
            if (BaseType.IsBaseType(t))
            {
                return (T)BaseType.GetObject(t, rs);
            }
            return JsonHelper.DeserializeJsonToObject<T>(rs);
            }
            catch(Exception){
            return default(T);
            }
        }

        public T post<T>()
        {
            return this.post<T>((string)null);
        }




        public void setContentType(String contentType)
        {
            package.ContentType = contentType;
        }

        public void setContent(String content)
        {
            package.Content = content;
        }
        /// <summary>
        /// Drops every parameter, including routing values added by get and yt_directout;
        /// isDirectOut, cookies and the URL stay.
        /// </summary>
        public void Clear()
        {
            package.Params.Clear();
        }


    }


}
