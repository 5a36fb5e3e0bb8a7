/*
 * Drives the signal generators of amplifier channels wired to speaker circuits on the surface, and
 * moves those channels into and out of test conditions as the workflow changes mode. The Mode,
 * IsGeneratorActive, Attenuation and Frequency setters store the value, push it through
 * ForAllAssociatedChannels to each associated channel and its linked channels, then raise
 * PropertyChanged. Handle reacts to state-machine messages: entering Online saves router,
 * test-mode and DPDA max-gain values into dictionaries and forces test levels, and leaving Online
 * restores them from those dictionaries. Returning to Idle from PreAnalyzing with mismatched
 * devices shows the go-online alert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using Utilities;
using Action = System.Action;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// Registered with both the event aggregator and the state machine in its constructor, so
    /// Handle receives mode-change messages for Online, Edit, Rehearse and Idle.
    /// </summary>
    public class SignalGeneratorViewModel : ISignalGeneratorViewModel, IHandleModeChanged<IModeChangedMessage>, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults applied by RestoreDefaultValues at construction and again on each entry into
        /// Online; Attenuation is in the unit scale that UnitValueToValue converts.
        /// </summary>
        private const SignalGenerationMode DefaultMode = SignalGenerationMode.SignalGenerationModePinkNoise;
        private const bool DefaultEnabled = false;
        private const double DefaultAttenuation = -100;
        private const double DefaultFrequency = 1000;

        /// <summary>
        /// Shared signature of the per-channel updaters, so ForAllAssociatedChannels can apply any
        /// of them with a boxed value.
        /// </summary>
        private delegate void UpdateParameterMethod(Node device, int channelNumber, object newValue);
        
        //0 is -60dB, 160 is 0dB
        private const byte TestModeFaderValue = 0xA0;
        private const byte TestModeMuteValue = 0x00;

        /// <summary>
        /// Router fader and mute values saved per device address and channel before test levels
        /// were forced; filled on entering Online and cleared only after every channel was restored
        /// on leaving it.
        /// </summary>
        private readonly Dictionary<InputRouterCompositeKey, InputRouterCompositeValue> _inputRouterDictionary = new Dictionary<InputRouterCompositeKey, InputRouterCompositeValue>();
        /// <summary>
        /// Value-equality key, so separate instances for the same address and channel find the same
        /// dictionary entry.
        /// </summary>
        private class InputRouterCompositeKey
        {
            public InputRouterCompositeKey(ushort nodeAddress, int channel)
            {
                NodeAddress = nodeAddress;
                Channel = channel;
            }
            private ushort NodeAddress { get; set; }
            private int Channel { get; set; }

            /// <summary>
            /// Multiplication binds tighter than XOR, so this is 2 ^ (address*3) ^ channel; address
            /// 5, channel 1 gives 2 ^ 15 ^ 1 = 12.
            /// </summary>
            public override int GetHashCode()
            {
                return 2 ^ NodeAddress.GetHashCode()*3 ^ Channel.GetHashCode();
            }

            /// <summary>
            /// Equal only to another key of this type with the same address and channel; null or
            /// other types compare unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                var rhs = obj as InputRouterCompositeKey;
                return rhs != null &&
                       rhs.Channel == Channel &&
                       rhs.NodeAddress == NodeAddress;
            }
        }

        /// <summary>
        /// Immutable pair of the raw fader and mute values read before test levels were applied;
        /// they are written back as they are on restore.
        /// </summary>
        private class InputRouterCompositeValue
        {
            public InputRouterCompositeValue(object faderValue, object muteValue)
            {
                _faderValue = faderValue;
                _muteValue = muteValue;
            }

            private readonly object _faderValue;
            public object FaderValue { get { return _faderValue; } }

            private readonly object _muteValue;
            public object MuteValue { get { return _muteValue; } }
        }

        private readonly ISurface _surface;
        private readonly IWindowGovernor _windowGoverner;
        private readonly IGoOnlineAlertViewModel _goOnlineAlertViewModel;
        private readonly IMuteMediator _muteMediator;
        private readonly IPMVenueItemMediator _pmVenueItemMediator;

        public SignalGeneratorViewModel(IStateMachine stateMachine, ICommonRemoteFactory commonRemoteFactory, ISurface surface, IWindowGovernor windowGoverner, IGoOnlineAlertViewModel goOnlineAlertViewModel, Caliburn.Micro.IEventAggregator events, IMuteMediator muteMediator, IPMVenueItemMediator pmVenueItemMediator)
        {
            GuardClause.Confirm("SignalGeneratorViewModel", stateMachine, commonRemoteFactory, surface, windowGoverner,
                goOnlineAlertViewModel, events, muteMediator, pmVenueItemMediator);

            _surface = surface;
            _windowGoverner = windowGoverner;
            _goOnlineAlertViewModel = goOnlineAlertViewModel;
            _muteMediator = muteMediator;
            _pmVenueItemMediator = pmVenueItemMediator;

            events.Subscribe(this);

            stateMachine.Subscribe(this, PMOnlineControl.Online);
            stateMachine.Subscribe(this, PMOnlineControl.Edit);
            stateMachine.Subscribe(this, PMRunShow.Rehearse);
            stateMachine.Subscribe(this, PMPreShowWorkflow.Idle);

            // Runs last because the setters read _surface and IsGeneratorActive, so the fields
            // must be set first; with no associated channels only PropertyChanged is raised.
            RestoreDefaultValues();
        }

        /// <summary>
        /// Order matters: Mode goes first, and for devices whose mode variable has no unit strings
        /// its update writes the current IsGeneratorActive, which still holds its previous value at
        /// that point.
        /// </summary>
        private void RestoreDefaultValues()
        {
            Mode = DefaultMode;
            IsGeneratorActive = false; //even though IsGenerativeActive is not part of default, it is here so that
                                       //when file is loaded, the radio button is correctly toggled.
            Attenuation = DefaultAttenuation;
            Frequency = DefaultFrequency;
        }

        private SignalGenerationMode _mode;
        public SignalGenerationMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                // Devices are updated before PropertyChanged is raised.
                ForAllAssociatedChannels(UpdateSignalGeneratorMode, value);
                NotifyOfPropertyChanged("Mode");
                // Frequency is editable only in sine-wave mode; pink noise or any other mode
                // disables it.
                IsFrequencyEnabled = (Mode == SignalGenerationMode.SignalGenerationModeSineWave);
            }
        }

        /// <summary>
        /// Writes a new generation mode to one channel; newValue must be a boxed
        /// SignalGenerationMode because it is unboxed before the device check.
        /// </summary>
        private void UpdateSignalGeneratorMode(Node device, int channelNumber, object newValue)
        {
            var sigGenDevice = device as IDoSignalGeneration;
            var newSigGenMode = (SignalGenerationMode) newValue;
            if (sigGenDevice == null) return;

            // GetSigGenMode is given the new mode, so the returned variable can depend on which
            // mode is selected.
            var signalGenModeSv = sigGenDevice.GetSigGenMode(channelNumber, newSigGenMode);
            // A mode variable with unit strings holds a list of modes, so the mode's integer value
            // itself is written.
            if (signalGenModeSv.UnitStrings != null)
            {
                signalGenModeSv.SetValue(this, (int) newSigGenMode);
                // For any non-sine mode, the sine-wave variable is also set to 0 when the device
                // returns a different variable for it.
                if (newSigGenMode != SignalGenerationMode.SignalGenerationModeSineWave)
                {
                    var sigGenEnableSv = sigGenDevice.GetSigGenMode(channelNumber, SignalGenerationMode.SignalGenerationModeSineWave);
                    if (sigGenEnableSv != signalGenModeSv)
                        sigGenEnableSv.SetValue(this, 0);
                }
            }
            else
            {
                // Without unit strings the variable is written as an on/off value for that mode: 1
                // when the generator is active and 0 otherwise, and the enable variable fetched
                // for Off is then set to 0.
                signalGenModeSv.SetValue(this, IsGeneratorActive ? 1 : 0);
                var signalGenModeSv2 = sigGenDevice.GetSigGenEnable(channelNumber, SignalGenerationMode.SignalGenerationModeOff);
                signalGenModeSv2.SetValue(this, 0);
            }
        }

        private bool _isGeneratorActive;
        /// <summary>
        /// Setting false here sends 0 to the enable variable of the current Mode on every
        /// associated channel; Handle does this on leaving Online, after restoring router values.
        /// </summary>
        public bool IsGeneratorActive
        {
            get
            {
                return _isGeneratorActive;
            }
            set
            {
                _isGeneratorActive = value;
                ForAllAssociatedChannels(UpdateSignalGeneratorActive, value);
                NotifyOfPropertyChanged("IsGeneratorActive");
            }
        }

        private void UpdateSignalGeneratorActive(Node device, int channelNumber, object newValue)
        {
            var sigGenDevice = device as IDoSignalGeneration;
            var generatorActive = (bool) newValue;
            if (sigGenDevice == null) return;

            // Looks up the enable variable for the current Mode, so enabling after a mode change
            // writes to the new mode's variable.
            var sigGenEnableSv = sigGenDevice.GetSigGenEnable(channelNumber, Mode);
            sigGenEnableSv.SetValue(this, generatorActive ? 1 : 0);
        }

        private double _attenuation;
        /// <summary>
        /// In display units; each device converts it with UnitValueToValue before writing it to the
        /// variable of the current Mode.
        /// </summary>
        public double Attenuation
        {
            get
            {
                return _attenuation;
            }
            set
            {
                _attenuation = value;

                ForAllAssociatedChannels(UpdateSignalGeneratorAttenuation, value);
                NotifyOfPropertyChanged("Attenuation");
            }
        }

        private void UpdateSignalGeneratorAttenuation(Node device, int channelNumber, object newValue)
        {
            var sigGenDevice = device as IDoSignalGeneration;
            if (sigGenDevice == null) return;

            var attenuationSv = sigGenDevice.GetSigGenAttenuation(channelNumber, Mode);
            attenuationSv.SetValue(this, attenuationSv.UnitValueToValue((double) newValue));
        }

        private double _frequency;
        /// <summary>
        /// Written as a raw double, without unit conversion.
        /// </summary>
        public double Frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                _frequency = value;
                ForAllAssociatedChannels(UpdateSignalGeneratorFrequency, value);
                NotifyOfPropertyChanged("Frequency");
            }
        }

        private void UpdateSignalGeneratorFrequency(Node device, int channelNumber, object newValue)
        {
            var sigGenDevice = device as IDoSignalGeneration;
            if (sigGenDevice == null) return;

            // The frequency variable does not depend on channel or mode, so a device with several
            // associated or linked channels receives the same value once per channel.
            var frequencySv = sigGenDevice.GetSigGenFrequency();
            frequencySv.SetValue(this, (double)(newValue));
        }

        #region IsFrequencyEnabled
        private bool _isFrequencyEnabled;
        /// <summary>
        /// Set only from the Mode setter; it exists for binding.
        /// </summary>
        public bool IsFrequencyEnabled
        {
            get
            {
                return _isFrequencyEnabled;
            }
            set
            {
                _isFrequencyEnabled = value;
                NotifyOfPropertyChanged("IsFrequencyEnabled");
            }
        }
        #endregion

        /// <summary>
        /// Visits every SpeakerCollectionBaseViewModel on the surface, each circuit with an
        /// associated bandpass, and each bandpass that is associated, and resolves the bandpass's
        /// channel data to a device through NodeCollectionManager. With checkForSignalGenerator
        /// true, as in all shown callers, devices that are not IDoSignalGeneration are skipped. The
        /// update runs for the bandpass's own channel and then for each linked channel, so channel
        /// 2 linked to 3 and 4 gets three calls with the same value.
        /// </summary>
        private void ForAllAssociatedChannels(UpdateParameterMethod updateMethod, object newValue, bool checkForSignalGenerator = true)
        {
            foreach (var item in _surface.SurfaceObjects)
            {
                var speakerCollectionBase = item as SpeakerCollectionBaseViewModel;
                if (speakerCollectionBase != null)
                {
                    foreach (var circuit in speakerCollectionBase.GetCircuits())
                    {
                        if (circuit.HasAssociatedBandpass)
                        {
                            foreach (var bandpass in circuit.Bandpasses)
                            {
                                if (bandpass.IsAssociated)
                                {
                                    // ReSharper disable once SuspiciousTypeConversion.Global
                                    var stateVariableParent = bandpass.AssociatedBandpass as IChannelData;
                                    // Bandpasses whose associated object carries no channel data
                                    // are skipped.
                                    if (stateVariableParent == null) continue;

                                    var deviceAddress = stateVariableParent.DeviceKey;
                                    var device = NodeCollectionManager.Instance.GetNodeByKey(deviceAddress) as Node;

                                    if (checkForSignalGenerator && !(device is IDoSignalGeneration))
                                        continue;

                                    updateMethod(device, stateVariableParent.ChannelNumber, newValue);

                                    // If Edit Linked is enabled, then send same param value to all linked channels
                                    if (stateVariableParent.HasLinkedChannels)
                                        foreach (var linkedChannelNum in stateVariableParent.LinkedChannels)
                                            updateMethod(device, linkedChannelNum, newValue);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the router fader and mute for the channel and then forces them to test levels; if
        /// the same device and channel is visited again before the dictionary is cleared, the first
        /// saved values are kept.
        /// </summary>
        private void MakeInputRouterAudible(Node device, int channelNumber)
        {
           var faderSV = PMAmplifierSVTableBasic.GetMonitorParameter(device, channelNumber, PMMonitorParameterType.SI_ROUTER_AUD_ATTN);
           var muteSV = PMAmplifierSVTableBasic.GetMonitorParameter(device, channelNumber, PMMonitorParameterType.SI_ROUTER_AUD_MUTE);
           // Nothing is saved or changed when either router variable is missing for the channel.
           if(faderSV!=null && muteSV!=null)
           {
               var key = new InputRouterCompositeKey(device.Address, channelNumber);
               if (!_inputRouterDictionary.ContainsKey(key))
                   _inputRouterDictionary.Add(key, new InputRouterCompositeValue(faderSV.Value, muteSV.Value));
               // Test levels are written on every visit, even when a saved entry already existed.
               faderSV.SetValue(this, TestModeFaderValue);
               muteSV.SetValue(this, TestModeMuteValue);
           }
        }
        /// <summary>
        /// Writes back the saved router fader and mute for the channel; the lookup is asserted, and
        /// when no entry exists the variables are left as they are.
        /// </summary>
        private void RestoreInputRouterValue(Node device, int channelNumber)
        {
            var faderSV = PMAmplifierSVTableBasic.GetMonitorParameter(device, channelNumber, PMMonitorParameterType.SI_ROUTER_AUD_ATTN);
            var muteSV = PMAmplifierSVTableBasic.GetMonitorParameter(device, channelNumber, PMMonitorParameterType.SI_ROUTER_AUD_MUTE);
            if (faderSV != null && muteSV != null)
            {
                InputRouterCompositeKey key = new InputRouterCompositeKey(device.Address, channelNumber);
                TelnetLog.Assert(_inputRouterDictionary.ContainsKey(key));

                if (_inputRouterDictionary.ContainsKey(key))
                {
                    InputRouterCompositeValue val = _inputRouterDictionary[key];
                    faderSV.SetValue(this, val.FaderValue);
                    muteSV.SetValue(this, val.MuteValue);
                }
            }
        }

        /// <summary>
        /// Only VRackX and VRack8 devices are touched: unit string 0 of the channel 1 input-source
        /// fader and mute variables is set to "Custom". Handle calls it once per bandpass on
        /// entering Online.
        /// </summary>
        private void ResetVRackInputSources(Node device)
        {
            if (device.ClassID == (ushort)ClassIDs.VRackX ||
                device.ClassID == (ushort)ClassIDs.VRack8)
            {

                var inputSourceSvFader = PMAmplifierSVTableBasic.GetMonitorParameter(device, 1, PMMonitorParameterType.InputSource_0_Fader);
                inputSourceSvFader.SetUnitString(eSvUnits.eUnitString_0, "Custom");

                var inputSourceSvMute = PMAmplifierSVTableBasic.GetMonitorParameter(device, 1, PMMonitorParameterType.InputSource_0_Mute);
                inputSourceSvMute.SetUnitString(eSvUnits.eUnitString_0, "Custom");
                       
            }
        }
        /// <summary>
        /// Static, so every instance shares the saved max gains, keyed by device address alone: one
        /// entry per device even when several of its channels are visited.
        /// </summary>
        private static readonly Dictionary<ushort, object> _DPDAmaxGainSavedValues = new Dictionary<ushort, object>();
        private void SaveAndSetMaxGainOnDPDA(Node device)
        {
            StateVariable maxGain;
            GetMaxGainOfDPDA(device, out maxGain);
            // Skips devices without the max-gain variable and devices already saved, so with
            // channels 1 and 2 on one DPDA only the first call saves and sets the value.
            if (maxGain == null || _DPDAmaxGainSavedValues.ContainsKey(device.Address)) return;
            _DPDAmaxGainSavedValues.Add(device.Address, maxGain.Value);

            maxGain.SetValue(null, 0xF0);
        }

        /// <summary>
        /// Restores the saved max gain once per device; the entry is removed afterwards, so later
        /// calls for other channels of the same device return early.
        /// </summary>
        private void RestoreMaxGainOnDPDA(Node device)
        {
            StateVariable maxGain;
            var dpda = GetMaxGainOfDPDA(device, out maxGain);
            if (maxGain == null || !_DPDAmaxGainSavedValues.ContainsKey(device.Address)) return;

            // The current gain variable sits at index 2 of the same object that GetMaxGainOfDPDA
            // returned.
            var currentGainSV = dpda.StateVariables[2];
            var savedMaxValue = _DPDAmaxGainSavedValues[device.Address];
            // When the current gain in units exceeds the saved max converted to units, the gain is
            // lowered to the saved max first, so it is not above the limit when the limit is
            // restored.
            if (currentGainSV.UnitValue > maxGain.ValueToUnitValue(savedMaxValue))
            {
                currentGainSV.SetValue(this, savedMaxValue);
            }

            maxGain.SetValue(this, savedMaxValue);
            _DPDAmaxGainSavedValues.Remove(device.Address);
        }

        /// <summary>
        /// Returns the control object and its max-gain variable only for products whose
        /// PoweredInput is Maestro2Ampenabled; for other products both are null. If the object at
        /// that address is missing or is not a storage Object, maxGain stays null.
        /// </summary>
        private TELTANEX.VALRIBEX.Storage.Object GetMaxGainOfDPDA(Node device, out StateVariable maxGain)
        {
            maxGain = null;
            var speaker = new SpeakerModel(device.ProductName);
            //amplifier output gain value is only for Non-IQ DPDA products (DPA not included)
            if (speaker.PoweredInput != PoweredInput.Maestro2Ampenabled) return null;

            var voltsAddress = new IQNetAddress(device.Address, 0x00170700);
            var objCtrlParent = device.FindObjectByAddress(voltsAddress);
            var objCtrl = objCtrlParent as TELTANEX.VALRIBEX.Storage.Object;
            if (objCtrl != null)
                maxGain = objCtrl.StateVariables[9]; // PM_AMP_MAX_OUT_GAIN
            return objCtrl;
        }

        //While full signal generator is enabled (sig gen enabled and mute group 0)
        //Set signal generator on correct channel
        //set gain to make sure signal is loud enough to detect
        //save max gain so that DPDA doesn't get popped off amp when max gain reverts back to 18dB
        public void SaveAndSetIndividualLoadMonitoring(Node device, int chNum, object newValue)
        {
            var testModeEnabled = PMAmplifierSVTableBasic.GetMonitorParameter(device, chNum, PMMonitorParameterType.TestModeEnable);
            if (testModeEnabled == null) return;

            var key = new MonitorStateVariableKey(device.Address, chNum, PMMonitorParameterType.TestModeEnable);
            // The indexer overwrites any earlier entry, so the saved value is the one read on the
            // latest call, unlike the router dictionary, which keeps the first.
            _monitorVariableMap[key] = testModeEnabled.Value;
            testModeEnabled.SetValue(this, newValue);
        }

        /// <summary>
        /// Writes back the saved test-mode value when one exists; the entry stays in the map
        /// afterwards, and channels that were never saved are left as they are.
        /// </summary>
        public void RestoreIndividualLoadMonitoring(Node device, int chNum)
        {
            var testModeEnabled = PMAmplifierSVTableBasic.GetMonitorParameter(device, chNum, PMMonitorParameterType.TestModeEnable);
            if (testModeEnabled == null) return;

            var key = new MonitorStateVariableKey(device.Address, chNum, PMMonitorParameterType.TestModeEnable);
            if(_monitorVariableMap.ContainsKey(key))
            {
                object val = _monitorVariableMap[key];
                testModeEnabled.SetValue(this, val);
            }
        }

        #region IModeChangedHandler Members

        /// <summary>
        /// Classifies the message into five flags and, if any is set, walks every
        /// PMSpeakerArrayViewModel circuit with an associated bandpass. Unlike
        /// ForAllAssociatedChannels, it does not check IsAssociated and does not skip devices
        /// without signal generation, so router, DPDA and test-mode handling also reach those
        /// devices.
        /// </summary>
        public void Handle(IModeChangedMessage modeChange)
        {
            var modeEntering = modeChange as IModeEnteringMessage;
            var modeLeaving = modeChange as IModeLeavingMessage;

            var towardsOnline = modeEntering != null && modeEntering.CallingMode.Equals(PMOnlineControl.Online);
            var outOfOnline = modeLeaving != null && modeLeaving.CallingMode.Equals(PMOnlineControl.Online);
            var towardsRehearsal = modeEntering != null && modeEntering.CallingMode.Equals(PMRunShow.Rehearse);
            var outOfRehearsal = modeLeaving != null && modeLeaving.CallingMode.Equals(PMRunShow.Rehearse);
            var towardsRunShow = modeEntering != null && modeEntering.CallingMode.Equals(PMOnlineControl.Edit);

            if (towardsOnline || outOfOnline || towardsRehearsal || outOfRehearsal || towardsRunShow)
            {
                var singleton = NodeCollectionManager.Instance;

                foreach (var item in _surface.SurfaceObjects)
                {
                    if(!(item is PMSpeakerArrayViewModel)) continue;
                    
                    var speakerCollectionBase = (PMSpeakerArrayViewModel)item;

                    foreach (var circuit in speakerCollectionBase.GetCircuits())
                    {
                        if (circuit.HasAssociatedBandpass)
                        {
                            foreach (var bandpass in circuit.Bandpasses)
                            {
                                var stateVariableParent = bandpass.AssociatedBandpass as IChannelData;
                                if (stateVariableParent == null) continue;

                                var deviceAddress = stateVariableParent.DeviceKey;
                                var rawDevice = singleton.GetNodeByKey(deviceAddress);
                                var device = rawDevice as Node;
                                var hasSignalGeneration = rawDevice is IDoSignalGeneration;

                                //all circuits need to be disarmed
                                var circuits = new List<Int32> {stateVariableParent.ChannelNumber};
                                // The bandpass's own channel comes first, then its linked
                                // channels, so channel 2 linked to 3 gives the list 2, 3.
                                if(stateVariableParent.HasLinkedChannels)
                                    circuits.AddRange(stateVariableParent.LinkedChannels);

                                foreach (var circuitChannelNumber in circuits)
                                {
                                    // Restore runs per channel, but RestoreMaxGainOnDPDA acts only
                                    // on the first channel of each device because it removes the
                                    // saved entry.
                                    if(outOfOnline)
                                    {
                                        RestoreInputRouterValue(device, circuitChannelNumber);
                                        RestoreMaxGainOnDPDA(device);
                                    }
                                    if(towardsOnline)
                                    {
                                        MakeInputRouterAudible(device, circuitChannelNumber);

                                        //Set Mode will only update signal gen if true signal gens exist.
                                        //otherwise, when signal gen is active, individual channel monitor will now send signal.
                                        if (hasSignalGeneration)
                                            UpdateSignalGeneratorMode(device, circuitChannelNumber, Mode);

                                        // Called once per channel, but only the first call per
                                        // device saves and sets the max gain.
                                        SaveAndSetMaxGainOnDPDA(device);
                                    }
                                    // Saves the prior test-mode value, then writes 1; the saved
                                    // value is written back on leaving Online or Rehearse.
                                    if(towardsOnline || towardsRunShow)
                                    {
                                        //when enabling online, store off original test mode state and turn on
                                        //when entering runshow - important because DPDAs won't analyze unless in test mode.
                                        //into runshow from pre-analysis state
                                        SaveAndSetIndividualLoadMonitoring(device, circuitChannelNumber, 1); //1 for sine tone
                                    }
                                    if (outOfOnline || outOfRehearsal)
                                    {
                                        RestoreIndividualLoadMonitoring(device, circuitChannelNumber);
                                    }
                                }
                                // Runs once per bandpass, after its channels, so a VRack reached
                                // through several bandpasses is reset each time.
                                if(towardsOnline)
                                {
                                    ResetVRackInputSources(device);
                                }
                            }
                        }
                    }
                }
            }

            // Cleared only after the per-channel restores above, so every restore finds its saved
            // entry; setting IsGeneratorActive false then pushes 0 to each channel's enable
            // variable.
            if (outOfOnline)
            {
                _inputRouterDictionary.Clear();
                IsGeneratorActive = false;
            }

            if (towardsOnline)
            {
                // Defaults are pushed after test levels are set, so on entering Online the
                // generator starts in pink-noise mode, disabled, with attenuation -100 and
                // frequency 1000.
                RestoreDefaultValues();
            }

            // Fires only on entering Idle directly from PreAnalyzing while NodeCollectionManager
            // reports that devices do not match.
            if(modeEntering!=null &&
               modeEntering.CallingMode.Equals(PMPreShowWorkflow.Idle) &&
               modeEntering.ModesLeaving.Contains(PMPreShowWorkflow.PreAnalyzing) &&
               !NodeCollectionManager.Instance.MatchingDevices)
            {
                TryDisplayGoOnlineAlertWindow();
            }
        }

        private void TryDisplayGoOnlineAlertWindow()
        {
            // The alert is shown first; its CanMute value, read after ShowDialog returns, decides
            // whether bandpasses are muted.
            _windowGoverner.ShowDialog(_goOnlineAlertViewModel);

            // Mute and temperature state variables are sent for every circuitable container,
            // whatever the alert result.
            AmpChannelInfoUtility.SendParameters(_pmVenueItemMediator.CircuitableContainers,
                AmpChannelInfoUtility.ParameterOptions.ShowMuteAndTemperatureStateVariables);

            if(_goOnlineAlertViewModel.CanMute)
            {
                var haveBandpasses = _surface as IHaveAllBandpasses;
                if (haveBandpasses != null)
                {
                    // Every associated bandpass is muted inside a SuspendAction scope built from
                    // the listed action types; the scope is disposed before MutingChange is called
                    // once.
                    using (new SuspendAction(SuspendAction.SuspendActionType.CoalescedDimmingCurveCalculation |
                                             SuspendAction.SuspendActionType.DimmingCurveCalculation |
                                             SuspendAction.SuspendActionType.CrossoverTypePreferenceDropDownSaving |
                                             SuspendAction.SuspendActionType.CrossoverSlopePreferenceDropDownSaving |
                                             SuspendAction.SuspendActionType.HighpassSlopePreferenceDropDownSaving |
                                             SuspendAction.SuspendActionType.LowpassSlopePreferenceDropDownSaving))
                    {
                        haveBandpasses.GetAllAssociatedBandpasses().Apply(bp => bp.IsMuted = true);
                    }
                    _muteMediator.MutingChange();
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyOfPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            var evnt = PropertyChanged;
            if (evnt != null)
            {
                evnt(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Added helper classes to support monitor variable map
        /// <summary>
        /// Value-equality key for the test-mode map; it adds the parameter type to address and
        /// channel.
        /// </summary>
        private class MonitorStateVariableKey
        {
            private readonly ushort _nodeAddress;
            private readonly int _channel;
            private readonly PMMonitorParameterType _parameterType;
            public MonitorStateVariableKey(ushort nodeAddress, int channel, PMMonitorParameterType mpt)
            {
                _nodeAddress = nodeAddress;
                _channel = channel;
                _parameterType = mpt;
            }

            private ushort NodeAddress { get { return _nodeAddress; } }
            private int Channel { get { return _channel; } }
            private PMMonitorParameterType ParameterType { get { return _parameterType; } }

            /// <summary>
            /// Evaluates as 2 ^ (address*3) ^ (channel*5) ^ type hash; address 5, channel 1 gives 2
            /// ^ 15 ^ 5 = 8 before the type hash is applied.
            /// </summary>
            public override int GetHashCode()
            {
                return 2 ^ _nodeAddress.GetHashCode() * 3 ^
                        _channel.GetHashCode() * 5 ^
                        _parameterType.GetHashCode();
            }

            /// <summary>
            /// All three parts must match; null or other types compare unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                var rhs = obj as MonitorStateVariableKey;
                return rhs != null &&
                       rhs.Channel == _channel &&
                       rhs.NodeAddress == _nodeAddress &&
                       rhs.ParameterType == _parameterType;
            }
        }

        //key is {device address, channel number, PMMonitorParameterType SVType}
        //value is value of monitor variable before enabling of a test mode state variable
        private readonly Dictionary<MonitorStateVariableKey, object> _monitorVariableMap = new Dictionary<MonitorStateVariableKey, object>();

        #endregion

        #endregion
    }
}
