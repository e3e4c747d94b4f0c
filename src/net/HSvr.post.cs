/*
 * Sends a call with method "post" through get, then turns the reply into T. It either unwraps the
 * code/data envelope or parses the raw reply.
 */
using System;
using SelveZa.action;
using SelveZa.util;

namespace SelveZa.net
{
    public partial class HSvr
    {
        /// <summary>
        /// POST 调用 svrmethod，返回结果转为 T。应答为 {code,msg,count,data} 信封时 RevMsg 为该信封、
        /// Success 表示 code 不为 "-1"，返回 data；directOut 时应答即数据。任何失败返回 default(T)。
        /// </summary>
        public T post<T>(string svrmethod)
        {
            // Both are reset first so that a failed call never leaves the previous call's result
            // visible.
            Success = false;
            RevMsg = null;
            try
            {
                setMethod("post");
                String rs = get(svrmethod);
                if (String.IsNullOrEmpty(rs)) return default(T);
                if (!isDirectOut)
                {
                    RBaseMsg m = JsonHelper.DeserializeJsonToObject<RBaseMsg>(rs);
                    RevMsg = m;
                    // Any code other than "-1", null included, counts as success.
                    Success = !"-1".Equals(m.code);
                    if (!Success || m.data == null) return default(T);
                    // data is serialized back to JSON so that it can be read again as T.
                    rs = JsonHelper.SerializeObject(m.data);
                }
                else
                {
                    Success = true;
                    // Simple types are converted straight from the raw text, for example an int
                    // from "5".
                    if (BaseType.IsBaseType(typeof(T))) return (T)BaseType.GetObject(typeof(T), rs);
                }
                return JsonHelper.DeserializeJsonToObject<T>(rs);
            }
            catch (Exception)
            {
                // RevMsg may still hold the envelope if the failure came after it was parsed.
                Success = false;
                return default(T);
            }
        }
    }
}
