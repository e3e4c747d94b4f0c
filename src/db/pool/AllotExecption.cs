/*
 * Exception whose default message says a connection resource cannot be allocated.
 */
using System;

namespace SelveZa.db.pool
{
    public class AllotExecption : Exception
    {
        public AllotExecption() : base("连接资源不可以被分配。") { }
        public AllotExecption(string message)
            : base(message)
        {
        }
    }
}
