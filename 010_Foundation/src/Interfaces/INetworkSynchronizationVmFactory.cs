/*
 * Creates synchronization view models for a node address, a collection key or a non-network key,
 * each with a synchronization type; results are typed as object.
 */
namespace Foundation.Interfaces
{
    public interface INetworkSynchronizationVmFactory
    {
        object CreateNodeSynchronization(ushort nodeAddress, NetworkSynchronizationType type);
        object CreateCollectionSynchronization(IVenueElementKey collectionKey, NetworkSynchronizationType type);
        object CreateNonNetworkSynchronization(IVenueElementKey key, NetworkSynchronizationType type);
    }
}
