/*
 * Static helpers that read and write flow records through an OrmDao, with every query going
 * through orm.tag("$vis"). The records are FlowData rows for each business record, FlowDataRunNode
 * rows for each step, and FlowUse rows that choose a flow for a class and org. SaveFlowData
 * inserts or updates a record. SaveFlowApply fills a run node from the next step's MainUpdate rule
 * and adds it. The Find and Get methods query rows by class, org, key or id.
 */
using System;
using System.Collections.Generic;
using SelveZa.db;
using System.Web;
using SelveZa.util;
using SelveZa.action;
using SelveZa.log;
using SelveZa.orm;
using SelveZa.valdevel;

namespace SelveZa.flow
{
    /// <summary>
    /// ¬¬∑◊ ˝æ›£¨
    /// </summary>
    public class FlowDataAction
    {
        /// <summary>
        /// Flow_Data  ĪŁīśˆ ∑– Ś◊ī√Ť‘į
        /// </summary>
        /// <param name="orm"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SaveFlowData(OrmDao orm, FlowData data)
        {
            // An existing record for the same class and key is updated in place: FStatus,
            // FDataStatus and FEditDate change, plus FApplyTime when the status is 6.
            if (orm.tag("$vis").orm("SYS_Valdevel_Flow_Data").Exits("FClassName=? and FKeyValue=?", data.FClassName,data.FKeyValue))
            {
                FlowData olddata = orm.tag("$vis").Get<FlowData>("*", "FClassName=? and FKeyValue=?", data.FClassName, data.FKeyValue);
                olddata.FEditDate = DateTime.Now;
                olddata.FStatus = data.FStatus;
                olddata.FDataStatus = data.FDataStatus;
                if (olddata.FStatus == 6)
                {
                    // Seconds from the record's add date to this edit. For example, added
                    // 10:00:00 and ended 10:05:30 gives 330.
                    olddata.FApplyTime = (int)(olddata.FEditDate - olddata.FAddDate).TotalSeconds;
                }
                // The caller's object gets the stored FDid, so it refers to the existing record
                // after this call.
                data.FDid = olddata.FDid;
                orm.tag("$vis").Update(olddata);
                return olddata.FDid;
            }
            else
            {
                // On insert the method returns data.FlowId, whereas the update path returns the
                // stored FDid.
                orm.tag("$vis").Add(data);
                return data.FlowId;
            }
        }
        /// <summary>
        /// Flow_Apply ĪŁīś…Í«Ž≤ŌíĹœ¬ŠnodeŚń◊ī√Ť‘į
        /// </summary>
        /// <param name="orm"></param>
        public static int SaveFlowApply(OrmDao orm, FlowDataRunNode node, FData nextData, YDict Param)
        {
            // MainUpdate has the form "UF:fint=a,fstr=b;UF:...". For example, "UF:FInt=x,FStr1=y"
            // sets node.FInt from the integer text of the value found for x and node.FStr1 from
            // the value for y. FlowUtil.getValue looks each source up with Param.
            if (!string.IsNullOrEmpty(nextData.MainUpdate))
            {
                string[] updates = nextData.MainUpdate.Split(';');
                foreach (string update in updates)
                {
                    // Only entries whose text before the first ':' is exactly "UF" are used, and
                    // only the text up to a second ':' is read as the field list.
                    string[] parts = update.Split(':');
                    if (parts[0].Equals("UF"))
                    {
                        string[] fields = parts[1].Split(',');
                        foreach (string field in fields)
                        {
                            string[] pair = field.Split('=');
                            // A pair that is not exactly name=source, such as "FInt" or "a=b=c",
                            // is skipped.
                            if (pair.Length == 2)
                            {
                                object val = FlowUtil.getValue(pair[1], Param);
                                // A null source value leaves the field as it was.
                                if (val != null)
                                {
                                    // Field names match without regard to case. Names other than
                                    // the seven handled below are ignored.
                                    string name = pair[0].ToLower();
                                    if (name.Equals("fint"))
                                    {
                                        // Integer fields use int.Parse on the value's text, so a
                                        // non-numeric value throws and the node is never added.
                                        node.FInt = int.Parse(val.ToString());
                                    }
                                    else if (name.Equals("fint1"))
                                    {
                                        node.FInt1 = int.Parse(val.ToString());
                                    }
                                    else if (name.Equals("fint2"))
                                    {
                                        node.FInt2 = int.Parse(val.ToString());
                                    }
                                    else if (name.Equals("fstr"))
                                    {
                                        node.FStr = val.ToString();
                                    }
                                    else if (name.Equals("fstr1"))
                                    {
                                        node.FStr1 = val.ToString();
                                    }
                                    else if (name.Equals("fstr2"))
                                    {
                                        node.FStr2 = val.ToString();
                                    }
                                    else if (name.Equals("applyorgcode"))
                                    {
                                        node.ApplyOrgCode = int.Parse(val.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The node is added even when MainUpdate is empty or matches nothing. The method
            // returns node.Nid as it stands after Add.
            orm.tag("$vis").Add(node);
            return node.Nid;
        }

        public static int UpdateFlowApply(OrmDao orm, FlowDataRunNode node)
        {
            orm.tag("$vis").Update(node);
            return node.Nid;
        }

        /// <summary>
        /// Flow_Data Ő·»°ŌĘŌ¬ŠnodeŚń’‚√ś µŐŚ∏–≥÷–ÚŇ‘ 
        /// </summary>
        /// <param name="orm"></param>
        /// <returns></returns>
        public static FlowData GetFlow(OrmDao orm, string FDid)
        {
            return orm.tag("$vis").Get<FlowData>("*", "FDid=?", FDid);
        }

        /// <param name="orm"></param>
        /// <param name="fdid"></param>
        /// <returns></returns>
        public static List<FlowDataRunNode> GetRunData(OrmDao orm, string fdid)
        {
            // Only run nodes with MStatus=1 are returned.
            return orm.tag("$vis").Fd<FlowDataRunNode>("*", "FDid=? and MStatus=1", fdid);
        }

        public static SelveZa.flow.FlowUse GetFlowUse(SelveZa.db.OrmDao orm, string ClassName,int Orgcode)
        {
            FlowUse us=null;
            // The lambda returns true when it is done: either a FlowUse was found for the current
            // Orgcode, or one last lookup was made at org 0. It returns false after moving Orgcode
            // to its parent from SysConfigManage.GetPOrgCode.
            ValdevelFunction.Recursion(() =>
                {
                    us = orm.tag("$vis").Get<FlowUse>("*", "FClassName=? and Orgcode=?", ClassName, Orgcode);
                    if (us != null) return true;
                    else {
                        Orgcode=SysConfigManage.GetPOrgCode(Orgcode);
                        // Reaching 0 ends the climb. For example, if org 1201 has no row and its
                        // parent is 0, the FlowUse stored for org 0 is returned. That lookup may
                        // still give null, and FlowFun.Start then throws.
                        if (Orgcode == 0)
                        {
                            us = orm.tag("$vis").Get<FlowUse>("*", "FClassName=? and Orgcode=?", ClassName, Orgcode);
                            return true;
                        }
                        else return false;
                    }

                }
            );
            return us;
		}

        public static List<FlowData> FindFlowData(OrmDao orm, string ClassName, int Orgcode)
        {
            // Only statuses 1 and 2 are returned. A null or empty ClassName drops the class filter
            // and returns every class for the org.
            if (!string.IsNullOrEmpty(ClassName))
                return orm.tag("$vis").Fd<FlowData>("*", "(FStatus=2 or FStatus=1) and FClassName=? and Orgcode=?", ClassName, Orgcode);
            else
                return orm.tag("$vis").Fd<FlowData>("*", "(FStatus=2 or FStatus=1) and Orgcode=?", Orgcode);
        }

        public static List<FlowDataRunNode> FindFlowRunData(OrmDao orm, string ClassName, int Orgcode, string search_key)
        {
            // Each Add pairs a condition with its values. The later conditions start with "and",
            // so they join after MStatus=?.
            YSqlStr sql = new YSqlStr();
            sql.Add("MStatus=?", 1);
            if (!string.IsNullOrEmpty(ClassName))
            {
                sql.Add("and NClassName=?", ClassName);
            }
            sql.Add("and ApplyOrgCode=?", Orgcode);
            // A null key is treated as empty and surrounding spaces are dropped, so a blank key
            // adds no search condition.
            search_key = (search_key ?? "").Trim();
            if (!string.IsNullOrEmpty(search_key))
            {
                // This matches anywhere in Title or RName; for example, "abc" becomes "%abc%". A
                // '%' or '_' typed in the key acts as a LIKE wildcard.
                string like = "%" + search_key + "%";
                sql.Add("and (Title like ? or RName like ?)", like, like);
            }
            return orm.tag("$vis").Fd<FlowDataRunNode>("*", sql.Sql, sql.Param);
        }

        public static FlowDataRunNode GetRunNodeByNid(OrmDao orm, int Nid)
        {
            return orm.tag("$vis").Get<FlowDataRunNode>("*", "Nid=?", Nid);
        }
    }
}
