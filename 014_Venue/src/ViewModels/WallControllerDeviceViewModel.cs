using System;
using System.ComponentModel;
using System.Windows.Forms;
using Caliburn.Micro;
using Foundation;
using Foundation.Attributes;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Factories;
using Utilities;
using Control = System.Windows.Forms.Control;

namespace Venue.ViewModels
{
    /// <summary>
    /// Implementation of IDeviceViewModel for a UC8x8/WC TouchScreen StationController
    /// </summary>
    [UseView("DeviceView", false)]
    public class WallControllerDeviceViewModel : RALRAREXDeviceWithLaunchablePanelViewModel, IWallControllerDeviceViewModel
    {
        #region Private Members

        private readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
        private readonly IWallControllerDevice _wallController;

        #endregion

        /// <summary>
        /// Constructor that initializes a view model with a model
        /// </summary>
        /// <param name="model">The TouchPanelController model</param>
        /// <param name="parent">The parent TouchPanelControllerCollection</param>
        /// <param name="nodeAggregator"></param>
        /// <param name="viewModelFactory">The factory used to create child/associated viewmodels</param>
        /// <param name="surfaceFactory">Factory that manages surface configurations</param>
        /// <param name="events">The EventAggregator</param>
        /// <param name="controlPanelFactory">The IControlPanelFactory</param>
        /// <param name="prodInfo"></param>
        /// <param name="routeAudioDeviceHelper"></param>
        /// <param name="formFactory"></param>
        /// <param name="stateMachine"></param>
        /// <param name="deviceStateMediator"></param>
        /// <param name="ftpClientFactory"></param>
        /// <param name="grimReaper"></param>
        /// <param name="synchronizationVmFactory"></param>
        /// <param name="ncmEvents"></param>
        public WallControllerDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events,
            IControlPanelFactory controlPanelFactory,IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo,INodeAggregator nodeAggregator, IFormFactory formFactory,
            IStateMachine stateMachine, INodeEvents ncmEvents, IFTPClientFactory ftpClientFactory, IGrimReaper grimReaper,INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator, IWpfDeviceScreenManager wpfDeviceScreenManager)
            : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo,nodeAggregator, formFactory, stateMachine,ncmEvents, ftpClientFactory, grimReaper, synchronizationVmFactory, deviceStateMediator)
        {
            // A null screen manager is rejected here because ShowDeviceView depends on it to open
            // the touch-screen panel.
            if (wpfDeviceScreenManager == null)
            {
                throw new ArgumentException("WallControllerDeviceViewModel constructor");
            }

            // The registry may not exist yet; when it is present, the "Configuration" category is
            // registered with weight 200 before any property grid reads the category attributes
            // below.
            IPropertyCategoryRegistry reg = TeltaNexApplication.IPropertyCategoryRegistry;
            if (reg != null)
            {
                reg.RegisterCategory("Configuration", 200);
            }

            _wpfDeviceScreenManager = wpfDeviceScreenManager;
            // The model is only cast, never rejected, so a model that is not a wall controller
            // leaves this null. The assert only logs it, and later property access would then
            // fail.
            _wallController = model as IWallControllerDevice;

            TelnetLog.Assert(_wallController != null, "NULL MODEL (wall controller device)");

            // The options are read through a lambda, so each time the grid asks it sees the
            // current configuration type of the device.
            Configuration = new SelectableProperty(this, () => GetConfigurationOptions(), () => SelectedConfiguration);

            // With one option or none there is nothing to choose, so the Mode row is hidden.
            if (GetConfigurationOptions().Length <= 1)
            {
                this.HiddenProperties.Add("Configuration");
            }

            // if we support hybrid, we don't need to display these options b/c they are set when we offline / online occurs
            var hybridSupported = _wallController as ISupportsHybridMode;
            // On hybrid-capable devices the mode is set by going offline or online, so the row is
            // hidden regardless of how many options exist. "Configuration" may therefore be added
            // to the list twice.
            if (hybridSupported != null)
            {
                this.HiddenProperties.Add("Configuration");
            }
        }

        /// <summary>
        /// Gets the configuration options.
        /// </summary>
        /// <returns></returns>
        private Enum[] GetConfigurationOptions()
        {
            // Pack up the options for the current surface, if any.
            var valueArray = Enum.GetValues(_wallController.GetCurrentConfiguration().GetType());
            // The option set comes from the enum type of the current configuration value. For
            // example, an enum with three members yields an array of three Enum values.
            if (valueArray != null)
            {
                var returnArry = new Enum[valueArray.Length];
                for (var index = 0; index < valueArray.Length; index++)
                {
                    returnArry[index] = valueArray.GetValue(index) as Enum;
                }
                return returnArry;
            }

            TelnetLog.Fail("No available wall controller configurations");
            // Callers that read Length, such as the constructor, expect this to be non-null.
            return null;
        }


        /// <inheritdoc />
        public override void ShowDeviceView()
        {
            // Refreshes are suspended while the panel is found or created, so the view is not
            // redrawn in the middle of opening.
            using (new VERefreshSuspendAction(true))
            {
                if (CanOpenPanels)
                {
                    // Holding Ctrl opens the same touch-screen panel, but inside a suspend scope
                    // of the type LaunchValueEditPopupNoDrag.
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        using (new SuspendAction(SuspendAction.SuspendActionType.LaunchValueEditPopupNoDrag))
                        {
                            _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new Utilities.DeviceAndEnumKey(Model.Key, AssortedThingsThatCanAssociateWithADevice.TouchScreen));
                        }
                    }
                    else
                    {
                        _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new DeviceAndEnumKey(Model.Key, AssortedThingsThatCanAssociateWithADevice.TouchScreen));
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Gets and sets the lockout pin for this device
        /// </summary>
        [SituationalReadonly("LockoutPINEnabled")]
        [Description("PIN number for lockout of the device.")]
        [Category("\t\tConfiguration")]
        [DisplayName("Lockout PIN")]
        public int LockoutPin
        {
            get { return _wallController.GetLockoutPIN(); }
            set { _wallController.SetLockoutPIN(value); }
        }

        /// <summary>
        /// Gets and sets the current configuration for this device
        /// </summary>
        [SituationalReadonly("SelectedModeEnabled")]
        [Category("\t\tConfiguration")]
        [DisplayName("Mode")]
        [Description("Select the mode of operation for this device.")]
        public virtual SelectableProperty Configuration { get; set; }

        ///<summary>
        /// Select the mode of oepration for this device
        /// </summary>
        [Browsable(false)]
        [Description("Select the mode of operation for this device.")]
        [Category("\t\tConfiguration")]
        [DisplayName("Mode")]
        public Enum SelectedConfiguration
        {
            get
            {
                return _wallController.GetCurrentConfiguration();
            }
            set
            {
                // If the device rejects the new mode, the grid is refreshed so it shows the
                // configuration still in force instead of the value the user picked.
                if (!_wallController.SelectConfiguration(value))
                {
                    TeltaNexApplication.PropertyGrid.RefreshGrid();
                }
            }
        }

        /// <summary>
        /// Gets whether the lockout pin should be enabled
        /// </summary>
        [Browsable(false)]
        public bool LockoutPINEnabled
        {
            get
            {
                // Both the PIN and the mode are gated on the same EditArrayProps permission.
                return Session.IsAllowedGuiFunction(GuiFunctionIndexes.EditArrayProps);
            }
        }

        /// <summary>
        /// Gets whether the selected mode is enabled
        /// </summary>
        [Browsable(false)]
        public bool SelectedModeEnabled
        {
            get
            {
                return Session.IsAllowedGuiFunction(GuiFunctionIndexes.EditArrayProps);
            }
        }

        #endregion

        #region IDeviceViewModel

        /// <inheritdoc />
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            // Explicit interface implementation that forwards to the inherited
            // DisplayOptionsProxy, so both names refer to the same value.
            get { return DisplayOptionsProxy; }
            set { DisplayOptionsProxy = value; }
        }

        #endregion
    }
}
