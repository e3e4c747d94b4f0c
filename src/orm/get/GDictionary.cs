/*
 * Exposes a string-keyed dictionary through IGetValue; add overwrites an existing key, get throws
 * KeyNotFoundException for a missing one, and next always returns false.
 */
namespace SelveZa.orm.@get
{
    using System;
    using System.Collections.Generic;

    public class GDictionary : IGetValue
    {
        private Dictionary<String, Object> dict;
        public GDictionary()
        {
            dict = new Dictionary<string, object>();
        }
        public void add(string s, Object v)
        {
            if (dict.ContainsKey(s)) dict[s] = v; else dict.Add(s, v);
        }
        public bool Contains(string str)
        {
            return dict.ContainsKey(str);
        }
        public Object get(string str)
        {
            return dict[str];
        }
        public bool next()
        {
            return false;
        }
    }
}
