/*
 * Creates objects from type-name strings by reflection. Each resolved Type is cached by its name
 * string, and when asked, one shared instance per name is cached too. get resolves the type
 * through _gettype, then creates the instance, caches it if required and casts it to T.
 */
using System;
using System.Collections;
using System.Reflection;

namespace SelveZa.orm
{
    /// <summary>
    /// 工厂类
    /// </summary>
    public class ObjFactory
    {

        private static Hashtable ies;

        private static Hashtable tys;
        private static Type _gettype(string action)
        {
            if(tys==null)
            {
                tys = new Hashtable();
            }
            if(tys.ContainsKey(action))
            {
                return (Type)tys[action];
            }
            Type dlType = null;
            try
            {
                dlType = Type.GetType(action);
            }
            catch
            {
            }
            if (dlType == null)
            {
                // Falls back to the assembly named by the text before the first dot, so
                // SelveZa.orm.QInfo loads assembly SelveZa and then asks it for the full name.
                Assembly assembly = Assembly.Load(action.Split(new char[] { '.' })[0]);
                if (assembly != null)
                {
                    dlType = assembly.GetType(action);
                }
            }
            object SyncObject = tys.SyncRoot;
            lock (SyncObject)
            {
                // Only types that were found are cached, so a failed name is looked up again on
                // the next call.
                if(dlType!=null)tys[action] = dlType;
            }
            return dlType;
		}
        public static T get<T>(string action, Boolean IsDl)
        {
            // With IsDl set, every call for the same name returns the same object; without it,
            // each call builds a new one.
            if(IsDl){
				if(ies==null)
				{
					ies= new Hashtable();
				}
				if(ies.ContainsKey(action))
				{
					return (T)ies[action];
				}
			}
			Type dlType =_gettype(action);
			if (dlType != null)
            {
                object dlObject = Activator.CreateInstance(dlType);
                if (dlObject == null) throw new Exception("获取" + action + "失败");
                if(IsDl){
					object SyncObject=ies.SyncRoot;
					lock (SyncObject)
					{
						ies[action]=dlObject;
					}
				}
                return (T)dlObject;
            }
            throw new Exception("获取" + action + "失败");
        }

        

    }
  
}
