/*
 * Checks the program's utility classes: coordinate maths and a conversion service run as a child
 * process, Chinese text codes, encryption and string helpers, date ranges, file, image and zip
 * helpers, HTML layouts, tokens, Windows-side calls under Mono, the update check, a compiled
 * client that unpacks and starts an app, and the configured DB operation engine. Tests that need
 * request context go through UtilPage.aspx, which Page copies into web/t_util so the started
 * program serves it with a query naming the case. Local files go to scratch folders under the temp
 * path, emptied on each use. Processes started here (the GPS service and Xvfb) are killed in
 * finally blocks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using SelveZa.action;
using SelveZa.db;
using SelveZa.net.util;
using SelveZa.util;
using Xunit;

namespace SelveZa.Tests
{
    public class CloneItem : ICloneable
    {
        public string Name;
        /// <summary>
        /// Returns a new item with the same Name, so a list clone made through Clone holds distinct
        /// objects.
        /// </summary>
        public object Clone() { return new CloneItem { Name = Name }; }
    }

    /// <summary>
    /// Joins the web collection because Page and GetDomainStr need the started program.
    /// </summary>
    [Collection("web")]
    public class UtilTests : HostTest
    {
        /// <summary>
        /// Lies under the root's web folder, so the program serves its files at /t_util/.
        /// </summary>
        static readonly string WebDir = Path.Combine(WebFixture.Root, "web", "t_util");

        /// <summary>Requests UtilPage.aspx, copied into web/t_util/, with the given query.</summary>
        internal static HttpWebResponse Page(string query)
        {
            Directory.CreateDirectory(WebDir);
            // Copied, overwriting, on every call, so the page is there whichever test runs first.
            File.Copy(Path.Combine(WebFixture.Root, "tests", "SelveZa.Tests", "UtilPage.aspx"), Path.Combine(WebDir, "p.aspx"), true);
            // Swaps the system page path in the fixture URL for the copied page, keeping host and
            // port.
            HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(WebFixture.Url.Replace("ytbase/system/default.aspx", "t_util/p.aspx?" + query));
            rq.Timeout = 120000;
            return (HttpWebResponse)rq.GetResponse();
        }

        static string Text(HttpWebResponse r)
        {
            // Both the response and the reader are disposed; the text is trimmed of surrounding
            // whitespace.
            using (r) using (StreamReader sr = new StreamReader(r.GetResponseStream())) return sr.ReadToEnd().Trim();
        }

        /// <summary>
        /// Turns a compressed token back into UTF-8 text for comparison.
        /// </summary>
        static string Unzip(string token) { return Encoding.UTF8.GetString(StringZip.DecompressToByte(token)); }

        static string Scratch(string name)
        {
            string d = Path.Combine(Path.GetTempPath(), "selveza_util_" + name);
            // Deletes any earlier contents, so each test starts from an empty folder.
            if (Directory.Exists(d)) Directory.Delete(d, true);
            return Directory.CreateDirectory(d).FullName;
        }

        [Fact]
        public void Coordinates_DistanceBoxConversionsAndTheConversionService()
        {
            // The distance is in kilometres; these two points lie about 1067 km apart.
            Assert.InRange(DistanceHelper.GetDistance(39.9042, 116.4074, 31.2304, 121.4737), 1065, 1070);
            PositionModel box = DistanceHelper.FindNeighPosition(116.4, 39.9, 1);
            // With a 1 km radius, the latitude span is 2/6378.137 radians (6378.137 km is the
            // equatorial radius of the WGS-84 ellipsoid), about 0.01797 degrees.
            Assert.Equal(2 / 6378.137 * 180 / Math.PI, box.MaxLat - box.MinLat, 9);
            // At 39.9 degrees a degree of longitude is shorter than one of latitude, so the same
            // distance spans more longitude.
            Assert.True(box.MaxLng - box.MinLng > box.MaxLat - box.MinLat);
            double[] gcj = DistanceHelper.wgs2gcj(39.908, 116.397);
            // Arguments and results are latitude first: the shift adds 0.001 to 0.002 to the
            // latitude and 0.005 to 0.007 to the longitude.
            Assert.InRange(gcj[0] - 39.908, 0.001, 0.002);
            Assert.InRange(gcj[1] - 116.397, 0.005, 0.007);
            double[] bd = DistanceHelper.gcj2bd(gcj[0], gcj[1]), back = DistanceHelper.bd2gcj(bd[0], bd[1]);
            // Converting to bd and back restores the input to 5 decimal places.
            Assert.Equal(gcj[0], back[0], 5);
            Assert.Equal(gcj[1], back[1], 5);

            // The service listens on the port of the configured conversion URL, so GpsUtil reaches
            // it.
            string port = new Uri(ConfigurationManager.AppSettings["GpsConvertUrl"]).Port.ToString();
            ProcessStartInfo si = new ProcessStartInfo("mono", "GpsService.exe " + port) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false };
            using (Process svc = Process.Start(si))
            {
                try
                {
                    double[] got = null;
                    // The filter swallows a WebException only while i is below 50 (up to 50 waits
                    // of 200 ms), so the 51st failure propagates.
                    for (int i = 0; got == null; i++)
                        try { got = GpsUtil.BaToGps(116.397, 39.908); }
                        catch (WebException) when (i < 50) { Thread.Sleep(200); }
                    bd = DistanceHelper.wgs2bd(39.908, 116.397);
                    // BaToGps takes longitude first; its answer must equal the local wgs2bd result
                    // with the two values swapped, longitude first.
                    Assert.Equal(new[] { bd[1], bd[0] }, got);
                }
                finally { svc.Kill(); }
            }
        }

        [Fact]
        public void ChineseText_PinyinAreaAndWubiCodes()
        {
            Assert.Equal("ZHONGGUO", NPyWbCode.getPyCode("中国"));
            // The space in "中 国" leaves no trace in the code.
            Assert.Equal("KHKLGYI", NPyWbCode.getWbCode("中 国"));
            Assert.Equal("54482590", NPyWbCode.getQpCode("中国"));
            // With these arguments, digits and Latin letters are kept and upper-cased beside the
            // pinyin of 绿.
            Assert.Equal("A1LV", NPyWbCode.getCode("a1绿", 1, -1));
        }

        [Fact]
        public void Slip_CodeIsCutToTheAskedLength()
        {
            // The length argument cuts the code: "ZHONGGUO" becomes "ZHO".
            Assert.Equal("ZHO", NPyWbCode.getPyCode("中国", 3));
            Assert.Equal("KHKLG", NPyWbCode.getWbCode("中国人", 5));
        }

        [Fact]
        public void Crypto_RsaDesSubstitutionsRegexPaddingAndMd5()
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                string c = RSAUtil.RSAEncrypt("明文", rsa.ToXmlString(false), true);
                // Decrypt with false uses PKCS#1 v1.5 padding and the provider's private key; the
                // string from RSAEncrypt must be Base64.
                Assert.Equal("明文", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(c), false)));
            }
            SoftReg reg = new SoftReg();
            string des = reg.EnText("server=127.0.0.1;用户", "k1");
            // The ciphertext is upper-case hex, and DeText with the same key restores the Chinese
            // text as well.
            Assert.Matches("^[0-9A-F]+$", des);
            Assert.Equal("server=127.0.0.1;用户", reg.DeText(des, "k1"));
            // Each character drops by 8: 'A' 65 becomes '9' 57, 'B' becomes ':', and 'C' becomes
            // ';'.
            Assert.Equal("9:;", DUtil.JM("ABC"));
            Assert.Equal(new[] { "1", "22" }, DUtil.GetRegStr(@"\d+", "a1b22"));
            Assert.Equal("007", DUtil.Bl("7", 3));
            // Bl pads on the left with '0' up to the length; a longer string comes back whole.
            Assert.Equal("1234", DUtil.Bl("1234", 3));
            // The digest is upper-case hex.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", UTool.md5("abc"));
        }

        [Fact]
        public void Slip_DecodeGivesBackWhatEncodeTook()
        {
            string sql = "select x.y from t where id IN (1,2) and not z>3";
            // Keywords, dots, brackets and '>' in the statement survive Encode followed by Decode.
            Assert.Equal(sql, DUtil.Decode(DUtil.Encode(sql)));
        }

        [Fact]
        public void DatesAndRequestHelpers()
        {
            Assert.Equal(DateTime.Today, DateTimeTool.Today);
            Assert.Equal(DateTime.Today.AddDays(-1), DateTimeTool.Yesterday);
            DateTime d = new DateTime(2024, 5, 15, 13, 30, 0);
            string[] ranges = Enumerable.Range(1, 5).Select(t => string.Join("~", DateTimeTool.GetCurrDateTimeByType(d, t).Select(x => x.ToString("MM-dd HH:mm:ss")))).ToArray();
            // 15 May 2024 is a Wednesday: types 1 to 5 give its year, month, quarter (April to
            // June), Monday-to-Sunday week and day, each ending at 23:59:59.
            Assert.Equal(new[] { "01-01 00:00:00~12-31 23:59:59", "05-01 00:00:00~05-31 23:59:59", "04-01 00:00:00~06-30 23:59:59",
                "05-13 00:00:00~05-19 23:59:59", "05-15 00:00:00~05-15 23:59:59" }, ranges);
            DateTimeDuanInfo p = DateTimeTool.parse("2024-05-01 08~2024-05-03 09");
            Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), p.Start);
            // An hour-only bound covers that whole hour: the start is at :00:00 and the end at
            // :59:59.
            Assert.Equal(new DateTime(2024, 5, 3, 9, 59, 59), p.End);
            // Three parts fail the parse.
            Assert.False(DateTimeTool.parse("a~b~c").Sucess);
            Assert.Equal(new DateTime(2024, 5, 1, 8, 9, 0), DateTimeTool.ToDate("2024-05-01 08:09", "yyyy-MM-dd HH:mm"));
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), UTool.DateNow());
            // Random() lies between 1000 and 9998, and Random(3,3) can only be 3.
            Assert.InRange(UTool.Random(), 1000, 9998);
            Assert.Equal(3, UTool.Random(3, 3));

            string[] r = Text(Page("t=req&a=v1&n=7")).Split('|');
            // The page answers with parts joined by '|': the two query values, the query string
            // with a leading '&', host:port/t_util, and four more fixed values.
            Assert.Equal(new[] { "v1", "7", "&a=v1&n=7", "127.0.0.1:" + new Uri(WebFixture.Url).Port + "/t_util", "v", "True", "SelveZa.db.MySqlDB" }, r.Take(7));
            // A relative name resolves inside the page's folder.
            Assert.Equal(Path.Combine(WebDir, "x.txt"), r[7]);
            Assert.EndsWith(@"\d\x.txt", r[8]);
        }

        [Fact]
        public void Slip_RandomUsesTheLastFreeNumber()
        {
            Assert.Equal(3, UTool.Random(1, 3, new[] { 1, 2 }));
            // Random(min, max, taken) gives the one free number left, or -1 when none is free.
            Assert.Equal(-1, UTool.Random(1, 2, new[] { 1, 2 }));
        }

        [Fact]
        public void Files_LocalWebWatermarkZipAndDomain()
        {
            string dir = Scratch("files");
            // Save takes a path with backslashes and creates the missing folder a; Load reads the
            // same file through forward slashes.
            Assert.True(YFileLocal.Save("文本", dir + @"\a\t.txt", "UTF-8"));
            Assert.Equal("文本", YFileLocal.Load(dir + "/a/t.txt", "UTF-8"));
            YFileLocal.Save(dir + @"\a\o.json", new Dictionary<string, int> { { "n", 2 } });
            // Objects are saved and read back as JSON.
            Assert.Equal(2, YFileLocal.Get<Dictionary<string, int>>(dir + "/a/o.json")["n"]);
            byte[] bytes = { 0, 1, 255 };
            Assert.True(YFileLocal.SaveFile(bytes, dir + "/a/c.bin"));
            Assert.Equal(bytes, YFileLocal.ReadByte(dir + "/a/c.bin"));
            Assert.Equal(bytes, YFileLocal.GetBinaryFile(dir + "/a/c.bin"));
            Directory.CreateDirectory(dir + "/a/sub");
            File.WriteAllText(dir + "/a/sub/s.txt", "s");
            // Copy includes subfolders, as the copied sub/s.txt shows.
            YFileLocal.Copy(dir + "/a", dir + "/copy");
            Assert.Equal("s", File.ReadAllText(dir + "/copy/sub/s.txt"));
            YFileLocal.DeleteDir(dir + "/copy");
            Assert.False(Directory.Exists(dir + "/copy"));

            using (Bitmap img = new Bitmap(100, 80))
            using (Bitmap mark = new Bitmap(10, 10))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(mark)) g.Clear(Color.Red);
                mark.Save(dir + "/mark.png", ImageFormat.Png);
                img.Save(ms, ImageFormat.Png);
                // Position 9 puts the 10x10 mark toward the bottom-right of the 100x80 image.
                YFileLocal.AddSy(ms.ToArray(), dir + "/sy.png", dir + "/mark.png", 9);
            }
            using (Bitmap sy = new Bitmap(dir + "/sy.png"))
            {
                // (85,65) lies in the mark, and (75,65), 10 px to its left, does not.
                Assert.Equal(Color.Red.ToArgb(), sy.GetPixel(85, 65).ToArgb());
                Assert.NotEqual(Color.Red.ToArgb(), sy.GetPixel(75, 65).ToArgb());
            }

            Directory.CreateDirectory(WebDir + "/f");
            File.WriteAllBytes(WebDir + "/f/a.txt", new byte[2048]);
            File.WriteAllBytes(WebDir + "/f/p.png", new byte[1]);
            File.WriteAllBytes(WebDir + "/gk.png", new byte[1]);
            // The page reports seven results for path helpers over the files just written under
            // WebDir.
            Assert.Equal("True|2|True|True|False|True|True", Text(Page("t=path")));
            // The path case must not leave a g folder behind.
            Assert.False(Directory.Exists(WebDir + "/g"));
            using (HttpWebResponse z = Page("t=zip"))
            {
                // The zip case sends the body as an attachment named ACC.
                Assert.Equal("attachment;FileName=ACC", z.Headers["Content-Disposition"]);
                Assert.StartsWith("application/octet-stream", z.ContentType);
                Assert.Equal("压缩的字节", Text(z));
            }
            // GetDomainStr fetches the URL and returns the body of the reply.
            Assert.Contains("\"data\":1", YFileLocal.GetDomainStr(null, WebFixture.Url + "?ClassName=SelveZa.action.TestAction.Test"));
        }

        [Fact]
        public void Slip_YFileLocalSendsImagesAsImagesFindsThumbnailsAndBuildsFolders()
        {
            Directory.CreateDirectory(WebDir + "/up");
            foreach (string f in new[] { "a.jpg", "mall_a.jpg", "b.jpg" }) File.WriteAllBytes(WebDir + "/up/" + f, new byte[] { 1, 2, 3 });
            using (HttpWebResponse r = Page("t=img"))
            {
                Assert.StartsWith("image/jpeg", r.ContentType);
                // The file name in the header keeps its leading space.
                Assert.Equal("attachment;FileName= b.jpg", r.Headers["Content-Disposition"]);
            }
            // After the image case, a.jpg and its mall_ partner are gone from up/.
            Assert.False(File.Exists(WebDir + "/up/a.jpg") || File.Exists(WebDir + "/up/mall_a.jpg"));

            string dir = Scratch("dirs");
            YFileLocal.creatDirectorys(dir + "/x/y");
            Assert.True(Directory.Exists(dir + "/x/y"));
            // creatDirectorys builds both levels and leaves the innermost folder empty.
            Assert.Empty(Directory.GetFileSystemEntries(dir + "/x/y"));
        }

        [Fact]
        public void HtmlLayoutsProfilerTokensAndClone()
        {
            int[] cells = { 3, 3, 4, 6, 5, 6, 8, 8, 6 };
            for (int t = 2; t <= 10; t++)
                Assert.Equal(cells[t - 2], Regex.Matches(HTMLUtil.GetTableTemp("org1", t), "iindex='\\d' csize='\\d+X\\d+' src=\"/zwimage/org1.png\"").Count);
            // Layout 11 gives an empty table body.
            Assert.EndsWith("<tbody></tbody></table>", HTMLUtil.GetTableTemp("org1", 11));

            Profiler.Start();
            Thread.Sleep(30);
            // The profile after a 30 ms sleep must read "run:Nms" with N from 25 to 5000.
            Assert.InRange(int.Parse(Regex.Match(Profiler.StopAndPrint("run:"), "^run:(\\d+)ms$").Groups[1].Value), 25, 5000);

            OptTable ot = new OptTable("DbDefault", "T_X", "id", "1").Add("a", "1").Add("b", "2").Seq(";c=3").AddNoQueryFiled("d");
            ot.Get();
            // A first Get does not change the second: a=1 and b=2 join with ';', Seq appends
            // ";c=3" as is, d follows '@', and the key value 1 ends the token.
            Assert.Equal("DbDefault#T_X#id#a=1;b=2;c=3@d#1", Unzip(ot.Get()));
            // Without a key value, the token holds only connection, table and key field.
            Assert.Equal("VISDB#T_X#id", Unzip(new OptTable("VISDB", "T_X", "id").ToString()));

            List<CloneItem> src = new List<CloneItem> { new CloneItem { Name = "a" } };
            List<CloneItem> copy = src.Clone();
            Assert.Equal("a", copy[0].Name);
            // List Clone calls each item's Clone, so the copy holds a new object.
            Assert.NotSame(src[0], copy[0]);
        }

        [Fact]
        public void Slip_Layout1AndTheDefaultTokenConnection()
        {
            // Layout 1 has one cell of 400X200 at index 0.
            Assert.Contains("iindex='0' csize='400X200'", HTMLUtil.GetTableTemp("org1", 1));
            // With no arguments, the token starts with DbDefault.
            Assert.StartsWith("DbDefault#", Unzip(new OptTable().Get()));
        }

        [Fact]
        public void WindowsSide_MachineIdsRegistryUpdatesStartAndMonitors()
        {
            // Without Windows machine data, each id reads "unknow", the machine code is two of
            // them upper-cased, and the disk id is empty.
            Assert.Equal(new[] { "unknow", "unknow", "unknow", "unknow", "UNKNOWUNKNOW", "" },
                new[] { SystemUtil.CpuID, SystemUtil.UserName, SystemUtil.SysType, SystemUtil.MacAddress, SystemUtil.MachineCode, SoftReg.GetHardDiskID() });
            Assert.Throws<NotImplementedException>(() => new SoftReg().getMNum());
            Assert.Throws<NotImplementedException>(() => SoftReg.getCpu());

            // Writes the Run registry value and removes it again when called with false.
            SoftReg.RunWhenStart(true, "SelveZaUtilTest", "/opt/app.exe");
            RegistryKey run = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run\");
            Assert.Equal("/opt/app.exe", run.GetValue("SelveZaUtilTest"));
            SoftReg.RunWhenStart(false, "SelveZaUtilTest", null);
            Assert.Null(run.GetValue("SelveZaUtilTest"));

            // The update lists: the local one in getSoftPath(), the server's on the started program.
            string soft = SoftReg.getSoftPath(), temp = Scratch("temp");
            // The test requires this exact path and puts the local update list there.
            Assert.Equal("/braratro", soft);
            string list = "<AutoUpdater><Url>{0}</Url><Application applicationId='ut'/><Files><File Name='a.dll' Ver='{1}'/></Files></AutoUpdater>";
            File.WriteAllText(soft + "/UtAppUpdateList.xml", string.Format(list, WebFixture.Url.Replace("ytbase/system/default.aspx", "t_util/"), 1));
            Directory.CreateDirectory(WebDir);
            // The server's list names version 2 against the local version 1 and is served from
            // WebDir.
            File.WriteAllText(WebDir + "/UtAppUpdateList.xml", string.Format(list, "", 2));
            Environment.SetEnvironmentVariable("Temp", temp);
            // Temp points at the scratch folder, so the downloaded list lands under it; the call
            // ends with a Win32Exception.
            Assert.Throws<Win32Exception>(() => SoftReg.CheckForUpdate("UtApp.exe"));
            // Ver='2' shows the server's list was fetched into the temp folder.
            Assert.Contains("Ver='2'", File.ReadAllText(temp + "/_ut_y_x_m_/UtAppUpdateList.xml"));
            File.Delete(soft + "/UtAppUpdateList.xml");

            // StartProcess, called by a client program at its start: the InitAlert dialog unzips the archive
            // beside the client and closes, then the program in it is started.
            string client = Scratch("client"), app = client + "/ut_app/";
            // run.exe writes its own location to a file named started in its working folder.
            Compile(client + "/pack/run.exe", "class P { static void Main() { System.IO.File.WriteAllText(\"started\", typeof(P).Assembly.Location); } }");
            new FastZip().CreateZip(client + "/ut_app.zip", client + "/pack", false, null);
            // The client hands StartProcess the folder name, the program inside it and a
            // dictionary for system.ini.
            Compile(client + "/client.exe", @"class P { static void Main() {
                SelveZa.util.SoftReg.StartProcess(""ut_app"", ""run.exe"", new System.Collections.Generic.Dictionary<string, string> { { ""server"", ""127.0.0.1"" } }); } }");
            ProcessStartInfo si = new ProcessStartInfo("mono", "client.exe") { WorkingDirectory = client, UseShellExecute = false };
            // MONO_PATH lets client.exe load the test folder's SoftReg assembly.
            si.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
            Process xvfb = null;
            // Without a display, Xvfb gets the web port as its display number, a stale socket is
            // removed first, and the socket is awaited for up to 5 s.
            if (Environment.GetEnvironmentVariable("DISPLAY") == null)
            {
                string n = new Uri(WebFixture.Url).Port.ToString(), socket = "/tmp/.X11-unix/X" + n;
                if (File.Exists(socket)) File.Delete(socket);
                si.EnvironmentVariables["DISPLAY"] = ":" + n;
                xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + n + " -nolisten tcp") { UseShellExecute = false });
                for (int i = 0; i < 50 && !File.Exists(socket); i++) Thread.Sleep(100);
            }
            try
            {
                // The client must exit with code 0 within 60 s.
                using (Process p = Process.Start(si)) Assert.True(p.WaitForExit(60000) && p.ExitCode == 0);
                // The archive is removed after unpacking.
                Assert.False(File.Exists(client + "/ut_app.zip"));
                // The dictionary is written as key=value lines in ut_app/system.ini.
                Assert.Equal("server=127.0.0.1", File.ReadAllText(app + "system.ini").Trim());
                // run.exe runs on its own, so started is polled for up to 10 s until it has
                // content.
                for (int i = 0; i < 100 && !(File.Exists(client + "/started") && new FileInfo(client + "/started").Length > 0); i++) Thread.Sleep(100);
                Assert.EndsWith(@"ut_app\run.exe", File.ReadAllText(client + "/started"));

                // An archive that cannot be unpacked: the client learns of it and starts nothing.
                File.Delete(client + "/started");
                // The unreadable archive must make the client exit non-zero and start nothing.
                File.WriteAllText(client + "/ut_bad.zip", "not a zip");
                using (Process p = Process.Start(si)) Assert.True(p.WaitForExit(60000) && p.ExitCode != 0);
                Thread.Sleep(1000);
                Assert.False(File.Exists(client + "/started"));
            }
            finally { if (xvfb != null) xvfb.Kill(); }

            // These Windows calls fail under Mono with the exception types the asserts name.
            Assert.Throws<EntryPointNotFoundException>(() => SoftReg.RegMonitor("UtApp"));
            Assert.Throws<DllNotFoundException>(() => new MyAdsl().Reconnect());
        }

        static void Compile(string exe, string code)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(exe));
            CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll", typeof(SoftReg).Assembly.Location }, exe) { GenerateExecutable = true };
            // The source references System, Windows Forms and SoftReg's assembly, and must compile
            // with no errors.
            Assert.Empty(CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(cp, code).Errors);
        }

        static Operate Op(IRunOperate run, string name, params string[] kv)
        {
            Operate o = new Operate(name);
            // Pairs in kv become named parameters; an odd last key would read past the array.
            for (int i = 0; i < kv.Length; i += 2) o.addParam(kv[i], kv[i + 1]);
            run.run(o);
            // runEnd follows every run, so each operation finishes before the next one starts.
            run.runEnd();
            return o;
        }

        [Fact]
        public void OperateEngine_RunsConfiguredDbOperationsAndRendersXml()
        {
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("drop table if exists T_UTIL_OPT");
                d.En("create table T_UTIL_OPT (id int auto_increment primary key, name varchar(50), qty int)");
                d.En("insert into T_UTIL_OPT (name, qty) values ('a', 1), ('b', 1), ('c', 1)");
                d.En("delete from YtSysOperate where Name like 'ut.%'");
                // Each name maps to "type:parameters", with '|' between parameters; the seeded
                // table holds a, b and c, each with qty 1.
                string[] ops = { "ut.add", "add:T_UTIL_OPT|id|true", "ut.update", "update:T_UTIL_OPT|where id=@id", "ut.find", "find:from T_UTIL_OPT where qty=@qty",
                    "ut.get", "get:count(*) from T_UTIL_OPT", "ut.del", "del:T_UTIL_OPT|id", "ut.page", "find:from T_UTIL_OPT order by id" };
                for (int i = 0; i < ops.Length; i += 2) d.En("insert into YtSysOperate (Name, Url) values (?, ?)", ops[i], ops[i + 1]);
            }
            IRunOperate run = OpFactory.getIRunOperate("DB");
            Assert.IsType<OptDB>(run);
            // install and start come before any run, and end after the last.
            run.install();
            run.start();
            // add puts the new id in OutObj, which the update and del below use.
            Operate add = Op(run, "ut.add", "name", "甲", "qty", "2");
            Dictionary<string, Operate> res = new Dictionary<string, Operate>
            {
                { "add", add }, { "update", Op(run, "ut.update", "id", add.OutObj + "", "qty", "5") }, { "find", Op(run, "ut.find", "qty", "5") },
                { "get", Op(run, "ut.get") }, { "del", Op(run, "ut.del", "id", add.OutObj + "") }, { "none", new Operate("ut.get") }
            };
            // After the del, rows a, b and c remain; page 2 of size 2 holds only c.
            Operate page = Op(run, "ut.page", "pageSize", "2", "page", "2");
            // The client's filter and order name fields; its values come as @parameters.
            Operate sel = Op(run, "ut.page", "flex_wzSelectSQL", "(name=@n1 or name like @n2)", "n1", "a", "n2", "b%", "flex_OrdField", "order by id desc");
            // A filter with a literal value is refused; runEnd then closes the failed run.
            Assert.Throws<Exception>(() => Op(run, "ut.page", "flex_wzSelectSQL", "qty=1"));
            run.runEnd();
            // An order clause with a limit is refused.
            Assert.Throws<Exception>(() => Op(run, "ut.page", "flex_OrdField", "order by id desc limit 1"));
            run.runEnd();
            run.end();
            Assert.Equal(new object[] { "c" }, ((DataTable)page.OutObj).Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(new object[] { "b", "a" }, ((DataTable)sel.OutObj).Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal("update", res["update"].Url.OpType);
            // The Url splits at ':' into the type and at '|' into the parameters.
            Assert.Equal(new[] { "T_UTIL_OPT", "where id=@id" }, res["update"].Url.OpParam);
            string xml = ActionUtil.outOpt(res);
            // Each run operation becomes an element named by its key, in the dictionary's order;
            // update reports 1 row, and the unrun "none" adds nothing after del.
            Assert.Matches("(?s)^<add>\\d+</add><update>1</update><find>.*<name>甲</name>.*<qty>5</qty>.*</find><get>4</get><del>True</del>$", xml);
            Assert.Equal("<xml><success>false</success><msg>m</msg><data>d</data></xml>", ActionUtil.msg(false, "m", "d"));
            // Without data, the data element is left out.
            Assert.Equal("<xml><success>true</success><msg>ok</msg></xml>", ActionUtil.msg(true, "ok"));
            using (Dao d = new Dao("DbDefault"))
            {
                Assert.Contains("<name>乙</name>", ActionUtil.CDataToXml(d.find("select 'x' as t, '乙' as name")));
                // The add and the del cancel out, leaving the three seeded rows.
                Assert.Equal(3L, Convert.ToInt64(d.Es("select count(*) from T_UTIL_OPT")));
            }
        }
    }
}
