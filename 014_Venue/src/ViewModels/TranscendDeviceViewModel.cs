namespace Venue.ViewModels
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Forms;
	using Caliburn.Micro;
	using RALRAREXCommon = RALRAREX.Common;
	using Foundation;
	using Foundation.Extensions;
	using Foundation.Interfaces;
	using Foundation.Interfaces.Application;
	using Foundation.Interfaces.Factories;
	using Utilities;
	using TELTANEX.VALRIBEX.Controls;

	/// <summary>
	/// Implementation of Device View Model for a Transcend Device
	/// </summary>
	[UseView("DeviceView", false)]
	public class TranscendDeviceViewModel : DeviceViewModel, ITranscendDeviceViewModel
	{
		/// <summary>
		/// Screens for this device are found or created through this manager, so opening the view
		/// twice reuses an existing screen keyed by the device.
		/// </summary>
		private readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
		private readonly IWindowGovernor _windowGovernor;

		/// <summary>
		/// Initializes a new instance of the <see cref="TranscendDeviceViewModel"/> class.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <param name="parent">The parent.</param>
		/// <param name="viewModelFactory">The View Model factory.</param>
		/// <param name="surfaceFactory">The surface factory.</param>
		/// <param name="events">The events.</param>
		/// <param name="ncmEvents">The NCMEvents.</param>
		public TranscendDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events,
			IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper, 
			ProductInfoCollection prodInfo, INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, 
			INodeEvents ncmEvents, IFTPClientFactory ftpClientFactory, INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator,
			IWpfDeviceScreenManager wpfDeviceScreenManager)
				: base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory,
					stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator)
		{
			_wpfDeviceScreenManager = wpfDeviceScreenManager;
			// The window governor is taken from the Caliburn.Micro container rather than the
			// constructor, so it must be registered before this view model is built.
			_windowGovernor = IoC.Get<IWindowGovernor>();
			// The preset proxy lists Soundweb devices on demand through the first delegate and
			// reads the current choice from DeviceNameAddress through the second.
			PresetProxy = new SelectableProperty(this, () => GetSoundwebDeviceList(), () => DeviceNameAddress);
		}

		/// <summary>
		/// Opens the IO contacts screen for this device, keyed by the model key and the IOContacts
		/// surface type.
		/// </summary>
		public override void ShowDeviceView()
		{
			// Batch processing and view refresh stay suspended while the screen is found or built,
			// and both resume when the using blocks end, even on an exception.
			using (new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.All))
			{
				using (new VERefreshSuspendAction(true))
				{
					// Holding Ctrl while opening also suspends subscription services around the
					// same screen call; without Ctrl the screen opens with subscriptions running.
					if (Control.ModifierKeys == Keys.Control)
					{
						using (new SuspendAction(SuspendAction.SuspendActionType.SubscriptionServices))
						{
							_wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new WireSurfaceScreenKey(_model.Key, WireSurfaceType.IOContacts));
						}
					}
					else
					{
						_wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new WireSurfaceScreenKey(_model.Key, WireSurfaceType.IOContacts));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the preset proxy.
		/// </summary>
		[DisplayName("Soundweb London Preset Proxy")]
		[Description("The Soundweb London device that will proxy the preset values for this device.")]
		[Category("\t\tGeneral")]
		[PropertyOrder(150)]
		public virtual SelectableProperty PresetProxy { get; set; }

        /// <summary>
        /// Gets the Soundweb London device list.
        /// </summary>
        protected IEnumerable<object> GetSoundwebDeviceList()
        {
            // The list is always returned; it stays empty when no names come back, so the picker
            // then offers no choice at all.
            IList<object> deviceNameList = new List<object>();
            var names = RALRAREXCommon.LogicHelper.GetAllDeviceNames(RALRAREXCommon.DeviceType.Soundweb);
            if (names != null)
            {
	            // An empty entry goes first so the user can clear the proxy choice; it is added
	            // only when names is not null.
	            deviceNameList.Add(NameAndAddress.Empty);
	            names.ForEach(s => deviceNameList.Add(s));
            }
            return deviceNameList;
        }

        /// <summary>
        ///  Gets or sets the proxy for the display options.  This is needed to show the DisplayOption menu option.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
	        get { return DisplayOptionsProxy; }
	        set { DisplayOptionsProxy = value; }
        }
    }
}
