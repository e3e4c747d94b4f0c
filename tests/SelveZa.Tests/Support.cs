using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Net;
using SelveZa.action;
using Xunit;

// One test at a time: the tests share the program's static caches, and Mono can fail loading the
// MySQL driver on two threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelveZa.Tests
{
    /// <summary>
    /// Base of every test class: the test host stands in for the web application.
    /// </summary>
    public abstract class HostTest
    {
        static HostTest()
        {
            // Mono's HttpRuntime swaps in the web configuration system when first touched; outside a
            // web host that one has no appSettings, so the test host keeps its own App.config.
            FieldInfo cs = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object own = cs.GetValue(null);
            string unused = System.Web.HttpRuntime.AppDomainAppPath;
            cs.SetValue(null, own);
            // The test host folder is not bin/: hand AssemblyLocator the two dlls a bin/ would hold.
            foreach (Assembly a in new[] { typeof(EveAction).Assembly, typeof(Act).Assembly })
                if (!SelveZa.valdevel.AssemblyLocator.Assemblys.ContainsKey(a.GetName().Name + ".dll"))
                    SelveZa.valdevel.AssemblyLocator.Assemblys.Add(a.GetName().Name + ".dll", a);
        }
    }

    /// <summary>Runs an action as PageAction does: EveAction.Exe with the request's params and DB_Conn.</summary>
    public static class Act
    {
        public static object Run(string className, string opt, params object[] kv)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            p["ClassName"] = className;
            p["DB_Conn"] = "DbDefault";
            for (int i = 0; i + 1 < kv.Length; i += 2) p[(string)kv[i]] = kv[i + 1];
            string msg;
            return new EveAction().Exe(p, null, null, opt, new object[] { }, out msg);
        }
    }

    /// <summary>The started program (scripts/start.sh), brought up once for the HTTP tests.</summary>
    public class WebFixture
    {
        public static readonly string Root = FindRoot();
        public static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SELVEZA_PORT") ?? "8090") + "/ytbase/system/default.aspx";

        public WebFixture()
        {
            if (Get("ClassName=SelveZa.action.TestAction.Test") != null) return;
            ProcessStartInfo si = new ProcessStartInfo("bash", "scripts/start.sh") { WorkingDirectory = Root, UseShellExecute = false };
            using (Process p = Process.Start(si)) p.WaitForExit();
            for (int i = 0; i < 60 && Get("ClassName=SelveZa.action.TestAction.Test") == null; i++) System.Threading.Thread.Sleep(1000);
        }

        static string FindRoot()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "SelveZa.csproj"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }

        static CookieContainer jar;
        /// <summary>
        /// As a logged-in user (i8user, of the platform organisation) on host i8.task, a platform of sid 0
        /// (the TaskSid setting): with IsQyRight on, unlogged calls reach only LoginFilter.
        /// </summary>
        public static string LoggedIn(string query)
        {
            if (jar == null)
            {
                new LoginTests();
                using (SelveZa.db.Dao v = new SelveZa.db.Dao("VISDB"))
                {
                    v.En("delete from SYS_EP_SYSCONFIG where kid=?", 90800);
                    v.En("insert into SYS_EP_SYSCONFIG (kid,sid,url,sysname,orgcode) values (?,?,?,?,?)", 90800, 0, "i8.task", "i8", 905001);
                }
                using (SelveZa.db.Dao d = new SelveZa.db.Dao("DbDefault"))
                {
                    d.En("delete from DICTUSER where Userid=?", 908101);
                    d.En("insert into DICTUSER (Userid,Xname,UserName,Userpwd,Orgcode,Depid,Sid,Ifuse) values (?,?,?,?,?,?,?,?)",
                        908101, "I8用户", "i8user", SelveZa.util.StringUtil.GetMd5("i5pw"), 905001, 905011, 0, 1);
                }
                jar = new CookieContainer();
                Get("ClassName=SelveZa.action.LoginAction.Login&username=i8user&password=i5pw&OS=t", jar, "i8.task");
            }
            return Get(query, jar, "i8.task");
        }

        public static string Get(string query, CookieContainer cookies = null, string host = null)
        {
            byte[] b = GetBytes(query, cookies, host);
            return b == null ? null : System.Text.Encoding.UTF8.GetString(b);
        }

        /// <summary>host: the Host header, to reach the platform bound to that name.</summary>
        public static byte[] GetBytes(string query, CookieContainer cookies = null, string host = null)
        {
            try
            {
                HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(Url + "?" + query);
                rq.CookieContainer = cookies;
                if (host != null) rq.Host = host;
                rq.Timeout = 60000;
                using (WebResponse rs = rq.GetResponse())
                using (MemoryStream m = new MemoryStream())
                {
                    rs.GetResponseStream().CopyTo(m);
                    return m.ToArray();
                }
            }
            catch (WebException) { return null; }
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebFixture> { }
}
