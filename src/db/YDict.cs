/*
 * Wraps a string-keyed object dictionary with lookups that either throw, return null or fall back
 * to a default, plus typed getters for bool, string, int and double. Getters build on Get(key,
 * defvalue), which treats null and empty-string values as missing. One constructor parses a
 * query-string-like text into the dictionary.
 */
using System;
using System.Collections.Generic;

namespace SelveZa.db
{
    public class YDict 
    {
        private Dictionary<String, Object> param;
        /// <summary>
        /// Keeps the given dictionary by reference, so changes made through YDict are visible to
        /// the caller and the reverse.
        /// </summary>
        public YDict(Dictionary<String, Object> param)
        {
            this.param = param;
        }

        public YDict()
        {
            param = new Dictionary<string, object>();
        }

        /// <summary>
        /// Splits on '&amp;' and each piece at its first '=': "a=1&amp;b=x=y&amp;c" gives a:"1" and
        /// b:"x=y", c is skipped, a repeated name keeps its last value and "=5" gives an empty key;
        /// no decoding is done.
        /// </summary>
        public YDict(String tic)
        {
            int id = 0;
            param = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(tic))
            {
                string[] s = tic.Split('&');
                foreach (string a in s)
                {
                    id = a.IndexOf('=');
                    if (id > -1) param[a.Substring(0, id)] = a.Substring(id + 1);
                }
            }
        }

        /// <summary>
        /// 表达外界数据
        /// </summary>
        public Dictionary<String, Object> Param
        {
            get { return param; }
        }

        /// <summary>
        /// 设置获取key的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Object this[String key]
        {
            get
            {
                // Unlike Get, a missing key throws an Exception naming the key; the setter adds or
                // overwrites.
                if (param.ContainsKey(key))
                {
                    return param[key];
                }
                else
                    throw new Exception("关键字【" + key + "】无效！");
            }
            set
            {
                param[key] = value;
            }
        }

        /// <summary>
        /// 获取键列表
        /// </summary>
        public List<String> Keys
        {
            get
            {
                // Returns a new list each call, so changing it does not affect the dictionary.
                List<String> kl = new List<string>();
                foreach (String key in param.Keys)
                {
                    kl.Add(key);
                }
                return kl;
            }
        }

        /// <summary>
        /// 获取第一个节点
        /// </summary>
        /// <returns></returns>
        public Object GetFirst(out String key)
        {
            // Returns the first entry in enumeration order with its key; an empty dictionary gives
            // null and key null.
            key = null;
            foreach (String k in param.Keys)
            {
                key = k;
                return param[k];
            }
            return null;
        }

        /// <summary>
        /// 返回键值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Object Get(String key)
        {
            if (param.ContainsKey(key))
                return param[key];
            else
                return null;
        }


        /// <summary>
        /// 当键没有找到的时候返回给出的参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public Object Get(String key, Object defvalue)
        {
            Object v = Get(key);
            // Empty strings count as missing too, so a stored "" returns defvalue.
            if (v == null || String.IsNullOrEmpty(v.ToString()))
                return defvalue;
            else
                return v;
        }


        /// <summary>
        /// 获取多个键
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public Object Get(String[] keys, Object defvalue)
        {
            // Returns the value of the first key present with a non-null value; unlike Get(key,
            // defvalue), a stored empty string counts as found.
            foreach (String i in keys)
            {
                Object v = Get(i);
                if (v != null)
                {
                    return v;
                }
            }
            return defvalue;
        }

        /// <summary>
        /// 获取一个布尔返回值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Boolean GetBool(String key)
        {
            Object v = Get(key);
            if (v == null || String.IsNullOrEmpty(v.ToString()))
                return false;
            else
                return "1".Equals(v.ToString()) || "true".Equals(v.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 当不存在的时候默认返回空串
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public String GetStr(String key)
        {
            // Passes null as the default, so a missing or empty value yields null.
            return GetStr(key,null);
        }


        /// <summary>
        /// 当不存在的时候返回默认值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public String GetStr(String key, String defvalue)
        {
            // Missing or empty values become defvalue before conversion, so the result is null
            // only when defvalue is null.
            Object v = Get(key, defvalue);
            if (v!=null)
                return v.ToString();
            else
                return null;
        }

        /// <summary>
        /// 不存在时候返回0
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetInt(String key)
        {
            return GetInt(key, 0);
        }

        /// <summary>
        /// 返回一个int
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public int GetInt(String key, int defvalue)
        {
            Object v = Get(key, defvalue);
            if (v != null)
                return int.Parse(v.ToString());
            else
                return defvalue;
        }

        /// <summary>
        /// 不存在时候返回双精度
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public double GetDouble(String key, int defvalue)
        {
            Object v = Get(key, defvalue);
            if (v != null)
                return double.Parse(v.ToString());
            else
                return 0.0;
        }

        /// <summary>
        /// 设置一个参数，该功能也可以使用索引功能
        /// </summary>
        /// <param name="k"></param>
        /// <param name="obj"></param>
        public void Add(String k, Object obj)
        {
            param[k] = obj;
        }

        /// <summary>
        /// 判断一个键是否存在
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Boolean ContainsKey(String key)
        {
            return param.ContainsKey(key);
        }

        /// <summary>
        /// 移除一个节点
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Boolean Remove(string key)
        {
            // Returns true when the key was absent, so false comes only from a failed
            // Dictionary.Remove.
            if (ContainsKey(key))
                return param.Remove(key);
            else
                return true;
        }
    }
}
