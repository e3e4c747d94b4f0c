/*
 * Exception whose default message says the reference count is already zero; custom message
 * optional.
 */
using System;

namespace SelveZa.db.pool
{
    public class RepeatIsZeroExecption : Exception
    {
        public RepeatIsZeroExecption() : base("引用记数已经为0。") { }
        public RepeatIsZeroExecption(string message)
            : base(message)
        {
        }
    }
}
