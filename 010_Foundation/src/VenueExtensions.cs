/*
 * Small helpers for the venue view: text search over device view models, an ancestor check by key,
 * bounding boxes around groups of venue objects, and measuring rendered text. The search helpers
 * are culture-aware substring tests, and the two bounding-box methods share one NaN clean-up step
 * before building the Rect.
 */
using PMComponents;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Foundation.Interfaces;

namespace Foundation
{
    public static class VenueExtensions
    {
        #region match text

        /// <summary>
        /// A substring test under the current culture that ignores case unless matchCase is set; an
        /// empty target matches any string because IndexOf returns 0 for it.
        /// </summary>
        public static bool Match(this string source, string target, bool matchCase)
        {
            StringComparison comparison = matchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

            int loc = -1;

            loc = source.IndexOf(target, comparison);

            return loc >= 0;
        }

        /// <summary>
        /// The text without its last occurrence of value when the text ends with it (compared as
        /// comparison says); otherwise the text as it is.
        /// </summary>
        public static string RemoveLast(this string source, string value, StringComparison comparison)
        {
            if (source == null || string.IsNullOrEmpty(value) || !source.EndsWith(value, comparison))
                return source;
            // Example: "Gain.old" with ".old" gives "Gain"; with ".new" the text comes back
            // unchanged.
            return source.Substring(0, source.Length - value.Length);
        }

        public static bool IsNonNull(this IEnumerable<IVenueItem> items)
        {
            return items != null;
        }

        public static bool IsNull(this object value)
        {
            return value == null;
        }

        public static bool IsNotNull(this object value)
        {
            return value != null;
        }

        /// <summary>
        /// Only IDeviceViewModel items are searched: the model's address as text is tried first,
        /// then the name, so a search for "12" matches an address whose text is "112".
        /// </summary>
        public static bool SearchDeviceWithText(this ISurfaceObject item, string searchTerm, bool matchCase)
        {
            bool found = false;

            var itemAsVenue = item as IDeviceViewModel;
            if (itemAsVenue != null)
            {
                var addressable = itemAsVenue.Model as IAddressableDevice;
                if (addressable != null && Match(addressable.Address.ToString(), searchTerm, matchCase))
                {
                    found = true;
                }
                else if (itemAsVenue.Name != null && Match(itemAsVenue.Name, searchTerm, matchCase))
                {
                    found = true;
                }
            }

            return found;
        }

        #endregion

        /// <summary>
        /// The item itself counts as its own ancestor. Each step tests one key and then recurses
        /// into Parent, so the loop body never repeats; walking past the root reaches null and
        /// gives false.
        /// </summary>
        public static bool HasAncestorWithKey(this IVenueItem item, IVenueElementKey key)
        {
            while (item != null)
            {
                if (item.Key.Equals(key))
                {
                    return true;
                }
                var parent = item.Parent;
                return HasAncestorWithKey(parent, key);
            }
            return false;
        }

        /// <summary>
        /// Union of the items' RectangleBounds: for (0,0,10,10) and (5,20,10,10) it gives left 0,
        /// top 0, right 15 and bottom 30, so Rect(0,0,15,30). Null or empty input gives a
        /// zero-sized Rect at the origin.
        /// </summary>
        public static Rect GetBoundingBox(this IEnumerable<IVenueObject> items)
        {
            if (items == null || items.Count() == 0)
            {
                return new Rect();
            }

            double left = 0;
            double top = 0;
            double right = 0;
            double bottom = 0;
            left = items.Min(p => p.RectangleBounds.Left);
            top = items.Min(p => p.RectangleBounds.Top);
            right = items.Max(p => p.RectangleBounds.Right);
            bottom = items.Max(p => p.RectangleBounds.Bottom);
            CheckForNaN(ref left, ref top, ref right, ref bottom);

            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Same as GetBoundingBox but over ExtendedRectangleBounds.
        /// </summary>
        public static Rect GetExtendedBoundingBox(this IEnumerable<IHaveExtendedRectangleBounds> items)
        {
            if (items == null || items.Count() == 0)
            {
                return new Rect();
            }

            double left = 0;
            double top = 0;
            double right = 0;
            double bottom = 0;
            left = items.Min(p => p.ExtendedRectangleBounds.Left);
            top = items.Min(p => p.ExtendedRectangleBounds.Top);
            right = items.Max(p => p.ExtendedRectangleBounds.Right);
            bottom = items.Max(p => p.ExtendedRectangleBounds.Bottom);
            CheckForNaN(ref left, ref top, ref right, ref bottom);

            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, unlike ==, so this check catches it; left and
        /// top fall back to 0, and right and bottom to double.MaxValue, so the box extends to the
        /// far edge.
        /// </summary>
        private static void CheckForNaN(ref double left, ref double top, ref double right, ref double bottom)
        {
            //check if result is NaN.
            if (left.Equals(double.NaN))
            {
                left = 0;
            }
            if (top.Equals(double.NaN))
            {
                top = 0;
            }
            if (right.Equals(double.NaN))
            {
                right = double.MaxValue;
            }
            if (bottom.Equals(double.NaN))
            {
                bottom = double.MaxValue;
            }
        }

        /// <summary>
        /// Returns the width and height the text takes up in a normal-style, normal-weight typeface
        /// of fontFamily at fontSize, laid out left to right under the invariant culture; the brush
        /// does not affect the size.
        /// </summary>
        public static Size Measure(this string text, int fontSize, FontFamily fontFamily)
        {
            // Create Typeface
            Typeface t = new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            var fmtText = new FormattedText(
                text, 
                CultureInfo.InvariantCulture, 
                FlowDirection.LeftToRight, 
                t, 
                fontSize, 
                Brushes.Black);

            return new Size(fmtText.Width, fmtText.Height);
        }
    }
}
