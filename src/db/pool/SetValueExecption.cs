/*
 * Exception whose default message says properties cannot be assigned in the pool's current state.
 */
using System;

namespace SelveZa.db.pool
{
    public class SetValueExecption : Exception
    {
        public SetValueExecption() : base("当前连接池状态不可以对属性赋值") { }
        public SetValueExecption(string message)
            : base(message)
        {
        }
    }
}
