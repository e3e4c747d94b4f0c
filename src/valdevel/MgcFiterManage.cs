/*
 * Keeps a process-wide list of sensitive words and a per-class filter configuration, both loaded
 * from the VISDB database, and uses them to check or mask values in a field dictionary before an
 * operation. The static constructor calls reload once on first use of the class, and reload can be
 * called again to refresh both caches. Fiter picks the configuration by class name, or by the
 * TClassName entry when the name contains the default manager name. It then scans the configured
 * fields, or every key when none are set, and stops at the first match. Depending on the
 * configuration's isErr flag, it either throws or masks the words in every scanned field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelveZa.valdevel.orm;
using SelveZa.db;
using SelveZa.log;

namespace SelveZa.valdevel
{
    public class MgcFiterManage
    {

        /// <summary>
        /// Word names in database order, duplicates kept; matching against them is a
        /// case-insensitive substring test.
        /// </summary>
        private static readonly List<string> mgcList = new List<string>();

        /// <summary>
        /// Filter settings keyed by cclass; if two rows share a cclass, the later row overwrites
        /// the earlier one.
        /// </summary>
        private static readonly Dictionary<string, SysMgcFiter> mgcClist = new Dictionary<string, SysMgcFiter>();

        /// <summary>
        /// Only reload takes this lock, so two refreshes never clear and refill the caches at the
        /// same time.
        /// </summary>
        private static readonly object loc = new object();


        /// <summary>
        /// Because reload logs failures instead of throwing, a failed first load leaves the class
        /// usable with empty caches.
        /// </summary>
        static MgcFiterManage()
        {
            reload();
        }
        public static void reload()
        {
            lock (loc)
            {
                try
                {
                    using (OrmDao dao = new OrmDao("VISDB"))
                    {
                        // Both queries run before the caches are cleared, so if one fails the filter
                        // keeps the lists it had and the error is logged.
                        List<SysMgc> mgcs = dao.Fd<SysMgc>();
                        //动态接口
                        List<SysMgcFiter> _mgcClist = dao.Fd<SysMgcFiter>();
                        mgcList.Clear();
                        mgcClist.Clear();
                        foreach (var mgc in mgcs)
                            mgcList.Add(mgc.cname);
                        foreach (var mgc in _mgcClist)
                            mgcClist[mgc.cclass] = mgc;


                        Log.WriteLogs("加载敏感词：" + mgcList.Count + " 接口：" + mgcClist.Count, "mgc", MsgLevel.Error);
                    }




                }
                catch (Exception e)
                {
                    Log.WriteLogs("加载敏感词失败：" + e.Message, "mgc", MsgLevel.Error);
                }
            }

        }
        public static void Fiter(Dictionary<string, Object> dict, string className)
        {
            if (string.IsNullOrEmpty(className)) return;
            SysMgcFiter fCfg = null;
            // Calls routed through the default manager carry the real class name in the TClassName
            // entry. A null entry becomes an empty string and is caught just below.
            if (className.Contains("EPro.manage.DefaultManager"))
            {
                if (dict.ContainsKey("TClassName"))
                    className = dict["TClassName"] + "";
            }
            if (string.IsNullOrEmpty(className)) return;

            // Classes with no configuration row pass through unchecked.
            if (mgcClist.ContainsKey(className))
            {
                fCfg = mgcClist[className];
                bool bhMgc = false;
                string[] fneams = null;
                if (!string.IsNullOrEmpty(fCfg.fnames))
                {
                    // Names are not trimmed, so "a, b" yields " b", which matches no key and is
                    // skipped.
                    fneams = fCfg.fnames.Split(',');
                }
                else
                {
                    fneams = dict.Keys.ToArray();
                }
                foreach (string c in fneams)
                {
                    if (isBhMgc(c, dict))
                    {
                        bhMgc = true;
                        break;
                    }

                }
                if (bhMgc)
                {
                    if (fCfg.isErr)
                    {
                        // Uses the configured alertErr text, falling back to the built-in message
                        // when it is empty.
                        throw new Exception(string.IsNullOrEmpty(fCfg.alertErr) ? "输入的信息包含敏感词，不能操作！" : fCfg.alertErr);
                    }
                    else
                    {
                        // Masking runs over every listed field, not only the one that matched
                        // first.
                        foreach (string c in fneams)
                        {
                            replaceMgc(c, dict);
                        }
                    }
                }
            }



        }

        private static bool isBhMgc(string c, Dictionary<string, Object> dict)
        {
            // A missing key or null value gives an empty string, which counts as clean.
            string val = null;
            if (dict.ContainsKey(c))
            {
                val = dict[c] + "";
            }
            Log.WriteLogs("检查：" + c + " val：" + val, "mgc", MsgLevel.Error);
            if (!string.IsNullOrEmpty(val))
            {
                foreach (string mgc in mgcList)
                {
                    if (val.ToLower().Contains(mgc.ToLower()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private static void replaceMgc(string c, Dictionary<string, Object> dict)
        {
            string val = null;
            if (dict.ContainsKey(c))
            {
                val = dict[c] + "";
            }
            if (!string.IsNullOrEmpty(val))
            {
                bool changed = false;
                foreach (string mgc in mgcList)
                {
                    // Words are applied in list order to the already-masked text. For example,
                    // "Foo bar" with the word "foo" becomes "****** bar".
                    if (mgc.Length > 0 && val.ToLower().Contains(mgc.ToLower()))
                    {
                        // Only the matched word is masked; the rest keeps its case.
                        val = Regex.Replace(val, Regex.Escape(mgc), "******", RegexOptions.IgnoreCase);
                        changed = true;
                    }
                }
                // The entry is rewritten only when something changed, and it is then stored as a
                // string even if it held another type.
                if (changed)
                    dict[c] = val;
            }

        }


    }
}
