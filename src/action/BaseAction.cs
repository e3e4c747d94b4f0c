/*
 * Base class for actions. It carries the state of one call: the Dao and OrmDao, the User and
 * IsLogin flag, the Param dictionary of incoming values, and the token and editable-field
 * settings. Virtual hooks let subclasses choose the transaction mode, connection group, right
 * checking and user loading for each method name, as Api and AreaDataAction do. Init(BaseAction)
 * copies that state so a second action can share it, and Init(Dao) builds the OrmDao around a
 * given Dao. Paging and output flags are stored as keys in Param, such as ispage, pagesize and
 * Yt_No_Out. The remaining helpers read typed parameters, check rights through RightManager, read
 * settings through SysConfigManage, write images or redirects to the current HttpContext, and
 * import Excel files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SelveZa.orm;
using SelveZa.db;
using SelveZa.valdevel.right;
using System.Data;
using SelveZa.log;
using SelveZa.util;
using System.IO;
using SelveZa.valdevel;
using SelveZa.cache;
using SelveZa.valdevel.orm;
using SelveZa.session;

namespace SelveZa.action
{
    public class BaseAction
    {
        /// <summary>
        /// The handler is static, so it is shared by every action instance. OutLog calls it with
        /// the message as sender and null event arguments.
        /// </summary>
        public static EventHandler _OutLog;
        public Dao dao { get; set; }
        public object[] ArrayParams { get; set; }

        public LoginSys User { get; set; }

        public bool IsLogin { get; set; }

        public OrmDao ormDao { get; set; }

        //用来接收参数值的，最后可以自动转化为实体类
        public YDict Param { get; set; }
        /// <summary>
        /// 后台交互时使用，自动加入基础where程序
        /// </summary>
        public bool IsAutoWhere { get; set; }
        /// <summary>
        /// 登录后返回的TokenId,为登录后的唯一标识
        /// </summary>
        public string TokenId { get; set; }
        /// <summary>
        /// APP页面允许编辑的列表项目,Tel,Logo，以逗号分开
        /// 授权后进行更新
        /// </summary>
        public string AllowEditFiled { get; set; }
        /// <summary>
        /// 是否检查允许编辑的字段，字段增删改操作
        /// </summary>
        public bool IsCheckEditFiled { get; set; }

        /// <summary>
        /// 针对MOB输出数据时，是否有标识分割
        /// </summary>
        public bool IsMobHaveTag { get; set; }




        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="action"></param>
        public void Init(BaseAction action)
        {
            // Copies references, not contents, so both actions share the same Param dictionary,
            // Dao and OrmDao. IsMobHaveTag and the cOrmDaos cache are not copied.
            this.dao = action.dao;
            this.ArrayParams = action.ArrayParams;
            this.User = action.User;
            this.IsLogin = action.IsLogin;
            this.ormDao = action.ormDao;
            this.Param = action.Param;
            this.IsAutoWhere = action.IsAutoWhere;
            this.TokenId = action.TokenId;
            this.AllowEditFiled = action.AllowEditFiled;
            this.IsCheckEditFiled = action.IsCheckEditFiled;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Param stays null until this method or Init(BaseAction) assigns it. The paging
            // helpers, the image output methods and the p* readers all index it.
            Param = new YDict();
        }
        public void Init(Dao dao)
        {
            this.dao = dao;
            // The OrmDao is built from the given Dao rather than from a connection name, and it is
            // not added to the cOrmDaos cache.
            ormDao = new OrmDao(dao);
        }
        /// <summary>
        /// 是否允许编辑，新增，修改，查询的字段
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public bool IsEditFiled(string v)
        {
            // Both sides are wrapped in commas so only whole entries match. With AllowEditFiled
            // set to "Tel,Logo", "Tel" matches but "Te" does not. The match is case-sensitive.
            return ("," + AllowEditFiled + ",").Contains("," + v + ",");
        }
        /// <summary>
        /// 输出base64位图片
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>


        public byte[] OutImageBase64(string base64)
        {
            // The Yt_No_Out flag is set before the input check, so it is present even when base64
            // is empty and null is returned.
            Param["Yt_No_Out"] = 1;
            if (!String.IsNullOrEmpty(base64))
            {
                // Convert.FromBase64String throws FormatException on malformed input. The bytes
                // are sent as image/jpeg whatever their real format.
                byte[] buff = Convert.FromBase64String(base64);
                HttpContext.Current.Response.ContentType = "image/jpeg";
                HttpContext.Current.Response.BinaryWrite(buff);
                return buff;
            }
            else
                return null;
        }

        /// <summary>
        /// 输出图片
        /// </summary>
        /// <param name="img"></param>

        public void OutImage(byte[] img)
        {
            Param["Yt_No_Out"] = 1;
            HttpContext.Current.Response.ContentType = "image/jpeg";
            HttpContext.Current.Response.BinaryWrite(img);
        }

        /// <summary>
        /// 输出图片地址
        /// </summary>
        /// <param name="path"></param>
        public void OutImagePath(string path)
        {
            Param["Yt_No_Out"] = 1;
            string pt = HttpContext.Current.Server.MapPath(path);
            // 只输出图片文件
            string ext = System.IO.Path.GetExtension(pt).ToLower();
            // GetExtension keeps the leading dot and the value is lowercased, so "a.PNG" is
            // checked as ".png". Entries in YFileLocal.ImgType must include the dot to match, and
            // any other file aborts with an exception naming the path.
            if (Array.IndexOf(YFileLocal.ImgType.Split(','), ext) < 0) throw new Exception("不是图片文件【" + path + "】");
            byte[] buff = YFileLocal.getByte(pt);
            HttpContext.Current.Response.ContentType = "image/jpeg";
            HttpContext.Current.Response.BinaryWrite(buff);
        }



		public string MapPath(string path)
        {
            // Request.MapPath resolves a relative path against the directory of the current
            // request and a rooted path against the site.
            return HttpContext.Current.Request.MapPath(path);
        }







        #region 公用函数





        /// <summary>
        /// 是否为内部调用方法,不解密参数，不返回错误到页面，而是抛出异常
        /// </summary>
        /// <returns></returns>
        public virtual bool IsInnerAction()
        { return false; }


        /// <summary>
        /// 创建事务性,方法一个
        /// true 创建事务
        /// false 不创建事务,需要手动提交事务
        /// </summary>
        public virtual DaoCreateType CtrateDaoType(string Method)
        {
            // Defaults to Transaction for every method. Api returns No and AreaDataAction returns
            // NoTransaction instead.
            return DaoCreateType.Transaction;
        }


        /// <summary>
        /// 创建OrmDao,不进行事务操作
        /// </summary>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public OrmDao createOrmDao(string dbconn)
        {
            return createOrmDao(dbconn, false);
        }

        /// <summary>
        /// 创建默认数据库连接,不进行事务操作
        /// </summary>
        /// <returns></returns>
        public OrmDao createOrmDao()
        {
            return createOrmDao("DbDefault", false);
        }


        /// <summary>
        /// Holds one OrmDao per connection name for this action instance. The cache is filled by
        /// createOrmDao and read back by getOrmDaos.
        /// </summary>
        Dictionary<string, OrmDao> cOrmDaos = new Dictionary<string, OrmDao>();
        /// <summary>
        /// 创建OrmDao
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="isTransaction">是否进行事务操作,如果点击此方法则目前统一数据的操作需要自行提交事务,提交或者回滚</param>
        /// <returns></returns>
        public OrmDao createOrmDao(string dbconn, bool isTransaction)
        {
            // A cached OrmDao is returned as is, so isTransaction only has an effect on the first
            // call for a name. For example, createOrmDao("X") followed by createOrmDao("X", true)
            // returns the first object and never calls Begin.
            if (cOrmDaos.ContainsKey(dbconn))
                return cOrmDaos[dbconn];
            OrmDao s = new OrmDao(dbconn);
            if (isTransaction)
            {
                s.getDao().Begin();
            }
            cOrmDaos[dbconn] = s;
            return s;
        }


        public List<OrmDao> getOrmDaos()
        {
            // Returns null rather than an empty list when no OrmDao was created, so callers must
            // check for null before iterating.
            if (cOrmDaos.Count == 0) return null;
            List<OrmDao> list = new List<OrmDao>();
            foreach (string key in cOrmDaos.Keys)
                list.Add(cOrmDaos[key]);
            return list;
        }



        /// <summary>
        /// 获得数据库分组,默认不需要改方法
        /// </summary>
        /// <returns></returns>
        public virtual string getDbConn(string Method)
        {
            // Returns null unless a subclass overrides it; AreaDataAction, for example, returns
            // "DbDefault".
            return null;
        }

        /// <summary>
        /// 是否有效方法,默认全部有效
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValidRight(string Method)
        {
            // Defaults to true for every method. Api and AreaDataAction override it to return
            // false.
            return true;
        }

        /// <summary>
        /// 是否自动获得用户信息
        /// </summary>
        /// <returns></returns>
        public virtual bool IsGetLoginUser(string Method)
        {
            return true;
        }



        /// <summary>
        /// 是否是允许当前用户有当前权限
        /// </summary>
        /// <param name="rcode">权限码</param>
        /// <returns></returns>
        public bool HaveRight(string rcode)
        {
			// The error text set by RightManager.HaveRight is discarded, and only the boolean
			// result reaches the caller.
			string eror="";
            return RightManager.HaveRight(User, rcode, out eror);
        }


        public bool HaveRights(params string[] p)
        {
            string[] rs = null;
            // A single argument with a comma after its first character is split, so
            // HaveRights("10,20") behaves like HaveRights("10","20"). The codes are checked in
            // order and the check stops at the first one that passes.
            if (p.Length == 1 && p[0].IndexOf(',') > 0)
            {
                rs = p[0].Split(',');
            }
            else
            {
                rs = p;
            }
            if (rs.Where(a => HaveRight(a)).Any())
            {
                return true;
            }
            return false;
        }



        public void clearPageInfo()
        {
            // Removes all four paging keys. stopPage, by contrast, removes only ispage and keeps
            // pagesize and page for a later startPage.
            Param.Remove("ispage");
            Param.Remove("pagesize");
            Param.Remove("page");
            Param.Remove("isProjectSetPage");
        }
        /// <summary>
        /// 取消当前翻页
        /// </summary>
        public void stopPage()
        {
            if (Param.ContainsKey("ispage"))
            {
                Param.Remove("ispage");
            }
        }

        public void startPage()
        {
            Param["ispage"] = 1;
        }

        public void setPageInfo(int pagesize, int page)
        {
            // setPageInfo(20, 3) stores ispage 1, pagesize 20, page 3 and isProjectSetPage 1.
            // clearPageInfo removes all of these keys again.
            Param["isProjectSetPage"] = 1;
            Param["ispage"] = 1;
            Param["pagesize"] = pagesize;
            Param["page"] = page;
            Param["isProjectSetPage"] = 1;
        }

        /// <summary>
        /// 不出条数
        /// </summary>



        public void notOutDataCount()
        {
            Param["notOutDataCount"] = 1;
        }










        public bool HaveRight(int rcode)
        {
            // The int code is turned into its decimal text, so HaveRight(15) checks the code "15".
            return HaveRight(rcode + "");
        }
        /// <summary>
        /// 判断用户是否拥有当前角色信息
        /// </summary>
        /// <param name="rcode"></param>
        /// <returns></returns>
        public bool HaveRole(string rcode)
        {
            return RightManager.HaveRole(User, rcode);
        }

        /// <summary>
        /// 获得所有可以操作的菜单,用于菜单页面初始化
        /// </summary>
        /// <returns></returns>
        public string Auth()
        {
            return RightManager.Auth(this);
        }


        public void Aw()
        {
            // Only sets IsAutoWhere to true; nothing in this class sets it back to false.
            IsAutoWhere = true;
        }


        /// <summary>
        /// 获得当前用户的下级部门,未登录抛出异常
        /// </summary>
        /// <param name="bhmy"></param>
        /// <returns></returns>
        public string GetMyDept(bool bhmy)
        {
            // Uses this action's dao together with the User. A call made without a login fails
            // with an exception instead of returning an empty result.
            if (IsLogin)
                return RightManager.GetChildDepartIds(User, dao, bhmy);
            else
                throw new Exception("未登录不能获取！");
        }

        public void Log(string msg)
        {
            SelveZa.log.Log.write("action", msg);
        }

        public object GetObject(String classname)
        {
            // Passes the inner Param collection of the YDict, not the YDict itself.
            return EveAction.GetObject(classname, Param.Param);
        }
        public object GetObject(String classname, string[] keys)
        {
            return EveAction.GetObject(classname, keys);

        }
        /// <summary>
        /// 传入YtWsMapping对象获得一个以classname为名的对象
        /// </summary>
        /// <param name="m">YtWsMapping集合</param>
        /// <param name="keys">数组中为YtWsMapping中的beanname</param>
        /// <returns></returns>
        public object GetObject(YMemberMappingCollection m, string[] keys)
        {
            return EveAction.GetObject(m, keys);
        }



        /// <summary>
        /// 跳转指定页面
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GoPage(string url)
        {
            //框架页面
            return "<iframe src='" + HttpUtility.HtmlAttributeEncode(url) + "' frameborder='0' class='layadmin-iframe'></iframe>";
        }

        /// <summary>
        /// 跳转指定页面
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public string GoTempPage(string temp)
        {
            
            return GoTempPage(temp, null);
        }
        /// <summary>
        /// 跳转指定页面
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public string GoTempPage(string temp, string param)
        {
            
            // The template name and extra parameters are appended without encoding. GoPage then
            // attribute-encodes the whole url, so GoTempPage("list", "id=5") targets
            // /eptemp.aspx?t=list&id=5.
            string url = "/eptemp.aspx?t=" + temp;
            if (!String.IsNullOrEmpty(param))
                url += "&" + param;
            return GoPage(url);
        }

        /// <summary>
        /// 获得VIS当前配置,没有配置返回默认值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String GetSysParamStr(int id)
        {
            return SysConfigManage.GetParamStr(id);
        }
        /// <summary>
        /// 获得当前系统配置的，当前用户所属机构系统参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String GetSysSParamStr(int id)
        {
            return SysConfigManage.GetSParamStr(id);
        }
        /// <summary>
        /// 获得VIS当前配置,没有配置返回false
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GetSysParamBool(int id)
        {
            string c = SysConfigManage.GetParamStr(id);
            if (String.IsNullOrEmpty(c)) return false;
            // Only "1", or "true" in any letter case, counts as true. Null, empty or any other
            // text such as "yes" gives false.
            if ("1".Equals(c) || "true".Equals(c.ToLower())) return true;
            return false;
        }
        /// <summary>
        /// 获得当前系统配置的，当前用户所属机构系统参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GetSysSParamBool(int id)
        {
            // Uses the same parsing as GetSysParamBool on the value from GetSParamStr.
            // GetSysSParam below repeats this logic exactly.
            string c = SysConfigManage.GetSParamStr(id);
            if (String.IsNullOrEmpty(c)) return false;
            if ("1".Equals(c) || "true".Equals(c.ToLower())) return true;
            return false;
        }

        /// <summary>
        /// 获得VIS当前配置,没有配置返回0
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetSysParamInt(int id)
        {
            return SysConfigManage.GetParamInt(id);
        }
        /// <summary>
        /// 获得当前系统配置的，当前用户所属机构系统参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetSysSParamInt(int id)
        {
            return SysConfigManage.GetSParamInt(id);
        }

        /// <summary>
        /// 获得当前用户所属机构系统参数,没有配置返回false
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GetSysSParam(int id)
        {
            string c = SysConfigManage.GetSParamStr(id);
            if (String.IsNullOrEmpty(c)) return false;
            if ("1".Equals(c) || "true".Equals(c.ToLower())) return true;
            return false;
        }

        /// <summary>
        /// 获得VIS当前配置,没有配置返回0
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public decimal GetSysParamDecimal(int id)
        {
            return SysConfigManage.GetParamDecimal(id);
        }
        /// <summary>
        /// 获得当前系统配置的，当前用户所属机构系统参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public decimal GetSysSParamDecimal(int id)
        {
            return SysConfigManage.GetSParamDecimal(id);
        }



        /// <summary>
        /// 获得当前系统配置的机构编码
        /// </summary>
        /// <returns></returns>
        public int GetSOrgCode()
        {
            // Reads the orgcode field of the object returned by SysConfigManage.getConfig.
            return SysConfigManage.getConfig().orgcode;
        }

        /// <summary>
        /// Excel数据转数据表
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public DataTable fromExcel(string path, string taname)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new Exception("待导入文件不能为空！");
            }
            // path is a virtual path and is mapped to a physical file before the existence check.
            string filepath = MapPath(path);
            if (!System.IO.File.Exists(filepath))
            {
                throw new Exception("待导入文件不存在");
            }

            if (string.IsNullOrEmpty(taname))
            {
                // Without a sheet name, the first entry returned by GetExcelTabName is used,
                // converted to text.
                taname = StringUtil.GetExcelTabName(filepath)[0] + "";
            }
            return StringUtil.GetDataByExcel(filepath, taname);
        }
        /// <summary>
        /// Excel数据转数据表
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public DataTable fromExcel(string path)
        {
            return fromExcel(path, null);
        }
        /// <summary>
        /// Excel数据转数据表
        /// </summary>
        /// <returns></returns>
        public DataTable fromExcel()
        {
            string path = null;
            if (Param.ContainsKey("excelfilepath"))
            {
                // The excelfilepath value is converted to text, and its absence is reported as an
                // exception rather than returning null.
                path = Param["excelfilepath"] + "";
            }else{
                throw new Exception("excelfilepath参数不存在！");
            }
            return fromExcel(path, null);
        }

        /// <summary>
        /// 删除导入的Excel文件（只删.xls/.xlsx文件）
        /// </summary>
        public void deleteExcelFile()
        {
            string path = null;
            if (Param.ContainsKey("excelfilepath"))
            {
                path = Param["excelfilepath"] + "";
                // The extension is lowercased, so ".XLSX" also qualifies. Other file types and a
                // missing key are ignored without error.
                string ext = System.IO.Path.GetExtension(path).ToLower();
                if (ext == ".xls" || ext == ".xlsx") deleteFile(path);
            }
        }
        /// <summary>
        /// 删除文件（供子类调用，不作为请求可调用的方法）
        /// </summary>
        /// <param name="path"></param>
        protected void deleteFile(string path)
        {
            string filepath = MapPath(path);
            if (System.IO.File.Exists(filepath))
            {
                try
                {
                    // Any exception from File.Delete is caught and ignored, so the method returns
                    // normally even if the file remains.
                    System.IO.File.Delete(filepath);
                }
                catch (Exception)
                {
                 
                }
            }
        }

        /// <summary>
        /// 支持跨域
        /// </summary>
        public void allowOrigin()
        {
            // Outside a web request HttpContext.Current is null and no headers are added. Inside
            // one, both headers are set to the wildcard.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Response.Headers.Add("Access-Control-Allow-Origin", "*");
                HttpContext.Current.Response.Headers.Add("Access-Control-Allow-Headers", "*");
            }
        }


        public void OutLog(string msg)
        {
            if (_OutLog != null)
            {
                _OutLog(msg, null);
            }
        }
        /// <summary>
        /// 获得传入的参数信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool pExits(string param)
        {
            return Param.ContainsKey(param);
        }
        public bool pBool(string param)
        {
            if (pExits(param))
            {
                // Only the exact text "1" is true here, so "true" returns false. This differs from
                // GetSysParamBool.
                return "1".Equals(this.Param.GetStr(param, "0"));
            }
            return false;
        }

        public string pString(string param)
        {
            // Returns null when the key is missing.
            return this.Param.GetStr(param, null);
        }


        public int pInt(string param)
        {
            return this.Param.GetInt(param, 0);
        }
        /// <summary>
        /// 获得传入的参数信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public long pLong(string param)
        {
            // A missing key defaults to "0" and yields 0. Text that long.Parse cannot read throws
            // FormatException.
            return long.Parse(Param.GetStr(param, "0"));
        }
        /// <summary>
        /// 获得传入的参数信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public double pDouble(string param)
        {
            return this.Param.GetDouble(param, 0);
        }
        /// <summary>
        /// 获得传入的参数信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public decimal pDecimal(string param)
        {
            // The value is read as a double and then cast, so it carries double precision into the
            // decimal.
            return (decimal)this.Param.GetDouble(param, 0);
        }
        /// <summary>
        /// 获得传入的日期，按照ISO格式,yyyy-MM-dd HH:mm:ss
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public DateTime pDate(string param)
        {
            if (pExits(param))
            {
                // A missing key gives DateTime.MinValue. Present values are converted by
                // BaseType.GetObject, which turns empty or unparseable text into MinValue.
                return (DateTime)(BaseType.GetObject(BaseType.DateTime, Param[param]));
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// 验证IP地址是否为当前方法授权的IP
        /// </summary>
        /// <param name="action"></param>
        public void VaildIp(string action)
        {
            string iPAddress = StringUtil.GetIPAddress();
            using (OrmDao orm = new OrmDao("VISDB"))
            {
                // Passes only if an IpBmd row on the VISDB connection matches both the caller's IP
                // and the action name. The OrmDao is disposed before the exception is thrown.
                IpBmd cfg = orm.Get<IpBmd>("*", "ipadr=? and actionname=?", iPAddress, action);
                if (cfg != null)
                    return;
            }
            throw new Exception("未授权的IP=" + iPAddress);
        }

        /// <summary>
        /// 验证图片验证码照
        /// </summary>
        /// <param name="vercode"></param>
        public void VaildImgCode(string vercode)
        {
            string rnd = SessionManager.Get("CheckCode") + "";
            // The stored CheckCode value is checked before the user input, so a missing session
            // value is reported before an empty code. The comparison ignores case, so "aB3x"
            // matches "AB3X".
            if (string.IsNullOrEmpty(rnd))
                throw new Exception("获取验证码失败");
            if (String.IsNullOrEmpty(vercode))
                throw new Exception("验证码不能为空！");
            if (!rnd.ToLower().Equals(vercode.ToLower()))
                throw new Exception("验证码错误！");
        }
        /// <summary>
        /// 跳转到指定地址
        /// </summary>
        /// <param name="p"></param>
        public void Redirect(string p)
        {
            if (String.IsNullOrEmpty(p)) return;
            // Null or empty targets are ignored. HttpResponse.Redirect with one argument ends the
            // response after sending the redirect.
            HttpContext.Current.Response.Redirect(p);
        }

        /// <summary>
        /// 切换到阶段加载页
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public void RedirectPage(string p)
        {
            // p is appended to the query string without encoding, so any characters it contains
            // are carried into the target URL unchanged.
            Redirect("/ytbase/system/default.aspx?yt_out_lay=1&YtAction=BaseIEx&ClassName=EPro.page.BaseView&YtOpt=view&p=" + p + "&adminiframepage=1&yt_outhtml=1");

        }
        #endregion

    }
}
