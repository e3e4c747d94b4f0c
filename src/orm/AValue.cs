/*
 * Attribute holding a Name plus optional Text and Value strings; any number of them may be stacked
 * on one class, property or method.
 */
namespace SelveZa.orm
{
    using System;

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple=true)]
    public class AValue : Attribute
    {
        public string Name { get; set; }

        public string Text { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Text and Value stay null with this constructor.
        /// </summary>
        public AValue(string name)
        {
            this.Name = name;
        }

        public AValue(string name, string t, string v)
        {
            this.Name = name;
            this.Text = t;
            this.Value = v;
        }
    }
}
