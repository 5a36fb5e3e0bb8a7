/*
 * Orders explorer tree items so that collection items (rooms, arrays and racks, discovered or not)
 * sort after plain items. Collections are ordered among themselves by the name that the inherited
 * MakeComparableName returns, and plain items fall back on their own IComparable. The untyped
 * Compare sends pairs of tree items to the ITreeViewItem overload, which uses the venue rules only
 * when both sides are venue items. A venue item always sorts after a non-venue object, and two
 * objects that are neither tree nor venue items compare as equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Foundation.Interfaces;

using Explorer.ViewModels;

namespace Explorer
{
    public class VenueKeyComparer : ComparableNameMaker,
        IComparer, IComparer<IVenueExplorerItem>, IComparer<ITreeViewItem>
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            // Tree items are checked first, so the tree overload decides every tree pair,
            // including a pair where only one side is a venue item.
            if (x is ITreeViewItem && y is ITreeViewItem)
            {
                return this.Compare(x as ITreeViewItem, y as ITreeViewItem);
            }

            IVenueExplorerItem xx = x as IVenueExplorerItem;
            IVenueExplorerItem yy = y as IVenueExplorerItem;

            // For example, if x is a venue item and y is a plain string, the result is 1 and x
            // goes after y.
            if (xx != null && yy == null)
            {
                return 1;
            }

            if (yy != null && xx == null)
            {
                return -1;
            }

            if (xx == null && yy == null)
            {
                return 0;
            }

            return this.Compare(xx, yy);
        }

        #endregion

        #region IComparer<IVenueExplorerItem> Members

        /// <summary>
        /// When exactly one side is a collection, that side sorts last: a plain x against a room y
        /// gives -1. Two plain items need x to implement IComparable, or the cast throws.
        /// </summary>
        public int Compare(IVenueExplorerItem x, IVenueExplorerItem y)
        {
            bool xCollection = this.IsCollection(x);
            bool yCollection = this.IsCollection(y);
            
            if (!xCollection && !yCollection)
            {
                return ((IComparable)x).CompareTo(y);
            }

            if (xCollection && yCollection)
            {
                string xKey = this.MakeComparableName(x);
                string yKey = this.MakeComparableName(y);
                // String.CompareTo uses a culture-sensitive comparison of the two comparable
                // names.
                return xKey.CompareTo(yKey);
            }
     
            if (xCollection)
            {
                return 1;
            }

            return -1;
            
        }

        /// <summary>
        /// These are type tests, so subclasses of any of the five types also count as collections.
        /// </summary>
        private bool IsCollection(IVenueExplorerItem item)
        {
            return item is DiscoveredArrayExplorerItem ||
                item is DiscoveredRackExplorerItem ||
                item is RackExplorerItem ||
                item is ArrayExplorerItem ||
                item is RoomExplorerItem;
        }

        #endregion


        #region IComparer<ITreeViewItem> Members

        public int Compare(ITreeViewItem x, ITreeViewItem y)
        {


            IVenueExplorerItem xx = x as IVenueExplorerItem;
            IVenueExplorerItem yy = y as IVenueExplorerItem;

            if (xx != null && yy != null)
            {
                return this.Compare(xx, yy);
            }

            // Mixed pairs, and pairs with no venue items, use x's own IComparable, so x must
            // implement it.
            return ((IComparable) x).CompareTo(y);

        } 

        #endregion
    }
}
