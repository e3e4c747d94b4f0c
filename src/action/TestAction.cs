/*
 * Provides a minimal action whose only method returns the constant 1, with IsValidRight returning
 * false for every method.
 */
using SelveZa.log;
using SelveZa.util;
using SelveZa.orm;

namespace SelveZa.action
{
    public class TestAction : BaseAction
    {
        public override bool IsValidRight(string Method)
        {

            return false;
        }

        public int Test()
        {
            return 1;
        }

        
    }
}
