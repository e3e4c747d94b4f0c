/*
 * Returns option lists for an item string through the system config manager, with no right check.
 */
using System.Collections.Generic;

using SelveZa.valdevel.orm;
using SelveZa.util;
using SelveZa.valdevel;
namespace SelveZa.action
{
    public class ItemAction : BaseAction
    {
        /// <summary>
        /// 子类是否需要验证权限 例如登陆
        /// </summary>
        /// <param name="Method"></param>
        /// <returns></returns>
        public override bool IsValidRight(string Method)
        {
            return false;
        }
        /// <summary>
        /// 获取服务器远程选项状态
        /// </summary>
        /// <param name="ItemStr"></param>
        /// <returns></returns>
        public List<DTextValue> list(string ItemStr)
        {
            // Reads through this call's ORM DAO, which EveAction binds before invoking the method.
            return SysConfigManage.GetListByItemStr(this.ormDao, ItemStr);
        }
    }
}
