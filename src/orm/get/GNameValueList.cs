/*
 * Reads name/value pairs through IGetValue; a name counts as present only when its value is
 * non-null, get returns null for a missing name and comma-joins repeated values, and next always
 * returns false.
 */
namespace SelveZa.orm.@get
{
    using System;
    using System.Collections.Specialized;

    /**
     * 
     * <strong>请求参数封装类</strong>
     */
    public class GNameValueList : IGetValue
    {

        private NameValueCollection list;

		public GNameValueList(NameValueCollection list)
        {
            this.list = list;
        }

        public bool Contains(string str)
        {
            return list[str] != null;
        }


        public Object get(string str)
        {

            return list[str];
        }

        public bool next()
        {

            return false;

        }


    }
}
