using Foundation;
using Foundation.Interfaces;

using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;

using Caliburn.Micro;

namespace Storage
{
    /// <summary>
    /// Undoable readdress: Unexecute applies the same steps with old and new swapped.
    /// </summary>
    public class PMUndoReaddressDevice : ICommand
    {
        private ushort _addressOld;
        private ushort _addressNew;
        private bool _isVenueDevice;
        IStateMachine _stateMachine;
        DiscoveryManager _dm;

        public PMUndoReaddressDevice(ushort addressOld, ushort addressNew, bool isVenueDevice = true)
        {
            _addressOld = addressOld;
            _addressNew = addressNew;
            _isVenueDevice = isVenueDevice;
            _stateMachine = IoC.Get<IStateMachine>();
            _dm = NodeCollectionManager.Instance.DiscoveryManager;
        }

        public bool Execute()
        {
            // App-level nodes move first so the configured node is found under the new address
            // when the online device is readdressed.
            if (_isVenueDevice)
            {
                // 1st: Update app level nodes to the new address
                NodeCollectionManager.Instance.PMUpdateVenueNodeAddress(_addressOld, _addressNew);
            }

            // 2nd: Notify discovery listeners
            if (CanReaddressOnlineNode())
            {
                // Skipped outside Performance Manager or in the default pre-show mode, leaving
                // only the app-level change.
                DoReaddressDevice(_addressOld, _addressNew, _isVenueDevice);
            }

            return true;
        }

        public bool Unexecute()
        {
            if (_isVenueDevice)
            {
                // Reverse order of arguments restores the venue node to its original address.
                NodeCollectionManager.Instance.PMUpdateVenueNodeAddress(_addressNew, _addressOld);
            }
            // 2nd: Notify discovery listeners
            if (CanReaddressOnlineNode())
            {
                DoReaddressDevice(_addressNew, _addressOld, _isVenueDevice);
            }

            return true;
        }

        public override string ToString()
        {
            return string.Concat("Readdress Device from ", _addressOld, " to ", _addressNew);
        }

        /// <summary>
        /// False when no state machine was resolved from IoC.
        /// </summary>
        private bool CanReaddressOnlineNode()
        {
            return ApplicationState.IsPerformanceManager &&
                _stateMachine != null && 
                !_stateMachine.IsInMode(PMPreShowWorkflow.Default);
        }

        /// <summary>
        /// Always returns true; a skipped readdress is not signalled to the caller.
        /// </summary>
        private bool DoReaddressDevice(ushort addressOld, ushort addressNew, bool isVenueDevice)
        {
            bool result = true;

            var onlineDevice = _dm.GetOnlineNode(addressOld);
            // Looked up by the new address because the app-level node has already been moved
            // there.
            var configuredNode = NodeCollectionManager.Instance.GetNodeByAddress(addressNew);
            if (onlineDevice != null && configuredNode != null &&
                !NodeCollectionManager.Instance.IsEquivalentClassName(onlineDevice.ClassName, configuredNode.ClassName))
            {
                // Don't update node if the classname isn't "Equivalent"
                return result;
            }

            // Update node if it is _not_ a venue device, if no configured node exists or if its a matched venue device
            // * When not a venue device then Discovery Manager ignores the mismatch and
            //   reassigns the address over top of the mismatched/old address
            // * Mismatched devices need to be reconfigured or replaced and do not get the
            //   address reassigned to avoid real-time conflicts with production device.
            if (!isVenueDevice || configuredNode == null || configuredNode.IsMatched)
            {
                _dm.ReaddressDevice(addressOld, addressNew);
            }
            return result;
        }
    }
}
