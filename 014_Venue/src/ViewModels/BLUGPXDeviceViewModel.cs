/*
 * Shows the LED colours of a device in a property grid, alongside the settings inherited from
 * SoundwebDeviceViewModel. The constructor passes every dependency straight to the base and then
 * builds the LEDEditor object from the device model, so the editor exists before any grid reads
 * it. The explicit DisplayOptionsProxy member sends the interface's get and set on to the base
 * property.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces.Venue;
using Utilities;
using TELTANEX.VALRIBEX.Controls;
using GPXLEDEditorProperty = Utilities.GPXLEDEditorProperty;

namespace Venue.ViewModels
{
    public class BLUGPXDeviceViewModel : SoundwebDeviceViewModel, IBLUGPXDeviceViewModel
	{
		#region Ctor 
		public BLUGPXDeviceViewModel(IVenueDevice model, ISurface parent,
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
            // The model is passed as IBLUGPX, and EditorDisplayName is set to the prompt text the
            // editor shows.
            LEDEditor = new GPXLEDEditorProperty(model as IBLUGPX, "LEDEditor"){EditorDisplayName = "Click to edit LED Colors..."};
		}
		#endregion


        /// <summary>
        /// The Editor attribute names its UI type editor by type-name string, so that type is found
        /// by name at run time. PropertyOrder 7000 sets where this entry sorts within the "LEDs"
        /// category.
        /// </summary>
        [DisplayName("LED Colors")]
        [Category("LEDs")]
        [Editor("RALRAREX.Common.GPXLedUITypeEditor", typeof(UITypeEditor))]
        [PropertyOrder(7000)]
        [Description("Edit LED Colors")]
        public virtual GPXLEDEditorProperty LEDEditor {get;set;}

        #region IDeviceViewModel
        /// <summary>
        /// Callers holding an IDeviceViewModel reach base.DisplayOptionsProxy here, for both get
        /// and set, with no extra logic.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return base.DisplayOptionsProxy; }
            set { base.DisplayOptionsProxy = value; }
        }

        #endregion
    }
}
