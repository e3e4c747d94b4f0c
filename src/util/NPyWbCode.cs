/*
 * Turns a string into an uppercase code string: ASCII letters and digits are kept, and every other
 * character is looked up in the shared static table dic, whose column 0 holds a character and
 * columns 1–3 hold the codes chosen by t. The public wrappers fix t at 1, 2 or 3 and pass either a
 * length limit or -1 for the whole result. dic must hold at least 6771 rows before any call,
 * because getCode indexes it directly.
 */
using System;
using System.Linq;
using System.Text;

namespace SelveZa.util
{
    public partial class NPyWbCode
    {
        private static string s;//用于储存当前一个字符的拼音代码

        //拼音，五笔，区位码字典，[x][y] x为索引，y为0-3各个数据
        private static string[,] dic;

        /// <summary>
        /// 获取拼音码和五笔码
        /// </summary>
        /// <param name="strName">名称</param>
        /// <param name="t">1拼音、2区位码、3五笔码</param>
        /// <param name="l">返回值长度，小于0获取全部</param>
        /// <returns></returns>
        public static string getCode(string strName, int t, int l)
        {
            // Null input throws on Trim; inner spaces are removed too, so input made only of
            // spaces returns an empty string.
            strName = strName.Trim().Replace(" ", "");
            if (string.IsNullOrEmpty(strName))
            {
                return strName;
            }
            
            StringBuilder sb = new StringBuilder();
            foreach (char c in strName)
            {
                if (l > 0 && sb.Length >= l)
                {
                    return sb.ToString(0, l);
                }
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    //如果是英文、数字直接保存
                    sb.Append(char.ToUpper(c));
                }
                else
                {
                    // Every row is scanned without stopping, so each row whose column 0 matches
                    // appends its code, and a character with no row adds nothing.
                    for (int i = 0; i < 6771; i++)
                    {
                        if (dic[i, 0].Equals(c.ToString()))
                        {
                            sb.Append(dic[i, t].ToUpper());
                        }
                        s = dic[i, t];  //保存当前拼音
                    }
                }
            }
            return l > 0 && sb.Length > l ? sb.ToString(0, l) : sb.ToString();
        }

        /// <summary>
        /// 获取拼音代码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string getPyCode(string s)
        {
            // With l=-1 both l > 0 tests fail, so the full code string is returned.
            return getCode(s,1,-1);
        }

        /// <summary>
        /// 获取五笔代码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string getWbCode(string s)
        {
            return getCode(s, 3,-1);
        }

        /// <summary>
        /// 获取拼音代码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string getPyCode(string s,int l)
        {
            return getCode(s, 1, l);
        }

        /// <summary>
        /// 获取五笔代码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string getWbCode(string s, int l)
        {
            return getCode(s, 3, l);
        }

        /// <summary>
        /// 取区位码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string getQpCode(string s)
        {
            return getCode(s, 2, -1);
        }
    }
}
