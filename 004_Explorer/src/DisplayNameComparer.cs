using Foundation;
using Foundation.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Explorer
{
    public class ComparableNameMaker
    {
        protected string MakeComparableName(ITreeViewItem name)
        {
            // For "prefix:name", the name after the last colon comes first, followed by a tab and
            // the prefix as four hex digits, so "12:Amp" becomes "Amp\t000C". A prefix that does
            // not parse becomes 0000.
            var arr = name.DisplayName.Split(':');
            var tmp = arr.Length > 0 ? arr[arr.Length - 1] : string.Empty;
            if (arr.Length > 1)
            {
                short retVal = 0;

                // if for some reason it fails, we don't care just try to deal with something
                short.TryParse(arr[0], out retVal);
                tmp += "\t" + retVal.ToString("X4");
            }
            return tmp;
        }
    }

    /// <summary>
    /// Compares for Venue explorer items by either their ID or by T.DisplayName.
    /// </summary>
    public class DisplayNameComparer : ComparableNameMaker, IComparer, IComparer<ITreeViewItem>
    {
        public virtual int Compare(object x, object y)
        {
            ITreeViewItem xTreeViewItem = x as ITreeViewItem;
            ITreeViewItem yTreeViewItem = y as ITreeViewItem;

            TelnetLog.Assert(xTreeViewItem != null && yTreeViewItem != null);

            return Compare(xTreeViewItem, yTreeViewItem);
        }

        public virtual int Compare(ITreeViewItem x, ITreeViewItem y)
        {
            var str = MakeComparableName(x);
            var str1 = MakeComparableName(y);           
            var strXY = string.Compare(str, str1, false, CultureInfo.CurrentUICulture);

            if (strXY != 0)
                return strXY;

            // Equal names are then ordered by the items' own comparison, which gives a stable
            // order.
            return x.CompareTo(y);
        }
    }

    /// <summary>
    /// A comparer to sort Venue Explorer items by name.
    /// </summary>
    public class VENameComparer : DisplayNameComparer
    {
        public override int Compare(ITreeViewItem x, ITreeViewItem y)
        {
            var str = MakeComparableName(x);
            var str1 = MakeComparableName(y);
            // There is no tie-break here, unlike the base class, which avoids calling CompareTo
            // again and so avoids looping back through CompareTo's venue-key branch.
            return string.Compare(str, str1, false, CultureInfo.CurrentUICulture);
        }
    }
}
