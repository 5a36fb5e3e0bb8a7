/*
 * Base behaviour for a control that sets a continuous value, kept in one or more state variables.
 * It manages the tick scale, a popup that shows the value, bump buttons that repeat while held,
 * typed entry and copy/paste persistence. Whenever CustomScaleMode is None, each setter that
 * affects the scale rebuilds m_tickData from DefaultTickData; any other mode keeps the ticks a
 * user supplied. Persistence writes simple settings to a Hashtable and custom ticks to XML, and
 * ReadProperties reverses this. Derived classes must call InitializeBumpTimers before the timer
 * handlers run, because BumpStartRepeat uses both timers without checking them.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using TELTANEX.VALRIBEX.Storage;
using EventLog;
using Foundation.Attributes;
using Foundation;

using Utilities;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// This is the base class for all of the continuous controls, such as faders and knobs.
    /// </summary>
    public abstract class TeltaNexContinuousControl : TeltaNexSubrangedControl, ICustomScale
    {
        /// <summary>
        /// Read only by StateVariableValueChanged, which refreshes an open popup only while this is
        /// true; nothing in this class sets it.
        /// </summary>
        protected bool m_bControlling = false;      // true when the left mouse button is currently down
        protected Point m_downPt = new Point(0,0);
        protected double m_downPosition = 0.0;      // position at the time of a mouse left button down event

        // scale parameters
        protected bool m_dispTicks = true;
        protected bool m_tickLabels = false;
        /// <summary>
        /// Passed as the count to UnitTics when DefaultTickData builds the default scale; the
        /// default of 11 matches the DefaultValue on TickCount.
        /// </summary>
        protected int m_tickCount = 11;
        /// <summary>
        /// Zero means no minor ticks are drawn between major ticks; the MinorInterval setter stores
        /// any value without checking it.
        /// </summary>
        protected int m_minorInterval = 0;
        /// <summary>
        /// Null until a setter or event computes it. In CustomScaleMode.None it mirrors
        /// DefaultTickData, which may itself be null; in any other mode it holds custom ticks that
        /// setters leave alone.
        /// </summary>
        protected TickData[] m_tickData = null;
        protected Color m_majorTickColor = Color.Black;
        protected Color m_minorTickColor = Color.DarkBlue;
        protected int m_majorTickLen = 6;
        protected int m_minorTickLen = 3;
        /// <summary>
        /// None marks m_tickData as computed. Any other value marks it as user supplied, and then
        /// DisplayTicks, TickCount, Format, min/max changes and Detach do not overwrite it.
        /// </summary>
        protected CustomScaleMode m_customScaleMode = CustomScaleMode.None;

        // bump buttons
        protected Timer m_BumpDelay = null;
        /// <summary>
        /// Both bump timers stay null until InitializeBumpTimers creates them; Dispose unhooks and
        /// releases them.
        /// </summary>
        protected Timer m_BumpRepeat = null;
        // to keep popup active while buttons depressed
        protected bool m_displayPopupValue = false;
        /// <summary>
        /// Fractions of the control's width (X) and height (Y), so (0.5, 0.5) puts the popup at the
        /// centre; at design time the setter only accepts -0.5 to 1.5 on each axis.
        /// </summary>
        protected PointF m_autoValueLocation = new PointF(0.0F, 0.0F); // fraction, positions
        /// <summary>
        /// Created on the first call to TempDisplayPopupValue, then reused and moved on later
        /// calls.
        /// </summary>
        protected PopupValue m_popupValue = null;

        // Design time Values
        protected double m_designTimePosition = 0.5; // SV Positional Space

        // Button info items.  Used for adding images
        protected ImageInfoItem m_BumpUpInfo = new ImageInfoItem(); // add this info to put on the image editor
        /// <summary>
        /// The constructor replaces these four empty items with images from this assembly; the
        /// property setters and ReadProperties replace them later.
        /// </summary>
        protected ImageInfoItem m_BumpUpPInfo = new ImageInfoItem();// add info for the pushed button
        protected ImageInfoItem m_BumpDnInfo = new ImageInfoItem();
        protected ImageInfoItem m_BumpDnPInfo = new ImageInfoItem();

        /// <summary>
        /// Cleared only while base.ReadProperties runs, so a Format change made during the load
        /// does not rebuild m_tickData from a format and range that are not fully loaded yet.
        /// </summary>
        private bool _tickDataIsDependentOnFormat = true;

        /// <summary>
        /// Chooses one of two nudge-button image sets, both embedded in this assembly, depending on
        /// CreatingControlOnCCPanel. ReadProperties falls back to the second set (BumpUp6, BumpDn4)
        /// when a stored handle cannot be resolved.
        /// </summary>
        protected TeltaNexContinuousControl()
        {
            ImageLibrarian IL = ImageLibrarian.Instance;

            if (CreatingControlOnCCPanel)
            {
                // Style Driven Nudge Buttons
                m_BumpUpInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Nudge_Up_AH.png", ResType.THIS_DLL);
                m_BumpUpPInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Nudge_Up_Pushed_AH.png", ResType.THIS_DLL);
                m_BumpDnInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Nudge_Down_AH.png", ResType.THIS_DLL);
                m_BumpDnPInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Nudge_Down_Pushed_AH.png", ResType.THIS_DLL);
            }
            else
            {
                // from the public controls dll
                m_BumpUpInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpUp6.png", ResType.THIS_DLL);
                m_BumpUpPInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpUp6P.png", ResType.THIS_DLL);
                m_BumpDnInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpDn4.png", ResType.THIS_DLL);
                m_BumpDnPInfo = IL.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpDn4P.png", ResType.THIS_DLL);
            }
        }

        /// <summary>
        /// Only the bump timers are released here. Each Tick handler is unhooked before the timer
        /// is disposed, and the field is set to null, so a second Dispose(true) skips both blocks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // only dispose the bump timers
                if (m_BumpDelay != null)
                {
                    m_BumpDelay.Tick -= new EventHandler(BumpStartRepeat);
                    m_BumpDelay.Dispose();
                    m_BumpDelay = null;
                }

                if (m_BumpRepeat != null)
                {
                    m_BumpRepeat.Tick -= new EventHandler(BumpRepeat);
                    m_BumpRepeat.Dispose();
                    m_BumpRepeat = null;
                }
            }
            // Runs for both disposing and finalizing calls, after this class has released its own
            // timers.
            base.Dispose(disposing);
        }
        #region COPY/PASTE
        /// <summary>
        /// A design-time-only test position in the same positional space as m_MinPos..m_MaxPos; it
        /// is hidden through HiddenProperties and not written by WriteProperties.
        /// </summary>
        [PropertyOrder(500)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("\t\t\t\t\t\tParameters"), DisplayName("Position: Design Time")]
        [Description("Position for the control for design time testing ~ SV Positional Space.")]
        public double DesignTimePosition
        {
            get
            {
                return m_designTimePosition;
            }

            set
            {
                // Values outside the range are ignored without error. For example, if the range
                // were 0 to 1, setting 1.2 would leave the stored 0.5 unchanged.
                if ((value <= m_MaxPos) && (value >= m_MinPos))
                    m_designTimePosition = value;
            }
        }

        /// <summary>
        /// Get the default tick data for the control, using the major tick counts
        /// </summary>
        /// <remarks>Derived class overrides the tick count variable, so don't set it here.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TickData[] DefaultTickData
        {
            // Returns null when ticks are turned off or there is no primary state variable.
            // Callers store that null directly in m_tickData, so null means no ticks to draw.
            get
            {
                StateVariable primarySV = GetPrimarySV();
                // When both min and max strings are set, the control's own m_MinVal and m_MaxVal
                // bound the scale. Otherwise the state variable's raw Min and Max are converted to
                // unit values first. In both cases the current Format is passed to UnitTics.
                if ((m_dispTicks) && (primarySV != null))
                {
                    // added to support setting this equal to the SV values, if we have set values.
                    if ((!String.IsNullOrEmpty(m_MaxValStr)) && (!String.IsNullOrEmpty(m_MinValStr)))
                    {
                        // only do it when dealing with external sv potentially
                        return primarySV.UnitTics(m_tickCount, 0, m_MinVal, m_MaxVal, Format);
                        
                    }
                    else
                    {
                        // Converts the state variable's raw limits into unit space, so these ticks
                        // use the same kind of value as the m_MinVal/m_MaxVal branch.
                        double tempmin = primarySV.ValueToUnitValue(primarySV.Min);
                        double tempmax = primarySV.ValueToUnitValue(primarySV.Max);
                        return primarySV.UnitTics(m_tickCount, 0, tempmin, tempmax, Format);
                    }
                }
                else
				{
                    return null;
				}
            }
        }

        /// <summary>
        /// Indictates whether or not to display the tick marks.
        /// </summary>
        [IosFriendly]
        [Category("\t\tScale")]
        [PropertyOrder(100)]
        [DisplayName("Display Tick Marks")]
        [Description("Displays tick marks for the control, when set to 'True'.")]
        [DefaultValue(true)]
        public bool DisplayTicks 
        {
            get { return m_dispTicks; }
            // Turning ticks off in None mode makes m_tickData null through DefaultTickData. In a
            // custom mode the custom ticks stay and only the flag changes.
            set 
            {
                m_dispTicks = value;
                if (m_customScaleMode == CustomScaleMode.None)
                {
                    m_tickData = DefaultTickData;
                }

                InvalidateEx();
            }
        }

        /// <summary>
        /// Changing the mode here does not rebuild or repaint anything. Switching back to None
        /// keeps the old custom ticks until another setter recomputes them.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CustomScaleMode ScaleMode
        {
            get
            {
                return m_customScaleMode;
            }
            set
            {
               m_customScaleMode = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TickData[] TickData
        {
            get
            {
                return m_tickData;
            }
            // Stores the given array as it is and repaints; it does not change m_customScaleMode,
            // so in None mode the next recompute replaces it.
            set
            {
                m_tickData = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// Indicates the default number of major tick marks displayed on the control.
        /// </summary>
        [IosFriendly]
        [Category("\t\tScale")]
        [PropertyOrder(110)]
        [DisplayName("Number of Major Ticks")]
        [Description("The number of major tick marks displayed on the control.")]
        [DefaultValue(11)]
        public int TickCount 
        {
            get { return m_tickCount; }
            set 
            { 
                // Negative counts are dropped without rebuilding or repainting; zero is accepted
                // and passed on to UnitTics.
                if (value >= 0)
                {
                    m_tickCount = value;
                    if (m_customScaleMode == CustomScaleMode.None)
                    {
                        m_tickData = DefaultTickData;
                    }

                    InvalidateEx();
                }
            }
        }

        /// <summary>
        /// The getter returns the control itself, so the attached converter and editor work on the
        /// whole control; assigning a value here does nothing.
        /// </summary>
        [Category("\t\tScale")]
        [PropertyOrder(115)]
        [DisplayName("Custom Ticks")]
        [Description("What custom ticks (if any) does the control use?")]
        [TypeConverter(typeof(ThisScaleConverter))]
        [Editor("TELTANEX.VALRIBEX.Controls.CustomScaleEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TeltaNexContinuousControl CustomScale
        {
            get { return this; }
            set {  }
        }

        [DisplayName("CustomTicks")]
        [TeltaNexCopyPasteProperty(true, true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CutPasteTicks CutPasteTics
        {
            // Returns null when the ticks are computed (mode None) or empty, so a paste only
            // carries a custom scale that actually has ticks.
            get
            {
                if (m_customScaleMode == CustomScaleMode.None)
                {
                    return null;
                }

                if ((m_tickData == null) || (m_tickData.Length == 0))
                {
                    return null;
                }
                else
                {
                    return new CutPasteTicks(m_customScaleMode, m_tickData);
                }
            }

            set
            {
                // A non-null paste takes both the mode and the ticks from the source. A null paste
                // returns to None mode and rebuilds the default ticks, so pasting an empty scale
                // restores the computed one.
                if (value != null)
                {
                    m_customScaleMode = value.Mode;
                    m_tickData = value.Ticks;
                }
                else
                {
                    m_customScaleMode = CustomScaleMode.None;
                    m_tickData = DefaultTickData;
                }
                InvalidateEx();
            }
        }
        #endregion

        /// <summary>
        /// Indicates whether or not the scale has labels.
        /// </summary>
        [Description("Displays the value of a tick mark next to major tick marks when set to 'True'.")]
        [Category("\t\tScale")]
        [PropertyOrder(120)]
        [DisplayName("Display Tick Values")]
        [DefaultValue(true)]
        [IosFriendly]
        public bool TickLabels
        {
            get { return m_tickLabels; }
            set { m_tickLabels = value; InvalidateEx(); }
        }

        /// <summary>
        /// Font of labels
        /// </summary>
        [Description("The font used for the value displayed next to major tick marks.")]
        [Category("\t\tScale")]
        [PropertyOrder(400)]
        [DisplayName("Font")]
        [IosFriendly]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif")]
        [TypeConverter(typeof(TeltaNexFontContverter))]
        [Editor(typeof(FontEditor), typeof(UITypeEditor))]
        public override Font Font
        {
            get { return base.Font; }
            // Repaints so that tick labels are drawn with the new font; the ticks themselves are
            // not rebuilt.
            set { base.Font = value; InvalidateEx(); }
        }

        /// <summary>
        /// Format of value displayed next to major tick marks.
        /// </summary>
        [Description("The format of the value displayed next to major tick marks.  This is an advanced feature and must follow English conventions.")]
        [Category("\t\tScale")]
        [PropertyOrder(150)]
        [DisplayName("Value Format")]
        [DefaultValue("0.##")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [IosFriendly]
        public override string Format
        {
            get
            {
                return base.Format;
            }

            // The base stores the format first, because DefaultTickData reads Format when it
            // rebuilds the labels.
            set
            {
                base.Format = value;
                // Rebuilds only for a computed scale, and not while ReadProperties has cleared
                // _tickDataIsDependentOnFormat.
                if ((m_customScaleMode == CustomScaleMode.None) && _tickDataIsDependentOnFormat)
                {
                    m_tickData = DefaultTickData;
                }

                InvalidateEx();
            }
        }

        /// <summary>
        /// Color of major tick marks.
        /// </summary>
        [Category("\t\tScale")]
        [PropertyOrder(200)]
        [DisplayName("Major Tick Color")]
        [Description("The color of major tick marks.")]
        [IosFriendly]
        [DefaultValue(typeof(Color), "Black")]
        public Color MajorTickColor 
        {
            get { return m_majorTickColor; }
            set { m_majorTickColor = value; InvalidateEx(); }
        }

        /// <summary>
        /// Length of major tick marks in pixels.
        /// </summary>
        [Category("\t\tScale")]
        [PropertyOrder(210)]
        [DisplayName("Major Tick Length")]
        [Description("The length, in pixels, of major tick marks.")]
        [IosFriendly]
        [DefaultValue(6)]
        public int MajorTickLength 
        {
            get { return m_majorTickLen; }
            set { m_majorTickLen = value; InvalidateEx(); }
        }

        /// <summary>
        /// By default, this is 0 indicating that no minor ticks are shown.
        /// </summary>
        [Description("The number of minor tick marks displayed between major tick marks.")]
        [Category("\t\tScale")]
        [PropertyOrder(300)]
        [DisplayName("Number of Minor Ticks")]
        [IosFriendly]
        [DefaultValue(0)]
        public int MinorInterval
        {
            get { return m_minorInterval; }
            // No range check is made; the stored value is used as the number of minor ticks
            // between major ticks.
            set { m_minorInterval = value; InvalidateEx(); }
        }

        /// <summary>
        /// Color of minor tick marks.
        /// </summary>
        [Category("\t\tScale")]
        [PropertyOrder(310)]
        [DisplayName("Minor Tick Color")]
        [Description("The color of minor tick marks.")]
        [IosFriendly]
        [DefaultValue(typeof(Color), "DarkBlue")]
        public Color MinorTickColor
        {
            get { return m_minorTickColor; }
            set { m_minorTickColor = value; InvalidateEx(); }
        }
        /// <summary>
        /// Length of minor tick marks in pixels.
        /// </summary>
        [Category("\t\tScale")]
        [PropertyOrder(320)]
        [DisplayName("Minor Tick Length")]
        [Description("The length, in pixels, of minor tick marks.")]
        [IosFriendly]
        [DefaultValue(3)]
        public int MinorTickLength
        {
            get { return m_minorTickLen; }
            set { m_minorTickLen = value; InvalidateEx(); }
        }

        /// <summary>
        /// Automatic value location
        /// </summary>
        [Category("\tPopup Value")]
        [PropertyOrder(100)]
        [DisplayName("Popup Position -- FRACTION")]
        [Description("The location of the popup value as a decimal fraction of the width(X) and height(Y) of the control.")]
        [TypeConverter(typeof(PointFConverter))]
        public PointF AutoValueLocation
        {
            get { return m_autoValueLocation; }
            set
            {
                // The range check only applies in DesignMode. At run time any value is stored,
                // while at design time (1.6, 0.5) is rejected and the old location kept.
                if (!DesignMode || (value.X >= -0.5 && value.X <= 1.5 &&
                                    value.Y >= -0.5 && value.Y <= 1.5))
                    m_autoValueLocation = value;
            }
        }

        /// <summary>
        /// Indicates whether or not the popup value is displayed.
        /// </summary>
        [Description("Displays the value of the control in a popup, if set to 'True'.")]
        [Category("\tPopup Value")]
        [PropertyOrder(110)]
        [DisplayName("Display Popup Value")]
        [DefaultValue(false)]
        public bool DisplayPopupValue
        {
            get { return m_displayPopupValue; }
            // Only a flag; TempDisplayPopupValue checks it each time before showing anything.
            set { m_displayPopupValue = value; }
        }

        /// <summary>
        /// Shows the popup briefly after a wheel move, an arrow key or a bump repeat. The location
        /// is reapplied on each call so that changes to AutoValueLocation take effect. UpdateValue
        /// runs before Show so the first frame is current, and FadeOut then hides it again.
        /// </summary>
        protected void TempDisplayPopupValue()
        {
            if (m_displayPopupValue)
            {
                if (m_popupValue == null)
                {
                    m_popupValue = new PopupValue(this, m_autoValueLocation);
                }
                else
                {
                    m_popupValue.PopupLocation = m_autoValueLocation;
                }
                m_popupValue.UpdateValue();
                m_popupValue.Show();
                m_popupValue.FadeOut();
            }
        }
        #region IMAGE_EDITOR_PROPERTIES
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] // Don't show this for anyone else
        [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(UITypeEditor))]
        [Category("\tNudge Buttons")]
        [PropertyOrder(200)]
        [DisplayName("Up Image")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        public Image BumpUpImage
        {
            get { return m_BumpUpInfo.Image; }
            // Null is ignored. Any other image is wrapped with handle -1 and ResType.FILE;
            // WriteProperties later registers such an image with ImageLibrarian to get a real
            // handle.
            set 
            {
                if (value != null)
                {
                    // if PROJECT IMAGE this is not shown.
                    m_BumpUpInfo = new ImageInfoItem(-1, null, value, false, ResType.FILE);
                    InvalidateEx();
                }
            }
        }
        [PropertyOrder(200)]
        [DisplayName("Up Image")]
        [Category("\tNudge Buttons")]
        [TypeConverter(typeof(ImageInfoConverter))]
        [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(UITypeEditor))]        
        [Description("The up image for the nudge button")]
        [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.Nudge_Up_AH.png")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageInfoItem BumpUpInfo
        {
            get { return m_BumpUpInfo; }
            // An item with handle -1 is rejected, but InvalidateEx still runs either way. Images
            // without a handle have to come in through BumpUpImage.
            set { if (value.Handle != -1) m_BumpUpInfo = value; InvalidateEx(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] // Don't show this for anyone else
        [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(UITypeEditor))]
        [Category("\tNudge Buttons")]
        [PropertyOrder(210)]
        [DisplayName("Up Pushed Image")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        public Image BumpUpPImage
        {
            get { return m_BumpUpPInfo.Image; }
            // Same rule as BumpUpImage, for the pushed up image.
            set 
            {
                if (value != null)
                {
                    // if PROJECT IMAGE this is not shown.
                    m_BumpUpPInfo = new ImageInfoItem(-1, null, value, false, ResType.FILE);
                    InvalidateEx();
                }
            }            
        }
        [PropertyOrder(210)]
        [DisplayName("Up Pushed Image")]
        [Category("\tNudge Buttons")]
        [TypeConverter(typeof(ImageInfoConverter))]
        [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(UITypeEditor))]   
        [Description("The up pushed image for the nudge button")]
        [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.Nudge_Up_Pushed_AH.png")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageInfoItem BumpUpPInfo
        {
            get { return m_BumpUpPInfo; }
            // Same handle rule as BumpUpInfo: handle -1 is rejected, and the repaint still
            // happens.
            set { if (value.Handle != -1) m_BumpUpPInfo = value; InvalidateEx(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] // Don't show this for anyone else
        [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(UITypeEditor))]
        [Category("\tNudge Buttons")]
        [PropertyOrder(220)]
        [DisplayName("Down Image")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        public Image BumpDnImage
        {
            get { return m_BumpDnInfo.Image; }
            // Same rule as BumpUpImage, for the down image.
            set 
            {
                if (value != null)
                {
                    // if PROJECT IMAGE this is not shown.
                    m_BumpDnInfo = new ImageInfoItem(-1, null, value, false, ResType.FILE);
                    InvalidateEx();
                }
            }
        }
        [PropertyOrder(220)]
        [DisplayName("Down Image")]
        [Category("\tNudge Buttons")]
        [TypeConverter(typeof(ImageInfoConverter))]
        [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(UITypeEditor))]   
        [Description("The down image for the nudge button")]
        [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.Nudge_Down_AH.png")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageInfoItem BumpDnInfo
        {
            get { return m_BumpDnInfo; }
            // Same handle rule as BumpUpInfo, for the down image.
            set { if (value.Handle != -1) m_BumpDnInfo = value; InvalidateEx(); }
        }  
      
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] // Don't show this for anyone else
        [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(UITypeEditor))]
        [Category("\tNudge Buttons")]
        [PropertyOrder(230)]
        [DisplayName("Down Pushed Image")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        public Image BumpDnPImage
        {
            get { return m_BumpDnPInfo.Image; }
            // Same rule as BumpUpImage, for the pushed down image.
            set 
            {
                if (value != null)
                {
                    // if PROJECT IMAGE this is not shown.
                    m_BumpDnPInfo = new ImageInfoItem(-1, null, value, false, ResType.FILE);
                    InvalidateEx();
                }
            }
            
        }
        /// <summary>
        /// Contains the Handle (int), Image (Image), and Forward (bool) for the bump buttons.
        /// </summary>
        [PropertyOrder(230)]
        [DisplayName("Down Pushed Image")]
        [Category("\tNudge Buttons")]
        [TypeConverter(typeof(ImageInfoConverter))]
        [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(UITypeEditor))]   
        [Description("The down pushed image for the nudge button")]
        [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.Nudge_Down_Pushed_AH.png")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageInfoItem BumpDnPInfo
        {
            get { return m_BumpDnPInfo; }
            // Same handle rule as BumpUpInfo, for the pushed down image.
            set { if (value.Handle != -1) m_BumpDnPInfo = value; InvalidateEx(); }
        }
        #endregion
        #region HIDDEN_PROPERTIES
        /// <summary>
        /// Adds the design-time position and the four raw-image properties to the list the base
        /// returns, hiding them from the property grid.
        /// </summary>
        public override ArrayList HiddenProperties
        {
            get
            {
                ArrayList hiddenProperties = base.HiddenProperties;

                hiddenProperties.Add("DesignTimePosition");
                hiddenProperties.Add("BumpUpImage");
                hiddenProperties.Add("BumpUpPImage");
                hiddenProperties.Add("BumpDnImage");
                hiddenProperties.Add("BumpDnPImage");
                return hiddenProperties;
            }
        }

        /// <summary>
        /// Adds the four image-info items, ScaleMode and CustomScale to the base list of hidden
        /// property names.
        /// </summary>
        public override ArrayList FactoryHiddenProperties
        {
            get
            {
                ArrayList hidden = base.FactoryHiddenProperties;
                hidden.Add("BumpUpInfo");
                hidden.Add("BumpUpPInfo");
                hidden.Add("BumpDnInfo");
                hidden.Add("BumpDnPInfo");
                hidden.Add("ScaleMode");
                hidden.Add("CustomScale");
                return hidden;
            }
        }
        #endregion

        /// <summary>
        /// After the base detaches, computed ticks are dropped so that the next recompute rebuilds
        /// them for whatever is attached next; custom ticks are kept.
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            if (m_customScaleMode == CustomScaleMode.None)
            {
                m_tickData = null;
                m_customScaleMode = CustomScaleMode.None;
            }
        }

        /// <summary>
        /// After the base handles the change, an open popup is refreshed only while the control is
        /// being operated, readable, shown and not in design mode.
        /// </summary>
        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            base.StateVariableValueChanged(obj, svid);

            // if we're being changed via the popup, make sure that popup
            // displays the diallable values in case we're reaching a max or min
            if (!DesignMode && IsReadable && IsCurrentlyDisplayed())
                if (m_popupValue != null && m_bControlling)
                    m_popupValue.UpdateValue();
        }

        /// <summary>
        /// New limits change the default scale, so computed ticks are rebuilt. There is no repaint
        /// call here, and custom ticks are not touched.
        /// </summary>
        public override void StateVariableMinMaxChanged(eSvChangeType type)
        {
            base.StateVariableMinMaxChanged(type);
            if (m_customScaleMode == CustomScaleMode.None)
            {
                m_tickData = DefaultTickData;
            }
        }

        #region BUMP_METHODS
        /// <summary>
        /// Initialize the bump timers used for the repeatable bump
        /// </summary>
        protected void InitializeBumpTimers()
        {
            // Safe to call more than once, because each timer is created only if it is null. Once
            // m_BumpDelay is started and fires after 750 ms, BumpStartRepeat hands over to
            // m_BumpRepeat, which then fires every 50 ms, about 20 times a second.
            if (m_BumpDelay == null)
            {
                m_BumpDelay = new Timer();
                m_BumpDelay.Enabled = false;
                m_BumpDelay.Interval = 750;
                m_BumpDelay.Tick += new EventHandler(BumpStartRepeat);
            }

            if (m_BumpRepeat == null)
            {
                m_BumpRepeat = new Timer();
                m_BumpRepeat.Enabled = false;
                m_BumpRepeat.Interval = 50;
                m_BumpRepeat.Tick += new EventHandler(BumpRepeat);
            }
        }

        /// <summary>
        /// Stops the initial delay so it fires only once per press, then starts the fast repeat.
        /// Both timers must exist already.
        /// </summary>
        protected void BumpStartRepeat(object o, EventArgs e)
        {
            m_BumpDelay.Stop();
            m_BumpRepeat.Start();
        }

        /// <summary>
        /// The base performs the step; the popup is then refreshed on each repeat, because holding
        /// a bump button does not go through the mouse handlers.
        /// </summary>
        protected override void BumpRepeat(object o, EventArgs e)
        {
            base.BumpRepeat(o, e);

            //we need to call this here as well to fend of mouse movements that arent registered by
            //our mousevent handler when the + or - button is depressed.
            TempDisplayPopupValue();
        }
        #endregion
        
        /// <summary>
        /// Read-only controls ignore typing. A numeric character, which includes '.', opens a modal
        /// text popup seeded with that character, and the popup later calls SetSVValue.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!IsWriteable)
                return;

            if (CharIsNumeric(e.KeyChar))
            {
                
                string s = e.KeyChar.ToString();
                
                // A lone "." is seeded as "0." so the text starts out as a valid number.
                if (e.KeyChar == '.')//handle default case that no number was entered by the user
                    s = "0.";

                PopupText pop = new PopupText(this, s);
                
                pop.ShowDialog();
            }
            
        }

        /// <summary>
        /// called from popup
        /// </summary>
        /// <param name="sVal"></param>
        public override void SetSVValue(String sVal)
        {
            // Parses sVal separately for each attached state variable, in that variable's units,
            // clamps the result and notifies listeners. With min 0 and max 10, an input of 12
            // becomes 10. With min 10 and max 0 (a reversed range), 12 becomes 10 and -3 becomes
            // 0. Equal limits also take the reversed branch, so every input becomes that limit.
            try
            {
                foreach (StateVariableItem i in _StateVariableItems)
                    if (i != null && i.SV != null)
                    {
                        // Each state variable converts the same text with its own units, so the
                        // items can receive different numbers from one input.
                        double newVal = Safe.ToDouble(i.SV.UnitStringToUnitValueAttributed(sVal, GetSVUnits(i.SV)));

                        if (m_MaxVal > m_MinVal)
                        {
                            if (newVal > m_MaxVal)
                                newVal = m_MaxVal;
                            else if (newVal < m_MinVal)
                                newVal = m_MinVal;
                        }
                        else
                        {
                            if (newVal > m_MinVal)
                                newVal = m_MinVal;
                            else if (newVal < m_MaxVal)
                                newVal = m_MaxVal;
                        }

                        i.SV.UnitValue = newVal;
                        // Passes this control as the source of the value change notification.
                        i.SV.FireChangeNotification(this, eSvChangeType.Value);
                    }
            }
            catch (TELTANEX.VALRIBEX.Storage.svException ex)
            {
                // Only svException is caught. Items handled before the failing one keep their new
                // values, and ExceptionThrown records the failure.
                EventLog.TeltaNexLog.Log(0, logType.Error, logCategory.EXCEPTION, logPriority.MEDIUM, DateTime.Now, "Parameter Set Error", ex.Message);
                ExceptionThrown = true;
            }
        }
        #region MISC_FUNCTIONS
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The base applies the wheel step first, so the popup shows the new value.
            base.OnMouseWheel(e);

            TempDisplayPopupValue();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The base processes the key first, so the popup shows the value after the arrow step;
            // the base result is returned unchanged.
            bool b = base.ProcessDialogKey(keyData);
            switch (keyData)
            {
                case Keys.Left: 
                case Keys.Right:
                case Keys.Up: 
                case Keys.Down:

                    TempDisplayPopupValue();
                    break;
                default:
                    break;
            }
            return b;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Repaints on both focus changes, because the drawn control reflects whether it has
            // focus.
            InvalidateEx();
            base.OnGotFocus(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            InvalidateEx();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Add the items the the context menu, called when it is created
        /// </summary>
        public override void SetupContextMenu()
        {
            // The mixed-state item is added only for writable controls with several parameters,
            // before the base adds its own items.
            if (IsWriteable && HasMultipleParameters)
            {
                ToolStripMenuItem mixedState = new ToolStripMenuItem();
                mixedState.Text = "Mixed State Editor";
                mixedState.Click += MixedStateEditor;
                _contexMenuStrip.Items.Add(mixedState);
            }
            base.SetupContextMenu();
        }

        private void MixedStateEditor(object sender, EventArgs e)
        {
            // Opens a modal editor over all of this control's state variable items and disposes it
            // once the dialog closes.
            PopupMVSliders p = new PopupMVSliders();
            p.StateVariableItems = StateVariableItems;
            p.CallingControl = this;
            p.ControlPreferrence = PreferredControl.FADER;
            p.Generate();
            p.ShowDialog();
            p.Dispose();
        }
        #endregion
        #region COPY/PASTE

        public override void WriteProperties(Hashtable h)
        {
            // Hashtable.Add throws on a key that already exists, so these key names must stay
            // different from the base's keys and must match the names ReadProperties reads.
            base.WriteProperties(h);


            h.Add("DispTicks", m_dispTicks.ToString());
            h.Add("TickLabels", m_tickLabels.ToString());
            h.Add("TickCount", m_tickCount.ToString());
            h.Add("CustomScaleMode", m_customScaleMode.ToString());
            h.Add("MinorInterval", m_minorInterval.ToString());
            h.Add("MajColor", Safe.FromColor(m_majorTickColor));
            h.Add("MinColor", Safe.FromColor(m_minorTickColor));
            h.Add("MajLen", m_majorTickLen.ToString());
            h.Add("MinLen", m_minorTickLen.ToString());


            // popup value
            h.Add("DisplayPopup", m_displayPopupValue.ToString());
            // Stored as the raw fractions; ReadProperties restores them without the design-time
            // range check.
            h.Add("AutoValueLocation", Safe.FromPointF(m_autoValueLocation));

            // nudge buttons conversion between versions 10 and 11, we need to check each and figure
            // out what old style handle we had

            if (m_BumpUpInfo.Handle != -1)
            {
                // A stored handle is written as it is.
                h.Add("BumpUpHandle", m_BumpUpInfo.Handle.ToString());
            }
            else if (m_BumpUpInfo.Image != null)
            {
                // add ability to convert old code
                m_BumpUpInfo = ImageLibrarian.Instance.LookupResource(m_BumpUpInfo.Image, ResType.FILE);
                // An image set through BumpUpImage has handle -1. Registering it with the
                // librarian replaces the field with an item that has a real handle, so writing
                // changes the control, and later writes take the first branch. If there is neither
                // a handle nor an image, no key is written and ReadProperties keeps the
                // constructor's image.
                h.Add("BumpUpHandle", m_BumpUpInfo.Handle.ToString());
            }

            // The full save is done when this goes out on the ProjectImage Version 10
            if (m_BumpUpPInfo.Handle != -1)
            {
                h.Add("BumpUpPHandle", m_BumpUpPInfo.Handle.ToString());
            }
            else if (m_BumpUpPInfo.Image != null)
            {
                // add ability to convert old code
                m_BumpUpPInfo = ImageLibrarian.Instance.LookupResource(m_BumpUpPInfo.Image, ResType.FILE);
                // Same handle-or-register step as the up image, for the pushed up image.
                h.Add("BumpUpPHandle", m_BumpUpPInfo.Handle.ToString());
            }

            if (m_BumpDnInfo.Handle != -1)
            {
                h.Add("BumpDnHandle", m_BumpDnInfo.Handle.ToString());
            }
            else if (m_BumpDnInfo.Image != null)
            {
                // add ability to convert old code
                m_BumpDnInfo = ImageLibrarian.Instance.LookupResource(m_BumpDnInfo.Image, ResType.FILE);
                // Same handle-or-register step as the up image, for the down image.
                h.Add("BumpDnHandle", m_BumpDnInfo.Handle.ToString());
            }

            if (m_BumpDnPInfo.Handle != -1)
            {
                h.Add("BumpDnPHandle", m_BumpDnPInfo.Handle.ToString());
            }
            else if (m_BumpDnPInfo.Image != null)
            {
                // add ability to convert old code
                m_BumpDnPInfo = ImageLibrarian.Instance.LookupResource(m_BumpDnPInfo.Image, ResType.FILE);
                // Same handle-or-register step as the up image, for the pushed down image.
                h.Add("BumpDnPHandle", m_BumpDnPInfo.Handle.ToString());
            }


        }

        public override void WriteComplexProperties(XmlTextWriter w)
        {
            // Only a custom mode with at least one tick is written. The Length attribute later
            // caps how many Tick elements the reader keeps, while the mode itself is saved in the
            // Hashtable.
            if ((m_customScaleMode != CustomScaleMode.None) && (m_tickData != null) && (m_tickData.Length > 0))
            {
                w.WriteStartElement("ComplexProperties");
                w.WriteAttributeString("Tag", "CustomScale");
                w.WriteAttributeString("Length", m_tickData.Length.ToString());

                foreach (TickData tick in m_tickData)
                {
                    w.WriteStartElement("Tick");
                    w.WriteAttributeString("Major", tick.major.ToString());
                    w.WriteAttributeString("Pos", tick.position.ToString());
                    w.WriteAttributeString("Label", tick.label);
                    w.WriteEndElement();
                }



                w.WriteEndElement();
            }

            // The base writes its own complex properties after this element.
            base.WriteComplexProperties(w);
        }

        public override void ReadProperties(Hashtable h)
        {
            // Default tick data utilizes format and SV ranges so we don't want it used until reading is complete.
            try
            {
                // disable the dependence of the tick data on the format of the control.
                _tickDataIsDependentOnFormat = false;

                // The finally block restores the flag even if the base read throws, so later
                // Format changes rebuild ticks again.
                base.ReadProperties(h);
            }
            finally
            {
                // reenable the tick data dependence on the format
                _tickDataIsDependentOnFormat = true;
            }
           
            
            // Each Safe conversion gets the current field value as its default, so a missing key
            // keeps the value already set. Nothing in this method rebuilds m_tickData or repaints.
            m_customScaleMode = (CustomScaleMode)Safe.ToEnum(typeof(CustomScaleMode),
                            h["CustomScaleMode"], m_customScaleMode);

            m_dispTicks = Safe.ToBool(h["DispTicks"], m_dispTicks);
            m_tickLabels = Safe.ToBool(h["TickLabels"], m_tickLabels);
            m_tickCount = Safe.ToInt(h["TickCount"], m_tickCount);
            m_minorInterval = Safe.ToInt(h["MinorInterval"], m_minorInterval);
            m_majorTickLen = Safe.ToInt(h["MajLen"], m_majorTickLen);
            m_minorTickLen = Safe.ToInt(h["MinLen"], m_minorTickLen);
            m_majorTickColor = Safe.ToColor(h["MajColor"], m_majorTickColor);
            m_minorTickColor = Safe.ToColor(h["MinColor"], m_minorTickColor);

            // popup value info
            m_displayPopupValue = Safe.ToBool(h["DisplayPopup"], m_displayPopupValue);
            m_autoValueLocation = Safe.ToPointF(h["AutoValueLocation"], m_autoValueLocation);

            // if no one is defined use the default this will either fail or make a nudge button
            if (h["BumpUpHandle"] != null)
            {
                // The saved handle is first mapped through the librarian's forwarding; an
                // unparsable entry is passed in as -1.
                int handle = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["BumpUpHandle"], -1));
                m_BumpUpInfo = ImageLibrarian.Instance.LookupResource(handle);
                // If the lookup fails, the BumpUp6 image from this assembly is used, even when the
                // control was first created with the other image set.
                if (m_BumpUpInfo == null)
                {
                    m_BumpUpInfo = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpUp6.png", ResType.THIS_DLL);
                }
            }

            if (h["BumpUpPHandle"] != null)
            {
                // Same lookup and fallback as the up image, falling back to BumpUp6P.
                int handle = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["BumpUpPHandle"], -1));
                m_BumpUpPInfo = ImageLibrarian.Instance.LookupResource(handle);
                if (m_BumpUpPInfo == null)
                {
                    m_BumpUpPInfo = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpUp6P.png", ResType.THIS_DLL);
                }
            }

            if (h["BumpDnHandle"] != null)
            {
                // Same lookup and fallback as the up image, falling back to BumpDn4.
                int handle = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["BumpDnHandle"], -1));
                m_BumpDnInfo = ImageLibrarian.Instance.LookupResource(handle);
                if (m_BumpDnInfo == null)
                {
                    m_BumpDnInfo = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpDn4.png", ResType.THIS_DLL);
                }
            }

            if (h["BumpDnPHandle"] != null)
            {
                // Same lookup and fallback as the up image, falling back to BumpDn4P.
                int handle = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["BumpDnPHandle"], -1));
                m_BumpDnPInfo = ImageLibrarian.Instance.LookupResource(handle);
                if (m_BumpDnPInfo == null)
                {
                    m_BumpDnPInfo = ImageLibrarian.Instance.LookupResource("TELTANEX.VALRIBEX.Controls.Images.BumpDn4P.png", ResType.THIS_DLL);
                }
            }
        }

        /// <summary>
        /// Reads the CustomScale element written by WriteComplexProperties and passes any other tag
        /// to the base. int.Parse throws if Length is missing or not a number, and a negative
        /// Length throws OverflowException.
        /// </summary>
        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            if (tag == "CustomScale")
            {
                int len = int.Parse(r.GetAttribute("Length"));
                if (len < 0)
                {
                    throw new OverflowException();
                }

                List<TickData> ticks = new List<TickData>();

                while (r.Read())
                {
                    // Tick elements beyond Length are skipped. With Length 2 and three Tick
                    // elements, only the first two are kept.
                    if ((r.NodeType == XmlNodeType.Element) && (r.Name == "Tick"))
                    {
                        if (ticks.Count < len)
                        {
                            TickData tick = new TickData();
                            tick.major = Safe.ToBool(r.GetAttribute("Major"));
                            tick.position = Safe.ToDouble(r.GetAttribute("Pos"));
                            tick.label = r.GetAttribute("Label");
                            ticks.Add(tick);
                        }
                    }
                    else if ((r.NodeType == XmlNodeType.EndElement) && (r.Name == "ComplexProperties"))
                    {
                        // Stops at the closing ComplexProperties element, so the reader is left
                        // positioned for whatever follows.
                        m_tickData = ticks.ToArray();
                        return;
                    }
                }

                // Reached only when the input ends before the closing element; the ticks collected
                // so far are still stored.
                m_tickData = ticks.ToArray();
            }
            else
            {
                base.ReadComplexProperties(r, tag);
            }
        }
        #endregion
        #region ProjectLevelImages
        /// <summary>
        /// Mark your image resources in your user control.  
        /// This is called when setting up a project level bitmap.
        /// </summary>
        public override void MarkImages()
        {
            // After the base marks its images, each bump image with a real handle is marked; items
            // with handle -1 are skipped.
            base.MarkImages();

            // Mark the bump images
            if (m_BumpUpInfo.Handle != -1) ImageLibrarian.Instance.MarkItem(m_BumpUpInfo.Handle);
            if (m_BumpUpPInfo.Handle != -1) ImageLibrarian.Instance.MarkItem(m_BumpUpPInfo.Handle);
            if (m_BumpDnInfo.Handle != -1) ImageLibrarian.Instance.MarkItem(m_BumpDnInfo.Handle);
            if (m_BumpDnPInfo.Handle != -1) ImageLibrarian.Instance.MarkItem(m_BumpDnPInfo.Handle);
        }
        #endregion
    }
}
