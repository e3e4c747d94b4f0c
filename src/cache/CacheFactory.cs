/*
 * Keeps a process-wide map of cached objects keyed by string. Session-scoped overloads store under
 * the composite key k + "$" + sid. Save, Remove and RemoveAll lock the table's SyncRoot, while Get
 * reads without locking. RemoveAll(sid) drops every entry whose key's second '$' segment equals
 * sid, leaving all other entries.
 */
using System.Collections;
using System.Collections.Generic;

namespace SelveZa.cache
{
    public class CacheFactory
    {
        /// <summary>
        /// Shared by every caller for the life of the process; entries stay until they are removed.
        /// </summary>
        private static readonly Hashtable objs = new Hashtable();

        /// <summary>
        /// 读取缓存对象
        /// </summary>
        /// <param name="k"></param>
        /// <returns></returns>
        public static object Get(string k)
        {
            if (objs.ContainsKey(k))
            {
                return objs[k];
            }
            else
            {
                // A missing key and a stored null both give null.
                return null;
            }
        }
        /// <summary>
        /// 读取缓存对象
        /// </summary>
        public static object Get(string k, string sid) {
            return Get(k + "$" + sid);
        }

        /// <summary>
        /// 移除缓存对象
        /// </summary>
        public static void Remove(string k)
        {
            lock (objs.SyncRoot)
            {
                if (objs.ContainsKey(k))
                {
                    objs.Remove(k);
                }
            }
        }
        /// <summary>
        /// 移除缓存对象
        /// </summary>
        public static void Remove(string k, string sid) { 
            Remove(k+"$"+sid);
        }
        /// <summary>
        /// 移除所有
        /// </summary>
        public static void RemoveAll()
        {
            lock (objs.SyncRoot)
            {
                objs.Clear();
            }
        }
        /// <summary>
        /// 移除所有
        /// </summary>
        public static void RemoveAll(string sid)
        {
            lock (objs.SyncRoot)
            {
                List<object> ls = new List<object>();
                foreach (object o in objs.Keys)
                {
                    // IndexOf > 0 needs a '$' after the first character. For "menu$abc" the split
                    // gives ["menu","abc"], which matches sid "abc".
                    if (o.ToString().IndexOf('$') > 0 && o.ToString().Split('$')[1].Equals(sid)) {
                        ls.Add(o);
                    }
                }
                // Matching keys are gathered first and removed only after the scan of Keys has
                // finished.
                foreach (object o in ls)
                {
                    objs.Remove(o.ToString());
                }
            }
        }
        /// <summary>
        /// 保存缓存对象
        /// </summary>
        public static void Save(string k, object o)
        {
            lock (objs.SyncRoot)
            {
                // Any existing entry for k is dropped first, so the write below replaces it.
                if (objs.ContainsKey(k))
                {
                    objs.Remove(k);
                }

                objs[k] = o;
            }
        }
        /// <summary>
        /// 保存缓存对象
        /// </summary>
        public static void Save(string k, string sid, object o)
        {
            Save(k+"$"+sid, o);
        }
    }
}
