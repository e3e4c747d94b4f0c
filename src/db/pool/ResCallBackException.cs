/*
 * Exception whose default message says connection pool resources were not all reclaimed; another
 * constructor accepts a custom message.
 */
using System;

namespace SelveZa.db.pool
{
    /// <summary>
    /// 资源未全部回收
    /// </summary>
    public class ResCallBackException : Exception
    {
        public ResCallBackException() : base("连接池资源未全部回收") { }
        public ResCallBackException(string message)
            : base(message)
        {
        }
    }
}
