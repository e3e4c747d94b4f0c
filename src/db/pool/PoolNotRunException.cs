/*
 * Exception whose default message says the service has not started; custom message optional.
 */
using System;

namespace SelveZa.db.pool
{
    public class PoolNotRunException : Exception
    {
        public PoolNotRunException() : base("服务未启动") { }
        public PoolNotRunException(string message)
            : base(message)
        {
        }
    }
}
