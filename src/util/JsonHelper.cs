/*
 * Thin wrappers around JsonConvert. The two serializers differ only in how dates are written: ISO
 * for storage that can be read back, or a fixed pattern for pages.
 */
using System;
using Newtonsoft.Json;
using SelveZa.json;

namespace SelveZa.util
{
    /// <summary>
    /// Newtonsoft.Json 序列化/反序列化
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 输出给页面的日期格式，与 JsonTool 一致
        /// </summary>
        private static readonly NIsoDateTimeConverter DateConverter = new NIsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" };

        public static T DeserializeJsonToObject<T>(string json)
        {
            // Default settings; JsonConvert throws on null input, so callers check for empty text
            // first.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object DeserializeJsonToObject(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }

        /// <summary>
        /// 对象存为JSON文本（日期为ISO格式，可原样读回）
        /// </summary>
        public static string ObjectToJSON(object o)
        {
            // Default settings write dates in ISO 8601, which DeserializeJsonToObject reads back
            // unchanged.
            return JsonConvert.SerializeObject(o);
        }

        /// <summary>
        /// 页面输出用JSON，日期为 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string SerializeObject(object o)
        {
            // The shared converter writes dates to the second only, so fractional seconds and any
            // offset are lost.
            return JsonConvert.SerializeObject(o, DateConverter);
        }
    }
}
