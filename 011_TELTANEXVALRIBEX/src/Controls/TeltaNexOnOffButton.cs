namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Reflection;
    using System.Xml;
    using System.Timers;
    using EventLog;
    using global::Utilities;
    using Storage;
    using Foundation;
    using Foundation.Attributes;

    /// <summary>
    /// A Visual representation of an On Off Button for the TeltaNex base control framework library.
    /// 
    /// <para>
    /// TeltaNexOnOffButton is a control that can be used to display or to control simple on / off state variables. 
    /// </para>
    /// 
    /// <para>
    /// TeltaNexOnOffButton displays and controls one state variable.
    /// TeltaNexOnOffButton is capable of displaying one of two states, controlled by the state variable <see cref="Storage.StateVariable"/>.
    /// <alert class="note">
    /// Note: an TeltaNexOnOffButton control is able to control only one state variable.
    /// The control will use the first state variable listed.
    /// </alert>
    /// </para>
    /// 
    /// The default behavior of this control is to operate on mouse down.
    /// 
    /// When the operator activates the control while it is off, the attached state variable is set to the "On" value.
    /// Activating the control while it is on sends the control's "Off" value.
    /// The <see cref="Action"/> property selects whether this happens on mouse down, mouse up or click.
    /// 
    /// The OnOffButton has the ability to present a timed pulse.  See <see cref="TimerInterval"/>
    /// for information about creating pulses.  The button also allows for its state indication to flash at three different toggle
    /// rates.
    /// 
    /// The OnOffButton also has context menu navigation: <see cref="SetupContextMenu()"/>.
    /// </summary>
    /// <remarks>
    /// <para>OnOffButton is intended to use a two state state variable.
    /// To control a state variable with 3 or more states, use the TeltaNexBtnList.
    /// </para>
    /// </remarks>
    /// <since_tag>FFA2.2</since_tag>
    [ToolboxName( "Button - On/Off" )]
    [System.ComponentModel.Designer( typeof( TeltaNexBaseDesigner ) )]
    [Description( "On/Off Button Control" )]
    [ToolboxOrder( 32 )]
    [ToolboxBitmap( typeof( resfinder ), "TELTANEX.VALRIBEX.Controls.Images.ButtonOnOff.png" )]
    [TeltaNexControlAttribute()]
    public class TeltaNexOnOffButton : TeltaNexSVControl, IHProStateIndicationControl, IDrawFastControl
    {
        /// <summary>
        /// Default height of an OnOff button.
        /// </summary>
        /// <since_tag>SystemArchitect 2.2 FFA2</since_tag>
        protected const int DefaultHeight = 20;
        /// <summary>
        /// Value of an unused state cache entry.
        /// </summary>
        protected const float m_stateCacheUnused = -1f;
        /// <summary>
        /// Enum that sets the timer's flash interval.  This will determine how fast the
        /// button will flash.  Normal is set to 1 second.
        /// </summary>
        public enum TimerIntervalEnum
        {
            /// <summary>
            /// Slow = A flash interval of one and a half seconds.
            /// </summary>
            Slow,
            /// <summary>
            /// Normal = A flash interval of one second.
            /// </summary>
            Normal,
            /// <summary>
            /// Fast = A half second flash interval.
            /// </summary>
            Fast,
        }

        /// <summary>
        /// The indication for the on state.
        /// </summary>
        protected StateIndicationItem stateIndicatorOnItem;
        /// <summary>
        /// The indication for the off state.
        /// </summary>
        protected StateIndicationItem stateIndicatorOffItem;
        /// <summary>
        /// The indication for the flashing on state.
        /// </summary>
        protected StateIndicationItem stateIndicatorFlashOnItem;
        /// <summary>
        /// The indication for the flashing off state.
        /// </summary>
        protected StateIndicationItem stateIndicatorFlashOffItem;
        /// <summary>
        /// The offset of the text on the control.
        /// </summary>
        protected Point textOffset;

        /// <summary>
        /// The timer flash interval.  This will be used to control how the button will flash
        /// in its flashing states.  The interval=.5 seconds.
        /// </summary>
        private const int flashTimerInterval = 500;
        /// <summary>
        /// FlashTimerStarted is true when the shared flash timer has been started.  It is 
        /// set to false when the button owning the timer is disposed.
        /// </summary>
        private static bool flashTimerStarted = false;
        /// <summary>
        /// EnableFlashing is true when the button can start flashing.
        /// </summary>
        private bool enableFlashing = false;
        /// <summary>
        /// True after the button has been added to the flash instances.
        /// </summary>
        protected bool addedToTimer = false;
        /// <summary>
        /// List of the button instances that are updated by the flash timer.
        /// </summary>
        private static ArrayList flashInstances;
        /// <summary>
        /// Toggled by the flash timer to alternate the flash indication.
        /// </summary>
        protected bool timerEventTriggered = false;
        /// <summary>
        /// flashTimer used to control the timer that is used to 
        /// set how the button will flash.
        /// </summary>
        private System.Timers.Timer flashTimer;
        /// <summary>
        /// Counts the flash timer ticks.  This is used to determine
        /// how fast the button will flash.
        /// </summary>
        private int intervalCounter = 0;

        /// <summary>
        /// Length of a timed pulse in milliseconds. Zero means no pulse, and the setter rejects
        /// negative values.
        /// </summary>
        private int timerInterval = 0;

        /// <summary>
        /// The timer used to end a timed pulse.
        /// </summary>
        private System.Timers.Timer timeTimer;


        /// <summary>
        /// <see langword="true"/> once a timer has been started
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        protected static bool timerStarted = false;

        /// <summary>
        /// The On / OFf Action takes an enum of OnDown, OnUp, OnClick.  This will
        /// determine how the button is to behave when a mouse event occurs.
        /// </summary>
        private OnOffAction m_ClickAction = OnOffAction.OnDown;
        /// <summary>
        /// The image used when the button is in the on state.
        /// </summary>
        private ImageInfoItem onImage;
        /// <summary>
        /// The image used when the button is in the off state.
        /// </summary>
        private ImageInfoItem offImage;

        /// <summary>
        /// An image info item that holds the current image being displayed by the button.
        /// </summary>
        private ImageInfoItem m_ImageInfo = new ImageInfoItem();
        /// <summary>
        /// The value that tells the button to go into the On state.
        /// </summary>
        protected string m_OnValue = "";
        /// <summary>
        /// The value that tells the button to go into the Off state.
        /// </summary>
        protected string m_OffValue = "";
        /// <summary>
        /// The text for the mixed state.
        /// </summary>
        private string m_MixedText = "";
        /// <summary>
        /// The current state of the button.
        /// </summary>
        protected int m_state;

        /// <summary>
        /// The flash in phase boolean is true if the buttons flash at the same time.
        /// </summary>
        protected bool flashInPhase = true;

        /// <summary>
        /// The flash frequency of the button.
        /// </summary>
        private TimerIntervalEnum intervalString = TimerIntervalEnum.Normal;

        /// <summary>
        /// True if the text offset is going to be the same thing as the center of
        /// the button.
        /// </summary>
        private bool _enableTextCentering = true;

        /// <summary>
        /// These static image slots are shared by every button instance, so assigning one affects
        /// all buttons.
        /// </summary>
        protected static ImageInfoItem m_backingImageInfo = null;

        protected static ImageInfoItem _backingOnImageInfo = null;
        protected static ImageInfoItem _backingOffImageInfo = null;
        protected static ImageInfoItem _backingOnFlashImageInfo = null;
        protected static ImageInfoItem _backingOffFlashImageInfo = null;
        /// <summary>
        /// Shared by all instances. It is filled by InitializeStateIndications on the control-panel
        /// path, or lazily by ResetImages.
        /// </summary>
        protected static ImageInfoItem defaultImage = null;

        /// <summary>
        /// Initializes the shared list of buttons that are updated by the flash timer.
        /// </summary>
        static TeltaNexOnOffButton()
        {
            // The static constructor resets the shared flags so every button in the process starts
            // with no flash timer and no pulse timer running.
            flashTimerStarted = false;
            timerStarted = false;
            flashInstances = new ArrayList();
            // The list is wrapped as synchronized because the flash timer reads it on a
            // thread-pool thread while buttons add and remove themselves on the UI thread. Callers
            // still lock it around compound steps such as Contains followed by Add.
            flashInstances = ArrayList.Synchronized(flashInstances);
        }

        /// <summary>
        /// Width chosen by the constructor: 66 on the control panel, otherwise 60. It is paired
        /// with DefaultHeight for the initial size.
        /// </summary>
        protected int DefaultWidth;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        public TeltaNexOnOffButton()
        {
            // InitializeComponent is empty, so this call has no effect on the order of the steps
            // that follow.
            this.InitializeComponent();
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

            // On the control panel the button gets a wider default size, a bold font and light
            // text to suit the 66 x 20 empty-button artwork.
            if (CreatingControlOnCCPanel)
            {
                DefaultWidth = 66;
                // The new font recentres the text, measured on a bitmap of the control's size.
                this.Size = new Size(DefaultWidth, DefaultHeight);
                this.Font = new Font("Estrangelo Edessa", 8F, FontStyle.Bold);
                this.TextColor = Color.WhiteSmoke;
            }
            else
            {
                DefaultWidth = 60;
            }

            this.Size = new Size(DefaultWidth, DefaultHeight);
            this.BackColor = Color.Transparent;

            // This must run after Size is set. The indication items it builds are needed before
            // any paint, text measurement or property setter that dereferences them.
            InitializeStateIndications();

            // The button can be attached to numeric or text state variables. The morph list names
            // the controls it can be swapped into in the designer.
            this._controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
            this._SupportedMorphTypes = new Type[] { 
                typeof( TeltaNexButton ),
                typeof( TeltaNexBtnList ),
                typeof( TeltaNexCheckBox ),
                typeof(TeltaNexLatchingButton ),
                typeof(TeltaNexMomentaryButton ),
                typeof( TeltaNexTextBox ) 
            };

            HelpLink = "Button_-_On_Off.htm";
        }

        /// <summary>
        /// Builds the four indication items, On, Off, Flash On and Flash Off. The control-panel
        /// path shares one empty-button image with visible ON/OFF labels. The other path uses the
        /// same OnOffButton image for on and off, with empty labels.
        /// </summary>
        protected virtual void InitializeStateIndications()
        {
            if (CreatingControlOnCCPanel)
            {
                defaultImage = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL);
                onImage = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.ButtonOnDown_AH.png", ResType.THIS_DLL);
                offImage = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.ButtonOffUp_AH.png", ResType.THIS_DLL);
            }
            else
            {
                // Both fields point to the same image info, so on this path a change made through
                // one is seen through the other.
                onImage = offImage = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.OnOffButton.png", ResType.THIS_DLL);
            }

            if (CreatingControlOnCCPanel)
            {
                stateIndicatorOnItem = new StateIndicationItem();
                stateIndicatorOnItem.StateName = "On";
                stateIndicatorOnItem.LabelText = "ON";
                stateIndicatorOnItem.LabelColor = Color.WhiteSmoke;
                stateIndicatorOnItem.BackingColor = Color.LimeGreen;
                stateIndicatorOnItem.BackingImageInfo = defaultImage;
                // ObsoleteStateValue writes StateName, so this line replaces the "On" set above
                // with "1". The same holds for each item below.
                stateIndicatorOnItem.ObsoleteStateValue = "1";

                stateIndicatorOffItem = new StateIndicationItem();
                stateIndicatorOffItem.StateName = "Off";
                stateIndicatorOffItem.LabelText = "OFF";
                stateIndicatorOffItem.LabelColor = Color.WhiteSmoke;
                stateIndicatorOffItem.BackingColor = Color.DimGray;
                stateIndicatorOffItem.BackingImageInfo = defaultImage;
                stateIndicatorOffItem.ObsoleteStateValue = "1";

                stateIndicatorFlashOnItem = new StateIndicationItem();
                stateIndicatorFlashOnItem.StateName = "Flash On";
                stateIndicatorFlashOnItem.LabelText = "ON";
                stateIndicatorFlashOnItem.LabelColor = Color.WhiteSmoke;
                stateIndicatorFlashOnItem.BackingColor = Color.Red;
                stateIndicatorFlashOnItem.BackingImageInfo = defaultImage;
                stateIndicatorFlashOnItem.ObsoleteStateValue = "1";

                stateIndicatorFlashOffItem = new StateIndicationItem();
                stateIndicatorFlashOffItem.StateName = "Flash Off";
                stateIndicatorFlashOffItem.LabelText = "OFF";
                stateIndicatorFlashOffItem.LabelColor = Color.WhiteSmoke;
                stateIndicatorFlashOffItem.BackingColor = Color.DimGray;
                stateIndicatorFlashOffItem.BackingImageInfo = defaultImage;
                stateIndicatorFlashOffItem.ObsoleteStateValue = "1";
            }
            else
            {
                stateIndicatorOnItem = new StateIndicationItem();
                stateIndicatorOnItem.StateName = "On";
                stateIndicatorOnItem.LabelText = "";
                stateIndicatorOnItem.LabelColor = Color.LightGray;
                stateIndicatorOnItem.BackingColor = Color.Green;
                stateIndicatorOnItem.BackingImageInfo = onImage;
                stateIndicatorOnItem.ObsoleteStateValue = "1";

                stateIndicatorOffItem = new StateIndicationItem();
                stateIndicatorOffItem.StateName = "Off";
                stateIndicatorOffItem.LabelText = "";
                stateIndicatorOffItem.LabelColor = Color.LightGray;
                stateIndicatorOffItem.BackingColor = Color.DarkGray;
                stateIndicatorOffItem.BackingImageInfo = offImage;
                stateIndicatorOffItem.ObsoleteStateValue = "1";

                stateIndicatorFlashOnItem = new StateIndicationItem();
                stateIndicatorFlashOnItem.StateName = "Flash On";
                stateIndicatorFlashOnItem.LabelText = "";
                stateIndicatorFlashOnItem.LabelColor = Color.LightGray;
                stateIndicatorFlashOnItem.BackingColor = Color.Red;
                stateIndicatorFlashOnItem.BackingImageInfo = onImage;
                stateIndicatorFlashOnItem.ObsoleteStateValue = "1";

                stateIndicatorFlashOffItem = new StateIndicationItem();
                stateIndicatorFlashOffItem.StateName = "Flash Off";
                stateIndicatorFlashOffItem.LabelText = "";
                stateIndicatorFlashOffItem.LabelColor = Color.LightGray;
                stateIndicatorFlashOffItem.BackingColor = Color.DarkGray;
                stateIndicatorFlashOffItem.BackingImageInfo = offImage;
                stateIndicatorFlashOffItem.ObsoleteStateValue = "1";
            }
        }
        /// <summary>
        /// Runtime Dispose.  Cleans up some static references.
        /// </summary>
        /// <param name="disposing"></param>
        /// 
        /// <since_tag>FFA2.2</since_tag>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup only runs when disposing is true. On the finalizer path only the
            // base class is called.
            if (disposing)
            {
                if (this.addedToTimer)
                {
                    // The lock matches the one taken in OnLoad and FlashTimerEvent, so the flash
                    // tick never iterates a half-changed list.
                    lock (flashInstances)
                    {
                        flashInstances.Remove(this);
                        this.addedToTimer = false;
                    }

                }

                if (this.timeTimer != null)
                {
                    this.timeTimer.Stop();
                    // The handler is detached before Dispose so a tick already queued on the
                    // thread pool does not reach a disposed button.
                    this.timeTimer.Elapsed -= new ElapsedEventHandler(this.TimeTimerEvent);
                    this.timeTimer.Dispose();
                    this.timeTimer = null;
                }
                if (this.flashTimer != null)
                {
                    this.flashTimer.Stop();
                    this.flashTimer.Elapsed -= new ElapsedEventHandler(this.FlashTimerEvent);
                    this.flashTimer.Dispose();
                    this.flashTimer = null;
                    // Only the instance that created the shared flash timer holds it in
                    // flashTimer. Clearing the flag lets another button start a new timer, and a
                    // button still in flashInstances takes it over at once.
                    flashTimerStarted = false;
                    lock (flashInstances)
                    {
                        if (flashInstances.Count > 0)
                        {
                            ((TeltaNexOnOffButton)flashInstances[0]).StartFlashTimer();
                        }
                    }
                }

                if (this.m_ImageInfo != null)
                {
                    this.m_ImageInfo = null;
                }

                // The indication items are disposed and cleared here. Any property getter or paint
                // that runs after Dispose will dereference null.
                if (stateIndicatorOnItem != null)
                {
                    stateIndicatorOnItem.Dispose();
                    stateIndicatorOnItem = null;
                }
                if (stateIndicatorOffItem != null)
                {
                    stateIndicatorOffItem.Dispose();
                    stateIndicatorOffItem = null;
                }
                if (stateIndicatorFlashOnItem != null)
                {
                    stateIndicatorFlashOnItem.Dispose();
                    stateIndicatorFlashOnItem = null;
                }
                if (stateIndicatorFlashOffItem != null)
                {
                    stateIndicatorFlashOffItem.Dispose();
                    stateIndicatorFlashOffItem = null;
                }

            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }

        private void StartFlashTimer()
        {
            flashTimerStarted = true;
            this.flashTimer = new System.Timers.Timer( flashTimerInterval );
            this.flashTimer.Elapsed += new ElapsedEventHandler( this.FlashTimerEvent );
            this.flashTimer.AutoReset = true;
            this.flashTimer.Enabled = true;
            this.flashTimer.Start();
        }

        /// <summary>
        /// The version of the OnOffButton.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Version
        {
            // The value 1.2 is written under "Version" by WriteProperties. ReadProperties treats
            // anything below 1.2 as the older flat-property layout.
            get { return 1.2; }
        }
        /// <summary>
        /// HappyClassName for this object.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string HappyClassName
        {
            get { return "Button - On/Off"; }
        }


        /// <summary>
        /// The font to be used when creating text displays on the
        /// OnOffButton.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [DefaultValue(typeof(Font), "Microsoft Sans Serif")]
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(200)]
        [Description("The font of the text.")]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(TeltaNexFontContverter))]
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
            }
        }

        /// <summary>
        /// The point offset on the the OnOffButton control for where the text
        /// will appear.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(210)]
        [DisplayName("Text Offset")]
        [Description("The offset for the text.")]
        [IosFriendly]
        public Point TextOffset
        {
            get { return this.textOffset; }
            set
            {
                this.textOffset = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// True if the text is to be centered on the control.
        /// </summary>
        /// <since_tag>FFA2.4</since_tag>
        [DisplayName("Center Text")]
        [PropertyOrder(218)]
        [Category("\t\t\t\t\tAppearance")]
        [DefaultValue(typeof(bool), "true")]
        [Description("Centers the text onto the control.")]
        [IosFriendly]
        public bool EnableTextCentering
        {
            get
            {
                return this._enableTextCentering;
            }
            set
            {
                this._enableTextCentering = value;
                // Centering uses the averaged on/off label size rather than the current label.
                // Turning centering off leaves the last computed offset in place.
                SizeF txtSize = this.ComputeDefaultTextSize(null);
                if (value)
                {
                    this.textOffset.X = (int)((this.Width - txtSize.Width) / 2);
                    this.textOffset.Y = (int)((this.Height - txtSize.Height) / 2);
                }
                // The property grid is refreshed because DynamicHiddenProperties shows or hides
                // TextOffset depending on this flag.
                RefreshPropertyGrid();
                InvalidateEx();
            }
        }
        /// <summary>
        /// The ControlSize for the OnOffButton.
        /// </summary>
        /// <since_tag>FFA4</since_tag>
        [TeltaNexCopyPasteProperty(false)]
        [DefaultValue(typeof(Size), "60,20")]
        public override Size ControlSize
        {
            get { return base.ControlSize; }
            set
            {
                base.ControlSize = value;
            }
        }
        /// <summary>
        /// Called when the parent has been set.  Checks to see if the required
        /// Reset images or Help menu items are available.  If they are not there
        /// they are added.
        /// </summary>
        /// <param name="e">OnParentChanged event arguments.</param>
        protected override void OnParentChanged( EventArgs e )
        {
            base.OnParentChanged( e );

            // Container is an IDesignerHost only while the control is hosted in a designer, so at
            // run time this block does nothing.
            IDesignerHost designer = Container as IDesignerHost;
            if ( designer != null )
            {
                IDesigner rootDesigner = designer.GetDesigner( this );
                if ( ( rootDesigner != null ) )
                {
                    bool containsHelp = false;
                    bool containsReset = false;


                    // Verbs are matched by their display text. This keeps repeated parent changes
                    // from adding duplicate Reset Images or Help entries.
                    for ( int i = 0; i < rootDesigner.Verbs.Count; i++ )
                    {
                        if ( rootDesigner.Verbs[ i ].Text == "Help" )
                        {
                            containsHelp = true;
                        }

                        if ( rootDesigner.Verbs[ i ].Text == "Reset Images" )
                        {
                            containsReset = true;
                        }
                    }

                    if ( !containsReset )
                    {
                        // Insert positions 0 and 1 place Reset Images first and Help second when
                        // both are missing. If only Help is missing, it still goes to position 1.
                        rootDesigner.Verbs.Insert( 0, new DesignerVerb( "Reset Images", new EventHandler( ResetImages ) ) );
                    }
                    if ( !containsHelp )
                    {
                        rootDesigner.Verbs.Insert( 1, new DesignerVerb( "Help", new EventHandler( ControlHelp ) ) );
                    }
                }
            }
        }

        private void ControlHelp( object sender, EventArgs e )
        {
            Help.ShowHelp( this, TeltaNexApplication.HelpNameSpace, this.HelpLink );
        }


        /// <summary>
        /// Resets all four items to the control-panel palette and the empty-button image, whichever
        /// path built the button. Label texts are kept.
        /// </summary>
        protected virtual void ResetImages( object sender, EventArgs e )
        {
            // defaultImage is static and only set on the control-panel path, so a button built on
            // the other path loads it here on first use.
            if ( defaultImage == null )
            {
                defaultImage = ImageLibrarian.Instance.LookupResource( "TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL );
            }

            stateIndicatorOnItem.LabelColor = Color.WhiteSmoke;
            stateIndicatorOnItem.BackingColor = Color.LimeGreen;
            stateIndicatorOnItem.BackingImageInfo = defaultImage;


            stateIndicatorOffItem.LabelColor = Color.WhiteSmoke;
            stateIndicatorOffItem.BackingColor = Color.DimGray;
            stateIndicatorOffItem.BackingImageInfo = defaultImage;

            stateIndicatorFlashOnItem.LabelColor = Color.WhiteSmoke;
            stateIndicatorFlashOnItem.BackingColor = Color.Red;
            stateIndicatorFlashOnItem.BackingImageInfo = defaultImage;

            stateIndicatorFlashOffItem.LabelColor = Color.WhiteSmoke;
            stateIndicatorFlashOffItem.BackingColor = Color.DimGray;
            stateIndicatorFlashOffItem.BackingImageInfo = defaultImage;

            // Each indication property is refreshed by name so the designer grid shows the new
            // colours and images.
            InvalidateEx();
            RefreshPropertyGrid( "OnStateIndicationItem" );
            RefreshPropertyGrid( "OffStateIndicationItem" );
            RefreshPropertyGrid( "FlashOnStateIndicationItem" );
            RefreshPropertyGrid( "FlashOffStateIndicationItem" );
        }

        #region OnOff Button Properties
        /// <summary>
        /// The value that gets sent when the button is turned on.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [IosFriendly]
        [Description("The value sent when the button is pressed.")]
        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(200)]

        [DisplayName("On Value")]
        [DefaultValue("")]
        public string OnValue
        {
            get { return m_OnValue; }
            set
            {
                try
                {
                    // Localization runs before validation, so SVStringValidate sees the localized
                    // unit string.
                    if (NeedsLocalization)
                    {
                        value = LocalizeUnitString(value);
                    }
                    m_OnValue = this.SVStringValidate(value);
                }
                catch (Exception exc)
                {
                    // When validation throws, m_OnValue keeps its previous value. The error goes
                    // to a dialog in the designer and to the event log at run time.
                    if (this.DesignMode)
                    {
                        Dialog<Answer> dialog = new Dialog<Answer>(DialogType.CLOSE, "Error: Invalid string format", exc.Message, Answer.OK);
                    }
                    else
                    {
                        TeltaNexLog.Log(0, logType.USER_ERROR, logCategory.USER_APPLICATION, logPriority.ERROR, DateTime.Now, "OnOffButton On Set Error", exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The value that gets sent when the button is turned off.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        [IosFriendly]
        [Description("The value sent when the button is released.")]
        [Category("\t\t\t\t\t\tParameters")]
        [PropertyOrder(210)]
        [DisplayName("Off Value")]
        [DefaultValue("")]
        public string OffValue
        {
            get { return m_OffValue; }
            set
            {
                try
                {
                    if (NeedsLocalization)
                    {
                        value = LocalizeUnitString(value);
                    }

                    // The same rules as OnValue apply: localize, then validate, and keep the old
                    // value if an exception is thrown.
                    m_OffValue = this.SVStringValidate(value);
                }
                catch ( Exception exc )
                {
                    if ( this.DesignMode )
                    {
                        Dialog<Answer> dialog = new Dialog<Answer>( DialogType.CLOSE, "Error: Invalid string format", exc.Message, Answer.OK );
                    }
                    else
                    {
                        TeltaNexLog.Log( 0, logType.USER_ERROR, logCategory.USER_APPLICATION, logPriority.ERROR, DateTime.Now, "OnOffButton Off Set Error", exc.Message );
                    }
                }
            }
        }

        /// <summary>
        /// This is an alias for the On indication item. Unlike OnStateIndicationItem it stores the
        /// reference itself without copying it and does not recompute the text offset.
        /// </summary>
        [Browsable(false)]
        public StateIndicationItem StateButtonIndicationItem
        {
            get { return this.stateIndicatorOnItem; }
            set
            {
                this.stateIndicatorOnItem = value;
            }
        }

        /// <summary>
        /// The action taken when the button is clicked, either down or up.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [DefaultValue( typeof( OnOffAction ), "OnDown" )]
        [PropertyOrder( 400 )]
        [DisplayName( "Button Action" )]
        [Description( "Determines when an event occurs when the button is clicked." )]
        [Category( "\t\t\t\tButton" )]
        [IosFriendly]
        public OnOffAction Action
        {
            get { return this.m_ClickAction; }
            // Only the mouse handlers and the Space-key path read this. Changing it takes effect
            // on the next user action.
            set { this.m_ClickAction = value; }
        }

        /// <summary>
        /// The font for the label of the current button.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [IosFriendly]
        [Category("\t\t\t\tButton")]
        [PropertyOrder(410)]
        [DisplayName("Font")]
        [Description("The font of the text.")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif")]
        [TypeConverter(typeof(TeltaNexFontContverter))]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Font LabelFont
        {
            // This shares base.Font with the Font property, so setting either one changes both.
            get { return base.Font; }
            set
            {
                base.Font = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// The StateIndicatorItem for the on state.
        /// Sets the Button Label, Label Color, Background Color, and Background Image for the On State.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TeltaNexCopyPasteProperty(true)]
        [IosFriendly]
        [Category("\t\t\t\tButton")]
        [PropertyOrder(412)]
        [DisplayName("On Indication")]
        [Description("Sets the Button Label, Label Color, Background Color, and Background Image for the On State.")]
        [TypeConverter(typeof(IHProStateIndicationConverter))]
        [Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
        public virtual StateIndicationItem OnStateIndicationItem
        {
            get { return stateIndicatorOnItem; }
            set
            {
                // The copy constructor is used so the control does not share its item with the
                // editor's instance. Later edits to the passed object are therefore not seen here.
                stateIndicatorOnItem = new StateIndicationItem(value);
                SizeF txtSize = this.ComputeDefaultTextSize(null);
                // The text offset is recentered unconditionally, even when EnableTextCentering is
                // false. Example: width 60, height 20 and text 30 x 14 give an offset of (15, 3).
                textOffset.X = (int)((this.Width - txtSize.Width) / 2);
                textOffset.Y = (int)((this.Height - txtSize.Height) / 2);
                InvalidateEx();
            }
        }

        /// <summary>
        /// The StateIndicatorItem for the off state.
        /// Sets the Button Label, Label Color, Background Color, and Background Image for the Off State.
        /// </summary>
        [PropertyOrder(413)]
        [TypeConverter(typeof(IHProStateIndicationConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
        [TeltaNexCopyPasteProperty(true)]
        [IosFriendly]
        [Category("\t\t\t\tButton")]
        [DisplayName("Off Indication")]
        [Description("Sets the Button Label, Label Color, Background Color, and Background Image for the Off State.")]
        public virtual StateIndicationItem OffStateIndicationItem
        {
            get { return stateIndicatorOffItem; }
            set
            {
                stateIndicatorOffItem = new StateIndicationItem(value);
                SizeF txtSize = this.ComputeDefaultTextSize(null);
                textOffset.X = (int)((this.Width - txtSize.Width) / 2);
                textOffset.Y = (int)((this.Height - txtSize.Height) / 2);
                InvalidateEx();
            }
        }

        /// <summary>
        /// The StateIndicatorItem for the FlashOn state.
        /// Sets the Button Label, Label Color, Background Color, and Background Image for the Flash On State.
        /// </summary>
        [PropertyOrder(417)]
        [TypeConverter(typeof(IHProStateIndicationConverter))]
        [TeltaNexCopyPasteProperty(false)]
        [Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("\t\t\t\tButton")]
        [DisplayName("Flash On Indication")]
        [Description("Sets the Button Label, Label Color, Background Color, and Background Image for the Flash On State.")]
        public StateIndicationItem FlashOnStateIndicationItem
        {
            get { return stateIndicatorFlashOnItem; }
            set
            {
                stateIndicatorFlashOnItem = new StateIndicationItem(value);
                SizeF txtSize = this.ComputeDefaultTextSize(null);
                textOffset.X = (int)((this.Width - txtSize.Width) / 2);
                textOffset.Y = (int)((this.Height - txtSize.Height) / 2);
                InvalidateEx();
            }
        }
        /// <summary>
        /// The StateIndicatorItem for the FlashOff state.
        /// Sets the Button Label, Label Color, Background Color, and Background Image for the Flash Off State.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TypeConverter(typeof(IHProStateIndicationConverter))]
        [TeltaNexCopyPasteProperty(false)]
        [Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
        [PropertyOrder(418)]
        [Category("\t\t\t\tButton")]
        [DisplayName("Flash Off Indication")]
        [Description("Sets the Button Label, Label Color, Background Color, and Background Image for the Flash Off State.")]
        public StateIndicationItem FlashOffStateIndicationItem
        {
            get { return stateIndicatorFlashOffItem; }
            set
            {
                stateIndicatorFlashOffItem = new StateIndicationItem(value);
                SizeF txtSize = this.ComputeDefaultTextSize(null);
                textOffset.X = (int)((this.Width - txtSize.Width) / 2);
                textOffset.Y = (int)((this.Height - txtSize.Height) / 2);
                InvalidateEx();
            }
        }

        /// <summary>
        /// If EnableFlashing=True then the OnOffButton will flash at the specified
        /// interval.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyOrder(414)]
        [Category("\t\t\t\tButton")]
        [DisplayName("Enable Flashing")]
        [Description("Enables the button to flash")]
        public bool EnableFlashing
        {
            get { return this.enableFlashing; }
            set
            {
                this.enableFlashing = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// This determines how fast the OnOffButton will flash 
        /// (normal=1 second, slow = 1.5 seconds, fast=1/2 second).
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category( "\t\t\t\tButton" )]
        [PropertyOrder( 415 )]
        [DisplayName( "Flash Frequency" )]
        [Description( "Set the flashing frequency for a button. " )]
        public TimerIntervalEnum BlinkInterval
        {
            get { return this.intervalString; }
            // The value is read on every flash tick in UpdateButton, so a change applies from the
            // next tick.
            set { this.intervalString = value; }
        }

        /// <summary>
        /// Set the flashInPhase when you want the control to 
        /// flash with other controls that have FlashInPhase set to true.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category( "\t\t\t\tButton" )]
        [PropertyOrder( 416 )]
        [DisplayName( "Flash In Phase" )]
        [Description( "Determines if the button will flash in or out of phase with other buttons." )]
        public bool FlashInPhase
        {
            get { return this.flashInPhase; }
            set
            {
                // When false, the two flash phases are drawn swapped relative to in-phase buttons
                // that share the same tick.
                this.flashInPhase = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// Toggled by the flash timer to alternate the flash indication.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool TimerEventTriggered
        {
            get { return this.timerEventTriggered; }
            set { this.timerEventTriggered = value; }
        }

        /// <summary>
        /// The color of the text on the control.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [Browsable(false)]
        [DisplayName("Text Color")]
        [PropertyOrder(420)]
        [Category("\t\t\t\tButton")]
        [Description("The color of the text.")]
        [DefaultValue(typeof(Color), "Black")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color TextColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// Used to set the amount of time an on state is active if a user presses
        /// the on / off button.
        /// </summary>
        /// <since_tag>FFA3.0</since_tag>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("\t\t\t\tButton")]
        [PropertyOrder(435)]
        [DisplayName("Timed(ms)")]
        [Description("Determines how long a button will remain active when it is pressed. ")]
        public int TimerInterval
        {
            get { return this.timerInterval; }
            set
            {
                // Zero is allowed and disables the pulse. Negative values are ignored and
                // reported, and the stored interval is not changed.
                if (value >= 0)
                {
                    this.timerInterval = value;
                    return;
                }

                if (this.DesignMode == true)
                {
                    Dialog<Answer> dialog = new Dialog<Answer>(DialogType.CLOSE, "Timer Property", "Invalid Value", Answer.OK);
                }
                else
                {
                    TeltaNexLog.Log(0, logType.USER_ERROR, logCategory.USER_APPLICATION, logPriority.ERROR, DateTime.Now, "TeltaNexButton or derivative TimerInterval invalid", "The value for the Timer Interval should be no less than 0");
                }
            }
        }


        /// <summary>
        /// Text to show when the attached state variable is outside the
        /// (OffValue, OnValue) range
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [Description("The text on the button when in a mixed state.")]
        [Category("\t\t\t\tButton")]
        [PropertyOrder(490)]
        [DisplayName("Mixed Text")]
        [Obsolete("We are not using this anymore")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MixedText
        {
            get { return m_MixedText; }
            set
            {
                m_MixedText = value;
                InvalidateEx();
            }
        }


        /// <summary>
        /// This is the backingColor of the button for the OnState.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [Browsable(false)]
        [PropertyOrder(450)]
        [DisplayName("On Color")]
        [Description("The color of the button in the on state.")]
        [Category("\t\t\t\tButton")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color OnColor
        {
            // The getter dereferences the item without a null check. Only the setter guards
            // against null.
            get { return stateIndicatorOnItem.BackingColor; }
            set
            {
                if (this.stateIndicatorOnItem != null)
                {
                    this.stateIndicatorOnItem.BackingColor = value;
                }

                InvalidateEx();
            }
        }

        /// <summary>
        /// This is the BackingColor of the button for the OffState.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [Browsable(false)]
        [PropertyOrder(460)]
        [DisplayName("Off Color")]
        [Description("The color of the button in the off state.")]
        [Category("\t\t\t\tButton")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color OffColor
        {
            get { return stateIndicatorOffItem.BackingColor; }
            set
            {
                if (this.stateIndicatorOffItem != null)
                {
                    this.stateIndicatorOffItem.BackingColor = value;
                }

                InvalidateEx();
            }
        }
        /// <summary>
        /// This value is the text that will show up when the control is
        /// in the on state.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [Category("\t\t\t\tButton")]
        [Browsable(false)]
        [PropertyOrder(470)]
        [DisplayName("On Text")]
        [Description("The text on the button when in the on state.")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OnText
        {
            get { return this.stateIndicatorOnItem.LabelText; }
            set
            {
                if (this.stateIndicatorOnItem != null)
                {
                    this.stateIndicatorOnItem.LabelText = value;
                }

                // The offset is recentered even when EnableTextCentering is false, so this
                // overwrites a manual TextOffset.
                SizeF txtSize = ComputeDefaultTextSize(null);
                textOffset.X = (int)((Width - txtSize.Width) / 2);
                textOffset.Y = (int)((Height - txtSize.Height) / 2);
                InvalidateEx();
            }
        }


        /// <summary>
        /// This value is the text that will show up when the control is
        /// in the Off state.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [DefaultValue("")]
        [DisplayName("Off Text")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("The text on the button when in the off state.")]
        [Category("\t\t\t\tButton")]
        [PropertyOrder(480)]
        public string OffText
        {
            get { return this.stateIndicatorOffItem.LabelText; }
            set
            {
                if (this.stateIndicatorOffItem != null)
                {
                    this.stateIndicatorOffItem.LabelText = value;
                }

                SizeF txtSize = ComputeDefaultTextSize(null);
                textOffset.X = (int)((Width - txtSize.Width) / 2);
                textOffset.Y = (int)((Height - txtSize.Height) / 2);
                InvalidateEx();
            }
        }

        /// <summary>
        /// No longer used; the images are set in the indication items.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        [PropertyOrder(430)]
        [DisplayName("Button Image")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("The Image property is being depreciated, use BackingImage in the IndicationItems.")]
        [Category("\t\t\t\tButton")]
        [Browsable(false)]
        public Image Image
        {
            // Kept for serialization compatibility. Reads return null and writes are ignored.
            get { return null; }
            set
            {
            }
        }

        /// <summary>
        /// Returns true if the button state is on.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool State
        {
            get
            {
                // Any m_state other than 1 reads as false.
                if ( this.m_state == 1 )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set 
            {
                if (value)
                {
                    this.m_state = 1;
                    // Writing State sets m_state before the write to the state variable. Unlike
                    // UserChangeState, it does not check whether the write was accepted and does
                    // not touch the pulse timer.
                    this.SVString = m_OnValue;
                }
                else
                {
                    this.m_state = 0;
                    this.SVString = m_OffValue;
                }

                InvalidateEx();
            }
        }
        #endregion

        #region events


        /// <summary>
        /// Called when the mouse goes down on the control.
        /// </summary>
        /// <param name="e">Mouse Event arguments.</param>
        /// <since_tag>FFA</since_tag>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Design mode and an active drag are excluded so that selecting or moving the control
            // in the designer never writes to the device.
            if ( IsWriteable 
                && this.m_ClickAction == OnOffAction.OnDown 
                && e.Button == MouseButtons.Left 
                && this.DesignMode == false
                && dragDropActive == false )
            {
                UserChangeState();
            }
        }

        /// <summary>
        /// Called when the mouse is released over the control.
        /// </summary>
        /// <param name="e">Mouse Event arguments.</param>
        /// <since_tag>FFA</since_tag>
        protected override void OnMouseUp( MouseEventArgs e )
        {
            base.OnMouseUp( e );

            if (IsWriteable
                && m_ClickAction == OnOffAction.OnUp
                && e.Button == MouseButtons.Left
                && DesignMode == false
                && dragDropActive == false)
            {
                UserChangeState();
            }
        }

        /// <summary>
        /// Called when the mouse moves over the control.  If the control is greyed the
        /// arrow cursor is shown, otherwise the hand cursor is shown.
        /// </summary>
        /// <param name="e">Mouse Event arguments</param>
        /// <since_tag>FFA</since_tag>
        protected override void OnMouseMove( MouseEventArgs e )
        {
            base.OnMouseMove( e );
            if ( this.Greyed )
            {
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                this.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Called when the mouse is clicked over the control.  See <see cref="OnOffAction"/>
        /// for more information.
        /// </summary>
        /// <param name="e">Mouse Event arguments</param>
        /// <since_tag>FFA</since_tag>
        protected override void OnMouseClick( MouseEventArgs e )
        {
            // Unlike the down and up handlers, this does not check DesignMode or dragDropActive.
            // The action runs before base.OnMouseClick raises Click.
            if (IsWriteable 
                && e.Button == MouseButtons.Left 
                && this.m_ClickAction == OnOffAction.OnClick )
            {
                UserChangeState();
            }

            base.OnMouseClick( e );
        }

        /// <summary>
        /// Recenters the text when the control is resized.
        /// </summary>
        /// <param name="e">Resize event eventargs</param>
        /// <since_tag>FFA</since_tag>
        protected override void OnResize( EventArgs e )
        {
            // The offset is updated before base.OnResize. With ResizeRedraw set, the repaint
            // triggered by the resize then uses the new centre.
            if ( this._enableTextCentering )
            {
                SizeF txtSize = this.ComputeDefaultTextSize( null );
                this.textOffset.X = (int)((this.Width - txtSize.Width) / 2);
                this.textOffset.Y = (int)((this.Height - txtSize.Height) / 2);
            }

            base.OnResize( e );
        }

        /// <summary>
        /// Recenters the text when the font changes.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFontChanged( EventArgs e )
        {
            // Reuses the resize logic so a new font recenters the text before FontChanged handlers
            // run.
            this.OnResize( e );
            base.OnFontChanged( e );
        }
        /// <summary>
        /// Helper function that measures the size of the string.
        /// </summary>
        /// <param name="dc">a <see cref="Graphics"/> member object.</param>
        /// <since_tag>FFA</since_tag>
        protected SizeF ComputeDefaultTextSize( Graphics dc )
        {
            bool ownsGraphics = false;
            Bitmap bitmap = null;
            if ( dc == null )
            {
                ownsGraphics = true;
                // The bitmap is kept alive while the Graphics made from it is used for
                // MeasureString below, and both are disposed at the end.
                bitmap = new Bitmap( this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb );
                {
                    dc = Graphics.FromImage( bitmap );
                }
            }

            String text;

            SizeF txtSize;

            if ( stateIndicatorOnItem != null )
            {
                //compute default size for button text
                int cnt = 0;
                SizeF onTxtSize = new SizeF();
                SizeF offTxtSize = new SizeF();

                if ( stateIndicatorOnItem.LabelText != "" )
                {
                    text = stateIndicatorOnItem.LabelText;
                    onTxtSize = (SizeF)dc.MeasureString( text, this.Font );
                    ++cnt;
                }

                // stateIndicatorOffItem is only checked through the On item's null test, so an Off
                // item set to null here would throw.
                if ( stateIndicatorOffItem.LabelText != "" )
                {
                    text = stateIndicatorOffItem.LabelText;
                    offTxtSize = (SizeF)dc.MeasureString( text, this.Font );
                    ++cnt;
                }

                if ( cnt == 0 )
                {
                    text = "XpX";
                    txtSize = new SizeF( dc.MeasureString( text, this.Font ) );
                }
                else
                {
                    // Dividing by cnt averages only the labels that were measured, because an
                    // empty label contributes a zero size.
                    float w = (offTxtSize.Width + onTxtSize.Width) / cnt;
                    float h = (offTxtSize.Height + onTxtSize.Height) / cnt;
                    txtSize = new SizeF( w, h );
                }
            }
            else
            {
                text = "XpX";
                txtSize = new SizeF( dc.MeasureString( text, this.Font ) );
            }
            if ( ownsGraphics )
            {
                dc.Dispose();
                bitmap.Dispose();
            }

            return txtSize;
        }
        /// <summary>
        /// Stops the timer that ends a timed pulse.
        /// </summary>
        /// <since_tag>FFA3.0</since_tag>
        protected void StopTimeTimer()
        {
            // timerStarted is static, so stopping any button's pulse clears the flag for every
            // instance.
            timerStarted = false;
            if ( this.timeTimer != null )
            {
                this.timeTimer.Stop();
                this.timeTimer.Elapsed -= new ElapsedEventHandler( this.TimeTimerEvent );
                this.timeTimer.Dispose();
                this.timeTimer = null;
            }
        }
        /// <summary>
        /// Starts the pulse timer if the timer interval is not zero.  When it times out, it
        /// will turn off the on state of the state variable.
        /// </summary>
        /// <since_tag>FFA3.0</since_tag>
        protected void StartTimeTimer()
        {
            // The static timerStarted flag lets only one button in the process run a pulse at a
            // time. A second button pressed during a pulse latches on with no timeout.
            if ( this.timeTimer == null && timerStarted == false  && this.timerInterval != 0 )
            {
                timerStarted = true;
                // System.Timers.Timer has AutoReset true by default. TimeTimerEvent stops and
                // disposes the timer on its first tick, so the pulse ends once.
                this.timeTimer = new System.Timers.Timer( (double)this.timerInterval );
                this.timeTimer.Elapsed += new ElapsedEventHandler( this.TimeTimerEvent );
                this.timeTimer.Enabled = true;
                this.timeTimer.Start();
            }
        }

        /// <summary>
        /// Called when a mouse event occurs, or any other event that would
        /// cause a state change on this module.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        public virtual void UserChangeState()
        {
            // m_state changes only when reading SVString back returns the value just written. A
            // rejected or converted write leaves the displayed state unchanged.
            if ( m_state == 1 )
            {
                // Turning off by hand cancels any pending pulse, so the timeout cannot later
                // toggle the button back on.
                if (timerStarted) { StopTimeTimer(); }
                SVString = m_OffValue;
                if (SVString == m_OffValue){ m_state = 0; }
            }
            else
            {
                if ( !timerStarted )
                {
                    // The pulse timer is started before the on value is written, so a short
                    // interval can fire before the write completes.
                    StartTimeTimer();
                }
                SVString = m_OnValue;
                if ( SVString == m_OnValue ){ m_state = 1;}
            }
            InvalidateEx();
        }
        /// <summary>
        /// Called when the button is loaded.
        /// </summary>
        /// <param name="e"></param>
        /// <since_tag>FFA2.2</since_tag>
        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            // Buttons only flash at run time. In the designer nothing is registered and no timer
            // is created.
            if ( this.DesignMode == false )
            {
                lock ( flashInstances )
                {
                    // The Contains check keeps a button that is loaded twice from getting two
                    // updates per tick.
                    if ( flashInstances.Contains( this ) == false )
                    {
                        flashInstances.Add( this );
                        this.addedToTimer = true;
                    }
                }

                // The first button to load creates the single shared 500 ms timer and keeps it in
                // its own flashTimer field. Every later button relies on that one.
                if ( flashTimerStarted == false )
                {
                    // The handler is an instance method of the creating button, but
                    // FlashTimerEvent walks the whole static list, so every registered button gets
                    // the tick.
                    StartFlashTimer();
                }
            }
        }
        /// <summary>
        /// The control is repainted on focus changes so DrawButton can add or remove the focus
        /// rectangle.
        /// </summary>
        protected override void OnGotFocus( EventArgs e )
        {
            this.InvalidateEx();
            base.OnGotFocus( e );
        }

        protected override void OnLostFocus( EventArgs e )
        {
            this.InvalidateEx();
            base.OnLostFocus( e );
        }

        /// <summary>
        /// Setup context menu for the object.
        /// </summary>
        /// <remarks>Overloaded from base TeltaNexControl.</remarks>
        public override void SetupContextMenu()
        {
            // The mixed-state editor is only offered when the control can write and is bound to
            // more than one parameter. It is added before the base entries.
            if ( IsWriteable && HasMultipleParameters )
            {
                ToolStripMenuItem fillMenuItem = new ToolStripMenuItem();
                fillMenuItem.Text = "Mixed State Editor";
                fillMenuItem.Click += new EventHandler( this.MixedStateEditor );
                _contexMenuStrip.Items.Add( fillMenuItem );
            }
            base.SetupContextMenu();
        }

        private void MixedStateEditor( object sender, EventArgs e )
        {
            PopupMVSliders mixEditor = new PopupMVSliders();
            mixEditor.StateVariableItems = this.StateVariableItems;
            mixEditor.CallingControl = this;
            mixEditor.ControlPreferrence = PreferredControl.ON_OFF;
            mixEditor.Generate();
            mixEditor.ShowDialog();
            // ShowDialog is modal, so the editor is only disposed after the user closes it.
            mixEditor.Dispose();
        }

        /// <summary>
        /// make it respond to the space bar
        /// </summary>
        /// <param name="e">key event args</param>
        /// <since_tag>FFA2.2</since_tag>
        protected override void OnKeyDown( KeyEventArgs e )
        {
            base.OnKeyDown( e );
            if ( this.DesignMode == false && e.KeyCode == Keys.Space )
            {
                // A synthetic left click at the centre lets Space reuse the mouse logic. OnDown
                // and OnUp both fire down then up, and each handler acts only for its own action,
                // so one toggle happens.
                MouseEventArgs me = new MouseEventArgs( MouseButtons.Left, 1, Width / 2, Height / 2, 0 );
                switch ( m_ClickAction )
                {
                    case OnOffAction.OnDown:
                    case OnOffAction.OnUp:
                        OnMouseDown( me );
                        OnMouseUp( me );
                        break;
                    case OnOffAction.OnClick:
                        OnMouseClick( me );
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The Timer that is used to control how the button will flash.
        /// </summary>
        /// <param name="Sender">The sender that triggered the event.</param>
        /// <param name="e">ElapsedEventArgs that is called when the event timer Elapses</param>
        /// <see cref="System.Timers.ElapsedEventArgs"/>
        /// <since_tag>FFA2.2</since_tag>
        public virtual void FlashTimerEvent( object Sender, ElapsedEventArgs e )
        {
            ArrayList instances;
            // The snapshot is copied under SyncRoot so buttons can add or remove themselves during
            // the tick without invalidating the enumeration.
            lock ( flashInstances.SyncRoot )
            {
                instances = new ArrayList( flashInstances );
            }
            foreach ( TeltaNexOnOffButton obj in instances )
            {
                // This runs on a thread-pool thread. UpdateButton must only mark the control for
                // repaint through InvalidateEx.
                obj.UpdateButton();
            }
        }

        /// <summary>
        /// Only Called when the TimerInterval is not 0 and the button
        /// is pressed.  It will only time out once.
        /// </summary>
        /// <param name="Sender">The sender that triggered the event.</param>
        /// <param name="e">ElapsedEventArgs that is called when the event timer Elapses</param>
        /// <see cref="System.Timers.ElapsedEventArgs"/>
        /// <since_tag>FFA2.2</since_tag>
        public virtual void TimeTimerEvent( object Sender, ElapsedEventArgs e )
        {
            // The timer is stopped first so the call to UserChangeState below sees no pulse
            // running and cannot restart one.
            StopTimeTimer();
            UserChangeState();
        }

        /// <summary>
        /// Advances the flash phase when EnableFlashing is set.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        protected virtual void UpdateButton()
        {
            if ( enableFlashing)
            {
                // Each tick is 500 ms. Fast toggles every tick (500 ms), Normal every 2 ticks (1
                // s) and Slow every 3 ticks (1.5 s).
                intervalCounter = ++intervalCounter;
                // If BlinkInterval changes while the counter is past the new threshold, the
                // counter keeps climbing and never matches the new value again.
                if ( intervalString == TimerIntervalEnum.Fast
                    && intervalCounter == 1 )
                {
                    intervalCounter = 0;
                    timerEventTriggered = !timerEventTriggered;
                }
                else
                {
                    if ( intervalString == TimerIntervalEnum.Normal
                        && intervalCounter == 2 )
                    {
                        intervalCounter = 0;
                        timerEventTriggered = !timerEventTriggered;
                    }
                    else
                    {
                        if ( intervalString == TimerIntervalEnum.Slow && intervalCounter == 3 )
                        {
                            intervalCounter = 0;
                            timerEventTriggered = !timerEventTriggered;
                        }
                    }
                }
                // Every tick invalidates a flashing button, even on ticks that do not toggle the
                // phase.
                InvalidateEx();
            }
        }
        #endregion

        #region drawing

        /// <summary>
        /// Draw to graphics
        /// </summary>
        /// <param name="gr">Graphics to draw</param>
        /// <since_tag>FFA2.2</since_tag>
        public override void Draw( Graphics gr )
        {
            // Drawing goes to an offscreen bitmap first and is then copied in a single
            // DrawImageUnscaled to avoid flicker.
            this.UndoExTransparentStyle();

            Bitmap bmp = new Bitmap( this.Width, this.Height );
            Graphics dc = Graphics.FromImage( bmp );

            this.DrawBackground( bmp, dc );

            this.DrawFast( dc );

            DrawHighlightImage( dc, bmp, this.ClientRectangle );

            gr.DrawImageUnscaled( bmp, 0, 0, this.Width, this.Height );
            dc.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Draw to graphics
        /// </summary>
        /// <param name="dc">Graphics to draw</param>
        /// <since_tag>FFA2.2</since_tag>
        public void DrawFast( Graphics dc )
        {

            // DrawFastBackground is skipped in the designer.
            if ( !this.DesignMode )
            {
                this.DrawFastBackground( dc );
            }

            if ( IsReadable )
            {
                SolidBrush brush = new SolidBrush( AdjustColor( ForeColor, TeltaNexControl.greyMatrix ) );
                StringFormat sf = new StringFormat();
                if ( this._enableTextCentering )
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                }

                // Only states 1 and 0 draw an indication. Any other m_state draws only the focus
                // rectangle and the alert icons.
                DrawButton( m_state, dc, this.ClientRectangle, sf );
                brush.Dispose();
                sf.Dispose();
            }
            // Alert and mixed-state icons are drawn even when the control cannot be read, so the
            // fault stays visible.
            DrawBang( dc );
        }

        /// <summary>
        /// Draws the Bang Icons for Alert and Mixed State.
        /// </summary>
        /// <param name="dc">Graphics to render on</param>
        /// <since_tag>FFA2.2</since_tag>
        public void DrawBang( Graphics dc )
        {
            if ( !OverrideAlert )
            {
                if ( _controlAttachMode == ControlAttachMode.DevStudio )
                {
                    // The icon's x position uses AlertIcon's width in both branches, so both icons
                    // sit in the same right-hand slot.
                    dc.DrawImage( AlertIcon, Width - AlertIcon.Width - 2, 2 );
                }
                else if ( _controlAttachMode == ControlAttachMode.Detached )
                {
                    dc.DrawImage( AlertIconRed, Width - AlertIcon.Width - 2, 2 );
                }
            }

            if ( MixedState )
            {
                dc.DrawImage( AlertIconMixed, 4, 4, AlertIconMixed.Width, AlertIconMixed.Height );
            }
        }

        /// <summary>
        /// Returns the text offset rectangle.
        /// </summary>
        /// <param name="labelText">The text to be placed.</param>
        /// <param name="dc">The graphics object to be modify.</param>
        /// <returns>return the text rectangle.</returns>
        public Rectangle SetTextOffset( string labelText, Graphics dc )
        {
            string text;

            text = labelText;

            if ( text != null && text != "" )
            {
                Rectangle txtRec;

                if ( this._enableTextCentering )
                {

                    SizeF txtLen = dc.MeasureString( text, this.Font );
                    SizeF defaultTxtSize = ComputeDefaultTextSize( dc );

                    //adjust it if the text is longer than the default text size
                    float x = (float)this.textOffset.X + (float)defaultTxtSize.Width / 2;
                    float y = (float)this.textOffset.Y + (float)defaultTxtSize.Height / 2;

                    int tx = (int)(x - txtLen.Width / 2);
                    int ty = (int)(y - txtLen.Height / 2);

                    if ( tx < 0 )
                    {
                        tx = 0;
                    }

                    if ( ty < 0 )
                    {
                        ty = 0;
                    }

                    int cnt = 0;
                    if ( txtLen.Width > this.Width )
                    {
                        // Math.Round rounds away from zero, so a width ratio of 2.5 gives cnt 3.
                        cnt = (int)Math.Round( (double)(txtLen.Width / this.Width), MidpointRounding.AwayFromZero );
                        txtLen.Width = this.Width - 3;
                    }
                    else
                    {
                        // Three pixels are added so GDI+ wrapping does not move the last character
                        // to a new line.
                        txtLen.Width = txtLen.Width + 3;
                    }

                    if ( txtLen.Height > this.Height )
                    {
                        txtLen.Height = this.Height;
                    }

                    txtRec = new Rectangle( tx, ty - (int)(defaultTxtSize.Height / 2 * cnt), (int)(txtLen.Width), (int)(txtLen.Height) + (int)defaultTxtSize.Height * cnt );
                }
                else
                {
                    // Only X is clamped. A negative manual Y offset is passed through.
                    if ( this.textOffset.X < 0 )
                    {
                        this.textOffset.X = 0;
                    }

                    Point pt = this.TextOffset;
                    txtRec = new Rectangle( pt.X, this.TextOffset.Y, this.Width, this.Height );
                }

                return txtRec;
            }

            // An empty or null label gives an empty rectangle, so DrawString draws nothing.
            return new Rectangle( 0, 0, 0, 0 );
        }

        protected void DrawIndicationItem(StateIndicationItem item, Graphics dc, Rectangle rect, StringFormat stringFormat, SolidBrush brush)
        {
            dc.FillRectangle(new SolidBrush(item.BackingColor), rect);
                
            if (item.BackingImage != null)
            {
                // The image is drawn over the backing colour, so the colour shows through
                // transparent areas of the image.
                DrawImageUsingDrawState(dc, item.BackingImage, rect, .09f);
            }

            Rectangle txtRec = SetTextOffset(item.LabelText, dc);
            dc.DrawString(item.LabelText, Font, brush, txtRec, stringFormat);
        }

        /// <summary>
        /// Draws the default button.
        /// </summary>
        /// <param name="state">The current state of the control.</param>
        /// <param name="dc">The graphics object to be modify.</param>
        /// <param name="rect">This rectangle represents the coordinates and the extent
        /// of the button in the client coordinates</param>
        /// <param name="stringFormat">The StringFormat object to be used in the text display.</param>
        /// <since_tag>FFA2.2</since_tag>
        public virtual void DrawButton( int state, Graphics dc, Rectangle rect, StringFormat stringFormat )
        {
            if ( state == 1 )
            {
                // With flashInPhase the Flash item is drawn when timerEventTriggered is true.
                // Without it the mapping is reversed. The phase only moves while EnableFlashing is
                // set, so a button that is not flashing shows whichever item its last phase
                // selected.
                if ( flashInPhase )
                {
                    if ( timerEventTriggered)
                    {
                        SolidBrush txtBrush = new SolidBrush(stateIndicatorFlashOnItem.LabelColor);
                        DrawIndicationItem(stateIndicatorFlashOnItem, dc, rect, stringFormat, txtBrush);
                    }
                    else
                    {
                        SolidBrush txtBrush = new SolidBrush(stateIndicatorOnItem.LabelColor);
                        DrawIndicationItem(stateIndicatorOnItem, dc, rect, stringFormat, txtBrush);
                    }
                }
                else
                {
                    if ( !timerEventTriggered)
                    {
                        SolidBrush txtBrush = new SolidBrush(stateIndicatorFlashOnItem.LabelColor);
                        DrawIndicationItem(stateIndicatorFlashOnItem, dc, rect, stringFormat, txtBrush);
                    }
                    else
                    {
                        SolidBrush txtBrush = new SolidBrush(stateIndicatorOnItem.LabelColor);
                        DrawIndicationItem(stateIndicatorOnItem, dc, rect, stringFormat, txtBrush);
                    }
                }
            }
            else if ( state == 0 )
            {
                if ( flashInPhase )
                {
                    if ( timerEventTriggered)
                    {
                        SolidBrush txtBrush = new SolidBrush(stateIndicatorFlashOffItem.LabelColor);
                        DrawIndicationItem(stateIndicatorFlashOffItem, dc, rect, stringFormat, txtBrush);
                    }
                    else
                    {
                        SolidBrush txtBrush = new SolidBrush(stateIndicatorOffItem.LabelColor);
                        DrawIndicationItem(stateIndicatorOffItem, dc, rect, stringFormat, txtBrush);
                    }
                }
                else
                {
                    if ( !timerEventTriggered )
                    {
                        SolidBrush txtBrush = new SolidBrush(stateIndicatorFlashOffItem.LabelColor);
                        DrawIndicationItem(stateIndicatorFlashOffItem, dc, rect, stringFormat, txtBrush);
                    }
                    else
                    {

                        SolidBrush txtBrush = new SolidBrush(stateIndicatorOffItem.LabelColor);
                        DrawIndicationItem(stateIndicatorOffItem, dc, rect, stringFormat, txtBrush);
                    }
                }
            }

            if ( this.SeeFocus
                 && this.Focused == true
                 && Assembly.GetEntryAssembly().GetName().Name != "BandManager" )
            {
                Rectangle focusRect = new Rectangle( 0, 0, this.Width, this.Height );
                focusRect.Inflate( -4, -4 );
                ControlPaint.DrawFocusRectangle( dc, focusRect );
            }
        }
        #endregion

        /// <summary>
        /// Called when state variables are attached
        /// </summary>
        /// <since_tag>FFA</since_tag>
        public override void Attached()
        {
            // Every state cache entry is reset to -1 so the next value change always differs from
            // the cache and updates m_state.
            foreach (StateVariableItem item in _StateVariableItems)
            {
                item.stateCache = this.StateCacheUnused;
            }

            StateVariable sv = GetPrimarySV();
            if (sv == null)
            {
                return;
            }

            eSvUnits unit = GetSVUnits(sv);

            // A stored value that the attached variable can no longer parse is discarded, and the
            // value at position 1 is used instead.
            if (this.m_OnValue != "")
            {
                try
                {
                    sv.DeprecatedUnitStringToValueAttributed(this.m_OnValue, unit);
                }
                catch ( Exception  )
                {
                    this.m_OnValue = "";
                }
            }

            if ( this.m_OnValue == "" )
            {
                // An empty On value falls back to the variable's value at position 1, and an empty
                // Off value falls back to position 0.
                this.m_OnValue = sv.UnitPosToString(1, unit, Format, true);
            }

            if (this.m_OffValue != "")
            {
                try
                {
                    sv.DeprecatedUnitStringToValueAttributed(this.m_OffValue, unit);
                }
                catch ( Exception  )
                {
                    this.m_OffValue = "";
                }
            }

            if ( this.m_OffValue == "" )
            {
                this.m_OffValue = sv.UnitPosToString(0, unit, Format, true);
            }

            base.Attached();
        }

        /// <summary>
        /// Called when the control execution turns offline.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        public override void Detach()
        {
            // The state is only reset if something was attached, so a control that was never bound
            // keeps its designed state.
            if ( this._StateVariableItems.Count > 0 )
            {
                this.m_state = 0;
            }
            base.Detach();
        }

        /// <summary>
        /// This is invoked from the framework when the
        /// the PSV has changed it's value.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        public override void StateVariableValueChanged( Storage.Object obj, ushort svid )
        {
            if ( IsReadable )
            {
                bool dirty = false;
                for ( int ix = 0; ix < this._StateVariableItems.Count; ix++ )
                {
                    StateVariableItem item = this._StateVariableItems[ix];
                    if ( item.OBJ == obj && item.svID == svid && item.SV != null )
                    {
                        string txtstr = item.SV.GetUnitString( GetSVUnits( item.SV ), this.Format, this.DisplayUnits );
                        // The value parsed earlier is always overwritten below. Any text that is
                        // not the On value, compared case-insensitively, counts as off, including
                        // a mixed or unknown value.
                        int val = (int)item.stateCache;
                        if ( String.Compare( txtstr, m_OnValue, true ) == 0 )
                        {
                            val = 1;
                        }
                        else
                        {
                            val = 0;
                        }

                        if ( val != item.stateCache )
                        {
                            item.stateCache = val;
                            dirty = true;
                            // Only the first bound item drives the displayed state. The other
                            // items only mark the control dirty.
                            if ( ix == 0 )
                            {
                                m_state = val;
                            }
                        }
                    }
                }
                if ( dirty )
                {
                    InvalidateEx();
                }
            }
            base.StateVariableValueChanged( obj, svid );
        }

        /// <summary>
        /// Called when the units change.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();

            StateVariable sv = GetPrimarySV();

            if ( sv != null )
            {
                // On and Off are converted into the new units so they still match the text
                // produced by GetUnitString in StateVariableValueChanged.
                m_OnValue = sv.ConvertUnitStringTo( m_OnValue, GetSVUnits( sv ), Format );
                m_OffValue = sv.ConvertUnitStringTo( m_OffValue, GetSVUnits( sv ), Format );
            }
        }

        /// <summary>
        /// Returns the StateCacheUnused value
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        [Browsable(false)]
        protected override float StateCacheUnused
        {
            get { return m_stateCacheUnused; }
        }

        #region XML reading and writing

        /// <summary>
        /// The hidden properties that are excluded from the
        /// property grid and from copy paste.
        /// </summary>
        /// <since_tag>FFA2.2</since_tag>
        public override ArrayList HiddenProperties
        {
            get
            {
                // The base list is extended in place. If the base returns a shared list, each read
                // adds the names again.
                ArrayList arrayList = base.HiddenProperties;
                arrayList.Add("AccessibleDescription");
                arrayList.Add("AccessibleName");
                arrayList.Add("AccessibleRole");
                arrayList.Add("RightToLeft");
                arrayList.Add("AllowDrop");
                arrayList.Add("ContextMenu");
                arrayList.Add("Enabled");
                arrayList.Add("ImeMode");
                arrayList.Add("Locked");
                arrayList.Add("CausesValidation");
                arrayList.Add("Modifiers");
                arrayList.Add("AutoScroll");
                arrayList.Add("AutoScrollMargin");
                arrayList.Add("AutoScrollMinSize");
                arrayList.Add("State");
                arrayList.Add("BackColor");
                arrayList.Add("Cursor");
                arrayList.Add("Visible");
                arrayList.Add("DynamicProperties");
                arrayList.Add("Tag");
                arrayList.Add("DataBindings");
                arrayList.Add("Anchor");
                arrayList.Add("Dock");
                arrayList.Add("DockPadding");
                arrayList.Add("BackgroundImage");
                arrayList.Add("BackgroundImageInfo");
                arrayList.Add("Font");
                arrayList.Add("ForeColor");
                arrayList.Add("Image");
                arrayList.Add("TextColor");
                arrayList.Add("OnColor");
                arrayList.Add("OffColor");
                arrayList.Add("OnText");
                arrayList.Add("OffText");
                arrayList.Add("ImageInfo");
                arrayList.Add("MixedText");
                return arrayList;
            }
        }

        /// <summary>
        /// FactoryHiddenProperties
        /// </summary>
        /// <since_tag>FFA4.0</since_tag>
        public override ArrayList FactoryHiddenProperties
        {
            get
            {
                ArrayList list = base.FactoryHiddenProperties;

                list.Add( "ImageInfo" );
                return list;
            }
        }

        public override ArrayList DynamicHiddenProperties
        {
            get
            {
                ArrayList arrayList = base.DynamicHiddenProperties;

                // TextOffset is hidden from the grid while centering is on, because every resize
                // and label change overwrites it.
                if (this._enableTextCentering == true)
                {
                    arrayList.Add("TextOffset");
                }

                return arrayList; 
            }
        }
        /// <summary>
        /// Write control information to xml object.
        /// </summary>
        /// <param name="w">The XmlTextWriter.</param>
        /// <since_tag>FFA2.2</since_tag>
        public override void WriteComplexProperties( XmlTextWriter w )
        {
            //write start tag
            w.WriteStartElement( "ComplexProperties" );
            // ReadComplexProperties only parses this block when this tag matches exactly, so
            // changing it makes saved files unreadable here.
            w.WriteAttributeString( "Tag", "TeltaNexOnOffButton_1.1" );

            w.WriteStartElement( "IndicationItemList" );
            w.WriteStartElement( "IndicationOnItem" );
            //IndicationItem
            w.WriteAttributeString( "StateName", this.stateIndicatorOnItem.StateName );
            w.WriteAttributeString( "LabelText", this.stateIndicatorOnItem.LabelText );
            w.WriteAttributeString( "LabelColor", Safe.FromColor( stateIndicatorOnItem.LabelColor ) );
            w.WriteAttributeString( "BackingColor", Safe.FromColor( stateIndicatorOnItem.BackingColor ) );
            if ( stateIndicatorOnItem.BackingImage != null )
            {
                // An item that holds an image but no library handle is registered as a file
                // resource first, so a valid handle is written.
                if ( stateIndicatorOnItem.BackingImageHandle == -1 )
                {
                    ImageInfoItem imageInfo = ImageLibrarian.Instance.LookupResource(stateIndicatorOnItem.BackingImage, ResType.FILE);
                    stateIndicatorOnItem.BackingImageHandle = imageInfo.Handle;
                }

                w.WriteAttributeString("Image", stateIndicatorOnItem.BackingImageHandle.ToString());
            }

            w.WriteEndElement();
            w.WriteStartElement( "IndicationOffItem" );

            //IndicationOffItem
            w.WriteAttributeString( "StateName", this.stateIndicatorOffItem.StateName );
            w.WriteAttributeString( "LabelText", this.stateIndicatorOffItem.LabelText );
            w.WriteAttributeString( "LabelColor", Safe.FromColor( stateIndicatorOffItem.LabelColor ) );
            w.WriteAttributeString( "BackingColor", Safe.FromColor( stateIndicatorOffItem.BackingColor ) );
            if ( stateIndicatorOffItem.BackingImage != null )
            {
                if (stateIndicatorOffItem.BackingImageHandle == -1)
                {
                    ImageInfoItem imageInfo = ImageLibrarian.Instance.LookupResource(stateIndicatorOffItem.BackingImage, ResType.FILE);
                    stateIndicatorOffItem.BackingImageHandle = imageInfo.Handle;
                }

                w.WriteAttributeString("Image", stateIndicatorOffItem.BackingImageHandle.ToString());
            }

            w.WriteEndElement();
            w.WriteStartElement( "IndicationFlashOnItem" );

            //IndicationFlashOnItem
            w.WriteAttributeString( "StateName", this.stateIndicatorFlashOnItem.StateName );
            w.WriteAttributeString( "LabelText", this.stateIndicatorFlashOnItem.LabelText );
            w.WriteAttributeString( "LabelColor", Safe.FromColor( stateIndicatorFlashOnItem.LabelColor ) );
            w.WriteAttributeString( "BackingColor", Safe.FromColor( stateIndicatorFlashOnItem.BackingColor ) );
            if ( stateIndicatorFlashOnItem.BackingImage != null )
            {
                if ( stateIndicatorFlashOnItem.BackingImageHandle == -1)
                {
                    ImageInfoItem imageInfo = ImageLibrarian.Instance.LookupResource(stateIndicatorFlashOnItem.BackingImage, ResType.FILE);
                    stateIndicatorFlashOnItem.BackingImageHandle = imageInfo.Handle;
                }

                w.WriteAttributeString("Image", stateIndicatorFlashOnItem.BackingImageHandle.ToString());
            }

            w.WriteEndElement();
            w.WriteStartElement( "IndicationFlashOffItem" );

            //IndicationFlashOffItem
            w.WriteAttributeString( "StateName", this.stateIndicatorFlashOffItem.StateName );
            w.WriteAttributeString( "LabelText", this.stateIndicatorFlashOffItem.LabelText );
            w.WriteAttributeString( "LabelColor", Safe.FromColor( stateIndicatorFlashOffItem.LabelColor ) );
            w.WriteAttributeString( "BackingColor", Safe.FromColor( stateIndicatorFlashOffItem.BackingColor ) );
            if ( stateIndicatorFlashOffItem.BackingImage != null )
            {
                if ( stateIndicatorFlashOffItem.BackingImageHandle == -1)
                {
                    ImageInfoItem imageInfo = ImageLibrarian.Instance.LookupResource(stateIndicatorFlashOffItem.BackingImage, ResType.FILE);
                    stateIndicatorFlashOffItem.BackingImageHandle = imageInfo.Handle;
                }

                w.WriteAttributeString("Image", stateIndicatorFlashOffItem.BackingImageHandle.ToString());
            }

            w.WriteEndElement();
            w.WriteEndElement();
            //write end tag
            w.WriteEndElement();

            base.WriteComplexProperties( w );
        }

        /// <summary>
        /// Reads control information to xml object.
        /// </summary>
        /// <param name="r">Xml reader.</param>
        /// <param name="tag">Xml tag.</param>
        /// <since_tag>FFA2.2</since_tag>

        public override void ReadComplexProperties( XmlTextReader r, string tag )
        {
            // Reading stops at the end of IndicationItemList. Any element that is missing keeps
            // the item built by the constructor.
            if ( tag == "TeltaNexOnOffButton_1.1" )
            {
                while ( r.Read() )
                {
                    if ( r.NodeType == XmlNodeType.Element )
                    {
                        switch ( r.Name )
                        {
                            case "IndicationOnItem":
                                {
                                    StateIndicationItem indicationOnItem = new StateIndicationItem();
                                    // A fresh item replaces the current one before its attributes
                                    // are read. Attributes that are absent become null or default
                                    // values.
                                    this.stateIndicatorOnItem = indicationOnItem;
                                    //Indication On Item
                                    indicationOnItem.StateName = r.GetAttribute( "StateName" );
                                    indicationOnItem.LabelText = r.GetAttribute( "LabelText" );
                                    indicationOnItem.LabelColor = Safe.ToColor( r.GetAttribute( "LabelColor" ) );
                                    indicationOnItem.BackingColor = Safe.ToColor( r.GetAttribute( "BackingColor" ) );
                                    if ( r.GetAttribute( "Image" ) != null )
                                    {
                                        int handle = Safe.ToInt( r.GetAttribute( "Image" ), -1 );
                                        // The stored handle may be forwarded to a newer one, so
                                        // old files resolve to the current library entry.
                                        handle = ImageLibrarian.Instance.GetForwardingHandle( handle );

                                        indicationOnItem.BackingImageHandle = handle;
                                        // The handle is assigned before the image, in the order
                                        // the item's documentation asks for, so the loaded artwork
                                        // is not overwritten.
                                        indicationOnItem.BackingImage = ImageLibrarian.Instance.GetImage( handle, false );
                                    }

                                    break;
                                }
                            case "IndicationOffItem":
                                //Indication Off Item
                                {
                                    StateIndicationItem indicationOffItem = new StateIndicationItem();
                                    this.stateIndicatorOffItem = indicationOffItem;
                                    indicationOffItem.StateName = r.GetAttribute( "StateName" );
                                    indicationOffItem.LabelText = r.GetAttribute( "LabelText" );
                                    indicationOffItem.LabelColor = Safe.ToColor( r.GetAttribute( "LabelColor" ) );
                                    indicationOffItem.BackingColor = Safe.ToColor( r.GetAttribute( "BackingColor" ) );
                                    if ( r.GetAttribute( "Image" ) != null )
                                    {
                                        int handle = Safe.ToInt( r.GetAttribute( "Image" ), -1 );
                                        handle = ImageLibrarian.Instance.GetForwardingHandle( handle );

                                        indicationOffItem.BackingImageHandle = handle;
                                        indicationOffItem.BackingImage = ImageLibrarian.Instance.GetImage( handle, false );
                                    }

                                    break;
                                }
                            case "IndicationFlashOnItem":
                                {
                                    StateIndicationItem indicationFlashOnItem = new StateIndicationItem();
                                    this.stateIndicatorFlashOnItem = indicationFlashOnItem;

                                    //Indication Flash On Item
                                    indicationFlashOnItem.StateName = r.GetAttribute( "StateName" );
                                    indicationFlashOnItem.LabelText = r.GetAttribute( "LabelText" );
                                    indicationFlashOnItem.LabelColor = Safe.ToColor( r.GetAttribute( "LabelColor" ) );
                                    indicationFlashOnItem.BackingColor = Safe.ToColor( r.GetAttribute( "BackingColor" ) );
                                    if ( r.GetAttribute( "Image" ) != null )
                                    {
                                        int handle = Safe.ToInt( r.GetAttribute( "Image" ), -1 );
                                        handle = ImageLibrarian.Instance.GetForwardingHandle( handle );

                                        indicationFlashOnItem.BackingImageHandle = handle;
                                        indicationFlashOnItem.BackingImage = ImageLibrarian.Instance.GetImage( handle, false );
                                    }

                                    break;
                                }
                            case "IndicationFlashOffItem":
                                //IndicationFlashOffItem
                                {
                                    StateIndicationItem indicationFlashOffItem = new StateIndicationItem();
                                    this.stateIndicatorFlashOffItem = indicationFlashOffItem;

                                    indicationFlashOffItem.StateName = r.GetAttribute( "StateName" );
                                    indicationFlashOffItem.LabelText = r.GetAttribute( "LabelText" );
                                    indicationFlashOffItem.LabelColor = Safe.ToColor( r.GetAttribute( "LabelColor" ) );
                                    indicationFlashOffItem.BackingColor = Safe.ToColor( r.GetAttribute( "BackingColor" ) );
                                    if ( r.GetAttribute( "Image" ) != null )
                                    {
                                        int handle = Safe.ToInt( r.GetAttribute( "Image" ), -1 );
                                        handle = ImageLibrarian.Instance.GetForwardingHandle( handle );

                                        indicationFlashOffItem.BackingImageHandle = handle;
                                        indicationFlashOffItem.BackingImage = ImageLibrarian.Instance.GetImage( handle, false );
                                    }

                                    break;
                                }
                        }
                    }
                    else if ( r.NodeType == XmlNodeType.EndElement )
                    {
                        if ( r.Name == "IndicationItemList" )
                            break;
                    }
                }
            }
            else
            {
                base.ReadComplexProperties( r, tag );
            }
        }

        /// <summary>
        /// Writes the properties to the hashtable.
        /// </summary>
        /// <param name="h"></param>
        /// <since_tag>FFA2.2</since_tag>
        public override void WriteProperties( System.Collections.Hashtable h )
        {
            base.WriteProperties( h );

            // The keys here must match those read in ReadProperties. Hashtable.Add throws if the
            // base already wrote the same key.
            h.Add( "LabelFont", Safe.FromFont( LabelFont ) );
            h.Add( "OnValue", OnValue );
            h.Add( "OffValue", OffValue );

            h.Add( "ClickAction", m_ClickAction.ToString() );
            h.Add("Version", this.Version.ToString());
            h.Add( "EnableFlashing", this.enableFlashing.ToString() );
            h.Add( "FlashInPhase", this.flashInPhase.ToString() );
            h.Add( "BlinkInterval", intervalString.ToString() );
            h.Add( "TimerInterval", this.timerInterval.ToString() );
            h.Add( "TextOffset", Safe.FromPoint( textOffset ) );
            h.Add( "CenterText", this._enableTextCentering.ToString() );
        }
        /// <summary>
        /// Simply reads the properties out from the hashtable.
        /// </summary>
        /// <param name="h"></param>
        /// <since_tag>FFA2.2</since_tag>
        public override void ReadProperties( System.Collections.Hashtable h )
        {
            base.ReadProperties( h );

            double version = 0;
            version = Safe.ToDouble(h["Version"], version);
            // A missing Version reads as 0 and takes the current-format branch. Only versions
            // between 0 and 1.2 go through the legacy flat-property mapping.
            if (version < 1.2 && version != 0)
            {
                stateIndicatorOnItem.BackingColor = Safe.ToColor(h["OnColor"], stateIndicatorOnItem.BackingColor);
                stateIndicatorOffItem.BackingColor = Safe.ToColor(h["OffColor"], stateIndicatorOffItem.BackingColor);
                // The older format had one On colour and one Off colour, so each is copied to both
                // the steady and the flashing item.
                stateIndicatorFlashOnItem.BackingColor = Safe.ToColor(h["OnColor"], stateIndicatorFlashOnItem.BackingColor);
                stateIndicatorFlashOffItem.BackingColor = Safe.ToColor(h["OffColor"], stateIndicatorFlashOffItem.BackingColor);

                stateIndicatorOnItem.LabelText = Safe.ToString(h["OnText"], stateIndicatorOnItem.LabelText);
                stateIndicatorOffItem.LabelText = Safe.ToString(h["OffText"], stateIndicatorOffItem.LabelText);
                stateIndicatorFlashOnItem.LabelText = Safe.ToString(h["OnText"], stateIndicatorFlashOnItem.LabelText);
                stateIndicatorFlashOffItem.LabelText = Safe.ToString(h["OffText"], stateIndicatorFlashOffItem.LabelText);

                stateIndicatorOnItem.LabelColor = Safe.ToColor(h["TextColor"], stateIndicatorOnItem.LabelColor);
                stateIndicatorOffItem.LabelColor = Safe.ToColor(h["TextColor"], stateIndicatorOffItem.LabelColor);
                stateIndicatorFlashOnItem.LabelColor = Safe.ToColor(h["TextColor"], stateIndicatorFlashOnItem.LabelColor);
                stateIndicatorFlashOffItem.LabelColor = Safe.ToColor(h["TextColor"], stateIndicatorFlashOffItem.LabelColor);

                if (h["ImageHandle"] != null)
                {
                    int imageHandle = Safe.ToInt(h["ImageHandle"], -1);
                    imageHandle = ImageLibrarian.Instance.GetForwardingHandle(imageHandle);

                    // The older format had a single image, which is applied to all four states.
                    stateIndicatorOnItem.BackingImageInfo = ImageLibrarian.Instance.LookupResource(imageHandle);
                    stateIndicatorOffItem.BackingImageInfo = ImageLibrarian.Instance.LookupResource(imageHandle);
                    stateIndicatorFlashOnItem.BackingImageInfo = ImageLibrarian.Instance.LookupResource(imageHandle);
                    stateIndicatorFlashOffItem.BackingImageInfo = ImageLibrarian.Instance.LookupResource(imageHandle);
                }

                textOffset = Safe.ToPoint(h["TextOffset"], textOffset);
                SizeF txtSize = this.ComputeDefaultTextSize(null);
                // X is recentered from the current width while the saved Y is kept. Example: width
                // 60 and text width 24 give X 18.
                textOffset = new Point((this.Width - (int)txtSize.Width) / 2, textOffset.Y);

                _enableTextCentering = Safe.ToBool(h["CenterText"], this._enableTextCentering);
            }
            else
            {
                // On this path the values are assigned to the fields directly, so the localization
                // and validation in the OnValue and OffValue setters are skipped. Attached checks
                // them again later.
                LabelFont = Safe.ToFont(h["LabelFont"], LabelFont);
                m_OnValue = Safe.ToString(h["OnValue"], m_OnValue);
                m_OffValue = Safe.ToString(h["OffValue"], m_OffValue);
                m_ClickAction = (OnOffAction)Safe.ToEnum(typeof(OnOffAction), h["ClickAction"], m_ClickAction);
                enableFlashing = Safe.ToBool(h["EnableFlashing"], this.enableFlashing);
                flashInPhase = Safe.ToBool(h["FlashInPhase"], flashInPhase);

                timerInterval = Safe.ToInt(h["TimerInterval"], this.timerInterval);
                intervalString = (TimerIntervalEnum)Safe.ToEnum(typeof(TimerIntervalEnum), h["BlinkInterval"], intervalString);
                textOffset = Safe.ToPoint(h["TextOffset"], this.textOffset);

                this._enableTextCentering = Safe.ToBool(h["CenterText"], this._enableTextCentering);
            }
        }

        /// <summary>
        /// Marks any images used by the control so that we don't delete them on the next
        /// sweep.
        /// </summary>
        /// <since_tag> FFA </since_tag>
        public override void MarkImages()
        {
            ImageLibrarian imageLibrarian = ImageLibrarian.Instance;

            // An image is given a handle before it is marked, so images loaded from file are not
            // removed in the library's next sweep.
            if (stateIndicatorOnItem.BackingImage != null && stateIndicatorOnItem.BackingImageHandle == -1)
            {
                ImageInfoItem imageInfo = imageLibrarian.LookupResource(stateIndicatorOnItem.BackingImage, ResType.FILE);
                stateIndicatorOnItem.BackingImageHandle = imageInfo.Handle;
            }

            if (stateIndicatorOnItem.BackingImageHandle != -1)
            {
                imageLibrarian.MarkItem(stateIndicatorOnItem.BackingImageHandle);
            }

            if (stateIndicatorOffItem.BackingImage != null && stateIndicatorOffItem.BackingImageHandle == -1)
            {
                ImageInfoItem imageInfo = imageLibrarian.LookupResource(stateIndicatorOffItem.BackingImage, ResType.FILE);
                stateIndicatorOffItem.BackingImageHandle = imageInfo.Handle;
            }

            if (stateIndicatorOffItem.BackingImageHandle != -1)
            {
                imageLibrarian.MarkItem(stateIndicatorOffItem.BackingImageHandle);
            }

            if (stateIndicatorFlashOnItem.BackingImage != null && stateIndicatorFlashOnItem.BackingImageHandle == -1)
            {
                ImageInfoItem imageInfo = imageLibrarian.LookupResource(stateIndicatorFlashOnItem.BackingImage, ResType.FILE);
                stateIndicatorFlashOnItem.BackingImageHandle = imageInfo.Handle;
            }

            if (stateIndicatorFlashOnItem.BackingImageHandle != -1)
            {
                imageLibrarian.MarkItem(stateIndicatorFlashOnItem.BackingImageHandle);
            }

            if (stateIndicatorFlashOffItem.BackingImage != null && stateIndicatorFlashOffItem.BackingImageHandle == -1)
            {
                ImageInfoItem imageInfo = imageLibrarian.LookupResource(stateIndicatorFlashOffItem.BackingImage, ResType.FILE);
                stateIndicatorFlashOffItem.BackingImageHandle = imageInfo.Handle;
            }

            if (stateIndicatorFlashOffItem.BackingImageHandle != -1)
            {
                imageLibrarian.MarkItem(stateIndicatorFlashOffItem.BackingImageHandle);
            }

            base.MarkImages();
        }
        #endregion

        /// <summary>
        /// Executed when the control is morph on the design time,
        /// get the value from that control.
        /// </summary>
        /// <since_tag>FFA</since_tag>
        public override void MorphMe( TeltaNexControl srcCtrl )
        {
            base.MorphMe( srcCtrl );
            if ( srcCtrl is TeltaNexButton )
            {
                TeltaNexButton button = (TeltaNexButton)srcCtrl;
                // A plain button has no Off value, so the Off labels are cleared and OffValue
                // keeps its current value.
                this.OnValue = button.OnString;
                this.stateIndicatorOnItem.LabelText = button.Text;
                this.stateIndicatorOffItem.LabelText = "";
                this.stateIndicatorFlashOnItem.LabelText = button.Text;
                this.stateIndicatorFlashOffItem.LabelText = "";
            }
            else if ( srcCtrl is TeltaNexCheckBox )
            {
                TeltaNexCheckBox checkbox = (TeltaNexCheckBox)srcCtrl;
                this.OnValue = checkbox.OnString;
                this.OffValue = checkbox.OffString;
                this.stateIndicatorOnItem.LabelText = checkbox.Text;
                this.stateIndicatorOffItem.LabelText = checkbox.Text;
                this.stateIndicatorFlashOnItem.LabelText = checkbox.Text;
                this.stateIndicatorFlashOffItem.LabelText = checkbox.Text;
            }
            else if ( srcCtrl is TeltaNexBtnList )
            {
                TeltaNexBtnList btnList = (TeltaNexBtnList)srcCtrl;
                int maxState = 0;
                bool onStrSetting = false;
                string[] onsOffStrs = null;

                StateVariableItem primarySVItem = btnList.GetPrimarySVItem();
                if ( primarySVItem != null && primarySVItem.Tag != null )
                {
                    // The Tag is assumed to hold the list's state strings. A Tag of any other type
                    // throws InvalidCastException.
                    onsOffStrs = (string[])primarySVItem.Tag;
                    if ( onsOffStrs.Length > 0 )
                    {
                        maxState = onsOffStrs.Length;
                        onStrSetting = true;
                    }
                }

                bool stateIndicationSetting = false;
                StateIndicationItem[] indicationItems = btnList.StateIndicationItems;
                if ( indicationItems != null && indicationItems.Length > 0 )
                {
                    // When both arrays exist, the loop bound is the indication count. An
                    // onsOffStrs shorter than that throws IndexOutOfRange.
                    maxState = indicationItems.Length;
                    stateIndicationSetting = true;
                }

                this.OffValue = "";
                this.OnValue = "";
                int altCnt = 0;
                for ( int i = 0; i < maxState; ++i )
                {
                    // Empty state strings are skipped. The first non-empty one becomes On and the
                    // second becomes Off, and any later ones are ignored.
                    if ( ( onsOffStrs == null || onsOffStrs[i] == null ) || ( onsOffStrs[i] == "" ) )
                    {
                        continue;
                    }
                    switch ( altCnt )
                    {
                        case 0:
                            if ( onStrSetting )
                            {
                                this.OnValue = onsOffStrs[i];
                            }

                            if ( stateIndicationSetting )
                            {
                                this.OnStateIndicationItem.LabelText = indicationItems[i].LabelText;
                                this.OnStateIndicationItem.LabelColor = indicationItems[i].LabelColor;
                            }
                            break;
                        case 1:
                            if ( onStrSetting )
                            {
                                this.OffValue = onsOffStrs[i];
                            }

                            if ( stateIndicationSetting )
                            {
                                this.OffStateIndicationItem.LabelText = indicationItems[i].LabelText;
                                this.OffStateIndicationItem.LabelColor = indicationItems[i].LabelColor;
                            }
                            break;
                    }
                    ++altCnt;
                }
            }
        }
    }
}
