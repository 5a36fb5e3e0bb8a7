/*
 * Sorts the venue's devices into three lists: those that need a parameter sync, those that are
 * fine and those that are missing. It does this by running one CheckDeviceState per unmatched
 * venue node. Each DoUnitOfWork pass holds the lock on the check dictionary while it adds any
 * newly unmatched nodes, applies configuration-marker attributes queued by the discovery event,
 * and advances every check by one or more states. Once no check is still in progress, the pass
 * fills the categorizer's lists and returns false. Initialize may seed the checks before the first
 * pass, SetDefaultConfigCreated releases checks waiting for configuration, and Dispose detaches
 * from discovery and disposes every check.
 */
using EventLog;
using Foundation;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace NetworkSynchronization
{
    public class GetDeviceSyncInfo : ThreadedAction
    {
        private IDiscoveryManager _discoveryManager;
        private INodeAggregator _nodeAggregator;
        private ICategorizeDevicesBySynchronizationNeeds _deviceStateLists;
        private IIQMessaging _messaging;
        /// <summary>
        /// Holds one check per node address. It is guarded by its own lock, which each pass,
        /// Initialize, SetDefaultConfigCreated, Dispose and DeviceStateThreads take.
        /// </summary>
        private Dictionary<ushort, CheckDeviceState> _deviceStateThreads = new Dictionary<ushort, CheckDeviceState>();
        private bool _isDisposed;
        /// <summary>
        /// Attributes received on the discovery event's thread wait here, under this list's own
        /// lock, until the next pass drains them.
        /// </summary>
        private List<CustomAttributeParams> _handleAttributes = new List<CustomAttributeParams>();

        public IEnumerable<CheckDeviceState> DeviceStateThreads
        {
            get
            {
                lock (_deviceStateThreads)
                {
                    // Returns a snapshot array, so callers can enumerate it while a pass adds
                    // checks.
                    return _deviceStateThreads.Values.ToArray();
                }
            }
        }

        public GetDeviceSyncInfo(IDiscoveryManager discoveryManager,
                                 INodeAggregator nodeAggregator,
                                 IIQMessaging messaging,
                                 ICategorizeDevicesBySynchronizationNeeds deviceStateLists)
        {
            if (discoveryManager == null || nodeAggregator == null || deviceStateLists == null || messaging == null)
            {
                throw new ArgumentNullException("GetDeviceSyncInfo constructor");
            }

            _discoveryManager = discoveryManager;
            _nodeAggregator = nodeAggregator;
            _deviceStateLists = deviceStateLists;
            _messaging = messaging;
            // The handler only queues attributes; they are applied on the worker pass, inside the
            // dictionary lock.
            _discoveryManager.CustomAttributeReceived += _discoveryManager_CustomAttributeReceived;
        }

        /// <summary>
        /// Seeds checks for the unmatched nodes present now, and does nothing after Dispose.
        /// </summary>
        public void Initialize()
        {
            lock (_deviceStateThreads)
            {
                if (_isDisposed)
                {
                    return;
                }

                AddOfflineNodesToCheckDeviceStateThreads();
            }
        }

        /// <summary>
        /// Marks a tracked node's default configuration as created, so a check in
        /// WAITING_FOR_CONFIG moves on at the next pass. Returns false for an address that has no
        /// check.
        /// </summary>
        public bool SetDefaultConfigCreated(ushort nodeAddress)
        {

            lock (_deviceStateThreads)
            {
                if (!_deviceStateThreads.ContainsKey(nodeAddress))
                {
                    return false;
                }

                _deviceStateThreads[nodeAddress].DeviceStateAttr.DefaultConfigCreated = true;
                return true;
            }
        }

        protected override bool DoUnitOfWork()
        {
            lock (_deviceStateThreads)
            {
                if (_isDisposed)
                {
                    return false;
                }

                // Unmatched nodes that appeared since the last pass get a check of their own.
                AddOfflineNodesToCheckDeviceStateThreads();
                ProcessAttributesReceived();


                // The three steps run in this order on each check. A non-London node can therefore
                // go from REQUEST_ATTRIBUTES through START_DEVICE_CHECK and WAITING_FOR_CONFIG to
                // CHECK_STATE, and be started, in a single pass when DefaultConfigCreated is
                // already true, as it is for checks made from a node alone.
                foreach (var deviceThread in _deviceStateThreads.Values)
                {
                    ProcessRequestAttributesState(deviceThread);
                    ProcessStartDeviceCheckState(deviceThread);
                    ProcessWaitingForConfigState(deviceThread);
                }

                // With no checks at all this is true at once, so the first pass ends with only the
                // Missing list possibly filled.
                if (AllCheckDeviceStatesCompleted)
                {
                    PopulateDeviceStateLists();
                    _results.Add(new ThreadedActionResult { Code = ThreadedActionResult.Codes.General, SeverityLevel = ThreadedActionResult.Severity.Info, Message = ToString() });
                    return false;
                }
            }

            // Returns true while any check is still in progress, and false once all are finished
            // or the object is disposed.
            return true;
        }

        private void PopulateDeviceStateLists()
        {
            foreach (var deviceThread in _deviceStateThreads.Values)
            {
                // Checks in any other state go into neither list.
                switch (deviceThread.DeviceStateAttr.DeviceState)
                {
                    case DeviceStateEnum.NEEDS_PARAMETER_SYNC:
                        _deviceStateLists.NeedsSyncing.Add(deviceThread.DeviceStateAttr.StorageNode.Address);
                        break;

                    case DeviceStateEnum.OK:
                        _deviceStateLists.Ok.Add(deviceThread.DeviceStateAttr.StorageNode.Address);
                        break;
                }
            }

            // A RALRAREX device in the tree that has no check at all is reported as Missing; for
            // example, a node that was already matched when the checks were added.
            foreach (var item in _nodeAggregator.Root)
            {
                var node = item as INode;
                if (node != null
                    && RALRAREXNodeIDHelpers.IsRALRAREXDevice(node.ClassID)
                    && !_deviceStateThreads.ContainsKey(node.Address))
                {
                    _deviceStateLists.Missing.Add(node.Address);
                }
            }
        }

        private void ProcessAttributesReceived()
        {
            CustomAttributeParams[] currentHandled = null;

            // Swapping the queue for a snapshot keeps the discovery thread's lock short and lets
            // that thread queue more attributes while these are handled.
            lock (_handleAttributes)
            {
                currentHandled = _handleAttributes.ToArray();
                _handleAttributes.Clear();
            }

            foreach (var item in currentHandled)
            {
                HandleCustomAttributeReceived(item);
            }
        }

        private void ProcessStartDeviceCheckState(CheckDeviceState deviceThread)
        {
            var att = deviceThread.DeviceStateAttr;
            if (att.DeviceState == DeviceStateEnum.START_DEVICE_CHECK)
            {
                // This step has no condition of its own; it only moves the check on to wait for
                // configuration.
                att.DeviceState = DeviceStateEnum.WAITING_FOR_CONFIG;
            }
        }

        private void ProcessWaitingForConfigState(CheckDeviceState deviceThread)
        {
            var att = deviceThread.DeviceStateAttr;
            if (att.DeviceState == DeviceStateEnum.WAITING_FOR_CONFIG && att.DefaultConfigCreated)
            {
                att.DeviceState = DeviceStateEnum.CHECK_STATE;
                // The state is set before Start, so a later pass cannot start the same check
                // twice. AllCheckDeviceStatesCompleted also sees the check as in progress until
                // the check writes its result state.
                deviceThread.Start();
            }
        }

        private void ProcessRequestAttributesState(CheckDeviceState deviceThread)
        {
            var att = deviceThread.DeviceStateAttr;
            if (att.DeviceState == DeviceStateEnum.REQUEST_ATTRIBUTES && !(att.StorageNode is ISoundwebLondonNode))
            {
                att.DeviceState = DeviceStateEnum.START_DEVICE_CHECK; //if it's not a london node we don't get probed
            }
            else if (att.DeviceState == DeviceStateEnum.REQUEST_ATTRIBUTES)
            {
                // A London node stays here, its device asked each pass for its configuration
                // marker, until the marker arrives (HandleCustomAttributeReceived).
                _messaging.SendGetAttributes(new[] { (ushort)Explorer.BLU_CUSTOM_ATTRIBUTES.CONFIGURATION_MARKER }, new IQNetAddress(att.StorageNode.Address));
            }
        }

        private void AddOfflineNodesToCheckDeviceStateThreads()
        {
            foreach (var parentNode in _nodeAggregator.VenueNodes)
            {
                var node = _nodeAggregator.GetByElementKey(parentNode.Key) as INode;
                // A node is tracked under its venue parent's address. An address that is already
                // present keeps its existing check and state.
                if (node != null && !node.IsMatched && !_deviceStateThreads.ContainsKey(parentNode.Address))
                {
                    _deviceStateThreads[parentNode.Address] = new CheckDeviceState(node);
                }
            }
        }

        private void _discoveryManager_CustomAttributeReceived(ushort deviceAddress, string className, ushort classID, ushort attributeID, byte hiQnetDatatype, object val)
        {
            lock (_handleAttributes)
            {
                _handleAttributes.Add(new CustomAttributeParams
                {
                    NodeAddress = deviceAddress,
                    ID = attributeID,
                    HiQnetDatatype = hiQnetDatatype,
                    Val = val
                });
            }
        }

        private void HandleCustomAttributeReceived(CustomAttributeParams item)
        {
            // Attributes for untracked addresses, for checks past REQUEST_ATTRIBUTES, or for any
            // attribute other than the configuration marker are dropped.
            if (!_deviceStateThreads.ContainsKey(item.NodeAddress))
            {
                return;
            }

            DeviceStateAttributes deviceAtts = _deviceStateThreads[item.NodeAddress].DeviceStateAttr;
            if (deviceAtts.DeviceState != DeviceStateEnum.REQUEST_ATTRIBUTES || item.ID != (ushort)Explorer.BLU_CUSTOM_ATTRIBUTES.CONFIGURATION_MARKER)
            {
                return;
            }

            // The device's configuration marker moves it on to its check; one that is no Guid (a
            // device that holds no configuration) is reported first.
            var marker = item.Val as byte[] ?? new byte[0];
            // Sixteen bytes is the size of a Guid. A value that is not a byte array becomes an
            // empty array on the line above, so its length of 0 is reported.
            if (marker.Length != 16)
            {
                ReportInvalidMarker(item.NodeAddress, marker);
            }
            deviceAtts.DeviceState = DeviceStateEnum.START_DEVICE_CHECK;
        }

        /// <summary>
        /// Logs the device's marker as a warning of that device.
        /// </summary>
        private static void ReportInvalidMarker(ushort nodeID, byte[] invalidMarkerBytes)
        {
            // BitConverter.ToString writes the bytes as hyphen-separated hex pairs, so a
            // three-byte marker appears in the form 0A-1B-2C.
            TeltaNexLog.Log(nodeID, logType.Warning, logCategory.Config, logPriority.Medium, DateTime.Now, "Invalid configuration marker",
                string.Format("The device's configuration marker [{0}] is not a Guid.", BitConverter.ToString(invalidMarkerBytes)));
        }

        public override void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // The flag is set before the lock is taken. A pass already holding the lock finishes,
            // and any later pass or Initialize call returns at its disposed check.
            _isDisposed = true;
            base.Dispose();

            lock (_deviceStateThreads)
            {
                // Attributes still queued when the handler is unsubscribed are never applied,
                // because later passes return before draining the queue.
                _discoveryManager.CustomAttributeReceived -= _discoveryManager_CustomAttributeReceived;

                foreach (var thread in _deviceStateThreads.Values)
                {
                    thread.Dispose();
                }
                _deviceStateThreads.Clear();
            }
        }

        private bool AllCheckDeviceStatesCompleted
        {
            get
            {
                // Completed means every check is in NEEDS_PARAMETER_SYNC, OK, or any state other
                // than the four in-progress ones listed below.
                foreach (var deviceState in _deviceStateThreads.Values)
                {
                    switch (deviceState.DeviceStateAttr.DeviceState)
                    {
                        case DeviceStateEnum.REQUEST_ATTRIBUTES:
                        case DeviceStateEnum.START_DEVICE_CHECK:
                        case DeviceStateEnum.WAITING_FOR_CONFIG:
                        case DeviceStateEnum.CHECK_STATE:
                            return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// A copy of one CustomAttributeReceived event, kept until the next pass applies it.
        /// </summary>
        private class CustomAttributeParams
        {
            public ushort NodeAddress { get; set; }
            public ushort ID { get; set; }
            public byte HiQnetDatatype { get; set; }
            public object Val { get; set; }
        }
    }
}
