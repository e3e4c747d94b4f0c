/*
 * Provides maintenance actions that clear or reload shared caches and configuration, read platform
 * parameters and user rights, and return diagnostic dumps and log text. None of its methods gets a
 * DAO.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelveZa.valdevel;
using SelveZa.cache;
using SelveZa.util;
using SelveZa.orm;
using SelveZa.session;
using SelveZa.valdevel.right;
using SelveZa.valdevel.orm;

namespace SelveZa.action
{
    public class SysAction : BaseAction
    {
        /// <summary>
        /// Returns true for every method name.
        /// </summary>
        public override bool IsValidRight(string Method)
        {

            return true;
        }

        public override DaoCreateType CtrateDaoType(string Method)
        {
            return DaoCreateType.No;
        }
        /// <summary>
        /// 清空所有参数
        /// </summary>
        /// <returns></returns>
        public bool ClearParam() {

            // A CJ user clears parameters for all organisations. Any other user clears only its
            // own organisation's parameters.
            if (User.OrgType == SysOrgType.CJ)
                SysConfigManage.ClearSysParam();
            else {
                SysConfigManage.ClearSysParam(User.OrgCode);
            }
           
            return true;
        }
        /// <summary>
        /// 清空所有服务配置
        /// </summary>
        /// <returns></returns>
        public bool ClearConfig()
        {
            SysConfigManage.ClearConfig();

            return true;
        }

        /// <summary>
        /// 清空短信配置
        /// </summary>
        /// <returns></returns>
        public bool ClearDxConfig()
        {
            DXLog.ClearConfig();
            return true;
        }
        /// <summary>
        /// 移除Type
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public bool removeType(string typeName) {
            // The cached entry is keyed with a "Valdevel." prefix added to the given type name.
            AssemblyLocator.Clear("Valdevel." + typeName);
            return true;
        }

        /// <summary>
        /// 获取平台的参数
        /// </summary>
        /// <param name="paramname"></param>
        /// <returns></returns>

        public List<SysParam> getOParam(string paramname)
        {
            var o = RightManager.getOauth();
            // The lookup uses the logged-in user's external organisation code. getOParamByOrgCode
            // takes that code as an argument instead.
            var vs=o.getOParam(User.OOrgCode,paramname);
         
            return vs;
        }

        public List<SysParam> getOParamByOrgCode(string oorgcode, string paramname)
        {
            var o = RightManager.getOauth();
            var vs = o.getOParam(oorgcode, paramname);

            return vs;
        }
        /// <summary>
        /// 获取用户权限
        /// </summary>
        /// <returns></returns>
        public List<VRight> getUserRight()
        {
            var o = RightManager.getOauth();
            return RightManager.getUserRight(o, User);
        }

        /// <summary>
        /// 重新加载敏感词
        /// </summary>
        /// <returns></returns>
        public bool reloadMgc() {
            // A non-CJ user gets true without any reload, so the return value does not show
            // whether a reload happened.
            if (User.OrgType != SysOrgType.CJ)
            {

                return true;
            }
            MgcFiterManage.reload();

            return true;
        }

        public bool DeleteCache(string vKey,string ctype)
        {
            if (string.IsNullOrEmpty(vKey)) return true;
            // Keys arrive encoded. "_yt_" is replaced by "/" first, then "yt_yt" by ".", and the
            // text is split on ';'. For example, "a_yt_byt_ytc;d" gives the keys "a/b.c" and "d".
            vKey = vKey.Replace("_yt_", "/").Replace("yt_yt", ".");
            string[] keys = vKey.Split(';');
            CacheManage.DeleteByKeys(keys, ctype);
            return true;
        }

        public bool DeleteAllCache(string ctype,string vTag)
        {
            CacheManage.DeleteAll(ctype, vTag);
            return true;
        }
        public bool PrintKey()
        {
            CacheManage.PrintKey();
            return true;
        }

        /// <summary>
        /// Joins the diagnostic dumps of four managers into one text, in a fixed order.
        /// </summary>
        public string Print() {
            StringBuilder a = new StringBuilder();
            ClassFactory.Print(a);
            AssemblyLocator.Print(a);
            SysConfigManage.Print(a);
            ObjectManager.Print(a);
            return a.ToString();
        }

        public string log() {
            string s= SelveZa.log.Log.get();
            // The log text stores line breaks as "{rn}" markers, which are turned into real
            // newlines here.
            s = s.Replace("{rn}", Environment.NewLine);
            return s;
        }
    }
}
