/*
 * Wraps a Dictionary so each member runs under one private lock; a single call is atomic, but a
 * sequence of calls such as ContainsKey followed by Add is not.
 */
using System.Collections.Generic;

namespace SelveZa.cache
{
    /// <summary>
    /// 加锁的线程安全字典（用作各处静态缓存）
    /// </summary>
    public class SafeDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
        private readonly object loc = new object();

        public TValue this[TKey key]
        {
            // The getter throws KeyNotFoundException for a missing key; the setter adds or
            // overwrites.
            get { lock (loc) return dict[key]; }
            set { lock (loc) dict[key] = value; }
        }

        public int Count
        {
            get { lock (loc) return dict.Count; }
        }

        /// <summary>
        /// 键的快照，可在遍历时修改字典
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { lock (loc) return new List<TKey>(dict.Keys); }
        }

        public void Add(TKey key, TValue value)
        {
            // Throws on a duplicate key, unlike the indexer setter.
            lock (loc) dict.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            lock (loc) return dict.ContainsKey(key);
        }

        public bool Remove(TKey key)
        {
            lock (loc) return dict.Remove(key);
        }

        public void Clear()
        {
            lock (loc) dict.Clear();
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (loc) return dict.TryGetValue(key, out value);
        }
    }
}
