/*
 * Carries a cache lookup result: the action key, the MD5 request key, and the cached string, which
 * is null on a miss.
 */
using System;

namespace SelveZa.valdevel
{
    public class ActionData
    {
        public String key
        {
            get;
            set;
        }

        public String md5
        {
            get;
            set;
        }

        public String data
        {
            get;
            set;
        }

        public int gqm
        {
            get;
            set;
        }
    }
}
