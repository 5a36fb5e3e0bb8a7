/*
 * Deletes the venue file named by a node header from the network, returning a bool.
 */
namespace Foundation.Interfaces
{
    public interface INetworkVenueFileDeleter
    {
        bool DeleteVenueFileFromNetwork(DesignFileNodeHeader nodeHeader);
    }
}
