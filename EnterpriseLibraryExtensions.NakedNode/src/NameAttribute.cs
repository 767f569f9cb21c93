/*
 * An attribute for classes and properties that holds one name string, set in the constructor and
 * only read afterwards.
 */
using System;

namespace EnterpriseLibraryExtensions.NakedNode
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class NameAttribute : Attribute
    {
        readonly string _name;

        public NameAttribute(string name)
        {
            _name = name;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
    }
}
