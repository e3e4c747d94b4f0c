// Stand-in for Microsoft.JScript.JSObject (the .NET Framework's JScript expando object), not the
// vendor's code: Mono ships no Microsoft.JScript and no registry serves it. It keeps what JsDao and
// JsonTool use: a name-to-value bag whose entries GetFields lists as fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Microsoft.JScript
{
    /// <summary>
    /// JScript object: named values, listed as fields in the order they were first set.
    /// </summary>
    public class JSObject
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The named value; null when the name was never set.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object v;
                return values.TryGetValue(name, out v) ? v : null;
            }
            set
            {
                if (!values.ContainsKey(name))
                    names.Add(name);
                values[name] = value;
            }
        }

        /// <summary>
        /// One field per entry; as with JScript's expando fields, all entries are returned whatever the flags.
        /// </summary>
        public FieldInfo[] GetFields(BindingFlags bindingAttr)
        {
            return names.Select(n => (FieldInfo)new JSField(n)).ToArray();
        }

        /// <summary>
        /// An entry of a JSObject seen as a public field of type object.
        /// </summary>
        private sealed class JSField : FieldInfo
        {
            private readonly string name;

            public JSField(string name)
            {
                this.name = name;
            }

            public override string Name { get { return name; } }
            public override Type FieldType { get { return typeof(object); } }
            public override FieldAttributes Attributes { get { return FieldAttributes.Public; } }
            public override Type DeclaringType { get { return typeof(JSObject); } }
            public override Type ReflectedType { get { return typeof(JSObject); } }

            /// <summary>
            /// An entry has no runtime field behind it.
            /// </summary>
            public override RuntimeFieldHandle FieldHandle
            {
                get { throw new NotSupportedException("a JSObject entry has no runtime field handle"); }
            }

            public override object GetValue(object obj)
            {
                return ((JSObject)obj)[name];
            }

            public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, CultureInfo culture)
            {
                ((JSObject)obj)[name] = value;
            }

            public override object[] GetCustomAttributes(bool inherit) { return new object[0]; }
            public override object[] GetCustomAttributes(Type attributeType, bool inherit) { return (object[])Array.CreateInstance(attributeType, 0); }
            public override bool IsDefined(Type attributeType, bool inherit) { return false; }
        }
    }
}
