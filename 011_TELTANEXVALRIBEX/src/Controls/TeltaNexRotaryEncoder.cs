/*
 * Draws and drives a round rotary-encoder control: a knob whose ring image turns with one bound
 * parameter (items tagged 1, the rotary) inside an arc of LED-style segments that shows a second
 * parameter (items tagged 2, the meter). Attach arranges the state variable items into
 * rotary/meter pairs. StateVariableMinMaxChanged turns the optional minimum and maximum strings
 * into unit values and positions. StateVariableValueChanged caches each new position and requests
 * a repaint, and Draw composes the backing circle, meter, knob, mode text and status icons
 * off-screen through DrawFast. Mouse drags, the wheel, arrow keys and typed numbers write to every
 * rotary parameter, clamped to the rotary limits, and WriteProperties and ReadProperties persist
 * the settings in a hashtable, storing images as librarian handles.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Utilities;
using TELTANEX.VALRIBEX.Storage;
using Foundation;
using EventLog;
using Foundation.Interfaces;

#endregion //Using Directives

namespace TELTANEX.VALRIBEX.Controls
{
/// <summary>
/// Property setters only store a field and call InvalidateEx. All drawing decisions are taken in
/// DrawFast and DrawMeter from the fields below, so a new appearance setting needs both a field and
/// a read in one of those two methods before it has any visible effect.
/// </summary>
[TeltaNexControl]
[Description("Rotary Encoder Control")]
[ToolboxName("Rotary Encoder")]
[ToolboxOrder(27)]
[ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.RotaryEncoder.bmp")]
[Designer(typeof(TeltaNexBaseDesigner))]
public class TeltaNexRotaryEncoder : TeltaNexSVControl, IDrawFastControl
{
    #region Properties
    /// <summary>
    /// -1 marks a stateCache entry that has not yet received a value. Attached writes it into every
    /// item, so the first real position always differs from the cache and causes a repaint.
    /// MixedStateHelp compares against the same -1 when it picks its reference value.
    /// </summary>
    protected const float m_stateCacheUnused = -1f;
    /// <summary>
    /// Set once by the static constructor and shared by every instance of the control.
    /// </summary>
    protected static System.Windows.Forms.Cursor m_twistCursor;
    /// <summary>
    /// Cursor that was current when the mouse entered, restored by OnMouseLeave and cleared back to
    /// null there.
    /// </summary>
    protected System.Windows.Forms.Cursor m_currentCursor;

    // knob's image description
    protected ImageInfoItem m_KnobBaseInfo = new ImageInfoItem();
    /// <summary>
    /// Drawn over the base image and rotated about the control centre by 360 × m_RotaryDispPosition
    /// degrees.
    /// </summary>
    protected ImageInfoItem m_KnobRingInfo = new ImageInfoItem();

    // backing circle
    protected double m_BackingCircleRadius = 0.99;
    protected Color m_BackingCircleColor = Color.DarkSlateGray;
    protected float m_BackingCircleBorderWidth = 2f;
    protected Color m_BackingCircleBorderColor = Color.Black;

    // knob
    protected double m_KnobRadius;

    //Rotary Encoder State
    protected double m_RotaryPosition;
    /// <summary>
    /// Fraction of a full knob turn: (position − min position) / position range / multiplier,
    /// computed in StateVariableValueChanged and multiplied by 360 in DrawFast.
    /// </summary>
    protected double m_RotaryDispPosition;
    /// <summary>
    /// Scales the drag sensitivity in OnMouseMove and divides the drawn rotation in
    /// StateVariableValueChanged; the setter keeps it within 0.05..20.
    /// </summary>
    protected double m_RotaryMultiplier = 1.0;
    /// <summary>
    /// The *Pos fields are unit positions of the parameter and the *Val fields values in its units.
    /// Both are derived from the matching *ValStr string or from full scale by
    /// StateVariableMinMaxChanged; drags and percent nudges clamp to the positions, value nudges
    /// and typed input to the values.
    /// </summary>
    protected double m_RotaryMaxPos = 1.0;
    protected double m_RotaryMaxVal = 1.0;
    /// <summary>
    /// Set when the user supplies a maximum string. Inside a custom control panel only an
    /// overridden string is honoured; otherwise StateVariableMinMaxChanged falls back to full
    /// scale.
    /// </summary>
    protected bool m_RotaryMaxOverride;
    protected string m_RotaryMaxValStr;
    protected double m_RotaryMinPos;
    protected double m_RotaryMinVal;
    protected bool m_RotaryMinOverride;
    protected string m_RotaryMinValStr;
    /// <summary>
    /// Interpreted by Bump according to m_RotaryBumpType: percent of the unit position range, a
    /// bump step converted by the parameter, or a fixed value step.
    /// </summary>
    protected double m_RotaryBumpIncrement = 5.0;
    /// <summary>
    /// Both come from the rotary items only, in StateVariableAccessChanged. Readable decides
    /// whether the knob is drawn, writable whether mouse presses take control.
    /// </summary>
    protected bool m_RotaryIsReadable = true;
    protected bool m_RotaryIsWritable = true;
    protected BumpInterface m_RotaryBumpType = BumpInterface.Percent;

    //Rotary Encoder Interaction
    protected bool m_Controlling;
    /// <summary>
    /// Unit position of the primary rotary at mouse-down. Every move recomputes the new position
    /// from this value and the vertical distance to m_DownPoint, so errors do not accumulate across
    /// moves.
    /// </summary>
    protected double m_downPosition;
    protected bool m_InteriorDownPoint;
    protected Point m_DownPoint;
    /// <summary>
    /// Pointer angles in degrees from ToAngle; DetectZeroCrossings reads m_prevAngularPosition and
    /// adds whole turns to m_fullRotation to unwrap the angle across the 0/360 boundary.
    /// </summary>
    protected double m_downAngle;
    protected double m_prevAngularPosition;
    protected double m_fullRotation;


    // meter geometry
    private double m_MeterInnerRadius;
    private double m_MeterOuterRadius = 1.0;
    private double m_MeterStartAngle;
    private double m_MeterEndAngle;
    private double m_MeterSepAngle;
    /// <summary>
    /// Derived rather than edited: each angle, separation or count setter stores the value
    /// CalculateSegAngle returns for the new combination.
    /// </summary>
    private double m_MeterSegAngle;
    private int m_MeterNumSegs;          // number of segments

    // meter coloring and state
    private Color m_MeterOnColor;
    private Color m_MeterOffColor;
    /// <summary>
    /// Off color used where a segment is reset rather than blended. It equals m_MeterOffColor
    /// unless the meter is unreadable, when StateVariableAccessChanged replaces it with a mid grey.
    /// </summary>
    private Color m_MeterBaseOffColor;
    private Color m_MeterSegBorderColor;
    /// <summary>
    /// Raw unit position of the primary meter; DrawFast maps it onto 0..1 between m_MeterMinPos and
    /// m_MeterMaxPos before coloring.
    /// </summary>
    protected double m_MeterPosition;
    protected double m_MeterMaxPos = 1.0;
    protected double m_MeterMaxVal = 1.0;
    protected bool m_MeterMaxOverride;
    protected string m_MeterMaxValStr;
    protected double m_MeterMinPos;
    protected double m_MeterMinVal;
    protected bool m_MeterMinOverride;
    protected string m_MeterMinValStr;
    /// <summary>
    /// Per-segment colors for the current frame; DrawMeter reallocates the array whenever its
    /// length differs from the segment count.
    /// </summary>
    protected Color[] m_MeterSegColors;

    //Meter State
    protected bool m_MeterIsReadable = true;

    //Control Behavior
    protected bool m_antiAliasing = true;
    /// <summary>
    /// Drawn centred near the bottom edge; null or empty draws no text.
    /// </summary>
    protected String m_modeString;
    /// <summary>
    /// Selects which CalculateSegColors_* routine fills the segments, unless the primary meter
    /// implements IHProEncoderDisplay and supplies its own fractions.
    /// </summary>
    protected EncoderMode m_encoderMode = EncoderMode.CLOCKWISE;

    #endregion //Properties

    #region constructor and destructor
    /// <summary>
    /// The default constructor. Used by the Designer for instantiation
    /// </summary>
    public TeltaNexRotaryEncoder()
    {
        // support for resizing & prevent back-ground from drawing
        SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

        // image setup
        _controlType = eControlCompatibility.Numeric;
        // Source of the default knob base and ring images for both presets below.
        ImageLibrarian librarian = ImageLibrarian.Instance;
        // Transparent back color is accepted because SupportsTransparentBackColor was enabled just
        // above.
        BackColor = Color.Transparent;
        // 0.5 lies inside the accepted range of both presets' inner radii (0.375..0.75 and
        // 0.3..0.6), so later KnobRadius edits start from a valid value.
        m_KnobRadius = 0.5;

        // circle setup
        if (CreatingControlOnCCPanel)
        {
            m_BackingCircleRadius = 1.0;
            m_BackingCircleColor = Color.Transparent;
            m_BackingCircleBorderWidth = 2.0f;
            m_BackingCircleBorderColor = Color.Transparent;
        }
        else // SA
        {
            m_BackingCircleRadius = 0.99;
            m_BackingCircleColor = Color.DarkSlateGray;
            m_BackingCircleBorderWidth = 2.0f;
            m_BackingCircleBorderColor = Color.Black;
        }

        // meter setup
        if (CreatingControlOnCCPanel)
        {
            m_MeterInnerRadius = 0.75;
            m_MeterStartAngle = -135.0;
            m_MeterEndAngle = 135.0;
            m_MeterSepAngle = 4.0;
            m_MeterSegAngle = 20.0;
            m_MeterNumSegs = 26;
            m_MeterOnColor = Color.FromArgb(255, 128, 0);
            m_MeterOffColor = Color.Black;
            m_MeterBaseOffColor = Color.Black;
            m_MeterSegBorderColor = Color.Transparent;

            // mode string
            m_modeString = " ";

            // Control setup
            Size = new System.Drawing.Size(80, 80);
            ForeColor = Color.WhiteSmoke;
            Font = new Font("Estrangelo Edessa", 11);

            // meter state
            m_MeterOuterRadius = 1.0;
            m_MeterInnerRadius = 0.75;

            // knob state
            m_KnobBaseInfo = librarian.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryEncoderBase_AH.png", ResType.THIS_DLL);
            m_KnobRingInfo = librarian.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryEncoderRing_AH.png", ResType.THIS_DLL);
        }
        else // SA
        {
            m_MeterInnerRadius = 0.6;
            m_MeterStartAngle = -135.0;
            m_MeterEndAngle = 135.0;
            m_MeterSepAngle = 2.0;
            m_MeterSegAngle = 20.0;
            m_MeterNumSegs = 21;
            m_MeterOnColor = Color.Lime;
            m_MeterOffColor = Color.Black;
            m_MeterBaseOffColor = Color.Black;
            m_MeterSegBorderColor = Color.Gray;

            // mode string
            m_modeString = "Mode";

            // Control setup
            Size = new System.Drawing.Size(75, 75);
            ForeColor = Color.Black;
            Font = new Font("Microsoft Sans Serif", 7);

            // meter state
            m_MeterOuterRadius = 0.9;
            m_MeterInnerRadius = 0.6;

            // knob state
            m_KnobBaseInfo = librarian.LookupResource("TELTANEX.VALRIBEX.Controls.Images.KnobBaseX.png", ResType.THIS_DLL);
            m_KnobRingInfo = librarian.LookupResource("TELTANEX.VALRIBEX.Controls.Images.KnobRingX1.png", ResType.THIS_DLL);
        }

        // Calculate the segment angle
        double segAngle = CalculateSegAngle(m_MeterNumSegs, m_MeterStartAngle, m_MeterEndAngle, m_MeterSepAngle);
        m_MeterSegAngle = segAngle;

        // Help page name handed to the base control's help support.
        HelpLink = "Rotary_Encoder.htm";
    }

    /// <summary>
    /// Runs once before the first instance is created, so every encoder shares one cursor object
    /// loaded from the embedded resource.
    /// </summary>
    static TeltaNexRotaryEncoder()
    {
        ResCursor twistCursor = new ResCursor("TELTANEX.VALRIBEX.Controls.Resources.Twisty3.cur");
        m_twistCursor = twistCursor.Cursor;
    }
    #endregion //constructor

    #region public properties
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override double Version
    {
        // Written as "Version" by WriteProperties.
        get { return 2.0; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override string HappyClassName
    {
        get { return "Rotary Encoder"; }
    }

    [Category("\t\t\t\t\tBacking Circle")]
    [DisplayName("Radius")]
    [Description("Radius for the backing circle as fraction of control size (0..1).")]
    [DefaultValue(0.99)]
    [PropertyOrder(100)]
    public double BackingCircleRadius
    {
        get { return m_BackingCircleRadius; }
        set
        {
            // Values outside 0..1 are dropped silently and the previous radius stays.
            if (value >= 0.0 && value <= 1.0)
            {
                m_BackingCircleRadius = value;
                InvalidateEx();
            }
        }
    }

    [Category("\t\t\t\t\tBacking Circle")]
    [DisplayName("Color")]
    [Description("Color for the backing circle, use transparent to disable.")]
    [DefaultValue(typeof(Color), "DarkSlateGray")]
    [PropertyOrder(110)]
    public Color BackingCircleColor
    {
        // Color.Transparent makes DrawFast skip the fill entirely.
        get { return m_BackingCircleColor; }
        set
        {
            m_BackingCircleColor = value;
            InvalidateEx();
        }
    }

    [Category("\t\t\t\t\tBacking Circle")]
    [PropertyOrder(120)]
    [Description("Width for the border of the backing circle in pixels (less than 20).")]
    [DefaultValue(2f)]
    [DisplayName("Border Width")]
    public float BackingCircleBorderWidth
    {
        get { return m_BackingCircleBorderWidth; }
        set
        {
            // Widths outside 0..20 pixels are dropped without error.
            if (value >= 0f && value <= 20f)
            {
                m_BackingCircleBorderWidth = value;
                InvalidateEx();
            }
        }
    }

    [PropertyOrder(130)]
    [DisplayName("Border Color")]
    [Description("Color for the border of the backing circle, use transparent to disable.")]
    [DefaultValue(typeof(Color), "Black")]
    [Category("\t\t\t\t\tBacking Circle")]
    public Color BackingCircleBorderColor
    {
        get { return m_BackingCircleBorderColor; }
        set
        {
            m_BackingCircleBorderColor = value;
            InvalidateEx();
        }
    }

    [Category("\t\t\t\t\tRotary")]
    [DisplayName("Encoder Multiplier")]
    [Description("The amount that the turn of the rotary is multiplied to tune sensitivity (1/20..20).")]
    [DefaultValue(1.0)]
    [PropertyOrder(50)]
    public double RotaryMultiplier
    {
        get { return m_RotaryMultiplier; }
        set
        {
            // Values outside 0.05..20 are ignored. No repaint is requested; the new value is used
            // from the next position change or drag.
            if (value >= 0.05 && value <= 20.0)
            {
                m_RotaryMultiplier = value;
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [PropertyOrder(100)]
    [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
    [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(UITypeEditor))]
    [Category("\t\t\t\t\tRotary")]
    [DisplayName("BaseImage")]
    public Image BaseImage
    {
        get { return m_KnobBaseInfo.Image; }
        set
        {
            // A directly assigned image gets handle -1 and file resource type, so it is registered
            // with the librarian later, by WriteProperties or MarkImages.
            m_KnobBaseInfo = new ImageInfoItem(-1, (string)null, value, false, ResType.FILE);
            InvalidateEx();
        }
    }

    [DisplayName("Base Image")]
    [Category("\t\t\t\t\tRotary")]
    [Description("The base image of the knob.")]
    [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(UITypeEditor))]
    [TypeConverter(typeof(ImageInfoConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.RotaryEncoderBase_AH.png")]
    [PropertyOrder(105)]
    public ImageInfoItem BaseImageInfo
    {
        get { return m_KnobBaseInfo; }
        set
        {
            // An item with handle -1 is not stored, but the control still repaints.
            if (value.Handle != -1)
            {
                m_KnobBaseInfo = value;
            }
            InvalidateEx();
        }
    }

    [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(UITypeEditor))]
    [PropertyOrder(110)]
    [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
    [Category("\t\t\t\t\tRotary")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DisplayName("RingImage")]
    public Image KnobRing
    {
        get { return m_KnobRingInfo.Image; }
        set
        {
            // Same handling as BaseImage: the ring gets handle -1 until it is registered.
            m_KnobRingInfo = new ImageInfoItem(-1, (string)null, value, false, ResType.FILE);
            InvalidateEx();
        }
    }

    [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.RotaryEncoderRing_AH.png")]
    [PropertyOrder(115)]
    [Description("The image that displays the knob's position.")]
    [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(UITypeEditor))]
    [TypeConverter(typeof(ImageInfoConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("\t\t\t\t\tRotary")]
    [DisplayName("Ring Image")]
    public ImageInfoItem KnobRingInfo
    {
        get { return m_KnobRingInfo; }
        set
        {
            // Items with handle -1 are ignored here as well.
            if (value.Handle != -1)
            {
                m_KnobRingInfo = value;
            }
            InvalidateEx();
        }
    }

    [DisplayName("Knob Radius")]
    [PropertyOrder(200)]
    [Description("The radius of the rotary knob as percent of control size. Must be less than meter inner radius but greater than half of the meter innner radius.")]
    [DefaultValue(0.5)]
    [TypeConverter(typeof(PercentDblConverter))]
    [Category("\t\t\t\t\tRotary")]
    public double KnobRadius
    {
        get { return m_KnobRadius; }
        set
        {
            // Accepted only in [inner / 2, inner): with an inner radius of 0.6 that is 0.3 up to
            // just below 0.6, keeping the knob inside the meter ring.
            if (value < m_MeterInnerRadius && value >= m_MeterInnerRadius / 2.0)
            {
                m_KnobRadius = value;
                InvalidateEx();
            }
        }
    }

    [Category("\t\t\t\t\tRotary")]
    [DisplayName("Nudge Amount")]
    [Description("Together with 'Nudge Type', determines the amount the control will increment/decrement when using the mouse wheel or arrow keys.")]
    [DefaultValue(5.0)]
    [PropertyOrder(300)]
    public double RotaryBumpIncrement
    {
        get { return m_RotaryBumpIncrement; }
        set
        {
            // Zero and negative increments are rejected, so a nudge never asks for a zero step.
            if (value > 0.0)
            {
                m_RotaryBumpIncrement = value;
            }
        }
    }

    [DefaultValue(typeof(BumpInterface), "Percent")]
    [DisplayName("Nudge Type")]
    [Description("Together with 'Nudge Amount', determines the amount the control will increment/decrement when using the mouse wheel or arrow keys.")]
    [Category("\t\t\t\t\tRotary")]
    [PropertyOrder(310)]
    public BumpInterface RotaryBumpType
    {
        get { return m_RotaryBumpType; }
        // No repaint; the type only affects the next nudge.
        set { m_RotaryBumpType = value; }
    }

    [PropertyOrder(220)]
    [DisplayName("Encoder Mode")]
    [Description("The display mode for the LED elements")]
    [DefaultValue(EncoderMode.CLOCKWISE)]
    [Category("\t\t\t\tMeter")]
    public EncoderMode EncoderDisplayMode
    {
        get { return m_encoderMode; }
        // No InvalidateEx here, so a new mode shows at the next repaint.
        set { m_encoderMode = value; }
    }

    /// <summary>
    /// Calculates the angle of each segment from the total sweep, less the separations
    /// </summary>
    public double CalculateSegAngle(int count, double startAngle, double endAngle, double sepAngle)
    {
        // Worked example: 21 segments from −135° to 135° with 2° gaps: sweep 270, gaps 20 × 2 =
        // 40, so each segment spans 230 / 21 ≈ 10.95°. A result of zero or less means the gaps
        // alone fill the sweep; every setter rejects such a combination, and SegmentCount checks
        // for a positive count before calling.
        double sweep = endAngle - startAngle;
        double separations = (count - 1) * sepAngle;
        sweep -= separations;
        return sweep / count;
    }

    [DisplayName("Outer Radius")]
    [PropertyOrder(240)]
    [Description("The Outer Radius is the radial fractional position of the outermost portion of the segments -- greater than meter inner radius and less than 1.")]
    [DefaultValue(0.9)]
    [TypeConverter(typeof(PercentDblConverter))]
    [Category("\t\t\t\tMeter")]
    public double OuterRadius
    {
        get { return m_MeterOuterRadius; }
        set
        {
            // Must stay strictly above the inner radius and at most 1, the edge of the square the
            // meter fits in.
            if (value > m_MeterInnerRadius && value <= 1.0)
            {
                m_MeterOuterRadius = value;
                InvalidateEx();
            }
        }
    }

    [PropertyOrder(250)]
    [DisplayName("Inner Radius")]
    [Description("The Inner Radius is the radial fractional position of the innermost portion of the segments -- less than meter outer radius.")]
    [DefaultValue(0.6)]
    [TypeConverter(typeof(PercentDblConverter))]
    [Category("\t\t\t\tMeter")]
    public double InnerRadius
    {
        get { return m_MeterInnerRadius; }
        set
        {
            // Must stay below the outer radius and not negative; the knob radius is not re-checked
            // against the new inner radius.
            if (value < m_MeterOuterRadius && value >= 0.0)
            {
                m_MeterInnerRadius = value;
                InvalidateEx();
            }
        }
    }

    [DisplayName("Starting Angle")]
    [Category("\t\t\t\tMeter")]
    [Description("The Starting Angle is the clockwise angle, in degrees, where 0 is straight up (-180..180).")]
    [DefaultValue(-135.0)]
    [PropertyOrder(260)]
    public double StartAngle
    {
        get { return m_MeterStartAngle; }
        set
        {
            // Range −180..180, and the resulting segment angle must be positive: with 21 segments
            // and 2° gaps the sweep has to exceed 40°, so a start of 100 with an end of 135 (35°
            // sweep) is refused.
            if (value >= -180.0 && value <= 180.0)
            {
                double segAngle = CalculateSegAngle(m_MeterNumSegs, value, m_MeterEndAngle, m_MeterSepAngle);
                if (segAngle > 0.0)
                {
                    m_MeterStartAngle = value;
                    m_MeterSegAngle = segAngle;
                    InvalidateEx();
                }
            }
        }
    }

    [PropertyOrder(265)]
    [DisplayName("Ending Angle")]
    [Description("The Starting Angle is the clockwise angle, in degrees, where 0 is straight up (-180..180).")]
    [DefaultValue(135.0)]
    [Category("\t\t\t\tMeter")]
    public double EndAngle
    {
        get { return m_MeterEndAngle; }
        set
        {
            // Same checks as StartAngle, applied to the end of the sweep.
            if (value >= -180.0 && value <= 180.0)
            {
                double segAngle = CalculateSegAngle(m_MeterNumSegs, m_MeterStartAngle, value, m_MeterSepAngle);
                if (segAngle > 0.0)
                {
                    m_MeterEndAngle = value;
                    m_MeterSegAngle = segAngle;
                    InvalidateEx();
                }
            }
        }
    }

    [Description("The Separation Angle is the angle, in degrees, separating each segment (0..45).")]
    [PropertyOrder(270)]
    [Category("\t\t\t\tMeter")]
    [DefaultValue(2.0)]
    [DisplayName("Separation Angle")]
    public double SeperationAngle
    {
        get { return m_MeterSepAngle; }
        set
        {
            // Separation must be in (0, 45] and leave room for the segments: with 21 segments over
            // 270°, a 13.5° gap gives (270 − 20 × 13.5) / 21 = 0 and is refused.
            if (value > 0.0 && value <= 45.0)
            {
                double segAngle = CalculateSegAngle(m_MeterNumSegs, m_MeterStartAngle, m_MeterEndAngle, value);
                if (segAngle > 0.0)
                {
                    m_MeterSepAngle = value;
                    m_MeterSegAngle = segAngle;
                    InvalidateEx();
                }
            }
        }
    }

    [Description("This is the number of segments in the display.")]
    [PropertyOrder(290)]
    [Category("\t\t\t\tMeter")]
    [DefaultValue(21)]
    [DisplayName("Segment Count (1..360)")]
    public int SegmentCount
    {
        get { return m_MeterNumSegs; }
        set
        {
            // When the primary meter implements IHProEncoderDisplay, only its NumSegments is
            // accepted and any other value returns silently, so the drawn count matches the
            // fractions that meter fills.
            StateVariable primaryMeter = GetPrimarySV((ushort)2);
            if (primaryMeter != null && primaryMeter is IHProEncoderDisplay)
            {
                IHProEncoderDisplay encoder = (IHProEncoderDisplay)primaryMeter;
                if (value != encoder.NumSegments)
                {
                    return;
                }
            }
            // Limited to 1..360, and the count must still leave each segment a positive angle.
            if (value > 0 && value <= 360)
            {
                double segAngle = CalculateSegAngle(value, m_MeterStartAngle, m_MeterEndAngle, m_MeterSepAngle);
                if (segAngle > 0.0)
                {
                    m_MeterNumSegs = value;
                    m_MeterSegAngle = segAngle;
                    InvalidateEx();
                }
            }
        }
    }

    [PropertyOrder(300)]
    [DisplayName("Off Color")]
    [Description("This is the color of 'off' Segments.")]
    [DefaultValue(typeof(Color), "Black")]
    [Category("\t\t\t\tMeter")]
    public Color OffColor
    {
        // Returns the reset color actually painted, which is the mid grey while the meter is
        // unreadable rather than the color last assigned.
        get { return m_MeterBaseOffColor; }
        set
        {
            // Both fields change together, so an unreadable meter that becomes readable again
            // shows the newly assigned color.
            m_MeterOffColor = value;
            m_MeterBaseOffColor = value;
            InvalidateEx();
        }
    }

    [DisplayName("On Color")]
    [PropertyOrder(310)]
    [Description("This is the color of 'on' Segments.")]
    [DefaultValue(typeof(Color), "Lime")]
    [Category("\t\t\t\tMeter")]
    public Color OnColor
    {
        get { return m_MeterOnColor; }
        set
        {
            m_MeterOnColor = value;
            InvalidateEx();
        }
    }

    [PropertyOrder(340)]
    [DisplayName("Segment Border Color")]
    [Description("This is the border color for each Segment.")]
    [DefaultValue(typeof(Color), "Gray")]
    [Category("\t\t\t\tMeter")]
    public Color SegBorderColor
    {
        get { return m_MeterSegBorderColor; }
        set
        {
            m_MeterSegBorderColor = value;
            InvalidateEx();
        }
    }

    [DisplayName("Foreground Color")]
    [PropertyOrder(200)]
    [Description("The foreground color for the control.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("\t\t\t\t\tAppearance")]
    public override Color ForeColor
    {
        // Overridden only to attach grid attributes; DrawFast paints the mode string in this
        // color.
        get { return base.ForeColor; }
        set { base.ForeColor = value; }
    }

    [DisplayName("Font")]
    [Category("\t\t\t\t\tAppearance")]
    [Description("The font used for the Mode String.")]
    [DefaultValue(typeof(Font), "Microsoft Sans Serif")]
    [TypeConverter(typeof(TeltaNexFontContverter))]
    [Editor(typeof(FontEditor), typeof(UITypeEditor))]
    [PropertyOrder(210)]
    public override Font Font
    {
        get { return base.Font; }
        set
        {
            // Measured and used by DrawFast for the mode string, so a size change moves the text's
            // vertical position.
            base.Font = value;
            InvalidateEx();
        }
    }

    [Description("User settable description of the mode.")]
    [DisplayName("Mode String")]
    [Category("\t\t\t\t\tAppearance")]
    [DefaultValue((string)null)]
    [PropertyOrder(220)]
    public string ModeString
    {
        get { return m_modeString; }
        set
        {
            // Null or empty hides the text; WriteProperties stores the string only when it is
            // non-empty.
            m_modeString = value;
            InvalidateEx();
        }
    }

    [PropertyOrder(230)]
    [DisplayName("Anti-Aliasing")]
    [Description("Whether or not to draw with anti-aliasing.")]
    [DefaultValue(true)]
    [Category("\t\t\t\t\tAppearance")]
    public bool AntiAliasing
    {
        get { return m_antiAliasing; }
        set
        {
            m_antiAliasing = value;
            InvalidateEx();
        }
    }

    [TypeConverter(typeof(ThisRotaryEncoderConverter))]
    [PropertyOrder(100)]
    [Description("The addresses for the parameters attached to the rotary encoder.")]
    [Category("\t\t\t\t\t\tParameters")]
    [Editor("TELTANEX.VALRIBEX.Controls.RotaryEncoderEditor", typeof(UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [TeltaNexRefreshPropertyGridOnChanged]
    [DisplayName("Addresses")]
    public TeltaNexRotaryEncoder ThisRotaryEncoder
    {
        // Returns the control itself so the property grid can hand the whole encoder to the
        // addresses editor and converter; assignments are ignored.
        get { return this; }
        set { }
    }

    [PropertyOrder(100)]
    [Category("\t\t\t\t\t\tParameters")]
    [Description("The addresses for the parameters attached to the rotary encoder.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DisplayName("Addresses")]
    public RotEncParams[] ThisRotEncPrams
    {
        get
        {
            // Null when no items are attached. Otherwise _StateVariableItems is read as
            // consecutive rotary/meter pairs, the order Attach builds; with 5 items, 2 pairs are
            // returned and the last item is left out.
            if (_StateVariableItems == null || _StateVariableItems.Count == 0)
            {
                return null;
            }
            int pairCount = _StateVariableItems.Count / 2;
            RotEncParams[] encParams = new RotEncParams[pairCount];
            for (int i = 0; i < pairCount; i++)
            {
                encParams[i] = new RotEncParams();
                // Each pair's address comes from its rotary item only; the meter item's address is
                // not read.
                encParams[i].iAddr = _StateVariableItems[i * 2].iAddr;
                encParams[i].Rotary_Param = _StateVariableItems[i * 2].svID;
                encParams[i].Meter_Param = _StateVariableItems[i * 2 + 1].svID;
            }
            return encParams;
        }
        set
        {
            // Null or empty arrays leave the current items untouched.
            if (value != null && value.Length > 0)
            {
                // Each pair becomes two items with the same address: the rotary id tagged 1 and
                // the meter id tagged 2, the tags this class uses for rotary and meter throughout.
                StateVariableItem[] items = new StateVariableItem[value.Length * 2];
                for (int i = 0; i < value.Length; i++)
                {
                    items[i * 2] = new StateVariableItem(value[i].iAddr, value[i].Rotary_Param, (ushort)1);
                    items[i * 2 + 1] = new StateVariableItem(value[i].iAddr, value[i].Meter_Param, (ushort)2);
                }
                // Assigned through the overridden StateVariableItems setter so existing minimum
                // and maximum overrides are re-applied.
                StateVariableItems = items;
            }
        }
    }

    [Category("\t\t\t\t\t\tParameters")]
    [DisplayName("Rotary Maximum")]
    [Description("The maximum value that a rotary control may be set to.")]
    [PropertyOrder(200)]
    public string RotaryMaxValStr
    {
        get { return m_RotaryMaxValStr; }
        set
        {
            try
            {
                // The string is localized before it is parsed or stored.
                if (NeedsLocalization)
                {
                    value = LocalizeUnitString(value);
                }
                // With a primary rotary attached, the new maximum must parse strictly above the
                // current minimum; e.g. with a minimum of −10, a maximum of −20 or −10 is refused
                // silently.
                StateVariable primaryRotary = GetPrimarySV((ushort)1);
                bool valid = false;
                if (primaryRotary != null)
                {
                    double newMax = primaryRotary.DeprecatedUnitStringToValueAttributed(value, GetSVUnits(primaryRotary));
                    double curMin = primaryRotary.DeprecatedUnitStringToValueAttributed(m_RotaryMinValStr, GetSVUnits(primaryRotary));
                    if (newMax > curMin)
                    {
                        valid = true;
                    }
                }
                else
                {
                    // Without a primary rotary the raw string is stored unvalidated and marked as
                    // an override; values and positions are recomputed only when
                    // StateVariableMinMaxChanged later runs, for example from Attached.
                    m_RotaryMaxValStr = value;
                    m_RotaryMaxOverride = true;
                }
                if (valid)
                {
                    // Stores the string as returned by ValidateUnitString, then
                    // StateVariableMinMaxChanged re-parses it into m_RotaryMaxVal and
                    // m_RotaryMaxPos.
                    m_RotaryMaxValStr = primaryRotary.ValidateUnitString(value, GetSVUnits(primaryRotary), Format);
                    m_RotaryMaxOverride = true;
                    StateVariableMinMaxChanged(eSvChangeType.ScaleMaxChanged);
                    InvalidateEx();
                }
            }
            catch (Exception e)
            {
                // Failures never leave the setter: at design time they are shown in an error
                // dialog, at run time they are logged.
                if (DesignMode)
                {
                    new Dialog<Answer>(DialogType.Error, "Parameter Rotary Max set error.", e.Message, new Answer[] { Answer.OK });
                }
                else
                {
                    EventLog.TeltaNexLog.Log(0, logType.ERROR, logCategory.ASSIGNMENT, logPriority.LOW, DateTime.Now, "Parameter Rotary Max set error.", e.Message);
                }
            }
        }
    }

    [Description("The minimum value that a rotary control may be set to.")]
    [Category("\t\t\t\t\t\tParameters")]
    [DisplayName("Rotary Minimum")]
    [PropertyOrder(210)]
    public string RotaryMinValStr
    {
        get { return m_RotaryMinValStr; }
        set
        {
            try
            {
                if (NeedsLocalization)
                {
                    // Same localization step as the maximum setter.
                    value = LocalizeUnitString(value);
                }
                bool valid = false;
                StateVariable primaryRotary = GetPrimarySV((ushort)1);
                if (primaryRotary != null)
                {
                    // Mirror of the maximum check: the current maximum must still parse strictly
                    // above the new minimum.
                    double newMin = primaryRotary.DeprecatedUnitStringToValueAttributed(value, GetSVUnits(primaryRotary));
                    double curMax = primaryRotary.DeprecatedUnitStringToValueAttributed(m_RotaryMaxValStr, GetSVUnits(primaryRotary));
                    if (curMax > newMin)
                    {
                        valid = true;
                    }
                }
                else
                {
                    // Stored raw and marked as an override when no primary rotary is attached yet.
                    m_RotaryMinValStr = value;
                    m_RotaryMinOverride = true;
                }
                if (valid)
                {
                    m_RotaryMinValStr = primaryRotary.ValidateUnitString(value, GetSVUnits(primaryRotary), Format);
                    m_RotaryMinOverride = true;
                    StateVariableMinMaxChanged(eSvChangeType.ScaleMinChanged);
                    InvalidateEx();
                }
            }
            catch (Exception e)
            {
                if (DesignMode)
                {
                    new Dialog<Answer>(DialogType.Error, "Parameter Rotary Min set error.", e.Message, new Answer[] { Answer.OK });
                }
                else
                {
                    EventLog.TeltaNexLog.Log(0, logType.ERROR, logCategory.ASSIGNMENT, logPriority.LOW, DateTime.Now, "Parameter Rotary Min set error.", e.Message);
                }
            }
        }
    }

    [Description("The maximum value that a rotary control may be set to.")]
    [PropertyOrder(220)]
    [Category("\t\t\t\t\t\tParameters")]
    [DisplayName("Meter Maximum")]
    public string MeterMaxValStr
    {
        get { return m_MeterMaxValStr; }
        set
        {
            try
            {
                if (NeedsLocalization)
                {
                    value = LocalizeUnitString(value);
                }
                // Same flow as RotaryMaxValStr, checked against the primary meter (tag 2); a
                // successful change raises ScaleMaxChanged, which also recomputes the rotary
                // maximum from its own string.
                StateVariable primaryMeter = GetPrimarySV((ushort)2);
                bool valid = false;
                if (primaryMeter != null)
                {
                    double newMax = primaryMeter.DeprecatedUnitStringToValueAttributed(value, GetSVUnits(primaryMeter));
                    double curMin = primaryMeter.DeprecatedUnitStringToValueAttributed(m_MeterMinValStr, GetSVUnits(primaryMeter));
                    if (newMax > curMin)
                    {
                        valid = true;
                    }
                }
                else
                {
                    // Stored raw until a primary meter is attached.
                    m_MeterMaxValStr = value;
                    m_MeterMaxOverride = true;
                }
                if (valid)
                {
                    m_MeterMaxValStr = primaryMeter.ValidateUnitString(value, GetSVUnits(primaryMeter), Format);
                    m_MeterMaxOverride = true;
                    StateVariableMinMaxChanged(eSvChangeType.ScaleMaxChanged);
                    InvalidateEx();
                }
            }
            catch (Exception e)
            {
                if (DesignMode)
                {
                    new Dialog<Answer>(DialogType.Error, "Parameter Meter Max set error.", e.Message, new Answer[] { Answer.OK });
                }
                else
                {
                    EventLog.TeltaNexLog.Log(0, logType.ERROR, logCategory.ASSIGNMENT, logPriority.LOW, DateTime.Now, "Parameter Meter Max set error.", e.Message);
                }
            }
        }
    }

    [PropertyOrder(230)]
    [DisplayName("Meter Minimum")]
    [Description("The minimum value that a rotary control may be set to.")]
    [Category("\t\t\t\t\t\tParameters")]
    public string MeterMinValStr
    {
        get { return m_MeterMinValStr; }
        set
        {
            try
            {
                if (NeedsLocalization)
                {
                    value = LocalizeUnitString(value);
                }
                bool valid = false;
                // Same flow as RotaryMinValStr but against the primary meter.
                StateVariable primaryMeter = GetPrimarySV((ushort)2);
                if (primaryMeter != null)
                {
                    // The current meter maximum must still parse strictly above the new minimum.
                    double newMin = primaryMeter.DeprecatedUnitStringToValueAttributed(value, GetSVUnits(primaryMeter));
                    double curMax = primaryMeter.DeprecatedUnitStringToValueAttributed(m_MeterMaxValStr, GetSVUnits(primaryMeter));
                    if (curMax > newMin)
                    {
                        valid = true;
                    }
                }
                else
                {
                    m_MeterMinValStr = value;
                    m_MeterMinOverride = true;
                }
                if (valid)
                {
                    m_MeterMinValStr = primaryMeter.ValidateUnitString(value, GetSVUnits(primaryMeter), Format);
                    m_MeterMinOverride = true;
                    StateVariableMinMaxChanged(eSvChangeType.ScaleMinChanged);
                    InvalidateEx();
                }
            }
            catch (Exception e)
            {
                if (DesignMode)
                {
                    new Dialog<Answer>(DialogType.Error, "Parameter Meter Min set error.", e.Message, new Answer[] { Answer.OK });
                }
                else
                {
                    EventLog.TeltaNexLog.Log(0, logType.ERROR, logCategory.ASSIGNMENT, logPriority.LOW, DateTime.Now, "Parameter Meter Min set error.", e.Message);
                }
            }
        }
    }

    [Category("\t\t\t\t\tAppearance")]
    [PropertyOrder(200)]
    [Description("The background color for the Rotary Encoder.")]
    [DefaultValue(typeof(Color), "Transparent")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DisplayName("Background Color")]
    public override Color BackColor
    {
        // Overridden only for the grid attributes; Transparent relies on
        // SupportsTransparentBackColor set in the constructor.
        get { return base.BackColor; }
        set { base.BackColor = value; }
    }

    [DefaultValue(typeof(Size), "75,75")]
    [TeltaNexCopyPasteProperty(false)]
    public override Size ControlSize
    {
        // Marked as not copied by copy/paste of properties.
        get { return base.ControlSize; }
        set { base.ControlSize = value; }
    }

    [Browsable(false)]
    protected override float StateCacheUnused
    {
        // Feeds the sentinel into the base class, which reads it through the overridden
        // StateCacheUnused property.
        get { return m_stateCacheUnused; }
    }

    [Browsable(false)]
    public override bool MixedState
    {
        get
        {
            // True when the rotary items or the meter items disagree among themselves; DrawFast
            // then draws the mixed-state icon, and SetupContextMenu offers an editor per mixed
            // part.
            bool rotaryMixed, meterMixed;
            MixedStateHelp(out rotaryMixed, out meterMixed);
            return rotaryMixed || meterMixed;
        }
    }

    [DisplayName("State Variable Items")]
    [Category("\t\t\t\t\t\tParameters")]
    [PropertyOrder(100)]
    public override StateVariableItem[] StateVariableItems
    {
        // Reads straight from the base; only assignment is intercepted.
        get { return base.StateVariableItems; }
        set
        {
            // keep the user's overrides across the re-attachment
            bool rotaryMaxOverride = m_RotaryMaxOverride;
            bool rotaryMinOverride = m_RotaryMinOverride;
            bool meterMaxOverride = m_MeterMaxOverride;
            bool meterMinOverride = m_MeterMinOverride;
            string rotaryMax = m_RotaryMaxValStr;
            string rotaryMin = m_RotaryMinValStr;
            string meterMax = m_MeterMaxValStr;
            string meterMin = m_MeterMinValStr;
            base.StateVariableItems = value;
            if (rotaryMaxOverride)
            {
                // Re-applied through the public setters, so each string is validated against the
                // newly attached primary parameter and is refused if it no longer lies beyond the
                // opposite limit.
                RotaryMaxValStr = rotaryMax;
            }
            if (rotaryMinOverride)
            {
                RotaryMinValStr = rotaryMin;
            }
            if (meterMaxOverride)
            {
                MeterMaxValStr = meterMax;
            }
            if (meterMinOverride)
            {
                MeterMinValStr = meterMin;
            }
        }
    }
    #endregion //public properties

    #region attachment virtual function overrides
    public override void Attach(System.Collections.Generic.List<StateVariableItem> svs)
        {
            // Scans the tags: 1 marks rotary items and 2 meter items. When both kinds are present
            // the list is passed on unchanged.
            bool rotary = false;
            bool meter = false;
            foreach (StateVariableItem s in svs)
            {
                switch (s.NubID)
                {
                    case 1: rotary = true; break;
                    case 2: meter = true; break;
                }
            }
            if (rotary && meter)
            {
                base.Attach(svs);
                return;
            }
            else if (rotary)
            {
                // Only rotary items: each item is followed by a copy tagged 2, so one parameter
                // both turns the knob and lights the meter, and the list forms the rotary/meter
                // pairs ThisRotEncPrams expects.
                List<StateVariableItem> rotaries = new List<StateVariableItem>();
                foreach (StateVariableItem s in svs)
                {
                    rotaries.Add(s);
                    StateVariableItem meterItem = new StateVariableItem(s);
                    meterItem.NubID = 2;
                    rotaries.Add(meterItem);
                }
                base.Attach(rotaries);
                return;
            }
            else if (meter)
            {
                // Only meter items: a copy tagged 1 is inserted before each item, keeping the
                // rotary-first order of each pair.
                List<StateVariableItem> meters = new List<StateVariableItem>();
                foreach (StateVariableItem s in svs)
                {
                    StateVariableItem rotaryItem = new StateVariableItem(s);
                    rotaryItem.NubID = 1;
                    meters.Add(rotaryItem);
                    meters.Add(s);
                }
                base.Attach(meters);
                return;
            }
            else
            {
                // No item carries tag 1 or 2: the caller's items themselves are retagged 1, then
                // paired with meter copies.
                List<StateVariableItem> both = new List<StateVariableItem>();
                foreach (StateVariableItem s in svs)
                {
                    s.NubID = 1;
                    both.Add(s);
                    StateVariableItem meterItem = new StateVariableItem(s);
                    meterItem.NubID = 2;
                    both.Add(meterItem);
                }
                base.Attach(both);
                return;
            }
        }

        /// <summary>
        /// called after a StateVariable has been attached
        /// </summary>
        public override void Attached()
        {
            // Both limits are recomputed, from the stored strings or from full scale, so drags and
            // nudges clamp against the newly attached parameters.
            StateVariableMinMaxChanged(eSvChangeType.ScaleMinChanged);
            StateVariableMinMaxChanged(eSvChangeType.ScaleMaxChanged);
            // Every cache is reset to the unused marker so the next StateVariableValueChanged sees
            // a change for every item and repaints.
            foreach (StateVariableItem s in _StateVariableItems)
            {
                s.stateCache = StateCacheUnused;
            }
            base.Attached();
            // When the meter reports its own segment count, that count is adopted; SegmentCount
            // accepts only that exact value while such a meter is attached.
            StateVariable primarymeter = GetPrimarySV((ushort)2);
            if (primarymeter != null && primarymeter is IHProEncoderDisplay)
            {
                IHProEncoderDisplay encoder = (IHProEncoderDisplay)primarymeter;
                if (m_MeterNumSegs != encoder.NumSegments)
                    SegmentCount = encoder.NumSegments;
            }
            
        }

        /// <summary>
        /// called after a StateVariable has been detached
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            // Runs after the base detach: clearing the strings and overrides lets the next
            // attachment start from the full scale of its parameters.
            m_RotaryMaxValStr = null;
            m_RotaryMinValStr = null;
            m_RotaryMaxOverride = false;
            m_RotaryMinOverride = false;
            m_MeterMaxValStr = null;
            m_MeterMinValStr = null;
            m_MeterMaxOverride = false;
            m_MeterMinOverride = false;
        }

        /// <summary>
        /// Used to change Readable, Writable
        /// </summary>
        public override void StateVariableAccessChanged()
        {
            // Every flag starts true and is ANDed with each item that has a state variable, so one
            // read-only or write-only parameter restricts the whole control; with no such items
            // everything stays enabled.
            IsWriteable = true;
            IsReadable = true;
            m_RotaryIsReadable = true;
            m_RotaryIsWritable = true;
            m_MeterIsReadable = true;
            foreach (StateVariableItem s in _StateVariableItems)
            {
                if (s.SV != null)
                {
                    StateVariable sv = s.SV;
                    // In a custom control panel the developer access flags decide. Rotary
                    // writability needs developer read and write access, and readability is only
                    // narrowed outside design mode, so in the designer the control always counts
                    // as readable.
                    if (InCustomControlPanel)
                    {
                        switch (s.nubIdx)
                        {
                            case 1:
                                if (!DesignMode)
                                {
                                    IsReadable = IsReadable && sv.DeveloperIsReadable;
                                    m_RotaryIsReadable = m_RotaryIsReadable && sv.DeveloperIsReadable;
                                }
                                IsWriteable = IsWriteable && sv.DeveloperIsReadable && sv.DeveloperIsWritable;
                                m_RotaryIsWritable = m_RotaryIsWritable && sv.DeveloperIsReadable && sv.DeveloperIsWritable;
                                break;
                            case 2:
                                if (!DesignMode)
                                {
                                    IsReadable = IsReadable && sv.DeveloperIsReadable;
                                    m_MeterIsReadable = m_MeterIsReadable && sv.DeveloperIsReadable;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Elsewhere the parameters' own read and write flags are used directly.
                        switch (s.nubIdx)
                        {
                            case 1:
                                IsReadable = IsReadable && sv.IsReadable;
                                IsWriteable = IsWriteable && sv.IsWriteable;
                                m_RotaryIsReadable = m_RotaryIsReadable && sv.IsReadable;
                                m_RotaryIsWritable = m_RotaryIsWritable && sv.IsWriteable;
                                break;
                            case 2:
                                IsReadable = IsReadable && sv.IsReadable;
                                m_MeterIsReadable = m_MeterIsReadable && sv.IsReadable;
                                break;
                        }
                    }
                }
            }
            // Greyed when either direction is blocked for any rotary or meter parameter.
            Greyed = !IsReadable || !IsWriteable;
            // An unreadable meter paints its reset segments in a fixed mid grey (120, 120, 120)
            // instead of the off color.
            if (m_MeterIsReadable == true)
            {
                m_MeterBaseOffColor = m_MeterOffColor;
            }
            else
            {
                m_MeterBaseOffColor = Color.FromArgb(120, 120, 120);
            }
        }

        /// <summary>
        /// Used to change Max, Min or Resolution
        /// </summary>
        /// <param name="type"></param>
        public override void StateVariableMinMaxChanged(eSvChangeType type)
        {
            // The base runs first; only the limit named by type is recomputed below, for both
            // rotary and meter.
            base.StateVariableMinMaxChanged(type);
            StateVariable primaryRotary = GetPrimarySV((ushort)1);
            if (primaryRotary != null)
            {
                if (type == eSvChangeType.ScaleMaxChanged)
                {
                    // A stored string is honoured outside a custom control panel, or inside one
                    // only when the user overrode it. Otherwise the limit falls back to the
                    // parameter's full-scale end: unit position 1.0 for the maximum, 0.0 for the
                    // minimum.
                    if (!String.IsNullOrEmpty(m_RotaryMaxValStr) && (!InCustomControlPanel || m_RotaryMaxOverride))
                    {
                        // Parsed to a value, turned into a unit position for drag clamping, then
                        // re-formatted so the stored string follows the current format and display
                        // units.
                        m_RotaryMaxVal = primaryRotary.UnitStringToUnitValueAttributed(m_RotaryMaxValStr, GetSVUnits(primaryRotary));
                        m_RotaryMaxPos = primaryRotary.UnitValToPos(m_RotaryMaxVal);
                        m_RotaryMaxValStr = primaryRotary.UnitValueToUnitStringAttributed(m_RotaryMaxVal, GetSVUnits(primaryRotary), Format, DisplayUnits);
                    }
                    else
                    {
                        // Without a usable string the maximum is the value at unit position 1.0,
                        // converted back to a position and a display string for the grid.
                        m_RotaryMaxVal = primaryRotary.UnitPosToUnitVal(1.0);
                        m_RotaryMaxPos = primaryRotary.UnitValToPos(m_RotaryMaxVal);
                        m_RotaryMaxValStr = primaryRotary.UnitValueToUnitStringAttributed(m_RotaryMaxVal, GetSVUnits(primaryRotary), Format, DisplayUnits);
                    }
                }
                if (type == eSvChangeType.ScaleMinChanged)
                {
                    if (!String.IsNullOrEmpty(m_RotaryMinValStr) && (!InCustomControlPanel || m_RotaryMinOverride))
                    {
                        m_RotaryMinVal = primaryRotary.UnitStringToUnitValueAttributed(m_RotaryMinValStr, GetSVUnits(primaryRotary));
                        m_RotaryMinPos = primaryRotary.UnitValToPos(m_RotaryMinVal);
                        m_RotaryMinValStr = primaryRotary.UnitValueToUnitStringAttributed(m_RotaryMinVal, GetSVUnits(primaryRotary), Format, DisplayUnits);
                    }
                    else
                    {
                        // Minimum fallback: the value at unit position 0.0.
                        m_RotaryMinVal = primaryRotary.UnitPosToUnitVal(0.0);
                        m_RotaryMinPos = primaryRotary.UnitValToPos(m_RotaryMinVal);
                        m_RotaryMinValStr = primaryRotary.UnitValueToUnitStringAttributed(m_RotaryMinVal, GetSVUnits(primaryRotary), Format, DisplayUnits);
                    }
                }
            }
            StateVariable primaryMeter = GetPrimarySV((ushort)2);
            if (primaryMeter != null)
            {
                if (type == eSvChangeType.ScaleMaxChanged)
                {
                    if (!String.IsNullOrEmpty(m_MeterMaxValStr) && (!InCustomControlPanel || m_MeterMaxOverride))
                    {
                        // The meter limits are parsed with DeprecatedUnitStringToValueAttributed
                        // and printed with ValueToUnitStringAttributed, unlike the Unit* pair used
                        // for the rotary.
                        m_MeterMaxVal = primaryMeter.DeprecatedUnitStringToValueAttributed(m_MeterMaxValStr, GetSVUnits(primaryMeter));
                        m_MeterMaxPos = primaryMeter.UnitValToPos(m_MeterMaxVal);
                        m_MeterMaxValStr = primaryMeter.ValueToUnitStringAttributed(m_MeterMaxVal, GetSVUnits(primaryMeter), Format, DisplayUnits);
                    }
                    else
                    {
                        m_MeterMaxVal = primaryMeter.UnitPosToUnitVal(1.0);
                        m_MeterMaxPos = primaryMeter.UnitValToPos(m_MeterMaxVal);
                        m_MeterMaxValStr = primaryMeter.ValueToUnitStringAttributed(m_MeterMaxVal, GetSVUnits(primaryMeter), Format, DisplayUnits);
                    }
                }
                if (type == eSvChangeType.ScaleMinChanged)
                {
                    if (!String.IsNullOrEmpty(m_MeterMinValStr) && (!InCustomControlPanel || m_MeterMinOverride))
                    {
                        m_MeterMinVal = primaryMeter.DeprecatedUnitStringToValueAttributed(m_MeterMinValStr, GetSVUnits(primaryMeter));
                        m_MeterMinPos = primaryMeter.UnitValToPos(m_MeterMinVal);
                        m_MeterMinValStr = primaryMeter.ValueToUnitStringAttributed(m_MeterMinVal, GetSVUnits(primaryMeter), Format, DisplayUnits);
                    }
                    else
                    {
                        m_MeterMinVal = primaryMeter.UnitPosToUnitVal(0.0);
                        m_MeterMinPos = primaryMeter.UnitValToPos(m_MeterMinVal);
                        m_MeterMinValStr = primaryMeter.ValueToUnitStringAttributed(m_MeterMinVal, GetSVUnits(primaryMeter), Format, DisplayUnits);
                    }
                }
            }
        }

        /// <summary>
        /// Used to refresh the display upon change
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="svid"></param>
        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            //Get IDs for the primary Rotary and Meter SVs, then get a state variable item for each
            StateVariableItem primaryRotary = null;
            // The first non-null item tagged 1 and the first tagged 2 are the primaries. Only they
            // set the knob angle and meter position; other items only update their stateCache for
            // mixed-state detection.
            StateVariableItem primaryMeter = null;
            foreach (StateVariableItem s in _StateVariableItems)
            {
                if (s != null)
                {
                    switch (s.NubID)
                    {
                        case 1:
                            if (primaryRotary == null) primaryRotary = s;
                            break;
                        case 2:
                            if (primaryMeter == null) primaryMeter = s;
                            break;
                    }
                }
            }
            foreach (StateVariableItem s in _StateVariableItems)
            {
                // Only items for the changed object and parameter are handled. One notification
                // can match both a rotary and a meter item when they share a parameter, as Attach
                // arranges for single-kind lists.
                if (s.OBJ == obj && s.svID == svid && s.SV != null)
                {
                    switch (s.nubIdx)
                    {
                        case 1:
                            {
                                // Compared as float because stateCache is a float; an unchanged
                                // value causes no repaint and no position update.
                                float newrotary = (float)s.SV.UnitPosition;
                                if (s.stateCache != newrotary)
                                {
                                    s.stateCache = newrotary;
                                    InvalidateEx();
                                    if (s == primaryRotary)
                                    {
                                        m_RotaryPosition = newrotary;
                                        double rotRange = m_RotaryMaxPos - m_RotaryMinPos;
                                        if (rotRange != 0 && m_RotaryMultiplier != 0)
                                        {
                                            // Example: min position 0, max 1, multiplier 2 and new
                                            // position 0.5 give 0.25, which DrawFast draws as a
                                            // 90° ring rotation. A zero range or multiplier leaves
                                            // the previous display position.
                                            m_RotaryDispPosition = (newrotary - m_RotaryMinPos) / rotRange / m_RotaryMultiplier;
                                        }
                                    }
                                }
                            }
                            break;
                        case 2:
                            {
                                float newmeter = (float)s.SV.UnitPosition;
                                if (s.stateCache != newmeter)
                                {
                                    s.stateCache = newmeter;
                                    InvalidateEx();
                                    if (s == primaryMeter)
                                    {
                                        // The raw position is kept; DrawFast normalises it against
                                        // the meter limits at paint time.
                                        m_MeterPosition = newmeter;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            // The base is notified only after the caches and positions are updated.
            base.StateVariableValueChanged(obj, svid);
        }

        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();
            StateVariable primaryRotary = GetPrimarySV((ushort)1);
            if (primaryRotary != null)
            {
                Foundation.eSvUnits primaryRotaryUnits = GetSVUnits(primaryRotary);
                // Re-expresses the stored limit strings in the newly selected units; this method
                // leaves the numeric limits and positions alone.
                m_RotaryMaxValStr = primaryRotary.ConvertUnitStringTo(m_RotaryMaxValStr, primaryRotaryUnits, Format);
                m_RotaryMinValStr = primaryRotary.ConvertUnitStringTo(m_RotaryMinValStr, primaryRotaryUnits, Format);
            }
            StateVariable primaryMeter = GetPrimarySV((ushort)2);
            if (primaryMeter != null)
            {
                Foundation.eSvUnits primaryMeterUnits = GetSVUnits(primaryMeter);
                m_MeterMaxValStr = primaryMeter.ConvertUnitStringTo(m_MeterMaxValStr, primaryMeterUnits, Format);
                m_MeterMinValStr = primaryMeter.ConvertUnitStringTo(m_MeterMinValStr, primaryMeterUnits, Format);
            }
        }
    #endregion //attachment virtual function overrides

    #region teltanex virtual overrides
    #region Draw
    /// <summary>
    /// This is the main drawing routine for the control
    /// </summary>
    public override void Draw(Graphics gr)
    {
        // Called before any drawing on every paint.
        UndoExTransparentStyle();

        // Create a bitmap to render to
        Bitmap bm = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppPArgb);
        // All layers are composed on a premultiplied ARGB bitmap the size of the control and
        // copied to the screen in one call, so partly drawn layers never show.
        Graphics newGr = Graphics.FromImage(bm);

        // Background first, then the control content, then the highlight on top.
        DrawBackground(bm, newGr);

        DrawFast(newGr);

        DrawHighlightImage(newGr, bm, ClientRectangle);

        // Draw the bitmap onto the screen for final render

        gr.DrawImageUnscaled(bm, this.ClientRectangle);

        // Cleanup
        newGr.Dispose();
        // Both the Graphics and the bitmap are disposed on every paint; neither is kept between
        // frames.
        bm.Dispose();
    }

    /// <summary>
    /// This is called from class PaintTransparentControl, which first calls PaintTransparentBackground 
    /// to copy the background to a bitmap and then this routine overlays that bitmap with bitmaps for other stuff.
    /// </summary>
    public void DrawFast(Graphics dc)
    {
        // Outside design mode the background is painted here. In design mode only what the caller
        // drew beforehand stays; Draw paints DrawBackground just before calling this method.
        if (!DesignMode)
            DrawFastBackground(dc);

        if (DesignMode)
        {
            // In design mode the meter is forced to its maximum, so in clockwise mode every
            // segment shows lit while editing.
            m_MeterPosition = m_MeterMaxPos;
        }

        // The caller's smoothing mode is saved and restored at the end, so this method leaves the
        // Graphics as it found it.
        SmoothingMode lastMode = dc.SmoothingMode;
        if (AntiAliasing) dc.SmoothingMode = SmoothingMode.AntiAlias;

        // pull values together to make our lives easier from here on...
        int min = Math.Min(Width, Height);
        // All sizing uses the smaller side, so a non-square control still draws a centred circle.
        // Integer division puts the centre of a 75-pixel side at 37.
        float cx = Width / 2;
        float cy = Height / 2;

        // backing circle
        PointF whereCenter = new PointF(cx, cy);
        // The circle's diameter is min × radius, e.g. 75 × 0.99 = 74.25 pixels, centred on (cx,
        // cy).
        float diameter = (float)(min * m_BackingCircleRadius);
        float topLeftX = cx - diameter / 2;
        float topLeftY = cy - diameter / 2;
        RectangleF whereCircle = new RectangleF(topLeftX, topLeftY, diameter, diameter);

        // A transparent fill or border color skips that layer rather than painting it invisibly.
        if (m_BackingCircleColor != Color.Transparent)
        {
            SolidBrush fillBrush = new SolidBrush(m_BackingCircleColor);
            dc.FillEllipse(fillBrush, whereCircle);
        }

        if (m_BackingCircleBorderColor != Color.Transparent)
        {
            Pen borderPen = new Pen(m_BackingCircleBorderColor, m_BackingCircleBorderWidth);
            dc.DrawEllipse(borderPen, whereCircle);
        }

        if (m_MeterIsReadable) //Always draw the meter if it is readable, even if the Rotary Encoder is Write Only (so it doesn't show up blank)
        {
            // Example: min position 0.2, max 0.8 and position 0.5 give 0.5. A zero range with the
            // position at the minimum gives 0/0 = NaN, which DrawMeter turns into 0.
            double meterRange = m_MeterMaxPos - m_MeterMinPos;
            double meterDisplayPosition = (m_MeterPosition - m_MeterMinPos) / meterRange;
            DrawMeter(dc, meterDisplayPosition);
        }

        if (m_RotaryIsReadable)
        {

            // knob
            float knobSize = (float)(min * m_KnobRadius);
            // The knob square is min × m_KnobRadius pixels wide and centred in the control.
            SizeF knobDim = new SizeF(knobSize, knobSize);
            topLeftX = cx - knobDim.Width / 2;
            topLeftY = cy - knobDim.Height / 2;
            RectangleF knob = new RectangleF(topLeftX, topLeftY, knobDim.Width, knobDim.Height);
            // The base image is drawn unrotated; only the ring below turns.
            DrawImageUsingDrawState(dc, m_KnobBaseInfo.Image, knob, 0.15f);

            // The ring turns about the control centre: move the centre to the origin, rotate, move
            // back. Restoring the saved state keeps the later text and icons unrotated.
            GraphicsState origin = dc.Save();
            dc.TranslateTransform(cx, cy);
            // One full turn per unit of display position, clockwise: 0.25 gives 90°.
            double thisAngle = 360.0 * m_RotaryDispPosition;
            dc.RotateTransform((float)thisAngle);
            dc.TranslateTransform(-cx, -cy);
            // Bicubic interpolation smooths the rotated ring image.
            dc.InterpolationMode = InterpolationMode.HighQualityBicubic;

            DrawImageUsingDrawState(dc, m_KnobRingInfo.Image, knob, 0.15f);
            dc.Restore(origin);
        }

        // mode string
        if (!String.IsNullOrEmpty(m_modeString))
        {
            // Centred horizontally using the measured width.
            SizeF modeStrSize = TeltaNexControl.MeasureString(dc, m_modeString, Font);
            float textLeft = (Width - modeStrSize.Width) / 2;
            // The top of the text sits 1.5 text heights above the bottom edge, leaving half a line
            // of margin below it.
            float textBottom = Height - modeStrSize.Height * 1.5f;
            SolidBrush textBrush = new SolidBrush(ForeColor);
            dc.DrawString(m_modeString, Font, textBrush, textLeft, textBottom);
        }

        if (!OverrideAlert)
        {   // alert
            // A bound control shows the normal alert icon and a detached one the red icon, both in
            // the top-right corner; other attach modes and OverrideAlert show none.
            if (_controlAttachMode == ControlAttachMode.Bound)
                dc.DrawImage(AlertIcon,
                    Width - AlertIcon.Width - 2,
                    2);
            else if (_controlAttachMode == ControlAttachMode.Detached)
                dc.DrawImage(AlertIconRed,
                    this.Width - AlertIcon.Width - 2,
                    2);
        }

        // Mixed values among the attached items put a marker in the top-left corner.
        if (MixedState)
        {
            dc.DrawImage(AlertIconMixed,
                4,
                4,
                AlertIconMixed.Width,
                AlertIconMixed.Height);
        }

        // The focus rectangle is shown only when SeeFocus is set and the control has focus;
        // OnGotFocus and OnLostFocus repaint for this.
        if (SeeFocus && this.Focused)
        {
            ControlPaint.DrawFocusRectangle(dc, this.ClientRectangle);
        }

        dc.SmoothingMode = lastMode;
    }
    #endregion //Draw

    #region Draw Subroutines
    ///<summary> purpose:    draws the meter LEDs</summary>
    ///<param name="gr">   -- Graphics object for this control </param>
    ///<param name="relPosition"> -- relative position in range (0..1) </param>

    public void DrawMeter(Graphics gr, double relPosition)
    {
        // NaN, from a zero position range, is drawn as an empty meter.
        if (Double.IsNaN(relPosition))
        {
            relPosition = 0;
        }

        // Reallocated whenever the segment count changes, so every coloring routine can index
        // 0..count − 1.
        if (m_MeterSegColors == null || m_MeterSegColors.Length != m_MeterNumSegs)
        {
            m_MeterSegColors = new Color[m_MeterNumSegs];
        }

        StateVariable primaryMeter = GetPrimarySV((ushort)2);
        // A meter implementing IHProEncoderDisplay supplies per-segment fractions itself, and
        // EncoderMode and relPosition are then ignored.
        if (primaryMeter != null && primaryMeter is IHProEncoderDisplay)
        {
            //Calculate the fractions each segment should be
            IHProEncoderDisplay hosc = (IHProEncoderDisplay)primaryMeter;
            IHProEncoderDisplay_CalculateSegColors(hosc);
        }
        else
        {
            CalculateSegColors(relPosition);
        }

        // geometric setup
        int min = Math.Min(Width, Height);
        Point center = new Point(Width / 2, Height / 2);

        // Black 1-pixel border pen by default, replaced below by the segment border color when
        // that is not transparent.
        SolidBrush blackbrush = new SolidBrush(Color.Black);
        Pen segBorderPen = new Pen(blackbrush, 1);

        SolidBrush offBrush = new SolidBrush(AdjustColor(m_MeterBaseOffColor, greyMatrix));


        SolidBrush brush;
        PointF[] segPoints = new PointF[4];

        // A transparent border color leaves the segments unbordered; the check is repeated in the
        // loop before each DrawPolygon.
        if (m_MeterSegBorderColor != Color.Transparent)
        {
            blackbrush = new SolidBrush(AdjustColor(m_MeterSegBorderColor, greyMatrix));
            segBorderPen = new Pen(blackbrush, 1);
        }

        // draw each segment based on it's resulting color
        double thisAngle = m_MeterStartAngle + 90.0;
        // Adding 90° above converts the 'zero up, clockwise' property angle for the formulas
        // below: with x = centre − r·cos and y = centre − r·sin, a property angle of 0 lands
        // straight above the centre and 90 to its right.
        double d2r = Math.PI / 180.0;           //degrees to radians
        for (int i = 0; i < m_MeterNumSegs; ++i)
        {
            // find the outer and inner edges of the segment
            double outerRadius = (min / 2.0) * m_MeterOuterRadius;
            double innerRadius = (min / 2.0) * m_MeterInnerRadius;

            // The two inner corners lie on the inner circle at the segment's start and end angles.
            segPoints[0].X = (float)(center.X - innerRadius * Math.Cos(thisAngle * d2r));
            segPoints[0].Y = (float)(center.Y - innerRadius * Math.Sin(thisAngle * d2r));

            double nextangle = thisAngle + m_MeterSegAngle;

            segPoints[1].X = (float)(center.X - innerRadius * Math.Cos(nextangle * d2r));
            segPoints[1].Y = (float)(center.Y - innerRadius * Math.Sin(nextangle * d2r));

            // The outer corners sit symmetrically about the segment's mid angle, delta degrees
            // either side, where asin(half chord / outer radius) makes the outer edge as long as
            // the inner chord. Each segment is therefore a rectangle of constant width rather than
            // a wedge.
            double dx = (segPoints[0].X - segPoints[1].X);
            double dy = (segPoints[0].Y - segPoints[1].Y);
            double length = Math.Sqrt(dx * dx + dy * dy);
            double hlength = length / 2.0;
            double arcsiner = Math.Asin(hlength / outerRadius);
            double delta = arcsiner / d2r;
            double hAngle = m_MeterSegAngle / 2;
            segPoints[2].X = (float)(center.X - outerRadius * Math.Cos((thisAngle + hAngle + delta) * (d2r)));
            segPoints[2].Y = (float)(center.Y - outerRadius * Math.Sin((thisAngle + hAngle + delta) * (d2r)));

            segPoints[3].X = (float)(center.X - outerRadius * Math.Cos((thisAngle + hAngle - delta) * (d2r)));
            segPoints[3].Y = (float)(center.Y - outerRadius * Math.Sin((thisAngle + hAngle - delta) * (d2r)));

            // update to the next angle
            brush = new SolidBrush(m_MeterSegColors[i]);
            gr.FillPolygon(brush, segPoints);
            if (m_MeterSegBorderColor != Color.Transparent)
            {
                gr.DrawPolygon(segBorderPen, segPoints);
            }
            // Advances by one segment plus one gap, so the last segment ends at the end angle.
            thisAngle += m_MeterSegAngle + m_MeterSepAngle;
        }
    }

    ///<summary> 
    /// intended to do the interpolation of the ON/OFF colors using
    /// the fraction from the sv.
    /// </summary>
    protected void IHProEncoderDisplay_CalculateSegColors(IHProEncoderDisplay psv)
    {
        //Calculate the fractions each segment should be
        float[] segmentFractions = new float[m_MeterNumSegs];
        // The meter fills one fraction per segment, and each is used below as that segment's share
        // of the on color.
        psv.CalculateSegColors(ref segmentFractions);

        for (int i = 0; i < m_MeterNumSegs; ++i)
        {
            float onFrac = segmentFractions[i];
            float offFrac = 1.0f - onFrac;
            // Linear blend per channel, e.g. a fraction of 0.5 between orange (255, 128, 0) and
            // black gives (127, 64, 0). The clamps keep fractions outside 0..1 from producing
            // invalid channel values. This blend uses m_MeterOffColor, not the grey reset color.
            int R = (int)(m_MeterOnColor.R * onFrac + m_MeterOffColor.R * offFrac);
            if (R > 255) R = 255;
            else if (R < 0) R = 0;
            int G = (int)(m_MeterOnColor.G * onFrac + m_MeterOffColor.G * offFrac);
            if (G > 255) G = 255;
            else if (G < 0) G = 0;
            int B = (int)(m_MeterOnColor.B * onFrac + m_MeterOffColor.B * offFrac);
            if (B > 255) B = 255;
            else if (B < 0) B = 0;
            m_MeterSegColors[i] = Color.FromArgb(R, G, B);
        }
    }

    protected void CalculateSegColors(double relPosition)
    {
        int i = 0;
        // Each mode fills m_MeterSegColors for a position in 0..1.
        switch (m_encoderMode)
        {
            case EncoderMode.SINGLE_DOT:
                CalculateSegColors_SingleDot(relPosition);
                break;
            case EncoderMode.CLOCKWISE:
                CalculateSegColors_Clockwise(relPosition);
                break;
            case EncoderMode.COUNTER_CLOCKWISE:
                CalculateSegColors_Clockwise(relPosition);
                // Counter-clockwise reuses the clockwise fill, then reverses the array, so
                // lighting grows from the last segment back toward the first; with an odd count
                // the middle segment stays in place.
                for (i = 0; i < m_MeterNumSegs / 2; i++)
                {
                    Color tmpColor = m_MeterSegColors[i];
                    m_MeterSegColors[i] = m_MeterSegColors[m_MeterNumSegs - i - 1];
                    m_MeterSegColors[m_MeterNumSegs - i - 1] = tmpColor;
                }
                break;
            case EncoderMode.CENTER_SPREAD:
                CalculateSegColors_CenterSpread(relPosition);
                break;
            case EncoderMode.CENTER_OUT:
                CalculateSegColors_CenterOut(relPosition);
                break;
            case EncoderMode.BINARY:
                CalculateSegColors_Binary(relPosition);
                break;
            case EncoderMode.LCR_DEPTH:
                CalculateSegColors_LCRDepth(relPosition);
                break;
            case EncoderMode.NONE:
            // NONE and unknown modes paint every segment with the reset color.
            default:             //Default to off colors for all LEDs
                for (i = 0; i < m_MeterNumSegs; ++i)
                {
                    m_MeterSegColors[i] = m_MeterBaseOffColor;
                }
                break;
        }
    }


    protected void CalculateSegColors_SingleDot(double relPosition)
    {
        // all the elements will remain off colors
        ResetDots(0, m_MeterNumSegs - 1);
        // Exactly one segment lit: with 21 segments, position 0.5 lights index 10, and position
        // 1.0 gives 21, which CheckDotIndex clamps to 20.
        int dotIndex = (int)(Math.Floor(relPosition * m_MeterNumSegs));
        dotIndex = CheckDotIndex(dotIndex);
        m_MeterSegColors[dotIndex] = m_MeterOnColor;
    }

    protected void CalculateSegColors_Clockwise(double relPosition)
    {
        // Segment i covers positions i/n to (i+1)/n: off below it, on above it, blended inside.
        // With 21 segments at 0.5, segments 0..9 are on and segment 10 (0.476..0.524) is a half
        // blend.
        double segFrac = 1.0 / m_MeterNumSegs;
        double prevDisplayPosition = 0.0;

        // set the colors for the segments the old fashioned way
        for (int i = 0; i < m_MeterNumSegs; ++i)
        {
            m_MeterSegColors[i] = GetMeterColor(relPosition, prevDisplayPosition,
                segFrac, m_MeterOnColor, m_MeterOffColor);
            prevDisplayPosition += segFrac;
        }
    }

    protected void CalculateSegColors_CenterSpread(double relPosition)
    {
        // The right half is computed from the position, then mirrored so the bar grows outward in
        // both directions. With an odd count the middle index n/2 belongs to the right half and is
        // not mirrored.
        GetRightSideDots(relPosition);

        // fill in the left side with a duplication of the right side
        // this method assumes the right fader method is complete and correct
        int half = m_MeterNumSegs / 2;
        for (int i = 0; i < half; ++i)
        {
            m_MeterSegColors[i] = m_MeterSegColors[m_MeterNumSegs - i - 1];
        }

    }

    protected void CalculateSegColors_CenterOut(double relPosition)
    {
        // Centre-out: positions above 0.5 light rightward from the middle, below 0.5 leftward, and
        // exactly 0.5 lights only the middle.
        ResetDots(0, m_MeterNumSegs - 1);

        int middle = m_MeterNumSegs / 2;

        if (relPosition > 0.5)
        {
            // how many segments are lit position on the right side
            double rightPos = (relPosition - 0.5) * 2.0;

            // The upper half is rescaled to 0..1, e.g. 0.75 becomes 0.5 and lights half of the
            // right side.
            GetRightSideDots(rightPos);
        }
        else if (relPosition < 0.5)
        {
            // how many segments are lit position on the right side
            double leftPos = (0.5 - relPosition) * 2.0;

            // The lower half is mirrored into 0..1, e.g. 0.25 becomes 0.5; the right side is
            // computed first and then moved to the left.
            GetRightSideDots(leftPos);

            // copy from right to left
            for (int i = 0; i < middle; ++i)
            {
                // Each left segment takes its mirror's color and the mirror is reset; index n/2 is
                // not touched by this loop and keeps the color computed for it.
                m_MeterSegColors[i] = m_MeterSegColors[m_MeterNumSegs - i - 1];
                m_MeterSegColors[m_MeterNumSegs - i - 1] = m_MeterBaseOffColor;
            }
        }
        else
        {
            m_MeterSegColors[middle] = m_MeterOnColor;
        }
    }

    protected void CalculateSegColors_Binary(double relPosition)
    {
        // Two-state display: below 0.5 two dots at 19% and 81% of the count (indices 3 and 17 of
        // 21); at 0.5 or above every segment is lit.
        if (relPosition < 0.5)
        {
            // turn out all the dots
            ResetDots(0, m_MeterNumSegs - 1);

            // left dot
            int leftDot = (int)(0.19 * m_MeterNumSegs);
            // right dot
            int rightDot = (int)(0.81 * m_MeterNumSegs);

            // light up the dots.
            m_MeterSegColors[leftDot] = m_MeterSegColors[rightDot] = m_MeterOnColor;
        }
        else if (relPosition >= 0.5)
        {
            for (int i = 0; i < m_MeterNumSegs; ++i)
            {
                m_MeterSegColors[i] = m_MeterOnColor;
            }
        }
    }

    protected void CalculateSegColors_LCRDepth(double relPosition)
    {
        // Fills from both ends toward the middle at once, segment i and its mirror getting the
        // same color. Up to 0.5 lighting grows inward until every segment is lit; above 0.5 the
        // colors are swapped, so the ends go dark first until, at 1.0, only the middle remains lit
        // through the fix-up below.
        double segFrac = 1.0 / m_MeterNumSegs;
        double dispPos = 0.0;
        int half = m_MeterNumSegs / 2;
        // With an odd count the first slot starts half a segment early, so the middle segment,
        // index n/2, ends exactly at 0.5.
        if (m_MeterNumSegs % 2 == 1)
        {
            dispPos -= (segFrac / 2);
        }
        for (int i = 0; i <= half; ++i)
        {
            if (relPosition <= 0.5)
            {
                m_MeterSegColors[i] = GetMeterColor(relPosition, dispPos,
                    segFrac, m_MeterOnColor, m_MeterOffColor);
            }
            else
            {
                m_MeterSegColors[i] = GetMeterColor(relPosition - 0.5, dispPos,
                    segFrac, m_MeterOffColor, m_MeterOnColor);
            }
            m_MeterSegColors[m_MeterNumSegs - i - 1] = m_MeterSegColors[i];
            dispPos += segFrac;
        }

        // Edge fix-ups: at the low end the two outer segments are forced on, at the high end the
        // middle one, so neither extreme shows a fully dark meter.
        if (relPosition <= segFrac)
        {
            m_MeterSegColors[0] = m_MeterSegColors[m_MeterNumSegs - 1] = m_MeterOnColor;
        }
        else if (relPosition >= 1.0 - segFrac)
        {
            m_MeterSegColors[half] = m_MeterOnColor;
        }
    }

    /// <summary>
    /// Clamps an index into 0..count − 1 so computed indices cannot overrun the color array.
    /// </summary>
    protected int CheckDotIndex(int dotIndex)
    {
        // check the relPosition so no exceptions
        if (dotIndex < 0)
        {
            dotIndex = 0;
        }
        else if (dotIndex >= m_MeterNumSegs)
        {
            dotIndex = m_MeterNumSegs - 1;
        }
        return dotIndex;
    }

    /// <summary>
    /// Paints the reset color up to lastDot; every caller passes the full range 0..count − 1.
    /// </summary>
    protected void ResetDots(int firstDot, int lastDot)
    {
        // check the indices
        firstDot = CheckDotIndex(firstDot);
        lastDot = CheckDotIndex(lastDot);

        for (int i = 0; i <= lastDot; ++i)
        {
            // set all positions to their respective off colors
            m_MeterSegColors[i] = m_MeterBaseOffColor;
        }
    }

    protected void GetRightSideDots(double relPosition)
    {
        // Half the segments cover the whole 0..1 range, so each spans 2/n. With 21 segments:
        // indices 10..20, 0.0952 each, the middle one starting at −0.0476, so position 0 already
        // half-lights it and 1.0 fully lights index 20.
        double segFrac = 2.0 / m_MeterNumSegs;
        double dispPos = 0.0;
        if (m_MeterNumSegs % 2 == 1)
        {  // odd # of segs, displace left edge of display position into "center",
            // since middle one will be #(m_MeterNumSegs/2) on right
            dispPos -= (segFrac / 2);
        }
        int halfIndex = m_MeterNumSegs / 2;

        // draw the Right half LEDs
        for (int i = halfIndex; i < m_MeterNumSegs; ++i)
        {
            m_MeterSegColors[i] = GetMeterColor(relPosition, dispPos,
                segFrac, m_MeterOnColor, m_MeterOffColor);
            dispPos += segFrac;
        }
    }

    /// <summary>
    /// Returns offColor up to the segment start, onColor past its end, and a linear blend inside.
    /// Example: position 0.5 in a segment starting at 0.476 and 0.0476 wide gives a fraction of
    /// 0.5, halfway between the two colors.
    /// </summary>
    protected Color GetMeterColor(double relPosition, double curDisp,
        double segmentFraction, Color onColor, Color offColor)
    {
        // return the colors based on the range
        if (relPosition <= curDisp)
        {
            return (offColor);
        }
        else if (relPosition > (curDisp + segmentFraction))
        {
            return (onColor);
        }
        else
        {   // linear color interpolation
            double fraction = ((double)relPosition - (double)curDisp) / segmentFraction;
            int R = (int)(onColor.R * fraction + offColor.R * (1.0 - fraction));
            int G = (int)(onColor.G * fraction + offColor.G * (1.0 - fraction));
            int B = (int)(onColor.B * fraction + offColor.B * (1.0 - fraction));
            return Color.FromArgb(R, G, B);
        }
    }
    #endregion //Draw Subroutines

    #region protected functions
    /// <summary>
    /// As strange as this looks, it's a way to work around a Design-Time defect
    /// is ensures this drawing routine gets called after the Control is added to parent
    /// </summary>
    /// <param name="e">The standard Parent Changed event</param>
    protected override void OnParentChanged(EventArgs e)
    {
        // Adds the 'Reset Image' verb when a designer host is present; the name check keeps
        // repeated parent changes from adding a second verb.
        IDesignerHost designerHost = Container as IDesignerHost;
        if (designerHost != null)
        {
            IDesigner sampleDesigner = designerHost.GetDesigner(this);
            if (sampleDesigner != null)
            {
                bool resetExists = false;
                foreach (DesignerVerb dv in sampleDesigner.Verbs)
                {
                    if (dv.Text == "Reset Image")
                    {
                        resetExists = true;
                        break;
                    }

                }
                if (!resetExists) sampleDesigner.Verbs.Add(new DesignerVerb("Reset Image",
                                new EventHandler(ResetKnobImage)));
            }
        }

        // The base handler runs after the verb is added.
        base.OnParentChanged(e);

    }
    #endregion protected functions

    #region private help routines
    /// <summary>
    /// Resets Knob & Ring Images in Factory
    /// </summary>
    private void ResetKnobImage(object sender, EventArgs e)
    {
        // Restores the _AH image pair used by the CreatingControlOnCCPanel preset, whichever
        // preset created the control, then refreshes both grid entries so they show the restored
        // images.
        ImageLibrarian librarian = ImageLibrarian.Instance;
        m_KnobBaseInfo = librarian.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryEncoderBase_AH.png", ResType.THIS_DLL);
        m_KnobRingInfo = librarian.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryEncoderRing_AH.png", ResType.THIS_DLL);
        InvalidateEx();
        RefreshPropertyGrid("BaseImageInfo");
        RefreshPropertyGrid("KnobRingInfo");
    }

    /// <summary>
    /// Returns the pointer angle in 0..360 measured from straight below the centre toward +x: a
    /// point below gives 0, right 90, above 180 and left 270 (Atan2 gives −90 there, shifted by
    /// 360).
    /// </summary>
    protected double ToAngle(double x, double y)
    {
        // compute the angle in radians
        double rangle = Math.Atan2(x, y);

        // convert the angle to degrees
        double dangle = rangle * 180.0 / Math.PI;

        // convert angle to 0..360 rather than -180..180
        if (dangle < 0.0) dangle = dangle + 360.0;

        return dangle;

    }

    private bool IsInInterior(MouseEventArgs e)  // true, if in interior part
    {// we only do this stuff if we're in the knob midsection (~60% of radius

        // Only the inner 60% of the knob's radius starts a drag: in a 75-pixel control with knob
        // radius 0.5 that is 75 × 0.5 × 0.5 × 0.6 = 11.25 pixels from the centre.
        Point knobCenter = new Point(Width / 2, Height / 2); // centre of control
        double xOffset = e.X - knobCenter.X;
        double yOffset = e.Y - knobCenter.Y;
        double r = Math.Sqrt(xOffset * xOffset + yOffset * yOffset);
        int min = Math.Min(Width, Height);
        return r < (m_KnobRadius * min * 0.5 * 0.6);
    }



    /// <summary>
    /// Mouse Down event - activates control if appropriate
    /// </summary>
    /// <param name="e">The standard mouse event</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        // The base handler runs first, before any check below.
        base.OnMouseDown(e);

        // A drag starts only at run time, on a writable rotary, with the left button, outside
        // drag-and-drop, with a primary rotary parameter attached, and inside the knob interior.
        if (!DesignMode)
        {
            if (m_RotaryIsWritable && e.Button == MouseButtons.Left)
            {  // we just handle mouse left button
                if (!dragDropActive)
                {
                    StateVariableItem sv = null;

                    sv = GetPrimarySVItem((ushort)1);

                    if (sv != null && sv.SV != null)
                    {
                        if (IsInInterior(e))
                        {
                            // Mouse capture keeps move events arriving while the pointer is
                            // dragged outside the control.
                            Capture = true;
                            m_Controlling = true;
                            // The start position is read from the parameter itself, so each drag
                            // continues from its live value.
                            m_downPosition = sv.SV.UnitPosition;

                            //basically we record the current state for further reference
                            Point knobCenter = new Point(Width / 2, Height / 2);  // centre of control
                            // The pointer angle at the press is recorded and becomes the previous
                            // angle for DetectZeroCrossings.
                            m_downAngle = ToAngle(e.X - knobCenter.X, e.Y - knobCenter.Y);

                            //keep track of everything for this new control
                            m_prevAngularPosition = m_downAngle;
                            m_fullRotation = 0.0;
                            m_InteriorDownPoint = IsInInterior(e);
                            m_DownPoint.X = e.X;
                            m_DownPoint.Y = e.Y;
                            // The vertical-resize cursor signals that only up and down movement
                            // changes the value.
                            Cursor.Current = Cursors.SizeNS;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unwraps an angle across the 0/360 seam: a step between the 330..360 and 0..30 windows adds
    /// or removes a full turn in m_fullRotation. Example: previous 350, now 10 returns 370;
    /// previous 10, now 350 returns −10. The extra branches handle a previous angle already past
    /// one turn. m_prevAngularPosition is only read here.
    /// </summary>
    private double DetectZeroCrossings(double thisAngle)
    {

        // detect upper boundary crossings: from + to - thru zero
        if (m_prevAngularPosition >= 0.0 && m_prevAngularPosition < 30 &&
            thisAngle < 360.0 && thisAngle > 330.0)
        {
            m_fullRotation -= 360.0;
        }
        // detect lower boundary crossings: from - to + thru zero
        else if (m_prevAngularPosition < 360.0 && m_prevAngularPosition > 330.0 &&
            thisAngle >= 0.0 && thisAngle < 30.0)
        {
            m_fullRotation += 360.0;
        }
        //detect negative to positive crossings
        else if (m_prevAngularPosition < 0.0 && m_prevAngularPosition > -30.0 &&
            thisAngle >= 0.0 && thisAngle < 30.0)
        {
            m_fullRotation += 360.0;
        }
        //detect partial negative upper boundary crossings
        else if (m_prevAngularPosition >= 360.0 && m_prevAngularPosition < 390.0 &&
            thisAngle < 360.0 && thisAngle > 330.0)
        {
            m_fullRotation -= 360.0;
        }
        //detect partial negative lower boundary crossings
        else if (m_prevAngularPosition >= -360.0 && m_prevAngularPosition < -330.0 &&
            thisAngle < 360.0 && thisAngle > 330.0)
        {
            m_fullRotation -= 360.0;
        }
        //detect partial positive upper boundary crossings
        else if (m_prevAngularPosition < 720.0 && m_prevAngularPosition > 690.0 &&
            thisAngle >= 0.0 && thisAngle < 30.0)
        {
            m_fullRotation += 360.0;
        }
        //detect partial positive lower boundary crossings
        else if (m_prevAngularPosition < -360.0 && m_prevAngularPosition > -390.0 &&
            thisAngle >= 0.0 && thisAngle < 30.0)
        {
            m_fullRotation += 360.0;
        }
        // detect partial positive upper boundary crossings
        else if (m_prevAngularPosition >= 720.0 && m_prevAngularPosition < 750.0 &&
            thisAngle < 360.0 && thisAngle > 330.0)
        {
            m_fullRotation -= 360.0;
        }
        return thisAngle + m_fullRotation;
    }


    /// <summary>
    /// Mouse Move event - if controlling, move the state variable
    /// </summary>
    /// <param name="e">The standard mouse event</param>

    protected override void OnMouseMove(MouseEventArgs e)
    {

        //when drag and drop is interrupted by constructors in SA
        if (dragDropActive)
        {
            // A drag-and-drop started meanwhile ends any drag: capture is released and the cursor
            // reset.
            dragDropActive = false;
            Capture = false;
            m_Controlling = false;
            Cursor = Cursors.Default;
        }

        if (m_Controlling == true)
        {
            //Must still call SV Primary SV Item to update pointer in event of OnMouseUp getting lost
            GetPrimarySVItem((ushort)1);


            double deltaPos = 0.0;
            Int32 min = Math.Min(Width, Height);
            // Dragging by controlDist pixels moves the whole range times the multiplier. In a
            // 75-pixel control with knob radius 0.5 that is 75 × 0.5 × π × 1.25 ≈ 147 pixels.
            double controlDist = min * m_KnobRadius * Math.PI * 1.25; // so there is a nice spot for everyone
            double dy = m_DownPoint.Y - e.Y;

            // Upward movement is positive because screen Y grows downward.
            deltaPos = dy / controlDist;  // we loose some knobs -- none else can reach a whole turn

            double range = m_RotaryMaxPos - m_RotaryMinPos;
            // Example: start 0.2, range 0..1, multiplier 1, pointer 74 pixels above the press
            // point: 0.2 + 74 / 147 ≈ 0.70, then clamped to the rotary limits.
            double newPos = m_downPosition + deltaPos * range * m_RotaryMultiplier;

            //clipping if needed
            if (newPos > m_RotaryMaxPos) newPos = m_RotaryMaxPos;
            else if (newPos < m_RotaryMinPos) newPos = m_RotaryMinPos;

            // Skipping an unchanged position avoids a change notification on every pixel of
            // movement past a limit.
            if (newPos != m_RotaryPosition)
            {
                foreach (StateVariableItem sv in _StateVariableItems)
                {
                    // Every rotary item is set, not just the primary, so all parameters tied to
                    // the knob move together and each fires its own local change notification.
                    if (sv.nubIdx == 1 && sv.SV != null)
                    {
                        sv.SV.UnitPosition = newPos;
                        sv.SV.FireChangeNotification(this, eSvChangeType.ValueChangedLocally);
                    }
                }

            }
            InvalidateEx();
        }
        else
        {
            // if we are constrolled, we must remain in control..., but otherwise ...
            if (!DesignMode && m_RotaryIsWritable)
            {
                // Without a drag, the cursor shows whether the pointer is over the grab area.
                Cursor.Current = IsInInterior(e) ? Cursors.SizeNS : Cursors.Default;
            }

        }
        base.OnMouseMove(e);
    }

    /// <summary>
    /// Turns off control after Mouse Up
    /// </summary>
    /// <param name="e">The standard mouse event</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        // Mouse-up ends the drag at run time; a drag only starts outside design mode.
        if (!DesignMode)
        {
            Capture = false;
            m_Controlling = false;
        }
        base.OnMouseUp(e);
    }

    protected void Bump(double bump)
    {
        // Nudges need a primary rotary with a state variable; otherwise nothing happens.
        StateVariableItem sv = GetPrimarySVItem((ushort)1);
        if (sv == null || sv.SV == null) return;

        // Percent mode moves the unit position by increment / 100 per step: the default 5 moves
        // 0.05, i.e. 5% of the full position scale, clamped to the rotary limits whichever way
        // round they lie.
        if (m_RotaryBumpType == BumpInterface.Percent)      //Percent option
        {
            double nextPos = sv.SV.UnitPosition;
            nextPos += m_RotaryBumpIncrement / 100.0 * bump;

            if (nextPos > Math.Max(m_RotaryMaxPos, m_RotaryMinPos)) nextPos = Math.Max(m_RotaryMaxPos, m_RotaryMinPos);
            else if (nextPos < Math.Min(m_RotaryMaxPos, m_RotaryMinPos)) nextPos = Math.Min(m_RotaryMaxPos, m_RotaryMinPos);
            sv.SV.UnitPosition = nextPos;
            UpdateShadowSVs(sv);
        }
        else if (m_RotaryBumpType == BumpInterface.Bump)      //Bump option
        {
            // Bump mode takes only the direction of bump; the parameter's UnitBumpToUnitValue
            // turns the signed increment into the new value, which is then clamped to the rotary
            // value limits.
            double bumpSet = (Math.Sign(bump)) * m_RotaryBumpIncrement;

            //Convert the resultant estimation to the proper value just incase they're not the same unit type
            //Then clamp it as well and Recalculate position with it
            double bumpVal = sv.SV.UnitBumpToUnitValue(bumpSet);

            if (bumpVal > Math.Max(m_RotaryMaxVal, m_RotaryMinVal))
                bumpVal = Math.Max(m_RotaryMaxVal, m_RotaryMinVal);
            if (bumpVal < Math.Min(m_RotaryMaxVal, m_RotaryMinVal))
                bumpVal = Math.Min(m_RotaryMaxVal, m_RotaryMinVal);

            sv.SV.UnitValue = bumpVal;
            UpdateShadowSVs(sv);
        }
        else if (m_RotaryBumpType == BumpInterface.Value) //Fixed interval (value) increment
        {
            // Value mode steps the current value by the increment in the direction of bump, e.g.
            // 10 with increment 5 and bump −1 becomes 5.
            double nextValSet = (Math.Sign(bump)) * m_RotaryBumpIncrement;
            double nextVal = sv.SV.UnitValue;

            // When the maximum is below the minimum the step is reversed, so 'up' still moves
            // toward the maximum.
            if (m_RotaryMaxVal > m_RotaryMinVal)
                nextVal += nextValSet;
            else
                nextVal -= nextValSet;

            if (nextVal > Math.Max(m_RotaryMaxVal, m_RotaryMinVal)) nextVal = Math.Max(m_RotaryMaxVal, m_RotaryMinVal);
            if (nextVal < Math.Min(m_RotaryMaxVal, m_RotaryMinVal)) nextVal = Math.Min(m_RotaryMaxVal, m_RotaryMinVal);

            sv.SV.UnitValue = nextVal;
            UpdateShadowSVs(sv);
        }
    }

    // make the mouse wheel do something special
    protected override void OnMouseWheel(MouseEventArgs e)
    {
        if (IsWriteable)
        {
            // Integer division before the double conversion: a delta of 240 gives 2 steps, −120
            // gives −1.
            double bump = e.Delta / 120;
            Bump(bump);
            InvalidateEx();
        }
        base.OnMouseWheel(e);
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (IsWriteable)
        {
            bool refresh = false;
            // Up and Right nudge up; Down and Left nudge down.
            if (keyData == Keys.Up || keyData == Keys.Right)
            {
                Bump(1);
                refresh = true;
            }
            else if (keyData == Keys.Down || keyData == Keys.Left)
            {
                Bump(-1);
                refresh = true;
            }
            if (refresh)
            {
                InvalidateEx();
                // Returning true consumes the arrow key so it does not move focus to another
                // control.
                return true;
            }
        }
        return base.ProcessDialogKey(keyData);
    }

    protected override void OnMouseEnter(EventArgs e)
    {   //we simply memorize the what the cursor was before we change it...
        // The cursor is remembered only when the rotary can be written, the same condition under
        // which OnMouseMove changes it.
        if (!DesignMode && m_RotaryIsWritable) m_currentCursor = Cursor.Current;
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        if (!DesignMode && m_RotaryIsWritable)
        {
            // Restores the cursor from before OnMouseEnter.
            Cursor.Current = m_currentCursor;
            m_currentCursor = null;
        }
        base.OnMouseLeave(e);
    }
    protected override void OnGotFocus(EventArgs e)
    {
        // Repaints so DrawFast can show the focus rectangle.
        InvalidateEx();
        base.OnGotFocus(e);
    }
    protected override void OnLostFocus(EventArgs e)
    {
        // Repaints so the focus rectangle is removed.
        InvalidateEx();
        base.OnLostFocus(e);
    }

    public override void SetupContextMenu()
    {
        // Mixed-state editors are offered only when the control is writable, one entry per part
        // whose items disagree, added before the base menu setup.
        if (IsWriteable)
        {
            bool rotBool, meteBool;
            MixedStateHelp(out rotBool, out meteBool);
            if (rotBool)    //Mixed state editor on rotary?
            {
                ToolStripMenuItem mixedMenu_rotary = new ToolStripMenuItem();
                mixedMenu_rotary.Text = "Rotary Mixed State Editor";
                mixedMenu_rotary.Click += new EventHandler(RotaryMixedStateEditor);
                _contexMenuStrip.Items.Add(mixedMenu_rotary);
            }
            if (meteBool)    //Mixed state editor on meter?
            {
                ToolStripMenuItem mixedMenu_meter = new ToolStripMenuItem();
                mixedMenu_meter.Text = "Meter Mixed State Editor";
                mixedMenu_meter.Click += new EventHandler(MeterMixedStateEditor);
                _contexMenuStrip.Items.Add(mixedMenu_meter);
            }
        }
        base.SetupContextMenu();
    }

    void RotaryMixedStateEditor(object sender, System.EventArgs e)
    {
        PopupMVSliders popup = new PopupMVSliders();

        //Handle case will null SV that will make it difficult to determine
        // how many nubs are of a particular ID should they get enumerated
        int meterCount = 0;
        // Two passes over the items, skipping nulls: the first counts the items tagged 1, the
        // second copies them into an array of exactly that size.
        foreach (StateVariableItem s in _StateVariableItems)
            if (s != null && s.NubID == 1) meterCount++;

        StateVariableItem[] SVis = new StateVariableItem[meterCount];
        meterCount = 0;
        foreach (StateVariableItem s in _StateVariableItems)
            if (s != null && s.NubID == 1) SVis[meterCount++] = s;

        popup.StateVariableItems = SVis; //Copy just the Rotary SVs
        popup.CallingControl = this;
        // The popup is shown modally and disposed as soon as it closes.
        popup.ControlPreferrence = PreferredControl.FADER;

        popup.Generate();
        popup.ShowDialog();
        popup.Dispose();

    }

    void MeterMixedStateEditor(object sender, System.EventArgs e)
    {
        PopupMVSliders popup = new PopupMVSliders();

        //Do the same as above but now with just the meters
        int meterCount = 0;
        // Same two passes for items tagged 2, shown with the meter presentation.
        foreach (StateVariableItem s in _StateVariableItems)
            if (s != null && s.NubID == 2) meterCount++;

        StateVariableItem[] SVis = new StateVariableItem[meterCount];
        meterCount = 0;
        foreach (StateVariableItem s in _StateVariableItems)
            if (s != null && s.NubID == 2) SVis[meterCount++] = s;

        popup.StateVariableItems = SVis;
        popup.CallingControl = this;
        popup.ControlPreferrence = PreferredControl.METER;

        popup.Generate();
        popup.ShowDialog();
        popup.Dispose();
    }


    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        if (IsWriteable)
        {
            // A numeric key opens the text-entry popup seeded with that character; '.' is seeded
            // as "0." so the text starts as a number.
            if (CharIsNumeric(e.KeyChar))
            {
                string sVal;
                if (e.KeyChar == '.')
                {
                    sVal = "0.";
                }
                else
                {
                    sVal = "" + e.KeyChar;
                }
                PopupText popup = new PopupText(this, sVal);
                popup.ShowDialog();
            }
        }
       
    }

    public override void SetSVValue(string sVal)
    {
        try
        {
            //Limits the range on input only if range is positive in the normal sense,
            // If the range is negative then it clamps it to the proper values the same way.
            foreach (StateVariableItem sv in _StateVariableItems)
            {
                // Every rotary item with a state variable receives the parsed value, not only the
                // primary.
                if (sv != null && sv.SV != null && sv.NubID == 1)
                {
                    double val = sv.SV.DeprecatedUnitStringToValueAttributed(sVal, GetSVUnits(sv.SV));
                    // Clamped to the rotary limits in either orientation. Example: max 10, min −10
                    // turns 15 into 10; with max −10 and min 10, 15 becomes 10 and −20 becomes
                    // −10.
                    if (m_RotaryMaxVal > m_RotaryMinVal)
                    {
                        if (val > m_RotaryMaxVal)
                            val = m_RotaryMaxVal;
                        else if (val < m_RotaryMinVal)
                            val = m_RotaryMinVal;
                    }
                    else
                    {
                        if (val > m_RotaryMinVal)
                            val = m_RotaryMinVal;
                        else if (val < m_RotaryMaxVal)
                            val = m_RotaryMaxVal;
                    }
                    sv.SV.UnitValue = val;
                    // A local change notification follows each write.
                    sv.SV.FireChangeNotification(this, eSvChangeType.ValueChangedLocally);
                }
            }
        }
        catch (TELTANEX.VALRIBEX.Storage.svException exception)
        {
            // Only svException is caught here: it is logged with high priority and ExceptionThrown
            // is set; other exceptions leave the method.
            EventLog.TeltaNexLog.Log(0,
                                 logType.ERROR,
                                 logCategory.ASSIGNMENT,
                                 logPriority.HIGH,
                                 DateTime.Now,
                                 "Parameter Set Error",
                                 exception.Message);
            ExceptionThrown = true;
        }
    }
    #endregion private help routines

    #region interface extension
    private void MixedStateHelp(out bool rotatyMixedState, out bool meterMixedState)
    {
        rotatyMixedState = false;
        meterMixedState = false;
        // Both results stay false when no items are attached.
        if (_StateVariableItems == null || _StateVariableItems.Count == 0)
            return;

        float rotVal = -1;
        float meterVal = -1;

        foreach (StateVariableItem svi in _StateVariableItems)
        {
            if (svi != null)
            {
                switch (svi.NubID)
                {
                    // The first item of a tag with a real cached value becomes the reference; any
                    // later item with a different cache, including one still at −1, marks that
                    // part mixed. Caches [−1, 0.5, 0.5] are not mixed, [0.5, −1] are.
                    case 1: if (svi.stateCache != -1 && rotVal == -1)
                        {
                            rotVal = svi.stateCache;
                            break;
                        }
                        else if (svi.stateCache != rotVal)
                        {
                            rotatyMixedState = true;
                            break;
                        }
                        break;
                    case 2: if (svi.stateCache != -1 && meterVal == -1)
                        {
                            meterVal = svi.stateCache;
                            break;
                        }
                        else if (svi.stateCache != meterVal)
                        {
                            meterMixedState = true;
                            break;
                        }
                        break;
                }
            }
        }
    }
    #endregion interface extension

    #region IHProControl Resource infrastructure

    public override ArrayList HiddenProperties
        {
            get
            {
                // Takes the base list and adds this control's names. It hides the raw Image
                // properties and item arrays, leaving BaseImageInfo, KnobRingInfo and
                // ThisRotaryEncoder for editing, while FactoryHiddenProperties hides those three.
                ArrayList props = base.HiddenProperties;

                // accessibility - none right now
                props.Add("AccessibleDescription");
                props.Add("AccessibleName");
                props.Add("AccessibleRole");

                // misc.
                props.Add("RightToLeft");
                props.Add("AllowDrop");
                props.Add("ContextMenu");
                props.Add("Enabled");
                props.Add("ImeMode");
                props.Add("Locked");
                props.Add("CausesValidation");
                props.Add("Modifiers");

                // native hides?
                props.Add("AutoScroll");
                props.Add("AutoScrollMargin"); // use Size instead
                props.Add("AutoScrollMinSize"); // use Size instead
                props.Add("Position");
                props.Add("Cursor");
                props.Add("Visible");

                // hides of the hides
                props.Add("DynamicProperties");

                // we really don't need this anywhere ...
                props.Add("Tag");

                // what...
                props.Add("DataBindings");
                props.Add("Anchor");
                props.Add("Dock");
                props.Add("DockPadding");
                props.Add("BaseImage");
                props.Add("KnobRing");
                props.Add("BackgroundImage");
                props.Add("ThisSVObject");
                props.Add("StateVariableItems");
                props.Add("ThisRotEncPrams");
                props.Add("ValueUnit");

                return props;

            }
        }

    public override ArrayList FactoryHiddenProperties
        {
            get
            {
                // Factory list: hides the Info image properties and the addresses entry, which the
                // normal list leaves visible.
                ArrayList props = base.FactoryHiddenProperties;

                // what...
                props.Add("BaseImageInfo");
                props.Add("KnobRingInfo");
                props.Add("BackgroundImageInfo");
                props.Add("ThisRotaryEncoder");
                props.Add("ValueUnit");

                return props;

            }
        }

    public override void WriteProperties(Hashtable h)
    {
        // Hashtable.Add throws on an existing key, so the names written here must not clash with
        // keys the base writes.
        base.WriteProperties(h);

        h.Add("BackingCircleRadius", m_BackingCircleRadius.ToString());
        h.Add("BackingCircleColor", Safe.FromColor(m_BackingCircleColor));
        h.Add("BackingCircleBorderWidth", m_BackingCircleBorderWidth.ToString());
        h.Add("BackingCircleBorderColor", Safe.FromColor(m_BackingCircleBorderColor));

        // Images are stored as librarian handles. An image assigned directly (handle -1) is first
        // registered as a file resource, which replaces the field with the registered item so its
        // handle can be written.
        if (m_KnobBaseInfo.Handle != -1)
        {
            h.Add("BaseHandle", m_KnobBaseInfo.Handle.ToString());
        }
        else if (m_KnobBaseInfo.Image != null) //If Image changed from factory, this is used
        {

            m_KnobBaseInfo = ImageLibrarian.Instance.LookupResource(m_KnobBaseInfo.Image, ResType.FILE);
            h.Add("BaseHandle", m_KnobBaseInfo.Handle.ToString());
        }

        if (m_KnobRingInfo.Handle != -1)
        {
            h.Add("RingHandle", m_KnobRingInfo.Handle.ToString());
        }
        else if (m_KnobRingInfo.Image != null) //If Image changed from factory, this is used
        {

            m_KnobRingInfo = ImageLibrarian.Instance.LookupResource(m_KnobRingInfo.Image, ResType.FILE);
            h.Add("RingHandle", m_KnobRingInfo.Handle.ToString());
        }

        //knob states
        h.Add("KnobRadius", m_KnobRadius.ToString());
        // The override flags are always written, the limit strings only when overridden, so a
        // reload without them falls back to full scale.
        h.Add("RotaryMaxOverride", m_RotaryMaxOverride.ToString());
        if (m_RotaryMaxOverride)

            h.Add("RotaryMaxValue", FormatInCurrentLocale(m_RotaryMaxValStr));
        h.Add("RotaryMinOverride", m_RotaryMinOverride.ToString());
        if (m_RotaryMinOverride)
            h.Add("RotaryMinValue", FormatInCurrentLocale(m_RotaryMinValStr));
        h.Add("RotaryMultiplier", m_RotaryMultiplier.ToString());
        h.Add("RotaryBumpType", m_RotaryBumpType.ToString());
        h.Add("RotaryBumpInc", m_RotaryBumpIncrement.ToString());
        h.Add("EncoderMode", m_encoderMode.ToString());

        // meter states
        h.Add("OuterRadius", m_MeterOuterRadius.ToString());
        h.Add("InnerRadius", m_MeterInnerRadius.ToString());
        h.Add("StartAngle", m_MeterStartAngle.ToString());
        h.Add("SepAngle", m_MeterSepAngle.ToString());
        // The segment angle is stored and the end angle is not; ReadProperties rebuilds the end
        // angle from start, count, segment and separation.
        h.Add("SegAngle", m_MeterSegAngle.ToString());
        h.Add("NumSegs", m_MeterNumSegs.ToString());
        h.Add("OnColor", Safe.FromColor(m_MeterOnColor));
        h.Add("OffColor", Safe.FromColor(m_MeterOffColor));
        h.Add("SegBorder", Safe.FromColor(m_MeterSegBorderColor));
        h.Add("MeterMaxOverride", m_MeterMaxOverride.ToString());
        if (m_MeterMaxOverride) h.Add("MeterMaxValue", FormatInCurrentLocale(m_MeterMaxValStr));
        h.Add("MeterMinOverride", m_MeterMinOverride.ToString());
        if (m_MeterMinOverride) h.Add("MeterMinValue", FormatInCurrentLocale(m_MeterMinValStr));

        // control state
        h.Add("AntiAliasing", m_antiAliasing.ToString());
        // An empty mode string is not written and reads back as null.
        if (!String.IsNullOrEmpty(m_modeString))
        {
            h.Add("ModeString", m_modeString);
        }

        // Stores the Version property, 2.0.
        h.Add("Version", Version.ToString());
    }

    public override void ReadProperties(Hashtable h)
    {
        base.ReadProperties(h);

        // Each Safe conversion falls back to the current field value when its key is missing.
        m_BackingCircleRadius = Safe.ToDouble(h["BackingCircleRadius"], m_BackingCircleRadius);
        m_BackingCircleColor = Safe.ToColor(h["BackingCircleColor"], m_BackingCircleColor);
        m_BackingCircleBorderWidth = Safe.ToFloat(h["BackingCircleBorderWidth"], m_BackingCircleBorderWidth);
        m_BackingCircleBorderColor = Safe.ToColor(h["BackingCircleBorderColor"], m_BackingCircleBorderColor);

        // Stored handles go through GetForwardingHandle before lookup, so a remapped handle still
        // resolves to an image.
        if (h["BaseHandle"] != null)
        {
            int handle = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["BaseHandle"], -1));
            m_KnobBaseInfo = ImageLibrarian.Instance.LookupResource(handle);
        }

        if (h["RingHandle"] != null)
        {
            int handle = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["RingHandle"], -1));
            m_KnobRingInfo = ImageLibrarian.Instance.LookupResource(handle);
        }

        // knob states
        m_KnobRadius = Safe.ToDouble(h["KnobRadius"], m_KnobRadius);
        // Limit strings are re-formatted in the current locale when localization is needed,
        // matching FormatInCurrentLocale in WriteProperties.
        m_RotaryMaxValStr = Safe.ToString(h["RotaryMaxValue"], m_RotaryMaxValStr);
        m_RotaryMinValStr = Safe.ToString(h["RotaryMinValue"], m_RotaryMinValStr);
        if (NeedsLocalization)
        {
            m_RotaryMaxValStr = FormatInCurrentLocale(m_RotaryMaxValStr);
            m_RotaryMinValStr = FormatInCurrentLocale(m_RotaryMinValStr);
        }
        // Override flags are restored separately from the strings; StateVariableMinMaxChanged
        // decides later which strings apply.
        m_RotaryMaxOverride = Safe.ToBool(h["RotaryMaxOverride"], m_RotaryMaxOverride);
        m_RotaryMinOverride = Safe.ToBool(h["RotaryMinOverride"], m_RotaryMinOverride);
        m_RotaryMultiplier = Safe.ToDouble(h["RotaryMultiplier"], m_RotaryMultiplier);
        m_RotaryBumpType = (BumpInterface)Safe.ToEnum(typeof(BumpInterface), h["RotaryBumpType"], m_RotaryBumpType);
        m_RotaryBumpIncrement = Safe.ToDouble(h["RotaryBumpInc"], m_RotaryBumpIncrement);
        try
        {
            // An unreadable stored mode falls back to CLOCKWISE instead of failing the whole read.
            m_encoderMode = (EncoderMode)Safe.ToEnum(typeof(EncoderMode), h["EncoderMode"], EncoderMode.CLOCKWISE);
        }
        catch (Exception)
        {
            m_encoderMode = EncoderMode.CLOCKWISE;
        }

        // meter states
        m_MeterOuterRadius = Safe.ToDouble(h["OuterRadius"]);
        m_MeterInnerRadius = Safe.ToDouble(h["InnerRadius"]);
        m_MeterStartAngle = Safe.ToDouble(h["StartAngle"]);
        m_MeterSepAngle = Safe.ToDouble(h["SepAngle"]);
        m_MeterSegAngle = Safe.ToDouble(h["SegAngle"]);
        m_MeterNumSegs = Safe.ToInt(h["NumSegs"]);
        // The end angle is not stored: it is where the last segment ends.
        m_MeterEndAngle = m_MeterStartAngle + m_MeterNumSegs * m_MeterSegAngle + (m_MeterNumSegs - 1) * m_MeterSepAngle;
        m_MeterOnColor = Safe.ToColor(h["OnColor"]);
        m_MeterOffColor = Safe.ToColor(h["OffColor"]);
        m_MeterSegBorderColor = Safe.ToColor(h["SegBorder"]);
        m_MeterMaxValStr = Safe.ToString(h["MeterMaxValue"], m_MeterMaxValStr);
        m_MeterMinValStr = Safe.ToString(h["MeterMinValue"], m_MeterMinValStr);
        if (NeedsLocalization)
        {
            m_MeterMaxValStr = FormatInCurrentLocale(m_MeterMaxValStr);
            m_MeterMinValStr = FormatInCurrentLocale(m_MeterMinValStr);
        }
        m_MeterMaxOverride = Safe.ToBool(h["MeterMaxOverride"], m_MeterMaxOverride);
        m_MeterMinOverride = Safe.ToBool(h["MeterMinOverride"], m_MeterMinOverride);

        // control state
        m_antiAliasing = Safe.ToBool(h["AntiAliasing"], m_antiAliasing);
        // A missing key gives a null mode string, so no text is drawn.
        m_modeString = Safe.ToString(h["ModeString"], null);

    }

    public override void MarkImages()
    {
        base.MarkImages();
        // An image without a handle is registered first, so the mark below covers every image the
        // control uses.
        if (m_KnobBaseInfo.Image != null && m_KnobBaseInfo.Handle == -1)
        {
            m_KnobBaseInfo = ImageLibrarian.Instance.LookupResource(m_KnobBaseInfo.Image,ResType.FILE);
        }
        // Only registered images can be marked; an image left with handle -1 is skipped.
        if (m_KnobBaseInfo.Handle != -1)
        {
            ImageLibrarian.Instance.MarkItem(m_KnobBaseInfo.Handle);
        }

        if (m_KnobRingInfo.Image != null && m_KnobRingInfo.Handle == -1)
        {
            m_KnobRingInfo = ImageLibrarian.Instance.LookupResource(m_KnobRingInfo.Image,ResType.FILE);
        }

        if (m_KnobRingInfo.Handle != -1)
        {
            ImageLibrarian.Instance.MarkItem(m_KnobRingInfo.Handle);
        }

    }

    #endregion
    #endregion //teltanex virtual overrides
}
}
