namespace Venue.ViewModels
{
    using Caliburn.Micro;
    using Foundation;
    using PMComponents;
    using Foundation.Extensions;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Factories;
    using Foundation.Interfaces.Application;

    /// <summary>
    /// Implementation of Device View Model for a iOS Device
    /// </summary>
    [UseView("DeviceView", false)]
    public class iOSDeviceViewModel : DeviceViewModel, IiOSDeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="iOSDeviceViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="viewModelFactory">The View Model factory.</param>
        /// <param name="surfaceFactory">The surface factory.</param>
        /// <param name="events">The events.</param>
        /// <param name="ncmEvents">The NCMEvents.</param>
        public iOSDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events,
			IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper,
			ProductInfoCollection prodInfo, INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine,
			INodeEvents ncmEvents, IFTPClientFactory ftpClientFactory, INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator)
			: base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory,
					stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator)
        {
        }

        /// <summary>
        /// Launches the manufactures designed panel.
        /// </summary>
        public override void LaunchPanel()
        {
            // Panels only open while the base class reports CanOpenPanels; otherwise the call does
            // nothing and gives no feedback to the caller.
            if (CanOpenPanels)
			{
				// The second argument is passed as true for this device type; the factory decides
				// what that flag means for the maker's panel.
				_controlPanelFactory.LaunchDevicePanel(_model, true);
            }
        }

        /// <summary>
        ///  Gets or sets the proxy for the display options.  This is needed to show the DisplayOption menu option.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
	        // The explicit interface member forwards to the inherited DisplayOptionsProxy so the
	        // DisplayOption menu option can reach it through IDeviceViewModel.
	        get { return DisplayOptionsProxy; }
	        // Setting through the interface writes the same inherited property, so both paths
	        // always see one value.
	        set { DisplayOptionsProxy = value; }
        }
    }
}
