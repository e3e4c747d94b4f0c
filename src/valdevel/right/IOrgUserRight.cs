using System.Collections.Generic;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.valdevel.orm;

namespace SelveZa.valdevel.right
{
    /// <summary>
    /// Login and permission provider; RightManager.getOauth creates the class named by platform
    /// parameter 1000 (SelveZa.valdevel.BaseOrgUserRight by default).
    /// </summary>
    public interface IOrgUserRight
    {
        LoginSys Login(OrmDao orm, string username, string password, string othercode);
        List<VRight> getAllRight(int sid);
        List<VRole> getCurrOrgRole(LoginSys User);
        List<VRight> getCurrUserRight(LoginSys User);
        List<VRole> getCurrUserRole(LoginSys User);
        List<SysParam> getOParam(string oorgcode, string name);
        bool isUseImgValid();
    }
}
