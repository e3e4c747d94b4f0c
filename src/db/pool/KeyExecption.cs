/*
 * Exception whose default message says one key object may request only one connection.
 */
using System;

namespace SelveZa.db.pool
{
    public class KeyExecption : Exception
    {

        public KeyExecption() : base("一个key对象只能申请一个连接") { }
        public KeyExecption(string message)
            : base(message)
        {
        }
    }
}
