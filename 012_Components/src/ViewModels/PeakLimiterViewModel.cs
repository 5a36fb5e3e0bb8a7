/*
 * Presents a limiter level as a decibel spinner over one or more device state variables that hold
 * linear values. StoreLimiterMax has to run first: it records a limiter maximum for each state
 * variable, and Display, Maximum and TryModifyValue all look that maximum up by state variable.
 * Display shows 20·log10(value/max). Typed edits and increase or decrease steps become a linear
 * multiplier applied to every state variable and clamped to [0, max]. Changes made by other
 * senders only refresh Display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls;
using Foundation;
using Foundation.Interfaces;

namespace Components.ViewModels
{
    public class PeakLimiterViewModel : QSpinnerViewModel
    {
        /// <summary>
        /// Holds the maximum that each state variable's decibel reading is relative to and that its
        /// value is clamped to. StoreLimiterMax fills it with Add, so a state variable can be
        /// stored only once.
        /// </summary>
        private Dictionary<IDeviceStateVariable, double> _svLimiterMaxMap;
        /// <summary>
        /// Linear factor for one step, exposed in dB by Increment.
        /// </summary>
        private double _voltageMultiplier;
        public PeakLimiterViewModel(IQSubrangedModel model)
            : base(model)
        {
            _svLimiterMaxMap = new Dictionary<IDeviceStateVariable, double>();
        }

        /// <summary>
        /// Stores max values from the limiter preset associated with the bandpass.
        /// List of limiter allows the function to track max limiter for each channel when 
        /// set to stereo mode.
        /// </summary>
        /// <param name="bandpasses"></param>
        /// <param name="stateVariables"></param>
        public void StoreLimiterMax(List<IBandpass> bandpasses, List<IStateVariableItem> stateVariables)
        {
            // Pairs the associated channel of each associated bandpass with its limiter maximum.
            // This is a deferred query, so every ElementAt, Count and foreach below runs
            // FindMaxLimiterValue again. Distinct removes pairs that are equal in both key and
            // value.
            var limiterValues = bandpasses.Where(bp => bp.IsAssociated)
                .Select(bp => new KeyValuePair<IChannelData, double>(bp.AssociatedBandpass as IChannelData, FindMaxLimiterValue(bp)))
                .Distinct();

            foreach (var svi in stateVariables.Cast<StateVariableItem>())
            {
                // Items without an SV or Tag are logged and skipped, so they get no map entry.
                if (svi.SV == null || svi.Tag == null)
                {
                    TelnetLog.Fail("StateVariable or Tag is unpopulated. Cannot attach to Limiter control.");
                    continue;
                }

                // The first pair is the default, so there must be at least one associated
                // bandpass.
                double result = limiterValues.ElementAt(0).Value;
                // With several pairs, such as one per stereo channel, the value is chosen by
                // matching the item's channel data.
                if (limiterValues.Count() > 1)
                    result = MapLimiterToChannelData(limiterValues, svi);

                _svLimiterMaxMap.Add(svi.SV, result);
            }
        }

        /// <summary>
        /// Uses this bandpass's preset first, then the associated bandpass's preset, and otherwise
        /// logs and falls back to 100.
        /// </summary>
        private double FindMaxLimiterValue(IBandpass bp)
        {
            if (bp.PresetInfo != null)
            {
                return bp.PresetInfo.MaxLimiterValue;
            }
            else if (bp.AssociatedBandpass.PresetInfo != null)
            {
                return bp.AssociatedBandpass.PresetInfo.MaxLimiterValue;
            }

            var data = $"No preset info found for circuit {bp.CircuitId}, {bp.ToString()} from {bp.ParentContainer.Name}.";
            TelnetLog.Fail(data);
            return 100;
        }
        /// Maps the limiter value to the correct channel data when limiter values have been grouped
        /// together.
        private static double MapLimiterToChannelData(IEnumerable<KeyValuePair<IChannelData, double>> limiterValues, StateVariableItem svi)
        {
            // A pair matches when its device key is the same and either its channel number equals
            // the item's or the item's channel is among its linked channels.
            var channelData = svi.Tag as IChannelData;
            foreach (var limiterValue in limiterValues)
            {
                bool sameDevice = limiterValue.Key.DeviceKey.Equals(channelData.DeviceKey);
                bool sameChannel;
                if (limiterValue.Key.ChannelNumber != channelData.ChannelNumber)
                {
                    if (limiterValue.Key.HasLinkedChannels)
                    {
                        var linkedChannels = limiterValue.Key.LinkedChannels;
                        sameChannel = linkedChannels.Any(c => (channelData.ChannelNumber == c)); // weird syntax because of implicit casting
                    }
                    else
                    {
                        sameChannel = false;
                    }
                }
                else
                {
                    sameChannel = true;
                }
                if (sameDevice && sameChannel)
                {
                    return limiterValue.Value;
                }
            }
            // When no pair matches, the first pair's value is used.
            TelnetLog.Fail("No matching limiter value was found.");
            return limiterValues.ElementAt(0).Value;
        }
        /// STATE VARIABLE PROPERTIES
        public override string Display
        {
            get
            {
                if (Primary != null && Primary.SV != null)
                {
                    var max = _svLimiterMaxMap[Primary.SV];
                    // For example, value 50 against max 100 gives 20·log10(0.5) ≈ -6.02, shown as
                    // "-6.02 dB".
                    var db = Math.Round(20 * Math.Log10(Value / max), 2); ;
                    return string.Format("{0:0.00} dB", db);
                }
                return string.Empty;
            }
            set
            {
                double gainValue;
                // If the current text does not parse, TryParse leaves gainValue at 0, so the typed
                // dB figure is applied as the whole change.
                ParseValue(Display, out gainValue);
                double newGainValue;
                if (ParseValue(value, out newGainValue))
                {
                    var gainDiff = newGainValue - gainValue;
                    // Turns the dB difference into a linear factor. For example, going from -6.02
                    // to -12.04 gives a difference of -6.02 and a factor of about 0.5, which
                    // halves each state variable.
                    var newGainMultiplier = Math.Pow(10, gainDiff / 20);
                    TryModifyValue(newGainMultiplier);
                }
            }
        }
        public override double Value
        {
            get
            {
                if (Primary != null && Primary.SV != null)
                    return Primary.SV.UnitValue;
                return 0;
            }
            set
            {
                // Set via TryModifyValue -> StateVariableChanged
            }
        }
        public override double Increment
        {
            get { return Math.Round(20 * Math.Log10(_voltageMultiplier), 2); }
            set
            {
                // For example, a 6 dB increment gives a step factor of about 1.995. The getter
                // converts it back and rounds to two places.
                _voltageMultiplier = Math.Pow(10, value / 20);
                OnPropertyChanged("Increment");
            }
        }
        public override double Minimum
        {
            get
            {
                // Converts the primary's raw minimum into unit value. Without a primary SV it
                // returns 1.
                if (Primary != null && Primary.SV != null)
                    return Primary.SV.ValueToUnitValue(Primary.SV.Min);
                return 1;
            }
            set
            {
                // Kept with rest of model structure
            }
        }
        public override double Maximum
        {
            get
            {
                // The limiter maximum stored for the primary. Without a primary SV it returns 100.
                if (Primary != null && Primary.SV != null)
                    return _svLimiterMaxMap[Primary.SV];
                return 100;
            }
            set
            {
                // Set via StoreLimiterMax
            }
        }
        public override bool IsMixedState { get { return false; } protected set { } }
        protected override void OnIncrease(object sender)
        {
            // Increase multiplies every state variable by the step factor, and decrease divides by
            // it.
            TryModifyValue(_voltageMultiplier);
        }
        protected override void OnDecrease(object sender)
        {
            TryModifyValue(1 / _voltageMultiplier);
        }
        /// Attempts to modify the state variables by the given multiplier.
        private void TryModifyValue(double multiplier)
        {
            foreach (var svi in StateVariableItems.Cast<StateVariableItem>())
            {
                var sv = svi.SV;
                if (sv == null)
                    continue;

                // A state variable that StoreLimiterMax never stored is logged and left unchanged.
                if (!_svLimiterMaxMap.ContainsKey(sv))
                {
                    TelnetLog.Fail("Limiter state variable was not found!");
                    continue;
                }

                var limiterMax = _svLimiterMaxMap[sv];
                var newValue = BoundsCheck(sv.UnitValue * multiplier, limiterMax);
                // For an integer state variable, a product that moves less than one unit is
                // replaced by a one-unit step in the direction of the multiplier. For example, 3 ×
                // 1.12 = 3.36 becomes 4.
                if (sv.DataType == eSvValueTypes.Integer
                   && Math.Abs(sv.UnitValue - newValue) < 1) // avoid rounding down like Math.Round( ... ToEven)
                {
                    newValue = (multiplier > 1) ? BoundsCheck(sv.UnitValue + 1, limiterMax) : BoundsCheck(sv.UnitValue - 1, limiterMax);
                }
                sv.UnitValue = newValue;
                // The notification is sent with this viewmodel as sender, so StateVariableChanged
                // here does not refresh Display. Display is raised once after the loop instead.
                sv.FireChangeNotification(this, eSvChangeType.All);
            }
            OnPropertyChanged("Display");
        }
        private static double BoundsCheck(double value, double max, double min = 0)
        {
            // Clamps to [min, max], where min defaults to 0.
            return Math.Max(Math.Min(value, max), min);
        }
        private static bool ParseValue(string value, out double result)
        {
            // Removes the unit before parsing. TryParse still accepts the space left before it and
            // uses the current culture.
            var editedValue = value.Replace("dB", String.Empty);
            return double.TryParse(editedValue, out result);
        }
        /// When one of the state variables changes from outside this viewmodel
        /// the display needs to be updated to show the new processed value.
        protected override void StateVariableChanged(object sender, IDeviceStateVariable sv, eSvChangeType type)
        {
            // change from outside this viewmodel
            if (type == eSvChangeType.All && StateVariableItems != null
                && StateVariableItems.Count > 0 && sender != this)
            {
                // Only whole-value changes from other senders, when there are items, refresh the
                // text.
                OnPropertyChanged("Display");
            }
            AssessMixedState();
        }
    }
}
