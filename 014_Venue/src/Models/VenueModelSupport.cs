using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Foundation.Interfaces;

namespace Venue.Models
{
    /// <summary>
    /// Writes a chosen set of venue elements as a venue model XML fragment.
    /// </summary>
    public interface IExportToXml
    {
        void ExportToXml(IList<ISimpleVenueItem> elementList, XmlTextWriter w);
    }

    /// <summary>
    /// An element read from a venue file went to another place than the one it was saved at.
    /// </summary>
    public delegate void FromXmlMovedItemDelegate(IVenueItem item);

    /// <summary>
    /// How the number added to a name is written.
    /// </summary>
    public enum NameFormat
    {
        /// <summary>
        /// The number as it is: 1, 2, ... 10.
        /// </summary>
        Empty,
        /// <summary>
        /// At least one digit: 1, 2, ... 10.
        /// </summary>
        OneDigit
    }

    /// <summary>
    /// Makes a name that none of the existing names has, by adding the lowest free number to the root.
    /// </summary>
    public static class GenerateUniqueNameHelper
    {
        /// <param name="addNumberFirst">When false, the bare root is used while it is free.</param>
        /// <param name="separator">Put between root and number; null for none.</param>
        public static string GenerateUniqueName(IEnumerable<string> existingNames, string root, NameFormat nameFormat, bool addNumberFirst, string separator)
        {
            var taken = new HashSet<string>(existingNames.Where(n => n != null));
            if (!addNumberFirst && !taken.Contains(root))
                return root;

            var format = nameFormat == NameFormat.OneDigit ? "D1" : string.Empty;
            for (int i = 1; ; i++)
            {
                var name = root + (separator ?? string.Empty) + i.ToString(format);
                if (!taken.Contains(name))
                    return name;
            }
        }
    }
}
