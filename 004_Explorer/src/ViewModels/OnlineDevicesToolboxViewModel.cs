/*
 * Keeps a list of tree items whose venue nodes have come online, and lets the user start or stop
 * locating either the selected device or every device under the selected container. The list is
 * filled from node-sync events, using the parent of each matched explorer item. It is cleared on
 * file new, file clear, a switch between the Create and Load workflows, and Dispose. Leaving
 * online mode deselects every item and stops locating, but keeps the items. Locate requests go to
 * the discovery manager by device address. The button caption is recomputed from the current
 * selection when the selection changes and whenever a device changes state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Caliburn.Micro;
using Controls;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;


namespace Explorer.ViewModels
{
    public class OnlineDevicesToolboxViewModel : AuxiliaryScreen, IOnlineDevicesToolboxViewModel,
        IHandleModeChanged<IModeEnteringMessage>, IHandleModeChanged<IModeLeftMessage>,
        IHandle<FileNewEvent>, IHandle<FileClearEvent>, IHandle<PMNodeSyncCompletedEvent>, IHandle<PMMatchedContainerItemExpansionEvent>,
        IDisposable
    {
        /// <summary>
        /// Caption shown while the selected item has nothing locating; UpdateLocateButtonText
        /// switches between this and STOP_LOCATE_TEXT.
        /// </summary>
        private const string LOCATE_TEXT = "Locate Devices";
        private const string STOP_LOCATE_TEXT = "Stop Locate Devices";
        /// <summary>
        /// Holds parent tree items of nodes that came online; Handle(PMNodeSyncCompletedEvent)
        /// checks Contains first, so each parent appears at most once.
        /// </summary>
        private readonly ObservableCollection<ITreeViewItem> _onlineDevices = new ObservableCollection<ITreeViewItem>();
        private readonly IWindowRemote _remote;
        private readonly IEventAggregator _events;
        private readonly INodeAggregator _nodeAggregator;
        private readonly IDiscoveryManager _discoveryManager;
        private readonly IStateMachine _stateMachine;
        private readonly IWindowGovernor _windowGoverner;
        private readonly INetworkInitializer _netIntializer;
        private readonly INodeEvents _ncmEvents;
        private readonly ITreeItemStore _explorerStore;
        private readonly IPMNodeCollectionManager _pmNCM;
        private readonly IActiveDocumentTracker _activeDocumentTracker;
        /// <summary>
        /// Starts as LOCATE_TEXT in the constructor and is only changed through the
        /// LocateButtonText setter.
        /// </summary>
        private string _locateButtonText;

        public OnlineDevicesToolboxViewModel(IEventAggregator events, INodeAggregator nodeAggregator,
                                             IGoOnlineDriverFactory goOnlineDriverFactory,
                                             IDiscoveryManager dm, ISynchronizeInvoke sync,
                                             IStateMachine stateMachine,
                                             ICommonRemoteFactory commonRemoteFactory,
                                             IWindowGovernor windowGovernor,
                                             IDebugToolsPreferences debugPrefs,
                                             IGeneralSettingsPreferences generalPrefs,
                                             ICrownFunctionSVStore crownFunctionSvStore,
                                             INetworkInitializer netInitializer,
                                             ISVNotificationProvider svNotificationProvider,
                                             INodeEvents ncmEvents,
                                             ITreeItemStore explorerStore,
                                             IPMNodeCollectionManager pmNCM,
                                             IActiveDocumentTracker activeDocumentTracker)
        {
            GuardClause.Confirm("OnlineDevicesToolboxViewModel constructor", events, nodeAggregator, 
                                goOnlineDriverFactory, dm, stateMachine, windowGovernor, debugPrefs,
                                generalPrefs, crownFunctionSvStore, netInitializer, svNotificationProvider, 
                                ncmEvents, explorerStore, pmNCM);

            DisplayName = "Online Devices";
            // The factory receives a delegate returning this view model rather than the instance
            // itself.
            _remote = commonRemoteFactory.CreateRemote(() => this, WaysToDisappear.X);

            _events = events;
            _nodeAggregator = nodeAggregator;
            _discoveryManager = dm;
            _stateMachine = stateMachine;
            _windowGoverner = windowGovernor;
            _netIntializer = netInitializer;
            _ncmEvents = ncmEvents;
            _explorerStore = explorerStore;
            _pmNCM = pmNCM;
            _activeDocumentTracker = activeDocumentTracker;

            _locateButtonText = LOCATE_TEXT;

            // The aggregator subscription delivers the file, sync and expansion events handled
            // below. The state machine subscriptions deliver mode messages for the three pre-show
            // workflows and the online mode.
            _events.Subscribe(this);
            _stateMachine.Subscribe(this, Foundation.PMPreShowWorkflow.Modify);
            _stateMachine.Subscribe(this, Foundation.PMPreShowWorkflow.Create);
            _stateMachine.Subscribe(this, Foundation.PMPreShowWorkflow.Load);
            _stateMachine.Subscribe(this, Foundation.PMOnlineControl.PMOnline);
            // Detached again in Dispose; until then every device state change recomputes the
            // button caption.
            _ncmEvents.DeviceStateChanged += OnDeviceStateChanged;
        }

        public ObservableCollection<ITreeViewItem> OnlineDevices
        {
            get { return _onlineDevices; }
        }

        public ITreeViewItem SelectedTreeItem { get; set; }

        /// <summary>
        /// True only for a device or a node collection, the two model kinds SetLocateForMatchedItem
        /// can act on; any other selection disables locating.
        /// </summary>
        public bool CanLocate
        {
            get { return SelectedTreeItem != null && (SelectedTreeItem.Model is IAddressableDevice || 
                                                      SelectedTreeItem.Model is INodeCollection);
            }
            // no call to NotifyOfPropertyChange since we want this to evaluate on TreeView_SelectedItemChanged event
        }

        public string LocateButtonText
        {
            get { return _locateButtonText; }
            // Raises a change notification only when the text actually differs, so repeated
            // recomputation with the same result stays silent.
            set
            {
                if(_locateButtonText != value)
                {
                    _locateButtonText = value;
                    NotifyOfPropertyChange(() => LocateButtonText);
                }
            }
        }

        /// <summary>
        /// Unhooks the device-state handler before emptying the list, so the node events source
        /// stops calling into this instance.
        /// </summary>
        public void Dispose()
        {
            _ncmEvents.DeviceStateChanged -= OnDeviceStateChanged;
            ClearMatchedCollection();
        }

        public IWindowRemote Remote { get { return _remote; } }

        public DockManagerSettings DefaultDisplaySettings
        {
            get
            {
                // A new settings object is built on every read, docked at the top of the pane
                // area.
                return new DockManagerSettings(false, PaneLocation.DockedTop, true, true, false, false, false, false, null);
            }
        }

        public DocumentOrderOptions DockOrder { get { return DocumentOrderOptions.Unordered; } }
        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }
        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }

        /// <summary>
        /// Looks up the explorer item by the online node's key and adds its parent, not the item
        /// itself. For example, two devices under one container that come online add that container
        /// once. Offline nodes remove nothing. The change notification is raised even when nothing
        /// was added.
        /// </summary>
        public void Handle(PMNodeSyncCompletedEvent message)
        {
            ITreeViewItem matched = _explorerStore.FindVenueItemByKey(message.OnlineNode.Key);
            if (matched != null)
            {
                if (message.OnlineNode.Online)
                {
                    ITreeViewItem parent = matched.Parent;
                    if (parent != null && (!OnlineDevices.Contains(parent)))
                    {
                        OnlineDevices.Add(parent);
                    }
                }
            }
            NotifyOfPropertyChange(() => OnlineDevices);
        }

        public void OnOnlineDevicesLoaded(object sender, RoutedEventArgs e)
        {
            // Zoom-to-fit runs only when the active document supports zoom and is also a venue
            // view model; otherwise loading does nothing.
            IZoomSupport zoomSupportedDoc = _activeDocumentTracker.ActiveDocument as IZoomSupport;
            if (zoomSupportedDoc != null)
            {
                IPMVenueViewModel pmVenueVM = zoomSupportedDoc as IPMVenueViewModel;
                if (pmVenueVM != null)
                {
                    pmVenueVM.AutoZoomToFit();
                }
            }
        }

        /// <summary>
        /// SelectedTreeItem must be set before the caption is computed, because
        /// UpdateLocateButtonText reads it. CanLocate is notified here because its getter never
        /// raises a notification.
        /// </summary>
        public void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> eventArgs)
        {
            SelectedTreeItem = eventArgs.NewValue as ITreeViewItem;

            UpdateLocateButtonText(SelectedTreeItem);
            NotifyOfPropertyChange(() => CanLocate);
        }

        /// <summary>
        /// Acts as a toggle. If anything under the selection is already locating, locating is
        /// stopped; otherwise it is started. For a container, one child that is locating makes the
        /// call stop all of its children.
        /// </summary>
        public void LocateOrStopLocate()
        {
            if (!CanLocate)
            {
                return;
            }
            bool isLocatingAlready = IsLocatingAlready(SelectedTreeItem);
            SetLocateForMatchedItem(SelectedTreeItem, !isLocatingAlready);
        }

        public void Handle(IModeLeftMessage message)
        {
            // Only leaving the online mode reacts. The items stay in the list; they are only
            // deselected and their locating is stopped.
            if (message.CallingMode.Equals(PMOnlineControl.PMOnline))
            {
                UnSelectAllItems(OnlineDevices.ToList());
                StopLocatingAllMatchedDevices();
            }
        }

        public void Handle(FileNewEvent message)
        {
            UnselectAndClearMatchedCollection();
        }
        public void Handle(FileClearEvent message)
        {
            UnselectAndClearMatchedCollection();
        }

        /// <summary>
        /// Clears only on a direct switch between Create and Load, in either direction; entering
        /// any other mode keeps the list.
        /// </summary>
        public void Handle(IModeEnteringMessage message)
        {
            if ((message.ModesLeaving.Contains(PMPreShowWorkflow.Create) && 
                            message.CallingMode.Equals(PMPreShowWorkflow.Load)) ||
                            (message.ModesLeaving.Contains(PMPreShowWorkflow.Load) &&
                            message.CallingMode.Equals(PMPreShowWorkflow.Create)))
            {
                UnselectAndClearMatchedCollection();
            }
        }

        /// <summary>
        /// Expanding a matched container selects it and starts locating its devices; collapsing
        /// deselects it and stops them.
        /// </summary>
        public void Handle(PMMatchedContainerItemExpansionEvent message)
        {
            if (message != null && message.ContainerItem != null)
            {
                SetSelectionForMatchedItem(message.ContainerItem, message.IsExpanded);
            }
        }

        /// <summary>
        /// Same effect as leaving online mode: the list keeps its items but nothing stays selected
        /// or locating.
        /// </summary>
        public void ClearTreeSelection()
        {
            UnSelectAllItems(OnlineDevices.ToList());
            StopLocatingAllMatchedDevices();
        }

        /// <summary>
        /// Only the top-level items are visited; each container item reaches its child devices
        /// through SetLocateForDevicesInContainer.
        /// </summary>
        private void StopLocatingAllMatchedDevices()
        {
            foreach (ITreeViewItem item in OnlineDevices)
            {
                SetLocateForMatchedItem(item, false);
            }
        }

        /// <summary>
        /// A device reports its own IsLocateOn flag. A container with children reports true if any
        /// child model is an addressable device with locate on. Anything else, including null,
        /// gives false. Example: a container with children A (off) and B (on) returns true.
        /// </summary>
        private bool IsLocatingAlready(ITreeViewItem explorerItem)
        {
            if (explorerItem == null)
            {
                return false;
            }

            IAddressableDevice device = explorerItem.Model as IAddressableDevice;
            INodeCollection container = explorerItem.Model as INodeCollection;
            if (device != null)
            {
                return device.IsLocateOn;
            }

            if (container != null && explorerItem.Children.Count > 0)
            {
                return explorerItem.Children.Any(d =>
                {
                    if (d.Model != null)
                    {
                        var addressable = d.Model as IAddressableDevice;
                        return addressable != null && addressable.IsLocateOn;
                    }
                    return false;
                });
            }
            return false;
        }

        /// <summary>
        /// The caption is derived from the same check that LocateOrStopLocate uses, so it matches
        /// the action the button will take.
        /// </summary>
        private void UpdateLocateButtonText(ITreeViewItem explorerItem)
        {
            LocateButtonText = IsLocatingAlready(explorerItem) ? STOP_LOCATE_TEXT : LOCATE_TEXT;
        }

        /// <summary>
        /// Anything that is not a tree item is ignored. Containers pass isDiscovered as false, so
        /// their children are treated as addressable devices.
        /// </summary>
        private void SetLocateForMatchedItem(object matchedItem, bool locate)
        {
            ITreeViewItem explorerItem = matchedItem as ITreeViewItem;
            if (explorerItem != null)
            {
                IAddressableDevice device = explorerItem.Model as IAddressableDevice;
                INodeCollection container = explorerItem.Model as INodeCollection;
                if (device != null)
                {
                    SetLocateForDevice(device, locate);
                }
                else if (container != null)
                {
                    SetLocateForDevicesInContainer(explorerItem, locate, false);
                }
            }
        }

        private void UnselectAndClearMatchedCollection()
        {
            UnSelectAllItems(OnlineDevices.ToList());
            ClearMatchedCollection();
        }

        private void ClearMatchedCollection()
        {
            OnlineDevices.Clear();
        }

        /// <summary>
        /// isDiscovered chooses which interface each child model is cast to. A child that does not
        /// match becomes null, and SetLocateForDevice ignores it.
        /// </summary>
        private void SetLocateForDevicesInContainer(ITreeViewItem container, bool locate, bool isDiscovered)
        {
            if (container == null)
            {
                return;
            }
            foreach (ITreeViewItem item in container.Children)
            {
                ITreeViewItem explorerItem = item;
                if (explorerItem != null && explorerItem.Model != null)
                {
                    object nodeDevice = null;
                    if (isDiscovered)
                    {
                        nodeDevice = explorerItem.Model as IDiscoveredDeviceModel;
                    }
                    else
                    {
                        nodeDevice = explorerItem.Model as IAddressableDevice;
                    }
                    SetLocateForDevice(nodeDevice, locate);
                }
            }
        }

        /// <summary>
        /// When the node implements both interfaces, the discovered-device address and flag are
        /// used. Address 0 means no request is sent at all.
        /// </summary>
        private void SetLocateForDevice(object node, bool locate)
        {
            IDiscoveredDeviceModel discoveredDevice = node as IDiscoveredDeviceModel;
            IAddressableDevice nodeDevice = node as IAddressableDevice;
            if (discoveredDevice == null && nodeDevice == null)
            {
                return;
            }
            bool alreadyLocating = false;
            ushort address = 0;
            if (discoveredDevice != null)
            {
                address = discoveredDevice.Address;
                alreadyLocating = discoveredDevice.IsLocating;
            }
            else if (nodeDevice != null)
            {
                address = nodeDevice.Address;
                alreadyLocating = nodeDevice.IsLocateOn;
            }
            if (address == 0)
            {
                return;
            }

            // A start request is sent even when the device is already locating, whereas a stop
            // request is sent only when it is currently locating.
            if (locate)
            {
                _discoveryManager.LocateDevice(address, true, false);
                return;
            }

            if (!locate)
            {
                if (alreadyLocating)
                {
                    _discoveryManager.LocateDevice(address, false, false);
                }
            }
        }

        /// <summary>
        /// The selection flag is set before locating changes, and the same boolean drives both.
        /// </summary>
        private void SetSelectionForMatchedItem(object matchedItem, bool select)
        {
            ITreeViewItem explorerItem = matchedItem as ITreeViewItem;
            if (explorerItem != null)
            {
                explorerItem.IsSelected = select;
                IAddressableDevice device = explorerItem.Model as IAddressableDevice;
                INodeCollection container = explorerItem.Model as INodeCollection;
                if (device != null)
                {
                    SetLocateForDevice(device, select);
                }
                else if (container != null)
                {
                    SetLocateForDevicesInContainer(explorerItem, select, false);
                }
            }
        }

        /// <summary>
        /// Clears selection on every descendant by recursing into children. Each level iterates a
        /// ToList snapshot rather than the live collection.
        /// </summary>
        private void UnSelectAllItems(List<ITreeViewItem> collection)
        {
            foreach (ITreeViewItem explorerItem in collection)
            {
                ITreeViewItem item = explorerItem;
                if (item != null)
                {
                    item.IsSelected = false;
                }

                if (explorerItem.Children != null && explorerItem.Children.Count > 0)
                {
                    UnSelectAllItems(explorerItem.Children.ToList());
                }
            }
        }

        /// <summary>
        /// The address and state are ignored; only the caption for the current selection is
        /// refreshed.
        /// </summary>
        private void OnDeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            UpdateLocateButtonText(SelectedTreeItem);
        }
    }
}
