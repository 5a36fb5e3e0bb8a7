using Foundation.Interfaces;

namespace Storage.Band
{
    /// <summary>
    /// A device channel that groups bandpasses: the device's key and the channel number.
    /// </summary>
    public interface IBandGroupIndex
    {
        IVenueElementKey DeviceKey { get; }
        int ChannelNumber { get; }
    }
}
