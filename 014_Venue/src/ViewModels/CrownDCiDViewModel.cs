/*
 * Device view model that passes every dependency, including the WPF screen manager, to
 * CrownDCiDeviceViewModel without further construction work. It adds only two things: an AVB
 * stream mode property for the property grid, and a re-implementation of DisplayOptionsProxy for
 * the IDeviceViewModel interface that forwards to the base class.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;
using NetworkSynchronization;
using PMComponents.Interfaces;
using System.ComponentModel;

namespace Venue.ViewModels
{
    public class CrownDCiDViewModel : CrownDCiDeviceViewModel, ICrownDCiDViewModel
    {
        public CrownDCiDViewModel(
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
            IEQTuningPanelViewModel eqTuningPanelViewModel
            )
            : base(
                model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory,
                routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents,
                ftpClientFactory, synchronizationVmFactory, deviceStateMediator, wpfDeviceScreenManager,
                prefsContainer, deviceWindowHelper, pmGoonline, eqTuningPanelViewModel)
        {
        }

        /// <summary>
        /// These attributes set the text, grouping and tooltip that a property grid shows for this
        /// property.
        /// </summary>
        [Description("Mode of operation for the AVB streams in this device")]
        [Category("AVB")]
        [DisplayName("AVB Stream Mode")]
        public AvbStreamMode AvbStreamMode
        {
            // Reads and writes straight through to the model, which must implement ISupportAVB;
            // otherwise the cast throws InvalidCastException on either access. No change
            // notification is raised here.
            get { return ((ISupportAVB)Model).AvbStreamMode; }
            set { ((ISupportAVB)Model).AvbStreamMode = value; }
        }

        /// <summary>
        /// Calls made through the IDeviceViewModel interface on this type land here and are
        /// forwarded to the inherited DisplayOptionsProxy.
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
