/*
 * Declares a settable record that pairs a third-party SV command with a device path, name and
 * address, an object address, and an SV path and name, with each address kept as hex and decimal
 * strings.
 */
namespace Foundation.Interfaces
{
    public interface ICommandPathForExport
    {
        string DevicePath { get; set; }
        string DeviceName { get; set; }
        string DeviceAddressHex { get; set; }
        string DeviceAddressDec { get; set; }
        string ObjectAddressHex { get; set; }
        string ObjectAddressDec { get; set; }
        string SVPath { get; set; }
        string SVName { get; set; }
        IThirdPartySVCommand Command { get; set; }
    }
}
