/*
 * Action base for flow work: every method uses the "VISDB" connection, and getFlow loads the flow
 * for a class name within the logged-in user's organisation.
 */
using SelveZa.orm;
using SelveZa.util;
using SelveZa.valdevel;
using SelveZa.flow;
namespace SelveZa.action
{
    public class FlowAction : BaseAction
    {
        public override string getDbConn(string Method)
        {
           return "VISDB";
        }
        /// <summary>
        /// 获取流程实例
        /// </summary>
        /// <param name="TClassName"></param>
        /// <returns></returns>
        public FlowUse getFlow(string TClassName)
        {
            // Reads User.OrgCode, so it needs a logged-in user; with no login User is null and
            // this throws.
            FlowUse ins = FlowDataAction.GetFlowUse(this.ormDao, TClassName, User.OrgCode);
            return ins;
        }
    }
}
