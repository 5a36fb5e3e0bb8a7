namespace Foundation.Interfaces
{
    /// <summary>
    /// Defines master panel interactions with UI.
    /// </summary>
    public interface ISupportMasterPanels
    {
        /// <summary>
        /// Update menus (after device state changes)
        /// </summary>
        void UpdateMenus();
    }
}
