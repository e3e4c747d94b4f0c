/*
 * Returns area tree nodes from the DictArea table on the DbDefault connection, without a
 * transaction. IsValidRight returns false for every method.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SelveZa.db;
using SelveZa.orm;

namespace SelveZa.action
{
    public class AreaDataAction : BaseAction
    {
        public override DaoCreateType CtrateDaoType(string Method)
        {
            return DaoCreateType.NoTransaction;
        }

        public override string getDbConn(string Method)
        {
            return "DbDefault";
        }

        public override bool IsValidRight(string Method)
        {
            return false;
        }

        public List<TreeNode> findTree(string pid)
        {
            int orgcode = 0;
            if (IsLogin)
                orgcode = User.OrgCode;
            YSqlStr sql = new YSqlStr();
            sql.Add("1=1");
            // An empty or null pid drops the SUPERCODE filter, so the query returns every area for
            // the organisation instead of one level.
            if (!String.IsNullOrEmpty(pid))
            {
                sql.Add("and SUPERCODE=?", pid);
            }
            sql.Add("and orgcode=?", orgcode);
            List<TreeNode> list = ormDao.orm("DictArea").Fd<TreeNode>("CODE as id,SUPERCODE as pid,NAME as name", sql.Sql, sql.Param);
            if (list != null && list.Count > 0)
                return list;
            else
            {
                // When no rows match, the orgcode argument is replaced with 0 through
                // ReplaceLastParam and the query runs again. For example, org 3501 with no areas
                // of its own falls back to the rows stored under orgcode 0.
                sql.ReplaceLastParam(0);
                list = ormDao.orm("DictArea").Fd<TreeNode>("CODE as id,SUPERCODE as pid,NAME as name", sql.Sql, sql.Param);
                return list;
            }
        }
    }
}
