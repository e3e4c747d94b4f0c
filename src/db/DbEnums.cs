namespace SelveZa.db
{
    /// <summary>
    /// 缓存级别 (OTable.CacheLevel)：不缓存、相对缓存、绝对缓存
    /// </summary>
    public enum CacheLevel
    {
        No,
        XD,
        JD
    }

    /// <summary>
    /// 数据库类型 (IDataBase.DbType)
    /// </summary>
    public enum DabaType
    {
        Mssql,
        Access,
        Oracle,
        Mysql,
        Sqlite,
        Db2
    }

    /// <summary>
    /// 输入控件类型 (OField.IType)；名称写入 OField.InputType，与 ValdevelManager 的控件目录对应
    /// </summary>
    public enum FiledInputType
    {
        No,
        ID,
        Hidden,
        TextBox,
        TextArea,
        IntInput,
        FloatInput,
        SelectComBox,
        Open,
        ISNO,
        Radio,
        Checkbox,
        NCheckbox,
        UpImage,
        ImageBox,
        Date,
        DateTime,
        NDateTime,
        Time,
        Year,
        YearMonth,
        FTextBox,
        GridSelect,
        TreeSelect,
        MapSelect
    }

    /// <summary>
    /// 数据来源 (OField.Gdt)：Dao 数据库列（有 DataSource 时为子列表），Link 关联表的列，NoDB 不存储
    /// </summary>
    public enum GetDataType
    {
        Dao = 0,
        Link,
        NoDB
    }

    /// <summary>
    /// 对象权限控制级别 (OTable.Level)
    /// </summary>
    public enum OrmLevel
    {
        No,
        Sys,
        Pt,
        Org,
        PtAndOrg,
        User
    }

    /// <summary>
    /// 查询库同步的操作类型 (QQueryManager.Save)
    /// </summary>
    public enum QQueryType
    {
        Add,
        Update,
        Delete
    }

    /// <summary>
    /// 保存方式 (JsDao.save)
    /// </summary>
    public enum SaveType
    {
        Add,
        Update,
        Save
    }

    /// <summary>
    /// 字段验证类型 (OField.ValidType)，与设计器列表一致
    /// </summary>
    public enum ValidType
    {
        No,
        Zm,
        ZmNum,
        Email,
        Mob,
        Tel,
        QQ,
        Post,
        Sfz,
        Url,
        IP,
        UserName,
        PassWord,
        Reg
    }

    /// <summary>
    /// 存储过程参数类型。Oracle 适配器把 Data/Object 以外的值直接用作参数长度 (par.Size)。
    /// </summary>
    public enum YtDbType
    {
        /// <summary>结果集（游标）</summary>
        Data = 1,
        /// <summary>由驱动推断类型</summary>
        Object = 2,
        /// <summary>返回表的占位，不作为参数发送</summary>
        Return = 3,
        /// <summary>字符串，长度 4000</summary>
        String = 4000,
        /// <summary>二进制大对象</summary>
        Image = int.MaxValue
    }
}
