/*
 * Request handler that looks up a named resource through AssemblyLocator.GetRes and returns it as
 * a string, throwing when the lookup gives null. Its overrides report no data access object, no
 * right check and no login-user lookup for every method.
 */
using System;
using SelveZa.action;

namespace SelveZa.valdevel
{
    /*
        * 系统资源管理类 别名：res
        * yt_opt=loadstr&name=
        */
    public class ResManage:BaseAction 
    {
        public override DaoCreateType CtrateDaoType(string Method)
        {
            return DaoCreateType.No;
        }
        public override bool IsValidRight(string Method)
        {
            return false;
            
        }

        public override bool IsGetLoginUser(string Method)
        {
            return false;
        }

        public  static string GetStr(string name)
        {
            Object obj= AssemblyLocator.GetRes(name);
            if(obj==null)
            {
                throw new Exception("无效的资源！");
            }
            return obj.ToString();
        }
        public  string loadstr(string name)
        {
            return GetStr(name);
        }
    }
}
