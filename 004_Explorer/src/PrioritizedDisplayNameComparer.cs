using Foundation.Interfaces;

namespace Explorer
{
    /// <summary>
    /// Sorts explorer items in the performance manager: items that carry a sort priority come
    /// first, lower priority first; items of equal or no priority are ordered by display name.
    /// </summary>
    public class PrioritizedDisplayNameComparer : DisplayNameComparer
    {
        public override int Compare(ITreeViewItem x, ITreeViewItem y)
        {
            var xPriority = x as IHaveSortPriority;
            var yPriority = y as IHaveSortPriority;

            if (xPriority != null && yPriority == null)
                return -1;
            if (xPriority == null && yPriority != null)
                return 1;
            if (xPriority != null && xPriority.SortPriority != yPriority.SortPriority)
                return xPriority.SortPriority.CompareTo(yPriority.SortPriority);

            return base.Compare(x, y);
        }
    }
}
