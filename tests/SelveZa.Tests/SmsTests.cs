/*
 * Tests of SMS verification codes through the running program on host i11.sms and the gateway that
 * the DX_CONFIG rows point at. The first instance seeds the platform, its parameters, the SMS
 * configuration of organisations 911001 and 911009, one department and three users, two of them
 * with a telephone. Sends are started by HTTP queries or through DXLog. The gateway's /messages
 * list for a number then shows what arrived. Clean removes the platform's send records before a
 * send, because earlier records block new sends.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using SelveZa.db;
using SelveZa.util;
using SelveZa.valdevel;
using SelveZa.valdevel.orm;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>
    /// SMS codes through the started program on host i11.sms (platform sid 911, organisation 911001, no image code by
    /// parameter 1100) and the gateway stand-in (stubs/SmsGateway, started by scripts/start.sh) that DX_CONFIG points at.
    /// </summary>
    [Collection("web")]
    public class SmsTests : HostTest
    {
        static readonly string Gateway = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SELVEZA_SMS_PORT")
            ?? int.Parse(Environment.GetEnvironmentVariable("SELVEZA_PORT") ?? "8090") + 100 + "");
        /// <summary>
        /// Query prefix for SendValid, which a caller completes with the template id and the tel
        /// arguments.
        /// </summary>
        const string Send = "ClassName=SelveZa.action.DxSendAction.SendValid&yzmId=";
        static bool seeded;

        public SmsTests()
        {
            if (seeded) return;
            seeded = true;
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            foreach (Type t in new[] { typeof(DxSendConfig), typeof(DxSendInfo) })
                ObjectManager.GetMemberMappings(t);
            using (Dao v = new Dao("VISDB"))
            {
                v.En("delete from SYS_EP_SYSCONFIG where kid=?", 91100);
                v.En("insert into SYS_EP_SYSCONFIG (kid,sid,url,sysname,orgcode) values (?,?,?,?,?)", 91100, 911, "i11.sms", "i11", 911001);
                v.En("delete from SYS_PARAM where OrgCode=?", 911001);
                // Template 911100 is "I11码[yzm]", and the first fact expects [yzm] to become six
                // digits.
                v.En("insert into SYS_PARAM (Id,OrgCode,PName,PValue) values (?,?,?,?),(?,?,?,?)", 1100, 911001, "i11", "1", 911100, 911001, "i11", "I11码[yzm]");
                v.En("delete from DX_CONFIG where Orgcode in (?,?)", 911001, 911009);
                foreach (int org in new[] { 911001, 911009 })
                    v.En("insert into DX_CONFIG (Orgcode,Account,AuthKey,Url,JkType,Params,IfYx,IfUse) values (?,?,?,?,?,?,?,?)",
                        org, "i11acc", "k1", Gateway + "/sms", "reqget", "mobile={tel}&content={content}&uid={Account}&key={AuthKey}", 0, 1);
            }
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("delete from DEPARTMENT where Orgcode=?", 911001);
                d.En("insert into DEPARTMENT (Orgcode,Orgname,Deptype,Sid,Ifuse,AreaCode,AreaName) values (?,?,?,?,?,?,?)", 911001, "I11平台", 4, 911, 1, "", "");
                d.En("delete from DEPARTMENT_DEP where Depid=?", 911011);
                d.En("insert into DEPARTMENT_DEP (Depid,Depname,Orgcode,Ifuse) values (?,?,?,?)", 911011, "I11部门", 911001, 1);
                d.En("delete from DICTUSER where Userid in (?,?,?)", 911101, 911102, 911103);
                foreach (int id in new[] { 911101, 911102, 911103 })
                    d.En("insert into DICTUSER (Userid,Xname,UserName,Tel,Userpwd,Orgcode,Depid,Sid,Ifuse) values (?,?,?,?,?,?,?,?,?)",
                        id, "I11用户", "i11user" + (id - 911100), id == 911103 ? null : "13911000" + id % 1000, StringUtil.GetMd5("i11pw"), 911001, 911011, 911, 1);
            }
        }

        /// <summary>
        /// Sends the query with host i11.sms so the program resolves the i11 platform, and parses
        /// the JSON reply.
        /// </summary>
        static JObject Web(string query, CookieContainer c = null) { return JObject.Parse(WebFixture.Get(query, c, "i11.sms")); }

        static JArray Sent(string tel)
        {
            using (WebClient w = new WebClient { Encoding = Encoding.UTF8 })
                return JArray.Parse(w.DownloadString(Gateway + "/messages?mobile=" + tel));
        }

        /// <summary>Drops the platform's send records (all from this machine's IP, which the 120 s rule also matches).</summary>
        static void Clean()
        {
            using (Dao d = new Dao("DbDefault")) d.En("delete from DXSENDINFO where Sid=?", 911);
        }

        /// <summary>Sends a code to tel (by the user name when given) and returns the message the gateway got.</summary>
        static JObject SendCode(string tel, string user = null, int yzmId = 0)
        {
            Clean();
            // Counts the messages the number already has, because the gateway keeps earlier ones.
            int n = Sent(tel).Count;
            Assert.Equal("True", Web(Send + yzmId + "&isUserName=" + (user != null) + "&tel=" + (user ?? tel))["data"] + "");
            // Delivery is not synchronous: the loop polls every 100 ms, at most 100 times (about
            // 10 s), for a new message.
            for (int i = 0; i < 100 && Sent(tel).Count == n; i++) Thread.Sleep(100);
            return (JObject)Sent(tel).Last;
        }

        /// <summary>
        /// Takes the six characters from index 6 of the text sent with template 0, which the login
        /// and binding facts use as the code.
        /// </summary>
        static string Code(string tel) { return SendCode(tel)["content"].ToString().Substring(6, 6); }

        [Fact]
        public void SendValid_SendsTheTemplateTextThroughTheGatewayAndRecordsIt()
        {
            JObject m = SendCode("13911000102", "i11user2", 911100);
            Assert.Matches(@"^I11码\d{6}$", (string)m["content"]);
            // Account and key come from DX_CONFIG row 911001.
            Assert.Equal("i11acc|k1", m["uid"] + "|" + m["key"]);
            using (Dao d = new Dao("DbDefault"))
                Assert.Equal(m["content"] + "", d.Es("select Content from DXSENDINFO where tel=? and Sid=?", "13911000102", 911));
        }

        [Fact]
        public void SendValid_RefusesEachCaseWithItsMessage()
        {
            Clean();
            // A record 100 seconds old for number 105 makes the last case hit the frequency rule.
            using (Dao d = new Dao("DbDefault"))
                d.En("insert into DXSENDINFO (sendId,tel,sendDate,sendIp,Content,Sid) values (?,?,?,?,?,?)", Guid.NewGuid().ToString("N"), "13911000105", DateTime.Now.AddSeconds(-100), "10.9.11.1", "x", 911);
            // Each entry holds the expected message and the query tail after "yzmId=", separated
            // by "|".
            foreach (string c in new[] { "手机号不能为空！|0&tel=", "手机号格式错误！|0&tel=1391100010", "用户未绑定手机号!|0&isUserName=true&tel=i11nobody",
                "用户未绑定手机号!|0&isUserName=true&tel=i11user3", "短信发送过于频繁，请稍后再试|0&tel=13911000105" })
                Assert.Equal(c.Split('|')[0], Web(Send + c.Split('|')[1])["msg"] + "");
        }

        [Fact]
        public void SendValid_RefusesMissingOrWrongImageCodeAndTooManySends()
        {
            Browser b = new Browser();
            b.On("SelveZa.action.CheckCodeAction", "Img");
            Func<string, string> send = img => Assert.Throws<Exception>(() => b.On("SelveZa.action.DxSendAction", "SendValid", "tel", "13911000106", "ImgYzm", img, "yzmId", 0, "isUserName", false)).Message;
            Assert.Equal("请输入图文验证码！", send(""));
            // A wrong image code has its own message.
            Assert.Equal("图文验证码错误，请重新输入！", send("x" + b.Session["CheckCode"]));
            string msg = null;
            // Up to 16 refused sends are tried until the attempt limit gives "系统繁忙，请稍后再试...".
            for (int i = 0; i < 16 && msg != "系统繁忙，请稍后再试..."; i++) msg = send("");
            Assert.Equal("系统繁忙，请稍后再试...", msg);
        }

        [Fact]
        public void Volid_AcceptsTheLastCodeOfTheNumberOnly()
        {
            // A second code for the same number replaces the first.
            string first = DXLog.GetYzm("13911000107"), last = DXLog.GetYzm("13911000107");
            Assert.True(DXLog.Volid(last, "13911000107"));
            // Neither the older code nor the current one for a different number is accepted.
            Assert.False(DXLog.Volid(first, "13911000107") || DXLog.Volid(last, "13911000108"));
        }

        [Fact]
        public void Login_ByTelephoneWithTheCodeSentToIt()
        {
            string code = Code("13911000102");
            string q = "ClassName=SelveZa.action.LoginAction.Login&username=13911000102&password=i11pw&OS=t&isTelLogin=true&telCode=";
            // Prefixing "1" makes the code wrong while keeping it close to the real one.
            Assert.Equal("短信验证码错误！", Web(q + "1" + code)["msg"] + "");
            Assert.Equal("911102", Web(q + code)["data"]["UserID"] + "");
        }

        [Fact]
        public void BindTel_ForTheLoggedInUserUnlessAnotherHasTheNumber()
        {
            CookieContainer c = new CookieContainer();
            Web("ClassName=SelveZa.action.LoginAction.Login&username=i11user1&password=i11pw&OS=t", c);
            string q = "ClassName=SelveZa.action.LoginAction.bindTel&tel=";
            // The number already belongs to i11user2, so binding is refused even with a valid
            // code.
            Assert.Equal("您输入的手机号已被使用！", Web(q + "13911000102&telCode=" + Code("13911000102"), c)["msg"] + "");
            string code = Code("13911000109");
            Assert.Equal("短信验证码错误！", Web(q + "13911000109&telCode=1" + code, c)["msg"] + "");
            Assert.Equal("True", Web(q + "13911000109&telCode=" + code, c)["data"] + "");
            using (Dao d = new Dao("DbDefault"))
                Assert.Equal("13911000109", d.Es("select Tel from DICTUSER where Userid=?", 911101));
        }

        [Fact]
        public void ClearDxConfig_MakesAnEditedRowTakeEffect()
        {
            DXLog.sendOnce("13911000109", "SEND", "911009", "a");
            // The edit is not used for "b", because the configuration is cached.
            using (Dao v = new Dao("VISDB")) v.En("update DX_CONFIG set AuthKey=?, JkType=? where Orgcode=?", "k2", "md", 911009);
            DXLog.sendOnce("13911000109", "SEND", "911009", "b");
            // ClearDxConfig drops the cache, so "c" goes out with key k2.
            Act.Run("SelveZa.action.SysAction", "ClearDxConfig");
            DXLog.sendOnce("13911000109", "SEND", "911009", "c");
            // EndsWith is used because the number has messages from other facts too.
            Assert.EndsWith("a k1|b k1|c k2", string.Join("|", Sent("13911000109").Select(m => m["content"] + " " + m["key"])));
        }
    }
}
