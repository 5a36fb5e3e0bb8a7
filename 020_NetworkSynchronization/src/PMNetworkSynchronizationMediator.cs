using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace NetworkSynchronization
{
    /// <summary>
    /// Keeps one synchronization state machine per device address, per collection and per device
    /// off the network. While the program is online a matched device needs synchronizing until the
    /// device sync queue has exchanged its data (it is then synchronized), and its send and receive
    /// requests go to that queue; offline, or unmatched, its machine is uninitialized. Going online
    /// begins a go-online session, which sorts the venue's devices and signals the sync events;
    /// going offline ends it. A new venue session drops every machine, since addresses and keys then
    /// name other elements.
    /// </summary>
    public class PMNetworkSynchronizationMediator : INetworkSynchronizationMediator
    {
        private readonly IEventAggregator _events;
        private readonly IStateMachine _stateMachine;
        private readonly INodeAggregator _nodeAggregator;
        private readonly INodeEvents _nodeEvents;
        private readonly Dictionary<ushort, SynchronizationStateMachine> _devices = new Dictionary<ushort, SynchronizationStateMachine>();
        private readonly Dictionary<IVenueElementKey, SynchronizationStateMachine> _collections = new Dictionary<IVenueElementKey, SynchronizationStateMachine>();
        private readonly Dictionary<IVenueElementKey, SynchronizationStateMachine> _nonNetwork = new Dictionary<IVenueElementKey, SynchronizationStateMachine>();
        private readonly IPMGoOnlineDriverFactory _goOnlineDriverFactory;
        private readonly IDiscoveryManager _discoveryManager;
        private readonly ISynchronizeInvoke _synchronizer;
        private readonly IPMNetworkSyncEvents _networkSyncEvents;
        private IGoOnlineDriver _goOnlineDriver;
        private bool _online;

        public PMNetworkSynchronizationMediator(IEventAggregator events, IStateMachine stateMachine, INodeAggregator nodeAggregator, INodeEvents nodeEvents,
            IPMGoOnlineDriverFactory goOnlineDriverFactory, IDiscoveryManager discoveryManager, ISynchronizeInvoke synchronizer, IPMNetworkSyncEvents networkSyncEvents)
        {
            _events = events;
            _stateMachine = stateMachine;
            _nodeAggregator = nodeAggregator;
            _nodeEvents = nodeEvents;
            _goOnlineDriverFactory = goOnlineDriverFactory;
            _discoveryManager = discoveryManager;
            _synchronizer = synchronizer;
            _networkSyncEvents = networkSyncEvents;

            _events.Subscribe(this);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Online);
            _nodeEvents.IsMatchedChanged += OnIsMatchedChanged;
            _nodeEvents.NodeBusyStatusChanged += OnNodeBusyStatusChanged;
        }

        public ISynchronizationBasedStateMachine FindDeviceStateMachine(ushort address)
        {
            lock (_devices)
            {
                SynchronizationStateMachine machine;
                return _devices.TryGetValue(address, out machine) ? machine : null;
            }
        }

        public ISynchronizationBasedStateMachine FindOrCreateDeviceStateMachine(ushort address)
        {
            lock (_devices)
            {
                SynchronizationStateMachine machine;
                if (!_devices.TryGetValue(address, out machine))
                {
                    machine = new SynchronizationStateMachine(request => QueueRequest(address, request), DeviceState(address));
                    _devices.Add(address, machine);
                }
                return machine;
            }
        }

        public ISynchronizationBasedStateMachine FindCollectionStateMachine(IVenueElementKey collectionKey)
        {
            return Find(_collections, collectionKey);
        }

        public ISynchronizationBasedStateMachine FindOrCreateCollectionStateMachine(IVenueElementKey collectionKey)
        {
            return FindOrCreate(_collections, collectionKey);
        }

        public ISynchronizationBasedStateMachine FindNonNetworkStateMachine(IVenueElementKey key)
        {
            return Find(_nonNetwork, key);
        }

        public ISynchronizationBasedStateMachine FindOrCreateNonNetworkStateMachine(IVenueElementKey key)
        {
            return FindOrCreate(_nonNetwork, key);
        }

        /// <summary>
        /// Every machine still sending, receiving or loading goes back to the state its device is
        /// in; the requests already queued are dropped with the queue when the program goes offline.
        /// </summary>
        public bool CancelSynchronization()
        {
            foreach (var pair in DeviceMachines().Where(p => p.Value.IsBusy))
            {
                pair.Value.State = DeviceState(pair.Key);
            }
            return true;
        }

        public bool ReportOngoingFailedCompileStates(bool showDialog)
        {
            return CompileStatesOngoingFailed.Any();
        }

        /// <summary>
        /// No element of this program compiles a design, so none is ever compiling or failed.
        /// </summary>
        public IEnumerable<IHaveCompilerInformation> CompileStatesOngoingFailed
        {
            get { return Enumerable.Empty<IHaveCompilerInformation>(); }
        }

        public bool IsAnyoneSyncing
        {
            get { return DeviceMachines().Any(p => p.Value.IsBusy); }
        }

        public void Handle(IModeEnteredMessage message)
        {
            if (message.CallingMode.Equals(PMPreShowWorkflow.Online))
            {
                SetOnline(true);
            }
        }

        /// <summary>
        /// Offline only when Online is left into Offline, as the shell goes offline: the run show
        /// leaves Online with the devices still online.
        /// </summary>
        public void Handle(IModeLeftMessage message)
        {
            if (message.CallingMode.Equals(PMPreShowWorkflow.Online) && message.ModesEntered.Contains(PMPreShowWorkflow.Offline))
            {
                SetOnline(false);
            }
        }

        public void Handle(ISessionChangedMessage message)
        {
            lock (_devices)
            {
                _devices.Clear();
            }
            lock (_collections)
            {
                _collections.Clear();
            }
            lock (_nonNetwork)
            {
                _nonNetwork.Clear();
            }
        }

        public void Dispose()
        {
            EndGoOnlineSession();
            _events.Unsubscribe(this);
            _stateMachine.Unsubscribe(this, PMPreShowWorkflow.Online);
            _nodeEvents.IsMatchedChanged -= OnIsMatchedChanged;
            _nodeEvents.NodeBusyStatusChanged -= OnNodeBusyStatusChanged;
        }

        private void SetOnline(bool online)
        {
            _online = online;
            if (online)
            {
                BeginGoOnlineSession();
            }
            else
            {
                EndGoOnlineSession();
            }
            foreach (var pair in DeviceMachines())
            {
                pair.Value.State = DeviceState(pair.Key);
            }
        }

        /// <summary>
        /// Without messaging (networking is off) no session can run, so none is waited for.
        /// </summary>
        private void BeginGoOnlineSession()
        {
            EndGoOnlineSession();
            if (_discoveryManager.NetMessaging == null)
            {
                _networkSyncEvents.SetSyncInitializationEvent();
                _networkSyncEvents.SetDeviceSyncCompletionEvent();
                return;
            }
            _goOnlineDriver = _goOnlineDriverFactory.CreateGoOnlineDriver(_goOnlineDriverFactory.CreatePMGoOnlineDriverParms(
                false, _nodeAggregator, _discoveryManager, _synchronizer, null, _networkSyncEvents));
            _goOnlineDriver.BeginSynchronizationSession(null, new DeviceSynchronizationCategories());
        }

        private void EndGoOnlineSession()
        {
            if (_goOnlineDriver != null)
            {
                _goOnlineDriver.EndSynchronizationSession(true);
                _goOnlineDriver.Dispose();
                _goOnlineDriver = null;
            }
        }

        private void OnIsMatchedChanged(IAddressableDevice node)
        {
            var machine = FindDeviceStateMachine(node.Address) as SynchronizationStateMachine;
            if (machine != null && !machine.IsBusy)
            {
                machine.State = DeviceState(node.Address);
            }
        }

        /// <summary>
        /// The device sync queue marks a device busy while it exchanges the device's data.
        /// </summary>
        private void OnNodeBusyStatusChanged(ushort address, bool busy)
        {
            var machine = FindDeviceStateMachine(address) as SynchronizationStateMachine;
            if (machine != null && !busy)
            {
                machine.State = DeviceState(address);
            }
        }

        private SynchronizationState DeviceState(ushort address)
        {
            if (!_online || !_nodeAggregator.IsMatched(address))
            {
                return SynchronizationState.Uninitialized;
            }
            var node = _nodeAggregator.GetByHiQnetAddress(address);
            return node != null && node.Online ? SynchronizationState.Synchronized : SynchronizationState.NeedsSynchronizing;
        }

        private List<KeyValuePair<ushort, SynchronizationStateMachine>> DeviceMachines()
        {
            lock (_devices)
            {
                return _devices.ToList();
            }
        }

        /// <summary>
        /// The device sync queue is the node collection manager's, when it is the venue's node
        /// aggregator.
        /// </summary>
        private void QueueRequest(ushort address, SyncRequestType request)
        {
            var nodeCollectionManager = _nodeAggregator as NodeCollectionManager;
            if (nodeCollectionManager != null)
            {
                nodeCollectionManager.SyncRequest.Add(new SyncItem(address, request, SyncReasonType.NotSpecified, FileLoadReasonSubtype.None));
            }
        }

        private static ISynchronizationBasedStateMachine Find(Dictionary<IVenueElementKey, SynchronizationStateMachine> machines, IVenueElementKey key)
        {
            lock (machines)
            {
                SynchronizationStateMachine machine;
                return machines.TryGetValue(key, out machine) ? machine : null;
            }
        }

        private static ISynchronizationBasedStateMachine FindOrCreate(Dictionary<IVenueElementKey, SynchronizationStateMachine> machines, IVenueElementKey key)
        {
            lock (machines)
            {
                SynchronizationStateMachine machine;
                if (!machines.TryGetValue(key, out machine))
                {
                    machine = new SynchronizationStateMachine(null, SynchronizationState.Synchronized);
                    machines.Add(key, machine);
                }
                return machine;
            }
        }
    }
}
