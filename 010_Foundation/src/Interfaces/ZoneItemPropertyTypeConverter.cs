/*
 * Maps each zone item property to the runtime type of its value. Stacked case labels fall through
 * to one shared return per type.
 */
using System;

namespace Foundation.Interfaces
{
    public class ZoneItemPropertyTypeConverter
    {
        public static Type GetPropertyType(ZoneItemProperties property)
        {
            switch (property)
            {
                case ZoneItemProperties.InputValue:
                case ZoneItemProperties.MinValuePercentage:
                case ZoneItemProperties.MaxValuePercentage:
                case ZoneItemProperties.MeterTimeout:
                    return typeof(int);
                case ZoneItemProperties.Behavior:
                case ZoneItemProperties.OffColor:
                case ZoneItemProperties.OnColor:
                case ZoneItemProperties.LabelColor:
                case ZoneItemProperties.OnTimeout:
                case ZoneItemProperties.OffTimeout:
                    // These report the base Enum type rather than a specific enum, so callers must
                    // work out the concrete enum themselves.
                    return typeof(Enum);
                case ZoneItemProperties.Inverse:
                case ZoneItemProperties.Momentary:
                case ZoneItemProperties.Enable:
                    return typeof(Boolean);
                // Any member not listed above, including members added to the enum later, falls
                // back to String.
                default:
                    return typeof(String);
            }
        }
    }
}
