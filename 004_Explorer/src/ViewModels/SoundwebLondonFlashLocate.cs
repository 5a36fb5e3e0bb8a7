using Foundation;
using Foundation.Interfaces;
using System;
using System.Windows;
using System.Windows.Forms;

namespace Explorer.ViewModels
{
    /// <summary>
    /// Provides support for a view tree flash locate feature for NetworkableNodes.
    /// </summary>
    public class SoundwebLondonFlashLocate
    {
        private IDiscoveryManager _discoveryManager;
        private IDetectedNode _onlineNode;
        private INodeAggregator _nodeAggregator;
        private Timer _timer;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="discoManager"><see cref="IDiscoveryManager"/></param>
        /// <param name="onlineNode"><see cref="IDetectedNode"/></param>
        public SoundwebLondonFlashLocate(IDiscoveryManager discoManager, 
                                        IDetectedNode onlineNode, INodeAggregator aggregator)
        {
            _discoveryManager = discoManager;
            _onlineNode = onlineNode;
            _nodeAggregator = aggregator;
        }

        /// <summary>
        /// Starts the flash locate feature.
        /// </summary>
        public void StartLocateFlash()
        {
            // The aggregator lookup may return null when no model node matches the detected
            // address; the device command below is still sent in that case.
            INode node = _nodeAggregator.GetByHiQnetAddress(_onlineNode.NodeAddress);
            ISoundwebLondonNode swNode = node as ISoundwebLondonNode;

            // is the Soundweb London sync set active?
            // If so, we can't change device state.
            if ((swNode != null) && (swNode.SyncSetBusy))
            {
                return;
            }

            // The Locate bit is OR'd into the device's current state so that every other state
            // flag is sent back unchanged.
            _discoveryManager.ChangeDeviceState(_onlineNode.NodeAddress, _onlineNode.DeviceState | enDeviceState.Locate);
            if (node != null)
                node.CurrentDeviceState |= enDeviceState.Locate;
            if (node != null)
            {
                if (LexiconNodeIDHelpers.IsTranscendDevice(node.ClassID) == false)
                {
                    // This is a Windows Forms timer, so Tick is raised on the UI thread. After
                    // 7000 ms the flash is stopped automatically. Transcend devices and unmatched
                    // nodes get no timer and keep flashing until StopLocateFlash is called.
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer.Tick -= OnTick;
                    }
                    _timer = new Timer();
                    _timer.Interval = 7000;
                    _timer.Tick += OnTick;
                    _timer.Start();
                }
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            // The timer is stopped and unhooked before the stop command, so it fires only once.
            _timer.Stop();
            _timer.Tick -= OnTick;
            StopLocateFlash();
        }

        /// <summary>
        /// Stops the flash locate feature.
        /// </summary>
        /// <remarks>Sends a command to the Venue to stop the flashing.</remarks>
        public void StopLocateFlash()
        {
            // Only the Locate bit is cleared; the other flags in the detected state are preserved.
            _discoveryManager.ChangeDeviceState(_onlineNode.NodeAddress, _onlineNode.DeviceState & ~enDeviceState.Locate);
            INode node = _nodeAggregator.GetByHiQnetAddress(_onlineNode.NodeAddress);
            if (node != null)
                node.CurrentDeviceState &= ~enDeviceState.Locate;
        }

        /// <summary>
        /// Event handler for PreviewKeyDown in the view tree.
        /// </summary>
        /// <remarks>Prevents the key sequence used to set focus from operating
        /// in the view tree.</remarks>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Marking Up and Down as input keys makes the control receive them instead of treating
            // them as navigation.
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Up:
                case System.Windows.Forms.Keys.Down:
                    e.IsInputKey = true;
                    break;
                default:
                    break;
            }
        }
    }
}
