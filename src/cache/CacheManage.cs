/*
 * Keeps an in-process expiring cache keyed by category plus key, and stores each value as JSON so
 * every Get returns a freshly deserialized copy. Each entry expires at an absolute time fixed when
 * it is added. Expired entries are dropped when read, and Add sweeps all expired entries at most
 * once a minute. Every dictionary access takes the same lock on the items map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SelveZa.log;

namespace SelveZa.cache
{
    /// <summary>
    /// 内存过期缓存。每项存为一个 CacheObjct（vKey 键、cType 分类、vTag 标记、gqm 分钟、gqDate 过期时间），
    /// 值以 JSON 存于 vData，Get 时反序列化为新副本。
    /// </summary>
    public static class CacheManage
    {
        private const string DefaultType = "Default";
        private static readonly Dictionary<string, CacheObjct> items = new Dictionary<string, CacheObjct>();
        /// <summary>
        /// Time of the last full sweep; it is read and updated only inside the lock.
        /// </summary>
        private static DateTime lastSweep = DateTime.Now;

        public static T Get<T>(string key)
        {
            return Get<T>(key, DefaultType);
        }

        /// <summary>
        /// 取缓存值，不存在或已过期返回 default(T)
        /// </summary>
        public static T Get<T>(string key, string ctype)
        {
            CacheObjct o;
            lock (items)
            {
                // Key "u1" in the default category is stored as "Default$u1".
                if (!items.TryGetValue(ctype + "$" + key, out o)) return default(T);
                if (o.gqDate < DateTime.Now)
                {
                    items.Remove(ctype + "$" + key);
                    return default(T);
                }
            }
            // Deserialized outside the lock from the entry fetched inside it; a stored null
            // serializes to "null" and comes back as default(T).
            return JsonConvert.DeserializeObject<T>(o.vData);
        }

        /// <summary>
        /// 加入默认分类，不过期
        /// </summary>
        public static void Add(string key, object value)
        {
            Add(key, value, DefaultType, 0, null);
        }

        public static void Add(string key, object value, int minutes)
        {
            Add(key, value, DefaultType, minutes, null);
        }

        /// <summary>
        /// 加入缓存；minutes &lt;= 0 不过期；tag 供 DeleteAll 按标记清除
        /// </summary>
        public static void Add(string key, object value, string ctype, int minutes, string tag)
        {
            DateTime now = DateTime.Now;
            CacheObjct o = new CacheObjct
            {
                vKey = key,
                cType = ctype,
                vType = value == null ? null : value.GetType().FullName,
                vData = JsonConvert.SerializeObject(value),
                vTag = tag,
                gqm = minutes,
                gqDate = minutes > 0 ? now.AddMinutes(minutes) : DateTime.MaxValue,
                addDate = now
            };
            lock (items)
            {
                // Adding the same category and key replaces the old entry.
                items[ctype + "$" + key] = o;
                // 每分钟至多清理一次过期项
                if ((now - lastSweep).TotalMinutes >= 1)
                {
                    lastSweep = now;
                    // The expired keys are copied to a list first, because removing entries while
                    // enumerating the dictionary would throw.
                    foreach (string k in items.Where(kv => kv.Value.gqDate < now).Select(kv => kv.Key).ToList())
                        items.Remove(k);
                }
            }
        }

        public static void Delete(string key, string ctype)
        {
            // Deleting a missing key does nothing.
            lock (items) items.Remove(ctype + "$" + key);
        }

        public static void DeleteByKeys(string[] keys, string ctype)
        {
            lock (items)
            {
                foreach (string key in keys) items.Remove(ctype + "$" + key);
            }
        }

        /// <summary>
        /// 清除分类 ctype 下标记为 tag 的项；ctype/tag 为空表示不限
        /// </summary>
        public static void DeleteAll(string ctype, string tag)
        {
            lock (items)
            {
                // With both ctype and tag empty, every entry is removed.
                foreach (string k in items.Where(kv => (string.IsNullOrEmpty(ctype) || ctype.Equals(kv.Value.cType))
                    && (string.IsNullOrEmpty(tag) || tag.Equals(kv.Value.vTag))).Select(kv => kv.Key).ToList())
                    items.Remove(k);
            }
        }

        /// <summary>
        /// 把所有缓存键（分类、键、过期时间）写入日志
        /// </summary>
        public static void PrintKey()
        {
            StringBuilder sb = new StringBuilder();
            lock (items)
            {
                foreach (CacheObjct o in items.Values.OrderBy(v => v.cType))
                    sb.AppendLine(o.cType + "\t" + o.vKey + "\t" + o.gqDate.ToString("yyyy-MM-dd HH:mm:ss"));
                sb.AppendLine("End---------------------" + items.Count);
            }
            // Written through Log.WriteLogs at the Error level under the "cache" name.
            Log.WriteLogs(sb.ToString(), "cache", MsgLevel.Error);
        }
    }
}
