using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Net;
using SelveZa.action;
using Xunit;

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

        public static string Get(string query, CookieContainer cookies = null, string host = null)
        {
            byte[] b = GetBytes(query, cookies, host);
            return b == null ? null : System.Text.Encoding.UTF8.GetString(b);
        }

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
