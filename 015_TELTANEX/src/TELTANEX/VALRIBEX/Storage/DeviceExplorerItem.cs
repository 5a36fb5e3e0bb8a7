/*
 * Builds the explorer entry for a venue device. The constructor stores the services it is given,
 * reads the model as a Node, subscribes to the event aggregator and fills Children from the node's
 * virtual devices. Repopulate and Dispose both dispose and clear the existing children first, and
 * Dispose also unsubscribes. The Handle methods pass session-changed messages on to SessionChanged
 * listeners, and refresh the display name when preferences change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Explorer item for a venue device outside Performance Manager: its children are the items of
    /// its node's virtual devices, and double-click opens the device view.
    /// </summary>
    public class DeviceExplorerItem : ModifyableExplorerItem<IVenueDevice>, IDeviceExplorerItem, IDoubleClickAction
    {
        protected readonly IEventAggregator _eventAggregator;
        protected readonly Node _node;
        protected readonly IExplorer _explorer;
        protected readonly IDeviceWindowHelper _deviceWindowHelper;
        protected readonly IStateMachine _stateMachine;
        protected readonly IWindowGovernor _windowGovernor;
        protected readonly IPreferences _preferences;
        protected readonly IDiscoveryManager _discoveryManager;
        protected readonly INodeAggregator _nodeAggregator;
        private event SessionChangedEventHandler _sessionChanged;

        public DeviceExplorerItem(IVenueDevice model, IVenueExplorerItem parent, object networkSyncronizationViewModel,
            IEventAggregator eventAggregator, IExplorer explorer, IDeviceWindowHelper deviceWindowHelper,
            IStateMachine stateMachine, IWindowGovernor windowGovernor, IPreferences preferences,
            IWpfDeviceScreenManager wpfDeviceScreenManager, IActiveDocumentTracker activeDocumentTracker,
            IDiscoveryManager discoveryManager, INodeAggregator nodeAggregator)
            : base(model, parent, networkSyncronizationViewModel)
        {
            // If the model is not a Node, _node stays null and Populate adds no children.
            _node = _model as Node;
            _eventAggregator = eventAggregator;
            _explorer = explorer;
            _deviceWindowHelper = deviceWindowHelper;
            _stateMachine = stateMachine;
            _windowGovernor = windowGovernor;
            _preferences = preferences;
            _discoveryManager = discoveryManager;
            _nodeAggregator = nodeAggregator;
            // This sets a member of the ObjectExplorerItem class itself, so each new device item
            // replaces the screen manager that every object item sees.
            ObjectExplorerItem.WPFDeviceScreenManager = wpfDeviceScreenManager;
            // This subscription is paired with the Unsubscribe in Dispose.
            _eventAggregator.Subscribe(this);
            Populate();
        }

        protected override Image GDIImageHook(Image treeViewImage)
        {
            return treeViewImage;
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Returns true whenever the filter holds the Apparatus flag, whatever other flags are
            // set.
            return filter.HasFlag(ExplorerFilter.Apparatus);
        }

        public override object ProvideDataObject()
        {
            // The drag data uses the format name "Node" and holds a one-element list with this
            // item's node.
            return new DataObject(@"Node", new List<Node> { _node });
        }

        /// <summary>
        /// One child per virtual device of the node that makes an explorer item.
        /// </summary>
        private void Populate()
        {
            if (_node == null)
            {
                return;
            }

            foreach (var virtualDevice in _node.VirtualDevices)
            {
                // A null virtual device, or one whose MakeExplorerItem returns null, adds no
                // child. Children follow the order of VirtualDevices.
                var item = virtualDevice == null ? null :
                    virtualDevice.MakeExplorerItem(this, _explorer, NodeCollectionManager.Instance, _windowGovernor, _preferences, _stateMachine, _deviceWindowHelper);
                if (item != null)
                {
                    Children.Add(item);
                }
            }
        }

        public void PopulateLinkItems()
        {
        }

        public void Repopulate()
        {
            // The old children are disposed and removed first, so the rebuilt list does not sit
            // beside the previous one.
            DisposeChildren();
            Populate();
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            _deviceWindowHelper.ShowDeviceView(_model);
        }

        public bool CanDoubleClickNonSelectable
        {
            get { return false; }
        }

        public void Handle(ISessionChangedMessage message)
        {
            // With no SessionChanged subscriber, the message is dropped.
            if (_sessionChanged != null)
            {
                _sessionChanged(message);
            }
        }

        public event SessionChangedEventHandler SessionChanged
        {
            add { _sessionChanged += value; }
            remove { _sessionChanged -= value; }
        }

        public void Handle(ApplicationPreferencesEvent message)
        {
            // The verbosity flag is copied from preferences only when the change check says it
            // moved. The display name is refreshed in either case.
            if (HasDeviceInfoVerbosityChanged)
                _isDisplayingDeviceInfo = _preferences.AllowDeviceExplorerVerbosity;

            NotifyOfPropertyChange(() => DisplayName);
        }

        public void Dispose()
        {
            _eventAggregator.Unsubscribe(this);
            DisposeChildren();
        }

        private void DisposeChildren()
        {
            // ToList takes a copy, so the loop does not enumerate Children directly while each
            // child is disposed.
            foreach (var child in Children.OfType<IDisposable>().ToList())
            {
                child.Dispose();
            }

            Children.Clear();
        }
    }
}
