using Foundation.Interfaces;

namespace NetworkSynchronization
{
    /// <summary>
    /// Creates the synchronization view model of a device (by address), a collection or a device
    /// off the network (by venue key) over the state machine the mediator keeps for it, so every
    /// view of one element shares one state.
    /// </summary>
    public class StateMachineViewModelFactory : INetworkSynchronizationVmFactory
    {
        private readonly INetworkSynchronizationMediator _mediator;

        public StateMachineViewModelFactory(INetworkSynchronizationMediator mediator)
        {
            _mediator = mediator;
        }

        public object CreateNodeSynchronization(ushort nodeAddress, NetworkSynchronizationType type)
        {
            return new SynchronizationViewModel(_mediator.FindOrCreateDeviceStateMachine(nodeAddress));
        }

        public object CreateCollectionSynchronization(IVenueElementKey collectionKey, NetworkSynchronizationType type)
        {
            return new SynchronizationViewModel(_mediator.FindOrCreateCollectionStateMachine(collectionKey));
        }

        public object CreateNonNetworkSynchronization(IVenueElementKey key, NetworkSynchronizationType type)
        {
            return new SynchronizationViewModel(_mediator.FindOrCreateNonNetworkStateMachine(key));
        }
    }
}
