/*
 * Runs configured data events around a save. RunEvent splits a semicolon-separated event string,
 * parses each entry into a YDict, and hands each entry whose type matches to the IEvent that
 * getEvent picks. The only event shown, StaUpdate, computes one value from the source object's
 * table and writes it into a column of another mapped table, with optional max and min limits.
 * Every failure is raised as an exception, so the caller's save stops at the first bad event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;
using SelveZa.valdevel.events;

namespace SelveZa.valdevel.eventbs
{
    /// <summary>
    /// 事件中接口方法
    /// </summary>
    public class EventsManager
    {
        /// <summary>
        /// An empty or null name falls back to the statistics update, so an entry without an event
        /// key still runs StaUpdate; any other name returns null, which RunEvent turns into an
        /// error.
        /// </summary>
        public static IEvent getEvent(string eventstr)
        {
            if ("sta".Equals(eventstr) || string.IsNullOrEmpty(eventstr)) return new StaUpdate();
            return null;
        }

        public static void RunEvent(OrmDao orm, YMemberMappingCollection mcoll, object obj,  string str,string type)
        {
            if (string.IsNullOrEmpty(str)) return;
            // Empty segments are skipped, so a trailing semicolon does no harm.
            string[] evs = str.Split(';');
            //存储数据前先执行
            foreach (string ev in evs)
            {
                if (!string.IsNullOrEmpty(ev))
                {
                    YDict dic = new YDict(ev);
                    string ev1 = dic.GetStr("event");
                    string typesta = dic.GetStr("type") + "";
                    // Adding an empty string turns a missing type into "", which runs on every
                    // call; a typed entry runs only when its type equals the type the caller
                    // passes.
                    if (string.IsNullOrEmpty(typesta) || typesta.Equals(type))
                    {
                        IEvent eo = getEvent(ev1);
                        if (eo != null)
                        {
                            eo.Run(orm, mcoll, obj, dic);
                        }
                        else
                        {
                            // Events run in order, so those before the unknown one have already
                            // executed when this throws.
                            throw new Exception("未知事件:" + ev1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// orm=QZ_表名称,sta=1,pro=要改变的等级,where=要执行的表达式
    /// 根据条件，执行更新统计类操作的
    /// </summary>
    public class StaUpdate : IEvent
    {
        /// <summary>
        /// The orm, sta and pro keys are required and their absence throws; where is optional.
        /// </summary>
        public void Run(SelveZa.db.OrmDao orm, YMemberMappingCollection mcoll, object obj, YDict dict)
        {
            string name = dict.GetStr("orm");
            if (string.IsNullOrEmpty(name)) throw new Exception("统计更新orm无效");
            string sta = dict.GetStr("sta");
            if (string.IsNullOrEmpty(sta)) throw new Exception("统计统计方法sta无效");
            string pro = dict.GetStr("pro");
            if (string.IsNullOrEmpty(pro)) throw new Exception("统计更新目标pro无效");
            string where = dict.GetStr("where");
           
            YMemberMappingCollection mcoll1 = ObjectManager.GetMemberMappings(name);
            if (mcoll1 == null)
            {
                throw new Exception("未知类型：" + name);
            }
            // Without an explicit where, StringUtil.getWhereSql derives one from the source and
            // target mappings.
            if (string.IsNullOrEmpty(where))
            {
                where = SelveZa.util.StringUtil.getWhereSql(mcoll, mcoll1);
            }
            string sqlwhere = "";
            object[] _parms = SelveZa.util.StringUtil.getFormatSql(where, obj, mcoll, out sqlwhere);
            // The sta expression is selected from the source object's table, and Es returns the
            // single value.
            string _sql1 = "select " + sta + " from " + mcoll.TableName + " where " + sqlwhere;
            object val = null;
            SelveZa.log.Log.write("E:",_sql1);
            if (_parms != null && _parms.Length > 0) val = orm.getDao().Es(_sql1, _parms);
            else
                val = orm.getDao().Es(_sql1);
            //判断是否超过最大和最小的值
            double max = dict.GetDouble("max", 0);
            // A limit of zero or less disables its check. With max 100 and a result of 120 the
            // save fails with the target column's display name. The result is parsed from its text
            // form, so it must be numeric whenever a limit is set.
            if (max > 0)
            {
                double val1 = double.Parse(val + "");
                if (val1 > max) throw new Exception(mcoll1[pro].Att.Name + "超过最大值" + max);
            }
            double min = dict.GetDouble("min", 0);
            if (min > 0)
            {
                double val1 = double.Parse(val + "");
                if (val1 < min) throw new Exception(mcoll1[pro].Att.Name + "小于最小值" + min);
            }
            string _sql = "update " + mcoll1.TableName + " set " + pro + "=? where " + SelveZa.util.StringUtil.getWhereSql(mcoll1);
            string _sql2 = "";
            object[] parms1 = SelveZa.util.StringUtil.getFormatSql(_sql, obj, mcoll, out _sql2);
            List<object> list = new List<object>();
            // The computed value goes first because its ? in the set clause comes before the where
            // parameters bound from obj.
            list.Add(val);
            list.AddRange(parms1);
            SelveZa.log.Log.write("E1:", _sql2);
            int bl = orm.getDao().En(_sql2, list.ToArray());
            // Zero affected rows counts as failure, so the target row must already exist.
            if (bl <= 0) throw new Exception("更新目标失败！");
        }
    }
}
