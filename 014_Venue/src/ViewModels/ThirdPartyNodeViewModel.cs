/*
 * A passive device view model for third-party nodes. It forwards every constructor dependency
 * unchanged to PassiveDeviceViewModel and hides the address properties from the property grid. The
 * TCP/IP and HiQnet address overrides only delegate to the base, and ShouldShowIPAddress always
 * reports false.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using PMComponents.Interfaces;
using Utilities;

namespace Venue.ViewModels
{
    public class ThirdPartyNodeViewModel : PassiveDeviceViewModel, IThirdPartyNodeViewModel
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public ThirdPartyNodeViewModel(
            IVenueDevice model,
            ISurface parent,
            IVenueViewModelFactory viewModelFactory,
            ISurfaceFactory surfaceFactory,
            IEventAggregator events,
            IControlPanelFactory controlPanelFactory,
            IRouteAudioDeviceHelper routeAudioDeviceHelper,
            ProductInfoCollection prodInfo,
            INodeAggregator nodeAggregator,
            Foundation.Interfaces.Factories.IFormFactory formFactory,
            IStateMachine stateMachine,
            INodeEvents ncmEvents,
            IFTPClientFactory ftpClientFactory,
            INetworkSynchronizationVmFactory synchronizationVmFactory,
            IDeviceStateMediator deviceStateMediator,
            IWpfDeviceScreenManager deviceScreenManager,
            IPMSupportOptions prefsContainer,
            IDeviceWindowHelper deviceWindowHelper,
            IPMGoOnlineVerification pmGoOnline,
            IEQTuningPanelViewModel eqTuningPanelViewModel)
            : base(
            model,
            parent,
            viewModelFactory,
            surfaceFactory,
            events,
            controlPanelFactory,
            routeAudioDeviceHelper,
            prodInfo,
            nodeAggregator,
            formFactory,
            stateMachine,
            ncmEvents,
            ftpClientFactory,
            synchronizationVmFactory,
            deviceStateMediator,
            deviceScreenManager,
            prefsContainer,
            deviceWindowHelper,
            pmGoOnline,
            eqTuningPanelViewModel)
        {
        }

        /// <summary>
        /// The override exists to add Browsable(false). The get and set still run the base's
        /// category checks and address validation.
        /// </summary>
        [Browsable(false)]
        public override string TCPIPAddress
        {
            get
            {
                return base.TCPIPAddress;
            }

            set
            {
                base.TCPIPAddress = value;
            }
        }

        /// <summary>
        /// As with TCPIPAddress, this only hides the HiQnet address from the property grid and
        /// delegates both accessors.
        /// </summary>
        [Browsable(false)]
        public override string HiQNetAddress
        {
            get
            {
                return base.HiQNetAddress;
            }

            set
            {
                base.HiQNetAddress = value;
            }
        }

        [Browsable(false)]
        public override bool ShouldShowIPAddress
        {
            get
            {
                // The getter always returns false, whatever the base holds.
                return false;
            }

            set
            {
                // The setter still stores the value in the base, but the getter above never reads
                // it.
                base.ShouldShowIPAddress = value;
            }
        }

        /// <summary>
        /// The explicit interface member is redeclared here and forwards to DisplayOptionsProxy, as
        /// the base class does.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return DisplayOptionsProxy; }
            set { DisplayOptionsProxy = value; }
        }
    }
}
