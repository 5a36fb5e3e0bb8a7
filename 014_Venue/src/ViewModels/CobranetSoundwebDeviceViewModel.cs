/*
 * Exposes a Soundweb device's CobraNet settings, CM1 meters and latency, as property-grid entries
 * by casting the inherited SoundwebModel to IHaveCobranetBundles and reading or writing through
 * it. All other device behaviour comes from BluLinkDeviceViewModel.
 */
using System.ComponentModel;

using Caliburn.Micro;

using Foundation;
using Foundation.Attributes;
using Foundation.Interfaces;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces.Venue;

namespace Venue.ViewModels
{
	public class CobranetSoundwebDeviceViewModel : BluLinkDeviceViewModel, ICobranetSoundwebDeviceViewModel
	{
        /// <summary>
        /// The constructor only forwards every dependency to the BluLink base and adds no state of
        /// its own.
        /// </summary>
        public CobranetSoundwebDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events, IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo, INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, INodeEvents ncmEvents, IIOCardDialogFactory cardFactory, IFTPClientFactory ftpClientFactory, IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory synchronizationVmFactory, IGrimReaper grimReaper, IVenueModel venue, IDeviceStateMediator deviceStateMediator)
			: base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, cardFactory, ftpClientFactory, wpfDeviceScreenManager, synchronizationVmFactory, grimReaper, venue, deviceStateMediator)
		{ 
           
		}

		#region Properties
        

		/// <summary>
		/// The category string, leading tabs included, must match the one on Latency exactly for
		/// both properties to appear in the same group.
		/// </summary>
		[Category("\t\tCobraNet")]
		[SituationalReadonly("IsDeviceAccessEnabled")]
		[DisplayName("CM1 Meters")]
		public OnOff CM1Meters
		{
			// Both properties use a direct cast, so a SoundwebModel that does not implement
			// IHaveCobranetBundles throws InvalidCastException instead of yielding a default.
			get { return ((IHaveCobranetBundles)SoundwebModel).CM1Meters; }
			set { ((IHaveCobranetBundles)SoundwebModel).CM1Meters = value; }
		}

		[Description("The latency of the CobraNet")]
		[Category("\t\tCobraNet")]
		[SituationalReadonly("IsDeviceAccessEnabled")]
		[DisplayName("CobraNet Latency")]
		public Latency Latency
		{
			get
			{
				return ((IHaveCobranetBundles)SoundwebModel).Latency;
			}
			set
			{
				((IHaveCobranetBundles)SoundwebModel).Latency = value;
			}
		}
		#endregion
	}
}
