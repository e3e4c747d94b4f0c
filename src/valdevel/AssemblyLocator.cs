/*
 * Loads the application's assemblies once, caches them with their embedded text resources, and
 * resolves type names, building some types at run time from database definitions. The static
 * constructor runs on first use and holds `loc` throughout. It finds the binary folder, registers
 * a resolve handler, and loads every top-level .dll and .exe not in `noFs`. It then reads every
 * manifest resource into `Ress`, starts the task manager unless `OutRunTask` is set, and runs each
 * configured auto-run action. `GetType` checks `Types`, then the loaded assemblies, then compiles
 * a "Valdevel." class from stored class and property rows; `Clear` drops such an entry so the next
 * `GetType` rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using SelveZa.cache;
using SelveZa.db;
using SelveZa.valdevel;
using SelveZa.valdevel.orm;
using SelveZa.log;
using SelveZa.util;
using SelveZa.valdevel.task;
using SelveZa.action;
using SelveZa.orm;

namespace SelveZa.valdevel
{
    public static class AssemblyLocator
    {
        /// <summary>
        /// Maps a file name with extension (e.g. "Foo.dll") to its full path. An entry is written
        /// for each scanned file that passes the `noFs` filter, before the load is attempted.
        /// </summary>
        private static readonly YDict files = new YDict();
        private static string _apppath;
        /// <summary>
        /// 应用程序路径
        /// </summary>
        public static string AppPath
        {
            get
            {
                // Computed once and then reused. When hosted on the web,
                // `HttpRuntime.AppDomainAppPath` is non-empty and the bin subfolder is used, so
                // "C:\site\" becomes "C:\site\bin\". Otherwise, or when reading it throws, the
                // Windows Forms startup folder is used. The trailing backslash lets callers append
                // a file name directly.
                if (string.IsNullOrEmpty(_apppath))
                {
                    try
                    {
                        if (!String.IsNullOrEmpty(HttpRuntime.AppDomainAppPath))
                        {
                            _apppath = HttpRuntime.AppDomainAppPath + "bin\\";
                        }
                        else
                        {
                            _apppath = Application.StartupPath + "\\";
                        }
                    }
                    catch (Exception ex)
                    {
                        _apppath = Application.StartupPath + "\\";
                    }
                    return _apppath;
                }
                else return _apppath;


            }


        }
        public static string GetFilesPath(string dll)
        {
            // Returns the full path recorded by the static constructor, or null when that file
            // name was never scanned.
            return files.GetStr(dll, null);
        }
        public static void Print(StringBuilder st) {
            st.AppendLine("AssemblyLocator");
            st.AppendLine("TypesCount:" + Types.Count);
            st.AppendLine("RessCount:" + Ress.Count);
            st.AppendLine("AssemblysCount:" + Assemblys.Count);
            st.AppendLine("filesCount:" + files.Keys.Count);
        }
        /// <summary>
        /// Fills `lsit` from the keys of `files` only while it is empty, then returns that same
        /// list instance on every call.
        /// </summary>
        public static List<string> GetAllFile() {
            if (lsit.Count == 0) {
                foreach (string f in files.Keys) {
                    lsit.Add(f);
                }
            }
            return lsit;
        }

        private static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            string name = args.Name.Split(',')[0];
            string file = string.Format(AppStartPath + "\\{0}.dll", name);
            Log.WriteLogs(file, "TypeFactory", MsgLevel.Error);
            return Assembly.LoadFile(file);
        }
  
        /// <summary>
        /// 类型缓存
        /// </summary>
        public static readonly SafeDictionary<string, Type> Types;
        /// <summary>
        /// 资源缓存
        /// </summary>
        public static readonly SafeDictionary<string, object> Ress;
        /// <summary>
        /// DLL缓存
        /// </summary>
        public static readonly SafeDictionary<string, Assembly> Assemblys;
        private static readonly object loc = new object();
        /// <summary>
        /// File names that the scan skips. Matching uses `EndsWith` on the full path, so
        /// "C:\bin\MyYtUtil.dll" is skipped as well as "YtUtil.dll".
        /// </summary>
        public static readonly string[] noFs = { "YtTemplateEngine.dll", 
                                                   "AipSdk.dll",
                                                   "Newtonsoft.Json.dll",
                                                   "YtFQuery.dll",
                                                   "YtJsEngine.dll",
                                                   "YtUtil.dll",
                                                   "Aliyun.OSS.dll",
                                                   "Oracle.DataAccess.dll",
                                                   "ThoughtWorks.QRCode.dll",
                                                   "Remotion.Data.Linq.dll",
                                                    "Devart.Data.Oracle.Vs.dll",
                                                    "Devart.Data.Oracle.dll",
                                                    "Newtonsoft.Json.dll",
                                                    "Devart.Data.dll",
                                                    "Iesi.Collections.dll",
                                                    "System.Data.SQLite.dll",
                                                    "Microsoft.Vbe.Interop.dll",
                                                    "office.dll",
                                                    "Microsoft.Office.Interop.Excel.dll",
                                                    "ICSharpCode.SharpZipLib.dll",
                                                    "IBM.Data.DB2.dll",
                                                    "Antlr3.Runtime.dll",
                                                   "YtClient.dll",
                                                   "IYtView.dll",
                                                   "LitJSON.dll",
                                                    "oip10.dll",
                                                    "OraOps10.dll"

                                               };
        /// <summary>
        /// Directory of this assembly's code base, set in the static constructor and used only to
        /// resolve dependencies in `MyResolveEventHandler`.
        /// </summary>
        private static readonly string AppStartPath;
        /// <summary>
        /// Backing list for `GetAllFile`, created empty in the static constructor.
        /// </summary>
        private  static List<string> lsit;
        public static bool isRead = false;

        /// <summary>
        /// The order matters. The resolve handler is registered before any `LoadFrom`, so
        /// dependencies of scanned assemblies can be found. Resources are read only after every
        /// assembly is loaded, and tasks and actions run last, once all caches exist.
        /// </summary>
        static AssemblyLocator()
        {
            Monitor.Enter(loc);
            try
            {
                if (isRead)
                {
                    return;
                }
                // The SQL output flag is on only when the `isOutSql` app setting is exactly "1".
                Dao.isOutSql = "1".Equals(StringUtil.AppStr("isOutSql"));
                isRead = true;
                lsit = new List<string>();
                Assemblys = new SafeDictionary<string, Assembly>();
                var cd = AppDomain.CurrentDomain;
                // `CodeBase` is a file URI. `UriBuilder.Path` keeps escapes such as "%20", so it
                // is unescaped before the directory is taken.
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                AppStartPath = Path.GetDirectoryName(path);
                cd.AssemblyResolve += MyResolveEventHandler;
                Log.WriteLogs("初始化类开始", "RR");
                Types = new SafeDictionary<string, Type>();
                Ress = new SafeDictionary<string, object>();

                // 获取程序集
               
                Log.WriteLogs(AppPath, "RR");
                // Only the top level of `AppPath` is scanned, with .dll files listed before .exe
                // files.
                List<string> fss = Directory.GetFiles(AppPath, "*.dll", SearchOption.TopDirectoryOnly).ToList();
                fss.AddRange(Directory.GetFiles(AppPath, "*.exe", SearchOption.TopDirectoryOnly).ToList());

                foreach (var f in fss)
                {
                    try
                    {
                        // `isNo` stays true for files to load and becomes false when the path ends
                        // with an excluded name.
                        bool isNo = true;
                        foreach (string s in noFs) {
                            if (f.EndsWith(s)) {
                                isNo=false;
                                break;
                            }                                
                        }
                        if (!isNo) {
                            continue;
                        }

                        var fsi = new FileInfo(f);
                        // Recorded before loading, so `files` also holds paths whose load then
                        // fails. Any failure here is logged under "INITERR" and the scan moves on
                        // to the next file.
                        files[fsi.Name] = f;
                        Assembly ass = Assembly.LoadFrom(f);
                        Assemblys.Add(fsi.Name, ass);
                        Log.WriteLogs(f, "RR");
                    }
                    catch (Exception ex)
                    {

                        Log.WriteLogs(f + ex.Message, "INITERR");
                    }
                }

                // One try covers every assembly, so the first exception from any resource read
                // ends the whole resource pass, and it is not logged.
                try
                {
                    // 遍历程序集，遍历资源
                    foreach (string key in Assemblys.Keys)
                    {
                        Assembly ass = Assemblys[key];
                        foreach (String path1 in ass.GetManifestResourceNames())
                        {
                            {
                                // 从流中获取内容,没有做文件大小验证
                                using (Stream stream = ass
                                        .GetManifestResourceStream(path1))
                                {
                                    if (stream != null)
                                    {
                                        using (StreamReader sr = new StreamReader(
                                                stream))
                                        {
                                            String txt = sr.ReadToEnd();

                                            // Keyed by manifest resource name alone, so a later
                                            // assembly with the same resource name overwrites an
                                            // earlier one. `StreamReader` decodes as UTF-8 unless
                                            // a byte-order mark says otherwise.
                                            Ress[path1] = txt;
                                          
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                { 
                }
                Log.WriteLogs("初始化类结束", "RR");

                Log.WriteLogs("开始检查表", "RR");
               
                // The task manager is started in this process only when the `OutRunTask` setting
                // is missing or empty.
                string ss = SysConfigManage.AppConfig("OutRunTask");
                if (string.IsNullOrEmpty(ss))
                    TaskManager.Instance.Start();

                // `AutoRunAction` is a comma-separated list of class names, and each is run
                // through `EveAction` with a "ClassName" parameter. Names are not trimmed, so "A,
                // B" passes " B" with its leading space. A failing action is logged and the next
                // one still runs.
                string ras = StringUtil.AppStr("AutoRunAction");
                Log.WriteLogs("AutoRunAction：" + ras, "RR");
                if (!String.IsNullOrEmpty(ras)) {
                    foreach (string an in ras.Split(',')) {

                        try
                        {
                            Log.WriteLogs("运行Action:" + an, "RR");
                            Dictionary<string, object> parms = new Dictionary<string, object>();
                            EveAction cea = new EveAction();
                            string to = null;
                            parms["ClassName"] = an;
                            object ost = cea.Exe(parms, null, null, null, null, out to);
                            Log.WriteLogs("运行Action:Return:" + ost, "RR");

                        }
                        catch (Exception ex)
                        {

                            Log.WriteLogs(ex);
                        }
                        
                    }
                }
            }
            finally
            {
                // Released in `finally`, so the early return and any exception also free the lock.
                Monitor.Exit(loc);
            }


        }

        /// <summary>
        /// 获取类型
        /// </summary>
        public static Type GetType(string typename)
        {
  
            // Cached null entries count as hits, so a "Valdevel." name already found missing
            // returns null without another database query. Misses for other names are not cached,
            // and every call repeats the assembly scan for them.
            if (Types.ContainsKey(typename))
                return Types[typename];
            else
            {

                // The first assembly in key order that defines the name wins.
                foreach (string key in Assemblys.Keys)
                {
                    Assembly ass = Assemblys[key]; 

                    Type type = ass.GetType(typename);
                    if (type != null)
                    {
                        Types[typename] = type;
                        return type;
                    }
                }
                
                // "Valdevel." is 9 characters long, so `Substring(9)` turns "Valdevel.sale_order"
                // into the class code "sale_order".
                if (typename.StartsWith("Valdevel."))
                {
                    using (OrmDao Orm = new OrmDao("VISDB"))
                    {
                        ValdevelClass dc = Orm.Get<ValdevelClass>(typename.Substring(9));
                        if (dc == null)
                        {
                            // Caches the miss so later calls skip the database lookup.
                            Types[typename] = null;
                            return null;
                        }

                        List<ValdevelClassPro> dps = Orm.Fd<ValdevelClassPro>("*", "dcode=?", dc.dcode);
                        StringBuilder sb = new StringBuilder();
                        // The generated class name drops underscores, so "sale_order" becomes
                        // "saleorder", while the table name keeps them: "valdevel_sale_order". A
                        // code that is still not a valid identifier throws before any source is
                        // built.
                        string cl = dc.dcode.Replace("_", "");
                        if (!System.CodeDom.Compiler.CodeGenerator.IsValidLanguageIndependentIdentifier(cl)) throw new Exception("无效的类编码：" + dc.dcode);
                        sb.Append("[OTable(");
                        sb.Append("AutoCreate=true");
                        sb.Append(",TableName=\"valdevel_" + dc.dcode + "\"");
                        if (!String.IsNullOrEmpty(dc.dname)) sb.Append("," + ValdevelManager.GetPro("CName", dc.dname));
                        if (!String.IsNullOrEmpty(dc.TextFiled)) sb.Append("," + ValdevelManager.GetPro("TextFiled", dc.TextFiled));
                        if (!String.IsNullOrEmpty(dc.deftag)) sb.Append("," + ValdevelManager.GetPro("DelBz", dc.deftag));
                        if (!String.IsNullOrEmpty(dc.dbconn)) sb.Append("," + ValdevelManager.GetPro("DbConn", dc.dbconn));

                        if (!String.IsNullOrEmpty(dc.treecoinfg)) sb.Append("," + ValdevelManager.GetPro("TreeConfig", dc.treecoinfg));
                        if (!String.IsNullOrEmpty(dc.porder)) sb.Append("," + ValdevelManager.GetPro("Order", dc.porder));
                        sb.Append(",StatusFiled=\"valdevel_status\"");
                        if (!String.IsNullOrEmpty(dc.statag))
                        {
                            // `statag` takes the form "edit|delete". "1,2|3" emits both status
                            // lists, "|3" emits only the delete statuses, and "1" emits only the
                            // edit statuses.
                            string[] statag = dc.statag.Split('|');
                            if (!String.IsNullOrEmpty(statag[0])) sb.Append("," + ValdevelManager.GetPro("AllowEditStatus", statag[0]));
                            if (statag.Length > 1 && !String.IsNullOrEmpty(statag[1])) sb.Append("," + ValdevelManager.GetPro("AllowDelStatus", statag[1]));
                        }

                        sb.Append(")]");
                        sb.AppendLine("public class " + cl + "{");
                        foreach (ValdevelClassPro dp in dps)
                        {
                            string sj = "";
                            // Field type is the input control's `OType` unless the property's
                            // `BaseType` overrides it. The identifier is checked against that type
                            // and its validation kind before it is emitted.
                            var dtype = ValdevelManager.GetContrl(dp.InputType);
                            var dbase = dtype.OType;
                            if (!String.IsNullOrEmpty(dp.BaseType)) dbase = dp.BaseType;
                            sj = dbase;
                            ValdevelManager.CheckIdentifiers(dp.pcode, sj, dp.ValidType);
                            sb.Append("[OField(");
                            sb.Append(ValdevelManager.GetPro("IsNull", dp.isNull)); //isNull
                            sb.Append("," + ValdevelManager.GetPro("IsKey", dp.IsKey)); //isKey
                            // The stored flag is written negated, so a property with `IsRepeat`
                            // true emits `IsRepeat=false`.
                            sb.Append("," + ValdevelManager.GetPro("IsRepeat", !dp.IsRepeat)); //IsRepeat
                            if (!String.IsNullOrEmpty(dp.DefValue)) sb.Append("," + ValdevelManager.GetPro("DefValue", dp.DefValue));
                            if (!String.IsNullOrEmpty(dp.InputType)) sb.Append("," + ValdevelManager.GetPro("InputType", dp.InputType));
                            if (!String.IsNullOrEmpty(dp.LName)) sb.Append("," + ValdevelManager.GetPro("Name", dp.LName));
                            if (!String.IsNullOrEmpty(dp.ItemStr)) sb.Append("," + ValdevelManager.GetPro("ItemStr", dp.ItemStr));
                            if (dp.IsLine) sb.Append("," + ValdevelManager.GetPro("IsLine", dp.IsLine));
                            if (dp.IsEndLine) sb.Append("," + ValdevelManager.GetPro("IsEndLine", dp.IsEndLine));
                            if (dp.IsLineEdit) sb.Append("," + ValdevelManager.GetPro("IsLineEdit", dp.IsLineEdit));
                            if (dp.IsApply) sb.Append("," + ValdevelManager.GetPro("IsApply", dp.IsApply));
                            if (dp.IsSearch)
                            {
                                sb.Append("," + ValdevelManager.GetPro("IsSearch", dp.IsSearch));
                            }
                            if (!String.IsNullOrEmpty(dp.ValidType))
                            {
                                sb.Append(",ValidType=ValidType." + dp.ValidType);
                            }
                            if (!String.IsNullOrEmpty(dp.RegStr)) sb.Append("," + ValdevelManager.GetPro("RegStr", dp.RegStr));

                            // Length and precision are emitted only when they are positive, so 0
                            // leaves them off the attribute.
                            if (dp.FLength > 0)
                            {
                                sb.Append("," + ValdevelManager.GetPro("Length", dp.FLength));
                            }
                            if (dp.FPrecision > 0)
                            {
                                sb.Append("," + ValdevelManager.GetPro("Precision", dp.FPrecision));
                            }
                            if (!String.IsNullOrEmpty(dp.InAlert))
                            {
                                sb.Append("," + ValdevelManager.GetPro("InAlert", dp.InAlert));
                            }

                            sb.AppendLine(")]");//OField End
                            sb.AppendLine("public "+sj + " " + dp.pcode+";");
                        }
                        // Fixed status and audit fields are appended after the user-defined
                        // fields. Their defaults are placeholder strings such as "{Now}" and
                        // "{UserId}".
                        sb.AppendLine("[OField(Name = \"状态\",DefValue = \"0\")]");
                        sb.AppendLine("public int valdevel_status;");
                        sb.AppendLine("[OField(Name = \"状态显示\")]");
                        sb.AppendLine("public string valdevel_status_text;");
                        sb.AppendLine("[OField(Name = \"状态改变时间\",DefValue = \"{Now}\")]");
                        sb.AppendLine("public DateTime valdevel_status_date;");
                        sb.AppendLine("[OField(Name = \"创建用户ID\",DefValue = \"{UserId}\",ReadOnlay=true)]");
                        sb.AppendLine("public int valdevel_c_userid;");
                        sb.AppendLine("[OField(Name = \"创建用户\",DefValue = \"{XName}\",ReadOnlay=true,Length=500)]");
                        sb.AppendLine("public string valdevel_c_xname;");
                        sb.AppendLine("[OField(Name = \"创建机构ID\",DefValue = \"{OrgCode}\",ReadOnlay=true)]");
                        sb.AppendLine("public int valdevel_c_orgcode;");
                        sb.AppendLine("[OField(Name = \"创建机构\",DefValue = \"{OrgName}\",ReadOnlay=true,Length=500)]");
                        sb.AppendLine("public string valdevel_c_orgname;");
                        sb.AppendLine("[OField(Name = \"所属平台\",DefValue = \"{Sid}\",ReadOnlay=true)]");
                        sb.AppendLine("public int valdevel_c_sid;");
                        sb.AppendLine("[OField(Name = \"创建时间\",DefValue = \"{Now}\",ReadOnlay=true)]");
                        sb.AppendLine("public DateTime valdevel_c_date;");
                        sb.AppendLine("[OField(Name = \"最近修改用户ID\",DefValue = \"{UserId}\")]");
                        sb.AppendLine("public int valdevel_l_userid;");
                        sb.AppendLine("[OField(Name = \"最近修改用户\",DefValue = \"{XName}\",Length=500)]");
                        sb.AppendLine("public string valdevel_l_xname;");
                        sb.AppendLine("[OField(Name = \"最近修改时间\",DefValue = \"{Now}\")]");
                        sb.AppendLine("public DateTime valdevel_l_date;");

                        sb.AppendLine("}");


                        // The compiled type is cached under the full "Valdevel." name, not under
                        // the generated class name.
                        Type t = ClassFactory.Compile(cl, sb.ToString());
                        Types[typename] = t;
                        return t;

                    }

                }
                else return null;
            }

           
            
           
        }
        /// <summary>
        /// Only run-time built types may be removed. Member mappings are dropped under both the
        /// compiled type's full name and the requested name, so the next `GetType` recompiles from
        /// current database rows. A cached null entry is just removed.
        /// </summary>
        public static void Clear(string typeName)
        {

            if (!typeName.StartsWith("Valdevel."))
                throw new Exception("不能移除内部类");
            if (Types.ContainsKey(typeName))
            {
                if (Types[typeName] != null) ObjectManager._typeMemberMappings.Remove(Types[typeName].FullName);
                Types.Remove(typeName);
                ObjectManager._typeMemberMappings.Remove(typeName);
            }
        }
        /// <summary>
        /// 获取模板文件
        /// </summary>
        public static object GetRes(string typename)
        {

            // The key is the manifest resource name, normally the assembly's default namespace
            // plus folder path and file name. The value is the resource text, or null when the
            // name is unknown.
            if (Ress.ContainsKey(typename))
                return Ress[typename];
            else
                return null;

        }

    }
}
