using System.ComponentModel;

using Caliburn.Micro;

using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Factories;
using System.Windows.Input;
using Foundation.Extensions;

namespace Venue.ViewModels
{
    [UseView("DeviceView")] //!BlankDeviceViewModel is special in that it woks for Venue Monitor and Venue Lite, where other DeviceViewModels only work in Lite
	public class BlankDeviceViewModel : DeviceViewModel, IBlankDeviceViewModel
	{
		public BlankDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events, IControlPanelFactory panels, IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo, INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, INodeEvents ncmEvents, IFTPClientFactory ftpClientFactory, INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator)
			: base(model, parent, viewModelFactory, surfaceFactory, events, panels, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator)
		{
			// The mediator made by the base constructor is disposed before being replaced so it
			// stops listening for events.
			_deviceStateMediator.Dispose();

			// This device is non-HiQnet and can work offline, so its mediator reacts to mode
			// changes instead of device state.
			_deviceStateMediator = new NonHiQnetDeviceStateMediator(_events, _stateMachine);
			//!Dispose and replace the device state mediator with one that listens for ModeChanged since this is a non-HIQNet and offine capable device.
		}

		#region Properties

		/// <summary>
		/// Do not export a class name for a blank device
		/// </summary>
		[Browsable(false)]
		public override string ClassName { get { return base.ClassName; } }

		/// <summary>
		/// Mark Name browsable false, this projectitem is hidden, should not show up in properties prefs window
		/// </summary>
		[Browsable(false)]
		public override string Name { get { return base.Name; } set { base.Name = value; } }
		/// <summary>
		/// Mark IPAddress browsable false, this projectitem is hidden, should not show up in properties prefs window
		/// </summary>
		[Browsable(false)]
		public override string IPAddress
		{
			// Always returning an empty string keeps any IP address out of saved project files; an
			// address loaded from an older project is dropped on the next save.
			get
			{
				//!Always send the empty string for IPAddress so that when the xml is saved out, it does not have an IPAddress. This will
				//!probably need to be a conditional for loading legacy venues because it will erase any IP Addresses, but then, you'd
				//!think whoever put the IP Address in the project wouldnt expect it to be removed when a new release of Composer comes out...
				return ""; 
			}
		}

		/// <summary>
		/// Double-clicking a blank device is deliberately ignored, so no control panel or editor
		/// opens.
		/// </summary>
		public override void HandleDoubleClick(MouseButtonEventArgs e)
		{

		}

		/// <summary>
		/// A blank device is never shown as offline, since it has no network presence to lose.
		/// </summary>
		public override bool ShowOffline
		{
			get
			{
				return false;
			}
		}
		#endregion Properties
	}
}
