/*
 * Event surface for node changes: elements added, removing, removed, moved and renamed; nodes
 * disposing, disposed, online and offline; legacy and current address changes; device load
 * requests; matching; collection keys; busy status and device state.
 */
namespace Foundation.Interfaces
{
    public interface INodeEvents
    {
        event ElementEventDelegate ElementAdded;
        event ElementEventDelegate ElementRemoved;
        event ElementEventDelegate ElementRemoving;
        event ElementMovedDelegate ElementMoved;
        event NodeDisposalDelegate NodeDisposing;
        event NodeDisposalDelegate NodeDisposed;
        event NodeOnlineOfflineHandler NodeOnline;
        event NodeOnlineOfflineHandler NodeOffline;
        event LegacyNodeAddressChangedHandler LegacyNodeAddressChanged;
        event NodeAddressChangedHandler NodeAddressChanged;
        event NodeDeviceLoadRequestHandler NodeDeviceLoadEvent;
        event IsMatchedChangedHandler IsMatchedChanged;
        event ElementNameChangedDelegate ElementNameChanged;
        event NodeCollectionKeyDelegate NodeCollectionKeyAdded;
        event NodeCollectionKeyDelegate NodeCollectionKeyRemoved;
        event NodeBusyStatusChangedHandler NodeBusyStatusChanged;
        event DeviceStateChangedHandler DeviceStateChanged;
    }
}
