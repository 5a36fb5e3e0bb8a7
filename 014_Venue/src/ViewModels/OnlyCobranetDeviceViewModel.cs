/*
 * Presents a Soundweb device's CobraNet settings for editing by passing reads and writes straight
 * through to its node viewed as ISupportCobranet. The constructor rejects any device whose node
 * lacks that interface, so every accessor can use the node without a null check. The CobraNet
 * properties are grouped under one category and marked SituationalReadonly on
 * IsDeviceAccessEnabled.
 */
namespace Venue.ViewModels
{
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Attributes;
    using PMComponents;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Factories;
    using Foundation.Interfaces.Venue;
    using System.ComponentModel;
    using Foundation.Interfaces.Application;

    public class OnlyCobranetDeviceViewModel : SoundwebDeviceViewModel, IOnlyCobranetSoundwebDeviceViewModel
    {
        /// <summary>
        /// Assigned once in the constructor and never null afterwards.
        /// </summary>
        private readonly ISupportCobranet _cobranetNode;
        
	    public OnlyCobranetDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events,
			IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper,
			ProductInfoCollection prodInfo, INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, INodeEvents ncmEvents,
			IIOCardDialogFactory cardFactory, IFTPClientFactory ftpClientFactory, IWpfDeviceScreenManager wpfDeviceScreenManager,
			INetworkSynchronizationVmFactory synchronizationVmFactory, IGrimReaper grimReaper, IVenueModel venue, IDeviceStateMediator deviceStateMediator)
            : base(model, parent, viewModelFactory, surfaceFactory, events,
						controlPanelFactory, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory,
						stateMachine, ncmEvents, cardFactory, ftpClientFactory, wpfDeviceScreenManager,
						synchronizationVmFactory, grimReaper, venue, deviceStateMediator)
        {
            // Node is set by the base constructor, which has already run here; the as cast yields
            // null instead of throwing on a mismatched node.
            _cobranetNode = Node as ISupportCobranet;
            if (_cobranetNode == null)
            {
                throw new System.ArgumentException("BluLinkDeviceViewModel constructor");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [sample rate pull down list visible].
        /// </summary>
        /// <value><c>true</c> if [sample rate pull down list visible]; otherwise, <c>false</c>.</value>
        public override bool SampleRatePullDownListVisible
        {
            // Visibility follows the enabled state, so the sample rate list is hidden whenever it
            // is disabled.
            get { return SampleRatePullDownEnabled; }
        }

	    [Category("\t\tCobraNet")]
	    [DisplayName("CM1 Meters")]
	    [SituationalReadonly("IsDeviceAccessEnabled")]
	    public OnOff CM1Meters
	    {
		    // Nothing is cached here, so each read shows the node's current value and each write
		    // goes to the node at once.
		    get { return _cobranetNode.CM1Meters; }
			set { _cobranetNode.CM1Meters = value; }
	    }

	    [DisplayName("CobraNet Latency")]
	    [Description("The latency of the CobraNet")]
	    [SituationalReadonly("IsDeviceAccessEnabled")]
	    [Category("\t\tCobraNet")]
	    public Latency Latency
		{
		    get { return _cobranetNode.Latency; }
		    set { _cobranetNode.Latency = value; }
	    }

        /// <summary>
        /// The explicit interface member forwards to the inherited property, so callers using
        /// IDeviceViewModel read and write the same value.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
	        get { return DisplayOptionsProxy; }
	        set { DisplayOptionsProxy = value; }
        }
    }
}
