/*
 * Converts a coordinate pair by sending it to a remote conversion service and parsing the
 * service's flat JSON-style reply by hand. The reply's x and y values arrive Base64-encoded. They
 * are decoded to UTF-8 text, parsed as doubles and returned as {x, y}. An empty reply, a reply not
 * starting with '{', or a non-zero error field is raised as an exception.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;


namespace SelveZa.util
{
    public class GpsUtil
    {
        /// <summary>
        /// 百度坐标转GPS坐标
        /// 针对android地址转坐标(高级地址解析)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double[] BaToGps(double x, double y)
        {
            // The endpoint is the GpsConvertUrl setting read through StringUtil.AppStr, or the
            // built-in default only when that lookup returns null; x and y are appended with
            // default double-to-string formatting.
            string url = (StringUtil.AppStr("GpsConvertUrl") ?? "http://api.map.baidu.com/ag/coord/convert") + "?from=0&to=4&x=" + x + "&y=" + y + "";
            System.Net.WebClient wClient = new System.Net.WebClient();
            // UploadString sends a POST with an empty body, so the query string carries every
            // parameter.
            string ret = wClient.UploadString(url, "");

            if (ret == null || ret.Trim().Length == 0)
            {
                throw new Exception("连接转换服务器失败！");
            }

            //{"error":0,"x":"MTE2LjQwMTk5NTg2MTIyMDY=","y":"MzkuOTA1NTI5MjY4OTQ2MjM="}
            //x=116.40199586122 && y= 39.905529268946234

            if (ret.IndexOf("{") != 0)
            {
                // The '{' must be at index 0, so a reply with leading whitespace is rejected as
                // well.
                throw new Exception("转换返回信息无效！");
            }
            // Removing braces and quotes turns {"error":0,"x":"A","y":"B"} into error:0,x:A,y:B,
            // which the comma and colon splits below break into key/value pairs; Base64 text never
            // contains either separator.
            string t = ret.Replace("{", "").Replace("}", "").Replace("\"", "");

            string[] ss = t.Split(',');//ss就是{0, x , y}

            string bx = null;
            string by = null;

            foreach (string kv in ss)
            {
                string[] kvs = kv.Split(':');

                if ("error".Equals(kvs[0]))
                {
                    //转换错误直接抛出

                    if (!"0".Equals(kvs[1]))
                    {
                        // Any error value other than "0" becomes the exception message.
                        throw new Exception(kvs[1]);
                    }
                }
                else if ("x".Equals(kvs[0]))
                {
                    //x 经度
                    bx = kvs[1];
                }
                else if ("y".Equals(kvs[0]))
                {
                    //y 纬度
                    by = kvs[1];
                }
            }

            byte[] outputb;
            byte[] outputc;
            string gx;
            string gy;

            // Each value is Base64-decoded, read as UTF-8 text, and that text is what double.Parse
            // reads below.
            outputb = System.Convert.FromBase64String(bx);
            gx = System.Text.Encoding.UTF8.GetString(outputb, 0, outputb.Length);
            outputc = System.Convert.FromBase64String(by);
            gy = System.Text.Encoding.UTF8.GetString(outputc, 0, outputc.Length);

            if (bx != null && by != null)
                return new double[] { double.Parse(gx), double.Parse(gy) };
            else
                return new double[2];
        }
    }

}
