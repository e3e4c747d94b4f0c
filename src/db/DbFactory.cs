/*
 * Creates IDataBase implementations from a type name. It caches the resolved Type per name in a
 * static table, so later calls skip the lookup, and it returns a new instance on each call.
 */
using System;
using System.Collections;

namespace SelveZa.db
{
   public class DbFactory
    {
       private static Hashtable db;

       static DbFactory()
       {
           db = new Hashtable();
       }
        public static IDataBase getDataBase(string name)
        {
            if (db.ContainsKey(name))
            {

                return (IDataBase)Activator.CreateInstance(db[name] as Type);
            }
            else
            {
                // The true argument makes an unresolvable name throw instead of returning null.
                Type tt = Type.GetType(name, true);
                IDataBase d = (IDataBase)Activator.CreateInstance(tt);
                lock (db.SyncRoot)
                {
                    db[name] = tt;
                }
                return d;
            }
        }
    }
}
