/*
 * Moves a business record through a configured approval flow. A FlowRun loads the flow definition
 * from FlowCache and the record matched by its key columns; Start then opens a flow instance, and
 * Next applies an approver's chosen line. Following a line goes through runLine, which acts on the
 * target node by type: a task node saves a pending approval entry and stops, a decision node
 * auto-approves and continues through GoNextNode, and an end node closes the flow. Status changes
 * are written back onto the loaded record by UpdateMainStatus, and ChechRunData decides which run
 * entries the current user may handle. Every constructor throws when no user is logged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelveZa.valdevel;
using SelveZa.orm;
using SelveZa.db;
using SelveZa.util;
using SelveZa.valdevel.orm;
using SelveZa.log;
using SelveZa.flow;
using SelveZa.action;

namespace SelveZa.flow
{
    public class FlowRun
    {
        /// <summary>
        /// Line names that count as a rejection; Next records IsApplyTg 0 only when the chosen
        /// line's whole name equals one of these, for example a line named 不通过.
        /// </summary>
        private static readonly String[] unTgWorld = "取消,打回,否,否决,不,不通过".Split(',');
        OrmDao orm;
        Flow flow;
        String ClassName;
        /// <summary>
        /// Member mappings of ClassName; Keys gives the key columns used to find the record, and
        /// Att names the status field, the text field, the caption and the connection.
        /// </summary>
        YMemberMappingCollection m;
        YDict Param;
        /// <summary>
        /// The first record matched in the constructor; GetValue reads it, and UpdateMainStatus
        /// changes and saves it.
        /// </summary>
        Object Source;
        /// <summary>
        /// Keys and KValue are the comma-joined key column names and their values in the same
        /// order; Start copies them onto the flow data.
        /// </summary>
        String Keys;
        String KValue;
        /// <summary>
        /// Routes field lookups from condition expressions to GetValue through GetHandler.
        /// </summary>
        EvalHandler hander;
        /// <summary>
        /// The flow instance; the second constructor passes it in and Start creates it. runLine,
        /// GoNextNode and GetRunNode all read it.
        /// </summary>
        FlowData finfo;
        LoginSys us;
        /// <summary>
        /// Locates the record from Param values for every key column. Example: keys Id and Ver
        /// build "Id=? and Ver=? and ", which is trimmed below.
        /// </summary>
        public FlowRun(OrmDao orm, String ClassName, String flowid, YDict param)
        {
            us = SelveZa.action.LoginAction.GetLogin();
            if (us == null)
            {
                throw new Exception("Flow:用户未登录，不能操作");
            }
            this.ClassName = ClassName;
            m = ObjectManager.GetMemberMappings(ClassName);
            if (m == null) throw new Exception("Flow:无效【" + ClassName + "】");
            this.orm = orm;
            this.flow = FlowCache.Get(flowid);
            if (flow == null) throw new Exception("Flow:获取flowid=" + flowid + "流程失败！");
            // When orm carries an action, the action's Param is used and the param argument is
            // ignored.
            if (orm.action != null)
            {
                Param = orm.action.Param;
            }
            else
            {
                Param = param;
            }


            StringBuilder fs = new StringBuilder();
            List<Object> paras = new List<object>();
            foreach (String s in m.Keys)
            {
                paras.Add(Param[s]);
                fs.Append(s + "=? and ");
            }

            // Removes the trailing "and " (4 characters), which leaves "Id=? and Ver=? " with its
            // trailing space.
            if (fs.Length > 0) fs.Length = fs.Length - 4;

            // Only datas[0] becomes Source; an empty result stops construction.
            List<object> datas = orm.OFd(ClassName, "*", fs.ToString(), paras.ToArray());
            if (datas == null || datas.Count == 0)
            {
                throw new Exception("Flow:原数据不存在或被删除！");
            }
            Keys = StringUtil.Join(m.Keys.ToArray(), ",");
            KValue = StringUtil.Join(paras.ToArray(), ",");
            Source = datas[0];
            hander = new EvalHandler();
            hander.Handler = GetHandler;
        }

        /// <summary>
        /// Resumes an existing flow instance. fdata.FKeyValue is split on commas and matched to
        /// m.Keys by position, so both must list the keys in the same order.
        /// </summary>
        public FlowRun(OrmDao orm, String ClassName, FlowData fdata, YDict param)
        {
            us = SelveZa.action.LoginAction.GetLogin();
            if (us == null)
            {
                throw new Exception("Flow:用户未登录，不能操作");
            }
            this.finfo = fdata;
            this.ClassName = ClassName;
            m = ObjectManager.GetMemberMappings(ClassName);
            if (m == null) throw new Exception("Flow:无效【" + ClassName + "】");
            this.orm = orm;
            this.flow = FlowCache.Get(finfo.FlowId);
            if (flow == null) throw new Exception("Flow:获取flowid=" + finfo.FlowId + "流程失败！");
            if (orm.action != null)
            {
                Param = orm.action.Param;
            }
            else
            {
                Param = param;
            }

            StringBuilder fs = new StringBuilder();
            List<Object> paras = new List<object>();
            String[] xx = fdata.FKeyValue.Split(',');
            int i = 0;
            foreach (String s in m.Keys)
            {
                
                fs.Append(s + "=? and ");
                // Writes each key value into Param, so later expressions and FlowUtil.getValue can
                // see it.
                Param[s] = xx[i];
                i++;
            }
            paras.AddRange(xx);
            if (fs.Length > 0) fs.Length = fs.Length - 4;

            List<object> datas = orm.OFd(ClassName, "*", fs.ToString(), paras.ToArray());
            if (datas == null || datas.Count == 0)
            {
                throw new Exception("Flow:原数据不存在或被删除！");
            }
            Keys = StringUtil.Join(m.Keys.ToArray(), ",");
            KValue = StringUtil.Join(paras.ToArray(), ",");
            Source = datas[0];
            hander = new EvalHandler();
            hander.Handler = GetHandler;
        }

        /// <summary>
        /// Returns the lines leaving the node of the first run entry the user may handle, or an
        /// empty list when there is none.
        /// </summary>
        public List<FLine> getToLine()
        {
            FlowDataRunNode node = GetRunNode();
            return node == null ? new List<FLine>() : GetLineByForm(node.Tid);
        }

        /// <summary>
        /// Used for listing with GetRunData. It leaves flow, m, Source and finfo unset, and the
        /// flow-walking methods read all of these.
        /// </summary>
        public FlowRun(OrmDao orm)
        {
            us = SelveZa.action.LoginAction.GetLogin();
            if (us == null)
            {
                throw new Exception("Flow:用户未登录，不能操作");
            }
            this.orm = orm;
            if (orm.action != null)
            {
                Param = orm.action.Param;
            }
        }

        /// <summary>
        /// Exposes only the record. Name selects the source ("data" or "d") and ParamName is the
        /// field, so an unmapped field throws through GetValue.
        /// </summary>
        object GetHandler(String Name, String ParamName)
        {
            if (Name.Equals("data") || Name.Equals("d"))
            {
                return GetValue(ParamName);
            }
            else return null;
        }


        /// <summary>
        /// Opens a new flow instance and returns its FDid. The record's current status must match
        /// either the first node's data or the start node's data; an end node means the flow is
        /// finished, and any other node means the flow is already running.
        /// </summary>
        public String Start()
        {
            //检查节点是否存在
            FNode firstn = GetFirstNode();//获取第一个节点结点
            FData firstd = GetNodeData(firstn.nid);
            if (firstd == null) throw new Exception("Flow:流程节点" + firstn.nid + "没有元数据!");
            //检查当前数据的状态
            String sta = GetCurrStatus();
            if (String.IsNullOrEmpty(sta)) throw new Exception("Flow:当前状态为空！");
            FData curdata = GetNodeDataByStatus(sta);

            //检查流程因数据是否正确
            if (curdata == null) throw new Exception("Flow:没有找到状态为【" + sta + "】的节点元数据！！");
            // Compared by reference, which works because both come from the same flow.Data list.
            if (curdata != firstd)
            {
                FNode node = GetNodeById(curdata.Tid);
                if (node == null) throw new Exception("Flow:获取节点数据失败" + curdata.Tid);
                if (node.type.Equals("end round")) throw new Exception("Flow:该审批已经结束！");
                if (!node.type.Equals("start round mix"))
                {
                    throw new Exception("Flow:该审批已经进行到【" + node.name + "】流程！");
                }
            }
            finfo = new FlowData();
            finfo.FlowId = flow.Flowid;
            finfo.FlowName = flow.FlowName;
            finfo.FClassName = ClassName;
            finfo.DbConn = m.Att.DbConn;
            finfo.FKeys = Keys;
            finfo.FKeyValue = KValue;
            finfo.FName = GetValue(m.Att.TextFiled) + "";
            // FStatus is 1 at creation; runLine later sets 2 for a pending task and 6 at an end
            // node.
            finfo.FStatus = 1;
            finfo.FAddDate = DateTime.Now;
            finfo.FDataStatus = firstn.name;
            // Saved before the walk, because the run entries created below copy finfo.FDid.
            FlowDataAction.SaveFlowData(orm, finfo);

            GoNextNode(firstn, firstd, null);

            return finfo.FDid;
        }


        /// <summary>
        /// Records the current user's decision on entry n and follows lineId. MStatus 6 marks the
        /// entry as handled. n is saved only after the walk returns, so if the walk throws, n is
        /// not updated.
        /// </summary>
        public String Next(FlowDataRunNode n, String lineId)
        {
            FNode node = GetNodeById(n.Tid);
            if (node == null) throw new Exception("未找到流程节点【" + n.Tid + "】!");
            FData data = GetNodeData(n.Tid);
            if (data == null) throw new Exception("未找到流程节点数据【" + n.Tid + "】!");

            n.ApplyDate = DateTime.Now;
            n.ApplyOrgCode = us.OrgCode;
            n.ApplyUserId = us.UserID;
            n.ApplyUserName = us.XName;
            // Seconds since the entry was added; for example, an entry added 90 minutes ago gives
            // 5400.
            n.ApplyTime = (int)(DateTime.Now - n.AddDate).TotalSeconds;
            n.MStatus = 6;

            String go = null;
            FLine li = GetLineById(lineId);
            if (li == null)
            {
                throw new Exception("无效线ID");
            }
            n.IsApplyTg = unTgWorld.Contains(li.name) ? 0 : 1;
            go = GoNextLine(node, data, li);
            FlowDataAction.UpdateFlowApply(orm, n);
            return go;
        }
        /// <summary>
        /// Follows the chosen line without checking its condition; the line's name becomes the
        /// remark on the next entry.
        /// </summary>
        private String GoNextLine(FNode node, FData data, FLine li)
        {
            return runLine(li, "线=" + li.name);
        }

        /// <summary>
        /// Acts on the line's target node by type. A task saves a pending entry (MStatus 1) with
        /// the node's level, right, role and user ids, moves the record to the node's status and
        /// stops. A "node" saves an auto-approved entry and continues. An "end round" saves an
        /// auto-approved entry and sets FStatus 6. Any other type returns null.
        /// </summary>
        private String runLine(FLine line, String rel)
        {
            FNode node = GetNodeById(line.to);
            if (node == null) throw new Exception("获取下一节点失败！");
            FData nextData = GetNodeData(node.nid);
            if (node.type.Equals("task"))
            {
                //创建申请单
                FlowDataRunNode fd = new FlowDataRunNode();
                fd.AddDate = DateTime.Now;
                fd.ApplyRes = "";
                fd.IsApplyTg = 0;
                fd.RLevel = nextData.Level;
                fd.RRight = nextData.Right;
                // The title is the class caption with every 表 removed, in brackets, followed by
                // the record's text field.
                fd.Title = "[" + m.Att.CName.Replace("表", "") + "]" + GetValue(m.Att.TextFiled) + "";
                fd.RRole = nextData.Role;
                fd.RUserIds = nextData.UserIds;
                fd.Tid = node.nid;
                fd.MStatus = 1;
                fd.FDid = finfo.FDid;
                fd.NClassName = finfo.FClassName;
                fd.RName = node.name;
                fd.RStatus = nextData.Status;
                fd.InputCon = nextData.ApplyFields;
                // Set before fd.FStatus is copied, so the pending entry carries 2.
                finfo.FStatus = 2;
                fd.FlowId = finfo.FlowId;
                fd.FlowName = finfo.FlowName;
                fd.DbConn = finfo.DbConn;
                fd.FStatus = finfo.FStatus;

                if (rel != null) fd.RRmark = "条件：" + rel;
                FlowDataAction.SaveFlowApply(orm, fd, nextData, Param);
                UpdateMainStatus(nextData);
                //更新流程数据
                finfo.FDataStatus = nextData.Status;
                FlowDataAction.SaveFlowData(orm, finfo);
                // Events run after both saves, and they get this FlowRun so they can read the
                // record.
                FlowEventRun.Run(fd, nextData.EventStr, orm, this);
                return fd.FDid;
            }
            else if (node.type.Equals("node")) //判断节点
            {
                FlowDataRunNode fd = new FlowDataRunNode();
                fd.AddDate = DateTime.Now;
                fd.ApplyRes = "满足条件自动通过";
                fd.IsApplyTg = 1;
                fd.RLevel = 0;
                fd.Tid = node.nid;
                fd.Title = "[" + m.Att.CName.Replace("表", "") + "]" + GetValue(m.Att.TextFiled) + "";
                fd.MStatus = 6;
                fd.FDid = finfo.FDid;
                fd.RName = node.name;
                fd.RStatus = nextData.Status;
                fd.NClassName = finfo.FClassName;
                fd.InputCon = nextData.ApplyFields;
                fd.FlowId = finfo.FlowId;
                fd.FlowName = finfo.FlowName;
                fd.DbConn = finfo.DbConn;
                fd.FStatus = finfo.FStatus;

                if (rel != null) fd.RRmark = "条件：" + rel;
                FlowDataAction.SaveFlowApply(orm, fd, nextData, Param);
                FlowEventRun.Run(fd, nextData.EventStr, orm, this);
                // Decision nodes leave the record's status unchanged; the walk continues from this
                // node's outgoing lines.
                return GoNextNode(node, nextData, null);
            }
            else if (node.type.Equals("end round"))
            {
                //创建申请单
                FlowDataRunNode fd = new FlowDataRunNode();
                fd.AddDate = DateTime.Now;
                fd.ApplyRes = "满足条件自动通过";
                fd.IsApplyTg = 1;
                fd.RLevel = 0;
                fd.Title = "[" + m.Att.CName.Replace("表", "") + "]" + GetValue(m.Att.TextFiled) + "";
                fd.Tid = node.nid;
                fd.MStatus = 6;
                fd.FDid = finfo.FDid;
                fd.RName = node.name;
                fd.RStatus = nextData.Status;
                fd.NClassName = finfo.FClassName;
                // Set before fd.FStatus is copied, so the end entry carries 6.
                finfo.FStatus = 6;
                fd.FlowId = finfo.FlowId;
                fd.FlowName = finfo.FlowName;
                fd.DbConn = finfo.DbConn;
                fd.FStatus = finfo.FStatus;
                fd.InputCon = nextData.ApplyFields;
                if (rel != null) fd.RRmark = "条件：" + rel;

                FlowDataAction.SaveFlowApply(orm, fd, nextData, Param);
                UpdateMainStatus(nextData);
                //更新流程数据
                finfo.FDataStatus = nextData.Status;
                FlowDataAction.SaveFlowData(orm, finfo);
                FlowEventRun.Run(fd, nextData.EventStr, orm, this);
                return fd.FDid;
            }
            else return null;
        }

        /// <summary>
        /// Tries the lines leaving data.Tid in flow.Lines order and returns the first non-null
        /// result from a line whose condition passes. When no line gives a result, the record goes
        /// back to the first node's status with FStatus 2, and "begin" is returned.
        /// </summary>
        private String GoNextNode(FNode node, FData data, String lineid)
        {
            List<FLine> next = GetLineByForm(data.Tid);
            String rel = null;  //关系
            foreach (FLine line in next)
            {
                if (Check(line, out rel))
                {
                    // A null result means the target node has an unhandled type; the loop then
                    // tries the next line.
                    String ret = runLine(line, rel);
                    if (ret != null) return ret;
                }
            }
            //如果没有后续，返回开头
            FNode first = GetFirstNode();
            if (first != null)
            {
                FData firstd = GetNodeData(first.nid);
                //更新主表
                UpdateMainStatus(firstd);
                //更新流程数据
                finfo.FDataStatus = firstd.Status;
                finfo.FStatus = 2;
                FlowDataAction.SaveFlowData(orm, finfo);
                return "begin";
            }
            else
            {
                throw new Exception("获取开始节点失败！");
            }
        }
        /// <summary>
        /// Sets the status field on Source to nextData.Status, applies the MainUpdate commands, and
        /// then updates only the touched members. Commands are separated by ';', and only those
        /// starting "UM:" are applied. Example: "UM:Checker={userid},CheckDate={Now}" sets Checker
        /// to the user's id and CheckDate to the current time through FlowUtil.getValue.
        /// </summary>
        private void UpdateMainStatus(FData nextData)
        {
            List<String> ums = new List<string>();
            ums.Add(m.Att.StatusFiled);
            YReflectionUtils.SetMemberValue(m[m.Att.StatusFiled].Member, Source, BaseType.GetObject(m[m.Att.StatusFiled].ValueType, nextData.Status));
            if (!String.IsNullOrEmpty(nextData.MainUpdate))
            {
                String[] cmds = nextData.MainUpdate.Split(';');
                foreach (String cmd in cmds)
                {
                    String[] cmdline = cmd.Split(':');
                    if (cmdline[0].Equals("UM"))
                    { //更新主表
                        String[] flist = cmdline[1].Split(',');

                        foreach (String sb in flist)
                        {
                            String[] kv = sb.Split('=');
                            // Pairs that do not split into exactly two parts on '=' are skipped,
                            // so a value cannot contain '='.
                            if (kv.Length == 2)
                            {
                                ums.Add(kv[0]);
                                YReflectionUtils.SetMemberValue(m[kv[0]].Member, Source,
                                    BaseType.GetObject(m[kv[0]].ValueType, FlowUtil.getValue(kv[1], Param)));
                            }
                        }
                    }
                }
            }
            orm.Update(Source, ums.ToArray());
        }



        /// <summary>
        /// Line conditions are stored in flow.Data under the line's lid. A line with no data or an
        /// empty ApplyFields passes. Otherwise ApplyFields is evaluated against Source, and only a
        /// Boolean true passes. rel receives the expression text for the entry's remark.
        /// </summary>
        private bool Check(FLine line, out string rel)
        {
            rel = null;
            FData ldata = GetNodeData(line.lid);
            if (ldata == null || String.IsNullOrEmpty(ldata.ApplyFields))
            {
                return true;
            }
            else
            {
                rel = ldata.ApplyFields;
                Object o = Eval.Run(ldata.ApplyFields, hander, Source);
                if (o != null)
                {
                    if (o is Boolean) return (Boolean)o; else return false;
                }
                else return false;
            }
        }



        /// <summary>
        /// Returns the status field as a string, or null when its value is null.
        /// </summary>
        private String GetCurrStatus()
        {
            String fn = m.Att.StatusFiled;
            Object v = GetValue(fn);
            if (v != null) return v.ToString(); else return null;
        }

        public Object GetValue(String field)
        {
            return GetValue(field, true);
        }
        /// <summary>
        /// With isErr false, an unmapped field yields null instead of throwing; an empty name
        /// throws in either case.
        /// </summary>
        public Object GetValue(String field, bool isErr)
        {
            if (String.IsNullOrEmpty(field)) throw new Exception("Flow:属性名不能为空！");
            if (!m.Contains(field))
            {
                if (isErr)
                {
                    throw new Exception("Flow:属性名" + field + "不存在！");
                }
                else
                {
                    return null;
                }
            }
            return YReflectionUtils.GetMemberValue(m[field].Member, Source);
        }

        /// <summary>
        /// The first node is the one reached by the single line leaving the "start round mix" node,
        /// not the start node itself; more than one outgoing line throws.
        /// </summary>
        private FNode GetFirstNode()
        {
            FNode node = GetNodeByType("start round mix");
            if (node == null)
            {
                throw new Exception("Flow:流程没有开始节点");
            }
            List<FLine> lines = GetLineByForm(node.nid);
            if (lines == null) throw new Exception("Flow:开始节点没有连接到其它节点");
            if (lines.Count > 1) throw new Exception("Flow:开始节点不能连接到多个节点");
            FNode ret = GetNodeById(lines[0].to);
            if (ret == null) throw new Exception("Flow:没有找到开始节点");
            return ret;
        }

        /// <summary>
        /// Returns the first node with a matching id, or null when none matches.
        /// </summary>
        private FNode GetNodeById(String id)//根据nid查节点
        {
            foreach (FNode node in flow.Nodes)//检测nid是否与此节点id相同，如果是则返回此对象
            {
                if (node.nid.Equals(id)) return node;
            }
            return null;
        }
        private FNode GetNodeByType(String type)
        {
            foreach (FNode node in flow.Nodes)
            {
                if (node.type.Equals(type)) return node;
            }
            return null;
        }
        private FLine GetLineById(String lineid)
        {
            foreach (FLine line in flow.Lines)
            {
                if (line.lid.Equals(lineid))
                {
                    return line;
                }
            }
            return null;
        }
       // 根据起始节点获取线
        private List<FLine> GetLineByForm(String pid)
        {
            List<FLine> ret = new List<FLine>();
            foreach (FLine line in flow.Lines)
            {
                if (line.from.Equals(pid))
                {
                    ret.Add(line);
                }
            }
            return ret;
        }

       // 根据nid获取节点数据
        public FData GetNodeData(String nid)
        {
            foreach (FData d in flow.Data)
            {
                if (d.Tid.Equals(nid)) return d;

            }
            return null;
        }

       // 根据状态获取节点数据
        private FData GetNodeDataByStatus(String sty)
        {
            foreach (FData d in flow.Data)
            {
                Log.write("----", d.Status + "--------" + d.Tid);
                if (d.Status != null)
                {
                    if (d.Status.Equals(sty)) return d;
                }
            }
            return null;
        }

        /// <summary>
        /// Throws when the instance has no run entries; otherwise returns the first entry
        /// ChechRunData accepts, or null.
        /// </summary>
        public FlowDataRunNode GetRunNode()
        {
            List<FlowDataRunNode> drun = FlowDataAction.GetRunData(orm, finfo.FDid);
            if (drun == null || drun.Count == 0) throw new Exception("Flow:【" + finfo.FDid + "】未找到可执行流程节点!");
            foreach (FlowDataRunNode n in drun)
            {

                if (ChechRunData(n)) return n;
            }
            return null;
        }

        /// <summary>
        /// Copies the run entries for ClassName in the user's org that match search_key into
        /// FlowDataRun rows.
        /// </summary>
        public List<FlowDataRun> GetRunData(String ClassName, String Rights, String search_key)
        {
            List<FlowDataRun> data = new List<FlowDataRun>();
            List<FlowDataRunNode> drun = FlowDataAction.FindFlowRunData(orm, ClassName, us.OrgCode, search_key);
            foreach (FlowDataRunNode n in drun)
            {
                FlowDataRun fr = new FlowDataRun();
                fr.FDid = n.FDid;
                fr.FlowId = n.FlowId;
                fr.FlowName = n.FlowName;
                fr.DbConn = n.DbConn;
                fr.FStatus = n.FStatus;
                fr.FName = n.Title;
                fr.IsApplyTg = n.IsApplyTg;
                fr.MStatus = n.MStatus;
                fr.Nid = n.Nid;
                fr.RName = n.RName;
                fr.RRmark = n.RRmark;
                fr.RStatus = n.RStatus;
                fr.Tid = n.Tid;
                fr.ApplyUserId = n.ApplyUserId;
                fr.ApplyUserName = n.ApplyUserName;
                fr.ApplyTime = n.ApplyTime;
                fr.ApplyRes = n.ApplyRes;
                fr.ApplyOrgCode = n.ApplyOrgCode;
                fr.ApplyDate = n.ApplyDate;
                fr.AddDate = n.AddDate;
                data.Add(fr);
            }
            return data;
        }

        /**
         * 检查数据权限
         */
        private Boolean ChechRunData(FlowDataRunNode n)
        {

            if (!String.IsNullOrEmpty(n.RUserIds))
            {
                string[] uids = n.RUserIds.Split(',');
                // Ids are compared as exact strings, so a value with a space, such as " 7", does
                // not match user 7.
                if (uids.Contains(us.UserID + ""))
                {
                    return true;
                }
            }
            string bm = null;
            if (!String.IsNullOrEmpty(n.RRight))
            {
                if (SelveZa.valdevel.right.RightManager.HaveRight(us, n.RRight, out bm))
                {
                    return true;
                }
            }
            if (!String.IsNullOrEmpty(n.RRole))
            {
                if (SelveZa.valdevel.right.RightManager.HaveRole(us, n.RRole))
                {
                    return true;
                }
            }
            return String.IsNullOrEmpty(n.RUserIds) && String.IsNullOrEmpty(n.RRight) && String.IsNullOrEmpty(n.RRole);
        }
    }
}
