// Stand-in for DevExpress.Utils.Serializing (DevExpress): the attribute that marks a property as part of a saved layout,
// and the property info that the layout reader hands to controllers.
using System;

namespace DevExpress.Utils.Serializing
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class XtraSerializablePropertyAttribute : Attribute
    {
        public XtraSerializablePropertyAttribute()
        {
        }

        public XtraSerializablePropertyAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}

namespace DevExpress.Utils.Serializing.Helpers
{
    public class XtraPropertyInfo
    {
        public XtraPropertyInfo(string name, Type propertyType, object value)
        {
            Name = name;
            PropertyType = propertyType;
            Value = value;
        }

        public string Name { get; }

        public Type PropertyType { get; }

        public object Value { get; }
    }
}
