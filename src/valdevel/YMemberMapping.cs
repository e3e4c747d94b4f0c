using System;
using System.Reflection;
using SelveZa.db;

namespace SelveZa.valdevel
{
    /// <summary>
    /// Mapping of one public field or property of an ORM class (see ObjectManager.CreateMemberMappings).
    /// </summary>
    public class YMemberMapping
    {
        /// <summary>
        /// tableMappingName (TableName_member) and hasSubData are not kept; a member that can be
        /// neither read nor written is marked Ignored.
        /// </summary>
        public YMemberMapping(string mappingName, string tableMappingName, OField att, MemberInfo member, bool hasSubData, bool readable, bool writable)
        {
            MappingName = mappingName;
            // Members without OField get the attribute's defaults, so Att is never null.
            Att = att ?? new OField();
            Member = member;
            ValueType = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
            Ignored = !readable && !writable;
        }

        /// <summary>
        /// OField.PropertyName, else the member's own name; the key in YMemberMappingCollection.
        /// </summary>
        public string MappingName { get; set; }

        public MemberInfo Member { get; set; }

        public OField Att { get; set; }

        /// <summary>
        /// Type of the field or property.
        /// </summary>
        public Type ValueType { get; set; }

        /// <summary>
        /// An ignored mapping gives way to another one of the same name (YMemberMappingCollection.AddMapping).
        /// </summary>
        public bool Ignored { get; set; }
    }
}
