using System;

namespace SelveZa.orm
{
    /// <summary>
    /// 旧 ORM（AField）实体的表映射。未标注时 TabObjFactory 以类名为表名。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ATable : Attribute
    {
        public ATable(string table)
        {
            Table = table;
        }

        /// <summary>表名</summary>
        public string Table { get; set; }

        /// <summary>主键字段名（与属性字段名区分大小写比较），默认 "id"，同 TableDao</summary>
        public string Key { get; set; } = "id";

        /// <summary>主键自增：插入后把新 id 写回第一个字段，默认 true，同 TableDao</summary>
        public bool IsAdd { get; set; } = true;
    }
}
