/*
 * Provides static string helpers: regex match extraction, left zero padding and a reversible text
 * scrambling scheme. Encode runs the GetRf token substitution, shifts every character up by 8,
 * then Base64-encodes the Default-encoding bytes. Decode undoes those steps in reverse order and
 * ends with GetRfU. The substitution depends on the parallel xyz and xyzrs arrays, and JM applies
 * only the reverse character shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;


namespace SelveZa.util
{

    /// <summary>
    /// 数据处理工具类
    /// </summary>
    public class DUtil
    {
        /// <summary>
        /// 正则返回
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string[] GetRegStr(string reg, string str)
        {
            // Singleline lets "." match newlines, so a pattern can span lines. Each returned
            // element is the whole matched text, not a capture group, and no match yields an empty
            // array.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(reg,
                System.Text.RegularExpressions.RegexOptions.Singleline);
            System.Text.RegularExpressions.MatchCollection mm = r.Matches(str);
            System.Collections.IEnumerator em = mm.GetEnumerator();
            List<string> list = new List<string>();
            while (em.MoveNext())
            {
                list.Add(em.Current.ToString());
            }
            return list.ToArray();
        }

        /// <summary>
        /// xyz and xyzrs are parallel arrays with 21 entries each, and GetRf replaces xyz[i] with
        /// xyzrs[i] by index. Both must keep the same length and matching order.
        /// </summary>
        private static string[] xyz = {
            "x","y","z","AND ","and ","IN ","in "
            ,"OR ","or ","NOT ","not "," from"," FROM","=","?",">","<"," ",".","(",")" };
        private static string[] xyzrs = { "X]","Y]","Z]",
                                         "ilk;"
                                         , "opk'"
                                         , "i8iw."
                                         , "uid7"
                                          , "w!st"
                                          , "!2ui@3"
                                         , "uis*"
                                          , "i0!sdj;"
                                          ,"*#@77H"
                                          , "*#S@@77H"
                                          , "99&&5"
                                         , "34^sh!dg@"
                                          , "m&s1v"
                                         , "50;@"
                                          , "dao7*g"
                                          , "&!&^Fg"
                                          ,"LL$d"
                                          , "@k;j" };
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetRf(string s)
        {

            // Each pass works on the output of the previous one, so a replacement can itself be
            // rewritten later. For example, the replacement for "IN " ends with ".", and the later
            // "." step turns that character into its own token.
            for (int i = 0; i < xyz.Length; i++)
            {
                s = s.Replace(xyz[i], xyzrs[i]);
            }

            return s;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetRfU(string s)
        {
            // Walking backwards undoes the last substitution first. In the example under GetRf,
            // the "." token is restored before the "IN " replacement is searched for and reversed.
            for (int i = xyz.Length - 1; i >= 0; i--)
            {
                s = s.Replace(xyzrs[i], xyz[i]);
            }

            return s;
        }


        /// <summary>
        /// 数据保存加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Encode(string str)
        {
            if (str == null || str.Length == 0)
                return "";
            string miwen = "";
            try
            {
                str = GetRf(str);
                for (int i = 0; i < str.Length; i++)
                {
                    // The int sum is cast back to char, so "a" (97) becomes "i" (105). Traced end
                    // to end, "a" passes GetRf unchanged, becomes "i", and the Base64 of its
                    // single byte is "aQ==".
                    miwen += ((char)(str[i] + 8)).ToString();
                }
                miwen = Convert.ToBase64String(Encoding.Default.GetBytes(miwen));
                return miwen;

            }
            catch
            {
                // Any exception in the pipeline yields an empty string rather than propagating.
                return "";
            }
        }
        /// <summary>
        /// Reverses only Encode's +8 shift, with no Base64 or token step, and does not check for
        /// null the way Decode does.
        /// </summary>
        public static string JM(string str)
        {
            string miwen = "";
            for (int i = 0; i < str.Length; i++)
            {
                miwen += ((char)(str[i] - 8)).ToString();
            }
            return miwen;
        }
        /// <summary>
        /// 数据读取解密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Decode(string str)
        {
            if (str == null || str.Length == 0)
                return "";
            // Base64 decoding runs outside the try, so malformed input throws FormatException to
            // the caller instead of reaching the catch.
            str = Encoding.Default.GetString(Convert.FromBase64String(str));

            string miwen = "";
            try
            {

                for (int i = 0; i < str.Length; i++)
                {
                    miwen += ((char)(str[i] - 8)).ToString();
                }
                // Token substitution is reversed last because Encode applied it first.
                miwen = GetRfU(miwen);

                return miwen;

            }
            catch
            {
                // On failure, the Base64-decoded but still shifted text is returned.
                return str;
            }
        }

        /// <summary>
        /// 尾部Bl，0<=str.Length<=len-1
        /// </summary>
        /// <param name="str"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public static string Bl(string str, int l)
        {
            // Length > l - 1 means Length >= l, so strings already that long come back unchanged.
            if (str.Length > l - 1)
                return str;
            string s = "";
            // Prepends l - Length zeros, so Bl("7", 3) gives "007".
            for (int i = 0; i < l - str.Length; i++)
            {
                s += "0";
            }
            return s + str;
        }

    }
}
