/*
 * Manages the venue surface's objects and settings: it removes objects with or without undo, finds
 * objects by key through nested children, opens a startup file or a default venue, adds toolbox
 * devices from a right-click drag menu, writes and reads the view's XML element, and exposes
 * display options. At startup, LoadStartupFile asks GetFileFromCmdArgs, which asks FileArguments
 * for each argument; if nothing loads, RevertToDefault builds a one-room venue. The drag menu
 * shares state through _rightClickDragContextMenu.Tag, which holds the dragged QuantityItem, and
 * _droppedPoint, which holds the target location. Display option setters store the value, raise
 * change notification, then publish a snapshot of all options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using Caliburn.Micro;
using Controls.ViewModels;
using EventLog;
using Foundation;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;
using Utilities;
using Utilities.ViewModels;

namespace Venue.ViewModels
{
    public partial class VenueViewModel : Surface<IVenueObject>, IVenueViewModel
    {
        #region Class Methods

        /// <summary>
        /// Removes a venue object and, by default, its whole subtree and its model entry. Children
        /// are always removed together with their models, whatever removeModel says for the parent.
        /// </summary>
        public void Remove(IVenueObject viewModel, bool removeChildren = true, bool removeModel = true)
        {
            if (removeChildren)
            {
                var vmChild = viewModel as IHaveVenueObjectChildren;
                if (vmChild != null)
                {
                    // Works on a copy taken with ToList, because each recursive Remove changes the
                    // child collection while the loop runs. The loop goes from last to first.
                    List<IVenueObject> children = vmChild.VenueObjectChildren.ToList();
                    for (int i = children.Count - 1; i >= 0; --i)
                    {
                        var child = children[i];
                        Remove(child, true, true);
                    }
                }
            }

            // Tear-down order: unselect, drop the model by key, release from the factory, take out
            // of Items, then Dispose last, so every earlier step still works on a live object.
            UnselectOnly(viewModel);

            if (removeModel)
                _model.Remove(viewModel.Key);

            _vmFactory.Release(viewModel);
            Items.Remove(viewModel);
            viewModel.Dispose();

        }

        /// <summary>
        /// Picks the undo command by view-model kind. Rooms and buildings both use UndoRemoveRoom,
        /// collections use UndoRemoveCollection, simple objects go to the base surface removal, and
        /// anything else is removed at once with no undo entry.
        /// </summary>
        protected void RemoveWithUndo(IVenueObject viewModel)
        {
            var roomViewModel = viewModel as IRoomViewModel;
            var buildingViewModel = viewModel as IBuildingViewModel;

            if (roomViewModel != null)
                Caretaker.Instance.ExecuteAdd(new UndoRemoveRoom((IRoomModel)roomViewModel.Model, viewModel.Key, this));
            else if (buildingViewModel != null)
                Caretaker.Instance.ExecuteAdd(new UndoRemoveRoom(buildingViewModel.Model, viewModel.Key, this));
            else if (viewModel is ICollectionViewModel)
            {
                Caretaker.Instance.ExecuteAdd(new UndoRemoveCollection(viewModel.Key, viewModel.Location, this));
            }
            else if (viewModel is ISimpleObject)
            {
                base.Remove(viewModel);
            }
            else
            {
                Remove(viewModel, true, true);
            }
        }

        /// <summary>
        /// Searches the whole tree depth-first and falls back to FindAtRoot only when that search
        /// finds nothing.
        /// </summary>
        public override IVenueObject Find(IVenueElementKey key)
        {
            IVenueObject result = FindItem(key, Items);

            return result ?? FindAtRoot(key);
        }

        /// <summary>
        /// Any key that isn't an IVenueElementKey gives null instead of an exception.
        /// </summary>
        public override ISurfaceObject Find<TK>(TK key)
        {
            var venueKey = key as IVenueElementKey;
            return venueKey == null ? null : Find(venueKey);
        }

        /// <summary>
        /// Returns null when the first object with this key is not a device. The search does not go
        /// on to look for a device further down the tree.
        /// </summary>
        public IDeviceViewModel FindDevice(IVenueElementKey key)
        {
            return FindItem(key, Items) as IDeviceViewModel;
        }

        public IVenueObject FindAtRoot(IVenueElementKey key)
        {
            // SingleOrDefault throws when two root items share the key, and returns null when none
            // match.
            return Items.SingleOrDefault(vm => vm.Key.Equals(key));
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first item whose key matches. A parent is
        /// tested before its children. A null key or list gives null. A null entry is skipped,
        /// because "as" turns it into null and the loop continues.
        /// </summary>
        protected IVenueObject FindItem(IVenueElementKey key, IEnumerable<IVenueObject> items)
        {
            if (key == null || items == null) return null;

            foreach (var item in items)
            {
                if (item != null && item.Key.Equals(key))
                    return item;

                var venueObjectChildren = item as IHaveVenueObjectChildren;
                if (venueObjectChildren == null)
                    continue;

                var found = FindItem(key, venueObjectChildren.VenueObjectChildren);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// True when every item sits in a container of the same type as the first item. It fails on
        /// any item that is not an IContainerChild or not IsInContainer. The asserts require a
        /// non-empty list of IHaveContainerType items.
        /// </summary>
        private bool AreAllContainerChildren(List<IMovable> movableItems)
        {
            TelnetLog.Assert(movableItems.Count > 0);
            TelnetLog.Assert(movableItems.All(i => i is IHaveContainerType));

            var containerItem = movableItems[0] as IHaveContainerType;
            if (containerItem == null) return true;

            var containerType = containerItem.ContainerType;

            foreach (var child in movableItems)
            {
                var containerChild = child as IContainerChild;
                if (containerChild == null) return false;

                var containerTypeChild = child as IHaveContainerType;
                if (containerTypeChild != null && (!containerChild.IsInContainer || containerTypeChild.ContainerType != containerType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only compares when there are two or more items and all of them are devices. Example: two
        /// devices typed CONTRIO and GOTHAM give false, while a device mixed with a non-device
        /// gives true.
        /// </summary>
        private bool AreAllHavingSameContainerType(List<IMovable> movableItems)
        {
            if (movableItems.Count > 1)
            {
                if (movableItems.All(i => i is IDeviceViewModel))
                {
                    IEnumerable<IDeviceViewModel> movableDevices = movableItems.Cast<IDeviceViewModel>();

                    // First() is evaluated again for each device. Every device is compared with
                    // the first one.
                    return movableDevices.All(device => device.ContainerType == movableDevices.First().ContainerType);                    
                }
            }

            return true;
        }

        private QuantityItem<IProductInfo> MakeQuantityItemForDevice(IDiscoveredDeviceModel deviceModel)
        {
            return QuantityItem<IProductInfo>.MakeQuantityItemForDevice(deviceModel);
        }

        /// <summary>
        /// Room models get UndoAddRoom, which carries the location. Any other node collection gets
        /// UndoAddCollection. The item is recorded with Caretaker.Add, whereas RemoveWithUndo uses
        /// ExecuteAdd.
        /// </summary>
        private void CreateUndoActionForModel(INodeCollection model, Point location = new Point())
        {
            var roomModel = model as IRoomModel;
            var undoItem = roomModel != null ? new UndoAddRoom(roomModel, model.Key, this, location) : new UndoAddCollection(model.Key, location, this);
            Caretaker.Instance.Add(undoItem);
        }

        /// <summary>
        /// Runs its load only while no venue file has been loaded. The flag is set only on the file
        /// branch, so a call that ended in RevertToDefault can load on a later call.
        /// </summary>
        private void LoadStartupFile()
        {
            if (_isVenueFileLoaded)
                return;

            LoadFileType fileType;
            string fileName;

            fileType = GetFileFromCmdArgs(out fileName);

            // Any recognised type counts as opened on a file, including Device: a device file
            // loads into devices of a venue and a start has none, so it opens the default venue.
            var isOpenedOnFile = !(fileType == LoadFileType.Unknown);

            // Without a command-line file, this falls back to the last venue file in preferences
            // and treats it as an AudioArchitect file.
            if (!isOpenedOnFile)
            {
                fileName = TeltaNexApplication.Preferences.LastOpenedVenueFile;
                fileType = LoadFileType.AudioArchitect;
            }

            try
            {
                // A file is opened when the preference asks for it, when a file was passed, or in
                // kiosk mode. In each case the name must be non-blank and the file must exist;
                // otherwise the default venue is built.
                if ((TeltaNexApplication.Preferences.LoadVenueFileOnStartup || isOpenedOnFile || _isKioskModeActive) && !string.IsNullOrWhiteSpace(fileName) && File.Exists(fileName))
                {
                    _isVenueFileLoaded = true;

                    switch (fileType)
                    {
                        case LoadFileType.AudioArchitect:
                            LoadVenueFile(fileName);
                            break;
                        case LoadFileType.Device:
                            RevertToDefault();
                            break;
                        // A panel file gets a default venue first, and is then imported into the
                        // custom panel gallery only outside kiosk mode. The import runs inside a
                        // SuspendAction that is disposed right after it.
                        case LoadFileType.Panel:
                            RevertToDefault();
                            if (!_isKioskModeActive)
                            {
                                var gallery = IoC.Get<ICustomPanelGallery>();
                                if (gallery != null)
                                {
                                    using (new SuspendAction(SuspendAction.SuspendActionType.RedBack | SuspendAction.SuspendActionType.CtxMenu))
                                        gallery.Import(fileName);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    RevertToDefault();
                }
            }
            catch (Exception ex)
            {
                // Load errors are reported and put into an OK-only dialog holding the file name
                // and exception text. They are not rethrown, so startup goes on.
                ExceptionTracker.Send(ex);
                new Dialog<Answer>(DialogType.OKOnly, "Invalid File Format: Can't load file : " + fileName, ex.ToString(), Answer.Cancel);
            }
        }

        /// <summary>
        /// Scans the process arguments in order and sets kiosk mode (with docked panels) when it
        /// meets "-kioskmode", in any letter case. It returns at the first recognised file, so a
        /// kiosk flag placed after that file is never seen.
        /// </summary>
        private LoadFileType GetFileFromCmdArgs(out string fileName)
        {
            fileName = string.Empty;

            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg.ToLowerInvariant().Equals("-kioskmode"))
                {
                    _isKioskModeActive = true;
                    TeltaNexApplication.Preferences.DockPanels = true;
                }

                string file;
                // The first argument is the executable's own path. It passes the pattern but has
                // none of the three extensions, so it yields Unknown and the scan goes on.
                var argFileType = FileArguments(arg, out file);
                if (!string.IsNullOrWhiteSpace(file))
                {
                    fileName = arg;
                    return argFileType;
                }
            }

            return LoadFileType.Unknown;
        }

        /// <summary>
        /// Accepts only absolute paths: a drive letter such as "C:" or a UNC "\\server\share"
        /// start, followed by backslash-separated segments. A segment may contain inner spaces but
        /// no leading or trailing ones. Example: "D:\Shows\Main.audioarchitect" matches and maps by
        /// extension, while a relative name or "-kioskmode" returns Unknown with no log.
        /// </summary>
        private LoadFileType FileArguments(string argument, out string fileName)
        {
            var regex = new Regex(@"^((\\\\[a-zA-Z0-9-]+\\[a-zA-Z0-9`~!@#$%^&(){}'._-]+([ ]+[a-zA-Z0-9`~!@#$%^&(){}'._-]+)*)|([a-zA-Z]:))(\\[^ \\/:*?""<>|]+([ ]+[^ \\/:*?""<>|]+)*)*\\?$");

            fileName = string.Empty;

            if (regex.IsMatch(argument))
            {
                var argFile = new FileInfo(argument);

                if (argFile.Exists)
                {
                    // Extensions are compared without regard to case, so ".PANEL" is treated like
                    // ".panel". An existing file with any other extension returns Unknown
                    // silently.
                    if (string.Equals(argFile.Extension, ".audioarchitect", StringComparison.InvariantCultureIgnoreCase))
                    {
                        fileName = argument;
                        return LoadFileType.AudioArchitect;
                    }

                    if (string.Equals(argFile.Extension, ".panel", StringComparison.InvariantCultureIgnoreCase))
                    {
                        fileName = argument;
                        return LoadFileType.Panel;
                    }

                    if (string.Equals(argFile.Extension, ".device", StringComparison.InvariantCultureIgnoreCase))
                    {
                        fileName = argument;
                        return LoadFileType.Device;
                    }
                }
                else
                {
                    // Only a well-formed path to a missing file is logged.
                    TeltaNexLog.Log(new LogEntry(0, logType.VenExec, logCategory.Venue_General, logPriority.Normal, DateTime.Now, "File Open",
                        string.Format("Cannot find file '{0}'.", argument)));
                }
            }

            return LoadFileType.Unknown;
        }

        /// <summary>
        /// Builds the menu shown after a right-click drag. Handlers go through OnAddSingle and
        /// OnAddMultiple, which read the dragged item from the menu's Tag. "Add Multiple" is
        /// inserted first, so it appears above "Add".
        /// </summary>
        private void BuildRightClickDragContextMenu()
        {
            _rightClickDragContextMenu = new ContextMenu();

            var addSingle = new MenuItem()
                {
                    Header = "Add"
                };

            addSingle.Click += (sender, e) => OnAddSingle();


            var addMultiple = new MenuItem()
                {
                    Header = "Add Multiple"
                };
            addMultiple.Click += (sender, e) => OnAddMultiple();

            _rightClickDragContextMenu.Items.Add(addMultiple);
            _rightClickDragContextMenu.Items.Add(addSingle);
        }

        /// <summary>
        /// Adds one device, provided user resources are still available.
        /// </summary>
        private void OnAddSingle()
        {
            if (!UserObjectInterop.HaveAvailableUserResources())
                return;

            AddDevicesFromRightClickContextMenu(1);
        }

        /// <summary>
        /// False only when the dragged product's node class is a Contrio server. With no dragged
        /// item, it stays true.
        /// </summary>
        private bool CanAddMultiple
        {
            get
            {
                bool canAdd = true;

                var item = _rightClickDragContextMenu.Tag as QuantityItem<IProductInfo>;

                if (item != null)
                {
                    if (Foundation.RALRAREXNodeIDHelpers.IsContrioServer(item.Data.NodeClassID))
                    {
                        canAdd = false;
                    }
                }

                return canAdd;
            }
        }

        /// <summary>
        /// Uses the server helper's validation with its warning flag set to false. With no dragged
        /// item, it is true.
        /// </summary>
        private bool CanAddSingle
        {
            get
            {
                bool canAdd = true;

                var item = _rightClickDragContextMenu.Tag as QuantityItem<IProductInfo>;

                if (item != null)
                {
                   if (!VenueServerHelper.Instance.ValidateAndShowServerAddWarning(item.Data.NodeClassID, false))
                        canAdd = false;
                }

                return canAdd;
            }
        }

        /// <summary>
        /// Asks for a count on a numeric pad before adding. The upper limit depends on the dragged
        /// product's container type: MAX_COLLECTION_SIZE for CONTRIO, 64 for GOTHAM, and the pad's
        /// own default otherwise.
        /// </summary>
        private void OnAddMultiple()
        {
            if (!UserObjectInterop.HaveAvailableUserResources())
                return;

            var vm = new NumericPadViewModel(_windowGovernor);
            var item = _rightClickDragContextMenu.Tag as QuantityItem<IProductInfo>;

            if (item != null)
            {
                if (item.Data.ContainerType == DeviceContainerType.CONTRIO)
                    vm.MaxCount = MAX_COLLECTION_SIZE;
                else if (item.Data.ContainerType == DeviceContainerType.GOTHAM)
                    vm.MaxCount = 64;
            }

            _windowGovernor.ShowDialog(vm);

            // Both scopes wrap the whole batch and are disposed in reverse order after all devices
            // are added.
            using (new HoldCompile())
            {
                using (new VERefreshSuspendAction())
                {
                    AddDevicesFromRightClickContextMenu(vm.Count);
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no menu, no dragged item, or a count of zero. The Tag is
        /// cleared only after a successful add.
        /// </summary>
        private void AddDevicesFromRightClickContextMenu(int count)
        {
            if (_rightClickDragContextMenu == null || _rightClickDragContextMenu.Tag == null || count == 0)
                return;

            var item = _rightClickDragContextMenu.Tag as QuantityItem<IProductInfo>;

            if (item != null)
            {
                try
                {
                    // Turns auto-compositing on for the toolbox add. The finally block turns it
                    // off even when the add throws.
                    Caretaker.Instance.IsAutoCompositing = true;

                    item.Quantity = count; // just change the size, the item itself is unchanged.
                    AddDevicesFromToolbox(item, _droppedPoint);
                    item.Quantity = 1; // set it back to what it was.
                    _rightClickDragContextMenu.Tag = null;
                }
                finally { Caretaker.Instance.IsAutoCompositing = false; }
            }
        }

        /// <summary>
        /// Builds a fresh venue: the default scale and one user room placed two grid cells in from
        /// the origin. Example: a GridSize of 10 places it at (20, 20). It then activates that
        /// room's layer, shows the window, and resets the undo history.
        /// </summary>
        public virtual void RevertToDefault()
        {
            Scale = DEFAULT_VENUE_SCALE;

            var room1 = _model.CreateAndAdd(RoomTypes.User);
            var v1 = _vmFactory.Create(room1, this);

            int offset = GridInfo.GridSize * 2;
            base.Add(v1, new Point(offset, offset));

            _layerConductor.ActivateItem(room1);

            _windowGovernor.Show(this);

            Caretaker.Instance.RevertToDefault();
        }

        /// <summary>
        /// The query is deferred and runs each time the result is enumerated. It yields one
        /// category per GroupName.
        /// </summary>
        private IEnumerable<SurfaceCategoryItem> GetProductCategories()
        {
            return (from product in _prodInfo.Collection.OfType<IProductInfo>() //Let's only get IProductInfo interfaces. Other do not make sense
                    group product by product.GroupName into brand // Grouping by the brand.
                    select new SurfaceCategoryItem // Construct category item out off the data we got.  
                    {
                        DisplayName = brand.Key, // Set name of the category to brand name. 
                        Children = (from t in brand // Let's iterate over all products
                                    select new DeviceTypeViewModel(t) // And construct DeviceTypeViewModel from it.
                        ).OrderBy(t => t.DisplayName).ToList<SurfaceTypeViewModel>() // order by
                    });
        }

        /// <summary>
        /// Places the next rack flush against the right edge of the given collection, on the same
        /// row.
        /// </summary>
        private Point GetNextAvailablePositionForVRack(ICollectionViewModel viewVm)
        {
            Point p = new Point(viewVm.Location.X + viewVm.RectangleBounds.Width, viewVm.Location.Y);

            return p;
        }

        /// <summary>
        /// Steps right by twice the object's width, or 300 past the drop point when there is no
        /// object. Past SCREEN_WIDTH_WRAP it wraps to X = 10 one row lower. Example: an object at X
        /// 100 and width 80 gives X 260. If that wraps, Y grows by the object's height plus 50, or
        /// by 50 alone with no object.
        /// </summary>
        private Point GetNextAvailablePositionVenueObject(IVenueObject viewVm)
        {
            Point point = viewVm != null ? new Point((viewVm.Location.X + (viewVm.RectangleBounds.Width * 2.0)), viewVm.Location.Y) :
                                            new Point(_droppedPoint.X + 300, _droppedPoint.Y);

            if (point.X > SCREEN_WIDTH_WRAP)
            {
                point.X = 10.0;
                point.Y += (viewVm != null ? viewVm.RectangleBounds.Height : 0.0) + 50.0;
            }

            return point;
        }

        /// <summary>
        /// The three attributes must be written before WriteLayerZoomData, because attributes are
        /// no longer allowed once an override writes a child element. Errors are reported and not
        /// rethrown.
        /// </summary>
        public void ToXml(XmlTextWriter w)
        {
            try
            {
                w.WriteStartElement("VenueView");
                w.WriteAttributeString("Workgroup", WorkGroup);
                w.WriteAttributeString("CanvasWidth", CanvasWidth.ToString());
                w.WriteAttributeString("CanvasHeight", CanvasHeight.ToString());
                WriteLayerZoomData(w);
                w.WriteElementString("TabGroup", "Primary");
                w.WriteEndElement();
            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
            }
        }

        public void FromXml(XmlTextReader r)
        {
            // Reads only when the reader sits on a VenueView element. XElement.Load consumes that
            // whole element, so the reader ends up past it.
            if (r.Name != "VenueView")
                return;

            try
            {
                var venueViewModelXml = XElement.Load(r);

                UpdateMatchedDeviceCountSubscribers();
                ReadLayerZoomData(venueViewModelXml);
            }
            catch (Exception e)
            {
                // After logging, the exception is rethrown to the caller, unlike in ToXml.
                ExceptionTracker.Send(e);
                TeltaNexLog.Log(0, logType.Debug, logCategory.Venue_General, logPriority.Debug, DateTime.Now, "VenueViewModel.FromXml", e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Empty hooks for subclasses to read and write per-layer zoom data inside the VenueView
        /// element.
        /// </summary>
        protected virtual void ReadLayerZoomData(XElement venueViewModelXml)
        {}

        protected virtual void WriteLayerZoomData(XmlTextWriter w)
        {}
        #region display options

        /// <summary>
        /// Every message carries the current value of all five options, plus which one changed, so
        /// subscribers need no other state.
        /// </summary>
        private void PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED optionChanged)
        {
            _events.Publish(new VenueDisplayOptionsMessage
            {
                OptionChanged = optionChanged,
                IsShowingContainerIDs = IsShowingContainerIDs,
                IsShowingContainerNames = IsShowingContainerNames,
                IsShowingDeviceNames = IsShowingDeviceNames,
                IsShowingHiQnetAddresses = IsShowingHiQnetAddresses,
                IsShowingIPAddresses = IsShowingIPAddresses
            }, null);
        }

        /// <summary>
        /// In kiosk mode this reads true whatever the preference holds. The setter still stores the
        /// preference, which takes effect again outside kiosk mode.
        /// </summary>
        public bool IsShowingDeviceNames
        {
            get { return TeltaNexApplication.Preferences.ShowDeviceNames || IsKioskModeActive; }
            set
            {
                TeltaNexApplication.Preferences.ShowDeviceNames = value;
                NotifyOfPropertyChange(() => IsShowingDeviceNames);

                PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.SHOW_DEVICE_NAMES);
            }
        }

        public bool IsShowingHiQnetAddresses
        {
            // Forced to true in kiosk mode, like device names.
            get { return TeltaNexApplication.Preferences.VenueView_ShowHiQnetAddress || IsKioskModeActive; }
            set
            {
                TeltaNexApplication.Preferences.VenueView_ShowHiQnetAddress = value;
                NotifyOfPropertyChange(() => IsShowingHiQnetAddresses);

                PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.SHOW_HIQ_ADDRESS);
            }
        }

        public bool IsShowingIPAddresses
        {
            // Unlike the other name and address options, this one is not forced on in kiosk mode.
            get { return TeltaNexApplication.Preferences.VenueView_ShowIPAddress; }
            set
            {
                TeltaNexApplication.Preferences.VenueView_ShowIPAddress = value;
                NotifyOfPropertyChange(() => IsShowingIPAddresses);

                PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.SHOW_IP_ADDRESS);
            }
        }

        public bool IsShowingContainerNames
        {
            // Forced to true in kiosk mode.
            get { return TeltaNexApplication.Preferences.ShowContainerNames || IsKioskModeActive; }
            set
            {
                TeltaNexApplication.Preferences.ShowContainerNames = value;
                NotifyOfPropertyChange(() => IsShowingContainerNames);
                PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.SHOW_CONTAINER_NAMES);
            }
        }

        /// <summary>
        /// Backed by the shared DeviceLEDState singleton instead of preferences. This setter, and
        /// the unmatched one, publish no display-options message.
        /// </summary>
        public bool IsShowingMatchedDevices
        {
            get { return DeviceLEDState.Instance.IsShowingMatchedLEDs; }
            set
            {
                DeviceLEDState.Instance.IsShowingMatchedLEDs = value;
                NotifyOfPropertyChange(() => IsShowingMatchedDevices);
            }
        }

        public bool IsShowingUnmatchedDevices
        {
            get { return DeviceLEDState.Instance.IsShowingUnmatchedLEDs; }
            set
            {
                DeviceLEDState.Instance.IsShowingUnmatchedLEDs = value;
                NotifyOfPropertyChange(() => IsShowingUnmatchedDevices);
            }
        }

        /// <summary>
        /// Kept in a field on this view model only, so unlike the preference-backed options it is
        /// not stored in preferences.
        /// </summary>
        public bool IsShowingContainerIDs
        {
            get { return _isShowingContainerIds; }
            set
            {
                _isShowingContainerIds = value;
                NotifyOfPropertyChange(() => IsShowingContainerIDs);
                PublishDisplayOptionsChangedMessage(VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.SHOW_CONTAINER_IDS);
            }
        }
        #endregion

        #endregion //Class Methods

        #region Interface Implementations
        #region IWindowViewModel

        public IWindowRemote Remote
        {
            get { return _remote; }
        }

        /// <summary>
        /// A new settings object is built on every read.
        /// </summary>
        public DockManagerSettings DefaultDisplaySettings
        {
            get { return new DockManagerSettings(true); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.Venue; }
        }

        #endregion

        #region IVenueViewInfo
        /// <summary>
        /// Always null, so this venue view has no associated element.
        /// </summary>
        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }

        /// <summary>
        /// Always true: this view replaces other views of the same dock order.
        /// </summary>
        public bool ReplacesViewsOfSameOrder
        {
            get { return true; }
        }
        #endregion
        #endregion //Interface Implementations
    }
}
