/*
 * Flags a request dictionary from its class and operation name. Valid joins ClassName and, when
 * present, YtOpt with a '.', e.g. "SelveZa.valdevel.ResManage" and "loadstr". When the joined name
 * is in NoCreatDao, No_CreatDao is set to 1; when it is in NoChangeDataOut, yt_outhtml is set to
 * 1. The static constructor fills both tables with the single loadstr entry, and a request without
 * ClassName is left untouched.
 */
using System.Collections.Generic;
using SelveZa.util;

namespace SelveZa.valdevel
{
    /// <summary>
    /// 参数校验功能
    /// </summary>
    public class ParamValid
    {
        //不需要打开Dao
        static readonly Dictionary<string, bool> NoCreatDao = new Dictionary<string, bool>();
        //不需要改变输出

        static readonly Dictionary<string, bool> NoChangeDataOut = new Dictionary<string, bool>();
        static ParamValid()
        {
            NoCreatDao["SelveZa.valdevel.ResManage.loadstr"] = true;
            NoChangeDataOut["SelveZa.valdevel.ResManage.loadstr"] = true;
        }
        public static void RepBadStr(Dictionary<string, object> Param)
        {
        }
        /// <summary>
        /// 根据特殊的请求特殊的处理
        /// [为类与方法建议属性设置]
        /// </summary>
        public static void Valid(Dictionary<string, object> Param)
        {
            string paramVals = "";
            if (Param.ContainsKey("ClassName"))
			{
                paramVals = Param["ClassName"].ToString();
                if (Param.ContainsKey("YtOpt"))
                {
                    paramVals += ("." + Param["YtOpt"]);
                }
                if (NoCreatDao.ContainsKey(paramVals))
                {
                    Param["No_CreatDao"] = 1;
                }
                if (NoChangeDataOut.ContainsKey(paramVals))
                {
                    Param["yt_outhtml"] = 1;
                }
            }
            
        }
    }
}
