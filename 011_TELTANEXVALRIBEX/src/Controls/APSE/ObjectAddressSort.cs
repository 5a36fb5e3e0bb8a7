using System.Collections;
using Infragistics.Win.UltraWinGrid;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls.APSE
{
    /// <summary>
    /// Orders object addresses ("node.vd.obj") by node, then virtual device, then object, not as
    /// text; cells are compared by their values.
    /// </summary>
    public class ObjectAddressSort : IComparer
    {
        public int Compare(object x, object y)
        {
            return AddressOf(x).CompareTo(AddressOf(y));
        }

        private static IQNetAddress AddressOf(object value)
        {
            UltraGridCell cell = value as UltraGridCell;
            if (cell != null)
                value = cell.Value;
            return value as IQNetAddress ?? new IQNetAddress(System.Convert.ToString(value));
        }
    }
}
