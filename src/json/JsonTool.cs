/*
 * Hand-built JSON writers and one reader. toJson picks a form by the runtime type of a value and
 * recurses into dictionaries and sequences. Strings go through ToJSONString for escaping, and
 * DataTables go through DataTableToJson, which writes one object per row with the same per-cell
 * rules as ListJSObjectToJson. JsonToDataTable goes the other way, turning a JSON array of objects
 * into a DataTable with JavaScriptSerializer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using Microsoft.JScript;
using System;
using System.Web.Script.Serialization;
using System.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using SelveZa.util;

namespace SelveZa.json
{

    public class JsonTool
    {
        /// <summary>
        /// The double-quote character that toJson uses to wrap dictionary keys.
        /// </summary>
        public static string T = "\"";

        /// <summary>
        /// ◊÷∑˚¥Æ◊™JSON∏Ò Ω£®“˝∫≈“ÊºÚ¥¶¿Ì£©
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string ToJSONString(string text)
        {
            // text must not be null, since ToCharArray is called on it.
            char[] charArray = text.ToCharArray();
            List<string> list = new List<string>();
            foreach (char ch in charArray)
            {
                switch (ch)
                {
                    case '\b':
                        list.Add(@"\b");
                        break;

                    case '\t':
                        list.Add(@"\t");
                        break;

                    case '\n':
                        list.Add(@"\n");
                        break;

                    case '\f':
                        list.Add(@"\f");
                        break;

                    // A carriage return is written as the \n escape, so "a\r\nb" comes out as
                    // "a\n\nb" inside the quotes.
                    case '\r':
                        list.Add(@"\n");
                        break;

                    case '"':
                        list.Add(@"\" + ch.ToString());
                        break;

                    // The forward slash is escaped as \/, which JSON readers accept as a plain
                    // '/'.
                    case '/':
                        list.Add(@"\" + ch.ToString());
                        break;

                    case '\\':
                        list.Add(@"\" + ch.ToString());
                        break;

                    // Other control characters below 0x20, such as a vertical tab or \0, are
                    // dropped rather than escaped.
                    default:
                        if (ch > '\x001f') list.Add(ch.ToString());
                        break;
                }
            }
            // For example, the input say "hi" gives "say \"hi\"", with the outer quotes added
            // here.
            return "\"" + string.Join("", list.ToArray()) + "\"";
        }

        /// <summary>
        /// £®”—Ω¯ Ω°¢EASY UI°¢JSON Ω£©DataTable◊™JSON Ω£¨BootstrapTable ¥´∂Ã∏Òs Ω£∫ {"total":2412,"rows":[{"id":1,"text":"A–Õ«Ì≈Ã£¨“ª◊È10∏ˆ"}]}
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <returns>JSON◊÷∑˚¥Æ</returns>
        public static string DataTableToJson(DataTable obj)
        {
            // Both a null table and a table with no rows give an empty array rather than null.
            if (obj == null || obj.Rows.Count == 0) return "[]";
            //◊È¡–±‰¡ø
            string[] cols = new string[obj.Columns.Count];
            // Column names are collected once and reused for every row. They are placed between
            // quotes as they are, without escaping.
            int y = 0;
            foreach (DataColumn dc in obj.Columns)
            {
                cols[y] = dc.ColumnName;
                y++;
            }
            StringBuilder jsonString = new StringBuilder();
            jsonString.Append("[");
            int count = obj.Rows.Count;
            foreach (DataRow dr in obj.Rows)
            {
                jsonString.Append("{");
                foreach (string col in cols)
                {
                    object objcol = dr[col];
                    jsonString.Append("\"" + col + "\":");
                    // Null and DBNull become an empty string, not null. Dates use yyyy-MM-dd
                    // HH:mm:ss, and other non-string values are written unquoted (booleans as true/false,
                    // the rest via ToString).
                    if (objcol != null && !System.Convert.IsDBNull(objcol))
                    {
                        string Type = objcol.GetType().Name;
                        if (Type.Equals("DateTime"))
                        {
                            jsonString.Append("\"" + ((DateTime)objcol).ToString("yyyy-MM-dd HH:mm:ss") + "\"");
                        }
                        else if (Type.Equals("String"))
                        {
                            jsonString.Append(JsonTool.ToJSONString(objcol.ToString()));
                        }
                        else
                        {
                            // Only bool goes through toJson, which gives true or false. Numbers
                            // use ToString, so the current culture decides the decimal separator.
                            jsonString.Append(objcol is bool ? toJson(objcol) : objcol.ToString());
                        }
                    }
                    else
                    {
                        jsonString.Append("\"\"");
                    }
                    jsonString.Append(",");
                }
                // Removes the comma after the row's last cell. For example, a row with Id=1 and
                // Name="A" reads {"Id":1,"Name":"A"}.
                jsonString.Length = jsonString.Length - 1;
                jsonString.Append("},");
            }
            // Removes the comma after the last row before the array is closed.
            if (count > 0) jsonString.Length = jsonString.Length - 1;
            jsonString.Append("]");
            return jsonString.ToString();
        }

        public static string ListJSObjectToJson(List<JSObject> obj)
        {
        
            if (obj == null || obj.Count == 0) return "[]";
            // The public fields of the first element decide the keys written for every element.
            // Each object's indexer supplies the values by name.
            FieldInfo[] f = obj[0].GetFields(BindingFlags.Public);
            StringBuilder jsonString = new StringBuilder();
            jsonString.Append("[");
            int count = obj.Count;
            foreach (JSObject jsobj in obj)
            {
                jsonString.Append("{");
                foreach (FieldInfo dr in f)
                {
                    string name=dr.Name;
                    object objcol = jsobj[name];
                    jsonString.Append("\"" + name + "\":");
                    // Cells follow the same rules as DataTableToJson: null and DBNull become "",
                    // and dates become quoted yyyy-MM-dd HH:mm:ss text.
                    if (objcol != null && !System.Convert.IsDBNull(objcol))
                    {
                        string Type = objcol.GetType().Name;
                        if (Type.Equals("DateTime"))
                        {
                            jsonString.Append("\"" + ((DateTime)objcol).ToString("yyyy-MM-dd HH:mm:ss") + "\"");
                        }
                        else if (Type.Equals("String"))
                        {
                            jsonString.Append(JsonTool.ToJSONString(objcol.ToString()));
                        }
                        else
                        {
                            jsonString.Append(objcol is bool ? toJson(objcol) : objcol.ToString());
                        }
                    }
                    else
                    {
                        jsonString.Append("\"\"");
                    }
                    jsonString.Append(",");
                }
                jsonString.Length = jsonString.Length - 1;
                jsonString.Append("},");
            }
            if (count > 0) jsonString.Length = jsonString.Length - 1;
            jsonString.Append("]");
            return jsonString.ToString();
        }

        /// <summary>
        /// ÷√»°◊÷∑˚¥Æ◊‘∂Ø∑÷∏Ó≥…arrayList
        /// </summary>
        /// <param name="startRow"></param>
        /// <returns></returns>
        private static string[] JsonStrToStrng(string strRow)
        {
            // Splits on every comma, including commas inside quoted text.
            string[] strs = strRow.Split(',');
            return strs;
        }


        /// <summary>
        /// JSON◊÷∑˚¥Æ◊™PrivateDataTable∂‘œÛ
        /// </summary>
        /// <param name="strJson">JSON◊÷∑˚¥Æ</param>
        /// <returns>DataTable∂‘œÛ</returns>
        public static DataTable JsonToDataTable(string strJson)
        {
            DataTable dt = new DataTable();
            try
            {
                // ˙≥…PrivateDataTable—˘¿˝
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                // Lifts the serializer's default size limit so that long input can be
                // deserialized.
                jsSerializer.MaxJsonLength = Int32.MaxValue;
                // The top level must be a JSON array. Each element is read as a Dictionary<string,
                // object>, which is how the serializer returns JSON objects.
                ArrayList arrayList = jsSerializer.Deserialize<ArrayList>(strJson);
                // ∑÷≈‰ ˝æ›
                if (arrayList.Count > 0)
                {
                    foreach (Dictionary<string, object> dictionary in arrayList)
                    {
                        // An empty object ends the import and returns the rows read so far.
                        if (dictionary.Keys.Count<string>() == 0)
                        {
                            return dt;
                        }
                        // Columns come only from the first object, using its keys and the runtime
                        // types of its values. For example, [{"a":1},{"a":2}] gives one Int32
                        // column named a and two rows. A null value in the first object has no
                        // type, and a later object with an extra key has no column; both end in
                        // the catch below.
                        if (dt.Columns.Count == 0)
                        {
                            foreach (string key in dictionary.Keys)
                            {
                                dt.Columns.Add(key, dictionary[key].GetType());
                            }
                        }
                        DataRow dataRow = dt.NewRow();
                        foreach (string key in dictionary.Keys)
                        {
                            dataRow[key] = dictionary[key];
                        }
                        dt.Rows.Add(dataRow);
                    }
                }
            }
            catch
            {
            }
            // Any failure is swallowed, so the caller gets the table as far as it was built, which
            // may be empty.
            return dt;
        }

        /**ΩË”√ Java ∑Ω∑®£¨ΩÙπ‹µ‰£°ID º÷’  «NAME
		 * ∫Ø ˝Ãÿ¥À£∫Ω´∂˛∏ˆ µÕı◊™ªØ¡À
		 */
        public static string toJson(object value)
        {
            // The order of the type tests matters: strings and dictionaries are also IEnumerable,
            // so they must be caught before the general sequence branch.
            if (value != null)
            {
                if ((value is string))
                {
                    return ToJSONString(value.ToString());
                }
                else if ((value is DateTime))
                {
                    return "\"" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") + "\"";
                }
                else if ((value is bool))
                {
                    return ((bool)value) ? "true" : "false";
                }
                else if ((value is Dictionary<string, string>))
                {
                    Dictionary<string, string> map = value as Dictionary<string, string>;
                    var json = new StringBuilder();
                    json.Append("{");
                    if (map.Count > 0)
                    {
                        foreach (string key in map.Keys)
                        {
                            // Values of a string dictionary are escaped, while keys are wrapped in
                            // quotes as they are.
                            json.Append(T + key + T + ":" + ToJSONString(map[key]));
                            json.Append(",");
                        }
                        // The trailing comma is removed only when something was written, so an
                        // empty map gives {}.
                        json.Length = json.Length - 1;
                    }
                    json.Append("}");
                    return json.ToString();
                }
                else if ((value is Dictionary<string, object>))
                {
                    Dictionary<string, object> map = value as Dictionary<string, object>;
                    var json = new StringBuilder();
                    json.Append("{");
                    if (map.Count > 0)
                    {
                        foreach (string key in map.Keys)
                        {
                            // Each value goes through a recursive toJson call, so nested
                            // dictionaries and lists come out nested.
                            json.Append(T + key + T + ":" + toJson(map[key]));
                            json.Append(",");
                        }
                        json.Length = json.Length - 1;
                    }
                    json.Append("}");
                    return json.ToString();
                }
                else if (value is DataTable)
                {
                    return DataTableToJson(value as DataTable);
                }
                else if ((value is System.Collections.IEnumerable))
                {
                    var json = new StringBuilder();
                    json.Append("[");
                    System.Collections.IEnumerable ee = value as System.Collections.IEnumerable;
                    System.Collections.IEnumerator eee = ee.GetEnumerator();
                    // flag records whether any item was written, so an empty sequence gives []
                    // without the '[' being trimmed.
                    bool flag = false;
                    while (eee.MoveNext())
                    {
                        var o = eee.Current;
                        json.Append(toJson(o));
                        json.Append(",");
                        flag = true;
                    }
                    if (flag)
                        json.Length = json.Length - 1;
                    json.Append("]");
                    return json.ToString();
                }
                else
                {
                    // Numbers and every other type are written unquoted by ToString.
                    return value.ToString();//This is primative is the value
                }
            }
            else
            {
                // null becomes the JSON literal null, unlike the table writers, which write "" for
                // a missing cell.
                return "null";
            }
        }
    }
}
