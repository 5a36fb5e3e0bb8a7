using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Views;
using Utilities;
using Foundation.Enumerations;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// View Model class for the Visual Control class.
    /// </summary>
    public class BandpassControlViewModel : NotificationBase, ISelectable, IVisible, ISometimesRequireMultiSelect,
        IHandle<PMEnableBandpassMultiSelect>, IBlockMouseCapture, IHandleModeChanged<IModeChangedMessage>
    {
        #region Colors

        private static readonly Brush DefaultBrush = new SolidColorBrush(Color.FromArgb(64, 128, 128, 128));
        private static readonly Brush AssociatedBrush = new SolidColorBrush(Color.FromArgb(204, 239, 152, 36));
        private static readonly Brush UnmutedBrush = new SolidColorBrush(Color.FromArgb(128, 0, 160, 0));
        private static readonly Brush MutedBrush = new SolidColorBrush(Color.FromArgb(128, 255, 0, 0));
        private static readonly Brush FaultBrush = new SolidColorBrush(Color.FromArgb(172, 255, 0, 0));
        private static readonly Brush SelectedBrush = new SolidColorBrush(Color.FromArgb(204, 22, 104, 167));
        private static readonly Brush SelectedMutingBrush = new SolidColorBrush(Color.FromArgb(255, 22, 104, 167));

        #endregion

        #region Fields

        private bool _dragStarted;
        private Point _startpoint;
        private readonly IStateMachine _stateMachine;
        private readonly ISetSpeakerTuningsViewModel _setSpeakerTunings;
        private BandpassContainer _parent;
        private IBandpass _bandpass;
        private readonly IEventAggregator _eventAggregator;
        private bool _isMultiSelectOn;
        private int _index;
        private double _impedance;
        private bool _hasMeasuredImpedance;

        private bool _isSelected;

        private StateVariable _muteSv;
        private StateVariable _inputClipSv;
        private StateVariable _outputClipSv;
        private StateVariable _impedanceSV;
        private Dictionary<StateVariable, int> _linkedImpedanceSVs;

        private enDeviceState _associatedState;

        public event EventHandler SelectionChanged;
        public event EventHandler MutingChanged;

        #endregion  
      
        public BandpassControlViewModel(BandpassContainer parent, IBandpass bandpass, ICircuit circuit, double controlWidth,
            double controlHeight, IStateMachine stateMachine, IEventAggregator eventAggregator, ISetSpeakerTuningsViewModel setSpeakerTuningsVM)
        {
            GuardClause.Confirm("Bandpass Control View Model constructor",parent,circuit,stateMachine,eventAggregator,setSpeakerTuningsVM);
            _parent = parent;
            _bandpass = bandpass;

            _stateMachine = stateMachine;
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Offline_Design);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Device_Setup);
            _stateMachine.Subscribe(this, PMMainWorkflow.Show_Definition);
            _stateMachine.Subscribe(this, PMModeFunctions.TestMode);

            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _setSpeakerTunings = setSpeakerTuningsVM;

            Circuit = circuit;
            ControlWidth = controlWidth;
            ControlHeight = controlHeight;
            _index = parent.NumberOfBandpasses;
            IsDragging = false;
            FontSize = 72;
            ImpedanceFontSize = 72;
            PolarityButtonSize = controlWidth >= 300 ? 100 : 50;
            PolarityButtonWithMarginSize = PolarityButtonSize + 8;

            Control = new BandpassControlView(this);

            if (_bandpass != null)
            {
                var channelData = Bandpass.AssociatedBandpass as IChannelData;
                SubscribeStateVariableEvents(channelData);
                _bandpass.BandpassSelectionChanged += BandpassSelectionChanged;
                _bandpass.BandpassMutingChanged += BandpassMutingChanged;

                if (Bandpass is SpeakerBandpass)
                {
                    _bandpass.BandpassPolarityChanged += Bandpass_PolarityChanged;
                }
            }
        }
        public void Dispose()
        {
            UnsubscribeStateVariableEvents();
            if (_bandpass != null)
            {
                _bandpass.BandpassSelectionChanged -= BandpassSelectionChanged;
                _bandpass.BandpassMutingChanged -= BandpassMutingChanged;

                if (Bandpass is SpeakerBandpass)
                {
                    _bandpass.BandpassPolarityChanged -= Bandpass_PolarityChanged;
                }
            }
        }
        public void AssignImpedenceSV(StateVariable sv)
        {
            // Only the first state variable passed in is kept and subscribed. Later calls with a
            // different one are ignored apart from refreshing Impedance from the stored one.
            if (_impedanceSV == null)
            {
                _impedanceSV = sv;
                sv.SvChanged += Impedance_SvChanged;
            }

            // The Impedance setter ignores the value unless the mode is Grouped_View or
            // Independent_View, so outside those modes this line has no effect.
            Impedance = _impedanceSV.UnitValue;
        }
        public void Handle(IModeChangedMessage msg)
        {
            this.OnPropertyChanged(p => p.MutingVisibility);
            this.OnPropertyChanged(p => p.ShouldDisplayImpedance);
        }
        public void RegisterLinkedImpedanceSVForUpdate(StateVariable linkedSV, int channelNumber)
        {
            // The check matches the exact key and channel pair, but the Add throws if the same
            // state variable is already there under a different channel number.
            if (!_linkedImpedanceSVs.Contains(new KeyValuePair<StateVariable, int>(linkedSV, channelNumber)))
            {
                _linkedImpedanceSVs.Add(linkedSV, channelNumber);
                linkedSV.SvChanged += linkedSV_SvChanged;
            }
            // The value is rounded to one decimal place before display, so 7.96 shows as 8.0.
            var displayValue = Math.Round(linkedSV.UnitValue, 1);
            _parent.UpdateImpedance(Bandpass, true, displayValue);
        }
        public void SetSVChangedFromModeChange(bool inTestMode)
        {
            // In test mode the handlers are attached again and the current values are pushed at
            // once, so the display does not wait for the next change.
            if (inTestMode)
            {
                if (_impedanceSV != null)
                {
                    // This adds the handler with no check. Calling this twice with true attaches
                    // it twice and each change is then handled twice.
                    _impedanceSV.SvChanged += new SvChangeHandler(Impedance_SvChanged);
                    Impedance = _impedanceSV.UnitValue;
                }

                if (_linkedImpedanceSVs != null)
                {
                    foreach (var pair in _linkedImpedanceSVs)
                    {
                        StateVariable sv = pair.Key;
                        sv.SvChanged += linkedSV_SvChanged;
                        _parent.UpdateImpedance(Bandpass, true, Math.Round(sv.UnitValue, 1));
                    }
                }
            }
            else
            {
                // Leaving test mode detaches the handlers but keeps the state variables, so a
                // later return to test mode can attach them again.
                if(_impedanceSV != null)
                {
                    _impedanceSV.SvChanged -= Impedance_SvChanged;
                }

                if(_linkedImpedanceSVs != null)
                {
                    foreach(var pair in _linkedImpedanceSVs)
                    {
                        pair.Key.SvChanged -= linkedSV_SvChanged;
                    }
                }
            } 
        }
        private void linkedSV_SvChanged(object sender, StateVariable sv, eSvChangeType type)
        {
            if (type == eSvChangeType.Unit)
            {
                //if we got here we have speakers linked to an amp channel
                _parent.UpdateImpedance(Bandpass, true, Math.Round(sv.UnitValue,1));
            }
        }
        private void Impedance_SvChanged(object sender, StateVariable sv, eSvChangeType type)
        {
            // The value goes through the Impedance setter, so the mode check and the container
            // update run here as well.
            double changedValue = sv.UnitValue;
            Impedance = changedValue;
        }
        private void Mute_SvChanged(object sender, StateVariable sv, eSvChangeType type)
        {
            // Changes raised with this view model as sender are skipped, so writes made here do
            // not loop back; only Unit changes are handled.
            if (sender != this && type == eSvChangeType.Unit)
            {
                // A raw value of exactly 1 means muted; any other value reads as unmuted. The
                // IsMuted setter only acts when the value differs, so echoes of our own writes
                // stop here.
                bool changedSVState = ((byte)sv.Value == 1) ? true : false;
                if (IsMuted != changedSVState)
                {
                    IsMuted = changedSVState;
                }
            }
        }
        private void Clip_SvChanged(object sender, StateVariable sv, eSvChangeType type)
        {
            // Only a repaint is requested; the clip state is read again from the state variables
            // when BandpassBrush is evaluated.
            if (sender != this && type == eSvChangeType.Unit)
            {
                OnPropertyChanged("BandpassBrush");
            }
        }
        public void PreviewMouseMoveHandler(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // A drag can only start in Conceptual_Design, after a mouse-down in the same mode has
            // set the start point and _dragStarted.
            if (_stateMachine.IsInMode(PMOfflineDesign.Conceptual_Design) && !IsDragging && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                var source = sender as System.Windows.UIElement;
                if (source != null)
                {
                    Point currentLocation = e.GetPosition(source);
                    var dif = _startpoint - currentLocation;
                    // A drag starts only after the pointer moves more than 5 device-independent
                    // pixels from the press point, so a plain tap still counts as a click.
                    if (_dragStarted && dif.Length > 5)
                    {
                        StartDrag(e);
                        // The flag is cleared only after StartDrag returns, because DoDragDrop
                        // blocks until the drop ends. Without this the next move would start a
                        // second drag.
                        _dragStarted = false;
                    }
                }
            }
        }
        public void PreviewDragOverHandler(DragEventArgs e)
        {
            List<object> channelData = e.Data.GetData(typeof(List<object>)) as List<object>;
            bool isDeviceSummingBus = channelData != null && channelData.Count > 0 && channelData.All(d => (d as IDeviceChannelData) != null);
            bool isAudioManagerService = channelData != null && channelData.Count > 0 && channelData.All(d => (d as AMDeviceSignalData) != null);

            // Only these three mapping formats, or a list made only of device channel data or only
            // of signal data, make this band the drop target. Anything else is shown as a move and
            // ignored.
            if (!e.Data.GetDataPresent("OutputChannelMapping")
                && !e.Data.GetDataPresent("DeviceOutputChannelMapping")
                && !e.Data.GetDataPresent("BandpassMapping")
                && !isDeviceSummingBus
                && !isAudioManagerService)
            {
                e.Effects = DragDropEffects.Move;
                return;
            }
            // The hovered band becomes the selected index in the container, which marks where the
            // drop will land.
            Container.SelectedIndex = Index;
        }

        public void PreviewMouseUpHandler(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var source = sender as System.Windows.UIElement;
            // Any release that is not part of a drag counts as a click, whatever the mode. This is
            // the only path that calls OnClick.
            if (!IsDragging)
            {
                OnClick();
                if (source != null)
                {
                    source.ReleaseMouseCapture();
                }
                return;
            }

            if (_stateMachine.IsInMode(PMOfflineDesign.Conceptual_Design))
            {
                if (!IsDragging && e.LeftButton != System.Windows.Input.MouseButtonState.Pressed && source != null)
                {
                    source.ReleaseMouseCapture();
                    IsDragging = false;
                }
            }
        }

        public void PreviewMouseDownHandler(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var source = sender as System.Windows.UIElement;
            if (_stateMachine.IsInMode(PMOfflineDesign.Conceptual_Design) && !IsDragging
                && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && source != null)
            {
                // The press point is stored so PreviewMouseMoveHandler can measure drag distance
                // from it.
                _startpoint = e.GetPosition(source);
                _dragStarted = true;
                // The mouse is captured so move events still reach this control when the pointer
                // leaves it during the drag threshold.
                source.CaptureMouse();
            }
        }

        /// <summary>
        /// We don't want to exercise the on click function if we are clicking on the polarity toggle button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PolarityClick(object sender, RoutedEventArgs e)
        {
            // Marking the event handled keeps the polarity toggle from also counting as a click on
            // the band.
            e.Handled = true;
        }

        public void OnClick()
        {
            // A click ends the press, so a later move cannot start a drag from its press point.
            _dragStarted = false;

            // The polarity button is also found by name under the pointer, because the release
            // handler calls OnClick and does not see PolarityClick.
            var curButton = System.Windows.Input.Mouse.DirectlyOver as ToggleButton;
            if (curButton != null && curButton.Name == "PolarityButton")
            {
                return;
            }

            // Edit_Groups is tested first, so it wins over any view mode that is active at the
            // same time.
            if (_stateMachine.IsInMode(PMOnlineControl.Edit_Groups))
            {
                HandleEditGroupsSelectionChange();
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.Grouped_View) && !_stateMachine.IsInMode(PMModeFunctions.SignalGeneration))
            {
                // Grouped view only toggles mute, without selecting. It returns early so the
                // mediator below is not told about a selection change.
                OnClickToggleMuting();
                return;
            }
            else if (_stateMachine.IsInMode(PMOnlineControl.Independent_View)
                || _stateMachine.IsInMode(PMMainWorkflow.Show_Definition)
                || _stateMachine.IsInMode(PMOnlineControl.Design_View))
            {
                ToggleMuteAndSelect();
            }
            // Both the edit-groups and independent/show/design paths, and any unmatched mode, end
            // by telling the mediator that the selection may have changed.
            MuteMediator.Instance.BandpassSelectionChanged();
        }

        public IBandpass Bandpass
        {
            get { return _bandpass; }
            set { _bandpass = value; }
        }

        public ICircuit Circuit { get; set; }

        /// <summary>
        /// Get/set the Container
        /// </summary>
        public BandpassContainer Container
        {
            get { return _parent; }
            set { _parent = value; }
        }


        /// <summary>
        /// Get/set the <see cref="BindableFontSize"/>.
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// Get/set the content (label) text.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Get/set the <see cref="BandpassControlView"/>.
        /// </summary>
        public BandpassControlView Control { get; set; }

        /// <summary>
        /// Get/set the control height.
        /// </summary>
        public double ControlHeight { get; set; }

        /// <summary>
        /// Get/set the control width.
        /// </summary>
        public double ControlWidth { get; set; }

        /// <summary>
        /// Get/set the index number of the control.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// We need to track whether we are dragging the bandpass in the abstract view.
        /// </summary>
        public bool IsDragging { get; set; }

        /// <summary>
        /// Gets/sets the output muting state.
        /// </summary>
        public bool IsMuted
        {
            get { return Bandpass != null ? Bandpass.IsMuted : false; }
            set
            {
                // Muting changes only when the mediator is used for muting and the circuit has an
                // associated bandpass. Otherwise the set is ignored without notice.
                if (Bandpass != null && Bandpass.IsMuted != value && MuteMediator.Instance.IsUsedForMuting && Circuit.HasAssociatedBandpass)
                {
                    Bandpass.IsMuted = value;

                    // The mediator is told first, then local listeners, and the brushes are
                    // refreshed last, so they show the new state.
                    MuteMediator.Instance.MutingChange();

                    if (MutingChanged != null) MutingChanged(this, new System.EventArgs());

                    UpdateBrushes();
                }
            }
        }

        public void Select()
        {
            IsSelected = true;
        }

        public void Unselect()
        {
            IsSelected = false;
        }

        public bool IsElementAtOffsetSelected(Point pointOffset)
        {
            return IsSelected;
        }

        /// <summary>
        /// A bandpass has no nested elements to select.
        /// </summary>
        public UIElement GetDesiredSelection(Point point)
        {
            return null;
        }

        /// <summary>
        /// Gets/sets selected indicator, can be overridden on derived classes.
        /// </summary>

        public bool IsSelected
        {
            // With no bandpass the local field is used. With a bandpass the model is the source
            // and the field is only a copy.
            get { return Bandpass == null ? _isSelected : Bandpass.IsSelected; }
            set
            {
                if (Bandpass != null)
                {
                    if (Bandpass.IsSelected != value)
                    {
                        if (Bandpass != null)
                        {
                            if (value)
                                Bandpass.Select();
                            else
                                Bandpass.Unselect();
                        }
                        _isSelected = value; // using a member field instead of the Visual's property, IsSelected, here, to prevent the VisualChanged event from firing.  The _isSelected value must stay synchronized with the visual state.

                        if (SelectionChanged != null)
                        {
                            SelectionChanged(this, new EventArgs());
                        }

                        // The selection change is also published on the event aggregator so other
                        // views can react. It is raised only on a real change.
                        _eventAggregator.Publish(new PMBandpassSelectionChangeEvent() { Bandpass = Bandpass }, null);

                        UpdateBrushes();
                    }
                }
                else
                {

                    _isSelected = value;
                }
            }
        }

        public bool IsPassive
        {
            get 
            {
                // If Rack Bandpass or PoweredSpeaker
                return !(Bandpass is RackBandpass || Bandpass is PoweredSpeakerBandpass);
            }
        }
      
        public bool IsReadOnly
        {
            get { return _parent.IsReadOnly; }
        }

        /// <summary>
        /// Gets/sets clipping status.
        /// </summary>
        private bool IsStateVariableClipping
        {
            get
            {
                // Either the input clip or the output clip state variable being non-zero counts as
                // clipping. A missing variable counts as not clipping.
                var result = (_outputClipSv != null && (byte)_outputClipSv.Value != 0)
                             || (_inputClipSv != null && (byte)_inputClipSv.Value != 0);
                return result;
            }
        }

        /// <summary>
        /// Get the brush that borders this control.
        /// </summary>
        public Brush BandpassBrush
        {
            get
            {
                // The order sets priority: selection, then clipping while meters are shown, then
                // read-only, then association. Clipping is not shown on a selected band that can
                // be edited.
                if (IsSelected && !IsReadOnly)
                {
                    return SelectedBrush;
                }
                // A selected read-only band with meters hidden is drawn like an unselected one.
                // With meters shown it falls through to the clip check.
                if (IsSelected && IsReadOnly && !_parent.IsMetersShown)
                {
                    return DefaultBrush;
                }
                if (_parent.IsMetersShown && IsStateVariableClipping)
                {
                    return FaultBrush;
                }
                if (IsReadOnly)
                {
                    return Brushes.Transparent;
                }
                if (Circuit.HasAssociation(Bandpass))
                {
                    return AssociatedBrush;
                }
                return DefaultBrush;
            }
        }

        /// <summary>
        /// Gets the brush for the meter border.
        /// </summary>
        public Brush MeterBorderBrush
        {
            get
            {
                if (IsSelected)
                {
                    return SelectedMutingBrush;
                }
                return Brushes.Transparent;
            }
        }

        /// <summary>
        /// Get the brush that borders the muting control in this control.
        /// </summary>
        public Brush MutingBorderBrush
        {
            get
            {
                if (IsSelected && !IsReadOnly)
                {
                    return SelectedMutingBrush;
                }
                return MutingFill;
            }
        }

        /// <summary>
        /// Get the brush that fills the muting control in this control.
        /// </summary>
        public Brush MutingFill
        {
            get
            {
                if (Bandpass != null)
                {
                    if (!Bandpass.IsMuted)
                    {
                        return UnmutedBrush;
                    }
                    return MutedBrush;
                }
                // With no bandpass the fill shows as muted.
                return MutedBrush;
            }
        }

        public Transform ApplyInverseTransform
        {
            get { return _parent.ApplyInverseTransform; }
        }        


        public enDeviceState AssociatedDeviceState
        {
            get
            {
                return _associatedState;
            }
            set
            {
                _associatedState = value;
                // A device state change repaints the brushes so the band reflects the new state.
                UpdateBrushes();
            }
        }


        public double Impedance
        {
            get
            {
                return _impedance;
            }
            set
            {
                // Impedance is taken only in Grouped_View or Independent_View. In any other mode
                // the value is dropped and HasMeasuredImpedance is not set.
                if (_stateMachine.IsInMode(PMOnlineControl.Grouped_View) || _stateMachine.IsInMode(PMRunShow.Independent_View))
                {
                    _impedance = value;

                    // Update the bandpass model in the container. 
                    // Update the impedance numbers on the Amp Filter canvas, group and independent view canvases because all must have consistent information.
                    // Also do the same thing for the linked speaker channel values
                    _parent.UpdateImpedance(Bandpass, false, ImpedanceTruncated);

                    HasMeasuredImpedance = true;

                    OnPropertyChanged("Impedance");
                    OnPropertyChanged("ImpedanceTruncated");
                }
            }
        }
        public bool HasMeasuredImpedance
        {
            get { return _hasMeasuredImpedance; }
            set
            {
                if (value != _hasMeasuredImpedance)
                {
                    _hasMeasuredImpedance = value;
                    this.OnPropertyChanged(pcn => pcn.ShouldDisplayImpedance);
                }
            }
        }
        public double ImpedanceFontSize { get; set; }
        public double ImpedanceTruncated
        {
            get
            {
                return Math.Round(_impedance, 1);
            }
        }
        public bool ShouldDisplayImpedance
        {
            get
            {
                // The reading is shown only for speaker bands in grouped view, and only after a
                // value has been taken.
                return HasMeasuredImpedance && _stateMachine.IsInMode(PMOnlineControl.Grouped_View) && Bandpass is SpeakerBandpass;
            }
        }

        /// <summary>
        /// Specifies whether muting control is visible in its container.
        /// </summary>
        public bool MutingVisibility
        {
            get
            {
                // dont display control when metering is on
                if (_parent != null && _parent.IsMetersShown) { return false; }

                 // if we are in editing groups mode we should not display muting visibility for speakers or sources.
                if (_stateMachine.IsInMode(PMOnlineControl.Edit_Groups)
                    || _stateMachine.IsInMode(PMOnlineControl.Scrolling)
                    || _stateMachine.IsInMode(PMPreShowWorkflow.Device_Setup))
                {
                    return false;
                }

                //don't display if the bandpass is not assoicated (ie Mute A, Mute B)
                if (!Circuit.HasAssociation(Bandpass))
                {
                    return false;
                }
                // If rack, display in grouped view, or in run show when no warning box is open
                if (Bandpass is RackBandpass)
                {
                    // A rack band shows its mute control in these modes even when the mediator is
                    // not used for muting. In other modes it falls through to the mediator check.
                    if ( _stateMachine.IsInMode(PMOnlineControl.Grouped_View) || IsMutingVisibilityAllowedForRunShow())
                    {
                        return true;
                    }                   
                }

                //Don't display when Mute Protection state machine is Disabled (cannot toggle mute states).
                return MuteMediator.Instance.IsUsedForMuting;              
            }
        }

        /// <summary>
        /// Sets the number of pixels that the polarity button should be.
        /// Used for databinding.
        /// </summary>
        public int PolarityButtonSize { get; set; }
        public int PolarityButtonWithMarginSize { get; set; }

        /// <summary>
        /// Only subwoofer speaker bandpasses allow editing the polarity, and only in certain views.
        /// </summary>
        public bool CanModifyPolarity
        {
            get
            {
                // In grouped view, polarity can be edited only when the circuit type shown is not
                // Embedded_PA.
                bool hasConnection = _stateMachine.IsInMode(PMOnlineControl.Grouped_View) && _setSpeakerTunings.SpeakerCircuitTypeShown != CircuitIndications.Embedded_PA;
                bool inAllowedSVMode = hasConnection || _stateMachine.IsInMode(PMOnlineControl.Independent_View) || _stateMachine.IsInMode(PMOnlineControl.Design_View);
                // Polarity can be edited only on subwoofer speaker bands, and only in grouped,
                // independent or design view.
                return Bandpass is SpeakerBandpass && inAllowedSVMode && Bandpass.Type.IsSub();
            }
        }

        /// <summary>
        /// Gets and sets the state of the polarity.
        /// </summary>
        public bool IsPolarityInverted
        {
            get
            {
                var spk = Bandpass as SpeakerBandpass;
                if (spk != null)
                {
                    return spk.IsPolarityInverted;
                }

                return false;
            }
            set
            {
                var spk = Bandpass as SpeakerBandpass;
                if (spk != null && spk.IsPolarityInverted != value)
                {
                    spk.IsPolarityInverted = value;

                    //Also set the polarity of the aliased speakers.
                    var aliasedBandpasses = GetAliasedBandpasses(Bandpass);
                    foreach (var b in aliasedBandpasses)
                    {
                        var aliasedSp = (SpeakerBandpass)b;
                        aliasedSp.IsPolarityInverted = value;
                    }

                    //Now get the circuit versions of these aliased bandpasses and set them as well.
                    var pmArrayModel = Bandpass.ParentContainer as PMArrayModel;
                    if (pmArrayModel != null && pmArrayModel.IsMirrored)
                    {
                        var location = pmArrayModel.FindCircuitLocation(Bandpass.CircuitId);
                        if (location != null)
                        {
                            // A mirrored array flips the row within its column. With 4 rows, row 0
                            // maps to row 3 and row 1 maps to row 2.
                            var mirroredPoint = new System.Drawing.Point(location.Value.X, pmArrayModel.GetRowCount(location.Value.X) - location.Value.Y - 1);
                            ICircuit c = pmArrayModel.Circuits[mirroredPoint.X][mirroredPoint.Y];
                            if (c != null)
                            {
                                // Only the first bandpass of the mirrored circuit is set.
                                var mirroredBP = c.Bandpasses[0] as SpeakerBandpass;
                                if (mirroredBP != null)
                                {
                                    mirroredBP.IsPolarityInverted = value;
                                }
                            }
                        }
                    }

                    var pspk = Bandpass as PoweredSpeakerBandpass;

                    // For PoweredSpeakers, the polarity applies to the source device (amp).
                    // Set the polarity of all the source daisychained PoweredSpeakers and their linked channels.
                    if (pspk != null && pspk.HasLinkedChannels)
                    {
                        IChannelData srcDevice = pspk;

                        IDoSignalGeneration speakerChannelCollection =
                            NodeCollectionManager.Instance.GetNodeByKey(srcDevice.DeviceKey) as IDoSignalGeneration;
                        if (speakerChannelCollection != null)
                        {
                            foreach (var linkedchan in pspk.LinkedChannels)
                            {
                                StateVariable svPolarity = speakerChannelCollection.GetPolarity(linkedchan);
                                if (svPolarity != null)
                                {
                                    // The write is sent with this view model as sender. Polarity 1
                                    // means inverted and 0 means normal.
                                    svPolarity.SetValue(this, value ? 1 : 0);
                                }
                            }
                        }
                    }
                    // The notification is raised only after every linked copy has been updated.
                    this.OnPropertyChanged(pcn => pcn.IsPolarityInverted);
                }
            }
        }

        /// <summary>
        /// Get a tool tip to apear for the 'Device Locked' fault.
        /// </summary>
        public string DeviceStateToolTip
        {
            get
            {
                //try to get a tool tip string
                var toolTip = new List<string>();
                if (_associatedState != enDeviceState.StandAlone)
                {
                    // The bandpass is looked up by _index, the number of bands the container had
                    // at construction. If no node has that address, dev is null and the next line
                    // throws.
                    ushort deviceK = (ushort)Circuit.GetBandpass(_index).AssociatedBandpass.CircuitId;
                    Node dev = NodeCollectionManager.Instance.GetNodeByAddress(deviceK);
                    if (dev.CurrentDeviceState != enDeviceState.StandAlone)
                    {
                        string deviceState = string.Format("Device {0} is {1}.", deviceK, dev.CurrentDeviceState);
                        // The list holds at most one entry here, so the duplicate and separator
                        // checks only matter if more sources are added.
                        if (!toolTip.Contains(deviceState))
                        {
                            if (toolTip.Count > 0)
                            {
                                toolTip.Add(Environment.NewLine);
                            }
                            toolTip.Add(deviceState);
                        }
                    }
                }

                if (toolTip.Count > 0)
                {
                    return String.Concat(toolTip.ToArray());
                }

                // Null means no tooltip is shown, which is also the case for StandAlone devices.
                return null;
            }
        }

        /// <summary>
        /// This gets a value indicating how small we should be displaying the bandpass text
        /// because we want to display the powered speaker serial numbers without clipping them.
        /// </summary>
        public double ScaleBandpassText
        {
            get
            {
                if (Bandpass == null)
                    return 1;

                int bpStrLength = Bandpass.ToString().Length;
                int numBps = Circuit.Bandpasses.Count();
                if (Bandpass is RackBandpass)
                {
                    // Rack labels are scaled only when the circuit has four bands. For example, a
                    // label of 6 or more characters is drawn at half size.
                    if (numBps == 4)
                    {
                        if (bpStrLength > 5)
                        {
                            return 0.5;
                        }
                        if (bpStrLength <= 3)
                        {
                            return 0.8;
                        }
                        return 0.6;
                    }
                }
                else if (Bandpass is SpeakerBandpass)
                {
                    // A subwoofer label keeps full size unless its container is a generic speaker
                    // fill.
                    bool displayLabel = !Bandpass.IsSubwooferType;
                    // A subwoofer bandpass label is only scaled when it belongs to a generic speaker.
                    if (!displayLabel)
                    {
                        DistributedFill arrayNode = Bandpass.ParentContainer as DistributedFill;
                        if (arrayNode != null && arrayNode.ProductName.IsGenericSpeaker())
                        {
                            displayLabel = true;
                        }
                    }
                    if (displayLabel)
                    {
                        // More than 5 characters gives 0.6, exactly 5 gives 0.8, and 4 or fewer
                        // keep full size.
                        if (bpStrLength > 5)
                        {
                            return 0.6;
                        }
                        else if (bpStrLength > 4)
                        {
                            return 0.8;
                        }
                    }
                }
                return 1;
            }
        }
        /// <summary>
        /// This is used to hide what group the bandpass is associated to when in wired mode for Inline Processing
        /// </summary>
        public bool ShowBandpassLabel
        {
            get;
            private set;
        }
        public void StartDrag(System.Windows.Input.MouseEventArgs e)
        {
            // Powered speaker bands cannot be dragged to remap outputs.
            if (Bandpass is TELTANEX.VALRIBEX.Storage.PoweredSpeakerBandpass)
            {
                return;
            }
            IsDragging = true;

            // Obtain List of the Bandpasses that we are dragging.
            List<IBandpass> bandpasses = new List<IBandpass> { Bandpass };
            var dataObject = new DataObject("BandpassMapping", bandpasses);
            //light up the bandpass so user can see what is being dragged
            Bandpass.Select();

            // DoDragDrop blocks until the drop ends, so IsDragging stays true for the whole drag.
            DragDrop.DoDragDrop(e.OriginalSource as System.Windows.DependencyObject, dataObject, DragDropEffects.Move | DragDropEffects.Link);            

            IsDragging = false;
        }

        /// <summary>
        /// This method gets called when the bandpass selection changes
        /// </summary>
        /// <param name="bandpass">The bandpass that has its selection changed</param>
        private void BandpassSelectionChanged(IBandpass bandpass)
        {
            SpeakerBandpass speakerBandpass = bandpass as SpeakerBandpass;
            if (speakerBandpass != null)
            {
                HandleEditGroupsSelectionChange();
            }
            UpdateBrushes();
        }

        /// <summary>
        /// This method gets called when the bandpass muting changes
        /// </summary>
        /// <param name="bandpass">The bandpass that has its muting changed.</param>
        private void BandpassMutingChanged(IBandpass bandpass)
        {
            UpdateBrushes();
        }

        /// <summary>
        /// This updates the Bandpass Border brushes for the bandpass.
        /// </summary>
        public void UpdateBrushes()
        {
            this.OnPropertyChanged(p => p.BandpassBrush);
            this.OnPropertyChanged(p => p.MutingFill);
            this.OnPropertyChanged(p => p.MutingBorderBrush);
            this.OnPropertyChanged(p => p.MeterBorderBrush);
            this.OnPropertyChanged(p => p.MutingVisibility);
        }

        /// <summary>
        /// If the underlying model polarity has changed on the model, you have to have to call this method
        /// to adjust the polarity of this control.
        /// </summary>
        /// <param name="bp"></param>
        private void Bandpass_PolarityChanged(IBandpass bp)
        {
            // Ensure that the underlying view is in sync with the bandpass polarity.
            this.OnPropertyChanged(p => p.IsPolarityInverted);
        }

        /// <summary>
        /// We subscribe to the SV events associated with the bandpass.
        /// </summary>
        /// <param name="c"></param>
        private void SubscribeStateVariableEvents(IChannelData c)
        {
            if (c != null)
            {
                // Old handlers are removed first so calling this again does not leave two
                // subscriptions on the same variables.
                UnsubscribeStateVariableEvents();

                var node = NodeCollectionManager.Instance.GetNodeByKey(c.DeviceKey) as Node;
                if (node != null)
                {
                    _muteSv = PMAmplifierSVTableBasic.GetMonitorParameter(node, c.ChannelNumber, PMMonitorParameterType.Mute);
                    if (_muteSv != null)
                    {
                        _muteSv.SvChanged += Mute_SvChanged;
                        // The current mute state is read once at subscription so the display does
                        // not wait for the first change event.
                        IsMuted = ((byte)_muteSv.Value == 1) ? true : false;
                    }

                    _outputClipSv = PMAmplifierSVTableBasic.GetMonitorParameter(node, c.ChannelNumber, PMMonitorParameterType.OutputClip);
                    if (_outputClipSv != null)
                    {
                        _outputClipSv.SvChanged += Clip_SvChanged;
                    }

                    _inputClipSv = PMAmplifierSVTableBasic.GetMonitorParameter(node, c.ChannelNumber, PMMonitorParameterType.InputClip);
                    if (_inputClipSv != null)
                    {
                        _inputClipSv.SvChanged += Clip_SvChanged;
                    }

                    var spk = Bandpass as SpeakerBandpass;
                    if (spk != null)
                    {
                        spk.SubscribeStateVariableEvents(c);
                    }
                }
                // The linked impedance map exists only after a subscription attempt with channel
                // data. RegisterLinkedImpedanceSVForUpdate needs it, so calling that earlier
                // throws.
                _linkedImpedanceSVs = new Dictionary<StateVariable, int>();
            }
        }

        /// <summary>
        /// Unsubscribe from all SV events.
        /// </summary>
        private void UnsubscribeStateVariableEvents()
        {
            if (_muteSv != null)
            {
                _muteSv.SvChanged -= Mute_SvChanged;
            }
            if (_outputClipSv != null)
            {
                _outputClipSv.SvChanged -= Clip_SvChanged;
            }

            if (_inputClipSv != null)
            {
                _inputClipSv.SvChanged -= Clip_SvChanged;
            }

            if (_impedanceSV != null)
            {
                _impedanceSV.SvChanged -= Impedance_SvChanged;
            }

            if (_linkedImpedanceSVs != null)
            {
                foreach (var sv in _linkedImpedanceSVs.Keys)
                {
                    sv.SvChanged -= linkedSV_SvChanged;
                }
            }
            // The map is cleared, but _impedanceSV is kept. A later AssignImpedenceSV will not
            // subscribe it again, because the field is still set.
            _linkedImpedanceSVs = new Dictionary<StateVariable, int>();
        }
        /// <summary>
        /// Get indication state directly from instances of the SV events.
        /// </summary>
        public void GetIndicationDirectlyFromSVs()
        {
            var c = Bandpass as IChannelData;
            // This uses the bandpass itself as channel data, unlike the constructor, which uses
            // AssociatedBandpass.
            SubscribeStateVariableEvents(c);
        }

        private void HandleEditGroupsSelectionChange()
        {
            if (Bandpass is SpeakerBandpass)
            {
                _stateMachine.IsInMode(PMOnlineControl.Edit_Groups);
            }
        }

        /// <summary>
        /// This method is used to toggle the selection/muting state of the bandpass
        /// when they are in Grouped Processing Mode, Debug Mode, and Programming show mode
        /// </summary>
        private void ToggleMuteAndSelect()
        {
            OnClickToggleMuting();
            // Other bands are cleared before this one is selected, so only this band stays
            // selected.
            Container.UnselectBandpasses();
            IsSelected = true;
        }

        /// <summary>
        /// Handles the toggle of the muting for a bandpass
        /// </summary>
        private void OnClickToggleMuting()
        {
            // Mute protection, or a mediator that is not used for muting, blocks every toggle from
            // a click.
            if (MuteMediator.Instance.IsMuteProtectionEnabled || !MuteMediator.Instance.IsUsedForMuting)
            {
                return;
            }
            // In solo mode, tapping a muted band first mutes every band. The toggle below then
            // unmutes just this one.
            if (MuteMediator.Instance.IsSoloSelection && IsMuted)
            {
                MuteMediator.Instance.MuteAllBandpasses();
            }

            IsMuted = !IsMuted;
            UpdateBrushes();
        }

        /// <summary>
        /// Get all the aliased bandpasses for this bandpass.
        /// </summary>
        /// <param name="bp"></param>
        /// <returns></returns>
        public static List<IBandpass> GetAliasedBandpasses(IBandpass bp)
        {
            var aliasedBandpasses = new List<IBandpass>();
            CircuitableGriddedNodeCollection array = bp.ParentContainer as CircuitableGriddedNodeCollection;
            if (array == null)
            {
                return aliasedBandpasses;
            }

            // Get all the bandpasses from all the arrays that are aliased.
            foreach (CircuitableGriddedNodeCollection aliasedArray in array.AliasedArrays)
            {
                IHaveICircuits c = aliasedArray;
                List<ICircuit> circuits = c.GetCircuits();
                if (circuits != null && circuits.Any())
                {
                    // Find returns null when an aliased array has no circuit with this id, and the
                    // Bandpasses access then throws.
                    var aliasedEquivalentBandpassSet = circuits.Find(circuit => circuit.Id == bp.CircuitId).Bandpasses.Where(b => b.Index == bp.Index);
                    var aliasedEquivalentBandpassArray = aliasedEquivalentBandpassSet as IList<IBandpass> ?? aliasedEquivalentBandpassSet.ToList();
                    if (aliasedEquivalentBandpassArray.Any())
                    {
                        aliasedBandpasses.AddRange(aliasedEquivalentBandpassArray);
                    }
                }
            }
            return aliasedBandpasses;
        }

        /// <summary>
        /// We don't allow selection when we are in state variable manipulation mode (enable microphone).
        /// This blocks the Rectangle Selection.
        /// </summary>
        public bool IsSelectable
        {
            // Test mode blocks rectangle selection.
            get { return !_stateMachine.IsInMode(PMModeFunctions.TestMode);  }
        }

        public Rect RectangleBounds
        {
            get
            {
                var location = _bandpass.ParentContainer.LocationHint;
                return new Rect(location.X, _bandpass.ParentContainer.LocationHint.Y,
                    _bandpass.ParentContainer.ItemWidth, _bandpass.ParentContainer.ItemHeight);
            }
        }

        public int ExclusiveSelectionPriority
        {
            get { return 0; }
        }

        public bool IsVisible
        {
            get { return _bandpass != null && _bandpass.ParentContainer != null && _bandpass.ParentContainer.IsVisible; }
            set
            {
                if (_bandpass.ParentContainer.IsVisible == value)
                {
                    return;
                }
                _bandpass.ParentContainer.IsVisible = value;
            }
        }

        public int ZIndex
        {
            get { return _bandpass.ParentContainer.ZIndex; }
            set
            {
                if (_bandpass.ParentContainer.ZIndex == value)
                {
                    return;
                }
                _bandpass.ParentContainer.ZIndex = value;
            }
        }

        /// <summary>
        /// To determine group membership use the gallery selection.
        /// </summary>
        public bool MultiSelectIsOn
        {
            get
            {
                if (_stateMachine.IsInMode(PMOnlineControl.Edit_Groups))
                {
                    return _isMultiSelectOn;
                }

                // Otherwise the IHaveContainerSelection implementation merged with an aliased container will sufice.
                var anyMultiSelect = _bandpass.ParentContainer as IHaveContainerSelection;
                if (anyMultiSelect != null)
                {
                    // The container state is stored back into the field, so it also becomes the
                    // fallback value used in Edit_Groups mode.
                    return _isMultiSelectOn = anyMultiSelect.IsSelected;
                }

                return false; // No group selection is tracked.

            }
        }

        public void Handle(PMEnableBandpassMultiSelect message)
        {
            // The message value is used directly only in Edit_Groups. Outside that mode it is
            // overwritten on the next read.
            _isMultiSelectOn = message.enable;
        }

        /// <summary>
        /// Determines if the muting control shown on the BandpassControl should be visible.
        /// We don't want it visible when we are in the WarningBox of RunShow.
        /// </summary>
        private bool IsMutingVisibilityAllowedForRunShow()
        {
            return (_stateMachine.IsInMode(PMMainWorkflow.Show_Definition) && !_stateMachine.IsInMode(PMModeFunctions.WarningBoxOpen));
        }
    }
}
