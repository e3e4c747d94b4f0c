/*
 * Exception whose default message says the service is running or not fully stopped.
 */
using System;

namespace SelveZa.db.pool
{
    public class PoolNotStopException : Exception
    {

        public PoolNotStopException() : base("服务已经运行或者未完全结束") { }
        public PoolNotStopException(string message)
            : base(message)
        {
        }
    }
}
