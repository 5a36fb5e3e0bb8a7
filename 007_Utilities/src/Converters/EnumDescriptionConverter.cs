/*
 * Turns an enum value, or a sequence of enum values, into display text using each value's
 * GetDescription extension, for one-way bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Foundation;

namespace Utilities.Converters
{
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, 
                                Type targetType, 
                                object parameter, 
                                System.Globalization.CultureInfo culture)
        {
            var ie = value as IEnumerable<Enum>;
            // A List<SomeEnum> is not an IEnumerable<Enum> because variance does not cover value
            // types, so any IEnumerable<T> whose T is an enum is found by reflection and boxed
            // through Cast<Enum>. A string is IEnumerable<char>, so it stays a single value.
            if (ie == null && value is System.Collections.IEnumerable && value.GetType().GetInterfaces().Any(
                    i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>) && i.GetGenericArguments()[0].IsEnum))
            {
                ie = ((System.Collections.IEnumerable)value).Cast<Enum>();
            }
            if (ie != null)
            {
                var output = new List<object>();

                foreach (var inenum in ie)
                {
                    output.Add(GetDescriptionFromEnum(inenum));
                }

                return output;
            }

            // A value that is not an enum falls back to ToString, and null gives an empty string.
            return GetDescriptionFromEnum(value);
        }

        private static object GetDescriptionFromEnum(object value)
        {
            Enum myEnum = value as Enum;
            if (myEnum != null)
            {
                var description = myEnum.GetDescription();
                return description;
            }
            if (value != null)
            {
                return value.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Converting back is not supported and only yields an empty string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
