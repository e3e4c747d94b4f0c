/*
 * Static helpers, mostly thin delegations to UTool, SysLog, SoftReg and JsonHelper, plus Excel
 * reading over OleDb, MD5 hashing, Base64 and SQL template handling. The template methods form a
 * chain: getWhereSql builds a "Name={Name}" condition from mapped key members, getFormatParam
 * lists the names in such a template, and getFormatSql replaces each {name} with a positional ?
 * while collecting the object's member values in the same order. Both Excel readers get their
 * connection string from ExcelConn, which picks the provider from the file extension.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using SelveZa.log;
using SelveZa.valdevel;

namespace SelveZa.util
{
    /// <summary>
    /// 字符串工具类：配置、加密、JSON、SQL模板参数等
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// {Name} / {param.id} 形式的模板参数
        /// </summary>
        private static readonly Regex FormatParam = new Regex(@"\{([\w\.]+)\}");

        /// <summary>
        /// 读取 web.config appSettings 的值，没有时为 null
        /// </summary>
        public static string AppStr(string key)
        {
            return UTool.getValueByConfig(key);
        }

        /// <summary>
        /// string.Format 的扩展写法
        /// </summary>
        public static string FormatWith(this string format, IFormatProvider provider, params object[] args)
        {
            // The format string comes first as the extended instance, then the provider. For
            // example, "{0:N2}".FormatWith(CultureInfo.InvariantCulture, 1234.5) gives "1,234.50".
            return string.Format(provider, format, args);
        }

        /// <summary>
        /// Excel 的 OleDb 连接串：.xlsx 用 ACE 12.0，其它用 Jet 4.0。
        /// Mono 的 OleDbConnection 未实现，连构造后的终结器都会抛异常使进程崩溃，所以在创建连接之前就报错。
        /// </summary>
        private static string ExcelConn(string filepath)
        {
            if (Type.GetType("Mono.Runtime") != null) throw new NotSupportedException("读取Excel需要Windows的OleDb(Jet/ACE)驱动，当前运行环境(Mono)没有");
            // The extension test ignores case, so ".XLSX" also uses ACE, while ".xls" and any
            // other extension fall back to Jet. HDR=Yes reads the first row as column names, and
            // IMEX=1 reads mixed columns as text.
            if (".xlsx".Equals(Path.GetExtension(filepath), StringComparison.OrdinalIgnoreCase))
                return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filepath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1'";
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filepath + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";
        }

        /// <summary>
        /// 读取Excel中一个工作表（如 Sheet1$）的全部数据
        /// </summary>
        public static DataTable GetDataByExcel(string filepath, string tabName)
        {
            // The connection is disposed on return, after Fill has copied every row into the
            // DataTable. The returned table does not depend on the file staying open.
            using (OleDbConnection conn = new OleDbConnection(ExcelConn(filepath)))
            {
                conn.Open();
                DataTable dt = new DataTable(tabName);
                // The brackets let sheet names with spaces or a trailing $ be used as a table
                // name.
                new OleDbDataAdapter("select * from [" + tabName + "]", conn).Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Excel 的工作表名称
        /// </summary>
        public static object[] GetExcelTabName(string filepath)
        {
            using (OleDbConnection conn = new OleDbConnection(ExcelConn(filepath)))
            {
                conn.Open();
                DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                // The TABLE_NAME column of each schema row is returned unchanged as an object, and
                // can be passed on to GetDataByExcel.
                return dt.Rows.Cast<DataRow>().Select(r => r["TABLE_NAME"]).ToArray();
            }
        }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public static string GetIPAddress()
        {
            return SysLog.GetIPAddress();
        }

        /// <summary>
        /// MD5（UTF-8，大写十六进制）
        /// </summary>
        public static string GetMd5(string s)
        {
            return UTool.md5(s);
        }

        /// <summary>
        /// 旧版密码MD5：按系统默认编码（中文Windows为GB2312）取字节，大写十六进制
        /// </summary>
        public static string GetMd5Old(string s)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives dash-separated uppercase pairs, so removing the dashes leaves
                // 32 hex characters. Because Encoding.Default depends on the runtime and the
                // system, the hash of non-ASCII text depends on the machine.
                return BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(s))).Replace("-", "");
            }
        }

        /// <summary>
        /// Same result as GetMd5 (the UTF-8 hash), not GetMd5Old.
        /// </summary>
        public static string Md5(string s)
        {
            return GetMd5(s);
        }

        /// <summary>
        /// min 至 max（含）的随机数
        /// </summary>
        public static int Random(int min, int max)
        {
            return UTool.Random(min, max);
        }

        /// <summary>
        /// 按字符串分隔
        /// </summary>
        public static string[] SplitExt(string s, string sep)
        {
            // The whole string is the separator and empty entries are kept. For example, "a,,b"
            // with "," gives ["a","","b"].
            return s.Split(new string[] { sep }, StringSplitOptions.None);
        }

        /// <summary>
        /// DES加密：与客户端配置文件相同的 SoftReg.EnText（十六进制结果）
        /// </summary>
        public static string enDes(string s, string key)
        {
            return new SoftReg().EnText(s, key);
        }

        public static string fromBase64ToString(string s)
        {
            // The inverse of toBase64ByString. Input that is not valid Base64 throws
            // FormatException.
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        public static string toBase64ByString(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// 取出模板中的 {参数} 名称（去重，按出现顺序）
        /// </summary>
        public static string[] getFormatParam(string s)
        {
            // Group 1 is the text inside the braces, dots included, so "{param.id}" gives
            // "param.id". Distinct keeps first occurrences in order, so "Id={Id} or Org={Org} and
            // Id={Id}" gives ["Id","Org"].
            return FormatParam.Matches(s).Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToArray();
        }

        /// <summary>
        /// 把模板中的 {字段} 换成 ?，按出现顺序取 obj 对应成员的值作为参数；原有的 ? 保持不动
        /// </summary>
        public static object[] getFormatSql(string where, object obj, YMemberMappingCollection mcoll, out string sql)
        {
            List<object> ps = new List<object>();
            // Regex.Replace calls the evaluator left to right, so the order of ps matches the ?
            // marks in sql, and a repeated name adds its value twice. For example, "Id={Id} and
            // Org={Org}" with Id=5 and Org=3 gives "Id=? and Org=?" and [5,3].
            sql = FormatParam.Replace(where, m =>
            {
                ps.Add(YReflectionUtils.GetMemberValue(mcoll[m.Groups[1].Value].Member, obj));
                return "?";
            });
            return ps.ToArray();
        }

        /// <summary>
        /// 按主键生成条件模板，如 "Id={Id} and Org={Org}"
        /// </summary>
        public static string getWhereSql(YMemberMappingCollection mcoll)
        {
            // Each key member becomes Name={Name}, ready for getFormatSql. A collection with no
            // keys gives "".
            return string.Join(" and ", mcoll.Keys.Select(k => k + "={" + k + "}"));
        }

        /// <summary>
        /// 关联条件模板：mcoll1 的主键中 mcoll 也有的字段，如 "OrderId={OrderId}"
        /// </summary>
        public static string getWhereSql(YMemberMappingCollection mcoll, YMemberMappingCollection mcoll1)
        {
            // The order follows mcoll1's keys. For example, keys OrderId and LineNo, both present
            // in mcoll, give "OrderId={OrderId} and LineNo={LineNo}".
            string[] ks = mcoll1.Keys.Where(k => mcoll.Contains(k)).ToArray();
            // Instead of returning an empty condition, this throws with both table names.
            if (ks.Length == 0) throw new Exception(mcoll.TableName + "没有与" + mcoll1.TableName + "主键对应的字段");
            return string.Join(" and ", ks.Select(k => k + "={" + k + "}"));
        }

        /// <summary>
        /// 对象转JSON（Newtonsoft，日期 yyyy-MM-dd HH:mm:ss）。不用 JsonTool.toJson：它把普通对象输出为 ToString()，
        /// 而 LoginCilentInfo.ToString 本身调用 toJson(this)，会无限递归；HSvr 发送的对象也需要真正的JSON。
        /// </summary>
        public static string toJson(object o)
        {
            return JsonHelper.SerializeObject(o);
        }

        /// <summary>
        /// 分隔为列表，去掉空项
        /// </summary>
        public static List<string> toListByStr(string s, params char[] sep)
        {
            // Empty items are dropped, so "a;;b;" with ';' gives ["a","b"]. With no separators
            // passed, the split is on white space.
            return s.Split(sep, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public static T toObjByJson<T>(string json)
        {
            return JsonHelper.DeserializeJsonToObject<T>(json);
        }

        public static string Join(object[] items, string sep)
        {
            return string.Join(sep, items);
        }
    }
}
