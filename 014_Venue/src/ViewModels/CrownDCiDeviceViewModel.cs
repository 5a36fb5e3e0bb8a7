/*
 * Extends the rear-firing device view model with a "Configure Control Ports" context menu command,
 * which opens a control-ports wire surface screen for the device. The command is enabled only when
 * panels can be opened and exactly one device is selected on the parent surface. The WPF screen
 * manager is kept at this level instead of being passed to the base, and it is the only extra
 * dependency this layer holds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using NetworkSynchronization;
using PMComponents.Interfaces;
using Utilities;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;

namespace Venue.ViewModels
{
    [UseView("DeviceView")]
    public class CrownDCiDeviceViewModel : CrownDRADETIADeviceViewModel, ICrownDCiDeviceViewModel
    {
        /// <summary>
        /// Required: the constructor rejects null, and ConfigureControlPorts uses it to find or
        /// show the screen.
        /// </summary>
        private readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;

        public CrownDCiDeviceViewModel(
           IVenueDevice model,
           ISurface parent,
           IVenueViewModelFactory viewModelFactory,
           ISurfaceFactory surfaceFactory,
           IEventAggregator events,
           IControlPanelFactory controlPanelFactory,
           IRouteAudioDeviceHelper routeAudioDeviceHelper,
           ProductInfoCollection prodInfo,
           INodeAggregator nodeAggregator,
           IFormFactory formFactory,
           IStateMachine stateMachine,
           INodeEvents ncmEvents,
           IFTPClientFactory ftpClientFactory,
           INetworkSynchronizationVmFactory synchronizationVmFactory,
           IDeviceStateMediator deviceStateMediator,
           IWpfDeviceScreenManager wpfDeviceScreenManager,
           IPMSupportOptions prefsContainer,
           IDeviceWindowHelper deviceWindowHelper,
           IPMGoOnlineVerification pmGoonline,
           IEQTuningPanelViewModel eqTuningPanelViewModel)
           : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory,
                 routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents,
                 ftpClientFactory, synchronizationVmFactory, deviceStateMediator, prefsContainer,
                 deviceWindowHelper, pmGoonline, eqTuningPanelViewModel)
        {
            // This check runs after the base constructor has already finished, so a null manager
            // fails construction only at this point.
            if (wpfDeviceScreenManager == null)
            {
                throw new ArgumentException("CrownDCiDeviceViewModel constructor");
            }
            _wpfDeviceScreenManager = wpfDeviceScreenManager;
        }

        protected override void SetupContextMenu()
        {
            // The base menu is built first, so the new entries land after it behind a separator.
            base.SetupContextMenu();
            _contextMenuItems.Add(new SeparatorViewModel());
            MenuItemViewModel menuItem = new MenuItemViewModel("Configure Control Ports");
            // The can-execute predicate re-reads CanConfigureControlPorts each time the command is
            // queried, so the item follows the current selection.
            menuItem.Command = new RelayCommand(o => ConfigureControlPorts(), o => CanConfigureControlPorts);
            _contextMenuItems.Add(menuItem);
        }

        [Browsable(false)]
        public bool CanConfigureControlPorts
        {
            get { return CanOpenPanels && IsSingleDeviceSelected; }
        }

        public void ConfigureControlPorts()
        {
            try
            {
                // Auto-compositing is on only while the screen is looked up and shown; the finally
                // block turns it off again even if opening throws.
                Caretaker.Instance.IsAutoCompositing = true;
                // The screen is identified by this device's model key together with the
                // control-ports surface type.
                _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new WireSurfaceScreenKey(_model.Key, WireSurfaceType.ControlPortsSelect));
            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        private bool IsSingleDeviceSelected
        {
            get
            {
                // Only selected leaf items that are device view models are counted. One device
                // plus a selected non-device item gives 1 and passes; two devices give 2 and fail.
                // With no parent surface the answer is false.
                if (_parent != null)
                {
                    var unknownObjectList = _parent.GetSelectedLeafItems();
                    var items = unknownObjectList.OfType<IDeviceViewModel>();
                    int size = items.Count();
                    return (size == 1);
                }

                return false;
            }
        }

        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get
            {
                return base.DisplayOptionsProxy;
            }
            set
            {
                base.DisplayOptionsProxy = value;
            }
        }
    }
}
