/*
 * Creates and caches IRunOperate handlers by type name. A name without a dot is expanded to
 * "SelveZa.action.Opt" plus the name, so "DB" resolves to SelveZa.action.OptDB. Each name maps to
 * one shared instance that is created on first request.
 */
using System;
using System.Collections;
using SelveZa.log;
using System.Resources;
using SelveZa.valdevel;

namespace SelveZa.action
{
    public class OpFactory
    {
        private static Hashtable db;


        static OpFactory()
        {
            db = new Hashtable();
            Hashtable.Synchronized(db);
        }


        
        /// <summary>
        /// 获取指定操作调用实例
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IRunOperate getIRunOperate(string name)
        {
           
            if (name.IndexOf(".") == -1) {

                name = "SelveZa.action.Opt" + name;
            }
            if (db.ContainsKey(name)) return db[name] as IRunOperate;
            // Type.GetType is called with throwOnError true, so an unknown name throws instead of
            // returning null.
            IRunOperate o = (IRunOperate)System.Activator.CreateInstance(System.Type.GetType(name, true));
            // Writes are locked on the table's SyncRoot. A concurrent first request can still
            // create a second instance, and the last write wins.
            lock (db.SyncRoot)
            {
                db[name] = o;
            }
            return o;
        }

    }

}
