/*
 * Runs a step's event string against the current action. EventStr is split on ';'. Entries of the
 * form name=source copy a resolved value into the action's parameters, and other entries run as
 * action classes through EveAction. Values are resolved first from the FlowRun, then from the run
 * node's RRight for "CurrRight", then from the action's existing parameters.
 */
using System;
using System.Collections.Generic;
using SelveZa.db;
using System.Web;
using SelveZa.util;
using SelveZa.action;
using SelveZa.log;
using SelveZa.orm;

namespace SelveZa.flow
{
    public class FlowEventRun
    {
        public static void Run(FlowDataRunNode d, String EventStr, OrmDao orm,FlowRun run)
        {
            if (EventStr == null || string.IsNullOrEmpty(EventStr.Trim()))
            {
                return;
            }
            List<string> cs = StringUtil.toListByStr(EventStr, ';');
            string[] xx = null;
            foreach (string ob in cs)
            {
                // Only an '=' after the first character marks an assignment. With "a=b=c" the
                // source is "b", and an entry that starts with '=' goes to the action branch
                // instead.
                if (ob.IndexOf('=') > 0)
                {
                    xx = ob.Split('=');
                    if (orm.action != null)
                    {
                        orm.action.Param[xx[0].Trim()] = getParanm(d,orm, run, xx[1].Trim());
                    }
                }
                else if (orm.action != null)
                {
                    // Any other entry names an action class, run with the caller action's parameters
                    // (with no action, it is skipped like an assignment). Its return value is stored
                    // under "<entry>.rs".
                    string tmpClassName = null;
                    // The caller's ClassName is saved and put back after the action runs. If it
                    // was absent, the key is left holding null.
                    if (orm.action.Param.ContainsKey("ClassName"))
                    {
                        tmpClassName = orm.action.Param["ClassName"] + "";
                    }
                    orm.action.Param["ClassName"] = ob;
                    EveAction ea = new EveAction();
                    string rxs=null;
                    ea.SetDao(orm.getDao());
                    object rs = ea.Exe(orm.action.Param.Param, null, null, null, orm.action.ArrayParams, out rxs);
                    orm.action.Param[ob + ".rs"]=rs;
                    orm.action.Param["ClassName"] = tmpClassName;
                }
                
            }

        }
        
		private static Object getParanm(FlowDataRunNode d, OrmDao orm, FlowRun run, String paramName)
		{
		    // The run's value wins, so a FlowRun value named CurrRight hides the node's RRight. If
		    // nothing matches anywhere, the result is null.
		    Object val = run.GetValue(paramName, false);
            if (val != null)
            {
                return val;
            }
            else if ("CurrRight".Equals(paramName)) {
                    return d.RRight;
            }
            else {
                if (orm.action != null)
                {
                    if (orm.action.Param.ContainsKey(paramName))
                    {
                        return orm.action.Param[paramName];
                    }
                }
            }
            return null;
		}
    }
}
