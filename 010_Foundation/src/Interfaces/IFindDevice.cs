namespace Foundation.Interfaces
{
    /// <summary>
    /// Lookup of a device viewmodel by venue element key; callers must handle a null result when
    /// nothing matches.
    /// </summary>
    public interface IFindDevice
    {
        /// <summary>
        /// Find the device viewmodel that has the device with the given key
        /// </summary>
        /// <param name="key">Key to that device</param>
        /// <returns>The device or null if there's no device matching the key</returns>
        IDeviceViewModel FindDevice(IVenueElementKey key);
    }
}
