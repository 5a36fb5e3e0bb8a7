/*
 * Builds WPF spinner controls for delay and input attenuation on a circuit container, and gathers
 * the state variables those spinners drive. CreateDelayControl chooses a layout from the parent's
 * parameters: sub-stack or distributed-fill circuits get a MasterDelayView, top-level spinners get
 * a QSpinner bound to coarse delay, and anything else gets a collapsed border. State variables
 * come from lists cached on the parent or, when those yield nothing, from each circuit's
 * associated bandpasses and their linked channels. When no state variable is found, a "No
 * Association" display replaces the spinner. The Setup methods only style and configure a view
 * model and do not assign its state variables.
 */
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Utilities;

namespace PMComponents
{
    public class DelayControlsHelpers
    {
        /// <summary>
        /// The sub-stack check runs first, so a parent that is both sub-stack and top-level spinner
        /// takes the sub-array path, where IsTopLevelSpinner then selects full size and coarse
        /// delay.
        /// </summary>
        public static Border CreateDelayControl(CircuitContainerControl parent, string valueUnit, double availableHeight, double availableWidth)
        {
            if (parent.Parameters.IsSubStackOrDistFill)
            {
                return CreateSubArraysDelayControl(parent, valueUnit, availableHeight, availableWidth);
            }
            else if (parent.Parameters.IsTopLevelSpinner)
            {
                return CreateNonSubArraysDelayControl(parent, valueUnit, availableHeight, availableWidth);
            }
            else
            {
                return CreateEmptyDelayControl();
            }
        }

        /// <summary>
        /// Maps a delay indication to its unit suffix; any mode other than feet, metric or
        /// milliseconds falls through to an empty string.
        /// </summary>
        public static string DelayModeToString(CircuitIndications mode)
        {
            switch (mode)
            {
                case CircuitIndications.DelayFeet:
                {
                    return "ft";
                }
                case CircuitIndications.DelayMetric:
                {
                    return "m";
                }
                case CircuitIndications.DelayMilliseconds:
                {
                    return "ms";
                }
            }

            return string.Empty;
        }

        private static Border CreateSubArraysDelayControl(CircuitContainerControl parent, string valueUnit, double availableHeight, double availableWidth)
        {
            var parentBorder = new Border
            {
                BorderThickness = new Thickness(4),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };

            // The flag drives three choices: viewbox size (full area or 90%), the parameter type
            // looked up (coarse or fine delay), and whether the inverse layout transform is
            // applied.
            var isFullSize = parent.Parameters.IsTopLevelSpinner;
            var viewBox = CreateViewBox(isFullSize, availableHeight, availableWidth);
            var delaySpinner = CreateDelaySpinner(parent, valueUnit, isFullSize);

            // A null spinner means no state variables were found for the chosen parameter type, so
            // the parent's no-association display is returned instead of the border.
            if (delaySpinner == null)
            {
                return parent.CreateNoAssociationDisplay(availableHeight, availableWidth, "No Association");
            }

            viewBox.Child = delaySpinner;
            parentBorder.Child = viewBox;

            // Only the reduced-size variant gets the parent's inverse transform; the full-size
            // border is returned without one.
            if (!isFullSize)
            {
                parentBorder.LayoutTransform = parent.ApplyInverseTransform;
            }

            return parentBorder;
        }

        /// <summary>
        /// The looked-up list only decides whether a spinner is built; it is not handed to the view
        /// model here, which is constructed from the parent alone.
        /// </summary>
        private static PMComponents.Views.MasterDelayView CreateDelaySpinner(CircuitContainerControl parent, string valueUnit, bool isTopLevelSpinner)
        {
            // For example, isTopLevelSpinner true gives CoarseDelay, for which
            // LookupStateVariables returns the parent's coarse delay list directly.
            PMMonitorParameterType parameterType = isTopLevelSpinner ? PMMonitorParameterType.CoarseDelay : PMMonitorParameterType.DelayFine;
            List<IStateVariableItem> svList = LookupStateVariables(parent, parameterType);

            var viewModel = new PMComponents.ViewModels.MasterDelayViewModel(parent);

            if (svList.Count > 0)
            {
                SetupDelaySpinner(valueUnit, viewModel.SpinnerVM);
            }
            else
            {
                return null;
            }

            var delaySpinner = new PMComponents.Views.MasterDelayView()
            {
                DataContext = viewModel,
            };

            return delaySpinner;
        }

