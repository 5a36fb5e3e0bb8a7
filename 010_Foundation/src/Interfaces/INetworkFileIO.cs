/*
 * Saves a named file to the device network, returning a bool.
 */
namespace Foundation.Interfaces
{
    public interface INetworkFileIO
    {
        bool SaveToDeviceNetwork(string fileName);
    }
}
