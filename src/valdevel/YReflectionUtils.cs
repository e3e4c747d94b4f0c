using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelveZa.valdevel
{
    /// <summary>
    /// Reflection helpers over fields and properties, used by the ORM mapping.
    /// </summary>
    public static class YReflectionUtils
    {
        /// <summary>
        /// Fields can always be read; properties need a getter.
        /// </summary>
        public static bool CanReadMemberValue(MemberInfo m)
        {
            PropertyInfo p = m as PropertyInfo;
            return p != null ? p.CanRead : m is FieldInfo;
        }

        /// <summary>
        /// Fields unless readonly or const; properties need a setter.
        /// </summary>
        public static bool CanSetMemberValue(MemberInfo m)
        {
            PropertyInfo p = m as PropertyInfo;
            if (p != null) return p.CanWrite;
            FieldInfo f = m as FieldInfo;
            return f != null && !f.IsInitOnly && !f.IsLiteral;
        }

        /// <summary>
        /// The first attribute of type T on p, or null.
        /// </summary>
        public static T GetAttribute<T>(ICustomAttributeProvider p, bool inherit) where T : Attribute
        {
            object[] ats = p.GetCustomAttributes(typeof(T), inherit);
            return ats.Length > 0 ? (T)ats[0] : null;
        }

        /// <summary>
        /// Fields and non-indexed properties of t; a member hidden by a derived one of the same
        /// name ("new") is left out.
        /// </summary>
        public static List<MemberInfo> GetFieldsAndProperties(Type t, BindingFlags flags)
        {
            List<MemberInfo> rt = new List<MemberInfo>();
            HashSet<string> names = new HashSet<string>();
            foreach (MemberInfo m in t.GetMembers(flags))
            {
                bool use = m is FieldInfo || (m is PropertyInfo && ((PropertyInfo)m).GetIndexParameters().Length == 0);
                if (use && names.Add(m.Name)) rt.Add(m);
            }
            return rt;
        }

        public static object GetMemberValue(MemberInfo m, object target)
        {
            PropertyInfo p = m as PropertyInfo;
            return p != null ? p.GetValue(target, null) : ((FieldInfo)m).GetValue(target);
        }

        /// <summary>
        /// value must already have the member's type; null sets a value-type member to its default.
        /// </summary>
        public static void SetMemberValue(MemberInfo m, object target, object value)
        {
            PropertyInfo p = m as PropertyInfo;
            if (p != null) p.SetValue(target, value, null);
            else ((FieldInfo)m).SetValue(target, value);
        }

        /// <summary>
        /// Element type of an array or of a generic collection (IEnumerable&lt;T&gt;).
        /// </summary>
        public static Type GetListItemType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            List<Type> ts = new List<Type>(t.GetInterfaces());
            ts.Insert(0, t);
            foreach (Type i in ts)
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    return i.GetGenericArguments()[0];
            }
            throw new Exception("类型【" + t.FullName + "】不是泛型集合！");
        }
    }
}
