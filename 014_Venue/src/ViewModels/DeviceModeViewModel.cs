/*
 * Keeps the state of the ribbon's Device tab in step with what is selected on the venue surface.
 * Each SelectionEvent rebuilds two shared lists: the raw selected items and the non-blank device
 * view models, which include the device children of any selected VRack. These lists feed the Can*
 * guard properties, the mute, open, readdress and debug actions, and the decision to show or
 * release the Device tab for the current user. Session, mode and node add/remove notifications
 * re-raise the affected guards. Rack sorting goes through the nested undo command, which calls
 * back into this instance to sort and then restores the selection by element keys.
 */
namespace Venue.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Device;
    using Foundation.Interfaces.Factories;
    using Foundation.Interfaces.Venue;
    using PMComponents;
    using TELTANEX.VALRIBEX.Storage;
    using Utilities;
    using Utilities.ViewModels;

    /// <summary>
    /// Defines the <see cref="DeviceModeViewModel" />
    /// </summary>
    public class DeviceModeViewModel : PropertyChangedBase, IDeviceMode, IHandle<SelectionEvent>, IHandle<ISessionChangedMessage>, IHandleModeChanged<IModeChangedMessage>, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Defines the _composer
        /// </summary>
        private readonly IRibbonComposer _composer;

        /// <summary>
        /// Defines the _venueModel
        /// </summary>
        private readonly IVenueModel _venueModel;

        /// <summary>
        /// Defines the _eventAggregator
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Defines the _masterPanelGalleryViewModel
        /// </summary>
        private readonly IMasterPanelGalleryViewModel _masterPanelGalleryViewModel;

        /// <summary>
        /// Defines the _formfactory
        /// </summary>
        private readonly IFormFactory _formfactory;

        /// <summary>
        /// Defines the _windowGovernor
        /// </summary>
        private readonly IWindowGovernor _windowGovernor;

        /// <summary>
        /// Defines the _grimReaper
        /// </summary>
        private readonly IGrimReaper _grimReaper;

        /// <summary>
        /// Defines the _venueVM
        /// </summary>
        private readonly ISurface _venueVM;

        /// <summary>
        /// Defines the _deviceWindowHelper
        /// </summary>
        private readonly IDeviceWindowHelper _deviceWindowHelper;

        /// <summary>
        /// Defines the _stateMachine
        /// </summary>
        private readonly IStateMachine _stateMachine;

        /// <summary>
        /// Defines the _ncmEvents
        /// </summary>
        private readonly INodeEvents _ncmEvents;

        /// <summary>
        /// Defines the _selectedDevices
        /// </summary>
        private List<IDeviceViewModel> _selectedDevices;

        /// <summary>
        /// Defines the _selectedItems
        /// </summary>
        private List<object> _selectedItems;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceModeViewModel"/> class.
        /// </summary>
        /// <param name="composer">The composer<see cref="IRibbonComposer"/></param>
        /// <param name="venueModel">The venueModel<see cref="IVenueModel"/></param>
        /// <param name="eventAggregator">The eventAggregator<see cref="IEventAggregator"/></param>
        /// <param name="masterPanelGalleryViewModel">The masterPanelGalleryViewModel<see cref="IMasterPanelGalleryViewModel"/></param>
        /// <param name="formFactory">The formFactory<see cref="IFormFactory"/></param>
        /// <param name="windowGovernor">The windowGovernor<see cref="IWindowGovernor"/></param>
        /// <param name="grimReaper">The grimReaper<see cref="IGrimReaper"/></param>
        /// <param name="deviceWindowHelper">The deviceWindowHelper<see cref="IDeviceWindowHelper"/></param>
        /// <param name="vvm">The vvm<see cref="ISurface"/></param>
        /// <param name="stateMachine">The stateMachine<see cref="IStateMachine"/></param>
        /// <param name="nodeEvents">The nodeEvents<see cref="INodeEvents"/></param>
        public DeviceModeViewModel(IRibbonComposer composer, IVenueModel venueModel, IEventAggregator eventAggregator, IMasterPanelGalleryViewModel masterPanelGalleryViewModel, IFormFactory formFactory, IWindowGovernor windowGovernor, IGrimReaper grimReaper, IDeviceWindowHelper deviceWindowHelper, ISurface vvm, IStateMachine stateMachine, INodeEvents nodeEvents)
        {
            _stateMachine = stateMachine;
            _ncmEvents = nodeEvents;
            _eventAggregator = eventAggregator;
            // Subscribing to the aggregator is what delivers SelectionEvent and
            // ISessionChangedMessage to the Handle methods below; every guard and action reads the
            // lists those handlers rebuild.
            _eventAggregator.Subscribe(this);
            _formfactory = formFactory;
            _windowGovernor = windowGovernor;
            _composer = composer;
            // The composer first registers this instance and then releases the Device tab a few
            // lines below, so the tab stays hidden until a selection that contains devices
            // activates it through ActivateDeactivateDeviceTab.
            _composer.Add(this);
            _selectedDevices = new List<IDeviceViewModel>();
            _selectedItems = new List<object>();
            _venueModel = venueModel;
            _masterPanelGalleryViewModel = masterPanelGalleryViewModel;
            _grimReaper = grimReaper;
            _deviceWindowHelper = deviceWindowHelper;
            _venueVM = vvm;
            _composer.Release(RibbonTabs.Device, this);

            // Adding or removing venue elements changes how many children a rack has, which
            // CanEnabledSorting depends on, so both reorder guards are re-raised from these
            // handlers.
            _ncmEvents.ElementAdded += _ncmEvents_ElementAdded;
            _ncmEvents.ElementRemoved += _ncmEvents_ElementRemoved;
            // Only the Offline.On mode is subscribed here, so mode change messages are delivered
            // for that mode and the CanHiQNetAddress and CanIpAddress states are refreshed from
            // Handle(IModeChangedMessage).
            _stateMachine.Subscribe(this, Offline.On);
        }
        #endregion

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            // Only the two node event handlers are detached here; the aggregator and state machine
            // subscriptions made in the constructor are not touched by Dispose.
            if (_ncmEvents != null)
            {
                _ncmEvents.ElementAdded -= _ncmEvents_ElementAdded;
                _ncmEvents.ElementRemoved -= _ncmEvents_ElementRemoved;
            }
        }

        /// <summary>
        /// Gets the SelectedNodes
        /// </summary>
        private IEnumerable<INodeOperations> SelectedNodes
        {
            // Maps each selected device view model to its Model and keeps only models that
            // implement INodeOperations. The query is deferred, so each enumeration reads the
            // current contents of _selectedDevices.
            get { return _selectedDevices.Select(d => d.Model).OfType<INodeOperations>(); }
        }

        #region Upper Ribbon Layout - Device
        /// <summary>
        /// Gets a value indicating whether CanCopyPresetString
        /// </summary>
        public bool CanCopyPresetString
        {
            get
            {
                // Needs exactly one device, and that device must not be one of the types listed in
                // VisibilityRestricted. For example, a single Soundweb device gives false.
                return (_selectedDevices.Count == 1
                    && !VisibilityRestricted());
            }
        }

        public bool CanMuteDevice
        {
            get
            {
                // Works on any number of devices, but a single restricted type anywhere in the
                // selection disables it. For example, two devices, one of them passive, give
                // false.
                return _selectedDevices.Count > 0
                    && !VisibilityRestricted();
            }
        }

        public bool CanUnMuteDevice
        {
            get
            {
                // Uses the same rule as CanMuteDevice, so the two buttons are always enabled
                // together.
                return _selectedDevices.Count > 0
                    && !VisibilityRestricted();
            }
        }

        /// <summary>
        /// Gets a value indicating whether CanOpen
        /// </summary>
        public bool CanOpen
        {
            get
            {
                // Devices can't be opened in online mode
                if (_stateMachine.IsInMode(Online.On) || _stateMachine.IsInMode(Online.Attend))
                {
                    return false;
                }

                // Outside the online modes, any non-empty selection can be opened, except that a
                // Soundweb or wall controller device must be the only one selected.
                return (_selectedDevices.Count > 0
                    && ValidateBLUConstraints());
            }
        }

        /// <summary>
        /// Gets a value indicating whether CanIpAddress
        /// </summary>
        public bool CanIpAddress
        {
            get
            {
                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                // When there is no session, every permission check in this class treats the user
                // as allowed.
                var canDoFunction = (session == null) || session.CurrentUser.CanUserDoGuiFunction(GuiFunctionIndexes.AddressAndDatabase);
                // IP readdressing needs both the AddressAndDatabase permission and the Offline.On
                // mode. The mode part is why the Offline.On mode-change subscription re-raises
                // this guard.
                if (!canDoFunction || !_stateMachine.IsInMode(Offline.On)) return false;
                // Stays true while at least one selected addressable node reports IsMatched.
                // Unmatched devices alone, or non-addressable models alone, give false.
                return SelectedNodes
                        .OfType<IAddressableDevice>()
                        .Select(addressableDevice => addressableDevice.IsMatched)
                        .Any(isMatched => isMatched);
            }
        }

        /// <summary>
        /// Gets a value indicating whether CanReorderAscending
        /// </summary>
        public bool CanReorderAscending { get { return CanEnabledSorting(); } }

        /// <summary>
        /// Gets a value indicating whether CanReorderDescending
        /// </summary>
        public bool CanReorderDescending { get { return CanEnabledSorting(); } }

        /// <summary>
        /// Gets a value indicating whether IsCurrentUserAdmin
        /// </summary>
        public bool IsCurrentUserAdmin
        {
            get
            {
                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                // No session counts as admin. Otherwise the answer comes from the current user's
                // IsAdmin.
                return (session == null) || (session.CurrentUser.IsAdmin());
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsDeviceAccessEnabled
        /// </summary>
        private bool IsDeviceAccessEnabled
        {
            get
            {
                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                // Asks the session whether the DeviceTab function is allowed.
                // ActivateDeactivateDeviceTab also requires CurrentUserCanAccessDeviceTab, which
                // asks the user instead, so both answers must be true for the tab to appear.
                return (session == null) || session.IsAllowedGuiFunction(GuiFunctionIndexes.DeviceTab);
            }
        }

        /// <summary>
        /// The Open
        /// </summary>
        public void Open()
        {
            // The confirmation appears only above five devices: six selected devices prompt, five
            // do not.
            if (_selectedDevices.Count > 5)
            {
                var response = new Dialog<Answer>(DialogType.Question,
                                                    defaultAnswer: Answer.No,
                                                    title: TeltaNexStrings.APP_NAME,
                                                    message: "Opening a large number of panels at once may take a while." +
                                                            System.Environment.NewLine +
                                                            "Do you want to continue?",
                                                    answers: new[] { Answer.Yes, Answer.No });
                // Only an explicit No cancels. Any other response goes on to open every selected
                // device.
                if (response.GivenResponse == Answer.No) return;
            }

            // ToList copies the selection first, so ForEach walks a list that selection events
            // raised while the windows open cannot change under it.
            _selectedDevices
                .ToList()
                .ForEach(device => this._deviceWindowHelper.ShowDeviceView(device.Model));
        }

        /// <summary>
        /// The MuteDevice
        /// </summary>
        public void MuteDevice()
        {
            // Models that do not implement INodeOperations are skipped without notice, so a mixed
            // selection mutes only the nodes that support it.
            foreach (var node in SelectedNodes)
            {
                node.Mute();
            }
        }

        public void UnMuteDevice()
        {
            foreach (var node in SelectedNodes)
            {
                node.UnMute();
            }
        }

        /// <summary>
        /// Gets a value indicating whether CanHiQNetAddress
        /// </summary>
        public bool CanHiQNetAddress
        {
            get
            {
                // Unlike CanIpAddress, HiQnet readdressing accepts any addressable node, matched
                // or not. It still needs the AddressAndDatabase permission and Offline.On.
                var selectedAddressableNodes = SelectedNodes.OfType<IAddressableDevice>().ToList();

                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                var canDoFunction = (session == null) || session.CurrentUser.CanUserDoGuiFunction(GuiFunctionIndexes.AddressAndDatabase);

                return (canDoFunction
                    && _stateMachine.IsInMode(Offline.On)
                    && selectedAddressableNodes != null
                    && selectedAddressableNodes.Count > 0);
            }
        }

        /// <summary>
        /// The HiQNetAddress
        /// </summary>
        public void HiQNetAddress()
        {
            // False selects HiQnet readdressing, which passes the addresses of all selected
            // addressable devices to the addresser.
            LaunchDeviceAddresser(false);
        }

        /// <summary>
        /// The IpAddress
        /// </summary>
        public void IpAddress()
        {
            // True selects IP readdressing, which LaunchDeviceAddresser limits to devices that
            // report IsMatched.
            LaunchDeviceAddresser(true);
        }

        /// <summary>
        /// The ReorderAscending
        /// </summary>
        public void ReorderAscending()
        {
            ReorderAscendingDescendingWithUndo(true);
        }

        /// <summary>
        /// The ReorderDescending
        /// </summary>
        public void ReorderDescending()
        {
            ReorderAscendingDescendingWithUndo(false);
        }

        /// <summary>
        /// The ReorderAscendingDescendingWithUndo
        /// </summary>
        /// <param name="ascending">The ascending<see cref="bool"/></param>
        private void ReorderAscendingDescendingWithUndo(bool ascending)
        {
            Caretaker.Instance.IsAutoCompositing = true;

            // The command stores element keys rather than view models, and Reselect later resolves
            // them again through the surface with Find.
            var selected = _selectedDevices.Select(device => device.Key).ToList();
            // GetSortableItems runs now, so the set of racks is fixed when the command is created.
            // Only the Select projection over that list is deferred until the command enumerates
            // it.
            var containers = GetSortableItems().Select(cvm => cvm.Key);
            // ExecuteAdd runs the command's Execute, which sorts the racks and restores the
            // selection, and records the command with the Caretaker.
            Caretaker.Instance.ExecuteAdd(new UndoSortDeviceInsideContainer(selected, ascending, this, containers));

            Caretaker.Instance.IsAutoCompositing = false;
        }

        /// <summary>
        /// The ParameterDatabaseDebug
        /// </summary>
        public void ParameterDatabaseDebug()
        {
            // Debug output uses only the first selected device. Nothing happens if the selection
            // is empty or that model does not implement IParameterDatabaseDebug.
            if (_selectedDevices.Count > 0)
            {
                var device = _selectedDevices[0];

                IParameterDatabaseDebug debugDevice = device.Model as IParameterDatabaseDebug;

                if (debugDevice != null)
                {
                    debugDevice.ParameterDatabaseDebug();
                }
            }
        }

        /// <summary>
        /// The PresetDebug
        /// </summary>
        public void PresetDebug()
        {
            // Like ParameterDatabaseDebug, this acts on the first selected device only and skips
            // models that are not IPresetParser.
            if (_selectedDevices.Count > 0)
            {
                var device = _selectedDevices[0];

                IPresetParser presetDevice = device.Model as IPresetParser;

                if (presetDevice != null)
                {
                    PresetDebugger.DebugPreset(presetDevice);
                }
            }
        }

        /// <summary>
        /// The Handle
        /// </summary>
        /// <param name="message">The message<see cref="SelectionEvent"/></param>
        public void Handle(SelectionEvent message)
        {
            // Both lists are rebuilt from scratch on every event, so nothing from the previous
            // selection survives.
            _selectedDevices.Clear();
            _selectedItems.Clear();

            // Every selected item is kept, not just devices, because CanEnabledSorting and
            // GetSortableItems look for containers in this list.
            _selectedItems.AddRange(message.SelectedItems);

            foreach (var device in _selectedItems.OfType<IDeviceViewModel>())
            {
                // Blank device placeholders are selectable but never count as devices for the tab
                // or its actions.
                if (!(device is IBlankDeviceViewModel))
                {
                    _selectedDevices.Add(device);
                }
            }

            // A selected VRack adds each of its device children, so selecting the rack alone is
            // enough to enable the device actions.
            foreach (var item in _selectedItems.OfType<VRackViewModel>())
            {
                foreach (var child in item.Children.OfType<IDeviceViewModel>())
                {
                    _selectedDevices.Add(child);
                }
            }

            // The master panel gallery is handed the rebuilt device list on every selection event,
            // before any of the early returns below.
            _masterPanelGalleryViewModel.SelectedDevices = _selectedDevices;

            // The tab activation state is updated for every selection event, whatever its source,
            // before the source check below can return.
            ActivateDeactivateDeviceTab(_selectedDevices.Count > 0 && IsDeviceAccessEnabled);

            // Guard notifications are skipped unless the selection comes from the Venue. For
            // example, an empty Venue selection in AuxiliaryDisplay mode updates the tab but
            // re-raises no guard.
            if (IsValidSelectionAndState(message) == false)
                return;

            NotifyOfPropertyChange(() => CanReorderAscending);
            NotifyOfPropertyChange(() => CanReorderDescending);

            // Reorder guards are re-raised even when no devices are selected, because sorting is
            // only enabled when racks are selected without devices. The device guards are not
            // re-raised for an empty device selection.
            if (_selectedDevices.Count == 0)
                return;
            NotifyOfPropertyChange(() => CanCopyPresetString);
            NotifyOfPropertyChange(() => CanOpen);
            NotifyOfPropertyChange(() => CanIpAddress);

            NotifyOfPropertyChange(() => CanMuteDevice);
            NotifyOfPropertyChange(() => CanUnMuteDevice);
            NotifyOfPropertyChange(() => CanHiQNetAddress);
        }

        private bool IsValidSelectionAndState(SelectionEvent message)
        {
            // True only for Venue-sourced events. In AuxiliaryDisplay mode the selection must also
            // be non-empty.
            return message.SourceType ==
                        SelectionSourceType.Venue &&
                    (!_stateMachine.IsInMode(Foundation.AuxiliaryDisplay.On) ||
                    message.SelectedItems.Length > 0);
        }

        /// <summary>
        /// The Handle
        /// </summary>
        /// <param name="message">The message<see cref="ISessionChangedMessage"/></param>
        public void Handle(ISessionChangedMessage message)
        {
            // A new session can change both the tab permission and the AddressAndDatabase
            // permission, so both are re-evaluated here.
            ActivateDeactivateDeviceTab(_selectedDevices.Count > 0 && IsDeviceAccessEnabled);
            NotifyOfPropertyChange(() => CanHiQNetAddress);
        }

        /// <summary>
        /// The Handle
        /// </summary>
        /// <param name="message">The message<see cref="IModeChangedMessage"/></param>
        public void Handle(IModeChangedMessage message)
        {
            // Both addressing guards depend on Offline.On, which is the mode this instance
            // subscribed to in the constructor.
            NotifyOfPropertyChange(() => CanHiQNetAddress);
            NotifyOfPropertyChange(() => CanIpAddress);
        }

        /// <summary>
        /// The ActivateDeactivateDeviceTab
        /// </summary>
        /// <param name="activate">The activate<see cref="bool"/></param>
        private void ActivateDeactivateDeviceTab(bool activate)
        {
            // While ReqAdminController mode is active, the tab is neither added nor released, so
            // it keeps whatever state it had.
            if (!_stateMachine.IsInMode(FunctionalityModes.ReqAdminController))
            {
                // The tab is added only when the caller's condition and the user's DeviceTab
                // permission both hold. In every other case it is released.
                if (activate && CurrentUserCanAccessDeviceTab)
                {
                    _composer.Add(RibbonTabs.Device, this);
                }
                else
                {
                    _composer.Release(RibbonTabs.Device, this);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether CurrentUserCanAccessDeviceTab
        /// </summary>
        private bool CurrentUserCanAccessDeviceTab
        {
            get
            {
                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                return ((session == null) || session.CurrentUser.CanUserDoGuiFunction(GuiFunctionIndexes.DeviceTab));
            }
        }

        /// <summary>
        /// The VisibilityRestricted
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool VisibilityRestricted()
        {
            // True if any selected device is passive, Soundweb, wall controller, iOS or Transcend.
            // These types disable preset string copying and muting.
            return _selectedDevices
                .Any(x => x is IPassiveDeviceViewModel
                || x is ISoundwebDeviceViewModel
                || x is IWallControllerDeviceViewModel
                || x is iOSDeviceViewModel
                || x is ITranscendDeviceViewModel);
        }

        /// <summary>
        /// The ValidateBLUConstraints
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool ValidateBLUConstraints()
        {
            // Soundweb and wall controller devices are grouped together here. Either one in a
            // multi-device selection blocks opening.
            var isBLUSelected = _selectedDevices.Any(x => x is ISoundwebDeviceViewModel)
                            || _selectedDevices.Any(x => x is IWallControllerDeviceViewModel);

            // A single device of these types passes. For example, one Soundweb device plus one
            // other device of any kind fails.
            if (_selectedDevices.Count > 1 && isBLUSelected)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The CanEnabledSorting
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool CanEnabledSorting()
        {
            // Sorting requires a selection made only of rack containers and no devices at all.
            bool isEnabled = true;

            var containerViewModels = _selectedItems.OfType<IContainerViewModel>().ToList();
            var rackViewModels = containerViewModels.Where(x => x.ContainerType == DeviceContainerType.ContainerRack).ToList();

            // Sorting is disabled if any device is selected, if there is no rack, or if any
            // selected container is not a rack.
            if (_selectedDevices.Count > 0 || rackViewModels.Count == 0 || rackViewModels.Count != containerViewModels.Count)
            {
                return isEnabled = false;
            }

            foreach (var rack in rackViewModels)
            {
                // Every selected rack must have more than one child and at least one child that is
                // not passive. For example, racks with three children and one child give false.
                isEnabled &= rack.Children.Count() > 1 && !rack.Children.All(x => (x as IPassiveDeviceViewModel) != null);
            }

            return isEnabled;
        }

        /// <summary>
        /// The GetSortableItems
        /// </summary>
        /// <returns>The <see cref="List{ContainerViewModel}"/></returns>
        private List<ContainerViewModel> GetSortableItems()
        {
            // Only ContainerViewModel instances of rack type with a non-empty Items collection are
            // returned. CanEnabledSorting, by contrast, checks IContainerViewModel and Children.
            List<ContainerViewModel> selectedContainers = new List<ContainerViewModel>();

            foreach (var cvm in _selectedItems.OfType<ContainerViewModel>())
            {
                if (cvm != null && cvm.Items != null && cvm.Items.Count > 0 && cvm.ContainerType.Equals(DeviceContainerType.ContainerRack))
                {
                    selectedContainers.Add(cvm);
                }
            }

            return selectedContainers;
        }

        /// <summary>
        /// The SortDeviceInsideContainer
        /// </summary>
        /// <param name="isAscending">The isAscending<see cref="bool"/></param>
        private void SortDeviceInsideContainer(bool isAscending)
        {
            // This reads the current _selectedItems when the command executes, not the selection
            // that existed when the command was created.
            var selectedContainers = GetSortableItems();

            // Only RackViewModel instances are sorted; other ContainerViewModel racks take part
            // in reselection but are not reordered.
            foreach (var cvm in selectedContainers.OfType<RackViewModel>())
            {
                cvm.SortDevices(isAscending);
            }
        }

        /// <summary>
        /// The LaunchDeviceAddresser
        /// </summary>
        /// <param name="isIpReaddress">The isIpReaddress<see cref="bool"/></param>
        private void LaunchDeviceAddresser(bool isIpReaddress)
        {
            // For IP readdressing, unmatched devices are filtered out. For HiQnet readdressing,
            // every addressable device's address is kept.
            var devices = SelectedNodes.OfType<IAddressableDevice>()
                .Where(device => !isIpReaddress || device.IsMatched)
                .Select(addressableDevice => addressableDevice.Address)
                .ToList();

            // The addresses are sorted with their type's default comparer before the addresser
            // form is created, so the form receives them in order.
            devices.Sort();
            // The form factory builds the addresser from the sorted list. The readdress mode must
            // be set before Readdress is called.
            IDeviceAddresser deviceAddresser = _formfactory.Create(devices);
            deviceAddresser.IsIpReaddress = isIpReaddress;
            deviceAddresser.Readdress();
        }

        /// <summary>
        /// The _ncmEvents_ElementRemoved
        /// </summary>
        /// <param name="item">The item<see cref="IVenueItem"/></param>
        private void _ncmEvents_ElementRemoved(IVenueItem item)
        {
            // A removal can drop a rack's child count to one or fewer, which disables sorting.
            NotifyOfPropertyChange(() => CanReorderAscending);
            NotifyOfPropertyChange(() => CanReorderDescending);
        }

        /// <summary>
        /// The _ncmEvents_ElementAdded
        /// </summary>
        /// <param name="item">The item<see cref="IVenueItem"/></param>
        private void _ncmEvents_ElementAdded(IVenueItem item)
        {
            // An addition can give a rack its second child, which enables sorting.
            NotifyOfPropertyChange(() => CanReorderAscending);
            NotifyOfPropertyChange(() => CanReorderDescending);
        }

        /// <summary>
        /// Defines the <see cref="UndoSortDeviceInsideContainer" />
        /// </summary>
        protected class UndoSortDeviceInsideContainer : IFinishCommand
        {
            #region Protected Fields

            /// <summary>
            /// Defines the _selected
            /// </summary>
            protected IEnumerable<IVenueElementKey> _selected;

            /// <summary>
            /// Defines the _isAscending
            /// </summary>
            protected bool _isAscending;

            /// <summary>
            /// Defines the _dmvm
            /// </summary>
            protected DeviceModeViewModel _dmvm;

            /// <summary>
            /// Defines the _containers
            /// </summary>
            protected IEnumerable<IVenueElementKey> _containers;

            #endregion

            #region Private Fields

            /// <summary>
            /// Defines the _message
            /// </summary>
            private string _message;

            #endregion

            /// <summary>
            /// Initializes a new instance of the <see cref="UndoSortDeviceInsideContainer"/> class.
            /// </summary>
            /// <param name="selected">The selected<see cref="IEnumerable{IVenueElementKey}"/></param>
            /// <param name="isAscending">The isAscending<see cref="bool"/></param>
            /// <param name="dmvm">The dmvm<see cref="DeviceModeViewModel"/></param>
            /// <param name="containers">The containers<see cref="IEnumerable{IVenueElementKey}"/></param>
            public UndoSortDeviceInsideContainer(IEnumerable<IVenueElementKey> selected, bool isAscending, DeviceModeViewModel dmvm, IEnumerable<IVenueElementKey> containers)
            {
                // These keys are the devices that were selected when the command was created.
                // Reselect marks the matching rack items as selected again.
                _selected = selected;
                _isAscending = isAscending;
                _dmvm = dmvm;
                _containers = containers;
                // The description is built once, from the addresses and container names at
                // creation time, and ToString returns it unchanged afterwards.
                _message = GenerateMessage();
            }

            /// <summary>
            /// The ExecuteFinish
            /// </summary>
            /// <returns>The <see cref="bool"/></returns>
            public bool ExecuteFinish()
            {
                // After redo, the same key-based selection as Execute is restored.
                Reselect();
                return true;
            }

            /// <summary>
            /// The UnexecuteFinish
            /// </summary>
            /// <returns>The <see cref="bool"/></returns>
            public bool UnexecuteFinish()
            {
                // After undo, the selection is restored the same way.
                Reselect();
                return true;
            }

            /// <summary>
            /// The Execute
            /// </summary>
            /// <returns>The <see cref="bool"/></returns>
            public bool Execute()
            {
                // Execute sorts through the owning view model and then restores the selection,
                // because the sort changes the rack contents the surface was showing.
                TelnetLog.Assert(_dmvm != null);
                _dmvm.SortDeviceInsideContainer(_isAscending);

                Reselect();
                return true;
            }

            /// <summary>
            /// The Unexecute
            /// </summary>
            /// <returns>The <see cref="bool"/></returns>
            public bool Unexecute()
            {
                // Unexecute does no reordering and reports success; UnexecuteFinish then restores
                // the selection.
                return true;
            }

            /// <summary>
            /// The Reselect
            /// </summary>
            private void Reselect()
            {
                List<ISelectable> selectable = new List<ISelectable>();
                // The lookup is deferred, so the two loops below each resolve the container keys
                // through Find again.
                var containerViewModels = GetViewModelsFromKeys(_containers);

                foreach (var container in containerViewModels)
                {
                    foreach (var item in container.Items)
                    {
                        // Items are matched by key against the stored device keys, and each match
                        // is both flagged as selected and collected for SelectOnly.
                        if (_selected.Contains(item.Key))
                        {
                            item.IsSelected = true;
                            selectable.Add(item);
                        }
                    }

                    // Each container is added after its matching items, so the container itself
                    // stays part of the selection even when none of its items match.
                    selectable.Add(container);
                }

                // SelectOnly replaces the whole surface selection with the collected items and
                // containers.
                _dmvm._venueVM.SelectOnly(selectable);

                // necessary to center
                foreach (var container in containerViewModels)
                {
                    // Each container is expected to support child selection. Setting focus to Last
                    // is what centres the view after reselection.
                    TelnetLog.Assert(container is ISupportChildSelection);
                    (container as ISupportChildSelection).SelectionFocus = SelectionFocus.Last;
                }

                // The Device tab is brought to the front so the sorting commands stay visible
                // after undo or redo.
                _dmvm._composer.SelectTab(RibbonTabs.Device);
            }

            /// <summary>
            /// The GetViewModelsFromKeys
            /// </summary>
            /// <param name="keys">The keys<see cref="IEnumerable{IVenueElementKey}"/></param>
            /// <returns>The <see cref="IEnumerable{ICollectionViewModel}"/></returns>
            protected IEnumerable<ICollectionViewModel> GetViewModelsFromKeys(IEnumerable<IVenueElementKey> keys)
            {
                // Each key is resolved through the surface's Find, and the result is converted
                // with as to ICollectionViewModel.
                return from key in keys
                       select _dmvm._venueVM.Find(key) as ICollectionViewModel;
            }

            /// <summary>
            /// The GenerateMessage
            /// </summary>
            /// <returns>The <see cref="string"/></returns>
            private string GenerateMessage()
            {
                // This builds text of the form "Reselect Devices { a1 a2 } and Containers { R1
                // }.", with one address or container name per entry, each followed by a space.
                string message = "Reselect";

                IEnumerable<string> containerNames = from key in _containers
                                                     select (_dmvm._venueVM.Find(key) as ICollectionViewModel).Name;

                message += " Devices { ";
                foreach (var key in _selected)
                {
                    // Device keys are turned into addresses through NodeCollectionManager rather
                    // than through the surface.
                    var address = NodeCollectionManager.Instance.GetAddressFromKey(key);
                    message += address + " ";
                }

                message += "} and Containers { ";
                foreach (var name in containerNames)
                {
                    message += name + " ";
                }

                message += "}.";

                return message;
            }

            #region Overrides

            /// <summary>
            /// The ToString
            /// </summary>
            /// <returns>The <see cref="string"/></returns>
            public override string ToString()
            {
                // The undo history text is the message fixed in the constructor, not one rebuilt
                // from the current state.
                return _message;
            }
            #endregion
        }
    }
    #endregion
}
