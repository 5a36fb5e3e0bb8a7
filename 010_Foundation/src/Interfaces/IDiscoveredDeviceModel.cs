namespace Foundation.Interfaces
{
    /// <summary>
    /// A device found on the network, as the explorer shows it.
    /// </summary>
    public partial interface IDiscoveredDeviceModel : IHaveKey<IVenueElementKey>, INameable
    {
        ushort Address { get; }
        ushort ClassID { get; }
        string ClassName { get; }
        string SoftwareVersion { get; }
        uint SerialNo { get; }
        byte[] MacAddr { get; }
        VenueData VenueData { get; }
        bool IsLocating { get; }
        bool IsMatched { get; }
        enDeviceState DeviceState { get; }

        /// <summary>
        /// The network settings below are known only while this is true.
        /// </summary>
        bool HasTCPNetInfo { get; }
        System.Net.IPAddress IpAddress { get; }
        System.Net.IPAddress SubnetMask { get; }
        System.Net.IPAddress Gateway { get; }
        bool UseDHCP { get; }

        /// <summary>
        /// The digits of the container and box numbers set on the device; -1 where a digit is unknown.
        /// </summary>
        int ContainerNumHighDigit { get; }
        int ContainerNumLowDigit { get; }
        int BoxNumHighDigit { get; }
        int BoxNumLowDigit { get; }
    }
}
