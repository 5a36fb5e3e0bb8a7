namespace Foundation.Interfaces
{
    /// <summary>
    /// An explorer item for a combinable group.
    /// </summary>
    public interface ICombinableGroupExplorerItem : IVenueExplorerItem
    {
        ICombinableGroup SpecificModel { get; }

        /// <summary>
        ///  Known cases where Assist is selected and PC Control is selected and this group is present in both.
        ///  Since this group is not 'owned' Assist will not refresh, so we will force Assist to refresh when
        ///  this group VMs selection changes in PC Control
        /// </summary>
        void RefreshViewBasedOnSelection();
    }
}
