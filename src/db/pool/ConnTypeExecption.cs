/*
 * Exception whose default message reports an invalid ConnTypeEnum argument; custom messages
 * allowed.
 */
using System;

namespace SelveZa.db.pool
{
    public class ConnTypeExecption : Exception
    {
        public ConnTypeExecption() : base("无效的ConnTypeEnum类型参数") { }
        public ConnTypeExecption(string message)
            : base(message)
        {
        }
    }
}
