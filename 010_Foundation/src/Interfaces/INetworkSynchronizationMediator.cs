/*
 * Keeps synchronization state machines for three kinds of target: devices by ushort address,
 * collections by element key, and non-network items by key. Each kind has a Find method and a
 * FindOrCreate method. It also handles mode entered and left messages and session changes, can
 * cancel synchronization, and reports compile states that are ongoing or failed.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
namespace Foundation.Interfaces
{
    public interface INetworkSynchronizationMediator : IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>, IHandle<ISessionChangedMessage>, IDisposable
    {
        ISynchronizationBasedStateMachine FindDeviceStateMachine(ushort address);
        ISynchronizationBasedStateMachine FindOrCreateDeviceStateMachine(ushort address);

        ISynchronizationBasedStateMachine FindCollectionStateMachine(IVenueElementKey collectionKey);
        ISynchronizationBasedStateMachine FindOrCreateCollectionStateMachine(IVenueElementKey collectionKey);

        ISynchronizationBasedStateMachine FindNonNetworkStateMachine(IVenueElementKey key);
        ISynchronizationBasedStateMachine FindOrCreateNonNetworkStateMachine(IVenueElementKey key);

        bool CancelSynchronization();

        /// <summary>
        /// showDialog selects whether the report is also shown in a dialog.
        /// </summary>
        bool ReportOngoingFailedCompileStates(bool showDialog);

        IEnumerable<IHaveCompilerInformation> CompileStatesOngoingFailed { get; }

        bool IsAnyoneSyncing { get; }
    }
}
