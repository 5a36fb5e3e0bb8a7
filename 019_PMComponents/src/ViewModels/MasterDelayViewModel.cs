/*
 * Drives a delay spinner plus MASTER and CIRCUITS bypass toggle buttons for one circuit container.
 * The constructor builds the model, binds the spinner to link-level or circuit-level delay state
 * variables, and reads the current bypass state from the first coarse and first fine bypass state
 * variable. It then registers the view model with its container view model, either as the master
 * delay or as one of the fine delays. Toggling MasterEnableOn or CircuitEnableOn writes the
 * inverted flag to every matching bypass state variable and enables or disables spinners. It also
 * pushes the same value to the master delays of aliased view models and of arrays associated for
 * delays. Those pushes run through the same setters, which stop as soon as a target already holds
 * the value.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using Components.ViewModels;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using Application = System.Windows.Application;
using Visibility = System.Windows.Visibility;

using Components;
using Foundation;

namespace PMComponents.ViewModels
{
    public sealed class MasterDelayViewModel : INotifyPropertyChanged, IBlockMouseCapture
    {
        public QSpinnerViewModel SpinnerVM { get; set; }
        public MasterDelayModel Model { get; set; }

        /// <summary>
        /// Both flags start on, so a bypass state variable reading 0 leaves them unchanged in
        /// GetDelayByPassFromSvs.
        /// </summary>
        private bool _masterEnableOn = true;
        private bool _circuitEnableOn = true;
        private readonly Brush _onColor = Brushes.Green;
        private readonly Brush _offColor = Brushes.Gray;

        public MasterDelayViewModel(CircuitContainerControl parent)
        {
            Model = new MasterDelayModel(parent);

            #region associate SV's with our Spinner
            // A top-level spinner controls link-level delay; any other spinner controls
            // circuit-level delay.
            var delaylevel = parent.Parameters.IsTopLevelSpinner ? PMMonitorParameterType.LinkLevelDelay : PMMonitorParameterType.CircuitLevelDelay ;
                
            SpinnerVM = new QSpinnerViewModel(new QSubrangedModel());

            // A top-level spinner on a sub-stack or distributed fill collects link-level delay
            // state variables from the bandpasses of all associated arrays instead of this
            // container. That path reads Model.Parent, so Model must already be assigned above.
            var svs = (delaylevel == PMMonitorParameterType.LinkLevelDelay && parent.Parameters.IsSubStackOrDistFill)
                ? GetTemplateCoarseDelaySVs() : DelayControlsHelpers.LookupStateVariables(parent, delaylevel);

            ((QMultiParameterViewModel)SpinnerVM).StateVariableItems = svs;

            var overloadKey = DelayControlsHelpers.DelayModeToString(parent.CircuitDisplay);
            DelayControlsHelpers.SetupDelaySpinner(overloadKey, SpinnerVM);
            #endregion associate SV's with our Spinner

            #region attach state variables to ENABLE/DISABLE CONTROLS
            Model.CoarseDelayBypassSVs = DelayControlsHelpers.GetSVs(parent.Parameters.Circuits, PMMonitorParameterType.CircuitBypassNormalDelay);
            Model.FineDelayBypassSVs = DelayControlsHelpers.GetSVs(parent.Parameters.Circuits, PMMonitorParameterType.CircuitBypassSeqAdjDelay);
                
            GetDelayByPassFromSvs();

            #endregion attach state variables for enable/disable controls

            var container = parent.ContainerVM as SpeakerCollectionBaseViewModel;
            if (container != null)
            {
                if (parent.Parameters.IsTopLevelSpinner)
                    container.MasterDelay = this;
                else
                {
                    container.FineDelays.Add(this);
                    // Every fine delay registered so far, including this one, takes its spinner
                    // enabled state from this instance's circuit flag as just read from the fine
                    // bypass state variables.
                    container.FineDelays.ForEach(d => ((QSubrangedViewModel)d.SpinnerVM).IsEnabled = _circuitEnableOn);
                }
            }
        }

        /// <summary>
        /// Only the first state variable of each list is read. Example: the first coarse value is 1
        /// while MasterEnableOn is true; 1 differs from the expected 0, so MasterEnableOn becomes
        /// false through its setter. That setter writes the bypass back to every coarse state
        /// variable and propagates it. A value of 0 with the flag true changes nothing.
        /// </summary>
        private void GetDelayByPassFromSvs()
        {
            if (Model != null && Model.CoarseDelayBypassSVs != null)
            {
                var first = Model.CoarseDelayBypassSVs.FirstOrDefault();
                if (first != null)
                {
                    var val = Convert.ToInt64(first.SV.Value);
                    // The expected value is 0 when the flag is on and 1 when it is off. Only a
                    // mismatch goes through the setter, and any value other than 1 turns the flag
                    // on.
                    if (val != (MasterEnableOn ? 0 : 1))
                        MasterEnableOn = val != 1;
                    // Colour and text are assigned directly, so they are set even when the flag
                    // already matched; no property change is raised here.
                    MasterEnableColor = _masterEnableOn ? _onColor : _offColor;
                    MasterButtonText = _masterEnableOn ? "MASTER\nON" : "MASTER\nOFF";
                }
            }

            if (Model != null && Model.FineDelayBypassSVs != null)
            {
                var first = Model.FineDelayBypassSVs.FirstOrDefault();
                if (first != null)
                {
                    var val = Convert.ToInt64(first.SV.Value);
                    if (val != (CircuitEnableOn ? 0 : 1))
                        CircuitEnableOn = val != 1;
                    CircuitEnableColor = _circuitEnableOn ? _onColor : _offColor;
                    CircuitButtonText = _circuitEnableOn ? "CIRCUITS\nON" : "CIRCUITS\nOFF";
                }
            }
        }
        
        /// <summary>
        /// Example: with enable buttons, Width is 600, the spinner is 350 wide, and each button is
        /// 250 wide and 175 high. Without them, Width is 350, the buttons are 0 wide and collapsed.
        /// </summary>
        public int Height { get { return 350; } }

        public int Width 
        {
            get { return !Model.HasEnable ? 350: 600; }
        }

        public int ButtonWidth {
            get { return !Model.HasEnable ? 0 : Width - SpinnerWidth; }
        }

        public int ButtonHeight { get { return Height / 2; } }

        public int SpinnerWidth { get { return Height; } }

        public Visibility ButtonVisibility
        {
            get { return !Model.HasEnable ? Visibility.Collapsed : Visibility.Visible; }
        }
      

        [Browsable(false)]
        public bool HasEnable
        {
            get { return Model.HasEnable; }
            set
            {
                if (Model.HasEnable == value) return;
                Model.HasEnable = value;
                OnPropertyChanged("HasEnable");
            }
        }

        public bool MasterEnableOn
        {
            get { return _masterEnableOn; }
            set
            {
                // This early return ends propagation: when an aliased or associated view model
                // sets this one back to the same value, the recursion stops here.
                if (_masterEnableOn == value) return;

                _masterEnableOn = value;
                MasterEnableColor = _masterEnableOn ? _onColor : _offColor;
                MasterButtonText = _masterEnableOn ? "MASTER\nON" : "MASTER\nOFF";
                // Passes the inverse of the flag because on means not bypassed.
                foreach (var svItem in Model.CoarseDelayBypassSVs)
                    DelayControlsHelpers.SetDelayBypassSV(this, svItem, !_masterEnableOn);

                // synchronize with our template array delays, all of them if we can find them
                SynchronizeWithTemplateArrays(true);
                
                // Only colour and text are announced; MasterEnableOn itself raises no
                // notification.
                OnPropertyChanged("MasterEnableColor");
                OnPropertyChanged("MasterButtonText");

                 ((QSubrangedViewModel)SpinnerVM).IsEnabled = _masterEnableOn;

                // set underlying container
                var cviewmodel = Model.Parent.ContainerVM as SpeakerCollectionBaseViewModel;
                if (cviewmodel == null)
                    return;

                var containerkey = cviewmodel.Model.Key;
                // Arrays are looked up by the key of this container's model. Each associated
                // array's master spinner and master flag then follow this one.
                var arrays = GroupingToolboxViewModel.AssociatedArraysForDelays(containerkey);

                if (arrays == null || arrays.Count == 0)
                    return;

                foreach (var viewModel in arrays)
                {
                    cviewmodel = viewModel as SpeakerCollectionBaseViewModel;
                    if (cviewmodel == null || cviewmodel.MasterDelay == null)
                        continue;

                    ((QSubrangedViewModel)cviewmodel.MasterDelay.SpinnerVM).IsEnabled = _masterEnableOn;
                    // Goes through that instance's setter, which repeats the writes and
                    // propagation for its own aliases and associated arrays.
                    cviewmodel.MasterDelay.MasterEnableOn = _masterEnableOn;
                }
            }
        }

        public string MasterButtonText { get; set; }

        public bool CircuitEnableOn
        {
            get { return _circuitEnableOn; }
            set
            {
                if (_circuitEnableOn == value) return;

                _circuitEnableOn = value;
                CircuitEnableColor = _circuitEnableOn ? _onColor : _offColor;
                CircuitButtonText = _circuitEnableOn ? "CIRCUITS\nON" : "CIRCUITS\nOFF";
                foreach (var svItem in Model.FineDelayBypassSVs)
                    DelayControlsHelpers.SetDelayBypassSV(this, svItem, !_circuitEnableOn);

                // synchronize with our template array delays, all of them if we can find them
                SynchronizeWithTemplateArrays(false);
                
                OnPropertyChanged("CircuitEnableColor");
                OnPropertyChanged("CircuitButtonText");

                // set underlying container
                var sbViewModel = Model.Parent.ContainerVM as SpeakerCollectionBaseViewModel;
                if (sbViewModel == null)
                    return;

                var parentContainerKey = sbViewModel.Model.Key;

                // All fine delay spinners of this container follow the circuit flag first;
                // associated arrays follow below.
                sbViewModel.FineDelays.ForEach(d => ((QSubrangedViewModel)d.SpinnerVM).IsEnabled = _circuitEnableOn);

                var arrays = GroupingToolboxViewModel.AssociatedArraysForDelays(parentContainerKey);

                if (arrays == null || arrays.Count == 0)
                    return;

                foreach (var viewModel in arrays)
                {
                    sbViewModel = viewModel as SpeakerCollectionBaseViewModel;
                    if (sbViewModel == null)
                        continue;

                    if (sbViewModel.FineDelays != null)
                    {
                        sbViewModel.FineDelays.ForEach(d => ((QSubrangedViewModel)d.SpinnerVM).IsEnabled = _circuitEnableOn);
                    }
                    if (sbViewModel.MasterDelay != null)
                    {
                        // As with the master flag, this recurses through the other master delay's
                        // setter until every reachable instance already holds the value.
                        sbViewModel.MasterDelay.CircuitEnableOn = _circuitEnableOn;
                    }
                }
            }
        }

        public string CircuitButtonText { get; set; }

        public Brush MasterEnableColor {get; set;}
        public Brush CircuitEnableColor {get; set;}

        /// <summary>
        /// The click handlers only toggle the flags; all state-variable writes and propagation
        /// happen in the setters.
        /// </summary>
        public void MasterEnableClick(object sender, RoutedEventArgs e)
        {
            MasterEnableOn = !MasterEnableOn;
        }

        public void CircuitEnableClick(object sender, RoutedEventArgs e)
        {
            CircuitEnableOn = !CircuitEnableOn;
        }

        /// <summary>
        /// isMaster selects which flag is copied to the master delay of each aliased collection
        /// view model; entries without one are skipped.
        /// </summary>
        private void SynchronizeWithTemplateArrays(bool isMaster)
        {
            var array = Model.Parent.ContainerVM.GetAliasedViewModels();

            foreach (var item in array)
            {
                var colViewModel = item as SpeakerCollectionBaseViewModel;
                if (colViewModel == null || colViewModel.MasterDelay == null)
                    continue;

                if (isMaster)
                    colViewModel.MasterDelay.MasterEnableOn = MasterEnableOn;
                else 
                    colViewModel.MasterDelay.CircuitEnableOn = CircuitEnableOn;
            }
        }

        /// <summary>
        /// Returns an empty list when the container is not a SpeakerCollectionBaseViewModel or has
        /// no associated arrays. Otherwise it appends the link-level delay state variables of every
        /// bandpass in every associated array.
        /// </summary>
        private List<IStateVariableItem> GetTemplateCoarseDelaySVs()
        {
            var svs = new List<Foundation.Interfaces.IStateVariableItem>();

           var cContainerModel = Model.Parent.ContainerVM as SpeakerCollectionBaseViewModel;
           if (cContainerModel == null) return svs;

           var arrays = GroupingToolboxViewModel.AssociatedArraysForDelays(cContainerModel.Model.Key);
           
           if (arrays == null || arrays.Count == 0)
              return svs;

           foreach (var vm in arrays)
           {
              var spc = vm as SpeakerCollectionBaseViewModel;
              if (spc == null)
                  continue;
              var bandpasses = spc.GetBandpasses();
              foreach (var bp in bandpasses)
                  DelayControlsHelpers.PopulateSVList(svs, bp, PMMonitorParameterType.LinkLevelDelay);
           }

           return svs;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means a subscriber removed between the check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
