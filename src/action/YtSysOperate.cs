using SelveZa.orm;

namespace SelveZa.action
{
    /// <summary>
    /// 配置的操作（旧 ORM 实体），按 name 查找，Url 为其操作地址（见 OpUrl）
    /// </summary>
    [ATable("YtSysOperate", Key = "Id")]
    public class YtSysOperate
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }
    }
}
