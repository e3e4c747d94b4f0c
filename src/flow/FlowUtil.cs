/*
 * Resolves a configured value for flow field updates. The literal "{Now}" becomes the current
 * time, and {orgcode}, {orgname}, {userid} and {xname}, in any letter case, become the logged-in
 * user's fields. Anything else has its braces stripped and is looked up in Param, and the value is
 * returned unchanged when Param has no such key.
 */
using System;
using SelveZa.action;
using SelveZa.db;
using SelveZa.orm;


namespace SelveZa.flow
{
    public class FlowUtil
    {
        public static object getValue(Object v, YDict Param)
        {
            if (v == null) return null;
            else if (v.Equals("{Now}"))
            {
                return DateTime.Now;
            }
            else
            {
                LoginSys us = LoginAction.GetLogin();
                String var = null;
                // Without a login, the user placeholders fall through to the Param lookup.
                if (us != null)
                {
                    String vv = v.ToString().ToLower();
                    if (vv.Equals("{orgcode}"))
                    {
                        return us.OrgCode;
                    }
                    else if (vv.Equals("{orgname}"))
                    {
                        return us.OrgName;
                    }
                    else if (vv.Equals("{userid}"))
                    {
                        return us.UserID;
                    }
                    else if (vv.Equals("{xname}"))
                    {
                        return us.XName;
                    }
                }

                // Example: "{Amount}" looks up the key "Amount"; with no such key the original
                // "{Amount}" is returned.
                var = v.ToString().Replace("{", "").Replace("}", "");
                if (Param.ContainsKey(var))
                {
                    return Param.GetStr(var);
                }
                else
                    return v;
            }
        }
    }
}
