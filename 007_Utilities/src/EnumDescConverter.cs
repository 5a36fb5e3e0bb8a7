/*
 * Lets a type converter, such as the one a property grid uses, show enum members by their
 * description text and read that text back. ConvertTo finds the member's field and takes its
 * description. ConvertFrom checks the public static fields for matching text and otherwise parses
 * the text as a member name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Utilities
{
    /// <summary>
    /// Converts an enum to and from the text of its members' <see cref="DescriptionAttribute"/>;
    /// a member without one is shown, and read, by its name.
    /// </summary>
    public class EnumDescConverter : EnumConverter
    {
        private readonly Type _enumType;

        public EnumDescConverter(Type type)
            : base(type)
        {
            _enumType = type;
        }

        private static string GetDescription(FieldInfo field)
        {
            var attr = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr != null ? attr.Description : field.Name;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Enum && (destinationType == typeof(string) || destinationType == _enumType))
            {
                // Enum.GetName gives null for a value that names no member, and the empty name
                // then finds no field, so such a value falls back to its own ToString.
                FieldInfo field = _enumType.GetField(Enum.GetName(_enumType, value) ?? string.Empty);
                return field != null ? GetDescription(field) : value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // Enum members are the public static fields, so this scan skips the instance field
                // holding the value. When two members share a description, the first one found
                // wins.
                foreach (FieldInfo field in _enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (GetDescription(field) == text)
                        return field.GetValue(null);
                }
                // Reached only when no description matched. The name is matched ignoring case, so
                // "red" reads as Red. Text that is neither a description nor a member name makes
                // Enum.Parse throw.
                return Enum.Parse(_enumType, text, true);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
