namespace Foundation.Interfaces
{
    /// <summary>
    /// Device Channel Data contains information about a device channel
    /// </summary>
    public interface IDeviceChannelData
    {
        IVenueElementKey DeviceKey { get; set; }
        int ChannelNumber { get; }
        string DeviceName { get; }
        string ChannelName { get; }
        /// <summary>
        /// Checks which state variables of the channel are valid.
        /// </summary>
        void CheckChannelValidSVs();
    }
}
