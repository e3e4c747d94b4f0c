/*
 * Dx ignores all four of its arguments and always returns an empty string.
 */
using System;

namespace SelveZa.events
{
    public class SendMsg : SelveZa.action.BaseAction
    {
        public String Dx(Int32 Type, String Temp, Int32 UserId, String Rights)
        {
            return "";
        }
    }
}
