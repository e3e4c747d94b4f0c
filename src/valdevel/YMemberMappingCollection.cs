/*
 * Ordered collection of member mappings for one type, keyed by MappingName. It also carries the
 * table-level settings that ObjectManager.CreateMemberMappings fills in: keys, non-repeatable
 * fields, joins, child sources, script bindings and page control names. GetKeyValue reads the key
 * members from an instance, and AddMapping decides what happens when two mappings share a name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelveZa.util;
using SelveZa.db;
using SelveZa.action;

namespace SelveZa.valdevel
{
    public class YMemberMappingCollection: System.Collections.ObjectModel.KeyedCollection<string, YMemberMapping>
    {
        public string[] Keys;
        public string[] Repeats;
        public string RepeatsAlert;
        public OTable Att { get; set; }
        public string TableName{ get; set; }
        public Type BaseType { get; set; }
        public string OtherCols { get; set; }
        public string OtherWhere { get; set; }
        /// <summary>
        /// 子数据源
        /// </summary>
        public Dictionary<string, ChildDataConfig> Childs;
        /// <summary>
        /// 对应javascript 绑定绑定
        /// </summary>
        public string JsBds;
        /// <summary>
        /// 包含的页面控件们
        /// </summary>
        public string[] HdmNames { get; set; }
        /// <summary>
        /// 是否有搜索关键字
        /// </summary>
        public bool ExitsKeyWord { get; set; }
        /// <summary>
        /// KeyedCollection.Add throws on a duplicate key, so AddMapping checks first.
        /// </summary>
        protected override string GetKeyForItem(YMemberMapping item)
        {
            return item.MappingName;
        }
        /// <summary>
        /// 获得他的关键字值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public object GetKeyValue(object obj)
        {
            // One key returns that member's value, and several return an object[] in Keys order.
            // Null Keys gives null, and a key name with no mapping throws KeyNotFoundException.
            if (Keys != null)
            {
                if (Keys.Length == 1)
                {
                    return YReflectionUtils.GetMemberValue(this[Keys[0]].Member,obj);
                }
                else
                {
                    object[] rt=new object[Keys.Length];
                    for (int i = 0; i < Keys.Length; i++)
                    {
                        rt[i] = YReflectionUtils.GetMemberValue(this[Keys[i]].Member, obj);
                    }
                    return rt;
                }
            }
            else return null;
        }
        public void AddMapping(YMemberMapping memberMapping)
        {
            // An ignored newcomer is dropped and the existing mapping kept. A non-ignored existing
            // mapping makes this throw. An ignored existing mapping is replaced, and the newcomer
            // moves to the end of the order.
            if (Contains(memberMapping.MappingName))
            {
                // don't overwrite existing member mapping unless it is newly created
                if (memberMapping.Ignored)
                    return;

                YMemberMapping existingPropertyMapping = this[memberMapping.MappingName];
                if (!existingPropertyMapping.Ignored)
                    throw new Exception(StringUtil.FormatWith("A member with the name '{0}' already exists on {1}. Use the JsonPropertyAttribute to specify another name.", CultureInfo.InvariantCulture, memberMapping.MappingName, memberMapping.Member.DeclaringType));
                Remove(existingPropertyMapping);
            }

            Add(memberMapping);
        }
    }
}
