/*
 * Looks up the YtSysOperate row whose name equals the given operator name and throws when none
 * exists.
 */
using System;
using System.Collections;
using SelveZa.orm;

namespace SelveZa.action
{
    public class OpterateFactory
    {
        private static Hashtable db;

        static OpterateFactory()
        {
            db = new Hashtable();
        }

        public static YtSysOperate getYtOperate(string url)
        {
            ObjDao<YtSysOperate> dao = new ObjDao<YtSysOperate>();
            // Single quotes are doubled inside the literal, so "a'b" becomes name='a''b'. A null
            // url is treated as an empty name.
            YtSysOperate ysy = dao.Get("name='" + (url ?? "").Replace("'", "''") + "'");

            if (ysy == null)
                throw new Exception("无效操作符【" + url + "】！");

            return ysy;
        }
    }
}
