/*
 * Reads display metadata attached to enum members as attributes fetched through
 * Foundation.General.GetEnumAttribute, with a fallback for each member that has none.
 */
using System;
using System.ComponentModel;
using Foundation;

namespace Utilities
{
    public static class EnumHelpers
    {
        /// <summary>
        /// Get the description for a given enum
        /// </summary>
        /// <param name="value">Enum to get description</param>
        /// <returns>String</returns>
        public static string GetDescription(this Enum value)
        {
            var attribute = Foundation.General.GetEnumAttribute<DescriptionAttribute>(value);
            
            if (attribute == null)
            {
                // Without a Description the member name is used, so a member Red shows as "Red";
                // GetCategory falls back the same way.
                return value.ToString();
            }

            return attribute.Description;
        }

        public static string GetCategory(this Enum value)
        {
            var attribute = Foundation.General.GetEnumAttribute<CategoryAttribute>(value);

            if (attribute == null)
            {
                return value.ToString();
            }

            return attribute.Category;
        }

        public static string GetIconPath(this Enum value)
        {
            var attribute = Foundation.General.GetEnumAttribute<IconAttribute>(value);

            if (attribute == null)
            {
                // Unlike the text lookups, a missing icon gives null, so callers must check before
                // loading a path.
                return null;
            }

            return attribute.IconPath;
        }

        /// <summary>
        /// This is not an extension method. Members without a Browsable attribute count as
        /// browsable, the same rule BrowsableEnumConverter applies.
        /// </summary>
        public static bool GetBrowsable(Enum value)
        {
            var attribute = Foundation.General.GetEnumAttribute<BrowsableAttribute>(value);
            return attribute == null || attribute.Browsable;
        }
    }
}
