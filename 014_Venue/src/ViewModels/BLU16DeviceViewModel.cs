using System.Diagnostics.CodeAnalysis;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;

namespace Venue.ViewModels
{
    /// <summary>
    /// Soundweb device without BLU link handling, whose sample-rate list is shown only when editing
    /// is allowed.
    /// </summary>
    public class BLU16DeviceViewModel:SoundwebDeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BLU16DeviceViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="viewModelFactory">The view model factory.</param>
        /// <param name="surfaceFactory">The surface factory.</param>
        /// <param name="events">The events.</param>
        /// <param name="controlPanelFactory">The control panel factory.</param>
        /// <param name="routeAudioDeviceHelper">The route audio device helper.</param>
        /// <param name="prodInfo">The product info.</param>
        /// <param name="nodeAggregator">The node aggregator.</param>
        /// <param name="formFactory">The form factory.</param>
        /// <param name="stateMachine">The state machine.</param>
        /// <param name="ncmEvents">The NCM events.</param>
        /// <param name="cardFactory">The card factory.</param>
        /// <param name="ftpClientFactory">The FTP client factory.</param>
        /// <param name="wpfDeviceScreenManager">The Device Screen manager.</param>
        /// <param name="synchronizationVmFactory">The Network Synchronization View Model factroy.</param>
        /// <param name="grimReaper">The grim reaper.</param>
        /// <param name="venue">The venue.</param>
        /// <param name="deviceStateMediator">The device state mediator.</param>
        public BLU16DeviceViewModel(IVenueDevice model, ISurface parent,
            IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory,
            IEventAggregator events, IControlPanelFactory controlPanelFactory,
            IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo,
            INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine,
            INodeEvents ncmEvents, IIOCardDialogFactory cardFactory,
            IFTPClientFactory ftpClientFactory, IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory synchronizationVmFactory,
            IGrimReaper grimReaper, IVenueModel venue, IDeviceStateMediator deviceStateMediator)
            : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory,
            routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, cardFactory, ftpClientFactory, 
            wpfDeviceScreenManager, synchronizationVmFactory, grimReaper, venue, deviceStateMediator)
        {
          
        }

        #region Properties

        /// <summary>
		/// Returns <c>true</c> if the pulldown should be visible in the property grid.
		/// </summary>
		public override bool SampleRatePullDownListVisible
		{
			// Visibility is tied to the enabled state, so the pulldown is hidden rather than
			// greyed out whenever editing is not allowed.
			get { return SampleRatePullDownEnabled; }
		}

        #endregion Properties
    }
}
