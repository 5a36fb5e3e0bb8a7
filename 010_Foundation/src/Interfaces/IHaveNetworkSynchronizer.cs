/*
 * Exposes a synchronization-based state machine used for network synchronization.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHaveNetworkSynchronizer
    {
        ISynchronizationBasedStateMachine SynchronizationStateMachine { get; }
    }
}
