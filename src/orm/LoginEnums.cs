namespace SelveZa.orm
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum LoginLevel
    {
        /// <summary>用户名密码</summary>
        Pwd = 0,
        /// <summary>外部接口</summary>
        Api,
        /// <summary>客户端标识 + IP 免密</summary>
        CIp,
        /// <summary>会话ID</summary>
        Sid
    }

    /// <summary>
    /// 登录用户所属机构类型
    /// </summary>
    public enum SysOrgType
    {
        /// <summary>超级机构（UserID 为 0）</summary>
        CJ,
        /// <summary>平台（Deptype 4）</summary>
        PT,
        /// <summary>管理机构（Deptype 1）</summary>
        GL,
        /// <summary>一般机构（Deptype 2、3）</summary>
        YB
    }
}
