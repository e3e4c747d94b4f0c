/*
 * Resolves a type name through AssemblyLocator; NewObject creates an instance with the type's
 * parameterless constructor and returns null when the name is unknown.
 */
using System;
using SelveZa.valdevel;

namespace SelveZa.action
{
    /// <summary>
    /// 按名称取类型/创建对象（类型由 AssemblyLocator 解析）
    /// </summary>
    public static class TypeFactory
    {
        public static Type GetType(string name)
        {
            return AssemblyLocator.GetType(name);
        }

        /// <summary>
        /// 创建对象，未知类型返回 null
        /// </summary>
        public static object NewObject(string name)
        {
            Type t = GetType(name);
            return t == null ? null : Activator.CreateInstance(t);
        }
    }
}
