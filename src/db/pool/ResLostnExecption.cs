/*
 * Exception whose default message says the connection resource has become invalid; custom message
 * optional.
 */
using System;

namespace SelveZa.db.pool
{
    public class ResLostnExecption : Exception
    {
        public ResLostnExecption() : base("连接资源已经失效。") { }
        public ResLostnExecption(string message)
            : base(message)
        {
        }
    }
}