        /// <summary>
        /// For example, a 400 x 300 area gives a 360 x 270 viewbox when not full size; Uniform
        /// stretch keeps the child's aspect ratio inside it.
        /// </summary>
        private static Viewbox CreateViewBox(bool isFullSize, double availableHeight, double availableWidth)
        {
            var viewBox = new Viewbox();
            if (isFullSize)
            {
                viewBox.Height = availableHeight;
                viewBox.Width = availableWidth;
            }
            else
            {
                viewBox.Height = availableHeight*0.9;
                viewBox.Width = availableWidth*0.9;
            }
            viewBox.Stretch = Stretch.Uniform;
            return viewBox;
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the returned border takes no layout space.
        /// </summary>
        private static Border CreateEmptyDelayControl()
        {
            var emptyBorder = new Border
            {
                Visibility = Visibility.Collapsed,
            };

            return emptyBorder;
        }

        /// <summary>
        /// This path always uses a full-size viewbox and always applies the inverse transform,
        /// including when the no-association display is shown.
        /// </summary>
        private static Border CreateNonSubArraysDelayControl(CircuitContainerControl parent, string valueUnit, double availableHeight, double availableWidth)
        {
            var parentBorder = CreateNonSubArraysBorder();
            var viewBox = CreateViewBox(true, availableHeight, availableWidth);

            var viewModel = new Components.ViewModels.QSpinnerViewModel(new Components.QSubrangedModel());

            // On success this also adds the view model to parent.AttachedViewModels, so setup
            // styling happens only after registration.
            bool attachedStateVariables = AttachDelayStateVariables(parent, viewModel);

            if (attachedStateVariables)
            {
                SetupDelaySpinner(valueUnit, viewModel);
                var masterDelaySpinner = new Components.Views.QSpinner()
                {
                    DataContext = viewModel,
                };
                viewBox.Child = masterDelaySpinner;
                parentBorder.Child = viewBox;
            }
            else
            {
                // The border and the empty viewbox are passed to the parent to fill with its
                // no-association content.
                parent.DisplayNoAssociation(parentBorder, viewBox, "No Association");
            }

            parentBorder.LayoutTransform = parent.ApplyInverseTransform;

            return parentBorder;
        }

        /// <summary>
        /// The view model is appended to the caller's attachedViewModels list only when state
        /// variables are found; the no-association path leaves the list unchanged.
        /// </summary>
        public static FrameworkElement CreateInputAttenuationControls(CircuitContainerControl parent, ref List<Components.ViewModels.QViewModel> attachedViewModels, double availableHeight, double availableWidth)
        {
            var parentBorder = CreateNonSubArraysBorder();
            const double heightScale = 0.9;
            const double widthScale = 0.9;
            var viewBox = new Viewbox
            {
                Height = availableHeight * heightScale,
                Width = availableWidth * widthScale,
            };

            var viewModel = new Components.ViewModels.QSpinnerViewModel(new Components.QSubrangedModel());

            // Goes through LookupStateVariables, so the parent's cached FineDelayOrAttenuationSVs
            // take precedence over a bandpass lookup for attenuation.
            var svList = LookupStateVariables(parent, PMMonitorParameterType.MixViewInputAttenuation);

            if (svList.Count > 0)
            {
                viewModel.StateVariableItems = svList;
                // A maximum of 0 with 0.5 steps and one decimal keeps attenuation at or below
                // zero, shown as values like -3.5.
                viewModel.Maximum = 0;
                viewModel.Increment = 0.5;
                viewModel.InterfaceType = BumpInterface.Buttons;
                viewModel.Precision = 1;
                viewModel.Format = "0.0";
                viewModel.Orientation = Orientation.Vertical;
                viewModel.Size = new Size(200, 200);
                viewModel.Background = new SolidColorBrush(Color.FromArgb(255, 90, 90, 90));
                viewModel.Foreground = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
                viewModel.FontFamily = new FontFamily("Segoe UI");
                viewModel.FontSize = 56;
                viewModel.FontWeight = FontWeights.Bold;
                viewModel.DisplayUnits = true;
                attachedViewModels.Add(viewModel);
                var masterDelaySpinner = new Components.Views.QSpinner()
                {
                    DataContext = viewModel,
                };
                viewBox.Child = masterDelaySpinner;
                parentBorder.Child = viewBox;
            }
            else
            {
                parent.DisplayNoAssociation(parentBorder, viewBox, "No Association");
            }

            parentBorder.LayoutTransform = parent.ApplyInverseTransform;

            return parentBorder;
        }

        /// <summary>
        /// Steps of 0.0005 with the "0.0000" format show each step as one unit in the last digit,
        /// such as 1.0005 to 1.0010.
        /// </summary>
        public static void SetupDelaySpinner(string valueUnit, Components.ViewModels.QSpinnerViewModel spinnerViewModel)
        {
            spinnerViewModel.Increment = 0.0005;
            spinnerViewModel.Precision = 5;
            spinnerViewModel.Format = "0.0000";

            // The state machine is fetched from the service locator on each call; Interval is set
            // only in WhiteNoiseAlign mode and otherwise left as the view model holds it.
            IStateMachine fsm = (IStateMachine) ServiceLocator.Instance.GetService<IStateMachine>();

            if (fsm.IsInMode(PMMainWorkflow.WhiteNoiseAlign))
            {
                // A hack to work around the ill-behaved knob
                spinnerViewModel.Interval = 500;
            }

            spinnerViewModel.InterfaceType = BumpInterface.Buttons;
            spinnerViewModel.ValueUnit = valueUnit;
            spinnerViewModel.Orientation = Orientation.Vertical;
            spinnerViewModel.Size = new Size(200, 200);
            spinnerViewModel.Background = new SolidColorBrush(Color.FromArgb(255, 90, 90, 90));
            spinnerViewModel.Foreground = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
            spinnerViewModel.FontFamily = new FontFamily("Segoe UI");
            spinnerViewModel.FontSize = 42;
            spinnerViewModel.FontWeight = FontWeights.Bold;
            spinnerViewModel.DisplayUnits = true;
        }

        /// <summary>
        /// Same numeric setup as SetupDelaySpinner but laid out horizontally at 100 x 30 with an
        /// 11-point font and no bold weight, suited to a compact inline control.
        /// </summary>
        public static void SetupMeasurementDelaySpinner(string valueUnit, Components.ViewModels.QSpinnerViewModel spinnerViewModel)
        {
            spinnerViewModel.Increment = 0.0005;
            spinnerViewModel.Precision = 5;
            spinnerViewModel.Format = "0.0000";

            IStateMachine fsm = (IStateMachine)ServiceLocator.Instance.GetService<IStateMachine>();

            if (fsm.IsInMode(PMMainWorkflow.WhiteNoiseAlign))
            {
                // A hack to work around the ill-behaved knob
                spinnerViewModel.Interval = 500;
            }
            spinnerViewModel.InterfaceType = BumpInterface.Buttons;
            spinnerViewModel.ValueUnit = valueUnit;
            spinnerViewModel.Orientation = Orientation.Horizontal;
            spinnerViewModel.Size = new Size(100, 30);
            spinnerViewModel.Background = new SolidColorBrush(Color.FromArgb(255, 90, 90, 90));
            spinnerViewModel.Foreground = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
            spinnerViewModel.FontFamily = new FontFamily("Segoe UI");
            spinnerViewModel.FontSize = 11;
            spinnerViewModel.DisplayUnits = true;
        }

        /// <summary>
        /// Appends to the given list without clearing it, so callers can accumulate across
        /// bandpasses; unassociated bandpasses, or ones whose associated bandpass is not channel
        /// data, add nothing.
        /// </summary>
        public static void PopulateSVList(List<IStateVariableItem> stateVariableList, IBandpass bandpass, PMMonitorParameterType parameterType)
        {
            if (!bandpass.IsAssociated)
            {
                return;
            }

            var channel = bandpass.AssociatedBandpass as IChannelData;
            if (channel == null)
            {
                return;
            }

            AddStateVariable(stateVariableList, channel.DeviceKey, channel.ChannelNumber, parameterType);

            if (channel.HasLinkedChannels == false)
            {
                return;
            }

            // Linked channels are looked up on the same device key as the main channel; for
            // channel 3 linked to 4 and 5, items are added in the order 3, 4, 5.
            foreach (int linkedChannelNo in channel.LinkedChannels)
            {
                AddStateVariable(stateVariableList, channel.DeviceKey, linkedChannelNo, parameterType);
            }
        }

        /// <summary>
        /// A lookup that returns null is skipped silently, so the list can end up shorter than the
        /// number of channels visited.
        /// </summary>
        private static void AddStateVariable(List<IStateVariableItem> stateVariableList, IVenueElementKey deviceKey, int channel, PMMonitorParameterType paramType)
        {
            var sv = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, paramType);
            if (sv != null)
            {
                stateVariableList.Add(new StateVariableItem(sv));
            }
        }

