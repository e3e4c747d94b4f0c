/*
 * A plug-in action whose Boot raises a static count shared by every instance, which Boots reads
 * back; Echo joins its arguments and Fail always throws.
 */
using System;
using SelveZa.action;

namespace PlugProbe
{
    /// <summary>An action class from a plug-in dll in bin/.</summary>
    public class PlugAction : BaseAction
    {
        static int boots;
        public override bool IsValidRight(string Method) { return false; }
        public int Boot() { return ++boots; }
        public int Boots() { return boots; }
        public string Echo(string a, string b) { return "echo " + a + b; }
        public string Fail() { throw new Exception("plug-in failed"); }
    }
}
