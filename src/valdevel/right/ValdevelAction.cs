/*
 * Keeps the names that may be called without login as UnLoginConfig rows and offers add, edit,
 * delete, list and get actions for them. Add and delete also change RightManager's in-memory
 * filter so the change applies at once, and RightManager.Init reloads the rows when it runs.
 */
using System;
using System.Collections.Generic;
using SelveZa.action;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.util;

namespace SelveZa.valdevel.right
{
	[OTable(TableName = "SYS_Valdevel_UnLoginConfig", CName = "未登录可操作配置", Level = OrmLevel.Sys, DbConn = "VISDB", AutoCreate = true)]
    public class UnLoginConfig
    {
        /// <summary>
        /// The key is the name that RightManager matches against requested codes.
        /// </summary>
        [OField(IsKey = true, Name = "PID", IsSearch = true, InputType = "TextBox")]
        public string UClassName { get; set; }


        [OField(Name = "说明", InputType = "TextBox", IsNull = false, IsSearch = true, IsShow = true)]
        public string Remark { get; set; }

        [OField(Name = "添加用户ID", DefValue = "{UserId}", IsShow = true, ReadOnlay = true)]
        public string UserId { get; set; }

        [OField(Name = "添加用户", DefValue = "{XName}", IsShow = true, ReadOnlay = true)]
        public string XName { get; set; }

        [OField(Name = "添加时间", DefValue = "{Now}", IsShow = true, ReadOnlay = true)]
        public DateTime AddDate { get; set; }
    }

    public class UnLoginConfigAction : BaseAction
    {

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name='dycpage'>
        /// Dycpage.
        /// </param>
        public string add(UnLoginConfig dycpage)
        {
            ormDao.Add(dycpage);
            // Putting the name into the live list makes it usable at once instead of waiting for
            // Init to run again.
            RightManager.AddFilter(dycpage.UClassName);
            return dycpage.UClassName;
        }

        public string edit(UnLoginConfig dycpage)
        {
            // Only the stored row changes; the live filter stays as it is.
            ormDao.Update(dycpage);
            return dycpage.UClassName;
        }

		/// <summary>
        /// 删除 删除多个以分号分割
		/// </summary>
		/// <param name='UClassName'>
		/// UClassName.
		/// </param>
        public bool del(string UClassName)
        {
            if (string.IsNullOrEmpty(UClassName)) throw new Exception("没有可删除的记录！");
            // Several keys may be separated by semicolons, and in each only the part before the
            // first comma is used; for example "a.B,x;c.D" deletes a.B and c.D.
            string[] p = UClassName.Split(';');
            foreach (string s in p)
            {
                string[] sp = s.Split(',');
                UnLoginConfig t = new UnLoginConfig();
                t.UClassName = sp[0];
                // The lookup has to run before Delete. A name with no stored row is left in the
                // live filter, even if it is built in or comes from the app setting.
                if (get(sp[0]) != null) RightManager.RemoveFilter(sp[0]);
                ormDao.Delete(t);
            }
            return true;
        }

        public List<UnLoginConfig> find()
        {
            IsAutoWhere = true;
            return ormDao.Fd<UnLoginConfig>("*", null, null);
        }

		/// <summary>
		/// 获取
		/// </summary>
		/// <returns>
		/// The get.
		/// </returns>
		/// <param name='UClassName'>
		/// UClassName.
		/// </param>
        public UnLoginConfig get(string UClassName)
        {
            return ormDao.Get<UnLoginConfig>("*", "UClassName=?", UClassName);
        }

    }
}
