namespace ControlPanels.ViewModels
{
    /// <summary>
    /// Chooses whether a readdress targets a device or a subconfig.
    /// </summary>
    public enum ReaddressType
    {
        /// <summary>
        /// Readress device.
        /// </summary>
        Device,

        /// <summary>
        /// Readress subconfig.
        /// </summary>
        Subconfig
    }
}
