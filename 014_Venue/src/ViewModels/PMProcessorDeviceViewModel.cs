namespace Venue.ViewModels
{
    using Caliburn.Micro;
    using Foundation;
    using PMComponents;
    using PMComponents.Interfaces;
    using Foundation.Extensions;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Factories;
    using Foundation.Interfaces.Application;

    /// <summary>
    /// Implementation of Device View Model for a PM Processor
    /// </summary>
    [UseView("DeviceView", false)]
    public class PMProcessorDeviceViewModel : PMDeviceBaseViewModel, IPMProcessorDeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PMProcessorDeviceViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="viewModelFactory">The View Model factory.</param>
        /// <param name="surfaceFactory">The surface factory.</param>
        /// <param name="events">The events.</param>
        /// <param name="controlPanelFactory">Control Panel Factory</param>
        /// <param name="routeAudioDeviceHelper">RouteAudioDeviceHelper</param>
        /// <param name="prodInfo">ProductInfoCollections</param>
        /// <param name="nodeAggregator">NodeAggregator</param>
        /// <param name="formFactory">Form Factory</param>
        /// <param name="stateMachine">State Machine</param>
        /// <param name="ncmEvents">The ncm events.</param>
        /// <param name="synchronizationVmFactory">Synchronization View Model Factory.</param>
        /// <param name="prefsContainer">The preference container.</param>
        /// <param name="deviceWindowHelper">The device Window Helper</param>
        /// <param name="pmgonlineVerification">The PM to Go Online Verification.</param>
        /// <param name="eqTuningPanelViewModel">The EQ Tuning Panel interface.</param>
        public PMProcessorDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events, 
            IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo, 
            INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, INodeEvents ncmEvents,
			IFTPClientFactory ftpClientFactory, INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator,
            IPMSupportOptions prefsContainer, IDeviceWindowHelper deviceWindowHelper, IPMGoOnlineVerification pmgonlineVerification, IEQTuningPanelViewModel eqTuningPanelViewModel)
            : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory,
					stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator, prefsContainer, deviceWindowHelper, pmgonlineVerification, eqTuningPanelViewModel)
        {
            // Marking the device as one that cannot be reversed is done in the constructor, so the
            // flag already holds before any base logic or view reads it after construction.
            CantReverseDevice = true;
        }

        /// <summary>
        /// Gets or sets the proxy for the display options.  This is needed to show the DisplayOption menu option.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
	        // The explicit interface member exposes the inherited DisplayOptionsProxy through
	        // IDeviceViewModel, which the DisplayOption menu option needs.
	        get { return DisplayOptionsProxy; }
	        // Setting through the interface updates that same inherited property; no separate
	        // value is kept here.
	        set { DisplayOptionsProxy = value; }
        }
    }
}
