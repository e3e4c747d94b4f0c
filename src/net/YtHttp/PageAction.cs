/*
 * Server page that runs a requested action and writes its result as JSON. It reads and validates
 * the request parameters, then returns a cached reply for the class and method when one exists.
 * Otherwise EveAction runs the action, and the result goes into an RBaseMsg with code 0, or code
 * -1 and the error message when anything throws. Flags the action leaves in its parameters can
 * suppress the output or send plain text. A successful JSON reply is stored in the cache whenever
 * a cache entry was found.
 */
using System;
using System.Collections.Generic;

using SelveZa.action;
using SelveZa.db;
using SelveZa.util;
using SelveZa.valdevel;

namespace SelveZa.net.YtHttp
{
    public class PageAction : YPage
    {
        public override void Load_Page()
        {
            bool directout = "1".Equals(Get("yt_directout"));
            RBaseMsg msg = new RBaseMsg();
            ActionData cache = null;
            try
            {
                EveAction exe = new EveAction();

                String hErro = "";
                Object result = null;

                String DB_Conn = Get("DB_Conn");
                if (string.IsNullOrEmpty(DB_Conn))
                {
                    DB_Conn = "DbDefault";
                }
                Object[] values = new Object[] { };

                Dictionary<string, Object> hsa = GetAllParam();
                ParamValid.Valid(hsa);
                // Class and method split as EveAction splits them when YtOpt is not given.
                string cname = Get("ClassName") + "", copt = Get("YtOpt");
                if (string.IsNullOrEmpty(copt) && cname.Contains("."))
                {
                    copt = cname.Substring(cname.LastIndexOf('.') + 1);
                    cname = cname.Substring(0, cname.LastIndexOf('.'));
                }
                // An entry with data is served as it stands; an entry without data is kept so that
                // the fresh reply can be stored under its md5 and key at the end.
                cache = ActionCacheManager.getActionGet(cname, copt, Request);
                if (cache != null && cache.data != null)
                {
                    Write(cache.data);
                    return;
                }

                string username = Get("username");
                string userpwd = Get("userpwd");
                string pagemethod = Get("YtOpt");
                hsa["DB_Conn"] = DB_Conn;
                result = exe.Exe(hsa, username, userpwd, pagemethod, values, out hErro);
                // A null result leaves code null, so JSON still goes out, but the direct output
                // and caching, which both require code 0, do not apply.
                if (result != null)
                {
                    msg.code = "0";
                    msg.data = result;
                    msg.msg = "";
                }
                BaseAction action = exe.getAction();
                // The action wrote its own output (an image, or a reply passed on as it is).
                if (action.Param.ContainsKey("Yt_No_Out")) return;
                if (action.Param.ContainsKey("yt_outhtml"))
                {
                    Write(result + "");
                    return;
                }
                if (action.Param.ContainsKey("Page_DataCount"))
                {
                    // int.Parse throws on non-numeric text, and the catch turns that into code -1.
                    msg.count = int.Parse(action.Param["Page_DataCount"].ToString());
                }
            }
            catch (Exception Error)
            {
                msg.code = "-1";
                msg.msg = Error.Message;
                msg.data = null;
                Log(Error.Message);
            }
            string outs = JsonHelper.SerializeObject(directout && "0".Equals(msg.code) ? msg.data : msg);
            Write(outs);
            if (cache != null && "0".Equals(msg.code)) ActionCacheManager.add(cache.md5, cache.key, outs);
        }
    }
}
