/*
 * Describes adding several devices: the device count, the starting address and the address
 * increment.
 */
namespace Foundation.Interfaces
{
    public interface IAddMultipleDevicesInfo
    {
        int DeviceCount { get; }
        ushort StartingAddress { get; }
        ushort IncrementAddress { get; }
    }
}
