/*
 * Builds XML-style response text for actions. outOpt walks a dictionary of operations and wraps
 * each non-null output in tags named after its key. It relies on outObj to turn each value into
 * text: a DataTable goes through WriteXml and everything else through ToString. CDataToXml
 * serializes a DataTable through a UTF-16 memory stream and reads it back as a string. The two msg
 * overloads build a fixed success/msg envelope, with an optional data element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using SelveZa.orm;
using System.Data;

namespace SelveZa.action
{
    /// <summary>
    /// 方法工具类
    /// </summary>
    public class ActionUtil
    {
        /// <summary>
        /// 输出数据
        /// </summary>
        /// <param name="oper"></param>
        /// <returns></returns>
        public static string outOpt(Dictionary<string, Operate> oper)
        {
            StringBuilder sb = new StringBuilder();
            // Keys are visited in the dictionary's enumeration order. An entry whose OutObj is
            // null is skipped entirely, even when its OutObjTwo is set.
            foreach (string k in oper.Keys)
            {
                Operate v = oper[k];
                if (v.OutObj != null)
                {
                    sb.Append("<" + k + ">");
                    sb.Append(outObj(v.OutObj));
                    sb.Append("</" + k + ">");
                    // The second output is written right after the first, under the key with "Two"
                    // appended. For example, key "list" yields <list>…</list><listTwo>…</listTwo>.
                    if (v.OutObjTwo != null)
                    {
                        sb.Append("<" + k + "Two>");
                        sb.Append(outObj(v.OutObjTwo));
                        sb.Append("</" + k + "Two>");
                    }
                }
            }
            return sb.ToString();
        }

        public static string outObj(object obj)
        {
            // obj must not be null, because GetType on null throws NullReferenceException. outOpt
            // only passes values it has already checked for null.
            Type t = obj.GetType();
            if (t == typeof(int))
            {
                return obj.ToString();
            }
            else if (t == typeof(float))
            {
                return obj.ToString();
            }
            else if (t == typeof(double))
            {
                return obj.ToString();
            }
            else if (t == typeof(decimal))
            {
                return obj.ToString();
            }
            else if (t == typeof(byte))
            {
                return obj.ToString();
            }
            else if (t == typeof(string))
            {
                return obj.ToString();
            }
            else if (t == typeof(bool))
            {
                return obj.ToString();
            }
            else if (t.BaseType == typeof(Enum))
            {
                return obj.ToString();
            }
            else if (t.IsArray)
            {
                return obj.ToString();
            }
            else if (t == typeof(DataTable))
            {
                DataTable dt = (DataTable)obj;
                System.IO.StringWriter sw = new System.IO.StringWriter();
                // WriteXml writes the rows as XML into the StringWriter. The resulting text is
                // returned unchanged and placed between the operation's tags by outOpt.
                dt.WriteXml(sw);
                return sw.ToString();
            }
            else
            {
                return obj.ToString();
            }
        }

        #region 转XML

        /// <summary>
        /// DataTable转为xml格式
        /// </summary>
        /// <param name="dt">带转换的DataTable数据</param>
        /// <returns>返回xml数据</returns>
        public static string CDataToXml(System.Data.DataTable dt)
        {
            // A null table yields an empty string instead of an exception.
            if (dt != null)
            {
                System.IO.MemoryStream ms = null;
                System.Xml.XmlTextWriter xmlText = null;
                try
                {
                    ms = new System.IO.MemoryStream();
                    /////下面这一句非常关键,XmlTextWriter设置写入Xml的编码[必须用Unicode,因为Xml中有中文]
                    xmlText = new System.Xml.XmlTextWriter(ms, Encoding.Unicode);
                    dt.WriteXml(xmlText);
                    // The stream length is read after WriteXml has filled the stream, and the
                    // whole length is copied into the buffer from position zero.
                    int len = (int)ms.Length;
                    Byte[] byt = new Byte[len]; //声明一个Byte[]缓冲区来接收内存流写入Xml后获取特定Xml
                    //设置内存流的当前位置为原点(让其读取所有Xml)
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    ms.Read(byt, 0, len); //内存流读取Xml并填充到Byte[]缓冲区中
                    UnicodeEncoding udd = new UnicodeEncoding(); //String[] 转换类
                    // UnicodeEncoding decodes the bytes as UTF-16, which matches the
                    // Encoding.Unicode given to the writer. Trim then strips whitespace from both
                    // ends of the text.
                    string cls = udd.GetString(byt).Trim(); //将Byte[]缓冲区串换成String[]
                    return cls;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Closing the XmlTextWriter also closes the MemoryStream it writes to, so the
                    // Close and Dispose calls on ms that follow act on a stream that is already
                    // closed.
                    if (xmlText != null)
                    {
                        xmlText.Close();
                        ms.Close();
                        ms.Dispose();
                    }
                }
            }
            else
            {
                return "";
            }
        }
        #endregion

        #region 输出XML格式字符串(通知页面)
        /// <summary>
        /// Produces
        /// &lt;xml&gt;&lt;success&gt;true&lt;/success&gt;&lt;msg&gt;text&lt;/msg&gt;&lt;/xml&gt;,
        /// or false in the success element. The message is appended as given, and a null msg leaves
        /// the msg element empty.
        /// </summary>
        public static string msg(bool isOk, string msg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<xml>");
            sb.Append("<success>");
            sb.Append(isOk ? "true" : "false");
            sb.Append("</success>");
            sb.Append("<msg>");
            sb.Append(msg);
            sb.Append("</msg>");
            sb.Append("</xml>");
            return sb.ToString();
        }
        /// <summary>
        /// Same envelope with a data element after msg. For example, msg(true, "ok",
        /// "&lt;n&gt;3&lt;/n&gt;") gives
        /// &lt;xml&gt;&lt;success&gt;true&lt;/success&gt;&lt;msg&gt;ok&lt;/msg&gt;&lt;data&gt;&lt;n&gt;3&lt;/n&gt;&lt;/data&gt;&lt;/xml&gt;.
        /// </summary>
        public static string msg(bool isOk, string msg, string data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<xml>");
            sb.Append("<success>");
            sb.Append(isOk ? "true" : "false");
            sb.Append("</success>");
            sb.Append("<msg>");
            sb.Append(msg);
            sb.Append("</msg>");
            sb.Append("<data>");
            sb.Append(data);
            sb.Append("</data>");
            sb.Append("</xml>");

            return sb.ToString();
        }

        #endregion


    }
}
