/*
 * Starts a flow for a class on behalf of the logged-in user. The FlowUse for the user's org, or
 * for the nearest parent org that has one, supplies the flow id, and the method returns whatever
 * FlowRun.Start returns.
 */
using System;

using SelveZa.util;
using SelveZa.log;
using System.Web;
using SelveZa.action;
using SelveZa.orm;
using System.Web.SessionState;
using System.Data.Common;
using SelveZa.db;

namespace SelveZa.flow
{
    public class FlowFun
    {
        public static string Start(OrmDao ormDao, string TClassName)
        {
            LoginSys user = LoginAction.GetLogin();
            if (user == null)
            {
                throw new Exception("Flow:用户未登录，不能操作");
            }
            FlowUse Startstep=FlowDataAction.GetFlowUse(ormDao, TClassName, user.OrgCode);


            if (Startstep == null) throw new Exception("Flow:【"+TClassName+"】没有对应的流程配置！");
            FlowRun run = new FlowRun(ormDao, TClassName, Startstep.Flowid,null);
            return run.Start();
            
        }
    }
}
