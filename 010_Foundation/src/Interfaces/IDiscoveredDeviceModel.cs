namespace Foundation.Interfaces
{
    /// <summary>
    /// A device found on the network, as the explorer shows it.
    /// </summary>
    public partial interface IDiscoveredDeviceModel : IHaveKey<IVenueElementKey>, INameable
    {
        ushort Address { get; }
        string ClassName { get; }
        string SoftwareVersion { get; }
        byte[] MacAddr { get; }
        VenueData VenueData { get; }
        bool IsLocating { get; }
    }
}
