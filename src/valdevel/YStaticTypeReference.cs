/*
 * Immutable wrapper around one Type, set in the constructor and exposed through the Type property.
 */
using System;

namespace SelveZa.valdevel
{
    public sealed class YStaticTypeReference
    {
        private readonly Type type;
        public YStaticTypeReference(Type type)
        {
            this.type = type;
        }
        public Type Type
        {
            get { return type; }
        }
    }
}
