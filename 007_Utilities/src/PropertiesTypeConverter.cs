using System;
using System.ComponentModel;
using System.Linq;
using TELTANEX.VALRIBEX.Controls;

namespace Utilities
{
    /// <summary>
    /// Lets the designer's property grid expand an object and lists its properties in the order
    /// their <see cref="PropertyOrderAttribute"/> gives; unordered properties follow by name.
    /// </summary>
    public class PropertiesTypeConverter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
            string[] order = properties.Cast<PropertyDescriptor>()
                .OrderBy(p =>
                {
                    var attr = (PropertyOrderAttribute)p.Attributes[typeof(PropertyOrderAttribute)];
                    return attr != null ? attr.Order : int.MaxValue;
                })
                .ThenBy(p => p.Name, StringComparer.Ordinal)
                .Select(p => p.Name)
                .ToArray();
            return properties.Sort(order);
        }
    }
}