        /// <summary>
        /// For CoarseDelay the parent's own list object is returned, not a copy, so it may be null
        /// or empty and any change to it affects the parent.
        /// </summary>
        public static List<IStateVariableItem> LookupStateVariables(CircuitContainerControl parent, PMMonitorParameterType parameterType)
        {
            if (parameterType == PMMonitorParameterType.CoarseDelay)
            {
                return parent.CoarseDelayStateVariableList;
            }
            
            List<IStateVariableItem> svList = new List<IStateVariableItem>();

            // The cache is keyed by circuit Id and ignores parameterType, so the same entries
            // serve fine delay and attenuation; items are gathered in the order of
            // Parameters.Circuits.
            if (parent.FineDelayOrAttenuationSVs != null)
            {
                foreach (ICircuit circuit in parent.Parameters.Circuits)
                {
                    if (parent.FineDelayOrAttenuationSVs.ContainsKey(circuit.Id))
                    {
                        svList.AddRange(parent.FineDelayOrAttenuationSVs[circuit.Id]);
                    }
                }
            }

            // The bandpass lookup runs only when the cache is missing or produced no items for
            // these circuits.
            if (svList.Count > 0)
            {
                return svList;
            }

            svList = GetSVs(parent.Parameters.Circuits, parameterType);

            return svList;
        }

