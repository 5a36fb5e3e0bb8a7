/*
 * A text spinner built on the subranged view model. It shows the current Position as formatted
 * text, accepts typed values through an on-screen keypad, and holds the appearance state a surface
 * control needs. Typed or assigned values travel through Display or Value, are converted by
 * Primary.SV into a unit position, and land in the base Position setter, which clamps them and
 * writes them into the state variables. Changes coming back from the state variables pass through
 * StateVariableChanged with _updateFromStorage raised, so Position updates the view without
 * writing back. IsEnabled and Opacity share state: disabling dims the control and remembers the
 * previous opacity.
 */
using Components.Views;
using Foundation;
using Foundation.Interfaces;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using Utilities;
using System;
using System.Linq;

namespace Components.ViewModels
{
    public partial class QSpinnerViewModel : QSubrangedViewModel, IQSurfaceControlViewModel
    {
        #region Constructors
        /// <summary>
        /// Assigning itself to WrappedQViewModel makes its own Wrapper point back to this instance.
        /// The repeat interval starts from the system keyboard repeat-speed setting.
        /// </summary>
        public QSpinnerViewModel(IQSubrangedModel model)
            : base(model)
        {
            WrappedQViewModel = this;
            FontSize = 10;
            _onScreenKeyPadFactory = ServiceLocator.Instance.GetService<IOnScreenKeypadFactory>();
            _fontFamily = new FontFamily("Segoe UI");
               
            _interval = System.Windows.SystemParameters.KeyboardSpeed;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens a modal keypad seeded with the current Display text and units for the primary
        /// state variable. It does nothing when disabled or when there are no state variable items,
        /// and it only proceeds if the returned window also implements IOnScreenKeyPad.
        /// </summary>
        public void PreviewMouseUpHandler(object sender, MouseEventArgs e)
        {
            if (StateVariableItems == null || StateVariableItems.Count <= 0 || !IsEnabled)
                return;

            var window = _onScreenKeyPadFactory.CreateOnScreenKeypad(Primary.SV, Display, ValueUnit, DisplayUnits);
            var numPad = window as IOnScreenKeyPad;
            if (window == null || numPad == null)
                return;
            // ShowDialog returns a nullable bool, so both null and false count as a cancel and
            // leave the value untouched.
            var result = window.ShowDialog();
            if (result != null && result.Value)
            {
                // Display's setter parses the typed text into a position. If that conversion
                // throws before Position is assigned, the exception is discarded and the control
                // keeps its previous value.
                try
                {
                    Display = numPad.Value;
                }
                catch (Exception)
                { }
            }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Replaces the base logic rather than extending it. It considers every item, not only
        /// attached ones, counts an item with no SV as 0, and does nothing unless Primary.SV
        /// exists.
        /// </summary>
        protected override void StateVariableChanged(object sender, IDeviceStateVariable sv, eSvChangeType type)
        {
            if (type == eSvChangeType.ValueChanged && StateVariableItems != null && StateVariableItems.Count > 0 && Primary.SV != null)
            {
                // Stops the Position setter from pushing the value back into the state variables
                // and firing their notifications again. It is cleared once Position has been set.
                _updateFromStorage = true;


                double proposedValue;

                // When the notification comes from this view model itself, as with the ones the
                // base Position setter fires after writing the same unit value into every item,
                // only the first item's value is used instead of combining all of them through
                // CalculateValue.
                if (sender == this)
                {
                    proposedValue = StateVariableItems.Select(svi => (svi.SV != null) ? svi.SV.UnitValue : 0).FirstOrDefault();
                }
                else
                {
                    proposedValue = CalculateValue(StateVariableItems.Select(svi => (svi.SV != null) ? svi.SV.UnitValue : 0));
                }

                // The Position setter clamps to MinimumPosition..MaximumPosition and ignores
                // changes smaller than 1e-7.
                Position = Primary.SV.UnitValToPos(proposedValue);



                _updateFromStorage = false;
            }

            AssessMixedState();
        }

        protected override void ValueUnitChanged()
        {
            // Raised before the base raises Minimum and Maximum, so the text is redrawn in the new
            // unit.
            OnPropertyChanged("Display");
            base.ValueUnitChanged();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets and sets the value, in unit value,  of the control.
        /// </summary>
        [QViewModel.DependsUpon("Position")]
        [Browsable(false)]
        public virtual double Value
        {
            get
            {
                // Stays 0 when Primary is null or when the converted value's text fails to parse
                // back into a double.
                var proposedValue = 0.0;
                if (Primary != null)
                {
                    // The value is turned into text and parsed back rather than used directly; a
                    // failed parse yields 0.
                    double.TryParse(Primary.SV.UnitPosToVal(Position).ToString(), out proposedValue);
                    return proposedValue;
                }

                return proposedValue;
            }
            set
            {
                // Reads the backing field directly; while disabled, assignments are dropped and no
                // Value change is raised.
                if (!_isEnabled)
                {
                    return;
                }

                Position = Primary.SV.UnitValToPos(value);                
                OnPropertyChanged("Value");
            }
        }

        [Browsable(false)]
        public bool IsQBW { get; set; }

        /// <summary>
        /// Gets and sets the value formatted with its unit type (dB, Hz, etc.)
        /// </summary>
        [QViewModel.DependsUpon("Position")]
        [Browsable(false)]
        public virtual string Display
        {
            get
            {
                // With no primary item the text falls back to "0.0", whatever Format is set.
                if (Primary != null)
                {
                        var unitType = GetUnitType(Primary.SV);
                        return Primary.SV.UnitPosToString(Position, unitType, Format, DisplayUnits);
                }

                return "0.0";
            }
            set
            {               
                // When this spinner edits Q and bandwidth conversion is switched on, the typed
                // text is read as a bandwidth rather than in the state variable's own unit type.
                var unitType = ((IsQBW && QBandwidthConversion.ConvertQtoBandwidth)) ? eSvUnits.eBandwidthUnit : GetUnitType(Primary.SV);
                Position = Primary.SV.UnitStringToPosition(value, unitType);
                OnPropertyChanged("Display");
            }
        }

        /// <summary>
        /// Gets or sets whether units are displayed (i.e. dB|Hz)
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        [QViewModel.DependsUpon("Display")]
        public virtual bool DisplayUnits { get; set; }

        [System.ComponentModel.Description("The format used when displaying the value. This is an advanced feature and must follow English conventions.")]
        [System.ComponentModel.Category("Text Control")]
        [System.ComponentModel.DisplayName("Value Format")]
        [DefaultValue("0.##")]
        public string Format
        {
            get
            {
                return _valueFormat;
            }
            set
            {
                _valueFormat = value;
                OnPropertyChanged("Format");
            }
        }
        #endregion

        #region QSurfaceControl Implementation

        // QSurfaceControl Interface Implementation

        #region Private member variables
        private bool _isVisible;
        /// <summary>
        /// In .NET custom numeric format terms, "0.##" shows up to two decimals, so 3.456 appears
        /// as 3.46 and 3.0 as 3.
        /// </summary>
        private string _valueFormat = "0.##";
        private int _precision = 2;
        private double _opacity = 1.0;
        private double _defaultOpacity = 1.0;
        private double _surfaceScale = 1.0;
        private bool _isEnabled = true;

        private double _fontSize;
        private FontWeight _fontWeight;
        private FontFamily _fontFamily;
        private bool _isLeftRightOriented;
        private int _interval;
        private Visibility _visibility = Visibility.Collapsed;
        private string _usageText = string.Empty;

        [Browsable(false)]
        public override bool IsMixedState
        {
            // Reports mixed state only while IsAllowed is true. The setter raises a change only
            // when the stored flag actually flips.
            get { return _isMixedState && IsAllowed; }
            protected set
            {
                if (_isMixedState != value)
                {
                    _isMixedState = value;
                    OnPropertyChanged("IsMixedState");
                }
            }
        }
        #endregion

        #region Control
        [System.ComponentModel.Category("Text Control")]
        [System.ComponentModel.Description("The font size of the text in this control.")]
        [System.ComponentModel.DisplayName("Font Size")]
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        [Browsable(false)]
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                _fontWeight = value;
                OnPropertyChanged("FontWeight");
            }
        }

        [Browsable(false)]
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set 
            { 
                _fontFamily = value; 
                OnPropertyChanged("FontFamily"); 
            }
        }

