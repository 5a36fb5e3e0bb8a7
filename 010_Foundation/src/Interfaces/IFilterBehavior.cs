namespace Foundation.Interfaces
{
    /// <summary>
    /// Implementations decide visibility under an explorer filter by comparing the requested filter
    /// against the filter assigned to this item.
    /// </summary>
    public interface IFilterBehavior : IBehavior
    {
        /// <summary>
        /// Decides whether a given filter matches the other filter
        /// </summary>
        /// <param name="filter">Filter to match (such as AssignableDevice)</param>
        /// <param name="myFilter">Filter set for my item (such as Amplifier)</param>
        /// <param name="self">Item to operate on (such as an amplifier device)</param>
        bool IsFiltered(ExplorerFilter filter, ExplorerFilter myFilter, ITreeViewItem self);
    }
}