        /// <summary>
        /// Flattens the bandpasses of every circuit into one sequence and populates a fresh list
        /// from them in circuit order.
        /// </summary>
        public static List<IStateVariableItem> GetSVs(List<ICircuit> circuits, PMMonitorParameterType param)
        {
            var stateVariableList = new List<IStateVariableItem>();

            Foundation.TelnetLog.Assert(circuits != null);

            var bandpasses = circuits.SelectMany( circuit => circuit.Bandpasses );
            foreach (var bandpass in bandpasses)
            {
                PopulateSVList(stateVariableList, bandpass, param);
            }

            return stateVariableList;
        }

        /// <summary>
        /// Overload for callers that already hold bandpasses rather than circuits; results match
        /// the circuit overload given the same bandpasses.
        /// </summary>
        public static List<IStateVariableItem> GetSVs(List<IBandpass> bandpasses, PMMonitorParameterType param)
        {
            var stateVariableList = new List<IStateVariableItem>();

            Foundation.TelnetLog.Assert(bandpasses != null);

            foreach (var bandpass in bandpasses)
            {
                PopulateSVList(stateVariableList, bandpass, param);
            }

            return stateVariableList;
        }

        /// <summary>
        /// Both values are converted to Int64 so a stored boolean or integer compares equally;
        /// SetValue is called only on a real change, with sender passed through as the origin.
        /// </summary>
        public static void SetDelayBypassSV(object sender, IStateVariableItem sv, bool bypass)
        {
            var originalValue = Convert.ToInt64(sv.SV.Value);
            var updatedValue = Convert.ToInt64(bypass ? 1 : 0);

            if (originalValue != updatedValue)
            {
                sv.SV.SetValue(sender, bypass ? 1 : 0);
            }
        }

        /// <summary>
        /// Same styling as the sub-array border: a 4-pixel dark frame over a half-transparent grey
        /// background.
        /// </summary>
        private static Border CreateNonSubArraysBorder()
        {
            return new Border
            {
                BorderThickness = new Thickness(4),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51)),
                Background = new SolidColorBrush(Color.FromArgb(128, 64, 64, 64))
            };
        }

        /// <summary>
        /// Returns false without touching the view model or AttachedViewModels when the coarse list
        /// is null or empty; the view model is typed as the multi-parameter base that
        /// QSpinnerViewModel is passed as.
        /// </summary>
        private static bool AttachDelayStateVariables(CircuitContainerControl parent, Components.ViewModels.QMultiParameterViewModel viewModel)
        {
            bool attachedStateVariables = false;

            if (parent.CoarseDelayStateVariableList != null && parent.CoarseDelayStateVariableList.Count > 0)
            {
                viewModel.StateVariableItems = parent.CoarseDelayStateVariableList;
                parent.AttachedViewModels.Add(viewModel);
                attachedStateVariables = true;
            }

            return attachedStateVariables;
        }
    }
}
