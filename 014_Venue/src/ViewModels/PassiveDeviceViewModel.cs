/*
 * A view model for venue devices that handles passive device models. When the model is an
 * IPassiveDeviceModel, the constructor swaps the injected state mediator for a
 * NonHiQnetDeviceStateMediator and gives an empty address a default. A bridge address property
 * reads and writes the model's address for four port categories, and writes are checked by
 * ValidateIPAddress. Opening the panel branches on the category: a switch page in the browser, a
 * device screen, or an external executable. Rear-firing changes go to the model and re-circuit the
 * parent speaker collection, and a model-loaded event re-applies the stored flag.
 */
using Caliburn.Micro;
using Foundation;
using TELTANEX.VALRIBEX.Controls;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using PMComponents.Interfaces;
using System.ComponentModel;
using Utilities;
using System.Diagnostics;
using System.Windows.Forms;
using System;
using System.Windows.Threading;
using System.IO;

namespace Venue.ViewModels
{
    [UseView("DeviceView", false)]
    public class PassiveDeviceViewModel
        : PMDeviceBaseViewModel, IPassiveDeviceViewModel
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public PassiveDeviceViewModel(
            IVenueDevice model,
            ISurface parent,
            IVenueViewModelFactory viewModelFactory,
            ISurfaceFactory surfaceFactory,
            IEventAggregator events,
            IControlPanelFactory controlPanelFactory,
            IRouteAudioDeviceHelper routeAudioDeviceHelper,
            ProductInfoCollection prodInfo,
            INodeAggregator nodeAggregator,
            Foundation.Interfaces.Factories.IFormFactory formFactory,
            IStateMachine stateMachine,
            INodeEvents ncmEvents,
            IFTPClientFactory ftpClientFactory,
            INetworkSynchronizationVmFactory synchronizationVmFactory,
            IDeviceStateMediator deviceStateMediator,
            IWpfDeviceScreenManager deviceScreenManager,
            IPMSupportOptions prefsContainer,
            IDeviceWindowHelper deviceWindowHelper,
            IPMGoOnlineVerification pmGoOnlineVerification,
            PMComponents.Interfaces.IEQTuningPanelViewModel eqTuningPanelViewModel)
		: base(
            model,
            parent,
            viewModelFactory,
            surfaceFactory,
            events,
            controlPanelFactory,
            routeAudioDeviceHelper,
            prodInfo,
            nodeAggregator,
            formFactory,
            stateMachine,
            ncmEvents,
            ftpClientFactory,
            synchronizationVmFactory,
            deviceStateMediator,
            prefsContainer,
            deviceWindowHelper,
            pmGoOnlineVerification,
            eqTuningPanelViewModel)
        {
            // The cast yields null for other model types, and then the mediator and address below
            // are left as the base set them.
            _passiveDevice = _model as IPassiveDeviceModel;
            _deviceScreenManager = deviceScreenManager;
            _events.Subscribe(this);

            if (_passiveDevice != null)
            {
                // The mediator from the base constructor is disposed before its field is
                // overwritten, so the replaced instance is not left live.
                _deviceStateMediator.Dispose();
                _deviceStateMediator = new NonHiQnetDeviceStateMediator(_events, _stateMachine);

                if (string.IsNullOrEmpty(_passiveDevice.IPAddress))
                {
                    // This default passes ValidateIPAddress: splitting on '.' and ':' gives "127",
                    // "0", "0", "1" and "80", which is five parts, each within range.
                    _passiveDevice.IPAddress = "127.0.0.1:80";
                }
            }
        }

        [Browsable(false)]
        public IPassiveDeviceModel PassiveDevice
        {
            get
            {
                // The field is returned after the assertion in either case, which is why callers
                // such as TCPIPAddress still test the result for null.
                TelnetLog.Assert(_passiveDevice != null, "DeviceViewModel does not have a Passive Device as a model.");
                return _passiveDevice;
            }
        }

        [Description("The IP Address of the bridge.")]
        [Browsable(true)]
        [PropertyOrder(100)]
        [DisplayName("Bridge IP Address")]
        [Category("\t\tGeneral")]
        public virtual string TCPIPAddress
        {
            get
            {
                // Only the EtherSound, third-party camera and ceiling microphone categories read back
                // the address; any other category logs a failure and returns an empty string.
                if (PassiveDevice != null
                    && (PassiveDevice.Category.Equals(DeviceCategory.EtherSoundPort)
                        || PassiveDevice.Category.Equals(DeviceCategory.ThirdPartyCameraAudioPort)
                        || PassiveDevice.Category.Equals(DeviceCategory.ThirdPartyCameraOnlyPort)
                        || PassiveDevice.Category.Equals(DeviceCategory.ThirdPartyCeilingMicrophonePort)))
                {
                    return PassiveDevice.IPAddress;
                }

                TelnetLog.Fail("Model is supposed to be a PassiveDevice if this is a Bridge.");

                return string.Empty;
            }

            set
            {
                // Writes are taken for the same categories the getter reads.
                if (PassiveDevice != null
                    && (PassiveDevice.Category.Equals(DeviceCategory.EtherSoundPort)
                        || PassiveDevice.Category.Equals(DeviceCategory.ThirdPartyCameraAudioPort)
                        || PassiveDevice.Category.Equals(DeviceCategory.ThirdPartyCameraOnlyPort)
                        || PassiveDevice.Category.Equals(DeviceCategory.ThirdPartyCeilingMicrophonePort)))
                {
                    // Validation for IP Address
                    if (!ValidateIPAddress(value))
                    {
                        // The warning dialog is shown and the method returns, so an invalid value
                        // never reaches the model.
                        new Dialog<Answer>(DialogType.Warning, "IP Address", "Invalidate IP Address.", new[] { Answer.Ok });
                        return;
                    }

                    // set the passive port's IP Address
                    PassiveDevice.IPAddress = value;

                    NotifyOfPropertyChange(() => IPAddress);
                }
                else
                {
                    TelnetLog.Fail("Model is supposed to be a PassiveDevice if this is a Bridge.");
                }
            }
        }

