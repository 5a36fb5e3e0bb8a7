/*
 * Turns a DeviceOrderProperty into a one-line property-grid summary. An empty device list shows
 * "None Assigned". Otherwise it shows the first device's FormattedName and the count, so three
 * devices headed by "A" give "A (Count : 3)". Other values fall back to ToString(), and null gives
 * an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Utilities;
using Foundation;

namespace TELTANEX.VALRIBEX.Controls
{
    public class NameAndAddressCollectionTypeConverter
        : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A DeviceOrderProperty whose Devices is null is not summarised here. It takes the
            // value.ToString() branch below.
            var deviceOrderCollection = value is XType.DeviceOrderProperty ? ((XType.DeviceOrderProperty)value).Devices : null;
            if (deviceOrderCollection != null)
            {
                if (deviceOrderCollection.Count == 0)
                {
                    return "None Assigned";
                }
                else
                {
                    // Only the first entry is named; this is the topmost device in the order.
                    return String.Format("{0} (Count : {1})", deviceOrderCollection[0].FormattedName, 
                                                              deviceOrderCollection.Count);
                }
            }
            else if (value != null)
            {
                return value.ToString();
            }
            else
            {
                return String.Empty;
            }
        }
    }
}
