using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;
using Components.ViewModels;
using Components.Views;
using TELTANEX.VALRIBEX.Controls;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Components
{
    /// <summary>
    /// View model for a bounded control that maps a device state variable onto a Minimum..Maximum
    /// range, with tick marks, custom tick labels and nudge commands. Positions are unit positions
    /// in the model's range; Minimum and Maximum as exposed are unit values converted through the
    /// primary state variable.
    /// </summary>
    public class QSubrangedViewModel : QMultiParameterViewModel, IQSubrangedViewModel
    {
        #region Member Variables

        // Maximum number of ticks allowed if the Simple Tick Placement constraint is inactive.
        protected const ushort MAXIMUM_TICKMARK_COUNT = 20;

        private readonly IQSubrangedModel _qSubrangedModel;

        private double _increment = 5.0;
        private PropertyChangedEventHandler _positionChanged;
        protected double _position;
        private BumpInterface _interfaceType;

        // For user definable tick labels
        private Tuple<string, CustomLabelPlacement>[] _userDefinedTickLabels;
        #endregion Member Variables

        public QSubrangedViewModel(IQSubrangedModel model)
            : base(model)
        {
            _qSubrangedModel = model;
            // Goes through the TickCount setter, so the stored count is clamped to
            // 2..MAXIMUM_TICKMARK_COUNT and the custom label array is allocated before any label
            // can be set.
            TickCount = _qSubrangedModel.TickCount;

            ApplyTickLabelUnits = true;

            // Both commands expect a NudgeButton as the command parameter; any other sender throws
            // on the cast in OnIncrease and OnDecrease.
            IncreaseCommand = new RelayCommand(OnIncrease);
            DecreaseCommand = new RelayCommand(OnDecrease);
        }

        #region Members to Override

        /// <summary>
        /// Gets or sets whether this control is permitted to change.
        /// </summary>
        public virtual bool IsEnabled { get; set; }

        public bool IsGainReduction { get; set; }
        /// <summary>
        /// Raised only after Position really changed and was clamped, whether the change came from
        /// the user or from storage.
        /// </summary>
        protected event PropertyChangedEventHandler PositionChanged
        {
            add { _positionChanged += value; }
            remove { _positionChanged -= value; }
        }

        /// <summary>
        /// When updating, updates all positions of child StateVariableItems. When updated, fires the PositionChanged event.
        /// NOTE: This is not limited by Min or Max.
        /// </summary>
        [Browsable(false)]
        public virtual double Position
        {
            get { return _position; }
            set
            {
                // See if there's actually a change, so we will not loop infinitely
                if (Math.Abs(_position - value) > 0.0000001)
                {
                    // Clamped to the model's Minimum..Maximum positions, e.g. with a range of 0..1
                    // a value of 1.3 is stored as 1.
                    _position = Math.Max(MinimumPosition, Math.Min(MaximumPosition, value));
                    OnPropertyChanged("Position");
                    // When the change came from storage, the state variables already hold the
                    // value, so writing them back is skipped to avoid re-firing notifications.
                    if (!_updateFromStorage && StateVariableItems != null && StateVariableItems.Count > 0)
                    {
                        // In the real world, Primary.SV could be null if the end always has no attached devices.
                        double newUnitValue = 0;

                        // The first item's variable converts the position into a unit value; if it
                        // or its variable is null, every item is written 0.
                        if (StateVariableItems[0] != null && StateVariableItems[0].SV != null)
                        {
                            StateVariableItems[0].SV.UnitPosition = _position;
                            newUnitValue = StateVariableItems[0].SV.UnitValue;
                        }

                        // Every attached variable receives the same unit value rather than its own
                        // position conversion, so linked variables with different ranges stay
                        // equal in units.
                        foreach (var svi in StateVariableItems)
                        {
                            if (svi != null && svi.SV != null)
                            {
                                svi.SV.UnitValue = newUnitValue;
                                svi.SV.FireChangeNotification(this, eSvChangeType.ValueChanged);
                            }                            
                        }
                    }

                    if (_positionChanged != null)
                    {
                        _positionChanged(this, new PropertyChangedEventArgs("Position"));
                    }
                }
            }
        }

        /// <summary>
        /// Get the minimum permissible position for this control. If needed, the derived class can constrain this further.
        /// </summary>
        [QViewModel.DependsUpon("Minimum")]
        [Browsable(false)]
        public double MinimumPosition
        {
            get { return _qSubrangedModel.Minimum; }
        }

        /// <summary>
        /// Get the maximum permissible position for this control. If needed, the derived class can constrain this further.
        /// </summary>
        [Browsable(false)]
        [QViewModel.DependsUpon("Maximum")]
        public double MaximumPosition
        {
            get { return _qSubrangedModel.Maximum; }
        }

        /// <summary>
        /// Gets and sets the saved state of <see cref="QSubrangedModel.Minimum"/> through unit conversion.
        /// This is not limited by <see cref="StateVariableMinUnitValue"/> and <see cref="StateVariableMaxUnitValue"/>.
        /// </summary>
        [Description("The minimum displayable value for the control.")]
        [Category("Subranged Control")]
        [DisplayName("Minimum")]
        public virtual double Minimum
        {
            // This must not be limited by Max and Min, intrinsically.
            get
            {
                // Without a primary variable there is no unit conversion, so the range falls back
                // to 0..1.
                if (Primary != null && Primary.SV != null)
                {
                    return Primary.SV.UnitPosToUnitVal(_qSubrangedModel.Minimum);
                }
                else
                {
                    // Division by zero is not desired
                    return 0;
                }
            }
            set
            {
                if (Primary != null && Primary.SV != null)
                {
                    // Ignored when there is no primary variable; the value is stored as a
                    // position, so it is re-read through the current unit conversion.
                    _qSubrangedModel.Minimum =  Primary.SV.UnitValToPos(value);
                    OnPropertyChanged("Minimum");
                }
            }
        }

        /// <summary>
        /// Gets and sets the saved state of <see cref="QSubrangedModel.Maximum"/> through unit conversion.
        /// This is not limited by <see cref="StateVariableMinUnitValue"/> and <see cref="StateVariableMaxUnitValue"/>.
        /// </summary>
        [Description("The maximum displayable value for the control.")]
        [DisplayName("Maximum")]
        [Category("Subranged Control")]
        public virtual double Maximum
        {
            // This must not be limited by Max and Min, intrinsically.
            get
            {
                if (Primary != null && Primary.SV != null)
                {
                    return Primary.SV.UnitPosToUnitVal(_qSubrangedModel.Maximum);
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                if (Primary != null && Primary.SV != null)
                {

                    _qSubrangedModel.Maximum = Primary.SV.UnitValToPos(value);
                    OnPropertyChanged("Maximum");
                }
            }
        }

        /// <summary>
        /// Gets and sets the current orientation of the control.
        /// </summary>
        [Description("The orientation of the control.")]
        [Category("Subranged Control")]
        [DisplayName("Orientation")]
        public virtual Orientation Orientation
        {
            get { return _qSubrangedModel.Orientation; }
            set
            {
                bool turned = _qSubrangedModel.Orientation != value;
                _qSubrangedModel.Orientation = value;
                OnPropertyChanged("Orientation");

                // Width and height are swapped so the control keeps its footprint when turned,
                // e.g. 40x200 becomes 200x40.
                if (turned)
                {
                    Size s = Size;
                    Size = new Size(s.Height, s.Width);
                }
            }
        }

        /// <summary>
        /// Get the combination of the rotation and orientation 
        /// that will protect the label from being upside down
        /// </summary>
        [QViewModel.DependsUpon("Orientation", "Rotation")]
        public double RotationPlusOrientation
        {
            get
            {
                // A horizontal control adds 90 degrees so its label reads the same way as on a
                // vertical one.
                return _rotation + (Orientation == Orientation.Horizontal ? 90 : 0);
            }
        }

        /// <summary>
        /// Gets and sets where ticks will be shown for the control.
        /// </summary>
        [Description("Ticks can be placed to the left and/or right on a vertical control, or to the top and/or bottom on a horizontal control.")]
        [Category("Subranged Control")]
        [DisplayName("Tick Placement")]
        public TickPlacementEnhanced TickPlacement
        {
            get { return _qSubrangedModel.TickPlacement; }
            set
            {
                _qSubrangedModel.TickPlacement = value;
                OnPropertyChanged("TickPlacement");
            }
        }

        public bool ApplyTickLabelUnits { get; set; }
        /// <summary>
        /// When updated, creates the <see cref="TickData"/> necessary 
        /// to draw the visual tick markers for this control.
        /// 
        /// <para>
        /// This is a convenience property to allow for settable tick 
        /// placement and for each tick to have slightly different labels.
        /// </para>
        /// </summary>
        [Browsable(false)]
        [QViewModel.DependsUpon("Size", "Orientation", "TickPlacement", "TickCount", "TickThickness", "TickLength", "Maximum", "Minimum", "LabelWidth", "LabelFontSize")]
        public ObservableCollection<TickData> Ticks
        {
            get
            {
                if (_qSubrangedModel.TickPlacement != TickPlacementEnhanced.None &&
                    Primary != null && Primary.SV != null)
                {
                    // Built fresh on each read, so every bound change listed in DependsUpon
                    // rebuilds the tick collection.
                    return TickHelper.MakeTicks(this);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// If <see cref="TickPlacement"/> is set to <see cref="TickPlacementEnhanced.None"/>, 
        /// then the ticks will not be shown.
        /// </summary>
        [QViewModel.DependsUpon("TickPlacement")]
        [Browsable(false)]
        public bool DisplayTicks
        {
            get { return _qSubrangedModel.TickPlacement != TickPlacementEnhanced.None; }
        }

        /// <summary>
        /// If <see cref="TickPlacement"/> is <see cref="TickPlacementEnhanced.None"/>, 
        /// then the property is unused and can be placed with default value.
        /// 
        /// Gets and sets how many tick marks will be shown on the ruler, 
        /// both on the left and right side of the range.
        ///
        /// This is limited between 2 and <see cref="MAXIMUM_TICKMARK_COUNT"/>.
        /// </summary>
        [Category("Subranged Control")]
        [Description("The number of ticks to display.")]
        [DisplayName("Tick Count")]
        public double TickCount
        {
            get { return _qSubrangedModel.TickCount; }
            set
            {
                // Values below 2 become 2 and values above the maximum become the maximum; others
                // are floored, e.g. 7.9 gives 7.
                if (value < 2)
                {
                    _qSubrangedModel.TickCount = 2;
                }
                else if (value > MAXIMUM_TICKMARK_COUNT)
                {
                    _qSubrangedModel.TickCount = MAXIMUM_TICKMARK_COUNT;
                }
                else
                {
                    _qSubrangedModel.TickCount = Convert.ToUInt16(Math.Floor(value));
                }

                // Re-allocating clears every custom label, so labels must be set after the count.
                _userDefinedTickLabels = new Tuple<string, CustomLabelPlacement>[Convert.ToInt32(_qSubrangedModel.TickCount)];
                OnPropertyChanged("TickCount");
            }
        }

        /// <summary>
        /// An index at or beyond the count is ignored silently; a negative index throws.
        /// </summary>
        public void SetCustomLabelForTick(int tickIndex, string label, CustomLabelPlacement labelPlacement)
        {
            if (_userDefinedTickLabels.Length > tickIndex)
            {
                _userDefinedTickLabels[tickIndex] = new Tuple<string, CustomLabelPlacement>(label, labelPlacement);
            }
        }

        public string GetCustomLabelForTick(int tickIndex)
        {
            if (_userDefinedTickLabels.Length > tickIndex &&
                _userDefinedTickLabels[tickIndex] != null)
            {
                return _userDefinedTickLabels[tickIndex].Item1;
            }
            
            return null;
        }

        public CustomLabelPlacement GetCustomLabelPlacementForTick(int tickIndex)
        {
            if (_userDefinedTickLabels.Length > tickIndex &&
                _userDefinedTickLabels[tickIndex] != null)
            {
                return _userDefinedTickLabels[tickIndex].Item2;
            }

            // Replace is the placement reported for ticks with no custom label.
            return CustomLabelPlacement.Replace;
        }

        /// <summary>
        /// If <see cref="TickPlacement"/> is <see cref="TickPlacementEnhanced.None"/>, 
        /// then the property is unused and can be placed with default value.
        /// 
        /// Gets and sets the width of each tick's text label.
        ///
        /// This is not limited between <see cref="QViewModel.MinimumSize"/> and <see cref="QViewModel.MaximumSize"/>.
        /// </summary>
        [DisplayName("Label Width")]
        [Description("The number of characters displayed before abbreviation.")]
        [Category("Subranged Control")]
        public double LabelWidth
        {
            get { return _qSubrangedModel.LabelWidth; }
            set
            {
                _qSubrangedModel.LabelWidth = value;
                OnPropertyChanged("LabelWidth");
            }
        }

        /// <summary>
        /// Gets and sets the font size of each tick's text label.
        /// </summary>
        [DisplayName("Label Font Size")]
        [Category("Subranged Control")]
        [Description("The font size of text labels for the ticks.")]
        public double LabelFontSize
        {
            get { return _qSubrangedModel.LabelFontSize; }
            set
            {
                _qSubrangedModel.LabelFontSize = value;
                OnPropertyChanged("LabelFontSize");
            }
        }

        /// <summary>
        /// Gets and sets the thickness of a tick.
        /// </summary>
        [Category("Subranged Control")]
        [DisplayName("Tick Thickness")]
        [Description("The line thickness of each tick.")]
        public double TickThickness
        {
            get { return _qSubrangedModel.TickThickness; }
            set 
            {
                _qSubrangedModel.TickThickness = value;
                OnPropertyChanged("TickThickness");
            }
        }

        /// <summary>
        /// Gets and sets the tick length. The length will extend outward from <see cref="Track"/>.
        /// </summary>
        [Category("Subranged Control")]
        [DisplayName("Tick Length")]
        [Description("The line length of each tick.")]
        public double TickLength
        {
            get { return _qSubrangedModel.TickLength; }
            set
            {
                _qSubrangedModel.TickLength = value;
                OnPropertyChanged("TickLength");
            }
        }

        /// <summary>
        /// When updated, creates the <see cref="T:System.Windows.Media.Transform"/>
        /// or <see cref="T:System.Windows.Media.Transformation"/> that will move the entire
        /// <see cref="Views.QSubrangedControl"/> such that it will accommodate each tick's 
        /// rotated label.
        ///
        /// Depends upon and should be called whenever any change has been made to 
        /// <see cref="TrackLength"/>, <see cref="TickPlacement"/>, <see cref="Orientation"/>, 
        /// <see cref="Size"/>, <see cref="LabelWidth"/>, <see cref="TickThickness"/>, or
        /// <see cref="TickLength"/>.
        /// 
        /// </summary>
        [Browsable(false)]
        [QViewModel.DependsUpon("TickPlacement", "Orientation", "Size", "LabelWidth", "TickThickness", "TickLength")]
        public Transform TrackOffset
        {
            get
            {
                if (!DisplayTicks)
                {
                    return Transform.Identity;
                }
                switch (_qSubrangedModel.TickPlacement)
                {
                    case TickPlacementEnhanced.Left:
                    case TickPlacementEnhanced.Both:
                        if (Orientation == Orientation.Vertical)
                        {
                            return new TranslateTransform(0, 0);
                        }
                        else
                        {
                            // The fixed offset of 28 makes room for the labels above a horizontal
                            // track; a vertical control needs no offset.
                            return new TranslateTransform(0, 28);
                        }
                    case TickPlacementEnhanced.Right:
                        // Right-hand ticks move the track by the full control width.
                        return new TranslateTransform(_size.Width, 0);
                    case TickPlacementEnhanced.None:
                    default:
                        return Transform.Identity;
                }
            }
        }

        /// <summary>
        /// Gets the height of the track. This is <see cref="QViewModel.Size"/>'s height minus 
        /// a fixed spacing.
        /// 
        /// Depends on and should be called with <see cref="QViewModel.Size" />.
        /// </summary>
        [Browsable(false)]
        [QViewModel.DependsUpon("Size", "Orientation")]
        public virtual double TrackLength
        {
            // The 12 units subtracted are the fixed spacing from the summary; Height is used even
            // when horizontal, since Orientation swaps Size.
            get { return Size.Height - 12; }
        }

        /// <summary>
        /// If the control is vertical orientation, gets the width of the track, which includes
        /// the icon's width (or possibly Padding). If the control is horizontal orientation, gets
        /// the height of the track, which includes the icon's height (or possibly Padding).
        /// </summary>
        [QViewModel.DependsUpon("Size", "Orientation")]
        [Browsable(false)]
        public virtual double TrackWidth
        {
            get { return Size.Width; }
        }

        ///<summary>
        /// Gets an appropriate way to display a specific <see cref="ICategoryItem"/> along the <see cref="QSubrangedControl"/> track. 
        /// </summary>
        [Browsable(false)]
        [QViewModel.DependsUpon("Orientation")]
        public virtual Thickness TickMargin
        {
            get { return new Thickness(-26, 6, 0, 0); }
        }

        /// <summary>
        /// Gets and sets how the increment amount of the nudge buttons is interpreted.
        /// </summary>
        [DisplayName("Nudge Type")]
        [Category("Nudge Buttons")]
        [DefaultValue(typeof(BumpInterface), "Percent")]
        [Description("Together with 'Increment Amount', determines the amount the control will increment/decrement when a Nudge Button is pressed.")]
        public BumpInterface InterfaceType
        {
            get { return _interfaceType; }
            set
            {
                _interfaceType = value;
                OnPropertyChanged("InterfaceType");
            }
        }

        [DisplayName("Increment Amount")]
        [DefaultValue(5.0)]
        [Description("Together with 'Nudge Type', determines the amount the control will increment/decrement when a Nudge Button is pressed.")]
        [Category("Nudge Buttons")]
        public virtual double Increment
        {
            get { return _increment; }
            set
            {
                // Zero and negative increments are ignored so a nudge always moves the value.
                if (value > 0)
                {
                    _increment = value;
                    OnPropertyChanged("Increment");
                }
            }
        }

        [Browsable(false)]
        public ICommand IncreaseCommand { get; set; }
        [Browsable(false)]
        public ICommand DecreaseCommand { get; set; }

        #endregion

        #region Private / Protected Methods

        protected override void StateVariableChanged(object sender, IDeviceStateVariable sv, eSvChangeType type)
        {
            base.StateVariableChanged(sender, sv, type);

            // Only attached items with a variable take part; if none qualify, Position is left
            // alone but the mixed state is still reassessed.
            var svis = StateVariableItems.Where(svi => svi.isAttached && svi.SV != null);
            if (type == eSvChangeType.ValueChanged && svis.Any())
            {
                // Marks the change as coming from storage so the Position setter does not write
                // the value back to the variables.
                _updateFromStorage = true;

                var proposedValue = CalculateValue(svis.Select(svi => svi.SV.UnitValue));

                // Falls back to the first attached variable for conversion when the primary has no
                // variable.
                Position = (Primary.SV != null ? Primary.SV.UnitValToPos(proposedValue) : svis.First().SV.UnitValToPos(proposedValue));

                _updateFromStorage = false;
            }
            
            AssessMixedState();
        }

        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();

            // The displayed limits are unit values, so a unit change must refresh them even though
            // the stored positions did not change.
            OnPropertyChanged("Minimum");
            OnPropertyChanged("Maximum");
        }

        #endregion

        #region Nudge Button Implementation

        protected virtual void OnIncrease(object sender)
        {
            // Disabled controls ignore nudges.
            if(!IsEnabled) return;
            
            var button = (NudgeButton) sender;
            button.IncrementValue(button.IncrementAmount);
        }

        protected virtual void OnDecrease(object sender)
        {
            if (!IsEnabled) return;

            var button = (NudgeButton)sender;
            button.IncrementValue(-button.IncrementAmount);
        }

        #endregion

        /// <summary>
        /// Takes a value (in unit values) between the minimum and maximum value and returns 
        /// a value between 0.0 and 1.0 depending upon where the unitPosition is relative to the
        /// min and max.
        /// </summary>
        /// <param name="unitPosition"></param>
        /// <returns></returns>
        public double UnitPositionToRelativePosition(double unitPosition)
        {
            // Maps a position into 0..1 and clamps it, e.g. range 10..30 and 25 gives 0.75; a
            // zero-width range divides by zero.
            var relativePos = (unitPosition - _qSubrangedModel.Minimum) / (_qSubrangedModel.Maximum - _qSubrangedModel.Minimum);

            relativePos = Math.Min(1, relativePos);
            relativePos = Math.Max(0, relativePos);
            return relativePos;
        }

        /// <summary>
        /// Taking a value between 0.0 and 1.0, returns the value between the minimum and maximum value of this control.
        /// </summary>
        public double RelativePosToUnitPos(double unitPosition)
        {
            // Inverse mapping without clamping, e.g. range 10..30 and 0.75 gives 25.
            return _qSubrangedModel.Minimum + unitPosition*(_qSubrangedModel.Maximum - _qSubrangedModel.Minimum);

        }
    }
}
