/*
 * Exception whose default message reports a parameter range error; another constructor takes any
 * message.
 */
using System;

namespace SelveZa.db.pool
{
    public class ParameterBoundExecption : Exception
    {

        public ParameterBoundExecption() : base("参数范围错误") { }
        public ParameterBoundExecption(string message)
            : base(message)
        {
        }
    }
}