        [Browsable(false)]
        public override bool IsRearFiring
        {
            get { return base.IsRearFiring; }
            set
            {
                // The base value is always written, even when the model already matches. The
                // equality check below only skips the model write, the circuit update and the
                // notification.
                base.IsRearFiring = value;

                if (_passiveDevice.IsRearFiring == value)
                {
                    return;
                }

                _passiveDevice.IsRearFiring = value;
                UpdateCircuits();
                NotifyOfPropertyChange(() => IsRearFiring);
            }
        }

        /// <summary>
        /// Launches the Panel Manager for the device in a child Window
        /// </summary>
        public override void ShowDeviceView()
        {
            LaunchPanel();
        }

        /// <summary>
        /// Launches the Panel Manager.
        /// </summary>
        public override void LaunchPanel()
        {
            // Nothing happens unless CanOpenPanels is true. Models that do not implement
            // IBasicDeviceInfo also return quietly, as do any categories not listed below.
            if (CanOpenPanels)
            {
                IBasicDeviceInfo mPort = _model as IBasicDeviceInfo;
                if (mPort == null)
                {
                    return;
                }

                if (mPort.Category == DeviceCategory.EtherSoundPort)
                {
                    LaunchSwitchDevice(_model);
                }
                else if (mPort.Category == DeviceCategory.ThirdPartyCameraAudioPort)
                {
                    // Holding Ctrl opens the same screen, but inside a SuspendAction scope of type
                    // DeletingEverything that ends when the screen call returns.
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        using (new SuspendAction(SuspendAction.SuspendActionType.DeletingEverything))
                        {
                            _deviceScreenManager.FindOrCreateAndThenShowScreen(new DeviceAndEnumKey(_model.Key));
                        }
                    }
                    else
                    {
                        _deviceScreenManager.FindOrCreateAndThenShowScreen(new DeviceAndEnumKey(_model.Key));
                    }
                }
                else if (mPort.Category == DeviceCategory.ThirdPartyEXE)
                {
                    try
                    {
                        // Only an existing file is started. A missing path posts the warning to
                        // the current thread's dispatcher with BeginInvoke, so the warning shows
                        // after this call has returned.
                        if (File.Exists(mPort.ExecutablePath))
                        {
                            Process.Start(mPort.ExecutablePath);
                        }
                        else
                        {
                            Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(() => ShowUserWarning()));
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures to start the process are reported and written to the console,
                        // not rethrown to the caller.
                        ExceptionTracker.Send(e);
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }

        public static bool ValidateIPAddress(string value)
        {
            bool valid = false;

            if (string.IsNullOrEmpty(value))
            {
                return valid;
            }

            string[] ip = value.Split('.', ':');
            if (ip.Length < 4 || ip.Length > 5)
            {
                return valid;
            }

            for (int i = 0; i < ip.Length; i++)
            {
                int v = 0;
                // A part that does not parse, such as the empty part in "1..2.3", rejects the
                // whole value.
                if (int.TryParse(ip[i], out v))
                {
                    if (v < 0 || ((v > 255 && i < 4) || (v > 65535)))
                    {
                        return valid;
                    }
                }
                else
                {
                    return valid;
                }
            }

            return true;
        }

        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return DisplayOptionsProxy; }
            set { DisplayOptionsProxy = value; }
        }

        /// <summary>
        /// Re-applies the model's stored flag through the property when the venue model has loaded.
        /// Because the model already holds that value, the setter updates only the base property
        /// and returns at its equality check, so loading does not trigger re-circuiting.
        /// </summary>
        public void Handle(VenueModelLoadedEvent message)
        {
            if (_passiveDevice == null)
            {
                return;
            }

            IsRearFiring = _passiveDevice.IsRearFiring;
        }

        private void UpdateCircuits()
        {
            // The parent's view model is looked up by the parent's key. If it is not a speaker
            // collection view model, no circuiting update happens.
            var vm = _pmVenueVM.Find(Model.Parent.Key) as PMComponents.ViewModels.SpeakerCollectionBaseViewModel;

            if (vm != null)
            {
                vm.UpdateCellCircuiting();
            }
        }

        private void ShowUserWarning()
        {
            new Dialog<Answer>(
                DialogType.Information,
                TeltaNexStrings.APP_NAME,
                "Unable to load specified application, please install the software associated with this device.",
                new[] { Answer.Ok });
        }

        private void LaunchSwitchDevice(IVenueDevice model)
        {
            // The dialog's response gates the browse. Only Ok proceeds, and the address is built
            // from the device name, not from its IP address.
            Dialog<Answer> conf = new Dialog<Answer>(DialogType.Information, "Browse Switch", "You are about to browse to http://" + model.Name + ". If this does not work, reconfigure the address.", new[] { Answer.Ok, Answer.Cancel });

            if (conf.GivenResponse == Answer.Ok)
            {
                try
                {
                    // Errors from starting the browser are reported and logged, not rethrown.
                    Process.Start("http://" + model.Name);
                }
                catch (Exception e)
                {
                    ExceptionTracker.Send(e);
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// This is null whenever the model is not a passive device. The constructor and Handle
        /// check for that case, but PassiveDevice only asserts.
        /// </summary>
        protected readonly IPassiveDeviceModel _passiveDevice;
        /// <summary>
        /// Used to find or create the device screen for camera audio ports.
        /// </summary>
        protected readonly IWpfDeviceScreenManager _deviceScreenManager;
    }
}
