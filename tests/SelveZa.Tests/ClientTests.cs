/*
 * Tests the client side of HTTP. Loop is a loopback HttpListener that records the last request and
 * its body and answers with its Reply function. Raw is a one-shot TCP server that sends a fixed
 * raw reply. ClientTests point HSvr at WebFixture and, once per run, seed two users plus a role
 * that grants only user 912101 the right "i12.have". Login inserts a session row and logs in
 * through LoginAction. The tests then cover HSvr, YHttpContext, the upload and download clients,
 * FwAction, JavaCallAction and TcpServiceConnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using SelveZa.db;
using SelveZa.net;
using SelveZa.net.util;
using SelveZa.net.YtHttp.io;
using SelveZa.net.YtHttp.orm;
using SelveZa.orm;
using SelveZa.valdevel;
using SelveZa.valdevel.orm;
using SelveZa.valdevel.right;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>A loopback HTTP server: keeps the last request and its body, answers with Reply.</summary>
    public class Loop : IDisposable
    {
        /// <summary>
        /// Req and Body are set on the listener thread before the response closes. Once a client
        /// call has returned, the test can read them.
        /// </summary>
        readonly HttpListener l = new HttpListener();
        public readonly int Port = FreePort();
        public HttpListenerRequest Req;
        public string Body;
        /// <summary>
        /// The default reply echoes the method and path with query, so a GET of "a?b=1" answers
        /// "GET /a?b=1".
        /// </summary>
        public Func<HttpListenerContext, string> Reply = c => c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery;
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        public Loop()
        {
            l.Prefixes.Add(Url);
            l.Start();
            // This runs as a background thread so it never keeps the process alive. When Dispose
            // closes the listener, GetContext throws and the empty catch ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = l.GetContext();
                        Body = new StreamReader(c.Request.InputStream).ReadToEnd();
                        Req = c.Request;
                        byte[] b = Encoding.UTF8.GetBytes(Reply(c));
                        c.Response.ContentLength64 = b.Length;
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port, which is then released. Tests also use
        /// it as an address where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        public void Dispose() { l.Close(); }
    }

    [Collection("web")]
    public class ClientTests : HostTest
    {
        /// <summary>
        /// The field is static because xUnit builds a new instance per test, and seeding should
        /// happen once per run.
        /// </summary>
        static bool seeded;
        public ClientTests()
        {
            HSvr.BaseUrl = WebFixture.Url;
            if (seeded) return;
            seeded = true;
            using (Dao d = new Dao("DbDefault"))
            {
                // Deleting before inserting lets reruns start from the same rows. Sessions and
                // login logs go first since they refer to the users.
                d.En("delete from Sys_LoginSession where UserID in (?,?)", 912101, 912102);
                d.En("delete from Sys_LoginLog where UserID in (?,?)", 912101, 912102);
                d.En("delete from DICTUSER where Userid in (?,?)", 912101, 912102);
                // Tel is built from the id: 912101 minus 900000 is 12101, giving "13900912101".
                // FwAction's test expects that value.
                foreach (int id in new[] { 912101, 912102 })
                    d.En("insert into DICTUSER (Userid,Xname,UserName,Tel,Userpwd,Orgcode,Depid,Sid,Ifuse) values (?,?,?,?,?,?,?,?,?)",
                        id, "I12用户", id == 912101 ? "i12user" : "i12user2", "139009" + (id - 900000), "-", 912001, 0, 912, 1);
            }
            using (Dao v = new Dao("VISDB"))
            {
                v.En("delete from Sys_VALDEVEL_RIGHT where RCode=?", "i12.have");
                v.En("delete from Sys_VALDEVEL_Role_Right where Rid=?", "i12role");
                v.En("delete from Sys_VALDEVEL_UO_Role where Rid=?", "i12role");
                v.En("insert into Sys_VALDEVEL_RIGHT (RCode,RName,RType) values (?,?,?)", "i12.have", "I12有", 3);
                v.En("insert into Sys_VALDEVEL_Role_Right (Rid,RCode) values (?,?)", "i12role", "i12.have");
                // The role is bound to UOCode "912101" with EType 2. User 912102 gets no rights.
                v.En("insert into Sys_VALDEVEL_UO_Role (Rid,UOCode,EType) values (?,?,?)", "i12role", "912101", 2);
            }
        }

        /// <summary>Logs user 912101 (or uid) in on the started program through HSvr (LoginAction.LoginByLoginId).</summary>
        static LoginSys Login(int uid = 912101)
        {
            // One GUID serves as both SessionCode and SessionId. LoginByLoginId is sent the same
            // loginid and osid as the inserted row.
            string id = Guid.NewGuid().ToString("N");
            using (Dao d = new Dao("DbDefault"))
                d.En("insert into Sys_LoginSession (SessionCode,UserID,SessionId,Osid) values (?,?,?,?)", id, uid, id, "i12os");
            return new HSvr("SelveZa.action.LoginAction").Add("loginid", id).Add("osid", "i12os").post<LoginSys>("LoginByLoginId");
        }

        [Fact]
        public void HSvr_CallsTheProgramAndCarriesTheSession()
        {
            // get returns the raw envelope JSON, while post<int> below unwraps its data field.
            Assert.Equal("{\"data\":1,\"code\":\"0\",\"msg\":\"\",\"count\":0}", new HSvr("SelveZa.action.TestAction").get("Test"));
            HSvr h = new HSvr("SelveZa.action.TestAction");
            Assert.Equal(1, h.post<int>("Test"));
            Assert.True(h.Success && h.RevMsg.code == "0");
            h = new HSvr("SelveZa.action.TestAction.Test");
            // With the method in the class name and directOut set, get returns the bare "1"
            // instead of the envelope.
            h.directOut();
            Assert.Equal("1", h.get());
            Assert.Equal(new[] { 1, 1, 1 }, new[] { h.get<int>(), h.Submit<int>(), h.post<int>() });
            LoginSys u = Login();
            // Without a session id the server knows no login, so Get returns null.
            Assert.Null(new HSvr("SelveZa.action.LoginAction").post<LoginSys>("Get"));
            HSvr.setSessionid(u.SessionId);
            // The session id is static, so the finally block clears it for other tests.
            try { Assert.Equal(u.LoginId, new HSvr("SelveZa.action.LoginAction").post<LoginSys>("Get").LoginId); }
            finally { HSvr.setSessionid(null); }
        }

        [Fact]
        public void HSvr_AddSendsValuesListsDictionariesAndObjects()
        {
            using (Loop lp = new Loop())
            {
                HSvr h = new HSvr();
                h.setUrl(lp.Url);
                // The body check expects a DateTime as "yyyy-MM-dd HH:mm:ss", a list as JSON, and
                // null as an empty value. Dictionary entries, YDict entries and object properties
                // each become separate fields.
                h.Add("t", new DateTime(2024, 1, 2, 3, 4, 5)).Add("l", new List<int> { 1, 2 }).Add("n", null).Add("i", 5);
                h.Add(new Dictionary<string, object> { { "a", "x" }, { "o", new[] { 3 } } });
                YDict y = new YDict();
                y["y"] = 7;
                h.Add(y).Add(new ValdevelUORole { Rid = "r", UOCode = "u", EType = 2 });
                h.AddCookie("c", "1");
                h.get();
                Assert.Equal("c=1", lp.Req.Headers["Cookie"]);
                var f = HttpUtility.ParseQueryString(lp.Body);
                Assert.Equal("2024-01-02 03:04:05|[1,2]||5|x|[3]|7|r|u|2", string.Join("|", f["t"], f["l"], f["n"], f["i"], f["a"], f["o"], f["y"], f["Rid"], f["UOCode"], f["EType"]));
            }
        }

        [Fact]
        public void HSvr_InitLoginInfoFetchesTheUsersRights()
        {
            HSvr.initLoginInfo(Login());
            // The rights checks run with the session id cleared right after initLoginInfo.
            HSvr.setSessionid(null);
            Assert.True(HSvr.HaveRight("i12.have"));
            Assert.False(HSvr.HaveRight("i12.not"));
            HSvr.initLoginInfo(Login(912102));
            HSvr.setSessionid(null);
            // Logging in the second user must replace the first user's rights, not add to them.
            Assert.False(HSvr.HaveRight("i12.have")); // the next user has only his own rights
        }

        [Fact]
        public void YHttpContext_SendsWithThePackageAndFetches()
        {
            using (Loop lp = new Loop())
            {
                Assert.Equal("GET /a?b=1", YHttpContext.GetHtml(lp.Url, "a?b=1", Encoding.UTF8));
                RequestPackage p = YHttpContext.GetPackage(lp.Url, "s");
                p.Method = "get";
                // The space is sent as "+": "1 2" becomes "x=1+2" on the query string for get and
                // in the body for post.
                p.Params["x"] = "1 2";
                p.Header["X-I12"] = "h";
                p.Encoding = Encoding.UTF8;
                p.TimeOut = 5000;
                p.cookies = new CookieContainer();
                p.cookies.Add(new Uri(lp.Url), new Cookie("ck", "v"));
                Assert.Equal("GET /s?x=1+2", YHttpContext.SendRStr(p));
                Assert.Equal("h|v", lp.Req.Headers["X-I12"] + "|" + lp.Req.Cookies["ck"].Value);
                p.Method = "post";
                Assert.Equal("POST /s|x=1+2", YHttpContext.SendRStr(p) + "|" + lp.Body);
                Assert.Equal("GET /g", YHttpContext.HttpGet(lp.Url + "g"));
                Assert.Equal("POST /p|a=1", YHttpContext.HttpPost(lp.Url + "p", "a=1") + "|" + lp.Body);
                Assert.Equal("GET /s?x=1+2", new StreamReader(YHttpContext.DownloadCode(p, null)).ReadToEnd());
                string f = Path.GetTempFileName();
                // Downfile returns the path it was given, and the file holds the reply body.
                Assert.Equal(f, YHttpContext.Downfile(lp.Url + "d", f));
                Assert.Equal("GET /d", File.ReadAllText(f));
                p.Method = "get";
                // With UrlEnCode off, the value goes out as given, so "%20" is not encoded again.
                p.UrlEnCode = false;
                p.Params["x"] = "1%202";
                Assert.Equal("GET /s?x=1%202", YHttpContext.SendRStr(p));
            }
        }

        /// <summary>Answers one connection with the raw reply and closes it (with reset: drops it).</summary>
        static string Raw(string reply, bool reset = false)
        {
            // The listener starts before the URL is returned, so a connection made right away is
            // queued. Each Raw serves exactly one connection.
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            Task.Run(() =>
            {
                using (Socket s = t.AcceptSocket())
                {
                    // The request is read once, up to 8192 bytes, before the reply is sent.
                    s.Receive(new byte[8192]);
                    s.Send(Encoding.ASCII.GetBytes(reply));
                    Thread.Sleep(300);
                    // A zero linger timeout makes disposing the socket reset the connection
                    // instead of closing it cleanly.
                    if (reset) s.LingerState = new LingerOption(true, 0);
                }
                t.Stop();
            });
            return "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
        }

        [Fact]
        public void YHttpContext_ConnectionLostInTheBodyIsAFailure()
        {
            // The header promises 100 bytes but only 4 arrive before the reset. Send must still
            // yield a single result, while SendRStr must throw.
            RequestPackage p = YHttpContext.GetPackage(Raw("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\npart", true), "b");
            p.Method = "get";
            p.TimeOut = 5000;
            Assert.Single(YHttpContext.Send(p));
            // A fresh Raw server is needed because the first one served its one connection.
            p.RootUrl = Raw("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\npart", true);
            Assert.Throws<Exception>(() => YHttpContext.SendRStr(p));
        }

        [Fact]
        public void YHttpContext_AllowAutoRedirectApplies()
        {
            using (Loop lp = new Loop())
            {
                // Only "/r" redirects, with a 302 to "/t". Any other path answers "target".
                lp.Reply = c =>
                {
                    if (c.Request.Url.AbsolutePath != "/r") return "target";
                    c.Response.StatusCode = 302;
                    c.Response.RedirectLocation = lp.Url + "t";
                    return "moved";
                };
                RequestPackage p = YHttpContext.GetPackage(lp.Url, "r");
                p.AllowAutoRedirect = false;
                foreach (string m in new[] { "get", "post" })
                {
                    p.Method = m;
                    // With AllowAutoRedirect off, both get and post must return the 302's own
                    // body.
                    Assert.Equal("moved", YHttpContext.SendRStr(p));
                }
            }
        }

        [Fact]
        public void FileUploadClient_PostsMultipartAndReports()
        {
            using (Loop lp = new Loop())
            {
                string f = Path.GetTempFileName();
                File.WriteAllText(f, "i12 file");
                List<string> seen = new List<string>();
                ManualResetEventSlim done = new ManualResetEventSlim();
                // The first address is a free port with no listener, so UpFile should report a
                // negative code.
                FileUploadClient up = new FileUploadClient("http://127.0.0.1:" + Loop.FreePort() + "/") { isWriteFileInfo = true };
                // Only codes outside 0–100 are recorded, and 101 signals completion. That leaves
                // exactly the failure and the final reply, in that order.
                up.upHandler = (n, m) => { if (n < 0 || n > 100) seen.Add(n + ":" + m); if (n == 101) done.Set(); };
                up.UpFile(f);
                up.setAddress(lp.Url + "up");
                up.UpFileAsync(f);
                Assert.True(done.Wait(10000) && seen.Count == 2);
                Assert.StartsWith("-1:", seen[0]);
                Assert.Equal("101:POST /up", seen[1]);
                // The boundary is read from the request's Content-Type. The body must end with the
                // file's content followed by the closing boundary line.
                string b = lp.Req.ContentType.Substring(lp.Req.ContentType.IndexOf("boundary=") + 9);
                Assert.EndsWith("\r\n\r\ni12 file\r\n--" + b + "--\r\n", lp.Body);
            }
        }

        [Fact]
        public void FileDownCient_WritesTheUrlsBytesOverAnOlderFile()
        {
            using (Loop lp = new Loop())
            {
                string f = Path.GetTempFileName();
                // The older file is longer than the reply, so the equality check proves the file
                // is truncated and not just overwritten at the start.
                File.WriteAllText(f, "an older, longer file");
                ManualResetEventSlim done = new ManualResetEventSlim();
                FileDownCient d = new FileDownCient(lp.Url + "f") { DownHandler = (n, m) => { if (n == 101) done.Set(); } };
                d.DowFileAsync(f);
                Assert.True(done.Wait(10000));
                Assert.Equal("GET /f", File.ReadAllText(f));
            }
            string g = Path.GetTempFileName();
            List<int> seen = new List<int>();
            // This reply has no Content-Length and ends when the connection closes. The whole body
            // must still be written, and every reported progress code must be non-negative, ending
            // in 101.
            new FileDownCient(Raw("HTTP/1.1 200 OK\r\nConnection: close\r\n\r\nno length")) { DownHandler = (n, m) => seen.Add(n) }.DowFile(g);
            Assert.Equal("no length", File.ReadAllText(g));
            Assert.True(seen.Count > 0 && seen.Last() == 101 && seen.All(n => n >= 0), string.Join(",", seen));
        }

        [Fact]
        public void FwAction_PostsTheVisitWithSessionIpAndUser()
        {
            LoginSys u = Login();
            using (Loop lp = new Loop())
            {
                Assert.Contains("\"data\":\"1\"", WebFixture.Get("ClassName=SelveZa.action.FwAction.coll&Yt_SessionId=" + u.SessionId + "&sendUrl=" +
                    Uri.EscapeDataString(lp.Url + "fw") + "&title=T&fwUrl=F&refUrl=R&keywords=K&brotype=B&brover=V&dycode=D&atype=A&areacode=C"));
                var f = HttpUtility.ParseQueryString(lp.Body);
                // Besides the query values, the forward adds the session id, the client IP, the
                // user id and Xname. The "username" field carries the seeded Tel value.
                Assert.Equal("T|F|R|K|B|V|D|A|C|" + u.SessionId + "|127.0.0.1|912101|I12用户|13900912101", string.Join("|", f["title"], f["fwUrl"], f["refUrl"],
                    f["keywords"], f["brotype"], f["brover"], f["dycode"], f["atype"], f["areacode"], f["sessionId"], f["addressIp"], f["userid"], f["xname"], f["username"]));
                // Only the host of the FwUrl setting receives visits.
                Assert.Contains("不允许访问的地址", WebFixture.Get("ClassName=SelveZa.action.FwAction.coll&title=T&sendUrl=" + Uri.EscapeDataString("http://localhost:" + lp.Port + "/fw2")));
            }
        }

        [Fact]
        public void JavaCall_PostsTheParamsToTheKeyedUrlAndWritesTheReply()
        {
            using (Loop lp = new Loop())
            {
                lp.Reply = c => "<b>java</b>";
                Assert.Equal("<b>java</b>", WebFixture.Get("ClassName=SelveZa.action.JavaCallAction.call&timeout=5000&k=v&jurl=" +
                    Uri.EscapeDataString("{JavaUrl}:" + lp.Port + "/j")));
                // The request is expected as a POST whose body carries the caller's k=v but an
                // empty ClassName.
                Assert.Equal("POST /j|v|", lp.Req.HttpMethod + " " + lp.Req.Url.PathAndQuery + "|" + HttpUtility.ParseQueryString(lp.Body)["k"] + "|" +
                    HttpUtility.ParseQueryString(lp.Body)["ClassName"]);
                // A whole address of another host than the fixed one or the setting's is not called.
                Assert.Contains("不允许访问的地址", WebFixture.Get("ClassName=SelveZa.action.JavaCallAction.call&timeout=5000&jurl=" + Uri.EscapeDataString(lp.Url + "j2")));
                // The last request is still "/j", which shows the refused call sent nothing.
                Assert.Equal("/j", lp.Req.Url.PathAndQuery);
            }
        }

        [Fact]
        public void JavaCall_HttpsUrlIsCalledAsItIs()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int port = ((IPEndPoint)t.LocalEndpoint).Port;
            IWebProxy old = WebRequest.DefaultWebProxy;
            // A request for any other host (the fixed one) reaches this loopback listener as a proxy request.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port, true);
            try
            {
                Task<byte> first = Task.Run(() => { using (Socket s = t.AcceptSocket()) { byte[] b = new byte[1]; s.Receive(b); return b[0]; } });
                // The proxy never answers, so the call's failure is expected and swallowed. Only
                // the first byte the listener receives matters.
                Record.Exception(() => Act.Run("SelveZa.action.JavaCallAction", "call", "jurl", "https://203.0.113.10:84/j", "timeout", 5000));
                Assert.Equal((byte)'C', first.Result); // CONNECT: a tunnel to the https host, not a POST to the fixed http address
            }
            finally
            {
                WebRequest.DefaultWebProxy = old;
                t.Stop();
            }
        }

        [Fact]
        public void TcpServiceConnect_TriesTheConnection()
        {
            using (Loop lp = new Loop())
            {
                Assert.True(new TcpServiceConnect().TryConnect("127.0.0.1", lp.Port, 3000));
                // A freshly released free port has no listener, so the attempt must fail.
                Assert.False(new TcpServiceConnect().TryConnect("127.0.0.1", Loop.FreePort(), 3000));
            }
        }
    }
}
