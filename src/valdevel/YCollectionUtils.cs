using System;
using System.Collections;

namespace SelveZa.valdevel
{
    public static class YCollectionUtils
    {
        /// <summary>
        /// Creates an instance of the list type (e.g. List&lt;T&gt;), lets populateList fill it and returns it.
        /// </summary>
        public static object CreateAndPopulateList(Type listType, Action<IList> populateList)
        {
            IList list = (IList)Activator.CreateInstance(listType);
            populateList(list);
            return list;
        }
    }
}
