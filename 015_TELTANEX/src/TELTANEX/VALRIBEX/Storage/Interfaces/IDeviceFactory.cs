using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// Makes a venue device of a product, at an address, in the folder named.
    /// </summary>
    public interface IDeviceFactory
    {
        IVenueDevice MakeDevice(string productName, ushort address, string parentName);
    }
}
