/*
 * Generates six-digit verification codes, checks them against a cache and sends text messages
 * through a per-organisation gateway configuration. GetYzm and Volid share cache entries of type
 * "DxYzm" keyed by the trimmed phone number. sendOnce gets its settings from GetConfig, which
 * reads the database once per org/template pair and keeps the result under type "DxConfig" until
 * ClearConfig removes it. The message then goes either to a method called by reflection or out as
 * an HTTP request whose parameters are built by filling placeholders into the Params template.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SelveZa.action;
using SelveZa.cache;
using SelveZa.db;
using SelveZa.net.YtHttp.io;
using SelveZa.net.YtHttp.orm;
using SelveZa.util;
using SelveZa.valdevel.orm;

namespace SelveZa
{
    /// <summary>
    /// 短信：验证码的生成与校验，按 VISDB.DX_CONFIG 的机构配置发送短信。
    /// 配置的 Params 为 "键=值&amp;键=值" 模板，值中可用 {Account} {AuthKey} {Cgid} {MainTel} {SendTemp}
    /// {Stag} {Name} {tel} {temp} {orgcode} {content}。JkType：reqget 以 GET 发送到 Url，
    /// inc 调用 Url 指定的 "类名.方法"(string tel, string temp, string orgcode, string text)，
    /// 其他（dxw、md、jxt 等 HTTP 网关）以表单 POST 发送到 Url。
    /// </summary>
    public static class DXLog
    {
        private const string CfgType = "DxConfig";
        private const string YzmType = "DxYzm";
        /// <summary>验证码有效分钟数</summary>
        private const int YzmMinutes = 10;

        /// <summary>
        /// 清空缓存的短信配置
        /// </summary>
        public static void ClearConfig()
        {
            CacheManage.DeleteAll(CfgType, null);
        }

        /// <summary>
        /// 为手机号生成 6 位验证码并记住（10 分钟内有效）
        /// </summary>
        public static string GetYzm(string tel)
        {
            // The number comes from UTool.Random(100000, 999999), so the code always has six
            // digits.
            string yzm = UTool.Random(100000, 999999) + "";
            // The key is trimmed so that Volid, which also trims, finds the code even when the
            // number arrives with spaces around it.
            CacheManage.Add(tel.Trim(), yzm, YzmType, YzmMinutes, null);
            return yzm;
        }

        /// <summary>
        /// 校验验证码是否为最近发给该手机号且未过期的
        /// </summary>
        public static bool Volid(string code, string tel)
        {
            // A missing code or number fails at once, without a cache lookup.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(tel)) return false;
            // When nothing is cached for the number, Equals(null) is false, so the check fails.
            return code.Trim().Equals(CacheManage.Get<string>(tel.Trim(), YzmType));
        }

        /// <summary>
        /// 发送一条短信，返回网关应答
        /// </summary>
        public static string sendOnce(string tel, string temp, string orgcode, string text)
        {
            DxSendConfig cfg = GetConfig(orgcode, temp);
            if (cfg == null) throw new Exception("机构" + orgcode + "未配置短信接口");
            if ("inc".Equals(cfg.JkType))
            {
                // The Url is split at its last dot, so "Ns.Sender.Send" gives type "Ns.Sender" and
                // method "Send"; a Url with no dot makes Substring(0, -1) throw.
                int i = cfg.Url.LastIndexOf('.');
                object o = TypeFactory.NewObject(cfg.Url.Substring(0, i));
                if (o == null) throw new Exception("短信接口" + cfg.Url + "无效");
                // Only a method that takes exactly four string parameters is found.
                MethodInfo m = o.GetType().GetMethod(cfg.Url.Substring(i + 1), new[] { typeof(string), typeof(string), typeof(string), typeof(string) });
                if (m == null) throw new Exception("短信接口" + cfg.Url + "找不到方法");
                // Appending "" turns a null result into an empty string.
                return m.Invoke(o, new object[] { tel, temp, orgcode, text }) + "";
            }
            Dictionary<string, string> vals = new Dictionary<string, string>
            {
                { "Account", cfg.Account }, { "AuthKey", cfg.AuthKey }, { "Cgid", cfg.Cgid }, { "MainTel", cfg.MainTel },
                { "SendTemp", cfg.SendTemp }, { "Stag", cfg.Stag }, { "Name", cfg.Name },
                { "tel", tel }, { "temp", temp }, { "orgcode", orgcode }, { "content", text }
            };
            RequestPackage pck = new RequestPackage(cfg.Url);
            // Only "reqget" sends GET; every other JkType posts.
            pck.Method = "reqget".Equals(cfg.JkType) ? "get" : "post";
            pck.Encoding = Encoding.UTF8;
            // A null Params becomes one empty piece, and the i <= 0 check below skips it.
            foreach (string kv in (cfg.Params ?? "").Split('&'))
            {
                int i = kv.IndexOf('=');
                // A piece with no '=' or with nothing before it is ignored. For example, "m={tel}"
                // with tel "123" sets parameter "m" to "123".
                if (i <= 0) continue;
                string v = kv.Substring(i + 1);
                // Every placeholder is replaced in the value, and null settings become empty text.
                foreach (KeyValuePair<string, string> p in vals) v = v.Replace("{" + p.Key + "}", p.Value ?? "");
                pck.Params[kv.Substring(0, i)] = v;
            }
            return YHttpContext.SendRStr(pck);
        }

        /// <summary>
        /// 机构启用的短信配置；有与 temp 同标识（AcTag）的子账号时用其帐号、密钥、通道。结果缓存至 ClearConfig。
        /// </summary>
        private static DxSendConfig GetConfig(string orgcode, string temp)
        {
            // Caching by org plus template keeps each template's sub-account override separate,
            // for example "1001_reg".
            string key = orgcode + "_" + temp;
            DxSendConfig cfg = CacheManage.Get<DxSendConfig>(key, CfgType);
            if (cfg != null) return cfg;
            // orgcode must be numeric or int.Parse throws; this happens only after a cache miss.
            int org = int.Parse(orgcode);
            using (OrmDao orm = new OrmDao("VISDB"))
            {
                List<DxSendConfig> cs = orm.Fd<DxSendConfig>("*", "Orgcode=?", org);
                // The first row with IfUse set wins. If there is none, null is returned and
                // nothing is cached, so the next call queries again.
                cfg = cs == null ? null : cs.Find(c => c.IfUse);
                if (cfg == null) return null;
                DxSendChildConfig ch = orm.Get<DxSendChildConfig>("*", "Orgcode=? and JkType=? and AcTag=?", org, cfg.JkType, temp);
                if (ch != null)
                {
                    cfg.Account = ch.Account;
                    cfg.AuthKey = ch.AuthKey;
                    // Account and AuthKey are always replaced by the sub-account's values, but
                    // Cgid only when the sub-account has a non-empty one.
                    if (!string.IsNullOrEmpty(ch.Cgid)) cfg.Cgid = ch.Cgid;
                }
            }
            // The cached object is the one modified above, so the merged values are reused until
            // ClearConfig.
            CacheManage.Add(key, cfg, CfgType, 0, orgcode);
            return cfg;
        }
    }
}
