/*
 * Maps action names to post-run filters read once from the VISDB filter table, and runs a filter
 * by reflection. The map is loaded lazily under a lock on first use and then kept. AfterFilter
 * indexes the map directly, so it expects ContainsAfter to have returned true for that name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SelveZa.db;
using SelveZa.log;
using SelveZa.valdevel.orm;

namespace SelveZa.action
{
    /// <summary>
    /// 接口后置过滤器（VISDB.Sys_Inc_Filter 中启用且类型为 1“运行后”的行：myInc 接口 -> fInc 过滤器）。
    /// 过滤器 fInc 为 "类名.方法"，方法签名 object 方法(Dictionary&lt;string, object&gt; param, string actionName, object obj)，
    /// 返回非 null 时替换接口结果。
    /// </summary>
    public static class ActionFilterManage
    {
        private static Dictionary<string, string> afters;
        private static readonly object loc = new object();

        private static Dictionary<string, string> Afters
        {
            get
            {
                lock (loc)
                {
                    if (afters != null) return afters;
                    // The map is assigned before loading, so if the query fails, the empty or
                    // partly filled map is kept and the table is not read again.
                    afters = new Dictionary<string, string>();
                    try
                    {
                        using (OrmDao orm = new OrmDao("VISDB"))
                        {
                            List<SysIncFilter> fs = orm.Fd<SysIncFilter>();
                            if (fs != null)
                            {
                                foreach (SysIncFilter f in fs)
                                {
                                    // Only enabled rows of type 1 with both names set are kept; a
                                    // later row for the same action overwrites an earlier one.
                                    if (f.ifqy && f.ftype == 1 && !string.IsNullOrEmpty(f.myInc) && !string.IsNullOrEmpty(f.fInc))
                                        afters[f.myInc] = f.fInc;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.write("ActionFilter", e.Message);
                    }
                    return afters;
                }
            }
        }

        public static bool ContainsAfter(string actionName)
        {
            return Afters.ContainsKey(actionName);
        }

        /// <summary>
        /// 运行 actionName 的后置过滤器，返回其结果
        /// </summary>
        public static object AfterFilter(Dictionary<string, object> param, string actionName, object obj)
        {
            // Throws KeyNotFoundException for an action with no filter.
            string finc = Afters[actionName];
            // For "A.B.Check", the last dot splits type "A.B" from method "Check"; a name with no
            // dot, or one starting with a dot, leaves f null.
            int i = finc.LastIndexOf('.');
            object f = i > 0 ? TypeFactory.NewObject(finc.Substring(0, i)) : null;
            if (f == null) throw new Exception("过滤器" + finc + "无效");
            MethodInfo m = f.GetType().GetMethod(finc.Substring(i + 1));
            if (m == null) throw new Exception(f.GetType().FullName + "找不到" + finc.Substring(i + 1) + "方法");
            try
            {
                return m.Invoke(f, new object[] { param, actionName, obj });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the filter's own exception instead of the reflection wrapper.
                throw e.InnerException;
            }
        }
    }
}
