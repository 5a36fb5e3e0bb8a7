namespace Foundation.Interfaces
{
    /// <summary>
    /// An audio signal a device sends on the Ethernet AVB network.
    /// </summary>
    public interface IEthernetAVBSignal
    {
        string Name { get; set; }
        string FullName { get; set; }
        string NamePrefix { get; }
        IVenueElementKey NodeKey { get; }
        ushort Slot { get; }
    }
}
