/*
 * Checks the current user's OrgType and OrgCode before adding, editing, reading or listing system
 * parameters. A definition (SysParamSet, keyed by Id) holds the default values. An organisation's
 * own values are SysParam rows keyed by Id and OrgCode. get and find merge the two, preferring the
 * stored row and falling back to the definition's defaults. find also filters definitions by an
 * sLevel pattern chosen per OrgType and by isEx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveZa;
using SelveZa.action;
using SelveZa.db;
using SelveZa.orm;


namespace SelveZa.valdevel.orm
{
    public class SysParamAction : BaseAction
    {
        /// <summary>
        /// 添加记录
        /// </summary>
        public int add(SysParam pa)
        {
            // Only CJ users may add; the returned Id is read from pa after ormDao.Add.
            if (User.OrgType != SysOrgType.CJ) throw new Exception("非超级管理单位不能添加参数！");
            ormDao.Add(pa);
            return pa.Id;
        }

        /// <summary>
        /// 修改记录
        /// </summary>
        public int edit(SysParam pa)
        {
            // CJ users skip every check. YB may edit only its own OrgCode. PT may edit only codes
            // listed in $base.DEPARTMENT for the current Sid. GL may edit its own code or one
            // whose GetPOrgCode equals its own. Any other OrgType reaches Save without a check.
            if (User.OrgType != SysOrgType.CJ)
            {
                if (User.OrgType == SysOrgType.YB)
                {
                    if (pa.OrgCode != User.OrgCode)
                    {
                        throw new Exception("没有操作权限");
                    }
                }
                else if (User.OrgType == SysOrgType.PT)
                {
                    if (!ormDao.orm("$base.DEPARTMENT").Exits("sid=? and orgcode=?", SysConfigManage.CurrSid, pa.OrgCode))
                    {
                        throw new Exception("没有操作权限");
                    }
                }
                else if (User.OrgType == SysOrgType.GL)
                {
                    if (SysConfigManage.GetPOrgCode(pa.OrgCode) != User.OrgCode && User.OrgCode != pa.OrgCode)
                    {
                        throw new Exception("没有操作权限");
                    }
                }
            }
            ormDao.Save(pa);
            return pa.Id;
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="Id">参数编号</param>
        /// <param name="OrgCode">机构编码</param>
        public SysParam get(int Id, int OrgCode)
        {
            // Applies the same rules as edit in one condition; && binds tighter than ||, so each
            // line is one OrgType's whole test. Example: a GL user with OrgCode 10 may read
            // OrgCode 12 only if GetPOrgCode(12) returns 10.
            if (User.OrgType == SysOrgType.YB && OrgCode != User.OrgCode
                || User.OrgType == SysOrgType.GL && OrgCode != User.OrgCode && SysConfigManage.GetPOrgCode(OrgCode) != User.OrgCode
                || User.OrgType == SysOrgType.PT && !ormDao.orm("$base.DEPARTMENT").Exits("sid=? and orgcode=?", SysConfigManage.CurrSid, OrgCode))
                throw new Exception("没有操作权限");
            SysParamSet pset = ormDao.Get<SysParamSet>(Id);
            // Without a definition, a user whose OrgCode is 0 still gets the stored row, or null
            // if there is none; any other user gets an exception naming the Id.
            if (pset == null)
            {
                if (User.OrgCode == 0)
                {
                    return ormDao.Get<SysParam>("*", "id=? and orgcode=?", Id, OrgCode);
                }
                throw new Exception($"{Id}参数未定义！");
            }
            SysParam pa = ormDao.Get<SysParam>("*", "id=? and orgcode=?", Id, OrgCode);
            if (pa == null)
            {
                // With no stored row, an unsaved SysParam is built from the definition's values,
                // so callers get an object on this path.
                pa = new SysParam
                {
                    Id = Id,
                    OrgCode = OrgCode,
                    PName = pset.PName,
                    PValue = pset.PValue,
                    POValue = pset.POValue,
                    PTValue = pset.PTValue
                };
            }
            // Remark always comes from the definition, even when a stored row exists.
            pa.Remark = pset.Remark;
            return pa;

        }

        /// <summary>
        /// 删除记录
        /// </summary>
        public bool del(string Id)
        {
            return true;
        }

        /// <summary>
        /// 查询记录
        /// </summary>
        public List<SysParam> find(int OrgCode)
        {

            if (User.OrgType == SysOrgType.CJ)
            {//查看超级管理的参数时
                return ormDao.Fd<SysParam>("*", "OrgCode=?", OrgCode);
            }
            else
            {
                if (User.OrgType == SysOrgType.PT)
                {
                    if (!ormDao.orm("$base.DEPARTMENT").Exits("sid=? and orgcode=?", SysConfigManage.CurrSid, OrgCode))
                    {
                        throw new Exception("输入的机构编码不是，当前平台的机构");
                    }
                }
                else
                {
                    // Users who are neither CJ nor PT are limited to their own organisation, and
                    // the OrgCode argument is replaced.
                    OrgCode = User.OrgCode;
                }
                //获取可用参数，并且存在的参数
                YSqlStr strsql = new YSqlStr();
                // id>0 is always the first clause, so the sLevel clauses can each start with and.
                strsql.Add("id>?", 0);
                if (User.OrgType == SysOrgType.YB || User.OrgType == SysOrgType.GL)
                {
                    strsql.Add("and (sLevel like ? or sLevel like ?)", "%2%", "%3%");
                }
                else if (User.OrgType == SysOrgType.PT)
                {
                    strsql.Add("and (sLevel like ? or sLevel like ? or sLevel like ?)", "%2%", "%3%", "%4%");
                }
                //获取参数设置的值
                List<SysParam> pas = ormDao.Fd<SysParam>("*", "OrgCode=?", OrgCode);
                Dictionary<int, SysParam> dic = new Dictionary<int, SysParam>();
                if (pas != null)
                {
                    foreach (SysParam pa in pas)
                    {
                        // If two stored rows share an Id, the later one wins.
                        dic[pa.Id] = pa;
                    }
                }
                pas = new List<SysParam>();
                List<SysParamSet> pasets = ormDao.Fd<SysParamSet>("*", strsql.Sql, strsql.Param);
                if (pasets != null)
                {
                    foreach (SysParamSet pa in pasets)
                    {
                        if (isEx(pa.usesys))
                        {
                            // The stored PValue and POValue override the definition's defaults;
                            // PTValue and Remark are left unset here, unlike in get.
                            pas.Add(new SysParam
                            {
                                Id = pa.Id,
                                PName = pa.PName,
                                PValue = dic.ContainsKey(pa.Id) ? dic[pa.Id].PValue : pa.PValue,
                                POValue = dic.ContainsKey(pa.Id) ? dic[pa.Id].POValue : pa.POValue,
                                OrgCode = OrgCode
                            });
                        }

                    }
                }

                return pas;
            }


        }


        /// <summary>
        /// Returns true when s1 contains ALL, or when any comma-separated token of s1 equals a
        /// token of the configured usesys. Example: "a,b" against "b,c" matches on b, while "a"
        /// against "ab" does not, because tokens are compared whole.
        /// </summary>
        bool isEx(string s1)
        {//s1有可能是All

            if (s1.Contains("ALL")) return true;
            string[] s2 = SysConfigManage.getConfig().usesys.Split(',');
            string[] s3 = s1.Split(',');
            foreach (var s in s3)
            {
                if (s2.Contains(s))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
