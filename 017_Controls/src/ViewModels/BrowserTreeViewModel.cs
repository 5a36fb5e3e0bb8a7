#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Controls.Models;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using USBClassLibrary;
using Utilities;

#endregion

namespace Controls.ViewModels
{
    /// <summary>
    /// Docked media-file browser that lists .mp3 and .wav files for each drive and keeps the drive
    /// roots in step with USB plug and unplug events.
    /// </summary>
    public class BrowserTreeViewModel : AuxiliaryScreen, IBrowserTreeViewModel, IWindowViewModel, IHaveDockingPrecedence, IDisposable, IReapOnlyOnApplicationClose
    {
        #region Private Fields

        private TypeBrowserTreeStore _typeStore;
        private IWindowRemote _remote;
        private INodeEvents _nodeEvents;
        private List<ITypeBrowserTreeItem> _drivers;
        private DriveInfo[] _allDrives;
        private USBClass _usbClass;
        private HwndSource _source;

        #endregion

        #region Structor

        /// <summary>
        /// Represents a <see cref="BrowserTreeViewModel"/> that contains data to be displayed by the <see cref="BrowserTreeView"/> and its children parts.
        /// </summary>
        public BrowserTreeViewModel(ICommonRemoteFactory commonRemoteFactory, INodeEvents nodeEvents)
        {
            // On server targets these are not needed
            if (!ApplicationState.IsServer)
            {
                //Create empty TypeBrowserTreeStore buffer
                _typeStore = new TypeBrowserTreeStore();
                _typeStore.SearchExtensionTypes = new string[] { ".mp3", ".wav" };

                // A baseline snapshot of drives; later counts are compared against it to tell
                // additions from removals.
                _allDrives = DriveInfo.GetDrives();
                _drivers = new List<ITypeBrowserTreeItem>();

                _nodeEvents = nodeEvents;
                _nodeEvents.ElementAdded += OnElementsAdded;
                _nodeEvents.ElementRemoved += OnElementRemoved;
                _usbClass = new USBClass();
                _usbClass.USBDeviceAttached += OnUSBDeviceAttached;
                _usbClass.USBDeviceRemoved += OnUSBDeviceRemoved;
            }

            this.DisplayName = "Media Files";

            // WaysToDisappear.Impossible keeps this pane from being closed away.
            this._remote = commonRemoteFactory.CreateRemote(() => this, WaysToDisappear.Impossible);
        }
        #endregion

        #region IBrowserTreeViewModel

        /// <summary>
        /// Gets the browser tree store containing the actualy data that is to be displayed by the <see cref="View"/>.
        /// </summary>
        public ObservableCollection<ITypeBrowserTreeItem> Data
        {
            get
            {
                return _typeStore.Items;
            }
        }

        #endregion

        #region View 

        /// <summary>
        /// Hooks the window messages of the loaded view to detect usb device changes and synchronizes the drive tree.
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // We are being notified that our view has been loaded.  Store away an instance of it.
            // Get the window handle (hwnd) for the WPF window.
            // We need to use a window message hook to detect usb plug/unplug ourselves.
            // Our source will be null on load, but we can create it abd hook it up now.
            if (!ApplicationState.IsServer)
            {
                var v = view as Visual;
                if (v != null)
                {
                    _source = PresentationSource.FromVisual(v) as HwndSource;
                    // USB notifications come in as window messages, so the hook needs the
                    // HwndSource of the loaded view. That source is only available once the view
                    // has loaded, not at construction.
                    _source.AddHook(WndProc);

                    // Register us as a client that wants to know about USB state changes.
                    _usbClass.RegisterForDeviceChange(true, _source.Handle);

                    // If we start up and everything is plugged in all ready, don't forget the
                    // initial state!
                    DriveInfo[] busses = DriveInfo.GetDrives();
                    // Reconciles drives that changed before the hook existed. Only the drive count
                    // decides the direction, so a removal and an addition in the same interval
                    // cancel out.
                    if (busses.Length < _allDrives.Length)
                    {
                        OnDeviceRemoved(busses);
                    }
                    else
                    {
                        OnDeviceAdded(busses);
                    }
                }

                if (_drivers != null)
                {
                    // Clears any selection that persisted from before the view was reloaded.
                    _drivers.ForEach(x => x.IsSelected = false);
                }
            }
        }

