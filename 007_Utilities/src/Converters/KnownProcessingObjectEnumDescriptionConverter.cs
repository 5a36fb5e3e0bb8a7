/*
 * Maps a collection of nullable KnownProcessingObjectTypes, or a single value, to description text
 * for display; ConvertBack only returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Foundation;
using Foundation.Interfaces;

namespace Utilities.Converters
{
    public class KnownProcessingObjectEnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, 
                                Type targetType, 
                                object parameter, 
                                System.Globalization.CultureInfo culture)
        {
            var processingObjects = value as ObservableCollection<KnownProcessingObjectTypes?>;
            if (processingObjects != null)
            {
                var output = new List<object>();

                // Each nullable element is boxed by the cast to Enum, so a null element arrives as
                // null and is shown as "Empty".
                foreach (Enum item in processingObjects)
                {
                    output.Add(GetDescriptionFromEnum(item));
                }

                return output;
            }
           
            // Any single value that is not an enum, including null and collections of other types,
            // also yields "Empty".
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

            return "Empty";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
