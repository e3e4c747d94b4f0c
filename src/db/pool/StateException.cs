/*
 * Exception whose default message reports a service state error; custom message optional.
 */
using System;

namespace SelveZa.db.pool
{
    public class StateException : Exception
    {
        public StateException() : base("服务状态错误") { }
        public StateException(string message)
            : base(message)
        {
        }
    }
}
