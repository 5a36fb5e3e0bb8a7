/*
 * Draws a polygon-shaped button for a control panel and links it to devices and state variables.
 * The fill is the on, partial or off color, picked by evaluating two DeviceStateLogic objects. It
 * can also be one of 64 palette colors, picked by the value of an indication state variable. A
 * left click inside the polygon runs the attached system functions and toggles a button state
 * variable between an off string and an on string. Presses, clicks, double clicks and every mouse
 * move outside the polygon are handed to a parent that implements IHProRegionButtonParent, which
 * drives hover through the backdoor enter and leave methods. State variable bindings are first
 * held as pending ids and addresses, filled by dialogs, deserialization or Attach, and become item
 * references only in UpdateSVList, ReadStateVariableInfo or Initialize. Settings persist as flat
 * hashtable entries plus an XML ComplexProperties block, and the class also supports readdressing
 * and address bumping of the devices it references.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    #region include statements

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using global::Utilities;
    using Storage;
    using Foundation;
    using Foundation.Errors;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Controls.Interfaces;
    using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
    using System.Drawing.Drawing2D;

    #endregion // include statements

    /// <summary>
    /// A set of polygon vertices defining a selectable region in a region control.
    /// </summary>
    [ToolboxName("Button - Region")]
    [ToolboxOrder(41)]
    [ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.RegionControl.bmp")]
    [TeltaNexControlAttribute]
    [Designer(typeof(TeltaNexRegionButtonDesigner))]
    public class TeltaNexRegionButton : TeltaNexSVControl,
        IHProRegionButton, IDeviceStateLogicSupport, IPartialDeviceStateLogicSupport, IDrawFastControl,
        ISystemFunctionSupport, IObjectChangedControl, IHProReaddressable, IHProAddressBumpable, IGenerateControlFromPanel
    {
        #region Constants

        /// <summary>
        /// Marks a pending button or indication SV id as unset. UpdateSVList resolves only ids
        /// greater than this value. Reset and ReadStateVariableInfo write -1 directly, so the two
        /// must stay equal.
        /// </summary>
        private const int INVALID_PARAM_VALUE = -1;

        private const string SV_NOT_ASSIGNED = "Not Assigned";

        /// <summary>
        /// Has two uses. Initialize takes the off and on strings from a button SV only when its
        /// UnitStrings has exactly this many entries. ShowMultipleParamterDialog refuses a new
        /// parameter once this many are already assigned.
        /// </summary>
        private const short MAX_PARAMETER = 2;

        #endregion Constants

        #region Data members

        /// <summary>
        /// Polygon outline in client coordinates. It stays null until DrawFast or WriteVertices
        /// creates a default shape for the current size, or ReadComplexProperties loads it. HitTest
        /// reads it, so it must exist before hit testing.
        /// </summary>
        private Point[] _vertices = null;
        /// <summary>
        /// Holds the result of the last GetVertexOperation call, together with the point and index
        /// below, so DoVertexOperation can apply it later. DoVertexOperation does nothing while
        /// this is NONE.
        /// </summary>
        private VertexOperation _vertOp = VertexOperation.NONE;
        private Point _vertOpPnt = Point.Empty;
        private int _vertOpIdx = 0;

        /// <summary>
        /// Both are percentages kept in the range 0 to 90 by their setters. DrawFast turns them
        /// into fill alpha as 255 minus 255 times the percent divided by 100, so 0 gives 255 and 90
        /// gives 25.
        /// </summary>
        private float _transparency = 0.0f;
        private float _hoverTransparency = 0.0f;

        private Color _borderColor;
        private float _borderWidth;

        /// <summary>
        /// Set and cleared only by OnMouseEnterBackdoor and OnMouseLeaveBackdoor. DrawFast reads it
        /// to choose the hover look, and OnMouseClick requires it before running functions or
        /// writing values.
        /// </summary>
        private bool _mouseInRegion = false;

        /// <summary>
        /// The state EvaluateState last chose. SetupContextMenu lists device nodes only when this
        /// is On or Partial, and takes them from the matching logic.
        /// </summary>
        private RegionState _activeState;

        /// <summary>
        /// The color DrawFast actually fills with. EvaluateState sets it to the on, partial or off
        /// color, and SetIndicationColor sets it to a palette entry with alpha 100. In design mode
        /// DrawFast resets it to the off color on every draw.
        /// </summary>
        private Color _activeColor;
        private Color _onColor;
        private Color _partialColor;
        private Color _offColor;

        /// <summary>
        /// The button's toggle. OnMouseClick flips it and writes the matching value string.
        /// StateVariableValueChanged and Attached set it from the button SV's current value.
        /// </summary>
        private bool _state;

        /// <summary>
        /// Evaluated independently. EvaluateState applies the partial logic first and the on logic
        /// second, so On wins when both are true.
        /// </summary>
        private DeviceStateLogic _onStateLogic;
        private DeviceStateLogic _partialStateLogic;
        private List<SystemFunction> _systemFunctions;

        /// <summary>
        /// The pending addresses here and the pending ids below say which state variable each role
        /// should bind to. They become _indicationSVItem and _buttonSVItem only when UpdateSVList
        /// or ReadStateVariableInfo matches them against _StateVariableItems.
        /// </summary>
        private IQNetAddress _newIndicationSVAddress = null;
        private IQNetAddress _newButtonSVAddress = null;
        /// <summary>
        /// Resolved items for the two roles. The button item, stamped GetSet, is written on click.
        /// The indication item, stamped Indication, picks the palette color.
        /// </summary>
        private StateVariableItem _buttonSVItem;
        private StateVariableItem _indicationSVItem;
        /// <summary>
        /// A 64-entry palette indexed by the indication value after clamping to 0..63. The Color1
        /// to Color64 properties each expose one entry, and WriteColors and ReadComplexProperties
        /// save and load it as a block.
        /// </summary>
        private Color[] _colors;
        /// <summary>
        /// When true, the button SV's minimum or maximum, chosen by _state, also picks the palette
        /// color in StateVariableValueChanged.
        /// </summary>
        private bool _indicationSameAsButton = false;

        /// <summary>
        /// These strings are written to the button SV on click. _onValue is also compared, ignoring
        /// case, with each value received from that SV to decide the toggle state.
        /// </summary>
        protected string _onValue = "";
        protected string _offValue = "";
        /// <summary>
        /// Pending ids start as INVALID_PARAM_VALUE, meaning no role is bound until a dialog,
        /// ReadStateVariableInfo or Attach supplies one.
        /// </summary>
        private int _newIndicationSVId = INVALID_PARAM_VALUE;
        private int _newButtonSVId = INVALID_PARAM_VALUE;
        #endregion // Data members

        #region Construction/Destruction

        /// <summary>
        /// TeltaNexRegionButton empty constructor.
        /// </summary>
        public TeltaNexRegionButton()
        {
            // ResizeRedraw repaints the whole polygon on any resize. SupportsTransparentBackColor
            // must be set before BackColor can be Transparent on the next line, because Windows
            // Forms rejects a transparent back color otherwise.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

            this.BackColor = Color.Transparent;
            // Goes through the property setter, which accepts 0..90 and invalidates. A value of 80
            // gives a hover alpha of 51.
            this.HoverTransparency = 80.0f;
            this.BorderWidth = 1.0f;

            _activeColor = this.OffColor;
            _activeState = RegionState.Off;

            _onStateLogic = new DeviceStateLogic();
            _partialStateLogic = new DeviceStateLogic();
            _systemFunctions = new List<SystemFunction>();

            // Builds the palette ramp. Entry i gets red 4*i, green equal to red except at entry 0,
            // and blue 254-4*i, all with alpha 100. So entry 0 is 0,0,254, entry 1 is 4,4,250,
            // entry 32 is 128,128,126 and entry 63 is 252,252,2.
            int r = 0;
            int g = 0;
            int b = 254;

            _colors = new Color[64];
            for (int i = 0; i < 64; ++i)
            {
                _colors[i] = Color.FromArgb(100, r, g, b);
                r += 4;
                g = r;
                b -= 4;
            }

            // Set control attributes
            this._controlType = eControlCompatibility.Numeric | eControlCompatibility.Text | eControlCompatibility.ReadOnly;
            this.Size = new Size(124, 124);


            // When TeltaNexControl.CreatingControlOnCCPanel is set, the control gets custom red,
            // yellow and grey colors, an opaque fill and a transparent border. Otherwise it uses
            // the named colors, 90 percent transparency and a black border.
            if (TeltaNexControl.CreatingControlOnCCPanel)
            {
                this.OnColor = Color.FromArgb(192, 0, 0);
                this.PartialColor = Color.FromArgb(235, 235, 0);
                this.OffColor = Color.FromArgb(70, 70, 70);
                this.Size = new Size(124, 124);
                this.Transparency = 0.0f;
                this.BorderColor = Color.Transparent;
            }
            else
            {
                //RGB Observed from Big Red Button
                this.OnColor = Color.Red;
                this.PartialColor = Color.Yellow;
                this.OffColor = Color.Green;
                this.Transparency = 90.0f;
                this.BorderColor = Color.Black;
            }

            // The control starts as unattached. AssessControlAttachMode later replaces or clears
            // this alert text.
            base.AlertString = s_unattachedString;
            
            base.HelpLink = "Button_-_Region.htm";
		}

        /// <summary>
        /// Called when it is time for us to die, sets class data members to null
        /// for garbage collector.
        /// </summary>
        /// <param name="disposing">True for a disposal call, false a finalizer call</param>
        protected override void Dispose(bool disposing)
        {
            // Only a disposing call touches managed members. Each logic is first unlinked from the
            // control link manager and its DeviceStateChanged handler removed, and only then
            // deactivated and disposed. The logic is therefore no longer tied to this control when
            // it goes away.
            if (disposing)
            {
                if (_onStateLogic != null)
                {
                    _onStateLogic.RemoveFromControlLinkManager(this);
                    _onStateLogic.DeviceStateChanged -= new DeviceStateChangedDelegate(DeviceStateChanged);
                    _onStateLogic.Deactivate();
                    _onStateLogic.Dispose();
                    _onStateLogic = null;
                }

                if (_partialStateLogic != null)
                {
                    _partialStateLogic.RemoveFromControlLinkManager(this);
                    _partialStateLogic.DeviceStateChanged -= new DeviceStateChangedDelegate(DeviceStateChanged);
                    _partialStateLogic.Deactivate();
                    _partialStateLogic.Dispose();
                    _partialStateLogic = null;
                }

                if (_systemFunctions != null)
                {
                    // ExecuteCustomScene functions are never subscribed to ConnectionChanged, as
                    // the SystemFunctions setter and ReadComplexProperties show, so only the other
                    // functions are unsubscribed. Every function is disposed whatever its type.
                    foreach (SystemFunction systemFunction in _systemFunctions)
                    {
                        if (systemFunction.Type != SystemFunctionType.ExecuteCustomScene)
                        {
                            systemFunction.ConnectionChanged -= new ConnectionChangedDelegate(SystemFunction_ConnectionChanged);
                        }

                        systemFunction.Dispose();
                    }

                    _systemFunctions.Clear();
                    _systemFunctions = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion // Construction/Destruction

        #region Private member functions
        /// <summary>
        /// Called from OnLoad. For each role that has no item yet, it finds the first item stamped
        /// with that role and copies its id and address into the pending fields. Then it takes the
        /// button SV's unit strings, index 0 as off and index 1 as on, but only when there are
        /// exactly MAX_PARAMETER of them. Any other count sets both strings to null, which stops
        /// OnMouseClick from writing.
        /// </summary>
        private void Initialize()
        {
            if (ButtonSVItem == null)
            {
                ButtonSVItem = GetButtonSVItem();
                if (ButtonSVItem != null)
                {
                    NewButtonSVId = ButtonSVItem.svID;
                    NewButtonSVAddress = ButtonSVItem.iAddr;
                }
            }

            if (IndicationSVItem == null)
            {
                IndicationSVItem = GetIndicationSVItem();
                if (IndicationSVItem != null)
                {
                    NewIndicationSVId = IndicationSVItem.svID;
                    NewIndicationSVAddress = IndicationSVItem.iAddr;
                }
            }

            if (_buttonSVItem != null && _buttonSVItem.SV != null)
            {
                if (_buttonSVItem.SV.UnitStrings != null && _buttonSVItem.SV.UnitStrings.Length == MAX_PARAMETER)
                {
                    _offValue = _buttonSVItem.SV.UnitStrings[0];
                    _onValue = _buttonSVItem.SV.UnitStrings[1];
                }
                else
                {
                    _onValue = _offValue = null;
                }
            }

            UpdateColorIndex();

        }
        #endregion

        #region Properties

        #region Overriden Public Properties

        /// <summary>
        /// Fixed metadata for the host framework, hidden from the grid and from designer
        /// serialization, like the members that follow.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Version
        {
            get
            {
                return 1.0;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string HappyClassName
        {
            get
            {
                return "Button - Region";
            }
        }

        /// <summary>
        /// Always false, so a host that checks this flag will not offer resizing. Vertex editing
        /// goes through GetVertexOperation instead.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanResize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Write-only entry that simply assigns Text.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ControlGenerationText
        {
            set
            {
                Text = value;
            }
        }

        /// <summary>
        /// The setter also stamps the item's ParameterType as Indication. GetIndicationSVItem and
        /// StateVariableValueChanged search for that stamp. Assigning null clears the reference and
        /// leaves the old item untouched.
        /// </summary>
        [Browsable(false)]
        public StateVariableItem IndicationSVItem
        {
            get
            {
                return _indicationSVItem;
            }
            set
            {
                _indicationSVItem = value;
                //Update ParameterType
                if (_indicationSVItem != null)
                {
                    _indicationSVItem.ParameterType = Foundation.Enumerations.StatevariableParameterType.Indication;
                }
            }
        }

        /// <summary>
        /// The same pattern for the button role. The GetSet stamp is what GetButtonSVItem searches
        /// for and what StateVariableValueChanged treats as the clickable SV.
        /// </summary>
        [Browsable(false)]
        public StateVariableItem ButtonSVItem
        {
            get
            {
                return _buttonSVItem;
            }
            set
            {
                _buttonSVItem = value;
                //Update ParameterType
                if (_buttonSVItem != null)
                {
                    _buttonSVItem.ParameterType = Foundation.Enumerations.StatevariableParameterType.GetSet;
                }
            }
        }

        /// <summary>
        /// Resolves pending SV ids into items before base.Refresh repaints, so the repaint that
        /// follows an attach already sees the new bindings.
        /// </summary>
        public override void Refresh()
        {
            UpdateSVList();
            UpdateColorIndex();

            base.Refresh();
        }

        /// <summary>
        /// Plain accessors for the pending ids and addresses. Dialogs and deserialization set them,
        /// and UpdateSVList later turns them into item references.
        /// </summary>
        [Browsable(false)]
        public int NewIndicationSVId
        {
            get
            {
                return _newIndicationSVId;
            }
            set
            {
                _newIndicationSVId = value;
            }
        }

        [Browsable(false)]
        public int NewButtonSVId
        {
            get
            {
                return _newButtonSVId;
            }
            set
            {
                _newButtonSVId = value;
            }
        }

        [Browsable(false)]
        public IQNetAddress NewIndicationSVAddress
        {
            get
            {
                return _newIndicationSVAddress;
            }
            set
            {
                _newIndicationSVAddress = value;
            }
        }

        [Browsable(false)]
        public IQNetAddress NewButtonSVAddress
        {
            get
            {
                return _newButtonSVAddress;
            }
            set
            {
                _newButtonSVAddress = value;
            }
        }

        #endregion // Overriden Public Properties

        /// <summary>Device state logic definition for the On state.</summary>
        /// <value>The device state logic object.</value>
        [Editor("TELTANEX.VALRIBEX.Controls.DeviceStateLogicEditor", typeof(UITypeEditor))]
        [DefaultValue(null)]
        [Category("\t\t\t\t\t\tState Indication")]
        [PropertyOrder(100)]
        [DisplayName("On State Logic")]
        [Description("Links device state to the On state of the Region Button.")]
        [TypeConverter(typeof(DeviceStateLogicConverter))]
        public DeviceStateLogic OnStateLogic
        {
            get { return _onStateLogic; }
            // Order matters. The old logic is unlinked from the control link manager, null is
            // replaced by an empty logic, and the new node list is copied into the partial logic
            // so both list the same nodes. Only then is the new logic linked and the attach mode
            // re-assessed.
            set
            {
                if (_onStateLogic != null)
                {
                    _onStateLogic.RemoveFromControlLinkManager(this);
                }

                if (value != null)
                {
                    _onStateLogic = value;
                }
                else
                {
                    _onStateLogic = new DeviceStateLogic();
                }
                _partialStateLogic.Nodes = new List<string>(_onStateLogic.Nodes);//Will only be used by AddToControlLinkManager

                _onStateLogic.AddToControlLinkManager(this);
                AssessControlAttachMode();
            }
        }

        /// <summary>
        /// The three color setters only store the color and redraw. The new color appears once
        /// EvaluateState next copies it into _activeColor. The exception is OffColor in design
        /// mode, which DrawFast applies on every draw.
        /// </summary>
        [Category("\t\t\t\t\t\tState Indication")]
        [PropertyOrder(102)]
        [DisplayName("On Color")]
        [Description("The color of the Region when in the On state.")]
        [DefaultValue(typeof(Color), "Red")]
        public Color OnColor
        {
            get { return _onColor; }
            set
            {
                _onColor = value;
                InvalidateEx();
            }
        }

        /// <summary>Device state logic definition for the Partial state.</summary>
        /// <value>The device state logic object.</value>
        [Editor("TELTANEX.VALRIBEX.Controls.DeviceStateLogicEditor", typeof(UITypeEditor))]
        [DefaultValue(null)]
        [Category("\t\t\t\t\t\tState Indication")]
        [PropertyOrder(104)]
        [DisplayName("Partial State Logic")]
        [Description("Links device state to the Partial state of the Region Button.")]
        [TypeConverter(typeof(DeviceStateLogicConverter))]
        public DeviceStateLogic PartialStateLogic
        {
            get { return _partialStateLogic; }
            // Mirror of the OnStateLogic setter, except that here the partial logic's nodes are
            // copied into the on logic.
            set
            {
                if (_partialStateLogic != null)
                {
                    _partialStateLogic.RemoveFromControlLinkManager(this);
                }

                if (value != null)
                {
                    _partialStateLogic = value;
                }
                else
                {
                    _partialStateLogic = new DeviceStateLogic();
                }
                _onStateLogic.Nodes = new List<string>(_partialStateLogic.Nodes);//Will only be used by AddToControlLinkManager

                _partialStateLogic.AddToControlLinkManager(this);
                AssessControlAttachMode();
            }
        }

        [Category("\t\t\t\t\t\tState Indication")]
        [PropertyOrder(106)]
        [DisplayName("Partial Color")]
        [Description("The color of the Region when in the Partial state.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color PartialColor
        {
            get { return _partialColor; }
            set
            {
                _partialColor = value;
                InvalidateEx();
            }
        }

        [Category("\t\t\t\t\t\tState Indication")]
        [PropertyOrder(110)]
        [DisplayName("Off Color")]
        [Description("The color of the Region when in the Off state.")]
        [DefaultValue(typeof(Color), "Green")]
        public Color OffColor
        {
            get { return _offColor; }
            set
            {
                _offColor = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// Hidden accessors over the same two logic fields. Unlike the grid properties they never
        /// link or unlink the control link manager. A null value becomes a fresh empty logic.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DeviceStateLogic DeviceStateLogic
        {
            get { return _onStateLogic; }
            set
            {
                _onStateLogic = value;
                if (value == null)
                {
                    _onStateLogic = new DeviceStateLogic();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DeviceStateLogic PartialDeviceStateLogic
        {
            get { return _partialStateLogic; }
            set
            {
                _partialStateLogic = value;
                if (value == null)
                {
                    _partialStateLogic = new DeviceStateLogic();
                }

                AssessControlAttachMode();
            }
        }

        /// <summary>
        /// The associated System Functions for this control.
        /// </summary>
        [DefaultValue(null)]
        [DisplayName("System Functions")]
        [Category("\t\t\t\t\t\tSystem Functions")]
        [PropertyOrder(100)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TypeConverter(typeof(SystemFunctionConverter))]
        [Description("Performs system functions when the Region Button is pressed.")]
        [Editor("TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunctionEditor", typeof(UITypeEditor))]
        public List<SystemFunction> SystemFunctions
        {
            get
            {
                return _systemFunctions;
            }
            // Order: old functions are unsubscribed and disposed, null becomes an empty list, and
            // attach mode is assessed against the new list. Then every function except
            // ExecuteCustomScene is subscribed, so later connection changes run the assessment
            // again.
            set
            {
                foreach (SystemFunction systemFunction in _systemFunctions)
                {
                    if (systemFunction.Type != SystemFunctionType.ExecuteCustomScene)
                    {
                        systemFunction.ConnectionChanged -= new ConnectionChangedDelegate(SystemFunction_ConnectionChanged);
                    }

                    systemFunction.Dispose();
                }

                if (value == null)
                {
                    _systemFunctions = new List<SystemFunction>();
                }
                else
                {
                    _systemFunctions = value;
                }

                AssessControlAttachMode();

                foreach (SystemFunction systemFunction in _systemFunctions)
                {
                    if (systemFunction.Type != SystemFunctionType.ExecuteCustomScene)
                    {
                        systemFunction.ConnectionChanged += new ConnectionChangedDelegate(SystemFunction_ConnectionChanged);
                    }
                }

                InvalidateEx();
            }
        }

        public void UpdatePanelSystemFunctions()
        {
        }

        /// <summary>
        /// Only flips _state and redraws. Writing the matching value to the SV is left to the
        /// caller, as OnMouseClick does right after calling it.
        /// </summary>
        public virtual void UserChangeState()
        {
            if (_state)
            {
                _state = false;
            }
            else
            {
                _state = true;
            }

            InvalidateEx();
        }

        [PropertyOrder(200)]
        [DisplayName("On Value")]
        [DefaultValue("")]
        [Category("\t\t\t\t\t\tParameters")]
        [Description("The value sent when the button is pressed.")]
        public string OnValue
        {
            get { return _onValue; }

            // The text is localized when NeedsLocalization is set, then passed through
            // SVStringValidate. If either step throws, _onValue keeps its previous value, and the
            // message is shown as a dialog in design mode or logged otherwise.
            set
            {
                try
                {
                    if (NeedsLocalization)
                    {
                        value = LocalizeUnitString(value);
                    }

                    _onValue = SVStringValidate(value);
                }
                catch (Exception e)
                {
                    if (DesignMode)
                    {
                        Dialog<Answer> d = new Dialog<Answer>(DialogType.Error,
                            "Error: Invalid string format", e.Message, new Answer[] { Answer.Ok });
                    }
                    else
                    {
                        EventLog.TeltaNexLog.Log(ErrorCodes.ERR_BASE_SYSTEM, EventLog.logType.SimpleText,
                        EventLog.logCategory.HST_PERSISTENT, EventLog.logPriority.LOW, DateTime.Now, "OnOffButton On Set Error", e.Message);
                    }
                }
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(210)]
        [DisplayName("Off Value")]
        [DefaultValue("")]
        [Description("The value sent when the button is released.")]
        public string OffValue
        {
            get { return _offValue; }
            // Same flow as OnValue, applied to the string written when the toggle turns off.
            set
            {
                try
                {
                    if (NeedsLocalization)
                    {
                        value = LocalizeUnitString(value);
                    }

                    _offValue = SVStringValidate(value);

                }
                catch (Exception e)
                {
                    if (DesignMode)
                    {
                        Dialog<Answer> d = new Dialog<Answer>(DialogType.Error,
                            "Error: Invalid string format", e.Message, new Answer[] { Answer.Ok });
                    }
                    else
                    {
                        EventLog.TeltaNexLog.Log(ErrorCodes.ERR_BASE_SYSTEM, EventLog.logType.SimpleText,
                        EventLog.logCategory.HST_PERSISTENT, EventLog.logPriority.LOW, DateTime.Now, "OnOffButton Off Set Error", e.Message);
                    }
                }
            }
        }

        [PropertyOrder(850)]
        [DisplayName("Indication same as Button")]
        [DefaultValue("")]
        [Category("\t\t\t\t\t\tParameters")]
        [Description("The value sent when the button is pressed.")]
        public bool IndicationSameAsButton
        {
            get { return _indicationSameAsButton; }
            // Any current indication item is detached and dropped whatever the new value is.
            // Changing the option therefore always leaves the indication role unbound until its id
            // is resolved again.
            set
            {
                if (IndicationSVItem != null)
                {
                    IndicationSVItem.Detach();
                    IndicationSVItem = null;
                }
                _indicationSameAsButton = value;
            }
        }

        #endregion Properties

        #region State Variable Support
        /// <summary>
        /// Retrieves the StateVariableItem attached to the Button SV, or null if it is not currently attached.
        /// </summary>
        /// <returns>The StateVariableItem attached to the button SV, or null if none or not found.</returns>
        private StateVariableItem GetButtonSVItem()
        {
            // Returns the first item stamped GetSet, or null when there is none. It depends on the
            // stamp set by the ButtonSVItem setter.
            StateVariableItem svItem = _StateVariableItems.FirstOrDefault(item => (item.ParameterType == Foundation.Enumerations.StatevariableParameterType.GetSet));

            return svItem;
        }

        /// <summary>
        /// Retrieves the StateVariableItem attached to the Indication SV, or null if it is not currently attached.
        /// </summary>
        /// <returns>The StateVariableItem attached to the Indication SV, or null if none or not found.</returns>
        private StateVariableItem GetIndicationSVItem()
        {
            // Indication counterpart of GetButtonSVItem. It returns the first item stamped
            // Indication, or null.
            StateVariableItem svItem = _StateVariableItems.FirstOrDefault(item => (item.ParameterType == Foundation.Enumerations.StatevariableParameterType.Indication));

            return svItem;
        }

        /// <summary>
        /// Resets all affected fields to their original state
        /// </summary>
        public override void Detach()
        {
            // Clears the toggle and both value strings, but only when some SV items are attached.
            // The base Detach runs in every case.
            if (_StateVariableItems.Count > 0)
            {
                _state = false;
                _onValue = string.Empty;
                _offValue = string.Empty;
            }

            base.Detach();
        }

        /// <summary>
        /// Called when our state variable value changes.  Evaluates the
        /// conditions, and lets the control updated itself accordingly.
        /// </summary>
        /// <param name="obj">Source object</param>
        /// <param name="svID">Changed state variable ID</param>
        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svID)
        {
            // Readable controls handle every attached item. The indication item's unit value is
            // converted to an integer and turned into a palette color. The button item picks a
            // color from its minimum or maximum when IndicationSameAsButton is set, and updates
            // the toggle only when it is the SV that raised this call.
            if (IsReadable)
            {
                bool bUpdate = false;

                foreach (StateVariableItem svItem in _StateVariableItems)
                {
                    if (svItem.ParameterType == Foundation.Enumerations.StatevariableParameterType.Indication && svItem.SV != null)
                    {
                        int val = Convert.ToInt32(svItem.SV.UnitValue);
                        val = SetIndicationColor(val);
                        bUpdate = true;
                    }
                    else if (svItem.ParameterType == Foundation.Enumerations.StatevariableParameterType.GetSet && svItem.SV != null)
                    {
                        if (IndicationSameAsButton)
                        {
                            // With _state false the SV minimum is used, otherwise the maximum. The
                            // indication color therefore follows the button's own toggle rather
                            // than a separate SV.
                            int val = 0;
                            if (!_state)
                            {
                                val = Convert.ToInt32(svItem.SV.Min);
                            }
                            else
                            {
                                val = Convert.ToInt32(svItem.SV.Max);
                            }
                            val = SetIndicationColor(val);
                        }

                        // stateCache holds the last known state as 0 or 1, and the control redraws
                        // only when that changes. For example, with _onValue "On", an incoming
                        // "on" sets the state true and any other string sets it false.
                        if (svItem.OBJ == obj && svItem.svID == svID)
                        {
                            string controlValue = svItem.SV.GetUnitString(GetSVUnits(svItem.SV), Format, DisplayUnits);
                            bool boolValue = Convert.ToBoolean(svItem.stateCache);

                            if (string.Compare(controlValue, _onValue, true) == 0)
                            {
                                boolValue = true;
                            }
                            else
                            {
                                boolValue = false;
                            }

                            if (boolValue != Convert.ToBoolean(svItem.stateCache))
                            {
                                svItem.stateCache = Convert.ToSingle(boolValue);
                                bUpdate = true;
                                _state = boolValue;
                            }
                        }
                    }
                }

                if (bUpdate)
                {
                    InvalidateEx();
                }
            }

            // The base handler runs after this one, whether or not the control is readable.
            base.StateVariableValueChanged(obj, svID);
        }

        /// <summary>
        /// Clamps the value to the palette bounds and always uses alpha 100, whatever the stored
        /// entry's alpha is. So 70 selects entry 63 and -5 selects entry 0. Returns the clamped
        /// index.
        /// </summary>
        private int SetIndicationColor(int value)
        {
            if (value > 63)
            {
                value = 63;
            }
            if (value < 0)
            {
                value = 0;
            }

            _activeColor = Color.FromArgb(100, _colors[value].R, _colors[value].G, _colors[value].B);
            return value;
        }

        /// <summary>
        /// After the base handles the unit change, both value strings are converted into the
        /// primary SV's current unit and format. Comparisons in StateVariableValueChanged and
        /// writes on click then use the same form as the SV.
        /// </summary>
        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();

            TELTANEX.VALRIBEX.Storage.StateVariable svTemp = GetPrimarySV();

            //Convert OnValue and OffValue into appropriate unit

            if (svTemp != null)
            {
                _onValue = svTemp.ConvertUnitStringTo(_onValue, GetSVUnits(svTemp), Format);
                _offValue = svTemp.ConvertUnitStringTo(_offValue, GetSVUnits(svTemp), Format);
            }
        }

        /// <summary>
        /// Only the first new item is used. The user picks a role in ParameterTypeForm. If that
        /// role is already bound, they confirm the replacement, which detaches the old item and
        /// removes it from _StateVariableItems. The new item's id and address then become the
        /// pending values for the role. Cancelling the type form clears every pending id through
        /// Reset. The method returns the type form's result.
        /// </summary>
        protected override DialogResult ShowParameterAddFormAndUpdateSVItemList(List<StateVariableItem> newParamList = null)
        {
            StateVariableItem newSVItem = null;
            if (newParamList != null && newParamList.Count > 0)
            {
                newSVItem = newParamList[0];
            }

            //Display Parameter selection
            ParameterTypeForm paramTypeDialog = new ParameterTypeForm();
            paramTypeDialog.ShowDialog();

            if (paramTypeDialog.DialogResult == DialogResult.OK)
            {
                switch (paramTypeDialog.SelectedParamType)
                {
                    case Foundation.Enumerations.StatevariableParameterType.Indication:
                        if (_indicationSVItem != null)
                        {
                            DialogResult result = System.Windows.Forms.MessageBox.Show(
                                "This function already has a parameter assigned, are you sure you want to replace it?", "Parameter Assignement",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                            if (result == DialogResult.OK)
                            {
                                //Detach the item, removed it from the SVItem list,  release local reference
                                StateVariableItem svItem = GetIndicationSVItem();
                                svItem.Detach();
                                _StateVariableItems.Remove(svItem);
                                _indicationSVItem.Detach();
                                this._indicationSVItem = null;
                            }
                            else
                            {
                                // Declining the replacement returns the type form's result and
                                // leaves everything as it was.
                                return paramTypeDialog.DialogResult;
                            }
                        }

                        //Add new SVItem to the Control
                        if (newSVItem != null)
                        {
                            NewIndicationSVId = newSVItem.svID;
                            NewIndicationSVAddress = newSVItem.iAddr;
                        }
                        if (newParamList != null && _indicationSVItem != null)
                        {
                            newParamList.Add(_indicationSVItem);
                        }
                        break;

                    case Foundation.Enumerations.StatevariableParameterType.GetSet:
                        if (_buttonSVItem != null)
                        {
                            DialogResult result = System.Windows.Forms.MessageBox.Show(
                                "This function already has a parameter assigned, are you sure you want to replace it?", "Parameter Assignement",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                            if (result == DialogResult.OK)
                            {
                                //Detach the item, removed it from the SVItem list,  release local reference
                                StateVariableItem svItem = GetButtonSVItem();
                                svItem.Detach();
                                _StateVariableItems.Remove(svItem);
                                _buttonSVItem.Detach();
                                this._buttonSVItem = null;
                            }
                            else
                            {
                                return paramTypeDialog.DialogResult;
                            }
                        }

                        //Add new SVItem to the Control
                        NewButtonSVId = newSVItem.svID;
                        NewButtonSVAddress = newSVItem.iAddr;
                        newParamList.Add(_buttonSVItem);
                        break;
                }
                //Known issue detached OnOffButton doesn't reflect color when first attached scenario - fixing all controls
                //that are SV dependant
                UpdateColorIndex();
            }
            else if (paramTypeDialog.DialogResult == DialogResult.Cancel)
            {
                Reset();
            }

            return paramTypeDialog.DialogResult;
        }

        /// <summary>
        /// Shows a notification and returns Cancel once MAX_PARAMETER items are assigned.
        /// Otherwise, for each new item and the role picked, the current item bound by that role's
        /// pending id is queued for removal, the new item becomes that role's pending id, and the
        /// other role takes the first current item with a different id. Example: current item 5 is
        /// the button and indication is unset; choosing Indication for new item 9 queues nothing,
        /// sets indication to 9 and keeps button at 5.
        /// </summary>
        public DialogResult ShowMultipleParamterDialog(List<StateVariableItem> currentParamList, List<StateVariableItem> newSVList, out List<StateVariableItem> paramsToBeRemoved)
        {
            paramsToBeRemoved = new List<StateVariableItem>();

            //Verify Which parameter is missing
            if (currentParamList.Count >= MAX_PARAMETER)
            {
                //They're already 2 parameters assigned.  Just show message.
                new Dialog<Answer>(DialogType.Notification, Answer.Ok, "Assign Parameter",
                    "Selected control can have two parameters only. Kindly remove one of them in order to add a new.",
                    new Answer[] { Answer.Ok });

                return DialogResult.Cancel;
            }

            //Display Parameter selection
            ParameterTypeForm paramTypeDialog = new ParameterTypeForm();
            paramTypeDialog.ShowDialog();

            if (paramTypeDialog.DialogResult == DialogResult.OK)
            {
                foreach (var newSVItem in newSVList)
                {
                    switch (paramTypeDialog.SelectedParamType)
                    {
                        case Foundation.Enumerations.StatevariableParameterType.Indication:
                            UpdateParameterToBeRemovedList(currentParamList, paramsToBeRemoved, _indicationSVItem, _newIndicationSVId);

                            NewIndicationSVId = newSVItem.svID;
                            NewIndicationSVAddress = newSVItem.iAddr;

                            // When no items are assigned yet, the other role is cleared to
                            // INVALID_PARAM_VALUE with a null address.
                            if (currentParamList.Count == 0)
                            {
                                NewButtonSVId = INVALID_PARAM_VALUE;
                                NewButtonSVAddress = null;
                            }
                            else
                            {
                                StateVariableItem tempSV = currentParamList.FirstOrDefault(svitem => svitem.svID != _newIndicationSVId);
                                if (tempSV != null)
                                {
                                    NewButtonSVId = tempSV.svID;
                                    NewButtonSVAddress = tempSV.iAddr;
                                }
                            }
                            break;

                        case Foundation.Enumerations.StatevariableParameterType.GetSet:
                            UpdateParameterToBeRemovedList(currentParamList, paramsToBeRemoved, _buttonSVItem, _newButtonSVId);

                            NewButtonSVId = newSVItem.svID;//ParamId;
                            NewButtonSVAddress = newSVItem.iAddr;

                            if (currentParamList.Count == 0)
                            {
                                NewIndicationSVId = INVALID_PARAM_VALUE;
                                NewIndicationSVAddress = null;
                            }
                            else
                            {
                                StateVariableItem tempSV = currentParamList.FirstOrDefault(svitem => svitem.svID != _newButtonSVId);
                                if (tempSV != null)
                                {
                                    NewIndicationSVId = tempSV.svID;
                                    NewIndicationSVAddress = tempSV.iAddr;
                                }
                            }
                            break;
                    }
                }
            }
            else if (paramTypeDialog.DialogResult == DialogResult.Cancel)
            {
                Reset();
            }
            return paramTypeDialog.DialogResult;
        }

        /// <summary>
        /// Reset all the associated PropertyGrid items to 
        /// default and Update the SVItem List in case the 
        /// User is terminating the parameter selection form and going to a new selection 
        /// </summary>
        private void Reset()
        {
            // Clears only the pending ids and addresses. Items that are already resolved stay
            // until UpdateSVList or a setter replaces them.
            NewButtonSVId = NewIndicationSVId = -1;
            NewButtonSVAddress = NewIndicationSVAddress = null;
        }

        /// <summary>
        /// Update Parameter address
        /// </summary>
        private void UpdateSVList()
        {
            // For each role with a set id, the method first tries an item matching both id and
            // address, then the first item with that id. If the resolved item has no SV, it is
            // looked up again by its own id and address.
            if (_newIndicationSVId > INVALID_PARAM_VALUE)
            {
                StateVariableItem svItemTemp = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == _newIndicationSVId && svitem.iAddr == NewIndicationSVAddress));

                if (svItemTemp == null)
                {
                    //Search the first item in _StateVariableItems that meets the condition.  If the address is wrong we still want the control to work
                    IndicationSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == _newIndicationSVId));
                }
                else
                {
                    IndicationSVItem = svItemTemp;
                }
            }

            if (IndicationSVItem != null)
            {
                if (IndicationSVItem.SV == null)
                {
                    IndicationSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == _indicationSVItem.svID && svitem.iAddr == _indicationSVItem.iAddr));
                }
            }

            if (_newButtonSVId > INVALID_PARAM_VALUE)
            {
                StateVariableItem svItemTemp = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == _newButtonSVId && svitem.iAddr == NewButtonSVAddress));

                if (svItemTemp == null)
                {
                    //Search the first item in _StateVariableItems that meets the condition.  If the address is wrong we still want the control to work
                    ButtonSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == _newButtonSVId));
                }
                else
                {
                    ButtonSVItem = svItemTemp;
                }

                // Resolving the button role reloads the off and on strings from the SV's
                // ParameterMin and ParameterMax, replacing any values entered in the grid.
                if (ButtonSVItem != null && ButtonSVItem.SV != null)
                {
                    _offValue = ButtonSVItem.SV.ParameterMin;
                    _onValue = ButtonSVItem.SV.ParameterMax;
                }
            }

            if (ButtonSVItem != null)
            {
                if (ButtonSVItem.SV == null)
                {
                    ButtonSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == _buttonSVItem.svID && svitem.iAddr == _buttonSVItem.iAddr));
                }
            }

        }

        /// <summary>
        /// Update parameter Addresses based on a List
        /// </summary>
        /// <param name="newSVs"></param>
        private void UpdateSVList(StateVariableItem[] newSVs)
        {
            // Used by Attach. The roles come from each item's ParameterType and the ids from
            // ParamID. A role with no matching item is cleared, and an empty array clears both
            // roles through Reset.
            if (newSVs.Length > 0)
            {
                StateVariableItem newIndSV = newSVs.FirstOrDefault(svitem => svitem.ParameterType == Foundation.Enumerations.StatevariableParameterType.Indication);
                StateVariableItem newButSV = newSVs.FirstOrDefault(svitem => svitem.ParameterType == Foundation.Enumerations.StatevariableParameterType.GetSet);

                //Update IndicationSV Items
                if (newIndSV != null)
                {
                    _newIndicationSVId = newIndSV.ParamID;
                    _newIndicationSVAddress = newIndSV.iAddr;
                }
                else
                {
                    _newIndicationSVId = INVALID_PARAM_VALUE;
                    _newIndicationSVAddress = null;
                }
                //Update Button SV Items
                if (newButSV != null)
                {
                    _newButtonSVId = newButSV.ParamID;
                    _newButtonSVAddress = newButSV.iAddr;
                }
                else
                {
                    _newButtonSVId = INVALID_PARAM_VALUE;
                    _newButtonSVAddress = null;
                }
            }
            else
            {

                Reset();
            }
        }

        /// <summary>
        /// Queues the current item whose svID equals newSVid. This happens only when that id is
        /// set, meaning greater than -1, and present in currentParamList.
        /// </summary>
        private void UpdateParameterToBeRemovedList(List<StateVariableItem> currentParamList, List<StateVariableItem> paramsToBeRemoved, StateVariableItem currentSVItem, int newSVid)
        {
            bool bNewParamInList = currentParamList.Any(svitem => svitem.svID == newSVid);

            if (bNewParamInList && newSVid > INVALID_PARAM_VALUE)
            {
                //Remove current functional parameter
                paramsToBeRemoved.Add(currentParamList.FirstOrDefault(svItem => svItem.svID == newSVid));
            }
        }

        private void UpdateColorIndex()
        {
            if (IndicationSVItem != null && IndicationSVItem.SV != null)
            {
                object currentValue = IndicationSVItem.SV.Value;
            }
        }

        #endregion

        #region Detached Settings

        #region Colors
        /// <summary>
        /// Color1 maps to palette index 0, shown as "Color 0", and so on up to Color64 at index 63.
        /// The setters change the palette without redrawing, so an entry takes effect the next time
        /// SetIndicationColor reads it.
        /// </summary>
        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 0")]
        [Description("The color use when the parameter value is 0.")]
        [DefaultValue("")]
        public Color Color1
        {
            get
            {
                return _colors[0];
            }
            set
            {
                _colors[0] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 1")]
        [Description("The color use when the parameter value is 1.")]
        [DefaultValue("")]
        public Color Color2
        {
            get
            {
                return _colors[1];
            }
            set
            {
                _colors[1] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 2")]
        [Description("The color use when the parameter value is 2.")]
        [DefaultValue("")]
        public Color Color3
        {
            get
            {
                return _colors[2];
            }
            set
            {
                _colors[2] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 3")]
        [Description("The color use when the parameter value is 3.")]
        [DefaultValue("")]
        public Color Color4
        {
            get
            {
                return _colors[3];
            }
            set
            {
                _colors[3] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 4")]
        [Description("The color use when the parameter value is 4.")]
        [DefaultValue("")]
        public Color Color5
        {
            get
            {
                return _colors[4];
            }
            set
            {
                _colors[4] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 5")]
        [Description("The color use when the parameter value is 5.")]
        [DefaultValue("")]
        public Color Color6
        {
            get
            {
                return _colors[5];
            }
            set
            {
                _colors[5] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 6")]
        [Description("The color use when the parameter value is 6.")]
        [DefaultValue("")]
        public Color Color7
        {
            get
            {
                return _colors[6];
            }
            set
            {
                _colors[6] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 7")]
        [Description("The color use when the parameter value is 7.")]
        [DefaultValue("")]
        public Color Color8
        {
            get
            {
                return _colors[7];
            }
            set
            {
                _colors[7] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(300)]
        [DisplayName("Color 8")]
        [Description("The color use when the parameter value is 8.")]
        [DefaultValue("")]
        public Color Color9
        {
            get
            {
                return _colors[8];
            }
            set
            {
                _colors[8] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 9")]
        [Description("The color use when the parameter value is 9.")]
        [DefaultValue("")]
        public Color Color10
        {
            get
            {
                return _colors[9];
            }
            set
            {
                _colors[9] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 10")]
        [Description("The color use when the parameter value is 10.")]
        [DefaultValue("")]
        public Color Color11
        {
            get
            {
                return _colors[10];
            }
            set
            {
                _colors[10] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 11")]
        [Description("The color use when the parameter value is 1.")]
        [DefaultValue("")]
        public Color Color12
        {
            get
            {
                return _colors[11];
            }
            set
            {
                _colors[11] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 12")]
        [Description("The color use when the parameter value is 12.")]
        [DefaultValue("")]
        public Color Color13
        {
            get
            {
                return _colors[12];
            }
            set
            {
                _colors[12] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 13")]
        [Description("The color use when the parameter value is 13.")]
        [DefaultValue("")]
        public Color Color14
        {
            get
            {
                return _colors[13];
            }
            set
            {
                _colors[13] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 14")]
        [Description("The color use when the parameter value is 14.")]
        [DefaultValue("")]
        public Color Color15
        {
            get
            {
                return _colors[14];
            }
            set
            {
                _colors[14] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 15")]
        [Description("The color use when the parameter value is 15.")]
        [DefaultValue("")]
        public Color Color16
        {
            get
            {
                return _colors[15];
            }
            set
            {
                _colors[15] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 16")]
        [Description("The color use when the parameter value is 16.")]
        [DefaultValue("")]
        public Color Color17
        {
            get
            {
                return _colors[16];
            }
            set
            {
                _colors[16] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 17")]
        [Description("The color use when the parameter value is 17.")]
        [DefaultValue("")]
        public Color Color18
        {
            get
            {
                return _colors[17];
            }
            set
            {
                _colors[17] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(400)]
        [DisplayName("Color 18")]
        [Description("The color use when the parameter value is 18.")]
        [DefaultValue("")]
        public Color Color19
        {
            get
            {
                return _colors[18];
            }
            set
            {
                _colors[18] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 19")]
        [Description("The color use when the parameter value is 19.")]
        [DefaultValue("")]
        public Color Color20
        {
            get
            {
                return _colors[19];
            }
            set
            {
                _colors[19] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 20")]
        [Description("The color use when the parameter value is 20.")]
        [DefaultValue("")]
        public Color Color21
        {
            get
            {
                return _colors[20];
            }
            set
            {
                _colors[20] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 21")]
        [Description("The color use when the parameter value is 21.")]
        [DefaultValue("")]
        public Color Color22
        {
            get
            {
                return _colors[21];
            }
            set
            {
                _colors[21] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 22")]
        [Description("The color use when the parameter value is 22.")]
        [DefaultValue("")]
        public Color Color23
        {
            get
            {
                return _colors[22];
            }
            set
            {
                _colors[22] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 23")]
        [Description("The color use when the parameter value is 23.")]
        [DefaultValue("")]
        public Color Color24
        {
            get
            {
                return _colors[23];
            }
            set
            {
                _colors[23] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 24")]
        [Description("The color use when the parameter value is 24.")]
        [DefaultValue("")]
        public Color Color25
        {
            get
            {
                return _colors[24];
            }
            set
            {
                _colors[24] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 25")]
        [Description("The color use when the parameter value is 25.")]
        [DefaultValue("")]
        public Color Color26
        {
            get
            {
                return _colors[25];
            }
            set
            {
                _colors[25] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 26")]
        [Description("The color use when the parameter value is 26.")]
        [DefaultValue("")]
        public Color Color27
        {
            get
            {
                return _colors[26];
            }
            set
            {
                _colors[26] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 27")]
        [Description("The color use when the parameter value is 27.")]
        [DefaultValue("")]
        public Color Color28
        {
            get
            {
                return _colors[27];
            }
            set
            {
                _colors[27] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(500)]
        [DisplayName("Color 28")]
        [Description("The color use when the parameter value is 28.")]
        [DefaultValue("")]
        public Color Color29
        {
            get
            {
                return _colors[28];
            }
            set
            {
                _colors[28] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 29")]
        [Description("The color use when the parameter value is 29.")]
        [DefaultValue("")]
        public Color Color30
        {
            get
            {
                return _colors[29];
            }
            set
            {
                _colors[29] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 30")]
        [Description("The color use when the parameter value is 30.")]
        [DefaultValue("")]
        public Color Color31
        {
            get
            {
                return _colors[30];
            }
            set
            {
                _colors[30] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 31")]
        [Description("The color use when the parameter value is 31.")]
        [DefaultValue("")]
        public Color Color32
        {
            get
            {
                return _colors[31];
            }
            set
            {
                _colors[31] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 32")]
        [Description("The color use when the parameter value is 32.")]
        [DefaultValue("")]
        public Color Color33
        {
            get
            {
                return _colors[32];
            }
            set
            {
                _colors[32] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 33")]
        [Description("The color use when the parameter value is 33.")]
        [DefaultValue("")]
        public Color Color34
        {
            get
            {
                return _colors[33];
            }
            set
            {
                _colors[33] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 34")]
        [Description("The color use when the parameter value is 34.")]
        [DefaultValue("")]
        public Color Color35
        {
            get
            {
                return _colors[34];
            }
            set
            {
                _colors[34] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 35")]
        [Description("The color use when the parameter value is 35.")]
        [DefaultValue("")]
        public Color Color36
        {
            get
            {
                return _colors[35];
            }
            set
            {
                _colors[35] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 36")]
        [Description("The color use when the parameter value is 36.")]
        [DefaultValue("")]
        public Color Color37
        {
            get
            {
                return _colors[36];
            }
            set
            {
                _colors[36] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 37")]
        [Description("The color use when the parameter value is 37.")]
        [DefaultValue("")]
        public Color Color38
        {
            get
            {
                return _colors[37];
            }
            set
            {
                _colors[37] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(600)]
        [DisplayName("Color 38")]
        [Description("The color use when the parameter value is 38.")]
        [DefaultValue("")]
        public Color Color39
        {
            get
            {
                return _colors[38];
            }
            set
            {
                _colors[38] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 39")]
        [Description("The color use when the parameter value is 39.")]
        [DefaultValue("")]
        public Color Color40
        {
            get
            {
                return _colors[39];
            }
            set
            {
                _colors[39] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 40")]
        [Description("The color use when the parameter value is 40.")]
        [DefaultValue("")]
        public Color Color41
        {
            get
            {
                return _colors[40];
            }
            set
            {
                _colors[40] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 41")]
        [Description("The color use when the parameter value is 41.")]
        [DefaultValue("")]
        public Color Color42
        {
            get
            {
                return _colors[41];
            }
            set
            {
                _colors[41] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 42")]
        [Description("The color use when the parameter value is 42.")]
        [DefaultValue("")]
        public Color Color43
        {
            get
            {
                return _colors[42];
            }
            set
            {
                _colors[42] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 43")]
        [Description("The color use when the parameter value is 43.")]
        [DefaultValue("")]
        public Color Color44
        {
            get
            {
                return _colors[43];
            }
            set
            {
                _colors[43] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 44")]
        [Description("The color use when the parameter value is 44.")]
        [DefaultValue("")]
        public Color Color45
        {
            get
            {
                return _colors[44];
            }
            set
            {
                _colors[44] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 45")]
        [Description("The color use when the parameter value is 45.")]
        [DefaultValue("")]
        public Color Color46
        {
            get
            {
                return _colors[45];
            }
            set
            {
                _colors[45] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 46")]
        [Description("The color use when the parameter value is 46.")]
        [DefaultValue("")]
        public Color Color47
        {
            get
            {
                return _colors[46];
            }
            set
            {
                _colors[46] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 47")]
        [Description("The color use when the parameter value is 47.")]
        [DefaultValue("")]
        public Color Color48
        {
            get
            {
                return _colors[47];
            }
            set
            {
                _colors[47] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(700)]
        [DisplayName("Color 48")]
        [Description("The color use when the parameter value is 48.")]
        [DefaultValue("")]
        public Color Color49
        {
            get
            {
                return _colors[48];
            }
            set
            {
                _colors[48] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 49")]
        [Description("The color use when the parameter value is 49.")]
        [DefaultValue("")]
        public Color Color50
        {
            get
            {
                return _colors[49];
            }
            set
            {
                _colors[49] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 50")]
        [Description("The color use when the parameter value is 50.")]
        [DefaultValue("")]
        public Color Color51
        {
            get
            {
                return _colors[50];
            }
            set
            {
                _colors[50] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 51")]
        [Description("The color use when the parameter value is 51.")]
        [DefaultValue("")]
        public Color Color52
        {
            get
            {
                return _colors[51];
            }
            set
            {
                _colors[51] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 52")]
        [Description("The color use when the parameter value is 52.")]
        [DefaultValue("")]
        public Color Color53
        {
            get
            {
                return _colors[52];
            }
            set
            {
                _colors[52] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 53")]
        [Description("The color use when the parameter value is 53.")]
        [DefaultValue("")]
        public Color Color54
        {
            get
            {
                return _colors[53];
            }
            set
            {
                _colors[53] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 54")]
        [Description("The color use when the parameter value is 54.")]
        [DefaultValue("")]
        public Color Color55
        {
            get
            {
                return _colors[54];
            }
            set
            {
                _colors[54] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 55")]
        [Description("The color use when the parameter value is 55.")]
        [DefaultValue("")]
        public Color Color56
        {
            get
            {
                return _colors[55];
            }
            set
            {
                _colors[55] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 56")]
        [Description("The color use when the parameter value is 56.")]
        [DefaultValue("")]
        public Color Color57
        {
            get
            {
                return _colors[56];
            }
            set
            {
                _colors[56] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 57")]
        [Description("The color use when the parameter value is 57.")]
        [DefaultValue("")]
        public Color Color58
        {
            get
            {
                return _colors[57];
            }
            set
            {
                _colors[57] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 58")]
        [Description("The color use when the parameter value is 58.")]
        [DefaultValue("")]
        public Color Color59
        {
            get
            {
                return _colors[58];
            }
            set
            {
                _colors[58] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 59")]
        [Description("The color use when the parameter value is 59.")]
        [DefaultValue("")]
        public Color Color60
        {
            get
            {
                return _colors[59];
            }
            set
            {
                _colors[59] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 60")]
        [Description("The color use when the parameter value is 60.")]
        [DefaultValue("")]
        public Color Color61
        {
            get
            {
                return _colors[60];
            }
            set
            {
                _colors[60] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 61")]
        [Description("The color use when the parameter value is 61.")]
        [DefaultValue("")]
        public Color Color62
        {
            get
            {
                return _colors[61];
            }
            set
            {
                _colors[61] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 62")]
        [Description("The color use when the parameter value is 62.")]
        [DefaultValue("")]
        public Color Color63
        {
            get
            {
                return _colors[62];
            }
            set
            {
                _colors[62] = value;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(800)]
        [DisplayName("Color 63")]
        [Description("The color use when the parameter value is 63.")]
        [DefaultValue("")]
        public Color Color64
        {
            get
            {
                return _colors[63];
            }
            set
            {
                _colors[63] = value;
            }
        }

        /// <summary>
        /// Lets code set the fill color directly and redraw. EvaluateState, SetIndicationColor or
        /// design-mode drawing may replace it later.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color ActiveColor
        {
            get
            {
                return _activeColor;
            }
            set
            {
                _activeColor = value;
                InvalidateEx();
            }
        }
        #endregion
        /// <summary>
        /// Excluded from copy and paste and from designer serialization. The polygon persists only
        /// through WriteVertices and ReadComplexProperties. Setting it redraws at once.
        /// </summary>
        [TeltaNexCopyPasteProperty(false)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point[] Vertices
        {
            get { return _vertices; }
            set
            {
                _vertices = value;
                InvalidateEx();
            }
        }

        #region Transparency
        [PropertyOrder(200)]
        [DisplayName("Transparency")]
        [Description("Percent Transparent, between 0 (opaque) and 90 (very transparent).")]
        [Category("\t\t\t\t\tAppearance"), DefaultValue(90.0f)]
        public float Transparency
        {
            get { return _transparency; }
            // Values outside 0..90 are ignored and the old value is kept, so 95 is simply dropped.
            // ReadProperties also goes through this check.
            set
            {
                if ((value >= 0.0f) && (value <= 90.0f))
                {
                    _transparency = value;
                    InvalidateEx();
                }
            }
        }

        [PropertyOrder(225)]
        [DisplayName("Hover Transparency")]
        [Description("Percent transparent when the mouse is over the region.")]
        [Category("\t\t\t\t\tAppearance"), DefaultValue(80.0f)]
        public float HoverTransparency
        {
            get { return _hoverTransparency; }
            // Same 0..90 rule. DrawFast uses this value instead of Transparency while
            // _mouseInRegion is set.
            set
            {
                if ((value >= 0.0f) && (value <= 90.0f))
                {
                    _hoverTransparency = value;
                    InvalidateEx();
                }
            }
        }
        #endregion

        #region Border Definition
        /// <summary>
        /// The outline is drawn with DrawPolygon in this color at BorderWidth. A transparent color
        /// leaves no visible outline.
        /// </summary>
        [PropertyOrder(250)]
        [DisplayName("Border Color")]
        [Description("The color for the border. Set to transparent to turn off.")]
        [Category("\t\t\t\t\tAppearance"), DefaultValue(typeof(Color), "Black")]
        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                InvalidateEx();
            }
        }

        [PropertyOrder(260)]
        [DisplayName("Border Width")]
        [Description("The width for the border in pixels.")]
        [Category("\t\t\t\t\tAppearance"), DefaultValue(1.0f)]
        public float BorderWidth
        {
            get { return _borderWidth; }
            // Widths outside 0..20 pixels are ignored and the old width is kept.
            set
            {
                if ((value >= 0f) && (value <= 20f))
                {
                    _borderWidth = value;
                    InvalidateEx();
                }
            }
        }
        #endregion
        #endregion


        #region TeltaNexLiveControl Method Overrides

        /// <summary>
        /// Returns this control itself.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TeltaNexControl DesignerControl
        {
            get { return this; }
        }

        /// <summary>
        /// Grab and modify the control's hidden property collection, which is used at run-
        ///   time when setting a control visible/invisible.
        /// </summary>
        public override ArrayList HiddenProperties
        {
            // Appends these property names to the base list of properties hidden at run time and
            // returns the result.
            get
            {
                ArrayList props = base.HiddenProperties;
                props.Add("AccessibleDescription");
                props.Add("AccessibleName");
                props.Add("AccessibleRole");
                props.Add("RightToLeft");
                props.Add("AllowDrop");
                props.Add("ContextMenu");
                props.Add("Enabled");
                props.Add("ImeMode");
                props.Add("Locked");
                props.Add("CausesValidation");
                props.Add("Modifiers");
                props.Add("AutoScroll");
                props.Add("AutoScrollMargin");
                props.Add("AutoScrollMinSize");
                props.Add("ResetParamString");
                props.Add("Cursor");
                props.Add("Visible");
                props.Add("DynamicProperties");
                props.Add("Tag");
                props.Add("DataBindings");
                props.Add("Anchor");
                props.Add("Dock");
                props.Add("DockPadding");
                props.Add("BackgroundImage");
                props.Add("BackgroundImageInfo");
                props.Add("Font");
                props.Add("TabStop");
                props.Add("TabIndex");
                props.Add("TabStopUser");
                props.Add("TabIndexUser");
                props.Add("ForeColor");
                props.Add("BackColor");
                props.Add("ToolTipText");
                props.Add("OverrideAlert");
                return props;
            }
        }

        /// <summary>
        /// Renders into an off-screen bitmap the size of the control: background, then the polygon
        /// through DrawFast, then the highlight. The bitmap is copied unscaled in one call, and
        /// both the bitmap and its Graphics are disposed afterwards.
        /// </summary>
        public override void Draw(Graphics gr)
        {
            UndoExTransparentStyle();

            Bitmap bmp = new Bitmap(Width, Height);
            Graphics bmpGraphics = Graphics.FromImage(bmp);

            DrawBackground(bmp, bmpGraphics);
            DrawFast(bmpGraphics);
            DrawHighlightImage(bmpGraphics, bmp, ClientRectangle);

            // Draw complete bitmap
            gr.DrawImageUnscaled(bmp, ClientRectangle);

            bmpGraphics.Dispose();
            bmp.Dispose();
        }

        public void DrawFast(Graphics dc)
        {
            // When live, the background is painted first. In design mode the off color is forced
            // so the designer always shows the off state.
            if (!DesignMode)
            {
                DrawFastBackground(dc);
            }
            else
            {
                _activeColor = _offColor;
            }

            // Creates the default polygon for the current Width and Height the first time the
            // control is drawn.
            if (_vertices == null)
            {
                RegionControl.CreateInitialVertices(ref _vertices, Width, Height);
            }

            int fillAlpha = 0;
            Color fillColor;

            // When hovered, alpha comes from HoverTransparency and each RGB channel is scaled by
            // 1.05 and capped at 255, so 200 becomes 210 and 250 becomes 255. In both branches
            // alpha is capped at _activeColor.A. A palette color, which has alpha 100, is
            // therefore never more opaque than 100, even at 0 percent transparency.
            if (_mouseInRegion)
            {
                fillAlpha = (int)(255 - (255 * _hoverTransparency / 100.0f));
                if (fillAlpha > _activeColor.A)
                {
                    fillAlpha = _activeColor.A;
                }
                int r = (int)(_activeColor.R * (1.05f));
                if (r > 255)
                {
                    r = 255;
                }

                int g = (int)(_activeColor.G * (1.05f));
                if (g > 255)
                {
                    g = 255;
                }

                int b = (int)(_activeColor.B * (1.05f));
                if (b > 255)
                {
                    b = 255;
                }

                fillColor = Color.FromArgb(fillAlpha, r, g, b);
            }
            else
            {
                // Example: a Transparency of 90 gives 255 - 229.5 = 25.5, which truncates to 25.
                fillAlpha = (int)(255 - (255 * _transparency / 100.0f));
                if (fillAlpha > _activeColor.A)
                {
                    fillAlpha = _activeColor.A;
                }

                fillColor = Color.FromArgb(fillAlpha, _activeColor.R, _activeColor.G, _activeColor.B);
            }

            // Anti-aliasing is on only for the fill and outline. The caller's smoothing mode is
            // restored before the alert icon is drawn.
            SmoothingMode origSM = dc.SmoothingMode;
            dc.SmoothingMode = SmoothingMode.AntiAlias;

            SolidBrush fillBrush = new SolidBrush(fillColor);
            dc.FillPolygon(fillBrush, _vertices);
            fillBrush.Dispose();

            Pen lineColor = new Pen(_borderColor, _borderWidth);
            dc.DrawPolygon(lineColor, _vertices);
            lineColor.Dispose();

            dc.SmoothingMode = origSM;

            this.DrawAlerts(dc);
        }

        /// <summary>
        /// Unless OverrideAlert is set, Detached draws the red icon and Unattached draws the normal
        /// one, 8 pixels in from the right edge and 4 from the top. Attached draws nothing.
        /// </summary>
        private void DrawAlerts(Graphics dc)
        {
            if (!OverrideAlert)
            {
                if (_controlAttachMode == ControlAttachMode.Detached)
                {
                    int offset = 4;
                    dc.DrawImage(base.AlertIconRed, Width - base.AlertIconRed.Width - 8, offset);
                }
                else if (_controlAttachMode == ControlAttachMode.Unattached)
                {
                    int offset = 4;
                    dc.DrawImage(base.AlertIcon, Width - base.AlertIcon.Width - 8, offset);
                }
            }
        }

        #endregion // TeltaNexLiveControl Method overrides

        #region Event Handlers

        /// <summary>OnLoad event override to initialize a list of state variables.</summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Initialize must run after base.OnLoad. The state is evaluated only when live and
            // created, so the designer keeps the off color.
            base.OnLoad(e);

            // Get the state variables
            Initialize();

            if (!DesignMode && Created)
                EvaluateState();

        }
        /// <summary>
        /// The connected flag is not used. The whole attach mode is assessed again, and the control
        /// redraws only when the mode actually changed.
        /// </summary>
        void SystemFunction_ConnectionChanged(bool connected)
        {
            var oldAttachMode = this._controlAttachMode;

            // Update the Attach Mode
            this.AssessControlAttachMode();

            // Redraw the control only if the attach mode changed
            if (this._controlAttachMode != oldAttachMode)
                this.InvalidateEx();
        }

        /// <summary>
        /// Raised by either logic once ActivateStateLogic has subscribed. It recomputes the state
        /// and color and redraws.
        /// </summary>
        private void DeviceStateChanged()
        {
            this.EvaluateState();
        }

        /// <summary>
        /// Any change to a watched object re-assesses the attach mode and always redraws.
        /// </summary>
        public override void ObjectChanged(object Sender, TELTANEX.VALRIBEX.Storage.Object obj, ulong type)
        {
            AssessControlAttachMode();
            InvalidateEx();
        }
        #endregion // Event Handlers

        #region TeltaNexControl Overrides
        /// <summary>
        /// Returns at once when the base already judged the control Attached. Otherwise: no nodes
        /// in either logic gives Unattached; a missing node in either logic gives Detached with a
        /// state-logic message; anything else gives Attached. System functions are checked after
        /// that.
        /// </summary>
        public override void AssessControlAttachMode()
        {
            base.AssessControlAttachMode();

            if (_controlAttachMode == ControlAttachMode.Attached)
            {
                return;
            }

            if ((_onStateLogic == null || _onStateLogic.Nodes.Count == 0) &&
                (_partialStateLogic == null || _partialStateLogic.Nodes.Count == 0))
            {
                base._controlAttachMode = ControlAttachMode.Unattached;
                base.AlertString = s_unattachedString;
            }
            else if (_onStateLogic.IsAnyNodeMissing() || _partialStateLogic.IsAnyNodeMissing())
            {
                base._controlAttachMode = ControlAttachMode.Detached;
                base.AlertString = "Invalid device in state logic";
            }
            else
            {
                base._controlAttachMode = ControlAttachMode.Attached;
                base.AlertString = "";
            }

            // Every function except ExecuteCustomScene gets CheckAccessControl. The first
            // disconnected one marks the control detached and ends the scan. If at least one
            // function is connected and none is disconnected, an Unattached result is raised to
            // Attached.
            bool detached = false;
            bool bAnyConnected = false;

            if (_systemFunctions != null)
            {
                foreach (SystemFunction systemFunction in _systemFunctions)
                {
                    if (systemFunction.Type != SystemFunctionType.ExecuteCustomScene)
                    {
                        systemFunction.CheckAccessControl(this);

                        if (systemFunction.IsConnected)
                        {
                            bAnyConnected = true;
                        }
                        else
                        {
                            detached = true;
                            break;
                        }
                    }
                }
            }

            // The default unattached text is replaced rather than extended. Other text gets a
            // newline before the system-function message, giving, for example, "Invalid device in
            // state logic" and the function message on two lines.
            if (detached)
            {
                if (base.AlertString == s_unattachedString)
                {
                    base.AlertString = "";
                }
                else if (base.AlertString.Length > 0)
                {
                    base.AlertString += "\n";
                }

                base.AlertString += "System functions not configured properly";

                base._controlAttachMode = ControlAttachMode.Detached;

                return;
            }
            else if (bAnyConnected && base._controlAttachMode == ControlAttachMode.Unattached)
            {
                base._controlAttachMode = ControlAttachMode.Attached;
                base.AlertString = "";
            }

        }

        #endregion

        #region TeltaNexControl Overrides
        /// <summary>
        /// For On or Partial, adds one menu item per node of the matching logic before the base
        /// items. Each item has a 16x16 icon: a grey circle filled with the active color when any
        /// device state of the node is true, or dark grey otherwise. The item text is the node, " -
        /// ", then the node's events joined by " or ". GotoDevice parses this text.
        /// </summary>
        public override void SetupContextMenu()
        {
            if (_activeState != RegionState.Off)
            {
                DeviceStateLogic deviceStateLogic = null;
                if (_activeState == RegionState.On)
                {
                    deviceStateLogic = _onStateLogic;
                }
                else
                {
                    deviceStateLogic = _partialStateLogic;
                }

                Rectangle CircleRect = new Rectangle(0, 0, 14, 14);
                Rectangle CircleRect2 = new Rectangle(2, 2, 12, 12);

                foreach (string node in deviceStateLogic.Nodes)
                {
                    Bitmap ChecksBitmap = new Bitmap(16, 16);

                    Graphics graphics = Graphics.FromImage(ChecksBitmap);
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;

                    string strErrors = null;
                    int nTrues = 0;
                    List<DeviceStateLogic.DeviceState> deviceStateList = deviceStateLogic.GetDeviceState(node);

                    for (int i = 0; i < deviceStateList.Count; i++)
                    {
                        if (deviceStateList[i].State == true)
                        {
                            nTrues++;
                        }

                        if (deviceStateList[i].Event != null)
                        {
                            strErrors += deviceStateList[i].Event;

                            if (i != deviceStateList.Count - 1)
                            {
                                strErrors += " or ";
                            }
                        }
                    }

                    if (nTrues > 0)
                    {
                        graphics.FillEllipse(new SolidBrush(Color.Gray), CircleRect);
                        graphics.FillEllipse(new SolidBrush(_activeColor), CircleRect2);
                    }
                    else
                    {
                        graphics.FillEllipse(new SolidBrush(Color.Gray), CircleRect);
                        graphics.FillEllipse(new SolidBrush(Color.DarkGray), CircleRect2);
                    }

                    _contexMenuStrip.Items.Add(node + " - " + strErrors, ChecksBitmap, GotoDevice);
                }
            }

            base.SetupContextMenu();
        }

        /// <summary>
        /// After the base attach, pending ids are set from the roles of the current SV items.
        /// Refresh then resolves them into items and repaints.
        /// </summary>
        public override void Attach()
        {
            base.Attach();

            UpdateSVList(StateVariableItems);
            this.Refresh();
        }

        /// <summary>
        /// Reloads the off and on strings from the button SV's ParameterMin and ParameterMax, and
        /// the toggle from its unit value, before the base finishes attaching and the control
        /// refreshes.
        /// </summary>
        public override void Attached()
        {
            if (_buttonSVItem != null && _buttonSVItem.SV != null)
            {

                //Update OnValue, OffValue and _state during normal control Attaching process
                _offValue = _buttonSVItem.SV.ParameterMin;
                _onValue = _buttonSVItem.SV.ParameterMax;
                _state = Convert.ToBoolean(_buttonSVItem.SV.UnitValue);
            }

            base.Attached();
            this.Refresh();
        }

        /// <summary>
        /// After the base recomputes access, the control is forced to be writable and not greyed.
        /// </summary>
        public override void StateVariableAccessChanged()
        {
            base.StateVariableAccessChanged();

            base.IsWriteable = true;
            base.Greyed = false;
        }

        #endregion // TeltaNexControl Overrides

        #region Mouse event overrides

        /// <summary>
        /// A press outside the polygon is handed to a parent implementing IHProRegionButtonParent
        /// for routing. A press inside gets only the base handling.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (HitTest(e.X, e.Y) == false)
            {
                IHProRegionButtonParent parent = Parent as IHProRegionButtonParent;
                if (parent != null)
                {
                    parent.RouteMouseEvent(this, e, RoutedMouseEvent.OnMouseDown);
                }
            }
        }

        /// <summary>
        /// Outside clicks are routed the same way. An inside left click with hover set runs every
        /// system function, then toggles and writes the button SV.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (HitTest(e.X, e.Y) == false)
            {
                IHProRegionButtonParent parent = Parent as IHProRegionButtonParent;
                if (parent != null)
                {
                    parent.RouteMouseEvent(this, e, RoutedMouseEvent.OnMouseClick);
                }
            }
            else
            {
                if (e.Button == MouseButtons.Left && _mouseInRegion == true)
                {
                    // Execute the pressed system control functions
                    List<SystemFunction> systemFunctions = new List<SystemFunction>();
                    // The functions run from a copy of the list, so a function that changes
                    // _systemFunctions while running does not break the enumeration.
                    foreach (SystemFunction systemFunction in _systemFunctions)
                    {
                        systemFunctions.Add(systemFunction);
                    }

                    foreach (SystemFunction systemFunction in systemFunctions)
                    {
                        systemFunction.Execute();
                    }


                    // A write happens only when the button SV exists, is not a sensor, and both
                    // value strings are non-blank. The new _state picks the off or on string, and
                    // the change is announced as a User change.
                    if (_buttonSVItem != null && _buttonSVItem.SV != null && !string.IsNullOrWhiteSpace(_offValue) && !string.IsNullOrWhiteSpace(_onValue))
                    {
                        if (ButtonSVItem.SV.IsSensor == false)
                        {
                            this.UserChangeState();
                            if (_state == false)
                            {
                                _buttonSVItem.SV.SetUnitString(_buttonSVItem.SV.UnitType, _offValue);
                            }
                            else
                            {
                                _buttonSVItem.SV.SetUnitString(_buttonSVItem.SV.UnitType, _onValue);
                            }
                            _buttonSVItem.SV.FireChangeNotification(this, eSvChangeType.User);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every move is routed to the parent, which decides hover and calls the backdoor methods
        /// below.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            IHProRegionButtonParent parent = Parent as IHProRegionButtonParent;
            if (parent != null)
            {
                parent.RouteMouseMove(this, e);
            }


        }

        /// <summary>
        /// A double click outside the polygon is routed to the parent, the same way as a press.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (HitTest(e.X, e.Y) == false)
            {
                IHProRegionButtonParent parent = Parent as IHProRegionButtonParent;
                if (parent != null)
                {
                    parent.RouteMouseEvent(this, e, RoutedMouseEvent.OnMouseDoubleClick);
                }
            }
        }

        /// <summary>An Internal mouse enter event used to pass hot tracking to a control.</summary>
        /// <param name="e">Event args.</param>
        internal override void OnMouseEnterBackdoor(EventArgs e)
        {
            // Called by the routing parent rather than by the framework. It turns hover on and
            // redraws.
            _mouseInRegion = true;
            InvalidateEx();
        }

        /// <summary>A Mouse leave event handler.</summary>
        /// <param name="e">Event args.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            IHProRegionButtonParent parent = Parent as IHProRegionButtonParent;
            if (parent != null)
            {
                parent.RouteMouseLeave(e);
            }
        }

        /// <summary>An internal mouse leave event used to pass hot tracking to a control.</summary>
        /// <param name="e">Event args.</param>
        internal override void OnMouseLeaveBackdoor(EventArgs e)
        {
            // Turns hover off and redraws. The next DrawFast uses the normal transparency again.
            _mouseInRegion = false;
            InvalidateEx();
        }

        #endregion

        #region Drag event overrides

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
        }

        /// <summary>
        /// A dropped panel toolbox item replaces all system functions with one launch function for
        /// the item's first panel name. For a custom panel, the form id is looked up through
        /// SystemFunctionMediator. The setter rewires the handlers.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            PanelToolboxItem draggedItem = drgevent.Data.GetData(typeof(PanelToolboxItem)) as PanelToolboxItem;
            if (draggedItem != null)
            {
                SystemFunction systemFunction = null;
                switch (draggedItem.SystemFunctionType)
                {
                    case SystemFunctionType.LaunchCustomPanel:
                        systemFunction = new LaunchCustomPanelFunction(SystemFunctionMediator.GetCustomPanelFormId(draggedItem.ControlPanelNames[0]), draggedItem.ControlPanelNames[0]);
                        break;
                    case SystemFunctionType.LaunchMasterPanel:
                        systemFunction = new LaunchMasterPanelFunction(draggedItem.ControlPanelNames[0]);
                        break;
                }

                List<SystemFunction> newList = new List<SystemFunction>();
                newList.Add(systemFunction);
                this.SystemFunctions = newList;
            }
        }
        #endregion

        #region Public Member functions

        /// <summary>Performs a hit test in our region to determine if the specific x and y location is
        /// part of us.</summary>
        /// <param name="xx"></param>
        /// <param name="yy"></param>
        public bool HitTest(int xx, int yy)
        {
            // Returns whether the point lies inside the polygon. _vertices must already exist,
            // which the first draw or a load ensures.
            return RegionControl.IsPointWithinRegion(xx, yy, _vertices);
        }

        /// <summary>
        /// Retrieves the vertex operation and the associated vertex.
        /// If the mouse is near the region border, the operation will be
        /// set to VertexOperation.ADD along with the new vertex, idx will
        /// contain the index to the mid-point to insert the new vertex.
        /// In the case of a DELETE vertex operation, idx will contain the
        /// index of the vertex to delete.
        /// </summary>
        /// <param name="pnt">Mouse location</param>
        /// <returns>VertexOperation: ADD/DELETE</returns>
        public VertexOperation GetVertexOperation(Point pnt)
        {
            // Stores the operation, index and point in fields. DoVertexOperation must follow
            // before any other call to this method, or it applies the newer result.
            _vertOp = RegionControl.GetVertexOperation(pnt, _vertices, ref _vertOpIdx, ref _vertOpPnt);

            return _vertOp;
        }

        /// <summary>
        /// Performs the vertex operation last retrieved by GetVertexOperation.
        /// </summary>
        public void DoVertexOperation()
        {
            // ADD inserts the stored point right after vertex _vertOpIdx: with four vertices and
            // index 1 the result is v0, v1, p, v2, v3. DELETE removes that vertex: index 2 of four
            // gives v0, v1, v3. The new array goes through Vertices, which redraws, and the old
            // and new arrays are recorded for undo.
            if (_vertOp == VertexOperation.NONE)
            {
                return;
            }

            Point[] origVerts = _vertices;
            Point[] newVerts = null;

            if (_vertOp == VertexOperation.ADD)
            {
                newVerts = new Point[_vertices.Length + 1];

                int j = 0;
                for (int i = 0; i < _vertices.Length; i++)
                {
                    newVerts[j++] = _vertices[i];

                    if (i == _vertOpIdx)
                    {
                        newVerts[j++] = _vertOpPnt;
                    }
                }
            }
            else if (_vertOp == VertexOperation.DELETE)
            {
                newVerts = new Point[_vertices.Length - 1];

                int j = 0;
                for (int i = 0; i < _vertices.Length; i++)
                {
                    if (i != _vertOpIdx)
                    {
                        newVerts[j++] = _vertices[i];
                    }
                }
            }

            Vertices = newVerts;

            MakeVertexChangeUndo(origVerts, newVerts);
        }

        /// <summary>
        /// Records an undo entry only when the control is not in InDevStudioMode.
        /// </summary>
        public void MakeVertexChangeUndo(Point[] origVerts, Point[] newVerts)
        {
            if (!InDevStudioMode)
            {
                RegionControl.MakeVertexChangeUndo(this, origVerts, newVerts);
            }
        }

        #endregion // Public Member functions

        #region Private member functions

        /// <summary>
        /// Starts from Off, then tries Partial, then On. Each is tried only when its logic has both
        /// nodes and node events and Evaluate returns true. On comes last, so it wins when both
        /// hold.
        /// </summary>
        private void EvaluateState()
        {
            _activeColor = _offColor;
            _activeState = RegionState.Off;

            if (_partialStateLogic.Nodes.Count > 0 && _partialStateLogic.NodeEventList.Count > 0)
            {
                if (_partialStateLogic.Evaluate() == true)
                {
                    _activeColor = _partialColor;
                    _activeState = RegionState.Partial;
                }
            }

            // We want on to override partial since on/partial are "and'ed" together.
            if (_onStateLogic.Nodes.Count > 0 && _onStateLogic.NodeEventList.Count > 0)
            {
                if (_onStateLogic.Evaluate() == true)
                {
                    _activeColor = _onColor;
                    _activeState = RegionState.On;
                }
            }

            InvalidateEx();
        }

        /// <summary>
        /// Puts each logic into active mode and subscribes DeviceStateChanged.
        /// ReadComplexProperties calls it for live controls after loading the logic.
        /// </summary>
        public void ActivateStateLogic()
        {
            if (_onStateLogic != null)
            {
                _onStateLogic.GoActive();
                _onStateLogic.DeviceStateChanged += this.DeviceStateChanged;
            }
            if (_partialStateLogic != null)
            {
                _partialStateLogic.GoActive();
                _partialStateLogic.DeviceStateChanged += this.DeviceStateChanged;
            }
        }

        #endregion // Private member functions

        #region System Control Function Event Handlers
        /// <summary>
        /// Menu handler. The node name is the text before " -", as SetupContextMenu writes it, and
        /// is looked up through the on-state logic. The wait cursor is shown meanwhile and restored
        /// at the end.
        /// </summary>
        public void GotoDevice(object sender, EventArgs e)
        {
            Cursor cur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            ToolStripDropDownItem stripitem = (ToolStripDropDownItem)sender;
            int index = stripitem.Text.IndexOf(" -");

            string str = stripitem.Text.Substring(0, index);
            Node node = _onStateLogic.GetNode(str);

            // Check to see if they have access rights
            ISession session = AccessControlProvider.Manager.CurrentSessionAccessor;
            // With no current session every user is allowed. The node's own form factory is tried
            // first, and a DefaultObjectEditor on its first virtual device is used when that
            // returns null.
            bool isAllowed = (session == null) ? true : session.IsAllowedGuiFunction(GuiFunctionIndexes.Control_Object_Miscellaneous);

            if (node != null)
            {
                if (isAllowed)
                {
                    FormId form = new FormId(node.Address, 0, 0);
                    FormProxy proxy = node.FormFactory(form, TeltaNexApplication.DeviceFormDisplayMode);
                    if (proxy == null)
                    {
                        DefaultObjectEditor form1=new DefaultObjectEditor(node.VirtualDevices[0]);
                        FormsAvailable fa = new FormsAvailable(1);
                        proxy = new FormProxy(form1, form, fa, FormTypes.Control);

                    }
                    TeltaNexApplication.IDisplayPanel.DisplayPanel(proxy);
                }
            }

            Cursor.Current = cur;
        }



        #endregion // System Control Function Event Handlers

        #region Readdressable Support

        /// <summary>
        /// Collects keys of devices referenced by both logics' node strings and by system functions
        /// with a nonzero address. Address 0 and unknown nodes are skipped, and the HashSet drops
        /// duplicates.
        /// </summary>
        public override HashSet<IVenueElementKey> GetReaddressableDeviceKeys()
        {
            base.GetReaddressableDeviceKeys();

            HashSet<IVenueElementKey> deviceKeys = new HashSet<IVenueElementKey>();

            NodeCollectionManager manager = NodeCollectionManager.Instance;

            foreach (string node in _onStateLogic.Nodes)
            {
                ushort nAddress = DeviceStateLogic.GetAddressFromNodeString(node);
                Node newNode = manager.GetNodeByAddress(nAddress);
                if ((nAddress != (ushort)0) && (newNode != null))
                {
                    deviceKeys.Add(newNode.Key);
                }
            }

            foreach (string node in _partialStateLogic.Nodes)
            {
                ushort nAddress = DeviceStateLogic.GetAddressFromNodeString(node);
                Node newNode = manager.GetNodeByAddress(nAddress);
                if ((nAddress != (ushort)0) && (newNode != null))
                {
                    deviceKeys.Add(newNode.Key);
                }
            }

            foreach (SystemFunction function in _systemFunctions)
            {
                if (function.HasDeviceAddress && (function.DeviceAddress != 0))
                {
                    Node newNode = NodeCollectionManager.Instance.GetNodeByAddress(function.DeviceAddress);
                    if (newNode != null)
                    {
                        deviceKeys.Add(newNode.Key);
                    }
                }
            }

            return deviceKeys;
        }

        /// <summary>
        /// Returns true if the control is currently in a state where loosely addressed devices can be readdressed.  Used
        /// during an automatic BladeSense or RCP loads, to re-address unknown devices by IDN and position.
        /// </summary>
        /// <returns></returns>
        public override bool IsLooseReaddressable()
        {
            // Returns false as soon as any function lacks a loose address or either logic has
            // non-standard device states. With no functions, only the two logics decide.
            foreach (SystemFunction function in _systemFunctions)
            {
                if (!function.HasLooseDeviceAddress)
                {
                    return false;
                }
            }

            if (!_onStateLogic.AreDeviceStatesStandard())
            {
                return false;
            }

            if (!_partialStateLogic.AreDeviceStatesStandard())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the class ID of the device with the given address that is referenced by this control's
        /// state logic or system functions.
        /// </summary>
        /// <param name="addr">Device address</param>
        /// <returns>The class ID, or 0 if the address is not referenced.</returns>
        public override ushort GetClassIDFromAddress(ushort addr)
        {
            // Searches the on logic first, then the partial logic, then the system functions, and
            // the first match wins. A function match counts only if its node is known. Returns 0
            // when nothing references addr.
            base.GetClassIDFromAddress(addr);

            foreach (string node in _onStateLogic.Nodes)
            {
                ushort nAddress = DeviceStateLogic.GetAddressFromNodeString(node);
                if (nAddress == addr)
                {
                    return DeviceStateLogic.GetClassIDFromNodeString(node);
                }
            }

            foreach (string node in _partialStateLogic.Nodes)
            {
                ushort nAddress = DeviceStateLogic.GetAddressFromNodeString(node);
                if (nAddress == addr)
                {
                    return DeviceStateLogic.GetClassIDFromNodeString(node);
                }
            }

            foreach (SystemFunction function in _systemFunctions)
            {
                if (function.DeviceAddress == addr)
                {
                    Node n = NodeCollectionManager.Instance.GetNodeByAddress(addr);

                    if (n != null)
                        return n.ClassID;
                }
            }

            return (ushort)0;
        }

        /// <summary>
        /// Re-addresses the state logic nodes and system functions of this control
        /// according to the provided address map.
        /// </summary>
        /// <param name="addressMap">Map of current addresses to new addresses</param>
        public override void Readdress(Dictionary<ushort, ushort> addressMap)
        {
            // A node string is rewritten in place only when its address is in the map and the new
            // address belongs to a known node. Otherwise the entry is left as it was.
            for (var counter = 0; counter < _onStateLogic.Nodes.Count; counter++)
            {
                var origNode = _onStateLogic.Nodes[counter];

                var curAddress = DeviceStateLogic.GetAddressFromNodeString(origNode);
                if (addressMap.ContainsKey(curAddress))
                {
                    var newAddress = addressMap[curAddress];
                    var node = NodeCollectionManager.Instance.GetNodeByAddress(newAddress);
                    if (node != null)
                    {
                        var newNodeStr = DeviceStateLogic.GetNodeString(node);
                        _onStateLogic.Nodes[counter] = newNodeStr;
                    }
                }
            }

            for (var counter = 0; counter < _partialStateLogic.Nodes.Count; counter++)
            {
                var origNode = _partialStateLogic.Nodes[counter];

                var curAddress = DeviceStateLogic.GetAddressFromNodeString(origNode);
                if (addressMap.ContainsKey(curAddress))
                {
                    var newAddress = addressMap[curAddress];
                    var node = NodeCollectionManager.Instance.GetNodeByAddress(newAddress);
                    if (node != null)
                    {
                        var newNodeStr = DeviceStateLogic.GetNodeString(node);
                        _partialStateLogic.Nodes[counter] = newNodeStr;
                    }
                }
            }

            // A function changes only when it carries a device address and the map sends it to a
            // different, nonzero address. Attach mode is assessed again at the end.
            foreach (var function in _systemFunctions)
            {
                if ((function.DeviceAddress != 0) && addressMap.ContainsKey(function.DeviceAddress))
                {
                    ushort newAddress = addressMap[function.DeviceAddress];
                    if (function.HasDeviceAddress && (function.DeviceAddress != newAddress) && (newAddress != 0))
                    {
                        function.DeviceAddress = newAddress;
                    }
                }
            }

            this.AssessControlAttachMode();
        }

        /// <summary>
        /// See above
        /// </summary>
        public override void Readdress(Dictionary<IQNetAddress, IQNetAddress> addressMap)
        {
            // No op
        }
        #endregion Readdressable Support

        #region IHProAddressBumpable Support
        /// <summary>
        /// The node address is the integer before the first ':' in each node string. It is shifted
        /// through GetNewBumpedNode and rebuilt with GetNodeString. Nodes with no device at the
        /// shifted address are dropped from the list and counted. Example: a bump of 3 on a node
        /// string starting "12:" looks up address 15.
        /// </summary>
        private void BumpDeviceStateLogicAddress(DeviceStateLogic logic, int bumpAmount, out int errorReported)
        {
            int errorCount = 0;
            List<String> bumpedNodes = new List<string>();
            for (int counter = 0; counter < logic.Nodes.Count; ++counter)
            {
                // What is the node's address?
                int oldNodeAddress = int.Parse(logic.Nodes[counter].Substring(0, logic.Nodes[counter].IndexOf(":")));

                Node newNode = GetNewBumpedNode(oldNodeAddress, bumpAmount);

                // Was a new node found?
                if (newNode != null)
                {
                    // Add the new node
                    string newNodeString = DeviceStateLogic.GetNodeString(newNode);
                    bumpedNodes.Add(newNodeString);
                }
                else
                {
                    errorCount++;
                }
            }

            logic.Nodes = new List<string>(bumpedNodes);

            errorReported = errorCount;
        }
        /// <summary>
        /// Both logics are bumped first. Each system function is then kept only if both its current
        /// device and its shifted device exist, and it gets the new address. The kept list is
        /// applied through the SystemFunctions setter. A nonzero error count logs one modal
        /// message.
        /// </summary>
        public override void BumpAddress(int bumpAmount, BumpType type)
        {
            int errorCount = 0;

            BumpDeviceStateLogicAddress(_onStateLogic, bumpAmount, out errorCount);
            BumpDeviceStateLogicAddress(_partialStateLogic, bumpAmount, out errorCount);

            List<SystemFunction> bumpedSysFunctions = new List<SystemFunction>();
            foreach (SystemFunction systemFunction in _systemFunctions)
            {
                Node oldNode = NodeCollectionManager.Instance.GetNodeByAddress(systemFunction.DeviceAddress);
                if (oldNode != null)
                {
                    Node newNode = GetNewBumpedNode(oldNode.Address, bumpAmount);
                    if (newNode != null)
                    {
                        systemFunction.DeviceAddress = newNode.Address;
                        bumpedSysFunctions.Add(systemFunction);
                    }
                    else
                    {
                        errorCount++;
                    }
                }
                else
                {
                    errorCount++;
                }

            }

            SystemFunctions = bumpedSysFunctions;

            // Display any errors in the log
            if (errorCount > 0)
            {
                EventLog.TeltaNexLog.Log(Foundation.Errors.ErrorCodes.ERR_BASE_SYSTEM, EventLog.logType.ModalDialog,
                    EventLog.logCategory.HST_PERSISTENT, EventLog.logPriority.MEDIUM, DateTime.Now, "Custom Control Panel",
                        "Duplicate was unable to assign the incremented/decremented parameter, because it does not exist or is invalid.  Check your parameter Indexing increment/decrement values.");
            }
        }

        /// <summary>
        /// The new address must lie in 1..65534. For example, 65530 + 10 = 65540 and 2 - 5 = -3
        /// both return null without a lookup.
        /// </summary>
        private Node GetNewBumpedNode(int oldDeviceAddress, int bumpAmount)
        {
            int newAddress = oldDeviceAddress + bumpAmount;
            bool validAddressRange = (newAddress > 0 && newAddress < 65535);

            if (!validAddressRange)
            {
                return null;
            }

            Node newNode = NodeCollectionManager.Instance.GetNodeByAddress((ushort)newAddress);

            return newNode;
        }
        #endregion IHProAddressBumpable Support

        #region XML Serialization

        /// <summary>
        /// Writes flat key/value strings, with colors going through Safe.FromColor. The SV id and
        /// address are written only for roles that have a resolved item, so a role known only by a
        /// pending id is not saved.
        /// </summary>
        public override void WriteProperties(Hashtable h)
        {
            base.WriteProperties(h);

            h.Add("Transparency", _transparency.ToString());
            h.Add("HoverTransparency", _hoverTransparency.ToString());
            h.Add("OnColor", Safe.FromColor(_onColor));
            h.Add("PartialColor", Safe.FromColor(_partialColor));
            h.Add("OffColor", Safe.FromColor(_offColor));
            h.Add("BorderColor", Safe.FromColor(_borderColor));
            h.Add("BorderWidth", _borderWidth.ToString());
            h.Add("OnValue", _onValue);
            h.Add("OffValue", _offValue);
            h.Add("IndicationSameAsButton", IndicationSameAsButton.ToString());

            //Current Param Info
            if (_indicationSVItem != null)
            {
                h.Add("IndicationSVId", _indicationSVItem.svID.ToString());
                h.Add("IndicationSVAddress", _indicationSVItem.iAddr.ToString());
            }

            if (_buttonSVItem != null)
            {
                h.Add("ButtonSVId", _buttonSVItem.svID.ToString());
                h.Add("ButtonSVAddress", _buttonSVItem.iAddr.ToString());
            }
        }

        /// <summary>
        /// Values go through the property setters, so range checks apply, and missing or bad
        /// entries fall back to the current values. The IndicationSameAsButton setter drops the
        /// indication item before ReadStateVariableInfo binds it again. The state is evaluated only
        /// once the control is created, but the attach mode is always assessed.
        /// </summary>
        public override void ReadProperties(Hashtable h)
        {
            base.ReadProperties(h);

            this.Transparency = Safe.ToFloat(h["Transparency"], _transparency);
            this.HoverTransparency = Safe.ToFloat(h["HoverTransparency"], _hoverTransparency);
            this.OnColor = Safe.ToColor(h["OnColor"], _onColor);
            this.PartialColor = Safe.ToColor(h["PartialColor"], _partialColor);
            this.OffColor = Safe.ToColor(h["OffColor"], _offColor);
            this.BorderColor = Safe.ToColor(h["BorderColor"], _borderColor);
            this.BorderWidth = Safe.ToFloat(h["BorderWidth"], _borderWidth);
            this.IndicationSameAsButton = Safe.ToBool(h["IndicationSameAsButton"], _indicationSameAsButton);

            ReadStateVariableInfo(h);

            if (this.Created)
            {
                this.EvaluateState();
            }

            this.AssessControlAttachMode();
        }

        /// <summary>Reads the state variable information from the provided hash table.</summary>
        /// <param name="h"></param>
        private void ReadStateVariableInfo(Hashtable h)
        {
            // A missing id key gives -1 and a blank address gives null. With an address, an
            // id-and-address match is tried first, then the first item with the id, and the
            // pending address is updated to the matched item's address or null. Without an
            // address, the id alone is used.
            _onValue = Safe.ToString(h["OnValue"], _onValue);
            _offValue = Safe.ToString(h["OffValue"], _offValue);
            NewIndicationSVId = h.ContainsKey("IndicationSVId") ? Safe.ToInt(h["IndicationSVId"]) : -1;
            NewButtonSVId = h.ContainsKey("ButtonSVId") ? Safe.ToInt(h["ButtonSVId"]) : -1;

            string indicationSVAddress = Safe.ToString(h["IndicationSVAddress"]);
            string buttonSVAddress = Safe.ToString(h["ButtonSVAddress"]);

            NewIndicationSVAddress = (string.IsNullOrWhiteSpace(indicationSVAddress)) ? null : new IQNetAddress(indicationSVAddress);
            NewButtonSVAddress = (string.IsNullOrWhiteSpace(buttonSVAddress)) ? null : new IQNetAddress(buttonSVAddress);

            if (NewIndicationSVAddress != null)
            {
                //Find the correct SVItem
                IndicationSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == NewIndicationSVId && svitem.iAddr == NewIndicationSVAddress));

                //When Load a new Device with selected control
                if (IndicationSVItem == null)
                {
                    //Search the first item in _StateVariableItems that meets the condition.  If the address is wrong we still want the control to work
                    IndicationSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == NewIndicationSVId));
                    NewIndicationSVAddress = (IndicationSVItem != null) ? IndicationSVItem.iAddr : null;
                }
            }
            else
            {
                IndicationSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == NewIndicationSVId));
                NewIndicationSVAddress = (IndicationSVItem != null) ? IndicationSVItem.iAddr : null;
            }

            if (NewButtonSVAddress != null)
            {
                ButtonSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == NewButtonSVId && svitem.iAddr == NewButtonSVAddress));

                //When Load a new Device with selected control get first
                if (ButtonSVItem == null)
                {
                    //Search the first item in _StateVariableItems that meets the condition.  If the address is wrong we still want the control to work
                    ButtonSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == NewButtonSVId));
                    NewButtonSVAddress = (ButtonSVItem != null) ? ButtonSVItem.iAddr : null;
                }
            }
            else
            {
                ButtonSVItem = _StateVariableItems.FirstOrDefault(svitem => (svitem.svID == NewButtonSVId));
                NewButtonSVAddress = (ButtonSVItem != null) ? ButtonSVItem.iAddr : null;
            }
        }

		/// <summary>
		/// Writes one ComplexProperties element tagged TeltaNexRegionButton, holding the vertices,
		/// the two logics, each system function and the palette, before the base writes its own.
		/// ReadComplexProperties matches these by element name.
		/// </summary>
		public override void WriteComplexProperties(XmlTextWriter w)
		{
			w.WriteStartElement("ComplexProperties");
			w.WriteAttributeString("Tag", "TeltaNexRegionButton");

			WriteVertices(w);
			WriteStateLogic(w);
			WriteSystemFunctions(w);
			WriteColors(w);

			w.WriteEndElement();

			base.WriteComplexProperties(w);
		}

		/// <summary>
		/// Saves the whole palette as attributes Color0 to Color63 on one Colors element, together
		/// with a Count attribute that the reader uses to size the array.
		/// </summary>
		private void WriteColors(XmlTextWriter w)
		{
			w.WriteStartElement("Colors");

			int counter = _colors.Length;

			w.WriteAttributeString("Count", counter.ToString());

			for(int i = 0 ; i < counter ; i++)
			{
				string element = "Color" + i;
				w.WriteAttributeString(element, Safe.FromColor(_colors[i]));
			}

			w.WriteEndElement();
		}

		/// <summary>
		/// Creates the default polygon if the control was never drawn, so the output always has
		/// vertices. Length is written before the Vert children so the reader can allocate the
		/// array first.
		/// </summary>
		private void WriteVertices(XmlTextWriter w)
		{
			if (_vertices == null)
			{
				RegionControl.CreateInitialVertices(ref _vertices, Width, Height);
			}

			w.WriteStartElement("Vertices");
			w.WriteAttributeString("Length", _vertices.Length.ToString());

			foreach (Point p in _vertices)
			{
				w.WriteStartElement("Vert");
				w.WriteAttributeString("X", p.X.ToString());
				w.WriteAttributeString("Y", p.Y.ToString());
				w.WriteEndElement();
			}

			w.WriteEndElement();
		}

		/// <summary>
		/// Each logic writes its own XML inside a named wrapper, which the reader hands back to
		/// FromXml whole.
		/// </summary>
		private void WriteStateLogic(XmlTextWriter w)
		{
			w.WriteStartElement("OnStateLogic");
			_onStateLogic.ToXml().WriteTo(w);
			w.WriteEndElement();

			w.WriteStartElement("PartialStateLogic");
			_partialStateLogic.ToXml().WriteTo(w);
			w.WriteEndElement();
		}

		private void WriteSystemFunctions(XmlTextWriter w)
		{
			foreach (SystemFunction f in _systemFunctions)
			{
				w.WriteStartElement("SystemFunction");
				f.ToXml(w);
				w.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads forward until the end of ComplexProperties. For the logic elements, XNode.ReadFrom
		/// consumes the whole element and leaves the reader on the following node, so doRead is
		/// cleared to skip the extra Read that would lose a node. Vertices must come before its
		/// Vert children, which fill the array allocated from Length.
		/// </summary>
		public override void ReadComplexProperties(XmlTextReader r, string tag)
		{
			if (tag == "TeltaNexRegionButton")
			{
				int length = 0;
				int nIndex = 0;

				r.Read();
				while (!r.EOF)
				{
					bool doRead = true;

					if (r.NodeType == XmlNodeType.Element)
					{
						if (r.Name == "Vertices")
						{
							length = int.Parse(r.GetAttribute("Length"));
							_vertices = new Point[length];
						}
						else if (r.Name == "Vert")
						{
							int x = int.Parse(r.GetAttribute("X"));
							int y = int.Parse(r.GetAttribute("Y"));
							_vertices[nIndex++] = new Point(x, y);
						}
						else if (r.Name == "OnStateLogic")
						{
							XElement n = XNode.ReadFrom(r) as XElement;
							_onStateLogic.FromXml(n);
							_onStateLogic.AddToControlLinkManager(this);
							doRead = false;
						}
						else if (r.Name == "PartialStateLogic")
						{
							XElement n = XNode.ReadFrom(r) as XElement;
							_partialStateLogic.FromXml(n);
							_partialStateLogic.AddToControlLinkManager(this);
							doRead = false;
						}
						else if (r.Name == "SystemFunction")
						{
							// Steps inside the wrapper before SystemFunction.FromXml reads. Loaded
							// functions are appended and wired as the setter does. A panel
							// function whose panel is not known yet subscribes to panel-added
							// notifications, so the attach mode can be checked again later.
							r.Read();
							SystemFunction function = new SystemFunction().FromXml(r, this);
							if (function != null)
							{
								_systemFunctions.Add(function);

								if (function.Type != SystemFunctionType.ExecuteCustomScene)
								{
									function.ConnectionChanged += new ConnectionChangedDelegate(SystemFunction_ConnectionChanged);
								}

								PanelSystemFunction panelFunction = function as PanelSystemFunction;
								if (panelFunction != null)
								{
									string panelName = SystemFunctionMediator.GetCustomPanelName(panelFunction.PanelId);
									if (string.IsNullOrEmpty(panelName))
									{
										TeltaNexApplication.CustomPanelNotification.PanelAdded += CustomPanelNotification_PanelAdded;
									}
								}

								MasterPanelSystemFunction masterPanelFunction = function as MasterPanelSystemFunction;
								if (masterPanelFunction != null)
								{
									List<string> masterPageNames = new List<string>(SystemFunctionMediator.GetMasterPanelNames());
									if (!masterPageNames.Contains(masterPanelFunction.PanelName))
									{
										TeltaNexApplication.MasterPanelNotification.PanelAdded += MasterPanelNotification_PanelAdded;
									}
								}
							}

						}
						else if (r.Name == "Colors")
						{
							// The palette is replaced by an array sized from Count, or 0 when
							// Count is missing, and each entry is read from its attribute.
							int colorCount = Safe.ToInt(r.GetAttribute("Count"), 0);
							_colors = new Color[colorCount];
							for(int i = 0 ; i < colorCount ; i++)
							{
								string element = "Color" + i;
								_colors[i] = Safe.ToColor(r.GetAttribute(element));
							}
						}
					}
					else if (r.NodeType == XmlNodeType.EndElement && r.Name == "ComplexProperties")
					{
						break;
					}
					if (doRead)
					{
						r.Read();
					}
				}

				// Once everything is loaded the attach mode is assessed. Live controls then
				// activate their state logic so device changes start being evaluated.
				AssessControlAttachMode();

				// If we are in live mode, turn on our state logics...
				if (!DesignMode && LiveControl)
				{
					ActivateStateLogic();
				}
			}
			else
			{
				base.ReadComplexProperties(r, tag);
			}
		}

		#endregion

		#region Event Handling
		/// <summary>
		/// Called when custom panel is added event occurs to check and listen for dependent custom panel launch event
		/// </summary>
		/// <param name="formId">Specifies panel details</param>
		void CustomPanelNotification_PanelAdded(FormId formId)
		{
			// Counts PanelSystemFunction entries and how many of them are connected. When every
			// one is connected, including the case of none, it assesses the attach mode again and
			// removes this handler from the notification.
			if (SystemFunctions == null)
			{
				return;
			}

			int panelCount = 0;
			int connectedCount = 0;

			foreach (SystemFunction systemFunction in SystemFunctions)
			{
				PanelSystemFunction panelFunction = systemFunction as PanelSystemFunction;
				if (panelFunction != null)
				{
					panelCount++;
					if (panelFunction.IsConnected)
					{
						connectedCount++;
					}
				}
			}

			if (panelCount == connectedCount)
			{
				AssessControlAttachMode();

				for (int i = 0; i < connectedCount; i++)
				{
					TeltaNexApplication.CustomPanelNotification.PanelAdded -= CustomPanelNotification_PanelAdded;
				}
			}
		}

		/// <summary>
		/// Called when master panel is added event occurs to check and listen for dependent master panel launch event
		/// </summary>
		/// <param name="panelName">Specifies panel details</param>
		void MasterPanelNotification_PanelAdded(string panelName)
		{
			// Master panel version of the same check: counts MasterPanelSystemFunction entries,
			// and when all are connected it assesses again and unsubscribes.
			if (SystemFunctions == null)
			{
				return;
			}

			int panelCount = 0;
			int connectedCount = 0;

			foreach (SystemFunction systemFunction in SystemFunctions)
			{
				MasterPanelSystemFunction masterPanelFunction = systemFunction as MasterPanelSystemFunction;
				if (masterPanelFunction != null)
				{
					panelCount++;
					if (masterPanelFunction.IsConnected)
					{
						connectedCount++;
					}
				}
			}

			if (panelCount == connectedCount)
			{
				AssessControlAttachMode();

				for (int i = 0; i < connectedCount; i++)
				{
					TeltaNexApplication.MasterPanelNotification.PanelAdded -= MasterPanelNotification_PanelAdded;
				}
			}
		}
		#endregion Event Handling

		#region Public Methods
		/// <summary>
		/// States chosen by EvaluateState. Only On and Partial give SetupContextMenu device nodes
		/// to list.
		/// </summary>
		public enum RegionState
		{
			On,
			Partial,
			Off
		}

		#endregion Public Methods

    }
}
