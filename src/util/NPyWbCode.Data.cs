/*
 * Static constructor that fills the shared dic table from the embedded resource once, before
 * NPyWbCode is first used. Each non-empty line becomes one row of exactly four columns.
 */
using System;
using System.IO;
using System.Text;

namespace SelveZa.util
{
    public partial class NPyWbCode
    {
        /// <summary>
        /// 载入字典：内嵌资源 NPyWbCode.dat，GB2312 一二级汉字每字一行：汉字\t拼音\t区位码\t五笔码。
        /// getCode 固定扫描 6771 行，不足的行填空串。
        /// </summary>
        static NPyWbCode()
        {
            string[] lines;
            using (Stream st = typeof(NPyWbCode).Assembly.GetManifestResourceStream("SelveZa.util.NPyWbCode.dat"))
            using (StreamReader sr = new StreamReader(st, Encoding.UTF8))
            {
                // Splitting on both \r and \n with RemoveEmptyEntries handles CRLF endings. A
                // blank line in the middle moves every later entry up one row.
                lines = sr.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            // Keeping at least 6771 rows keeps the fixed scan in range. A longer file keeps all of
            // its lines.
            dic = new string[Math.Max(lines.Length, 6771), 4];
            for (int i = 0; i < dic.GetLength(0); i++)
            {
                string[] f = i < lines.Length ? lines[i].Split('\t') : new string[0];
                for (int j = 0; j < 4; j++)
                {
                    // Fields after the fourth are dropped, and missing fields become "".
                    dic[i, j] = j < f.Length ? f[j] : "";
                }
            }
        }
    }
}
