/*
 * Presents a McFly device on the venue surface through the shared device view, adding no behaviour
 * of its own to DeviceViewModel. Its constructor only passes every dependency on to the base
 * constructor.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Factories;

namespace Venue.ViewModels
{
	[UseView("DeviceView",false)]
	public class VELROVELMcFlyDeviceViewModel : DeviceViewModel, IAKGMcFlyDeviceViewModel
	{
		public VELROVELMcFlyDeviceViewModel(IVenueDevice model, ISurface parent,
			IVenueViewModelFactory viewModelFactory,
			ISurfaceFactory surfaceFactory, IEventAggregator events,
			IControlPanelFactory controlPanelFactory,
			IRouteAudioDeviceHelper routeAudioDeviceHelper,
			ProductInfoCollection prodInfo,
			INodeAggregator nodeAggregator,
			IFormFactory formFactory,
			IStateMachine stateMachine,
			INodeEvents ncmEvents,
			IFTPClientFactory ftpClientFactory,
			INetworkSynchronizationVmFactory synchronizationVmFactory,
			IDeviceStateMediator deviceStateMediator)
			: base(model, parent, viewModelFactory, surfaceFactory,
			events, controlPanelFactory,
			routeAudioDeviceHelper,
			prodInfo, nodeAggregator,
			formFactory, stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator)
		{
			
		}

		/// <summary>
		/// Explicit implementation, so IDeviceViewModel callers read and write the same
		/// DisplayOptionsProxy as the base class.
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
