using System;
using System.Collections.Generic;

namespace SelveZa.db
{
    public static class Yt
    {
        /// <summary>
        /// 替代IsKeyExist
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="target"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool Exist<TKey, TValue>(Dictionary<TKey, TValue> target, TKey key)
        {
            // Gives the same result as target.ContainsKey; a null target throws.
            return target.ContainsKey(key);
        }

        /// <summary>
        /// 如果给定k不再字典中则抛出一个错误
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="pp"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> pp, TKey k)
        {
            // A missing key raises a plain Exception naming the key, not a KeyNotFoundException.
            if (pp.ContainsKey(k))
                return pp[k];
            else
                throw new Exception("给定关键字【" + k + "】不在字典中！");
        }

        /// <summary>
        /// 在给出的时候找不到内容直接返回默认值，进入贪婪取数
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="pp"></param>
        /// <param name="k"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> pp, TKey k, TValue v)
        {
            // A present key returns its stored value, even when that value is null or default.
            if (pp.ContainsKey(k))
                return pp[k];
            else
                return v;
        }
    }
}