        [Browsable(false)]
        public int Precision
        {
            get { return _precision; }
            set { _precision = value; OnPropertyChanged("Precision"); }
        }

        public int Interval
        {
            get
            { return _interval; }
            set
            { _interval = value; OnPropertyChanged("Interval"); }
        }

        [Browsable(false)]
        public bool IsLeftRightOriented
        {
            get { return _isLeftRightOriented; }
            set
            {
                _isLeftRightOriented = value;
                OnPropertyChanged("IsLeftRightOriented");
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DisplayName("Opacity")]
        [System.ComponentModel.Description("The opacity of the control.")]
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        /// <summary>
        /// Disabling saves the current Opacity and dims to 0.5; enabling restores the saved value.
        /// For example, 0.8 becomes 0.5 when disabled and 0.8 again when re-enabled. An Opacity set
        /// while disabled is not saved and is replaced on re-enable.
        /// </summary>
        public override bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    if (_isEnabled)
                    {
                        Opacity = _defaultOpacity;
                    }
                    else
                    {
                        _defaultOpacity = Opacity;
                        Opacity = 0.5;
                    }
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        [System.ComponentModel.DisplayName("UsageTextVisibility")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("The visibility of the text control.")]
        public Visibility UsageTextVisibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged("UsageTextVisibility");
            }
        }

        [System.ComponentModel.DisplayName("UsageText")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("The content of the text control.")]
        public string UsageText
        {
            get { return _usageText; }
            set
            {
                _usageText = value;
                OnPropertyChanged("UsageText");
            }
        }
        #endregion

        #region Wrapper
        private IQViewModel _wrappedQViewModel;
        private readonly IOnScreenKeypadFactory _onScreenKeyPadFactory;

        public IQViewModel WrappedQViewModel
        {
            get
            {
                return _wrappedQViewModel;
            }

            // Setting a non-null wrapped view model also sets its Wrapper to this instance;
            // setting null leaves the previous wrapped model's Wrapper as it was.
            set
            {
                _wrappedQViewModel = value;
                if (value != null)
                {
                    _wrappedQViewModel.Wrapper = this;
                }
            }
        }
        #endregion

        #region Surface Scale

        // QSurfaceControl Interface Implementation
        public double SurfaceScale
        {
            get
            {                
                 // While the usage text is visible this returns Opacity rather than the stored
                 // scale. The setter always stores into _surfaceScale regardless.
                 return (UsageTextVisibility.Equals(Visibility.Visible))
                        ? Opacity
                        : _surfaceScale;
            }
            set { _surfaceScale = value; }
        }
        #endregion
        #region ISelectable

        public bool IsSelected { get; set; }
        #endregion

        #region IVenueObject
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Change notification fires only on a real change, so assigning the same value
                // again raises nothing.
                if (value != _isVisible)
                {
                    _isVisible = value;

                    OnPropertyChanged("IsVisible");
                }
            }
        }
        
        public int ZIndex { get; set; }
        #endregion
        #endregion
    }
}
