/*
 * Builds one string from a connection name, table, key, optional field assignments and an optional
 * delbz value, and returns it after passing it through StringZip.JiaMi. Callers set the
 * connection, table and key through a constructor, chain Add, Seq and AddNoQueryFiled calls, then
 * call Get or ToString.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Web;

namespace SelveZa.util
{
    public class OptTable
    {
        /// <summary>
        /// Text appended by AddNoQueryFiled, with no separator added between calls.
        /// </summary>
        private StringBuilder cc = new StringBuilder();
        private StringBuilder stt = new StringBuilder();
        public String dbconn, table, key, delbz;
        /// <summary>
        /// Table and key stay null here, and C# concatenates null as an empty string.
        /// </summary>
        public OptTable()
        {
            this.dbconn = "DbDefault";
        }
        public OptTable(String dbconn, String table, String key)
        {
            this.dbconn = dbconn; this.table = table; this.key = key;
        }
        public OptTable(String dbconn, String table, String key, String delbz)
        {
            this.dbconn = dbconn; this.table = table; this.key = key; this.delbz = delbz;
        }
        public OptTable AddNoQueryFiled(String f)
        {
            cc.Append(f);
            return this;
        }
        public OptTable Add(String f, String v)
        {
            if (stt.Length > 0)
                stt.Append(";");
            // For example, Add("a","1") then Add("b","2") gives "a=1;b=2".
            stt.Append(f + "=" + v);
            return this;
        }
        public OptTable Seq(String v)
        {
            // Appends raw text with no ";" separator.
            stt.Append(v);
            return this;
        }
        public String Get()
        {
            String a = stt.ToString();
            if (cc.Length > 0)
            {
                a += "@" + cc.ToString();
            }
            // For example, "t", "id", "a=1" and AddNoQueryFiled("x") give "DbDefault#t#id#a=1@x".
            // With no assignments, "##" keeps delbz in its field position.
            if (a.Length == 0)
                if (String.IsNullOrEmpty(delbz))
                    return StringZip.JiaMi(dbconn + "#" + table + "#" + key);
                else
                    return StringZip.JiaMi(dbconn + "#" + table + "#" + key + "##" + delbz);
            else
                if (String.IsNullOrEmpty(delbz))
                    return StringZip.JiaMi(dbconn + "#" + table + "#" + key + "#" + a);
                else
                    return StringZip.JiaMi(dbconn + "#" + table + "#" + key + "#" + a + "#" + delbz);

        }
        public override String ToString()
        {
            return Get();
        }
    }

}
