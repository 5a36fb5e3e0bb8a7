/*
 * Maintains a WPF tool-window view model whose DiscoveredDevices tree holds device items and
 * collection items with device children. Event-aggregator messages add, move, rename and remove
 * entries in that tree. The tree selection drives a locate toggle: the discovery manager starts or
 * stops locating the selected device, or each device in a selected collection, and device-state
 * events from the node-events source refresh the button label. Leaving the match-devices mode or
 * clearing the selection deselects the whole tree and stops locating. Dispose detaches the two
 * node-event handlers that the constructor attaches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Controls;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using Utilities;

namespace Explorer.ViewModels
{
    /// <summary>
    /// Acts as a message handler for explorer discovery messages and for mode-left notifications
    /// from the state machine, and as a drag source for discovered devices and collections.
    /// </summary>
    public class MatchDevicesToolboxViewModel : AuxiliaryScreen, IMatchDevicesToolboxViewModel, IHandleModeChanged<IModeLeftMessage>, IDisposable
    {
        private IWindowRemote _remote;
        /// <summary>
        /// LocateButtonText switches between this label and STOP_LOCATE_TEXT, depending on whether
        /// the selected item is already locating.
        /// </summary>
        private const string LOCATE_TEXT = "Locate Devices";
        private const string STOP_LOCATE_TEXT = "Stop Locate Devices";
        bool _isMultiSelect;
        /// <summary>
        /// Is true only while DoDragDrop runs, so a second mouse-down during a drag does not start
        /// a nested drag. The finally block in the mouse handler clears it.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Top-level tree items. A collection item holds its devices as Children, and lookups and
        /// removals search one level below the top.
        /// </summary>
        readonly ObservableCollection<IVenueExplorerItem> _discoveredDevices = new ObservableCollection<IVenueExplorerItem>();
        private IEventAggregator _events;
        private INodeAggregator _nodeAggregator;
        private IDiscoveryManager _discoveryManager;
        private IStateMachine _stateMachine;
        private IWindowGovernor _windowGoverner;
        private INetworkInitializer _netIntializer;
        private INodeEvents _ncmEvents;

        private ITreeItemStore _explorerStore;
        private IPMNodeCollectionManager _pmNCM;

        private string _locateButtonText;

        /// <summary>
        /// Stores the collaborators and subscribes to the event aggregator so the Handle overloads
        /// receive messages. It also subscribes to four state-machine transitions. The
        /// IsMatchedChanged and DeviceStateChanged handlers attached at the end are removed again
        /// in Dispose.
        /// </summary>
        public MatchDevicesToolboxViewModel(
            IEventAggregator events,
            INodeAggregator nodeAggregator,
            IGoOnlineDriverFactory goOnlineDriverFactory,
            IDiscoveryManager dm,
            ISynchronizeInvoke sync,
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
            IPMNodeCollectionManager pmNCM)
        {
            GuardClause.Confirm("MatchDevicesToolboxViewModel constructor", events, nodeAggregator,
                goOnlineDriverFactory, dm, stateMachine, windowGovernor, debugPrefs, generalPrefs, crownFunctionSvStore, netInitializer,
                svNotificationProvider, ncmEvents, explorerStore, pmNCM);
            DisplayName = "Match Devices";
            // Passes a delegate that returns this view model instead of passing the instance
            // itself.
            _remote = commonRemoteFactory.CreateRemote(() => this);
            _events = events;
            _nodeAggregator = nodeAggregator;
            _discoveryManager = dm;
            _stateMachine = stateMachine;
            _windowGoverner = windowGovernor;
            _netIntializer = netInitializer;
            _ncmEvents = ncmEvents;
            _explorerStore = explorerStore;
            _pmNCM = pmNCM;
            _locateButtonText = LOCATE_TEXT;
            _events.Subscribe(this);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.EnterPMAutomaticallyRouting);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.EnterPMManuallyRouting);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.EnterPMOffline);
            // Handle(IModeLeftMessage) acts only when the calling mode equals this transition.
            _stateMachine.Subscribe(this, PMOnlineControl.EnterMatchDevicesToolbox);
            _ncmEvents.IsMatchedChanged += IsMatchedChanged;
            _ncmEvents.DeviceStateChanged += OnDeviceStateChanged;
        }

        public ObservableCollection<IVenueExplorerItem> DiscoveredDevices
        {
            get { return _discoveredDevices; }
        }

        public IWindowRemote Remote
        {
            get { return _remote; }
        }

        #region IWindowViewModel implemented Properties
        public DockManagerSettings DefaultDisplaySettings
        {
            // Docks the pane on the left. The remaining flags are passed by position, so their
            // order must match the DockManagerSettings constructor.
            get { return new DockManagerSettings(true, PaneLocation.DockedLeft, true, true, false, false, false, false, null); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.DontCare; }
        }

        public IVenueElementKey AssociatedElementKey
        {
            // No venue element is tied to this window.
            get { return null; }
        }

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// This is used by the multi select treeview behavior
        /// </summary>
        public bool IsMultiSelect
        {
            get { return _isMultiSelect; }
            // Turning multi-select on selects and locates every sibling device in the collection
            // of each selected device. Turning it off only deselects the whole tree recursively.
            // Devices that are already locating keep locating.
            set
            {
                _isMultiSelect = value;
                if (_isMultiSelect)
                {
                    // Scans only top-level items and keeps those that are selected and carry a
                    // discovered-device model.
                    var selectedItem = DiscoveredDevices.Where(d => d.IsSelected && (d.Model as IDiscoveredDeviceModel) != null).ToList();
                    if (selectedItem.Count > 0)
                    {
                        SetSelectionAndLocateForContainerDevices(selectedItem, _isMultiSelect);
                    }
                }
                else
                {
                    UnSelectAllItems(DiscoveredDevices.OfType<ITreeViewItem>().ToList());
                }
            }
        }

        /// <summary>
        /// Gets whether the DPDAs can be reset
        /// </summary>
        /// <returns>True, if and only if all selected devices are DPDAs</returns>
        public bool CanResetDPDADevices
        {
            // Counts only selected devices that have product info, venue data and device info;
            // other selected items are ignored. For example, two selected DPDAs named "A" and ""
            // give counts of 2 and 2, but the name check fails, so the result is false. One DPDA
            // plus one other qualifying device gives 2 against 1, so the result is false.
            get
            {
                var numberOfDPDASelected = 0;
                var numberOfDevicesSelected = 0;
                var isNameValid = true;
                foreach (var treeViewItem in this.DiscoveredDevices)
                {
                    var device = treeViewItem.Model as IDiscoveredDeviceModel;
                    if (treeViewItem.IsSelected && device != null && device.ProductInfo != null && device.VenueData != null && device.ProductInfo.DeviceInfo != null)
                    {
                        numberOfDevicesSelected++;
                        // A device counts as a DPDA only when its container type is DPDA and its
                        // class ID is in the application's DPDA class list. Only DPDAs have their
                        // container name checked.
                        if (device.ProductInfo.DeviceInfo.ContainerType == DeviceContainerType.DPDA && TeltaNexApplication.DPDAClassIDs.Contains(device.ClassID))
                        {
                            numberOfDPDASelected++;
                            isNameValid &= !string.IsNullOrWhiteSpace(device.VenueData.ContainerName);
                        }
                    }
                }
                if (numberOfDevicesSelected == numberOfDPDASelected && numberOfDPDASelected > 0)
                {
                    return isNameValid;
                }
                return false;
            }
        }
        
        public string LocateButtonText
        {
            get { return _locateButtonText; }
            set
            {
                // Raises the change notification only when the label actually differs, so repeated
                // refreshes from state events do not churn bindings.
                if (_locateButtonText != value)
                {
                    _locateButtonText = value;
                    NotifyOfPropertyChange(() => LocateButtonText);
                }
            }
        }

        /// <summary>
        /// Has no change notification of its own. Toolbox_SelectionChanged sets it and then raises
        /// CanLocate itself.
        /// </summary>
        public ITreeViewItem SelectedTreeItem { get; set; }

        public bool CanLocate
        {
            get
            {
                // Locate is offered only for device or collection items. Any other model, or no
                // selection, disables it.
                return SelectedTreeItem != null && (SelectedTreeItem.Model is IDiscoveredDeviceModel || SelectedTreeItem.Model is IDiscoveredCollectionModel);
            }
        }

        /// <summary>
        /// Detaches only the two node-event handlers. The aggregator and state-machine
        /// subscriptions made in the constructor are not undone here.
        /// </summary>
        public void Dispose()
        {
            _ncmEvents.IsMatchedChanged -= IsMatchedChanged;
            _ncmEvents.DeviceStateChanged -= OnDeviceStateChanged;
        }

        #region IHandle methods

        /// <summary>
        /// A device whose tree parent is a collection is represented by that parent. The parent is
        /// added once, and if a top-level collection with the same key already exists, only a
        /// DiscoveredDevices change is raised. A standalone device is appended, and an existing
        /// entry with the same ID is removed first, so rediscovery moves it to the end. Devices
        /// without VenueData and collection-model items are ignored.
        /// </summary>
        public void Handle(ExplorerItemDiscoveredMessage message)
        {
            if (message.Item == null)
            {
                return;
            }
            var deviceItem = message.Item;
            if (deviceItem != null)
            {
                var discoveredDevice = message.Item.Model as IDiscoveredDeviceModel;
                var discoveredCollection = message.Item.Model as IDiscoveredCollectionModel;
                if (discoveredDevice != null)
                {
                    // The null-conditional leaves the collection info null for a parentless item,
                    // which sends it down the standalone path.
                    var hQContainerInfo = deviceItem.Parent?.Model as IDiscoveredCollectionModel;
                    if (discoveredDevice.VenueData != null)
                    {
                        if (hQContainerInfo != null)
                        {
                            var discoveredDevices = this.DiscoveredDevices.ToList();
                            var itemExists = false;
                            foreach (var item in discoveredDevices)
                            {
                                var collectionInDiscoveredDevice = item.Model as IDiscoveredCollectionModel;
                                // Matches on collection Key. One notification is raised for each
                                // matching top-level collection.
                                if (collectionInDiscoveredDevice != null && collectionInDiscoveredDevice.Key.Equals(hQContainerInfo.Key))
                                {
                                    itemExists = true;
                                    NotifyOfPropertyChange(() => DiscoveredDevices);
                                }
                            }
                            if (!itemExists)
                            {
                                // The parent is added only if it is an IVenueExplorerItem;
                                // otherwise nothing is added for this message.
                                var discoveredDeviceItem = deviceItem.Parent as IVenueExplorerItem;
                                if (discoveredDeviceItem != null)
                                {
                                    AddToDiscoveredDevices(discoveredDeviceItem);
                                }
                            }
                        }
                        else
                        {
                            // The lookup also finds the ID among the children of a collection, so
                            // the removal handler may take the child-removal path.
                            var item = FindByKeyInDiscoveredDevices(message.Item.ID);
                            if (item != null)
                            {
                                // Remove so we can add it to the end again.
                                var removedMessage = new ExplorerDiscoveredItemRemovedMessage { Key = message.Item.ID };
                                // Runs the removal synchronously before the append, so the item
                                // never appears twice.
                                this.Handle(removedMessage);
                            }
                            AddToDiscoveredDevices(deviceItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes a top-level item with this key, or a child of a collection with this key. An
        /// unknown key is ignored.
        /// </summary>
        public void Handle(ExplorerDiscoveredItemRemovingMessage message)
        {
            var discoveredItem = this.FindByKeyInDiscoveredDevices(message.Key);
            if (discoveredItem == null)
            {
                return;
            }
            this.RemoveFromDiscoveredDevices(discoveredItem);
        }

        /// <summary>
        /// Uses the same lookup and removal as the removing message, so whichever arrives first
        /// removes the item and the other finds nothing.
        /// </summary>
        public void Handle(ExplorerDiscoveredItemRemovedMessage message)
        {
            var discoveredItem = this.FindByKeyInDiscoveredDevices(message.Key);
            if (discoveredItem == null)
            {
                return;
            }
            this.RemoveFromDiscoveredDevices(discoveredItem);
        }
        

        /// <summary>
        /// Only the discovered-item subtype looks up an item; for any other name-change message the
        /// item stays null and the method returns. Collection items are left unchanged, and an
        /// unchanged name returns early.
        /// </summary>
        public void Handle(ExplorerItemNameChangedMessage message)
        {
            IVenueExplorerItem discoveredItem = null;
            if (message is ExplorerDiscoveredItemNameChangedMessage)
            {
                discoveredItem = this.FindByKeyInDiscoveredDevices(message.Key);
            }
            if (discoveredItem == null)
            {
                return;
            }

            var discoveredDevice = discoveredItem.Model as IDiscoveredDeviceModel;
            if (discoveredDevice != null)
            {
                if (discoveredDevice.Name == message.NewName)
                {
                    return;
                }

                var node = this._nodeAggregator.GetByHiQnetAddress(discoveredDevice.Address);
                // Skips the rename for an unmatched node only when the message is not the
                // discovered-item subtype.
                if (node != null && !node.IsMatched && !(message is ExplorerDiscoveredItemNameChangedMessage))
                {
                    return;   
                }

                discoveredDevice.Name = message.NewName;
                // Notifies on the collection property by name, so bindings re-read the list after
                // the model's name changed.
                NotifyOfPropertyChange("DiscoveredDevices");
            }
        }

        public void Handle(IModeLeftMessage message)
        {
            if (message.CallingMode.Equals(PMOnlineControl.EnterMatchDevicesToolbox))
            {
                // Deselects every level of the tree first, then sends stop-locate for all
                // discovered items.
                UnSelectAllItems(DiscoveredDevices.OfType<ITreeViewItem>().ToList());
                StopLocatingAllDiscoveredDevices();
            }
        }

        public void Handle(ExplorerDiscoveredItemNameChangedMessage message)
        {
            // The cast selects the base-message overload, so this call does not recurse into
            // itself.
            this.Handle((ExplorerItemNameChangedMessage)message);
        }

        /// <summary>
        /// Refreshes the button label from the current selection before passing the locate bit on
        /// to SetLocateAndFlashing for the message key.
        /// </summary>
        public void Handle(ExplorerItemDeviceStateChangedMessage message)
        {
            this.UpdateLocateButtonText(this.SelectedTreeItem);
            // Tests a single flag bit. Any state with enLocateOn set gives true, whatever other
            // flags are set.
            var locate = ((message.DeviceState & enDeviceState.enLocateOn) != 0);
            this.SetLocateAndFlashing(locate, message.Key);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Starts a drag of the tree's selected item. A device inside a collection drags the
        /// collection model, a standalone device drags its own model, and a collection drags
        /// itself.
        /// </summary>
        public void Toolbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            if (eventArgs.OriginalSource as FrameworkElement != null)
            {
                var clickedObject = eventArgs.OriginalSource as FrameworkElement;
                // Compares exact types, so only a plain GridViewColumnHeader suppresses the drag;
                // subclasses do not.
                if (clickedObject != null && clickedObject.GetType().Equals(typeof(GridViewColumnHeader)))
                {
                    return;
                }
            }

            if (!_isDragging)
            {
                // Stylus input is also accepted even when the left button state is not Pressed.
                if (eventArgs.LeftButton == MouseButtonState.Pressed || eventArgs.StylusDevice != null)
                {
                    var listView = sender as TreeView;
                    if (listView == null)
                    {
                        return;
                    }

                    try
                    {
                        _isDragging = true;
                        var selectedItem = listView.SelectedItem as IVenueExplorerItem;

                        if (selectedItem != null)
                        {
                            var deviceModel = selectedItem.Model as IDiscoveredDeviceModel;
                            var collectionModel = selectedItem.Model as IDiscoveredCollectionModel;
                            if (deviceModel != null)
                            {
                                // The parent check decides whether the whole collection is dragged
                                // instead of the single device.
                                var containerModel = selectedItem.Parent.Model as IDiscoveredCollectionModel;
                                if (containerModel != null)
                                {
                                    // DoDragDrop does not return until the drop ends, and
                                    // _isDragging stays true for that whole time.
                                    DragDrop.DoDragDrop(listView, containerModel, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
                                }
                                else
                                {
                                    DragDrop.DoDragDrop(listView, deviceModel, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
                                }
                            }
                            else if (collectionModel != null)
                            {
                                DragDrop.DoDragDrop(listView, collectionModel, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the drag are logged at high priority and not rethrown,
                        // so the view keeps running.
                        TeltaNexLog.Log(0, logType.Monitoring, logCategory.Exception, logPriority.High, DateTime.Now, "MatchDevicesToolbox.Toolbox_PreviewMouseMove", ex.ToString());
                    }
                    finally
                    {
                        // Clears the flag even after an exception, so later clicks can start a new
                        // drag.
                        _isDragging = false;
                    }
                }
            }
            
        }

        /// <summary>
        /// This is a event handler for the selection changed binded in the view and triggered when the user makes a new selection
        /// </summary>
        /// <param name="sender">contains the control from which the selection changed event originated</param>
        /// <param name="eventArgs">It contains the values of the selection changed event</param>
        public void Toolbox_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> eventArgs)
        {
            // A selection that is not an ITreeViewItem becomes null, which makes CanLocate false
            // and sets the label to the start text.
            this.SelectedTreeItem = eventArgs.NewValue as ITreeViewItem;
            this.UpdateLocateButtonText(this.SelectedTreeItem);
            this.NotifyOfPropertyChange(()=>CanLocate);
        }

        /// <summary>
        /// This is the event for the click of the Clear Selection button it stops all the locating node when there is no selection  
        /// </summary>
        public void ClearTreeSelection()
        {
            // Unlike turning multi-select off, this also sends stop-locate for every discovered
            // item.
            UnSelectAllItems(this.DiscoveredDevices.ToList<ITreeViewItem>());
            StopLocatingAllDiscoveredDevices();
        }

        /// <summary>
        /// Toggles locating for the selected item. If the device, or any device in the selected
        /// collection, is already locating, every device is stopped; otherwise every device is
        /// started. For example, a collection of three devices with one locating sends stop, and
        /// stop goes only to devices whose IsLocating is set.
        /// </summary>
        public void LocateOrStopLocate()
        {
            if (!this.CanLocate)
            {
                return;
            }
            var locate = !this.IsLocatingAlready(this.SelectedTreeItem);
            this.SetLocateForDiscoveredItem(this.SelectedTreeItem, locate);
        }

        /// <summary>
        /// Stop locating all the nodes
        /// </summary>
        private void StopLocatingAllDiscoveredDevices()
        {
            // Walks the top-level items; a collection entry expands to its container's child
            // devices inside SetLocateForDiscoveredItem.
            foreach (var item in DiscoveredDevices)
            {
                this.SetLocateForDiscoveredItem(item, false);
            }
        }

        private void UpdateLocateButtonText(ITreeViewItem explorerItem)
        {
            this.LocateButtonText = IsLocatingAlready(explorerItem) ? STOP_LOCATE_TEXT : LOCATE_TEXT;
        }

        /// <summary>
        /// A device reports its own IsLocating. A collection is locating if any child model is a
        /// locating device. A null item, or a collection with a missing or empty container, gives
        /// false.
        /// </summary>
        private bool IsLocatingAlready(ITreeViewItem explorerItem)
        {
            if (explorerItem == null)
            {
                return false;
            }
            var discoveredDevice = explorerItem.Model as IDiscoveredDeviceModel;
            var discoveredCollection = explorerItem.Model as IDiscoveredCollectionModel;

            if (discoveredDevice != null)
            {
                return discoveredDevice.IsLocating;
            }
            if (discoveredCollection != null && discoveredCollection.Container != null && discoveredCollection.Container.Children.Count > 0)
            {
                return discoveredCollection.Container.Children.Any(
                    d =>
                    {
                        if (d.Model != null)
                        {
                            var deviceModel = d.Model as IDiscoveredDeviceModel;
                            return deviceModel != null && deviceModel.IsLocating;
                        }
                        return false;
                    });
            }
            return false;
        }

        /// <summary>
        /// Keeps the container children that themselves implement IDiscoveredDeviceModel, in child
        /// order.
        /// </summary>
        private List<IDiscoveredDeviceModel> GetDiscoveredDevicesFromDiscoveredCollection(IDiscoveredCollectionModel discoveredCollection)
        {
            var onlineNodeList = new List<IDiscoveredDeviceModel>();
            IDiscoveredDeviceModel discoveredNode;
            foreach (var node in discoveredCollection.Container.Children)
            {
                discoveredNode = node as IDiscoveredDeviceModel;
                if (discoveredNode != null)
                {
                    onlineNodeList.Add(discoveredNode);
                }
            }
            return onlineNodeList;
        }

        /// <summary>
        /// Acts only when the discovery manager knows an online node at the storage node's address
        /// and the storage node is marked discovered.
        /// </summary>
        private void IsMatchedChanged(IAddressableDevice storageNode)
        {
            var onlineNode = _discoveryManager.GetOnlineNode(storageNode.Address);

            if (onlineNode != null && storageNode.IsDiscovered)
            {
                this.ProcessDiscoveredDevice(onlineNode);
            }
        }

        /// <summary>
        /// It perform the selection and locate action based on the user action
        /// </summary>
        /// <param name="onlineItems">discovered devices</param>
        /// <param name="select">true if user has checked the node otherwise false</param>
        private void SetSelectionAndLocateForContainerDevices(IList onlineItems, bool select)
        {
            // Skips DVCO devices and devices without product or device info. Each remaining device
            // whose parent is a collection applies the selection to all of its siblings. Two
            // selected siblings apply it to the same collection twice, which repeats the locate
            // calls.
            foreach (var item in onlineItems)
            {
                var explorerItem = item as ITreeViewItem;
                if (explorerItem != null)
                {
                    var discoveredDevice = explorerItem.Model as IDiscoveredDeviceModel;
                    if (discoveredDevice != null && discoveredDevice.ProductInfo != null && discoveredDevice.ProductInfo.DeviceInfo != null && discoveredDevice.ProductInfo.DeviceInfo.ContainerType != DeviceContainerType.DVCO)
                    {
                        var parentItem = explorerItem.Parent;
                        if (parentItem != null)
                        {
                            var model = parentItem.Model as IDiscoveredCollectionModel;
                            if (model != null)
                            {
                                this.SetChildDeviceSelectionAndLocate(parentItem, select);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike SetLocateForDevice, this sends stop even to devices that are not locating,
        /// because select is passed straight through as the locate flag.
        /// </summary>
        private void SetChildDeviceSelectionAndLocate(ITreeViewItem containerExplorerItem, bool select)
        {
            foreach (var item in containerExplorerItem.Children)
            {
                var device = item.Model as IDiscoveredDeviceModel;
                if (device != null)
                {
                    item.IsSelected = select;
                    _discoveryManager.LocateDevice(device.Address, select, false);
                }
            }
        }

        /// <summary>
        /// A device is located directly. A collection passes its container with isDiscovered true,
        /// so its children are read as discovered-device models.
        /// </summary>
        private void SetLocateForDiscoveredItem(Object onlineItems, bool locate)
        {
            var item = onlineItems as ITreeViewItem;
            if (item != null)
            {
                var discoveredDevice = item.Model as IDiscoveredDeviceModel;
                var discoveredContainer = item.Model as IDiscoveredCollectionModel;
                if (discoveredDevice != null)
                {
                    this._discoveryManager.LocateDevice(discoveredDevice.Address, locate, false);
                }
                else if (discoveredContainer != null)
                {
                    this.SetLocateForDevicesInContainer(discoveredContainer.Container, locate, true);
                }
            }
        }

        /// <summary>
        /// Recurses depth-first, clearing IsSelected on every level of the tree.
        /// </summary>
        private void UnSelectAllItems(List<ITreeViewItem> collection)
        {
            foreach (var item in collection)
            {
                var viewItem = item;
                if (viewItem != null)
                {
                    viewItem.IsSelected = false;
                }
                if (item.Children != null && item.Children.Count > 0)
                {
                    UnSelectAllItems(item.Children.ToList<ITreeViewItem>());
                }
            }
        }

        /// <summary>
        /// Occurs when the device state of a node changes
        /// </summary>
        /// <param name="nodeAddress">The address of the node whose device state changed</param>
        /// <param name="deviceState">The new device state</param>
        private void OnDeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            // Maps the node address to a node through the aggregator. An address the aggregator
            // does not know still refreshes the label but goes no further.
            this.UpdateLocateButtonText(this.SelectedTreeItem);
            var locate = ((deviceState & enDeviceState.enLocateOn) != 0);
            var node = this._nodeAggregator.GetByHiQnetAddress(nodeAddress);
            if (node != null)
            {
                this.SetLocateAndFlashing(locate, node.Key);
            }
        }

        private void SetLocateAndFlashing(bool locate, IVenueElementKey key)
        {
        }

        /// <summary>
        /// Searches top-level items first, then one level of children, and returns the first match.
        /// Deeper descendants are not searched.
        /// </summary>
        private IVenueExplorerItem FindByKeyInDiscoveredDevices(IVenueElementKey key)
        {
            var item = DiscoveredDevices.FirstOrDefault(d => d.ID.Equals(key));
            if (item == null)
            {
                foreach (var node in DiscoveredDevices)
                {
                    if (node != null && node.Children.Count > 0)
                    {
                        foreach (var discoveredNode in node.Children)
                        {
                            var discoveredItem = discoveredNode as IVenueExplorerItem;
                            if (discoveredItem != null && discoveredItem.ID.Equals(key))
                            {
                                return discoveredItem;
                            }
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Null items are ignored. No duplicate check is made, so callers remove an existing entry
        /// first.
        /// </summary>
        private void AddToDiscoveredDevices(IVenueExplorerItem discoveredHiQnetDevice)
        {
            if (discoveredHiQnetDevice != null)
            {
                DiscoveredDevices.Add(discoveredHiQnetDevice);
            }
        }

        /// <summary>
        /// Returns true when something was removed. A top-level match is removed directly.
        /// Otherwise the child's position inside its collection is removed, and the collection goes
        /// too once empty. For example, with children [A, B], removing B uses index 1 and leaves
        /// one child; removing A afterwards uses index 0 and also removes the collection.
        /// </summary>
        private bool RemoveFromDiscoveredDevices(IVenueExplorerItem item)
        {
            var discoveredItem = DiscoveredDevices.FirstOrDefault(d => d.ID.Equals(item.ID));
            if (discoveredItem == null)
            {
                // Iterates a snapshot. The loop returns right after any removal, so neither
                // enumeration is advanced after a change.
                var discoveredDevices = DiscoveredDevices.ToList();
                foreach (var collection in discoveredDevices)
                {
                    if (collection != null && collection.Children.Count > 0)
                    {
                        // Counts every child, including non-explorer ones, so the index stays
                        // aligned with positions in Children.
                        var childIndex = 0;
                        foreach (var node in collection.Children)
                        {
                            var discoveredNode = node as IVenueExplorerItem;
                            if (discoveredNode != null && discoveredNode.ID.Equals(item.ID))
                            {
                                // If we remove last child we remove parent from online container too
                                if (RemoveFromOnlineContainer(collection.ID, childIndex) && collection.Children.Count == 0)
                                {
                                    return DiscoveredDevices.Remove(collection);
                                }
                                return true;
                            }
                            childIndex++;
                        }
                    }
                }
            }
            else
            {
                return DiscoveredDevices.Remove(discoveredItem);
            }
            return false;
        }

        /// <summary>
        /// Finds the collection among top-level items by ID and removes the child at the given
        /// position. An index at or past the end returns false.
        /// </summary>
        private bool RemoveFromOnlineContainer(IVenueElementKey contianerID, int childIndex)
        {
            var discoveredContainer = DiscoveredDevices.FirstOrDefault(d => d.ID.Equals(contianerID));
            if (discoveredContainer.Children.Count > childIndex)
            {
                discoveredContainer.Children.RemoveAt(childIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// For a matched node, subscribes to the device with the flag false and stops its locate.
        /// Then, if the aggregator reports the address as matched, the node goes on to
        /// OnDeviceMatched.
        /// </summary>
        private void ProcessDiscoveredDevice(IDetectedNode node)
        {
            var item = this._nodeAggregator.GetByHiQnetAddress(node.NodeAddress);
            if (item != null && item.IsMatched)
            {
                this._discoveryManager.SubscribeToDevice(node, false);
                // A detected node counts as locate-on in SetLocateForDevice, so stop is sent no
                // matter what its current state is.
                this.SetLocateForDevice(node, false);
            }

            if (this._nodeAggregator.GetIsMatchedAddress(node.NodeAddress))
            {
                this.OnDeviceMatched(node);
            }
        }

        private void OnDeviceMatched(IDetectedNode node)
        {
        }

        /// <summary>
        /// Sets the locate state of the devices held in the container
        /// </summary>
        /// <param name="container">it contains the nodes to locate</param>
        private void SetLocateForDevicesInContainer(ITreeViewItem container, bool locate, bool isDiscovered)
        {
            // isDiscovered chooses which interface the child models are read as. A model that does
            // not implement it becomes null, and SetLocateForDevice then ignores that child.
            if (container == null)
            {
                return;
            }
            
            foreach (var item in container.Children)
            {
                var discoveredNode = item;
                if (discoveredNode != null && discoveredNode.Model != null)
                {
                    object addressable = null;
                    if (isDiscovered)
                    {
                        addressable = discoveredNode.Model as IDiscoveredDeviceModel;
                    }
                    else
                    {
                        addressable = discoveredNode.Model as IAddressableDevice;
                    }
                    SetLocateForDevice(addressable, locate);
                }
            }
        }

        /// <summary>
        /// Reads the address and current locate state, with IDiscoveredDeviceModel taking
        /// precedence, then IAddressableDevice, then IDetectedNode. Start is always sent, but stop
        /// is sent only if locate is currently on, so idle devices get no redundant stop.
        /// </summary>
        private void SetLocateForDevice(object node, bool locate)
        {
            var onlineNode = node as IDiscoveredDeviceModel;
            var toolBoxItem = node as IAddressableDevice;
            var detectedNode = node as IDetectedNode;

            if (onlineNode == null && toolBoxItem == null && detectedNode == null)
            {
                return;
            }

            var locateOn = false;
            var address = (ushort)0;

            if (onlineNode != null)
            {
                address = onlineNode.Address;
                locateOn = onlineNode.IsLocating;
            }
            else if (toolBoxItem != null)
            {
                address = toolBoxItem.Address;
                locateOn = toolBoxItem.IsLocateOn;
            }
            else if (detectedNode != null)
            {
                address = detectedNode.NodeAddress;
                locateOn = true;
            }

            // An address of 0 sends nothing to the discovery manager.
            if (address == 0)
            {
                return;
            }

            if (locate)
            {
                _discoveryManager.LocateDevice(address, true, false);
                return;
            }

            if (!locate)
            {
                if (locateOn)
                {
                    _discoveryManager.LocateDevice(address, false, false);
                }
            }
        }

        /// <summary>
        /// Rescan the network
        /// </summary>
        public void RescanNetwork()
        {
            // Restarts networking by stopping first and then starting. ClearContainer ends with
            // this same sequence.
            _netIntializer.StopNetwork();
            _netIntializer.StartNetwork();
        }

        /// <summary>
        /// Clears the Container.
        /// </summary>
        public void ClearContainer()
        {
            // Choosing No leaves the containers and the network untouched.
            var result = WPFMessageBox.Show("Clear Container", "This will clear the container information for the selected device and will rescan the network. Do you want to proceed?", WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);
            if (result == WPFMessageBoxResult.Yes)
            {
                foreach (var item in this.DiscoveredDevices)
                {
                    var device = item;
                    if (device != null)
                    {
                        var containerItem = device.Model as IDiscoveredCollectionModel;
                        // Only selected top-level collection items are processed. Every device
                        // child of such a collection is removed from its container, whether or not
                        // the child itself is selected.
                        if (containerItem != null && device.IsSelected)
                        {
                            foreach (var node in device.Children)
                            {
                                var discoveredDevice = node.Model as IDiscoveredDeviceModel;
                                if (discoveredDevice != null)
                                {
                                    // Resolves the online node by the child's address and passes
                                    // whatever comes back to the container removal, with the flag
                                    // false.
                                    var remNode = this._discoveryManager.GetOnlineNode(discoveredDevice.Address);
                                    _pmNCM.PMRemoveOnlineNodeFromContainer(remNode, false);
                                }
                            }
                        }
                    }
                }
                // Rescans once, after all removals and only when the user confirmed.
                this.RescanNetwork();
            }
        }
        #endregion
    }
}
