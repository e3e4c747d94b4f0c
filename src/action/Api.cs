/*
 * Action that asks for no DAO creation and returns false from IsValidRight for every method.
 * getDUrl forwards the url to SysConfigManage.creatDUrl with the fixed value 20.
 */
using SelveZa.db;
using SelveZa.util;

namespace SelveZa.action
{
    /// <summary>
    /// Api入口类
    /// </summary>
    public class Api : BaseAction
    {
        public override DaoCreateType CtrateDaoType(string Method)
        {
            return DaoCreateType.No;
        }

        public override bool IsValidRight(string Method)
        {
            return false;
        }

        public string getDUrl(string url)
        {
            return valdevel.SysConfigManage.creatDUrl(url, 20);
        }


    }
}
