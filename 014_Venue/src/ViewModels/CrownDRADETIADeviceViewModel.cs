/*
 * View model for a device that adds speaker protection, a Soundweb preset proxy and rear-firing
 * state on top of PMDeviceBaseViewModel. The model is optionally cast to a rear-firing interface
 * and to ICrownBaseNode, and the property that depends on the second cast is hidden from the
 * property grid when that cast fails. Rear-firing state is kept both in the base class and on the
 * device. It is copied from the device into the view model when a venue model loaded event is
 * handled. The preset proxy offers a choice among Soundweb device names, led by an empty entry.
 */
using System;
using System.Linq;
using RALRAREX.Common;

using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using NetworkSynchronization;
using PMComponents.Interfaces;
using Utilities;
using TELTANEX.VALRIBEX.Controls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;

namespace Venue.ViewModels
{
    [UseView("DeviceView")]
    public class CrownDRADETIADeviceViewModel : PMDeviceBaseViewModel, ICrownDRADETIADeviceViewModel
    {
        /// <summary>
        /// Null when the model does not implement ISupportRearFiring; each use checks for that.
        /// </summary>
        protected readonly ISupportRearFiring _rearFiringDevice;

        public CrownDRADETIADeviceViewModel(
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
           IPMSupportOptions prefsContainer,
           IDeviceWindowHelper deviceWindowHelper,
           IPMGoOnlineVerification pmGoOnline,
           IEQTuningPanelViewModel eqTuningPanelViewModel)
           : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory,
                  routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents,
                  ftpClientFactory, synchronizationVmFactory, deviceStateMediator, prefsContainer,
                  deviceWindowHelper, pmGoOnline, eqTuningPanelViewModel)
        {
            _rearFiringDevice = _model as ISupportRearFiring;
            // Registers with the event aggregator so the Handle method for the venue model loaded
            // event can be called.
            _events.Subscribe(this);

            // The selectable property draws its choices from GetSoundwebDeviceList and its current
            // value from DeviceNameAddress; both are evaluated when called, not here.
            PresetProxy = new SelectableProperty(this, () => GetSoundwebDeviceList(), () => DeviceNameAddress);
        }

        private ICrownBaseNode CrownModel
        {
            get
            {
                // Null when Model is not an ICrownBaseNode.
                var returnValue = Model as ICrownBaseNode;
                return returnValue;
            }
        }

        [Category("General")]
        [DisplayName("Protection Enabled")]
        public bool SpeakerTuningProtectionEnabled
        {
            // Dereferences CrownModel without a check; DynamicHiddenProperties hides this property
            // in exactly the case where CrownModel is null.
            get { return CrownModel.SpeakerTuningProtectionEnabled; }
            set { CrownModel.SpeakerTuningProtectionEnabled = value; }
        }

        public override ArrayList DynamicHiddenProperties
        {
            get
            {
                // The base may return null, in which case a fresh list is started.
                var list = base.DynamicHiddenProperties;

                if (list == null)
                {
                    list = new ArrayList();
                }

                // Hidden when the model is not a crown node, or when the model itself lists the
                // property as hidden.
                if (CrownModel == null || CrownModel.DynamicHiddenProperties.Contains("SpeakerTuningProtectionEnabled"))
                {
                    list.Add("SpeakerTuningProtectionEnabled");
                }

                return list;
            }
        }

        /// <summary>
        /// The leading tabs make this category sort ahead of plain-text categories in a property
        /// grid that orders categories alphabetically.
        /// </summary>
        [Category("\t\tGeneral")]
        [PropertyOrder(150)]
        [DisplayName("Soundweb London Preset Proxy")]
        [Description("The Soundweb London device that will proxy the preset values for this device.")]
        public virtual SelectableProperty PresetProxy { get; set; }

        [Browsable(false)]
        public override bool IsRearFiring
        {
            get
            {
                return base.IsRearFiring;
            }
            set
            {
                // The base value is always updated first. If the device already holds the new
                // value, the setter returns without notifying: setting true twice stores true on
                // the device once and raises one notification. With no rear-firing device, every
                // set notifies.
                base.IsRearFiring = value;
                if (_rearFiringDevice != null)
                {
                    if (_rearFiringDevice.IsRearFiring == value)
                    {
                        return;
                    }
                    _rearFiringDevice.IsRearFiring = value;
                }
                NotifyOfPropertyChange(() => IsRearFiring);
            }
        }

        protected IEnumerable<object> GetSoundwebDeviceList()
        {
            var deviceNameList = new List<object>();
            var availableDevices = LogicHelper.GetAllDeviceNames(DeviceType.Soundweb);
            // When the lookup returns null the list is empty and has no empty entry. Otherwise
            // NameAndAddress.Empty comes first, so two Soundweb devices give three choices.
            if (availableDevices != null)
            {
                deviceNameList.Add(NameAndAddress.Empty);
                availableDevices.ForEach(s => deviceNameList.Add(s));
            }
            return deviceNameList;
        }

        public void Handle(Foundation.Events.VenueModelLoadedEvent message)
        {
            // Routes the device's current value through the setter. Since it already equals the
            // device value, only the base value is updated and no notification is raised.
            if (_rearFiringDevice != null)
            {
                IsRearFiring = _rearFiringDevice.IsRearFiring;
            }
        }

        /// <summary>
        /// Calls made through IDeviceViewModel on this type are forwarded to the inherited
        /// DisplayOptionsProxy.
        /// </summary>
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
