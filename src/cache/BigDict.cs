/*
 * Stores string pairs across a list of dictionaries, each holding at most cap entries, so no
 * single dictionary grows past that size. Every public member takes loc before it touches the
 * list. Add first searches all segments, so a key lives in exactly one segment; it then updates
 * the value there, or appends the key to the last segment and opens a new presized segment when
 * that one is full. Lookups, removal and counting scan the segments in order. printKey sends a
 * dump of the keys, grouped by segment, to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelveZa.log;

namespace SelveZa.cache
{
    public class BigDict
    {
        /// <summary>
        /// Segments are kept in creation order, and only the last one receives new keys.
        /// </summary>
        private List<Dictionary<string, string>> valList = new List<Dictionary<string, string>>();
        object loc = new object();
        /// <summary>
        /// Limit per segment: with 200000, the 200001st distinct key opens segment 1.
        /// </summary>
        private int cap = 200000;

        public void Add(string key, string val)
        {
            lock (loc)
            {

                // GetKeyIndex takes no lock itself, so it must run only while loc is held, as it
                // is here.
                int ind = GetKeyIndex(key);
                if (ind < 0)
                {
                    // An empty list or a full last segment falls to the else branch. A segment
                    // that Remove has thinned is refilled only while it is the last one.
                    if (valList.Count > 0 && valList.ElementAt<Dictionary<string, string>>(valList.Count - 1).Count < cap)
                    {
                        valList.ElementAt<Dictionary<string, string>>(valList.Count - 1).Add(key, val);
                    }
                    else
                    {
                        // Presizing to cap avoids rehashing as the segment fills.
                        Dictionary<string, string> me = new Dictionary<string, string>(cap);
                        valList.Add(me);
                        me.Add(key, val);
                    }
                }
                else {
                    // The key already exists, so its value is overwritten in the segment that
                    // holds it and no other segment gains a copy.
                    valList[ind][key] = val;
                }
            }
        }
        /// <summary>
        /// Reads take loc too, as Add and Remove change the segments under it.
        /// </summary>
        public bool containsKey(string key) {
            lock (loc)
            {
                foreach (Dictionary<string, string> v in valList)
                {
                    if (v.ContainsKey(key))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the position of the first segment holding key, or -1 if none does.
        /// </summary>
        private int GetKeyIndex(string key)
        {
            int ind = 0;
            foreach (Dictionary<string, string> v in valList)
            {
                if (v.ContainsKey(key))
                {
                    return ind;
                }
                ind++;
            }
            return -1;
        }
        public string Get(string key)
        {
            lock (loc)
            {
                foreach (Dictionary<string, string> v in valList)
                {
                    if (v.ContainsKey(key))
                    {
                        return v[key];
                    }
                }
            }
            return null;
        }
        public int Count()
        {
            int count = 0;
            lock (loc)
            {
                foreach (Dictionary<string, string> v in valList)
                {
                    count += v.Count;
                }
            }
            return count;
        }
        public void Remove(string key)
        {
            lock (loc)
            {
                foreach (Dictionary<string, string> v in valList)
                {
                    if (v.ContainsKey(key))
                    {
                        // Only the first matching segment is changed. Add keeps each key in one
                        // segment, so no other segment holds it.
                        v.Remove(key);
                        return;
                    }
                }
            }
        }
        public void printKey() {
            // Builds one text with a numbered divider per segment and that segment's keys under
            // it. The text is then handed to Log.WriteLogs as an exception message.
            StringBuilder sb = new StringBuilder();
            int i = 0;
            lock (loc)
            {
                foreach (Dictionary<string, string> v in valList)
                {
                    sb.AppendLine("---------------------"+i);
                    foreach (string key in v.Keys) {
                        sb.AppendLine(key);
                    }
                    i++;
                }
            }
            sb.AppendLine("End---------------------");
            Log.WriteLogs(new Exception(sb.ToString()));
        }
    }
}
