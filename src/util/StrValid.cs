/*
 * Checks the format of a string with a regular expression; here the only check is for mainland
 * mobile numbers.
 */
using System.Text.RegularExpressions;

namespace SelveZa.util
{
    /// <summary>
    /// 格式验证
    /// </summary>
    public static class StrValid
    {
        /// <summary>
        /// 是否为11位大陆手机号（1开头，第二位3-9）
        /// </summary>
        public static bool IsMobilePhoneNumber(string s)
        {
            // The anchors require the whole string, so "13812345678" passes but "+8613812345678"
            // fails. Null gives false.
            return s != null && Regex.IsMatch(s, @"^1[3-9]\d{9}$");
        }
    }
}