        #endregion

        #region IWindowViewModel

        public IWindowRemote Remote
        {
            get { return _remote; }
        }
        #endregion

        #region IHaveDockingPrecedence

        private DockManagerSettings _dockManagerSettings;
        public DockManagerSettings DefaultDisplaySettings
        {
            get
            {
                // Created lazily once and then reused on every read.
                return _dockManagerSettings ?? (_dockManagerSettings = new DockManagerSettings
                    (false, PaneLocation.DockedLeft, true, true, false, false));
            }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.AuxiliaryScreen; }
        }

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }
        #endregion

        #region IAssociatedElement

        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the selection changes.  Updates the file presence status of the newly selected items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var addedItems = e.AddedItems.OfType<TypeBrowserTreeItemModel>().ToList();
            // ToList never returns null, so this check always passes.
            if (addedItems != null)
            {
                foreach (var item in addedItems)
                {
                    item.UpdateFilePresenceStatus();
                }
            }
        }

        #region OnRefresh

        /// <summary>
        /// Called when a user clicks on the refreshGlyph for a specified tree view item.  This method removes all children present and recreates them.
        /// </summary>
        public void OnRefreshed(object sender, RoutedEventArgs e)
        {
            var fe = e.OriginalSource as FrameworkElement;
            if (fe != null)
            {
                var treeView = fe.DataContext as TypeBrowserTreeItemModel;
                // Assumes the clicked element's DataContext is a tree item; any other context
                // throws here.
                treeView.RemoveChildren();
                treeView.CreateChildren();
            }
        }
        #endregion
        
        /// <summary>
        /// Clears all of the drives from the tree
        /// Deregisters events from the device/proc
        /// </summary>
        public void Dispose()
        {
            // The drive tree is cleared while the store still exists, because clearing removes
            // each node from that store.
            ClearDriveTree();

            if (_typeStore != null)
            {
                _typeStore.Dispose();
                _typeStore = null;
            }

            if (_nodeEvents != null)
            {
                _nodeEvents.ElementAdded -= OnElementsAdded;
                _nodeEvents.ElementRemoved -= OnElementRemoved;
            }

            if (_usbClass != null)
            {
                if (_source != null)
                {
                    // Unregisters with the same handle used in OnViewLoaded; this is skipped if
                    // the view never loaded.
                    _usbClass.RegisterForDeviceChange(false, _source.Handle);
                }

                _usbClass.USBDeviceAttached -= OnUSBDeviceAttached;
                _usbClass.USBDeviceRemoved -= OnUSBDeviceRemoved;
                _usbClass = null;
            }
        }

        /// <summary>
        /// Removes a usb device from the tree if it isn't present in usb enums
        /// </summary>
        private void OnUSBDeviceRemoved(object sender, USBClass.USBDeviceEventArgs e)
        {
            // Retrieves all of the drives attached
            DriveInfo[] busses = DriveInfo.GetDrives();

            // Checks to see if a drive has been removed from the connected drives
            if (busses.Length < _allDrives.Length)
            {
                OnDeviceRemoved(busses);
            }
        }

        /// <summary>
        /// Removes the tree root of every baseline drive whose name is gone, then retakes the
        /// baseline from the system.
        /// </summary>
        private void OnDeviceRemoved(DriveInfo[] newListDrivers)
        {
            // Converts drives array into a string list
            var newDriveStrings = newListDrivers.ToList().ConvertAll(x => x.Name);
            ITypeBrowserTreeItem rootItem;

            // If the busses without the busses argument are not the same, then
            // there is a drive to remove.
            // Refresh saved list of previous set of drives
            foreach (var drv in _allDrives)
            {
                if (!newDriveStrings.Contains(drv.Name))
                {
                    // There is a drive to delete.
                    rootItem = _drivers.Find(x => string.Equals(x.FullPath, drv.Name));
                    if (rootItem != null)
                    {
                        rootItem.RemoveChildren();
                        _typeStore.RemoveNode(rootItem);
                        _drivers.Remove(rootItem);
                        rootItem.Dispose();
                    }
                }
            }

            // The baseline is read afresh rather than taken from the argument, so drives that
            // changed in the meantime are also picked up.
            _allDrives = DriveInfo.GetDrives();
        }

        /// <summary>
        /// Tries to add a new device to the list of current attached drives if it is present in usb enums.
        /// </summary>
        private void OnUSBDeviceAttached(object sender, USBClass.USBDeviceEventArgs e)
        {
            // We retrieve all of the drives attached
            DriveInfo[] busses = DriveInfo.GetDrives();

            // If we have added a drive to our listening collection, we should attempt to
            // capture it.
            if (busses.Length > _allDrives.Length)
            {
                OnDeviceAdded(busses);
            }
        }

        /// <summary>
        /// Determines what drive is already present, adds the new drive to the drivers collection, and repopulates the tree 
        /// </summary>
        private void OnDeviceAdded(DriveInfo[] newListDrivers)
        {
            // Converts the allDrives array into a string list
            var currentDriveStrings = _allDrives.ToList().ConvertAll(x => x.Name);
            TypeBrowserTreeItemModel rootItem;

            // Getting here means that allDrives without realNewList are different.
            // Update our allDrives collection and refire the search & update.
            foreach (var drv in newListDrivers)
            {
                if (!currentDriveStrings.Contains(drv.Name))
                {
                    // We found a new drive letter that was added.  
                    rootItem = new TypeBrowserTreeItemModel(drv.RootDirectory.ToString(), _typeStore, true);
                    _drivers.Add(rootItem);
                    _typeStore.AddRootItem(rootItem, true);
                    rootItem.CreateChildren();
                }
            }

            _allDrives = DriveInfo.GetDrives();
        }

        /// <summary>
        /// Triggers an update check on the usb class
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (_usbClass != null)
            {
                _usbClass.ProcessWindowsMessage(msg, wParam, lParam, ref handled);
            }

            // Always returns zero so that other hooks can still see the message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Loads the listing of drives into the tree
        /// </summary>
        private void OnElementsAdded(IVenueItem item)
        {
            // Only react to the first server device
            if (item is IHiQnetServerDevice &&
                VenueServerHelper.Instance.GetVenueServerCount() == 1)
            {
                // If we are currently loading an init site, we want to postpone the draw of the tree until after all of the elements are loaded into the ElementExchangeManager
                // This is considered a Batch Load State
                if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.InitSiteInProgress))
                {
                    // While an init site is loading, the build is deferred until the batch
                    // finishes so it runs after every element is loaded.
                    BatchProcessingSuspendAction.AddMethod(CreateDriveTree);
                }
                else
                {
                    // Otherwise create the tree once the UI is idle
                    IdleMethodManager.Queue(CreateDriveTree);
                }
            }
        }

        /// <summary>
        /// Uses drive list, creates new media buffers for each of the drives and inserts them into the store
        /// and displays them on the view.
        /// </summary>
        private void CreateDriveTree()
        {
            var newItems = new List<ITypeBrowserTreeItem>();
            foreach (var drv in _allDrives)
            {
                if (!_drivers.Exists(x => string.Equals(x.FullPath, drv.Name)))
                {
                    newItems.Add(new TypeBrowserTreeItemModel(drv.RootDirectory.ToString(), _typeStore, true));
                }
            }

            _drivers.AddRange(newItems);
            _typeStore.AddRootItems(newItems);
            foreach (var drv in newItems)
            {
                drv.CreateChildren();
            }
        }

        private void OnElementRemoved(IVenueItem item)
        {
            // Only react when the last server device is gone
            if (item is IHiQnetServerDevice &&
                VenueServerHelper.Instance.GetVenueServerCount() == 0)
            {
                // Cleared on idle, matching how the tree was built.
                IdleMethodManager.Queue(ClearDriveTree);
            }
        }

        private void ClearDriveTree()
        {
            if (_drivers != null)
            {
                foreach (var drv in _drivers)
                {
                    drv.RemoveChildren();
                    if (_typeStore != null)
                    {
                        _typeStore.RemoveNode(drv);
                    }
                    drv.Dispose();
                }
                // Cleared after the loop, because removing entries while the foreach runs would
                // throw.
                _drivers.Clear();
            }
        }
        #endregion
    }
}
