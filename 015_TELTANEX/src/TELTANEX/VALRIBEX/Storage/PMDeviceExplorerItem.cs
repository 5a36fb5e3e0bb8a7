/*
 * Represents one venue device in the explorer tree, with extra behaviour when the device model is
 * a Node. The constructor subscribes to the event aggregator, the global device-state event and
 * the node's online-status event. It then fills the children from the node's virtual devices
 * through Populate, which Repopulate and the amp-mode handler also call. If the node is not online
 * yet, the item waits for the discovery manager's NodeOnline event. Locate, match and flashing
 * state follow the node, and selecting a matched node can start an automatic locate. Dispose
 * removes the handlers on discovery, device-state, preset-recall and amp-mode events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Explorer.ViewModels;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class PMDeviceExplorerItem : PMModifyableExplorerItem<IVenueDevice>, IDeviceExplorerItem, IDisposable, IHandle<ISessionChangedMessage>, IHaveSessionChangedEvent, IHandle<ApplicationPreferencesEvent>,
        IDoubleClickAction, IPMHaveDeviceLocate, IHandle<LocateStateChangedMessage>, IHandle<ExplorerItemIsMatchChangedMessage>, IHandle<ExplorerItemNameChangedMessage>
    {
        protected readonly IEventAggregator _eventAggregator;
        protected readonly Node _node;
        protected readonly IVenueDevice _device;
        protected readonly IExplorer _explorer;
        protected readonly IDeviceWindowHelper _deviceWindowHelper;
        protected readonly IStateMachine _stateMachine;
        protected readonly IWindowGovernor _windowGovernor;
        protected readonly IPreferences _preferences;
        protected readonly IDiscoveryManager _discoveryManager;
        protected readonly INodeAggregator _nodeAggregator;
        protected readonly INodeEvents _nodeEvents;
        /// <summary>
        /// Backing delegate for the SessionChanged event. Handle(ISessionChangedMessage) forwards
        /// aggregator messages to it.
        /// </summary>
        private event SessionChangedEventHandler _sessionChanged;
        /// <summary>
        /// Set once in the constructor from the node's category; it is false when the model is not
        /// a node.
        /// </summary>
        private bool _isAmplifier;
        private IWpfDeviceScreenManager _wpfDeviceScreenManager;
        private IActiveDocumentTracker _activeDocumentTracker;

        #region Constructor
        public PMDeviceExplorerItem(IVenueDevice model, IVenueExplorerItem parent, object networkSyncronizationViewModel,
            IEventAggregator eventAggregator, IExplorer explorer, IDeviceWindowHelper deviceWindowHelper,
            IStateMachine stateMachine, IWindowGovernor windowGovernor, IPreferences preferences, IWpfDeviceScreenManager wpfDeviceScreenManager, IActiveDocumentTracker activeDocumentTracker, IDiscoveryManager discoveryManager, INodeAggregator nodeAggregator, INodeEvents nodeEvents)
            : base(model, parent, networkSyncronizationViewModel)
        {
            // _node is null when the model is not a Node (a passive speaker, a blank device).
            _node = _model as Node;
            _device = _model;
            _eventAggregator = eventAggregator;
            // Caliburn's Subscribe routes every message type this class handles to it: session
            // changes, preferences, locate state, match changes and name changes.
            _eventAggregator.Subscribe(this);
            _explorer = explorer;
            _deviceWindowHelper = deviceWindowHelper;
            _stateMachine = stateMachine;
            _windowGovernor = windowGovernor;
            _preferences = preferences;
            _wpfDeviceScreenManager = wpfDeviceScreenManager;
            // Also stored in a static so ObjectExplorerItem code, such as the sub-configuration
            // double-click, can reach the screen manager. The device item constructed most
            // recently sets the value.
            ObjectExplorerItem.WPFDeviceScreenManager = wpfDeviceScreenManager;
            _activeDocumentTracker = activeDocumentTracker;
            _discoveryManager = discoveryManager;
            _nodeAggregator = nodeAggregator;
            _nodeEvents = nodeEvents;
            _isAmplifier = _node != null && _node.Category == DeviceCategory.Amplifier;

            if (_node != null)
            {
                Populate(_node);
            }

            // Only want to subscribe to device events once so using this instead of Node.DeviceStateChanged
            _nodeEvents.DeviceStateChanged += _nodeEvents_DeviceStateChanged;
            // Online-status changes refresh IsSynced. Only a node model can raise this event.
            if (_node != null) _node.NodeOnlineStatusChanged += _node_NodeOnlineStatusChanged;
        }
        #endregion //Constructor

        #region Memory Management
        public void Dispose()
        {
            _discoveryManager.NodeOnline -= NodeJustCameOnline;
            _nodeEvents.DeviceStateChanged -= _nodeEvents_DeviceStateChanged;
            // A model that is not a node never hooked the preset or amp-mode events, so there is
            // nothing more to remove.
            if (_node == null)
            {
                return;
            }

            _node.NodePresetRecalled -= OnNodePresetRecalled;
            // Same condition as in PopulateOutputChannels, where the amp-mode handler was added:
            // an amplifier node that implements IHaveAmpMode.
            if (_node.Category == DeviceCategory.Amplifier)
            {
                var amp = _node as IHaveAmpMode;
                if (amp != null)
                {
                    amp.AmpModeChangeEventHandler -= AmpModeChangeEvent;
                }
            }
        }
        #endregion //Memory Management

        #region Event Handlers
        protected override System.Drawing.Image GDIImageHook(System.Drawing.Image treeViewImage)
        {
            return treeViewImage;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is matched.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is matched; otherwise, <c>false</c>.
        /// </value>
        public override bool IsMatched
        {
            get
            {
                // For a node, the node's own match state wins. The setter always writes the base
                // value, so for a node, setting IsMatched does not change what this getter
                // returns.
                if (_node != null)
                {
                    return _node.IsMatched;
                }

                return base.IsMatched;
            }
            set
            {
                base.IsMatched = value;
            }
        }

        public override bool IsLocating
        {
            get
            {
                // A device that is not a node never reports that it is locating.
                if (_node == null)
                {
                    return false;
                }

                return _node.IsLocateOn;
            }
        }

        public string ContainerInfo
        {
            get
            {
                IHaveVenueData venueNode = _node;
                var deviceInfo = _device as IBasicDeviceInfo;
                // Returns empty unless the model is a node with venue data in a container
                // (non-zero ContainerId) and the device implements IBasicDeviceInfo.
                if (venueNode == null || venueNode.VenueData == null || venueNode.VenueData.ContainerId == 0 || deviceInfo == null)
                {
                    return string.Empty;
                }

                int x = venueNode.VenueData.ContainerPosition.X;
                int y = venueNode.VenueData.ContainerPosition.Y;
                // Position counts from 1 in rack units. For example, X = 2 with RackHeightUnits =
                // 3 gives 2 * 3 + 1 = 7.
                double position = x * deviceInfo.RackHeightUnits + 1d;

                var info = new StringBuilder();
                info.Append(venueNode.VenueData.ContainerName);
                // For DPDA class ids, a positive Y shows the gridded node position. Otherwise it
                // shows position + 1, which is 8 in the example above.
                if (TeltaNexApplication.DPDAClassIDs.Contains(_node.ClassID))
                {
                    info.Append(" : ");
                    info.Append(y > 0 ? venueNode.VenueData.GriddedNodePosition.ToString() : (position + 1d).ToString());
                }
                else
                {
                    // Racks and cabinets show the position as is, while grids, arrays and stacks
                    // show position + 1. Any other container type shows only the container name.
                    switch (_node.ContainerType)
                    {
                        case DeviceContainerType.Rack:
                        case DeviceContainerType.Cabinet:
                            info.Append(" : ");
                            info.Append(position.ToString());
                            break;
                        case DeviceContainerType.Grid:
                        case DeviceContainerType.Array:
                        case DeviceContainerType.Stack:
                            info.Append(" : ");
                            info.Append((position + 1d).ToString());
                            break;
                    }
                }

                return info.ToString();
            }
        }

        public string OnlineName
        {
            // Reads and writes the base class DisplayName directly.
            get { return base.DisplayName; }
            set { base.DisplayName = value; }
        }

        public override bool AreChildrenSorted
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is filtered.
        /// </summary>
        /// <param name="filter">The current filter.</param>
        /// <returns>True if this instance is of that type.</returns>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            return filter.HasFlag(ExplorerFilter.Apparatus);
        }

        public override bool IsSelectable
        {
            // Blank devices stay in the tree but cannot be selected.
            get { return base.IsSelectable && !(_device is IBlankDevice); }
        }
        #endregion

        #region IVenueExplorerItemViewModel
        public string Address
        {
            // Uses _node directly, so it assumes a node model. IsSynced below does the same.
            get { return _node.Address.ToString(); }
        }

        public bool IsSynced
        {
            get { return _node.Online; }
        }
        #endregion //IVenueExplorerItemViewModel

        #region IDragSource
        public override object ProvideDataObject()
        {
            // Wraps this item's node in a one-element list under the "Node" data format.
            var nodes = new List<Node> { _node };
            return new DataObject(@"Node", nodes);
        }

        #endregion //IDragSource

        #region INetworkSynchronizationViewModel
        public void Handle(ISessionChangedMessage message)
        {
            // With no subscribers, the message is ignored.
            if (_sessionChanged != null)
            {
                _sessionChanged(message);
            }
        }

        public event SessionChangedEventHandler SessionChanged
        {
            add
            {
                _sessionChanged += value;
            }
            remove
            {
                if (_sessionChanged != null)
                {
                    _sessionChanged -= value;
                }
            }
        }
        #endregion

        public void PopulateLinkItems()
        {

        }

        /// <summary>
        /// Populates the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void Populate(Node node)
        {
            // Hooks amp-mode changes first. It then hooks preset recalls again, adds one child per
            // virtual device that produces an item, and finally checks whether the node is online.
            PopulateOutputChannels(node);

            // Removed before it is added too, so each repopulate keeps a single subscription.
            node.NodePresetRecalled -= OnNodePresetRecalled;
            node.NodePresetRecalled += OnNodePresetRecalled;

            foreach (var virtualDevice in node.VirtualDevices)
            {
                // Null virtual devices are skipped, and so are those whose MakeExplorerItem
                // returns null.
                var item = virtualDevice == null ? null :
                    virtualDevice.MakeExplorerItem(this, _explorer, NodeCollectionManager.Instance, _windowGovernor, _preferences, _stateMachine, _deviceWindowHelper);
                if (item != null)
                {
                    Children.Add(item);
                }
            }

            SubscribeToNode(node);
        }

        public void Repopulate()
        {
            // Children that implement IDisposable are disposed before the list is cleared. ToList
            // takes a snapshot, so the loop does not enumerate Children while items are being
            // disposed.
            foreach (var explorerItemViewModel in Children.OfType<IDisposable>().ToList())
            {
                explorerItemViewModel.Dispose();
            }

            Children.Clear();
            Populate(_model as Node);
        }

        private void OnNodePresetRecalled(Node node)
        {
            // Acts only on a node at this item's address, and only in the Preset category. Its
            // virtual-device items are added to the existing children without clearing them first.
            if ((node.Address == _node.Address) && (node.Category == DeviceCategory.Preset))
            {
                foreach (var virtualDevice in node.VirtualDevices)
                {
                    var item = virtualDevice == null ? null :
                        virtualDevice.MakeExplorerItem(this, _explorer, NodeCollectionManager.Instance, _windowGovernor, _preferences, _stateMachine, _deviceWindowHelper);
                    if (item != null)
                    {
                        Children.Add(item);
                    }
                }
            }
        }


        private void SubscribeToNode(Node node)
        {
            // check online status
            var onlineNode = _discoveryManager.GetOnlineNode(node.Address);
            if (onlineNode == null)
            {
                _discoveryManager.NodeOnline -= NodeJustCameOnline;
                _discoveryManager.NodeOnline += NodeJustCameOnline;
            }
        }

        private void NodeJustCameOnline(IDetectedNode node)
        {
            // Matches on key, unhooks itself and runs SubscribeToNode again. That hooks the event
            // once more only if the discovery manager still reports no online node at the address.
            if (node.Key.Equals(_model.Key))
            {
                _discoveryManager.NodeOnline -= NodeJustCameOnline;
                SubscribeToNode((Node)_model);
            }
        }

        private void PopulateOutputChannels(Node node)
        {
            if (node == null)
            {
                return;
            }

            // Only an amplifier node that implements IHaveAmpMode gets the amp-mode handler. This
            // method adds no child items itself.
            if (node.Category == DeviceCategory.Amplifier)
            {
                var amp = node as IHaveAmpMode;
                if (amp != null)
                {
                    amp.AmpModeChangeEventHandler -= AmpModeChangeEvent;
                    amp.AmpModeChangeEventHandler += AmpModeChangeEvent;
                }
            }
        }

        private void AmpModeChangeEvent(object sender)
        {
            // Cache off the Function GroupItem if it exists
            var function = Children.FirstOrDefault(d => d is IFunctionStateVariableExplorerItem);

            // Re-make Channels
            Children.Clear();
            // Populate rebuilds the virtual-device children and hooks the events again. The cached
            // function item is then appended, so it ends up last.
            Populate(_node);

            // Put the Function group back to the bottom.
            if (function != null)
            {
                Children.Add(function);
            }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            // Opens the device view for the model, whether or not it is a node.
            _deviceWindowHelper.ShowDeviceView(_model);
        }

        public void Handle(ExplorerItemIsMatchChangedMessage message)
        {
            if (_node != null)
            {
                // Copies the match state from the message's node when its address equals this
                // node's address.
                if (message.Node.Address == _node.Address)
                {
                    IsMatched = message.Node.IsMatched;
                }
            }
        }

        [Browsable(false)]
        public bool CanDoubleClickNonSelectable { get { return false; } }

        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // Only a real change of selection goes on. Setting the same value again neither
                // locates nor notifies.
                if (_isSelected != value)
                {
                    base.IsSelected = value;

                    if (_node != null && _node.IsMatched)
                    {
                        // For a matched node the new selection is passed on, so selecting may
                        // start locating and deselecting passes false.
                        _node.LocateIfAutoLocateIsOn(_isSelected);
                    }

                    NotifyOfPropertyChange(() => IsLocating);
                }
            }
        }

        public override bool IsFlashing
        {
            get { return base.IsFlashing; }
            set
            {
                // Only a matched node may flash; otherwise flashing is forced off. Uses _node
                // directly, so it assumes a node model.
                if (_node.IsMatched)
                {
                    base.IsFlashing = value;
                }
                else
                {
                    base.IsFlashing = false;
                }
            }
        }

        public void Handle(LocateStateChangedMessage message)
        {
            // Locating starts or stops only for a selected, matched node, but every item raises a
            // change for IsLocating.
            if (IsSelected)
            {
                if (_node != null && _node.IsMatched)
                {
                    _node.Locate(message.IsAutoLocateOn);
                }
            }

            NotifyOfPropertyChange(() => IsLocating);
        }

        private void _nodeEvents_DeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            if (_node != null)
            {
                // The device-state event fires for all devices, so it is filtered by this node's
                // address.
                if (_node.Address == nodeAddress)
                {
                    NotifyOfPropertyChange(() => IsLocating);
                }
            }
        }

        #region Private Event Handlers
        private void _node_NodeOnlineStatusChanged(Node node)
        {
            if (_node != null)
            {
                if (_node.Address == node.Address)
                {
                    NotifyOfPropertyChange(() => IsSynced);
                }
            }
        }
        #endregion

        public void Handle(ApplicationPreferencesEvent message)
        {
            // The device-info display follows the preference only when
            // HasDeviceInfoVerbosityChanged reports a change. The display name is refreshed either
            // way.
            if (HasDeviceInfoVerbosityChanged)
                _isDisplayingDeviceInfo = _preferences.AllowDeviceExplorerVerbosity;

            NotifyOfPropertyChange(() => DisplayName);
        }

        public void Handle(ExplorerItemNameChangedMessage message)
        {
            if (message == null)
            {
                return;
            }

            // Looks up the renamed item by key. Items that are not gridded node collections are
            // ignored.
            var venueItem = _explorer.FindVenueItemByKey(message.Key);
            if (venueItem != null)
            {
                var griddedCollection = ((ITreeViewItem)venueItem).Model as IGriddedNodeCollection;
                // ContainerInfo is refreshed only when the renamed gridded collection's new name
                // equals this device's stored container name (a device that is not a node has none).
                if (griddedCollection != null && _node != null
                    && ((INameable)griddedCollection).Name.Equals(message.NewName)
                    && _node.VenueData.ContainerName.Equals(((INameable)griddedCollection).Name))
                {
                    NotifyOfPropertyChange(() => ContainerInfo);
                }
            }
        }
    }
}
