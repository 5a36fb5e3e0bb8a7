/*
 * Presents an active venue device through the shared device view model base and adds a hook on the
 * storage node's busy status. The constructor subscribes when the model is a storage Node, and
 * Dispose unsubscribes from the same node. Each instance should therefore be disposed so the node
 * no longer holds its handler.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Interfaces;
using Venue.IFNetwork.Extensions;

namespace Venue
{
	[UseView("DeviceView", false)]
	public class ActiveDeviceViewModel : PMDeviceBaseViewModel, IActiveDeviceViewModel
	{
		public bool IsModeOKToReaddressNodeID { get; set; }
		#region Constructors

		public ActiveDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory,
			IEventAggregator events, IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo,
			INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, INodeEvents ncmEvents, IFTPClientFactory ftpClientFactory,
			INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator, IPMSupportOptions prefsContainer,
			IDeviceWindowHelper deviceWindowHelper, IPMGoOnlineVerification pmGoOnline, IEQTuningPanelViewModel eqTuningPanelViewModel)
			: base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo,
				nodeAggregator, formFactory, stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator,
				prefsContainer, deviceWindowHelper, pmGoOnline, eqTuningPanelViewModel)
		{
			// The cast yields null for models that are not storage nodes, and those models get no
			// busy-status handling.
			var node = model as TELTANEX.VALRIBEX.Storage.Node;

			if (node != null)
			{
				node.NodeBusyStatusChanged += NodeBusyStatusChanged;
			}

			// This is set after the base constructor has finished, so it takes precedence over any
			// value the base assigned.
			CantReverseDevice = true;
		}

		public override void Dispose()
		{
			var node = Node as TELTANEX.VALRIBEX.Storage.Node;
			if (node != null)
			{
				node.NodeBusyStatusChanged -= NodeBusyStatusChanged;
			}
		}

		/// <summary>
		/// Runs on each busy-status change. Only when the node reports that it is not busy does
		/// this call FixLimiterEnable on it.
		/// </summary>
		private void NodeBusyStatusChanged(TELTANEX.VALRIBEX.Storage.Node node)
		{
			if (!node.Busy)
			{
				node.FixLimiterEnable();
			}
		}

		/// <summary>
		/// Explicit interface implementation that forwards both get and set to the base class's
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
		#endregion Constructors
	}
}
