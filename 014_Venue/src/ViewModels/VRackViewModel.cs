/*
 * Presents a rack container that holds at most three devices and accepts only rack or rack-lite
 * device types. Drags and drops that carry movable items go up to the parent surface; other drops
 * get the container's own handling. Display options are read from the parent, and the rack is the
 * options proxy for itself and for each device inserted into it. A double-click, or the collection
 * reaching three devices, opens the container panel. Which panel form is used depends on the class
 * ID of the first child device. The panel name is kept in a field and updated when the rack is
 * renamed.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;

using Utilities;
using EventLog;
using Utilities.ViewModels;

using ControlPanels;

using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;
using Foundation.Interfaces.Venue;
using PMAccessControl;

namespace Venue.ViewModels
{
    public class VRackViewModel : RackViewModel,
        IDoubleClickAction,
        IVenueDisplayOptions,
        IHandle<VenueDisplayOptionsMessage>
    {
        /// <summary>
        /// Capacity used both by the space check and by the point at which the collection change
        /// opens the panel.
        /// </summary>
        public const int VRACK_SIZE = 3;

        /// <summary>
        /// Compared with the first child's ClassID to pick the product form.
        /// </summary>
        private const ushort VR4_RACK_CLASS_ID = 140;

        /// <summary>
        /// Name of the launched container panel. It is used to test whether the panel is already
        /// open and is rewritten when the rack is renamed.
        /// </summary>
        private string _vRackPanelName;
        /// <summary>
        /// Holds the container panel id, which launching writes and a full collection reads to
        /// restore the panel.
        /// </summary>
        private IContainerPanelModel _containerPanelModel;

        public VRackViewModel(INodeCollection model,
            ISurface parent,
            IVenueModel venueModel,
            IVenueViewModelFactory viewModelFactory,
            IEventAggregator events,
            IIOCardDialogFactory ioCardDialogFactory,
            IStateMachine stateMachine,
            IWpfDeviceScreenManager wpfDeviceScreenManager,
            INetworkSynchronizationVmFactory stateMachineViewModelFactory,
            IMasterPanelGalleryViewModel masterPanelGalleryViewModel,
            IWindowGovernor windowGovernor,
            IDeviceCount numericPad,
            IContainerPanelFactory containerPanelFactory,
            INodeAggregator ncm,
            ProductInfoCollection prodInfo,
            IDiscoveryManager dm)
            : base(model, parent, venueModel, viewModelFactory, events,
            ioCardDialogFactory, stateMachine, wpfDeviceScreenManager,
            stateMachineViewModelFactory, masterPanelGalleryViewModel, 
            windowGovernor, numericPad, containerPanelFactory, ncm, prodInfo, dm)
        {
            _vRackPanelName = string.Empty;
            // The rack answers display-option queries for itself, and Insert points each added
            // device here too.
            DisplayOptionsProxy = this;

            _containerPanelModel = model as IContainerPanelModel;

            HiddenProperties.Add("PanelAssignment");
            // Called from the constructor, so the extra menu items depend on the parent already
            // being set by the base constructor.
            SetupContextMenu();
        }

        /// <summary>
        /// Can Add
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool CanAdd(IVenueObject item)
        {
            // The checks run from cheapest to broadest: anything that is not a device view model
            // is refused before the model or the base rules are asked.
            IDeviceViewModel deviceVM = item as IDeviceViewModel;

            if (deviceVM == null)
            {
                return false;
            }

            if (!Model.CanAdd(deviceVM.Model))
            {
                return false;
            }

            if (!base.CanAdd(item))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Is the container type allowed.
        /// </summary>
        /// <param name="device">Pass the device.</param>
        /// <returns>True if the container type is 
        /// rack or rack lite.</returns>
        protected override bool ContainerTypeAllowed(IDeviceViewModel device)
        {
            return (device.ContainerType == DeviceContainerType.Rack) ||
                (device.ContainerType == DeviceContainerType.RackLite);
        }

        /// <summary>
        /// Override the base class. A drag of movable items is also passed
        /// up to the parent.
        /// </summary>
        /// <param name="e"></param>
        public override void HandleDragOver(DragEventArgs e)
        {
            // The base handling always runs; the parent then also sees the event when the payload
            // is a list of movables.
            base.HandleDragOver(e);

            List<IMovable> mvVbles = e.Data.GetData(typeof(List<IMovable>)) as List<IMovable>;
            if (mvVbles != null)
            {
                // pass it up to our parent
                _parent.HandleDragOver(e);
            }
        }

        public override void HandleDrop(DragEventArgs e)
        {
            // Unlike drag-over, a drop goes to exactly one handler: the parent for movables, the
            // container logic otherwise.
            List<IMovable> mvVbles = e.Data.GetData(typeof(List<IMovable>)) as List<IMovable>;
            if (mvVbles != null)
            {
                // pass it up to the venue
                _parent.HandleDrop(e);
            }
            else
            {
                // otherwise use the device container handling
                base.HandleDrop(e);
            }
        }

        [Browsable(false)]
        public override Size FrameSize
        {
            get
            {
                // this "fake" value keeps the rack from fading-out in groups
                return new Size(74.0, 74.0);
            }
        }

        [Browsable(false)]
        public override double UnitWidth
        {
            get
            {
                // The width comes from a static value shared by all racks, not from this instance.
                return VRackViewModel.UnitWidthStatic;
            }
        }

        public override string Name
        {
            get
            {
                // The name is hidden when container names are turned off; the setter uses the
                // base name instead.
                if (IsShowingContainerNames)
                {
                    return base.Name;
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                // the panel name contains the vrack name, if you rename the vrack you need
                // to update the panel name throughout the system, for example the
                // message logging dialog includes the panel names.
                if (!string.IsNullOrEmpty(base.Name))
                {
                    // The setter reads base.Name rather than Name, because Name returns empty
                    // while container names are hidden, and Replace refuses an empty search
                    // string. For example, a panel name "Rack 1 Panel" becomes "Stage Panel" when
                    // "Rack 1" is renamed to "Stage"; every occurrence is replaced.
                    _vRackPanelName = _vRackPanelName.Replace(base.Name, value);
                }
                base.Name = value;
            }
        }

        public override void Insert(IVenueObject item, int index)
        {
            base.Insert(item, index);

            // Only device view models get the rack as their display-options proxy, so they read
            // the same parent-backed options.
            ApplyDisplayOptionsProxy(item);
        }

        private void ApplyDisplayOptionsProxy(IVenueObject item)
        {
            IDeviceViewModel device = item as IDeviceViewModel;

            if (null != device)
            {
                device.DisplayOptionsProxy = this;
            }
        }

        [Browsable(false)]
        private IVenueDisplayOptions ParentDisplayOptions
        {
            get
            {
                // Every IsShowing getter except device names reads through this, so those values
                // live on the parent surface, not in the rack.
                return _parent as IVenueDisplayOptions;
            }
        }

        [Browsable(false)]
        public bool IsDeviceAccessEnabled
        {
            get
            {
                // Performance Manager mode checks its own access table; otherwise a missing
                // session means access is allowed.
                if (ApplicationState.IsPerformanceManager)
                {
                    return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.VIEW_DEVICE_CONTROLS);
                }

                return (Session == null) || Session.IsAllowedGuiFunction(GuiFunctionIndexes.VIEW_AUDIO_DEVICE_CONTROLS);
            }
        }

        [Browsable(false)]
        public bool IsShowingDeviceNames
        {
            // Device names are always reported as hidden inside the rack; the setter only raises a
            // change notice.
            get { return false; }
            set { NotifyOfPropertyChange(() => IsShowingDeviceNames); }
        }

        [Browsable(false)]
        public bool IsShowingHiQnetAddresses
        {
            // The setter ignores the value and only notifies, so bindings read the parent's
            // current setting again; the same holds for the properties below.
            get { return ParentDisplayOptions.IsShowingHiQnetAddresses; }
            set { NotifyOfPropertyChange(() => IsShowingHiQnetAddresses); }
        }

        [Browsable(false)]
        public bool IsShowingIPAddresses
        {
            get { return ParentDisplayOptions.IsShowingIPAddresses; }
            set { NotifyOfPropertyChange(() => IsShowingIPAddresses); }
        }

        [Browsable(false)]
        public bool IsShowingContainerNames
        {
            get { return ParentDisplayOptions.IsShowingContainerNames; }
            set { NotifyOfPropertyChange(() => IsShowingContainerNames); }
        }

        [Browsable(false)]
        public bool IsShowingContainerIDs
        {
            get { return ParentDisplayOptions.IsShowingContainerIDs; }
            set { NotifyOfPropertyChange(() => IsShowingContainerIDs); }
        }

        public void Handle(VenueDisplayOptionsMessage message)
        {
            // our local copies handle their own state
            switch (message.OptionChanged)
            {
                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.CONTAINER_IDS:
                    this.IsShowingContainerIDs = message.IsShowingContainerIDs;
                    break;

                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.CONTAINER_NAMES:
                    this.IsShowingContainerNames = message.IsShowingContainerNames;
                    break;

                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.DEVICE_NAMES:
                    this.IsShowingDeviceNames = message.IsShowingDeviceNames;
                    break;

                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.HiQNET_ADDRESS:
                    this.IsShowingHiQnetAddresses = message.IsShowingHiQnetAddresses;
                    break;

                case VenueDisplayOptionsMessage.DISPLAY_OPTION_CHANGED.IP_ADDRESS:
                    this.IsShowingIPAddresses = message.IsShowingIPAddresses;
                    break;

            }

            // Name depends on IsShowingContainerNames, so it is re-announced after every message,
            // whichever option changed.
            NotifyOfPropertyChange(() => Name);
        }

        public void LaunchContainerPanel()
        {
            // Nothing happens without access rights or without device children; the form name
            // needs a first child.
            if (!IsDeviceAccessEnabled)
            {
                return;
            }

            List<INode> childModels = GetChildModels();
            if (childModels.Count == 0)
            {
                return;
            }

            String productFormName = GetProductFormName(childModels);

            try
            {
                bool alreadyLaunched = _masterPanelPresenter.IsPanelActivated(_vRackPanelName);
                // An open panel under the stored name is left as it is; otherwise the panel is
                // launched and its returned name replaces the stored one.
                if (!alreadyLaunched)
                {
                    _vRackPanelName = base.LaunchContainerPanel(
                        this.Name,
                        MasterPanelPresenter.Instance.GetTypeFromPanelClass(productFormName),
                        (childModels), false);

                    // The form id is written to the model so that a later full collection can
                    // re-add this panel by id.
                    _containerPanelModel.ContainerPanelId = MasterPanelPresenter.Instance.GetFormId(_vRackPanelName);
                }
            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
                // Failures are reported and logged against the address of the first child, which
                // must be an addressable device for this cast.
                TeltaNexLog.Log(((IAddressableDevice)childModels[0]).Address, logType.Shell_Error,
                    logCategory.None, logPriority.High, 
                    DateTime.Now, "LaunchContainerPanel", e.ToString());
            }
        }

        [Browsable(false)]
        public bool CanDoubleClickNonSelectable
        {
            get { return false; }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            LaunchContainerPanel();
        }

        protected override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BindableCollection<IVenueObject> theCollection = sender as BindableCollection<IVenueObject>;
            if (theCollection != null && theCollection.Count == VRACK_SIZE)
            {
                // Launch the container panel
                base.CollectionChanged(sender, e);

                // A panel id already stored in the model re-adds that panel and takes its current
                // name from the presenter.
                if (_containerPanelModel.ContainerPanelId != null)
                {
                    AddPanel(_containerPanelModel.ContainerPanelId);
                    _vRackPanelName = ControlPanels.MasterPanelPresenter.Instance.GetPanelName(_containerPanelModel.ContainerPanelId); 
                }
            }
  
        }

        protected override void AddDevicePanel(string containerName, IMasterControlPanelType masterControlPanelType, 
            List<IDeviceViewModel> containerDevices, FormId formId = null)
        {
            // The container name, panel type, device list and form id are all ignored; the panel
            // is rebuilt from the rack's own name and children.
            AddPanel();
        }

        protected override void SetupContextMenu()
        {
            base.SetupContextMenu();

            IVenueViewModel venue = _parent as IVenueViewModel;
            // The device-file menu items appear only under a venue view model, and both their
            // enabled state and their action go to that venue.
            if (null != venue)
            {
                _contextMenuItems.Add(new SeparatorViewModel());

                var deviceFileOpen = new MenuItemViewModel("Open Device File...");
                deviceFileOpen.Command = new RelayCommand(o => venue.OpenDeviceFile(),
                    o => venue.CanOpenDeviceFile);
                _contextMenuItems.Add(deviceFileOpen);

                var deviceFileSave = new MenuItemViewModel("Save Device File...");
                deviceFileSave.Command = new RelayCommand(o => venue.SaveDeviceFile(),
                    o => venue.CanSaveDeviceFile);
                _contextMenuItems.Add(deviceFileSave);
            }
        }

        protected override string GetPartialAutoPanelName(string oldName)
        {
            // For example, "Rack 1" becomes "[Auto]Rack 1".
            return "[Auto]" + oldName;
        }

        public override bool DoesContainerHaveSpace(int numberOfDevicesBeingAdded)
        {
            // Counts existing items plus the new ones: with 2 devices present, adding 1 gives 3
            // and fits, while adding 2 gives 4 and is refused.
            return (((numberOfDevicesBeingAdded + this.Items.Count())
                    <= VRACK_SIZE) ? true : false);
        }

        // Launches the Container Panel GUI
        private void AddPanel(FormId formId = null)
        {
            // Unlike LaunchContainerPanel, there is no access check, no already-open check and no
            // exception handling here.
            List<INode> childModels = GetChildModels();
            if (childModels.Count == 0)
            {
                return;
            }

            String productFormName = GetProductFormName(childModels);

            base.AddContainerPanel(
                this.Name,
                MasterPanelPresenter.Instance.GetTypeFromPanelClass(productFormName),
                (childModels), false, formId);
        }

        private string GetProductFormName(List<INode> childModels)
        {
            // Only the first child's class ID picks the form; both callers return early on an
            // empty list, so index 0 exists.
            if (childModels[0].ClassID.Equals(VR4_RACK_CLASS_ID))
            {
                return "CrownVRack4.VR4ProductForm";

            }
            return "CrownVRack.VRProductForm";
        }

        private List<INode> GetChildModels()
        {
            List<INode> nodes = new List<INode>();

            // Only device view models count; other children are left out of the panel's device
            // list.
            foreach (IDeviceViewModel device in Children.OfType<IDeviceViewModel>())
            {
                nodes.Add(device.Model as INode);
            }
            return nodes;

        }
    }
}
