/*
 * Builds and places view models when mementos are pasted or loaded into the venue surface, and
 * chooses and opens the file shown at start-up. Pasted devices are grouped by container type.
 * Supported types get freshly created containers, which are split into more containers when one
 * fills up. Other devices go straight into Items. Each creation is registered with the Caretaker
 * undo stack. Start-up loading reads the command line first, falls back to the last opened venue
 * file, and otherwise reverts to the default state. XML streaming writes the canvas size and
 * workgroup, and leaves layer zoom data to overrides.
 */
namespace Venue.ViewModels
{
    using Caliburn.Micro;
    using ControlPanels;
    using EventLog;
    using Foundation;
    using Foundation.Events;
    using Foundation.Extensions;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using Infragistics.Windows.DockManager.Events;
    using PMComponents.Interfaces;
    using PMComponents.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using Utilities;
    using Utilities.ViewModels;

    public partial class PMVenueViewModel : Surface<IVenueObject>, IPMVenueViewModel, IStreamXml,
                                    IVenueViewInfo, IHaveDefaultState, IDependency, IVenueDisplayOptions,
                                    IHandleDrop, IReapOnlyOnApplicationClose, IHandle<ExplorerItemIsMatchChangedMessage>,
                                    IFindDevice, IHandle<PMAmplifyEvent>, IHandle<FileNewEvent>,
                                    IHandle<CustomCircuitChangedEvent>, IHandle<ISessionChangedMessage>,
                                    IHandleModeChanged<IModeEnteredMessage>, PMComponents.IHaveAllBandpasses
    {
        #region Fields

        /// <summary>
        /// Turns one memento into a view model. A node memento becomes a device. A collection
        /// memento becomes a container, and its inner mementos are turned into children by calling
        /// back into this method. Anything else goes to the base surface.
        /// </summary>
        protected override IVenueObject MakeViewModel(ISerializable m)
        {
            var nodeMemento = m as INodeMemento;
            var cm = m as ICollectionMemento;
            if (nodeMemento != null)
            {
                // The device is built by executing an undo action through the caretaker, so its
                // creation is recorded for undo. The action's view model reference is cleared once
                // it has been read.
                var undo = new UndoMakeDeviceFromMemento(this, nodeMemento);
                Caretaker.Instance.ExecuteAdd(undo);
                IVenueObject vm = undo.VenueObjectViewModel;
                undo.VenueObjectViewModel = null;
                return vm;
            }
            else if (cm != null)
            {
                // The memento must be initialised against the venue model before GetState can
                // return the collection model it describes.
                cm.Initialize(_model);

                INodeCollection model = (INodeCollection)cm.GetState();

                //
                // Setting the location will notify all listeners.  Creating the collection, and
                // hence the adding to the active layer of the collection, must happen first.
                MoveToActiveLayerAndAddUndo(model,
                    new Point(model.LocationHint.X, model.LocationHint.Y));

                // The view model is created only after the model sits in its layer and has an undo
                // entry.
                var vm = _vmFactory.Create(model, this);

                // Children are built after the parent view model exists, and each may recurse
                // again for nested collection mementos.
                MakeChildViewModels(cm, model);

                return vm;
            }
            else
                return base.MakeViewModel(m);
        }

        /// <summary>
        /// With no active layer every item counts as active. Otherwise only the view models whose
        /// keys match the layer's models are returned.
        /// </summary>
        protected override IEnumerable<IVenueObject> GetActiveLayerItems()
        {
            var activeLayer = _layerConductor.ActiveItem;
            if (activeLayer == null)
                return Items;

            return GetViewModelForModels(activeLayer.Items);
        }

        private IEnumerable<IVenueObject> GetViewModelForModels(IEnumerable<IVenueItem> models)
        {
            // Matching is by key equality; models with no view model in Items are dropped rather
            // than returned as null. The result is materialised so later changes to Items do not
            // alter it.
            return models
                .Select(model => Items.FirstOrDefault(x => x.Key.Equals(model.Key)))
                .Where(vm => vm != null)
                .ToList();
        }

        /// <summary>
        /// Moves the collection into the active layer when one exists, then always records an add
        /// undo for it at the given location.
        /// </summary>
        private void MoveToActiveLayerAndAddUndo(INodeCollection model,
            Point location = default(Point))
        {
            if (_layerConductor.ActiveItem != null)
            {
                IVenueElementKey layerKey = _layerConductor.ActiveItem.Key;
                MoveToContainer(model, layerKey, location);
            }

            CreateUndoActionForModel(model, location);
        }

        protected virtual void MakeChildViewModels(ICollectionMemento memento, INodeCollection model)
        {
            // Each inner memento is turned into a view model even when it is not added, so nested
            // models are still created and registered.
            foreach (ISerializable innerMemento in memento)
            {
                var vm = MakeViewModel(innerMemento);
                //
                // Don't Add children when adding a ControlPanel
                if (model is ILayer)
                    Add(vm);
            }
        }

        /// <summary>
        /// Pastes in three passes: devices first, then collection view models such as rooms and
        /// control panels, then whatever the base surface handles. The returned set is the union of
        /// all three passes.
        /// </summary>
        protected override HashSet<IVenueObject> PasteViewModels(HashSet<IVenueObject> viewModels,
            ICollection<ISerializable> modelsWithoutViewModels)
        {
            var pastedCollectionItems = viewModels.OfType<IDeviceViewModel>().ToList();
            //
            // HACK: PasteDevices does a bunch of undo & VenueFile model creation & Positioning stuff.
            //       Not ideal, but we need this especially else, for the complexities of the Room Paste Type!
            //
            var pastedContainersAndDevices = PasteDevices(pastedCollectionItems);

            //
            // Go through remaining collection items (e.g. rooms, ControlPanels) and paste them
            foreach (ICollectionViewModel cVm in viewModels.OfType<ICollectionViewModel>())
            {
                // Collections other than rooms must use one of the supported container types.
                TelnetLog.Assert(
                    cVm is IRoomViewModel ||
                    TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(cVm.ContainerType));
                Add(cVm);
                pastedContainersAndDevices.Add(cVm);
            }

            pastedContainersAndDevices.UnionWith(base.PasteViewModels(viewModels, modelsWithoutViewModels));

            return pastedContainersAndDevices;
        }

        /// <summary>
        /// Groups devices by container type. Each group of a supported type is packed into new
        /// containers, and only those containers enter the result. Each group of another type is
        /// added to Items as it is, under a single undo entry covering all its keys.
        /// </summary>
        private HashSet<IVenueObject> PasteDevices(IEnumerable<IDeviceViewModel> devices)
        {
            var pastedDeviceGroups = devices
                .GroupBy(vm => vm.ContainerType)
                .Select(g => new { Type = g.Key, Devices = g.Select(d => d) });

            var pastedContainersAndDevices = new HashSet<IVenueObject>();
            foreach (var deviceContainer in pastedDeviceGroups)
            {
                // Devices of a supported type are ordered by descending address from the node
                // collection manager before packing, so the container fill order follows address.
                if (TeltaNexApplication.SUPPORTED_CONTAINERS.Contains(deviceContainer.Type))
                {
                    var addedContainer = new List<ICollectionViewModel>();

                    AddContainerWithDevices(deviceContainer.Type, deviceContainer.Devices
                        .OrderByDescending(vm => NodeCollectionManager.Instance.GetAddressFromKey(vm.Key))
                        .ToList(), addedContainer);

                    pastedContainersAndDevices.UnionWith(addedContainer);
                }
                else
                {
                    var itemKeys = deviceContainer.Devices.Select(d => d.Key);
                    Caretaker.Instance.Add(new UndoAddDeviceViewModels(this, itemKeys));
                    base.Items.AddRange(deviceContainer.Devices);

                    pastedContainersAndDevices.UnionWith(deviceContainer.Devices);
                }
            }

            // The result is copied into a new set before it is returned.
            return new HashSet<IVenueObject>(pastedContainersAndDevices);
        }

        /// <summary>
        /// Creates one container in the active layer at the top-left of the devices, then moves in
        /// every device it accepts. The first device it refuses starts a recursive call that builds
        /// another container for the devices still in the list. Accepted devices are removed from
        /// the list, so the recursion and the rest of this loop never place a device twice.
        /// </summary>
        private void AddContainerWithDevices(DeviceContainerType type, IList<IDeviceViewModel> devices,
            IList<ICollectionViewModel> newlyAddedContainers)
        {
            IVenueElementKey layerKey = null;
            if (_layerConductor.ActiveItem != null)
            {
                layerKey = _layerConductor.ActiveItem.Key;
            }
            // With no active layer, layerKey stays null when the container is created.
            INodeCollection containerModel = _model.CreateAndAdd(type, null/*otherHalf*/, layerKey);
            ICollectionViewModel containerViewModel =
                _vmFactory.Create(containerModel, this) as ICollectionViewModel;
            newlyAddedContainers.Add(containerViewModel);

            containerViewModel.Location = GetPasteLocation(devices);

            MoveToActiveLayerAndAddUndo(containerModel, containerViewModel.Location);

            // The loop walks a copy, because devices is shrunk here and by the recursive calls.
            var addableDevices = new List<IDeviceViewModel>(devices);
            foreach (IDeviceViewModel deviceVM in addableDevices)
            {
                if (containerViewModel.CanAdd(deviceVM))
                {
                    // A device may already have been placed by a deeper recursive call; this check
                    // skips it.
                    if (devices.Contains(deviceVM))
                    {
                        _model.MoveToContainer(deviceVM.Key, containerModel.Key);

                        devices.Remove(deviceVM);
                        // The pasted device view model is disposed after its model moves into the
                        // container; the container now holds the device.
                        deviceVM.Dispose();
                    }
                }
                else if (devices.Count > 0)
                {
                    AddContainerWithDevices(type, devices, newlyAddedContainers);
                }
            }

            // The container is added to the surface only after it has been filled.
            Add(containerViewModel);
        }

        /// <summary>
        /// X and Y are minimised separately, so the point need not be any device's own position.
        /// For example, devices at (40,10) and (20,30) give (20,10). The list must not be empty,
        /// because Min throws on an empty sequence.
        /// </summary>
        private Point GetPasteLocation(IList<IDeviceViewModel> devices)
        {
            var minX = devices.Min(d => d.Location.X);
            var minY = devices.Min(d => d.Location.Y);

            return new Point(minX, minY);
        }

        /// <summary>
        /// Returns true only when every item is a container child that is in a container of the
        /// first item's type. Returns true at once if the first item has no container type.
        /// </summary>
        private bool AreAllContainerChildren(List<IMovable> movableItems)
        {
            TelnetLog.Assert(movableItems.Count > 0);
            TelnetLog.Assert(movableItems.All(i => i is IHaveContainerType));

            var firstItem = movableItems[0] as IHaveContainerType;
            if (firstItem == null)
                return true;

            var type = firstItem.ContainerType;

            foreach (IMovable item in movableItems)
            {
                var child = (item as IContainerChild);
                if (child != null)
                {
                    var containerType = item as IHaveContainerType;
                    // An item that is a container child but carries no container type passes the
                    // check.
                    if (containerType != null &&
                        (!child.IsInContainer || containerType.ContainerType != type))
                        return false;
                    else
                        continue; // child is in container
                }
                else
                    return false; // item is not a child
            }
            return true; // all items are containerChildren
        }

        /// <summary>
        /// With two or more items that are all devices, compares every device's container type with
        /// the first. Any other input returns true.
        /// </summary>
        private bool AreAllHavingSameContainerType(List<IMovable> movableItems)
        {
            if (movableItems.Count > 1)
            {
                if (movableItems.All(i => i is IDeviceViewModel))
                {
                    var movableDevices = movableItems.Cast<IDeviceViewModel>();
                    return
                        !movableDevices.Any(
                            device =>
                                device.ContainerType != movableDevices.First().ContainerType);
                }
            }

            return true; // Only 1 item or not all are devices
        }

        /// <summary>
        /// Rooms get a room-specific undo action that also holds the room model; every other
        /// collection gets a generic collection undo.
        /// </summary>
        private void CreateUndoActionForModel(INodeCollection model, Point location = new Point())
        {
            var roomModel = model as IRoomModel;
            var undo = (roomModel != null)
                ? new UndoAddRoom(roomModel, model.Key, this, location)
                : new UndoAddCollection(model.Key, location, this);

            Caretaker.Instance.Add(undo);
        }

        private void LoadVenueFile(string venueFile)
        {
            // The title and the remembered last file change only when the file exists and the load
            // succeeds. Any other outcome starts a new venue instead.
            if (File.Exists(venueFile) && _venueFile.Load(venueFile))
            {
                _applicationVM.ShellInstance.DisplayName =
                    string.Format("{0} - {1}", TeltaNexStrings.APP_NAME, venueFile);

                TeltaNexApplication.GeneralSettingsPreferences.LastOpenedVenueFile = venueFile;
                _prefContainer.SavePreferences();
            }
            else
            {
                _applicationVM.New();
            }
        }

        /// <summary>
        /// Runs at most once per view model, guarded by _isVenueFileLoaded. A file named on the
        /// command line takes precedence over the last opened venue, which is always treated as a
        /// performance venue file.
        /// </summary>
        private void LoadStartupFile()
        {
            if (_isVenueFileLoaded)
                return;

            string fileName = string.Empty;
            LoadFileType fileType = GetFileFromCmdArgs(out fileName);
            var isStartupFileFromCmdLine = fileType != LoadFileType.Unknown;
            if (!isStartupFileFromCmdLine)
            {
                fileName = TeltaNexApplication.GeneralSettingsPreferences.LastOpenedVenueFile;
                fileType = LoadFileType.PerformanceManager;
            }

            try
            {
                // A command-line file loads even when the load-on-start-up preference is off. The
                // stored last file loads only when that preference is on. In either case the name
                // must be non-blank and the file must exist.
                if ((TeltaNexApplication.PMPreferences.LoadVenueFileOnStartup || isStartupFileFromCmdLine)
                    && !string.IsNullOrWhiteSpace(fileName) && File.Exists(fileName))
                {
                    // The flag is set before the switch, so device and panel files also mark
                    // start-up as done, even though they open the default venue.
                    _isVenueFileLoaded = true;

                    // AudioArchitect types are recognised by the argument parser but have no case
                    // here, so they load nothing. A device file holds one device's settings, which
                    // the device file handler loads into devices of a venue; this venue view has no
                    // device file commands and a start has no device, so the default venue opens.
                    switch (fileType)
                    {
                        case LoadFileType.PerformanceManager:
                            LoadVenueFile(fileName);
                            break;
                        case LoadFileType.Device:
                            RevertToDefault();
                            break;
                        case LoadFileType.Panel:
                            RevertToDefault();
                            // In kiosk mode a panel file opens only the default venue; outside it,
                            // the panel is imported into the gallery.
                            if (false == _isKioskModeActive)
                            {
                                var gallery = Caliburn.Micro.IoC.Get<ICustomPanelGallery>();
                                if (gallery != null)
                                {
                                    // Selection handling is suspended while the gallery imports
                                    // the panel file.
                                    using (new SuspendAction(SuspendAction.SuspendActionType.Selection))
                                    {
                                        gallery.Import(fileName);
                                    }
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
                // A failure while loading is reported and shown in an exception dialog that names
                // the file; it is not rethrown.
                ExceptionTracker.Send(ex);

                new Dialog<Answer>(DialogType.ExceptionError,
                    "Invalid File Format: Can't load file : " + fileName, ex.ToString(), Answer.OK);
            }
        }

        /// <summary>
        /// Scans every argument, including the executable path, which is not a recognised file
        /// type. Scanning stops at the first argument that names a recognised file. A "-kioskmode"
        /// flag is matched without regard to case, but only if it comes before that file.
        /// </summary>
        private LoadFileType GetFileFromCmdArgs(out string fileName)
        {
            fileName = string.Empty;

            var args = Environment.GetCommandLineArgs();
            foreach (var arg in args)
            {
                if (arg.ToLowerInvariant().Equals("-kioskmode"))
                {
                    _isKioskModeActive = true;
                    // Kiosk mode also forces docked panels in the preferences.
                    TeltaNexApplication.PMPreferences.DockPanels = true;
                }
                string val;

                var fileType = FileArguments(arg, out val);

                if (!string.IsNullOrWhiteSpace(val))
                {
                    fileName = arg;
                    return fileType;
                }
            }

            return LoadFileType.Unknown;
        }
        /// <summary>
        /// Only arguments shaped like an absolute drive-letter or UNC path are checked on disk. The
        /// type then comes from the extension, compared without regard to case.
        /// </summary>
        private LoadFileType FileArguments(string argument, out string fileName)
        {
            string pattern = @"^((\\\\[a-zA-Z0-9-]+\\[a-zA-Z0-9`~!@#$%^&(){}'._-]+([ ]+[a-zA-Z0-9`~!@#$%^&(){}'._-]+)*)|([a-zA-Z]:))(\\[^ \\/:*?""<>|]+([ ]+[^ \\/:*?""<>|]+)*)*\\?$";
            var regex = new Regex(pattern);
            fileName = string.Empty;
            if (!regex.IsMatch(argument))
            {
                return LoadFileType.Unknown;
            }

            // An existing file with any other extension returns Unknown and logs nothing.
            var fileInfo = new FileInfo(argument);
            if (fileInfo.Exists)
            {
                if (string.Equals(fileInfo.Extension, ".performance", StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName = argument;
                    return LoadFileType.PerformanceManager;
                }

                if (string.Equals(fileInfo.Extension, ".audioarchitect", StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName = argument;
                    return LoadFileType.AudioArchitect;
                }

                if (string.Equals(fileInfo.Extension, ".panel", StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName = argument;
                    return LoadFileType.Panel;
                }

                if (string.Equals(fileInfo.Extension, ".device", StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName = argument;
                    return LoadFileType.Device;
                }
            }
            else
            {
                // A path-shaped argument that does not exist is logged at info level and returns
                // Unknown.
                TeltaNexLog.Log(new LogEntry(0, logType.Info, logCategory.Application, logPriority.Low, DateTime.Now, "File Open", $"Cannot find file '{argument}'."));
            }

            return LoadFileType.Unknown;
        }

        /// <summary>
        /// Returns the point just to the right of the view, at the same height. For example, a view
        /// at (100,50) with width 200 gives (300,50).
        /// </summary>
        private Point GetNextAvailablePositionForVRack(ICollectionViewModel viewVm)
        {
            Point viewVmPoint;
            Point currentLocation = viewVm.Location;
            viewVmPoint = new Point(currentLocation.X + viewVm.RectangleBounds.Width, viewVm.Location.Y);

            return viewVmPoint;
        }

        #endregion // Fields
        
        #region Properties

        /// <summary>
        /// Backed by the shared preferences, so the value applies across the application rather
        /// than to this view alone.
        /// </summary>
        public bool IsShowingDeviceNames
        {
            get
            {
                return TeltaNexApplication.PMPreferences.ShowDeviceNames;
            }
            set
            {
                TeltaNexApplication.PMPreferences.ShowDeviceNames = value;
                NotifyOfPropertyChange(() => IsShowingDeviceNames);
            }
        }

        /// <summary>
        /// Always on for this venue view, and it has no setter.
        /// </summary>
        public bool IsShowingHiQnetAddresses
        {
            get
            {
                return true;
            }
        }

        public bool IsShowingIPAddresses
        {
            get { return false; }
        }

        /// <summary>
        /// Like the device-name flag, this is stored in the preferences and raises a change
        /// notification when set.
        /// </summary>
        public bool IsShowingContainerNames
        {
            get
            {
                return TeltaNexApplication.PMPreferences.ShowContainerNames;
            }
            set
            {
                TeltaNexApplication.PMPreferences.ShowContainerNames = value;
                NotifyOfPropertyChange(() => IsShowingContainerNames);
            }
        }

        public bool IsShowingContainerIDs
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts only drops that carry a DeviceToolboxItem with product info and ignores
        /// everything else. The number of devices created comes from the item's quantity.
        /// </summary>
        public void AddDroppedItem(IDataObject dataObject, IVenueElementKey containerKey, Point dropAt)
        {
            if (!dataObject.GetDataPresent(typeof(DeviceToolboxItem)))
                return;

            var item = dataObject.GetData(typeof(DeviceToolboxItem)) as DeviceToolboxItem;
            if (item == null || item.ProductInfo == null)
                return;

            var productItem = new QuantityItem<IProductInfo>(item.ProductInfo)
            {
                Quantity = item.ProductQuantity
            };

            IDeviceCreationSettings params1 = null;

            DisablingWindowWaitCursor disabler = null;
            try
            {
                disabler = new DisablingWindowWaitCursor(_events);
                // The wait cursor wraps only the device creation; the finally block disables it
                // even when creation throws.
                DoAddDevicesFromToolbox(productItem, dropAt,
                    new List<IVenueElementKey>() {null}, containerKey, ref params1);
            }
            finally
            {
                DisableWaitCursor(disabler);
            }

            // The ribbon is refreshed and the view zoomed to fit only after the cursor has been
            // restored.
            NotifyRibbonButtons();
            AutoZoomToFit();
        }

        /// <summary>
        /// Writes a VenueView element holding the workgroup, canvas size, any layer zoom data from
        /// overrides, and a fixed TabGroup. Errors are reported and logged but not thrown to the
        /// caller.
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
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(ex.ToString());
            }
        }

        public void FromXml(XmlTextReader r)
        {
            // Reads only when the reader is positioned on a VenueView element. Loading the element
            // consumes it from the reader, and any failure is reported, logged and thrown again.
            if (r.Name != "VenueView")
            {
                return;
            }

            try
            {
                XElement venueViewXml = XElement.Load(r);
                ReadLayerZoomData(venueViewXml);
            }
            catch (Exception exception)
            {
                ExceptionTracker.Send(exception);
                TelnetLog.Fail(exception.ToString());
                TeltaNexLog.Log(0, logType.Error, logCategory.Application, logPriority.High, DateTime.Now, "VenueViewModel.FromXml", exception.ToString());
                throw exception;
            }
        }

        protected virtual void ReadLayerZoomData(XElement venueViewModelXml)
        {
            // No Layers in Performance Manager yet
        }

        protected virtual void WriteLayerZoomData(XmlTextWriter w)
        {
            // No Layers in Performance Manager yet
        }

        /// <summary>
        /// Filters Items by type lazily, so the result reflects Items at the time it is enumerated.
        /// </summary>
        public System.Collections.IEnumerable GetElements<T>()
        {
            return Items.OfType<T>();
        }

        /// <summary>
        /// Narrows all bandpasses from the mediator to those whose IsAssociated is true.
        /// </summary>
        public IEnumerable<IBandpass> GetAllAssociatedBandpasses()
        {
            return GetAllBandpasses().Where(bp => bp.IsAssociated);
        }

        public IEnumerable<IBandpass> GetAllBandpasses()
        {
            return _pmVenueMed.GetAllBandpasses();
        }

        #endregion
    }
}
