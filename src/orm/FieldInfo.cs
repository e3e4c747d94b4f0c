using System.Reflection;

namespace SelveZa.orm
{
    /// <summary>
    /// 旧 ORM 实体一个属性的映射信息（由 TabObjFactory 填写）
    /// </summary>
    public class FieldInfo
    {
        /// <summary>数据库字段名</summary>
        public string FieldName { get; set; }

        /// <summary>显示名</summary>
        public string Name { get; set; }

        public bool IsKey { get; set; }

        /// <summary>查询时是否列出</summary>
        public bool IsDisPlay { get; set; }

        public AField Field { get; set; }

        public PropertyInfo Property { get; set; }
    }
}
