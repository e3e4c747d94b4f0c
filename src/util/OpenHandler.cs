/*
 * Three RegCustomHandler slots, Show, Run and End, null until assigned.
 */
using SelveZa.exec;

namespace SelveZa.util
{
    public class OpenHandler
    {
        public RegCustomHandler Show=null;
        public RegCustomHandler Run = null;
       public RegCustomHandler End =null;
    }
}
