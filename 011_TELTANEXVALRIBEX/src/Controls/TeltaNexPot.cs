/*
 * Implements a rotary knob control that shows a continuous value as an angle within a sweep
 * between a start and an end angle, both measured in degrees from vertical. Draw builds an
 * offscreen bitmap holding the background, the DrawFast layer and a highlight, then copies it to
 * the target. DrawFast draws the nudge buttons, tick marks and labels, and the knob images, with
 * the ring image rotated to match RelativePos. A left press inside the inner radius starts a
 * vertical drag that changes RelativePos; presses on the nudge button rectangles start bump timers
 * instead. Knob images persist as image-library handles through WriteProperties, ReadProperties
 * and MarkImages. Orientation swaps the start and end angles and inverts how relative positions
 * map to unit values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Utilities;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Summary description for Pot.
    /// </summary>
    [ToolboxBitmapAttribute(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.KnobPot.bmp")]
    [TeltaNexControlAttribute]
    [Designer(typeof(PotDesigner))]
    [Description("Rotary Control")]
    [ToolboxName("Rotary")]
    [ToolboxOrder(26)]
    public class TeltaNexPot : TeltaNexContinuousControl, IDrawFastControl
    {
        /// <summary>
        /// Base, ring and shading images are each held as an ImageInfoItem, so an image can be
        /// tracked by its library handle. A handle of -1 marks an image that has not been
        /// registered with the library yet.
        /// </summary>
        private ImageInfoItem m_KnobBaseInfo = new ImageInfoItem();
        private ImageInfoItem m_KnobRingInfo = new ImageInfoItem();
        private ImageInfoItem m_KnobShadingInfo = new ImageInfoItem();
        /// <summary>
        /// Explicit knob size. When both dimensions are 0, the KnobSize getter and DrawFast fall
        /// back to the base image's own size.
        /// </summary>
        private Size m_KnobSize;
        /// <summary>
        /// Sweep limits in degrees from vertical. Clockwise keeps -180 &lt; start &lt; end &lt;
        /// 180, and Counterclockwise keeps the reverse order. The StartPos and EndPos setters
        /// enforce this, and the Orientation setter swaps the two values.
        /// </summary>
        private double m_StartPos = -160;
        private double m_EndPos = +160;
        private KnobOrientation m_Orientation = KnobOrientation.Clockwise;

        /// <summary>
        /// Records whether the current left press landed inside InnerRadius. Only such a press
        /// starts a drag.
        /// </summary>
        private bool m_InteriorDownPoint = false;
        /// <summary>
        /// Angle tracking for a rotational gesture. OnMouseDown seeds the down angle and the
        /// previous angle from ToAngle and clears m_fullRotation. DetectZeroCrossings adds or
        /// subtracts 360 to m_fullRotation each time the angle wraps.
        /// </summary>
        private double m_downAngle = 0;
        private double m_prevAngularPosition = 0;
        private double m_fullRotation = 0;
        /// <summary>
        /// A single cursor shared by every instance, loaded once in the static constructor.
        /// </summary>
        static protected Cursor m_twistCursor;
        protected Cursor m_currentCursor;
        /// <summary>
        /// Radius in pixels where tick marks begin. It is also the radius of the circle that counts
        /// as the drag area in IsInInterior and sets the drag scale in OnMouseMove.
        /// </summary>
        private int m_InnerRadius;
        /// <summary>
        /// Gap in pixels between the outer end of a major tick and the edge of its label's bounding
        /// circle.
        /// </summary>
        private int m_LabelSep;
        private bool m_antiAliasing = true;

        /// <summary>
        /// Runs once per type, before the first instance is created, so the cursor resource is read
        /// only once.
        /// </summary>
        static TeltaNexPot()
        {
            ResCursor r = new ResCursor("TELTANEX.VALRIBEX.Controls.Resources.Twisty3.cur");
            m_twistCursor = r.Cursor;
        }

        /// <summary>
        /// Chooses one of two sets of defaults, depending on whether the control is being created
        /// on the CC panel. Each set covers sizes, tick styling and the images looked up in this
        /// assembly.
        /// </summary>
        public TeltaNexPot()
        {
            // ResizeRedraw is needed because every element is laid out around the centre of the
            // client area. Without it, a resize would leave the knob drawn off centre.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            _controlType = eControlCompatibility.Numeric;
            ImageLibrarian l = ImageLibrarian.Instance;
            // Control types this rotary can be morphed into or from. MorphMe handles the reverse
            // case, where this control takes on another control's state.
            _SupportedMorphTypes = new Type[] { typeof(TeltaNexSliderH), typeof(TeltaNexSliderV), typeof(TeltaNexSpinner), typeof(TeltaNexTextBox) };

            BackColor = Color.Transparent;

            Font = new Font("Microsoft Sans Serif", 7.0f);
            // On the CC panel the control is larger (124x124), uses light tick colours with short
            // ticks, nine ticks with one minor tick between each pair, no label gap, and the
            // Rotary image set.
            if (TeltaNexControl.CreatingControlOnCCPanel)
            {
                Size = new Size(124, 124);
                m_majorTickColor = Color.WhiteSmoke;
                m_minorTickColor = Color.FromArgb(210, 210, 210);
                m_majorTickLen = 3;
                m_minorTickLen = 1;
                m_InnerRadius = 20;
                m_LabelSep = 0;
                MinorInterval = 1;
                TickCount = 9;

                m_KnobBaseInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryBase.png", ResType.THIS_DLL);
                m_KnobRingInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryRing.png", ResType.THIS_DLL);
                m_KnobShadingInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryShade.png", ResType.THIS_DLL);
            }
            else
            {
                // Outside the CC panel the control uses dark tick colours, a 4-pixel label gap,
                // and the KnobBase and KnobRing7 images.
                m_InnerRadius = 25;
                m_LabelSep = 4;
                m_majorTickColor = Color.Black;
                m_minorTickColor = Color.DarkBlue;
                m_KnobBaseInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.KnobBase.png", ResType.THIS_DLL);
                m_KnobRingInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.KnobRing7.png", ResType.THIS_DLL);
                m_KnobShadingInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryShade.png", ResType.THIS_DLL);
            }
            // Assigning through the property stores a non-zero explicit size. The knob therefore
            // stays at the base image's starting size even if the base image is replaced later,
            // until KnobSize is set back to 0,0.
            KnobSize = m_KnobBaseInfo.Image.Size;
            m_tickLabels = true;

            HelpLink = "Rotary.htm";
        }
        /// <summary>
        /// Format version of this control's property set. WriteProperties writes it under the
        /// "Version" key.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Version
        {
            get
            {
                return 1.1;
            }
        }


        /// <summary>
        /// Fixed user-facing type name for this control.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string HappyClassName
        {
            get { return "Rotary"; }
        }

        #region Properties
        /// <summary>
        /// The image for the base of the knob.  This is displayed as a static image, and is overlayed with the ring.  It typically has a highlight around half of the border, and is used to simulate 3d lighting effects.
        /// </summary>
        [Category("\t\t\t\tKnob"),
        Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(System.Drawing.Design.UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        [PropertyOrder(100)]
        [DisplayName("BaseImage")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        public Image BaseImage
        {
            get { return m_KnobBaseInfo.Image; }
            set
            {
                // The raw image is wrapped with handle -1 and ResType.FILE. It is not registered
                // with the image library until WriteProperties or MarkImages calls LookupResource
                // on it.
                m_KnobBaseInfo = new ImageInfoItem(-1, null, value, false, ResType.FILE);
                InvalidateEx();
            }
        }
        [PropertyOrder(105)]
        [DisplayName("Base Image")]
        [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ImageInfoConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.RotaryBase.png")]
        [Category("\t\t\t\tKnob")]
        [Description("The base image of the knob.")]
        public ImageInfoItem BaseImageInfo
        {
            get { return m_KnobBaseInfo; }
            set
            {
                // Items whose Handle is -1 are ignored, so the current base image stays in place.
                // The control still invalidates either way. This differs from KnobRingInfo and
                // KnobShadingInfo, which accept any non-null item.
                if (value.Handle != -1)
                {
                    m_KnobBaseInfo = value;
                }
                InvalidateEx();
            }
        }
        /// <summary>
        /// The image that spins to indicate the position of the knob.  The image should be rotated to the start position, and will be spun to the end position.
        /// </summary>
        [Category("\t\t\t\tKnob"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyOrder(110)]
        [Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("RingImage")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        public Image KnobRing
        {
            get { return m_KnobRingInfo.Image; }
            set
            {
                // Like BaseImage, this stores the image with handle -1. DrawFast only draws the
                // ring when its handle is not -1, so an image set this way does not appear until
                // it has been registered.
                m_KnobRingInfo = new ImageInfoItem(-1, null, value, false, ResType.FILE);
                InvalidateEx();
            }
        }
        [Category("\t\t\t\tKnob"),
        PropertyOrder(115),
        DisplayName("Ring Image"),
        Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ImageInfoConverter)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.RotaryRing.png", true)]
        [Description("The image that displays the knob's position.")]
        public ImageInfoItem KnobRingInfo
        {
            get { return m_KnobRingInfo; }
            set
            {
                // A null value is replaced by a default ImageInfoItem. That way the drawing and
                // persistence code, which read Handle and Image without checking for null, always
                // have an object to work with.
                if (value == null)
                {
                    m_KnobRingInfo = new ImageInfoItem();
                }
                else
                {
                    m_KnobRingInfo = value;
                }
                InvalidateEx();
            }
        }
        /// <summary>
        /// The image used to simulate shading on the knob.  Should be fairly transparent, and have a darker region around the other half of the border.  An antialised line works well here, too.
        /// </summary>
        [Category("\t\t\t\tKnob"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        PropertyOrder(120), DisplayName("ShadingImage"),
        Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        public Image KnobShading
        {
            get { return m_KnobShadingInfo.Image; }
            set
            {
                // Stored unregistered with handle -1. DrawFast draws the shading only when the
                // handle is not -1.
                m_KnobShadingInfo = new ImageInfoItem(-1, null, value, false, ResType.FILE);
                InvalidateEx();
            }
        }
        [Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ImageInfoConverter)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.RotaryShade.png", true)]
        [Description("The image used to simulate lighting/shading effects for the knob.")]
        [Category("\t\t\t\tKnob")]
        [PropertyOrder(125), DisplayName("Shading Image")]
        public ImageInfoItem KnobShadingInfo
        {
            get { return m_KnobShadingInfo; }
            set
            {
                // A null value is replaced by a default item, for the same reason as in
                // KnobRingInfo.
                if (value == null)
                {
                    m_KnobShadingInfo = new ImageInfoItem();
                }
                else
                {
                    m_KnobShadingInfo = value;
                }
                InvalidateEx();
            }
        }
        /// <summary>
        /// The size of the knob image, in pixels.  This may be set to arbitrary size.  If you wish
        /// to reset it back to the native size of the image, set it to 0,0
        /// </summary>
        [PropertyOrder(130),
        Description("The size of the knob.  Set to 0,0 to reset to the actual image size."),
        DisplayName("Knob Size")]
        [Category("\t\t\t\tKnob")]
        public Size KnobSize
        {
            get
            {
                Size s;
                // The fallback applies only when both dimensions are zero. For example, (0,50) is
                // returned as is, and the knob is then drawn zero pixels wide.
                if (m_KnobSize.Width == 0 && m_KnobSize.Height == 0)
                {
                    s = new Size(m_KnobBaseInfo.Image.Width, m_KnobBaseInfo.Image.Height);
                }
                else
                {
                    s = new Size(m_KnobSize.Width, m_KnobSize.Height);
                }
                return s;
            }
            set
            {
                // Any size is stored without checks. Setting 0,0 makes later reads and DrawFast
                // use the base image's dimensions again.
                m_KnobSize = value;
                InvalidateEx();
            }
        }
        // Controls the start position of the knob.
        [Category("\t\t\t\tKnob"),
        PropertyOrder(200), DisplayName("Start Position"),
        DefaultValue(-160d),
        Description("The angular starting point from vertical.")]
        public double StartPos
        {
            get { return m_StartPos; }
            set
            {
                // The new value must keep the ordering required by the current orientation and
                // stay within the open interval (-180, 180). For example, with Clockwise and
                // EndPos 160, a value of 170 is silently ignored and nothing is invalidated.
                if ((Orientation == KnobOrientation.Clockwise && value < m_EndPos && value > -180) ||
                    (Orientation == KnobOrientation.Counterclockwise && value > m_EndPos && value < 180))
                {
                    m_StartPos = value;
                    InvalidateEx();
                }
            }
        }
        [DisplayName("End Position"),
        Category("\t\t\t\tKnob"),
        PropertyOrder(210),
        DefaultValue(160d),
        Description("The angular ending point from vertical.")]
        public double EndPos
        {
            get { return m_EndPos; }
            set
            {

                // This mirrors the StartPos check. Clockwise requires StartPos < value < 180, and
                // Counterclockwise requires -180 < value < StartPos. A value that fails the check
                // leaves EndPos unchanged.
                if ((Orientation == KnobOrientation.Clockwise && value > m_StartPos && value < 180) ||
                    (Orientation == KnobOrientation.Counterclockwise && value < m_StartPos && value > -180))
                {
                    m_EndPos = value;
                    InvalidateEx();
                }
            }
        }

        [DefaultValue(KnobOrientation.Clockwise), Category("\t\t\t\tKnob"),
        PropertyOrder(220), DisplayName("Orientation"),
        Description("The movement of the knob from min to max.")]
        public KnobOrientation Orientation
        {
            get { return m_Orientation; }
            set
            {
                // Swapping the angles preserves the ordering rule for the new orientation. For
                // example, Clockwise -160/160 becomes Counterclockwise with start 160 and end
                // -160, so the knob still sweeps the same arc in the opposite direction.
                if (m_Orientation != value)
                {
                    m_Orientation = value;
                    double temp = EndPos;
                    m_EndPos = m_StartPos;
                    m_StartPos = temp;
                    InvalidateEx();
                }
            }
        }

        #region DO NOT EXPOSE THESE PROPERTIES
        /// <summary>
        /// Converts a 0..1 fraction into a value in MinPos..MaxPos, inverting the fraction for
        /// Counterclockwise. With Min 0, Max 100 and unitPos 0.25, the result is 25 for Clockwise
        /// and 75 for Counterclockwise.
        /// </summary>
        protected override double RelativePosToUnitPos(double unitPos)
        {
            double tmp = m_MinPos + (unitPos * (m_MaxPos - m_MinPos));
            if (Orientation != KnobOrientation.Clockwise)
            {
                return m_MinPos + ((1 - unitPos) * (m_MaxPos - m_MinPos));
            }
            else
            {
                return tmp;
            }
        }
        /// <summary>
        /// For Counterclockwise, the bump is applied to 1 - RelativePos. bumpAmt is treated as a
        /// percentage of the full range, and the result is clamped to [0,1]. For example, with
        /// RelativePos 0.3 and bumpAmt 5, the code computes 0.7 + 0.05 = 0.75 and stores it in
        /// RelativePos. Clockwise uses the base implementation.
        /// </summary>
        protected override void CalculatePercentageRelativePosition(double bumpAmt)
        {
            if (Orientation == KnobOrientation.Counterclockwise)
            {
                double _percent = 1 - RelativePos;
                _percent += (bumpAmt / 100.00);
                _percent = Math.Max(0.0, _percent);
                _percent = Math.Min(1, _percent);
                RelativePos = _percent;
            }
            else
            {
                base.CalculatePercentageRelativePosition(bumpAmt);
            }
        }
        #endregion
        #region Pot Bump Control

        /// <summary>
        /// Controls the position of the two arrow buttons used to bump the
        /// control up and down.
        /// </summary>
        [PropertyOrder(100),
        DefaultValue(typeof(PotBumpLocation), "None"),
        Category("\tNudge Buttons"),
        DisplayName("Nudge Button Location"),
        Description("The location of the 'Nudge' buttons.")]
        public PotBumpLocation BumpLocP
        {
            // Exposes only the locations the rotary supports. The base value Center is reported as
            // None, and DrawFast also treats Center as having no buttons.
            get
            {
                PotBumpLocation bmpl = PotBumpLocation.None;
                switch (m_BumpLocation)
                {
                    case BumpLocation.None:
                        bmpl = PotBumpLocation.None;
                        break;
                    case BumpLocation.Left:
                        bmpl = PotBumpLocation.Left;
                        break;
                    case BumpLocation.Right:
                        bmpl = PotBumpLocation.Right;
                        break;
                    case BumpLocation.Center:
                        bmpl = PotBumpLocation.None;
                        break;
                    case BumpLocation.Above:
                        bmpl = PotBumpLocation.Above;
                        break;
                    case BumpLocation.Below:
                        bmpl = PotBumpLocation.Below;
                        break;
                }
                return bmpl;
            }
            set
            {
                // Any PotBumpLocation not listed in the switch leaves the default, None.
                BumpLocation bmpl = BumpLocation.None;
                switch (value)
                {
                    case PotBumpLocation.None:
                        bmpl = BumpLocation.None;
                        break;
                    case PotBumpLocation.Left:
                        bmpl = BumpLocation.Left;
                        break;
                    case PotBumpLocation.Right:
                        bmpl = BumpLocation.Right;
                        break;
                    case PotBumpLocation.Above:
                        bmpl = BumpLocation.Above;
                        break;
                    case PotBumpLocation.Below:
                        bmpl = BumpLocation.Below;
                        break;
                }
                m_BumpLocation = bmpl;
                InvalidateEx();
            }
        }
        #endregion

        #region Scale

        /// <summary>
        /// The distance between the center of the knob and the inside end of the tick marks.
        /// </summary>
        [DisplayName("Inner Distance")]
        [DefaultValue(24), Category("\t\tScale"),
        PropertyOrder(490),
        Description("The distance between the center of the knob and the inside end of the tick marks.")]
        public int InnerRadius
        {
            // No range check is applied. Changing this value moves the tick ring, the drag hit
            // area and the drag sensitivity all at once.
            get { return m_InnerRadius; }
            set { m_InnerRadius = value; InvalidateEx(); }
        }
        /// <summary>
        /// How far the tick's labels are from the end of the tick mark in pixels.
        /// </summary>
        [Category("\t\tScale"),
        DisplayName("Label Separation"),
        Description("The distance between the outer end of the major tick marks and the edge of the labels in pixels."),
        DefaultValue(4),
        PropertyOrder(500)]
        public int LabelSeparation
        {
            // No range check is applied. Only tick labels use this value.
            get { return m_LabelSep; }
            set { m_LabelSep = value; InvalidateEx(); }
        }
        #endregion

        // Appearance
        [Description("The background color for the Rotary."),
        DefaultValue(typeof(Color), "Transparent"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("\t\t\t\t\tAppearance"),
        PropertyOrder(220),
        DisplayName("Background Color")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                base.BackColor = value;
            }
        }
        [DefaultValue(true),
        Category("\t\t\t\t\tAppearance"),
        DisplayName("Anti-Aliasing"),
        PropertyOrder(230),
        Description("Whether or not to draw with anti-aliasing.")]
        public bool AntiAliasing
        {
            // Only DrawFast reads this flag. DrawFast restores the Graphics object's previous
            // smoothing mode before it returns.
            get { return m_antiAliasing; }
            set { m_antiAliasing = value; InvalidateEx(); }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Drawing goes through a premultiplied-ARGB bitmap the size of the control. The background
        /// is drawn first, then the knob layer, then the highlight, and the result is copied in one
        /// unscaled call. The order matters: the highlight ends up on top of the knob. Both the
        /// Graphics and the bitmap are disposed after the copy.
        /// </summary>
        public override void Draw(Graphics gr)
        {
            UndoExTransparentStyle();

            Bitmap newBackground = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);

            Graphics offscreen = Graphics.FromImage(newBackground);

            DrawBackground(newBackground, offscreen);

            DrawFast(offscreen);

            DrawHighlightImage(offscreen, newBackground, this.ClientRectangle);

            gr.DrawImageUnscaled(newBackground, 0, 0, Width, Height);

            offscreen.Dispose();
            newBackground.Dispose();
        }

        /// <summary>
        /// Draws every dynamic element in painter's order: background (skipped in design mode),
        /// nudge buttons, ticks and labels, base knob, rotated ring, shading, alert icons and focus
        /// rectangle.
        /// </summary>
        public void DrawFast(Graphics dc)
        {
            if (!DesignMode)
            {
                DrawFastBackground(dc);
            }
            // The incoming smoothing mode is saved and restored at the end, so the caller's
            // Graphics is left as it was found.
            System.Drawing.Drawing2D.SmoothingMode smthMode = dc.SmoothingMode;
            if (AntiAliasing)
                dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Integer centre. For odd sizes it rounds down; for example, Width 125 gives centerX
            // 62. Ticks, the knob and the hit tests in IsInInterior and ToAngle all use this same
            // centre.
            int centerX = Width / 2;
            int centerY = Height / 2;

            #region EMPTY BUTTONS

            // Center is excluded along with None, which matches how BumpLocP reports Center.
            if (m_BumpLocation != BumpLocation.None && m_BumpLocation != BumpLocation.Center)
            {
                Image btnImageUp;
                // The pressed flags, set in OnMouseDown and cleared in OnMouseUp, select the
                // pressed or normal button image.
                if (m_BumpUpDown)
                {
                    btnImageUp = m_BumpUpPInfo.Image;
                }
                else
                {
                    btnImageUp = m_BumpUpInfo.Image;
                }
                Image btnImageDn;
                if (m_BumpDnDown)
                {
                    btnImageDn = m_BumpDnPInfo.Image;
                }
                else
                {
                    btnImageDn = m_BumpDnInfo.Image;
                }

                // Each branch saves the button rectangles. OnMouseDown, OnMouseUp and OnMouseMove
                // hit-test against these saved rectangles, so they reflect the layout from the
                // most recent DrawFast.
                switch (m_BumpLocation)
                {
                    case BumpLocation.Below:
                        m_BumpUpRect = new Rectangle(Width - btnImageUp.Width + 4,
                            Height - btnImageUp.Height, btnImageUp.Width, btnImageUp.Height);
                        DrawGreyedImage(dc, btnImageUp, m_BumpUpRect);
                        m_BumpDnRect = new Rectangle(1, Height - btnImageUp.Height,
                            btnImageDn.Width, btnImageDn.Height);
                        DrawGreyedImage(dc, btnImageDn, m_BumpDnRect);
                        break;
                    case BumpLocation.Above:
                        m_BumpUpRect = new Rectangle(Width - btnImageUp.Width + 4, 1,
                            btnImageUp.Width, btnImageUp.Height);
                        DrawGreyedImage(dc, btnImageUp, m_BumpUpRect);
                        m_BumpDnRect = new Rectangle(1, 1,
                            btnImageDn.Width, btnImageDn.Height);
                        DrawGreyedImage(dc, btnImageDn, m_BumpDnRect);
                        break;
                    case BumpLocation.Left:
                        m_BumpUpRect = new Rectangle(1, 1,
                            btnImageUp.Width, btnImageUp.Height);
                        DrawGreyedImage(dc, btnImageUp, m_BumpUpRect);
                        m_BumpDnRect = new Rectangle(4, Height - btnImageUp.Height,
                            btnImageDn.Width, btnImageDn.Height);
                        DrawGreyedImage(dc, btnImageDn, m_BumpDnRect);
                        break;
                    case BumpLocation.Right:
                        m_BumpUpRect = new Rectangle(Width - btnImageUp.Width - 1, 1,
                            btnImageUp.Width, btnImageUp.Height);
                        DrawGreyedImage(dc, btnImageUp, m_BumpUpRect);
                        m_BumpDnRect = new Rectangle(Width - btnImageUp.Width + 4, Height - btnImageUp.Height,
                            btnImageDn.Width, btnImageDn.Height);
                        DrawGreyedImage(dc, btnImageDn, m_BumpDnRect);
                        break;
                }
            }
            #endregion

            #region TICKS
            // Tick labels can be drawn without tick lines, and the reverse. Both need at least two
            // tick entries, because minor ticks are placed between neighbouring entries.
            if (m_dispTicks || m_tickLabels)
            {
                if (m_tickData != null)
                {
                    if (m_tickData.Length >= 2)
                    {
                        // The arc is signed. In Counterclockwise, start > end makes it negative,
                        // so ticks are placed toward decreasing angles from the start.
                        double arc = m_EndPos - m_StartPos;

                        float t = m_InnerRadius;
                        float r = m_majorTickLen;
                        float u = m_minorTickLen;

                        // When Greyed, tick and label colours pass through the shared grey colour
                        // matrix. Label text uses the major-tick brush.
                        SolidBrush m_bq;
                        if (!Greyed)
                        {
                            m_bq = new SolidBrush(m_majorTickColor);
                        }
                        else
                        {
                            m_bq = new SolidBrush(AdjustColor(m_majorTickColor, TeltaNexControl.greyMatrix));
                        }

                        Pen m_pp = new Pen(m_bq, 1);
                        SolidBrush m_bv;
                        if (!Greyed)
                        {
                            m_bv = new SolidBrush(m_minorTickColor);
                        }
                        else
                        {
                            m_bv = new SolidBrush(AdjustColor(m_minorTickColor, TeltaNexControl.greyMatrix));
                        }

                        Pen m_pq = new Pen(m_bv, 1);

                        // Despite its name, this is the degrees-to-radians factor that every Sin
                        // and Cos call below multiplies by.
                        double pi = System.Math.PI / 180;

                        double max1 = m_MaxPos - m_MinPos;
                        for (int j = 0; j < m_tickData.Length; j++)
                        {
                            double y1 = m_tickData[j].position;
                            // The tick's fraction of the MinPos..MaxPos range. It is forced to 0
                            // when the range is empty, which avoids a division by zero and puts
                            // every tick at the start angle.
                            double z1 = max1 == 0 ? 0 : (y1 - m_MinPos) / max1;
                            // For example, with start -160, end 160 (arc 320) and a tick halfway
                            // through the range, angle = -160 + 320 * 0.5 = 0, which points
                            // straight up.
                            double angle = m_StartPos + arc * z1;
                            // Angles run clockwise from vertical, so x uses Sin and y uses minus
                            // Cos (screen y grows downward). The tick runs from radius t to t + r.
                            // For example, with t 25, r 3 and angle 90, it goes from (cx+25, cy)
                            // to (cx+28, cy).
                            int m_df = centerX + (int)(t * Math.Sin(angle * pi));
                            int m_wx = centerY - (int)(t * Math.Cos(angle * pi));
                            int m_de = centerX + (int)((r * Math.Sin(angle * pi)) + t * Math.Sin(angle * pi));
                            int m_gy = centerY - (int)((r * Math.Cos(angle * pi)) + t * Math.Cos(angle * pi));
                            if (m_dispTicks)
                                dc.DrawLine(m_pp, m_df, m_wx, m_de, m_gy);
                            if (m_tickLabels)
                            {
                                // d is half the diagonal of the label's box. Placing the label's
                                // centre at radius t + r + sep + d keeps every corner of the box
                                // beyond the tick end, whatever the angle.
                                SizeF tsize = dc.MeasureString(m_tickData[j].label, Font);
                                double d = Math.Sqrt(Math.Pow(tsize.Height / 2, 2) + Math.Pow(tsize.Width / 2, 2));

                                double m_LabelSep = this.m_LabelSep;
                                double aend = r + m_LabelSep + d + t;

                                int textX = centerX + (int)(aend * Math.Sin(angle * pi));
                                int textY = centerY - (int)(aend * Math.Cos(angle * pi));
                                // The label's centre is converted to the top-left corner that
                                // DrawString expects.
                                int endPointX = textX - (int)(tsize.Width / 2);
                                int endPointY = textY - (int)(tsize.Height / 2);
                                dc.DrawString(m_tickData[j].label, Font, m_bq, endPointX, endPointY);
                            }
                            if (m_dispTicks)
                            {
                                // Minor ticks are drawn only between major tick j and j+1, so none
                                // are drawn after the last entry. Spacing follows the actual gap
                                // between the two tick positions, not an even division of the
                                // whole sweep.
                                if (j < (m_tickData.Length - 1))
                                {
                                    if (m_minorInterval > 0)
                                    {
                                        if (max1 != 0)
                                        {
                                            double max2 = (m_tickData[j + 1].position - m_MinPos) / max1;
                                            double max3 = (m_tickData[j].position - m_MinPos) / max1;
                                            // The angular span between the two major ticks is
                                            // split into m_minorInterval + 1 equal steps. For
                                            // example, a 40-degree span with interval 1 gives
                                            // steps of 20, so one minor tick is drawn at angle +
                                            // 20 with length u.
                                            double min1 = (max2 - max3) * arc;
                                            double min2 = min1 / (m_minorInterval + 1);
                                            double middleAngle = angle + min2;
                                            for (int l = 1; l <= m_minorInterval; l++)
                                            {
                                                m_df = centerX + (int)(t * Math.Sin(middleAngle * pi));
                                                m_wx = centerY - (int)(t * Math.Cos(middleAngle * pi));
                                                m_de = centerX + (int)((u * Math.Sin(middleAngle * pi)) + t * Math.Sin(middleAngle * pi));
                                                m_gy = centerY - (int)((u * Math.Cos(middleAngle * pi)) + t * Math.Cos(middleAngle * pi));
                                                dc.DrawLine(m_pq, m_df, m_wx, m_de, m_gy);
                                                middleAngle += min2;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Brushes and pens are created on every draw, so they are disposed here,
                        // once tick drawing is done.
                        m_bq.Dispose();
                        m_pp.Dispose();
                        m_bv.Dispose();
                        m_pq.Dispose();
                    }
                }
            }
            #endregion
            // DRAW THE KNOBS
            #region KNOBS
            if (IsReadable)
            {
                // Same rule as the KnobSize getter: 0,0 means use the base image's own size.
                Size knobSize;
                if (m_KnobSize.Width == 0 && m_KnobSize.Height == 0)
                {
                    knobSize = new Size(m_KnobBaseInfo.Image.Width, m_KnobBaseInfo.Image.Height);
                }
                else
                {
                    knobSize = new Size(m_KnobSize.Width, m_KnobSize.Height);
                }
                // First, draw the base knob image
                int xr = centerX - (knobSize.Width / 2);
                int yr = centerY - (knobSize.Height / 2);
                Rectangle r1 = new Rectangle(xr, yr, (int)knobSize.Width, (int)knobSize.Height);
                // The base image is drawn centred and unrotated. Only the ring moves with the
                // value.
                DrawImageUsingDrawState(dc, m_KnobBaseInfo.Image, r1, 0.15f);

                // Now, draw the knob itself, rotated to the current position
                System.Drawing.Drawing2D.GraphicsState gstate = dc.Save();
                // The arc is made positive in both orientations, and the direction is applied
                // through the sign in theta. For example, in Counterclockwise with start 160, end
                // -160 and RelativePos 0.25, theta = 160 - 320 * 0.25 = 80.
                double arc = 0;
                if (Orientation == KnobOrientation.Clockwise)
                {
                    arc = (m_EndPos - m_StartPos);
                }
                else
                {
                    arc = (m_StartPos - m_EndPos);
                }
                double theta = 0;
                if (Orientation == KnobOrientation.Clockwise)
                {
                    theta = m_StartPos + (arc * RelativePos);
                }
                else
                {
                    theta = m_StartPos - (arc * RelativePos);
                }

                // Clamping keeps the ring inside the sweep even if RelativePos falls outside 0..1.
                if (Orientation == KnobOrientation.Clockwise)
                {
                    theta = Math.Min(theta, (double)m_EndPos);
                    theta = Math.Max(theta, (double)m_StartPos);
                }
                else
                {
                    theta = Math.Max(theta, (double)m_EndPos);
                    theta = Math.Min(theta, (double)m_StartPos);
                }

                PointF p = new PointF(centerX, centerY);

                // When theta is NaN, no transform is set and the ring is drawn unrotated.
                if (!Double.IsNaN(theta))
                {
                    System.Drawing.Drawing2D.Matrix oMatrix = new System.Drawing.Drawing2D.Matrix();
                    // RotateAt turns around the control's centre. On a y-down surface a positive
                    // angle turns clockwise, which matches the from-vertical convention used for
                    // the ticks.
                    oMatrix.RotateAt((float)theta, p);

                    // Assigning Transform replaces any existing transform on dc. Outside design
                    // mode, a translation by the control's Left and Top is appended after the
                    // rotation.
                    if (!DesignMode)
                    {
                        System.Drawing.Drawing2D.Matrix oMatrix2 = new System.Drawing.Drawing2D.Matrix();
                        oMatrix2.Translate(Left, Top);
                        oMatrix.Multiply(oMatrix2, System.Drawing.Drawing2D.MatrixOrder.Append);
                    }
                    dc.Transform = oMatrix;
                }
                // A ring with handle -1 is skipped. This covers both the default empty item and an
                // image assigned through KnobRing but not yet registered.
                if (m_KnobRingInfo.Handle != -1)
                {
                    xr = centerX - (knobSize.Width / 2);
                    yr = centerY - (knobSize.Height / 2);
                    r1 = new Rectangle(xr, yr, (int)knobSize.Width, (int)knobSize.Height);
                    DrawImageUsingDrawState(dc, m_KnobRingInfo.Image, r1, 0.15f);
                }
                // Restoring the saved state removes the rotation, so the shading image that
                // follows is drawn upright.
                dc.Restore(gstate);

                if (m_KnobShadingInfo.Handle != -1)
                {
                    xr = centerX - (knobSize.Width / 2);
                    yr = centerY - (knobSize.Height / 2);
                    r1 = new Rectangle(xr, yr, (int)knobSize.Width, (int)knobSize.Height);
                    DrawGreyedImage(dc, m_KnobShadingInfo.Image, r1);
                }
            }
            #endregion

            #region ALERT ICONS
            // The attach mode selects the icon: the normal alert icon when not attached, the red
            // icon when detached. Both are placed 2 pixels in from the top-right corner.
            if (!OverrideAlert)
            {
                if (_controlAttachMode == ControlAttachMode.NotAttached)
                {
                    dc.DrawImage(AlertIcon, Width - AlertIcon.Width - 2, 2);
                }
                else if (_controlAttachMode == ControlAttachMode.Detached)
                {
                    dc.DrawImage(AlertIconRed, Width - AlertIcon.Width - 2, 2);
                }
            }
            if (MixedState)
            {
                dc.DrawImage(AlertIconMixed, 4, 4, AlertIconMixed.Width, AlertIconMixed.Height);
            }
            #endregion

            #region FOCUS RECTANGLE
            // The focus rectangle is drawn only when SeeFocus is enabled and the control actually
            // has focus.
            if (SeeFocus && Focused)
            {
                ControlPaint.DrawFocusRectangle(dc, ClientRectangle);
            }
            #endregion

            dc.SmoothingMode = smthMode;
        }
        /// <summary>
        /// True when the point lies strictly inside InnerRadius from the integer centre. For
        /// example, with InnerRadius 25, an offset of (15, 20) is exactly 25 away and counts as
        /// outside.
        /// </summary>
        private bool IsInInterior(MouseEventArgs e)
        {
            double mX = e.X - (Width / 2);
            double mY = e.Y - (Height / 2);
            double radius = Math.Sqrt(mX * mX + mY * mY);

            return radius < m_InnerRadius;
        }
        #endregion

        #region Context Menu Handling
        /// <summary>
        /// This sets an explicit size equal to the base image's current size, rather than 0,0. The
        /// property grid is then refreshed so the displayed value updates.
        /// </summary>
        public void ResetKnobSize()
        {
            KnobSize = new Size(m_KnobBaseInfo.Image.Width, m_KnobBaseInfo.Image.Height);
            InvalidateEx();
            RefreshPropertyGrid("KnobSize");
        }
        /// <summary>
        /// Both values go through the validating setters, so each one only takes effect where the
        /// current orientation's ordering allows it. In Counterclockwise with 160/-160, both
        /// assignments fail their checks and the existing values stay.
        /// </summary>
        public void ResetKnobSE()
        {
            StartPos = -160;
            EndPos = 160;
            InvalidateEx();
            RefreshPropertyGrid("StartPos");
            RefreshPropertyGrid("EndPos");
        }
        /// <summary>
        /// Restores the CC panel's Rotary image set, whichever set the constructor originally
        /// chose. The knob size is not touched here.
        /// </summary>
        public void ResetKnobImage()
        {
            ImageLibrarian l = ImageLibrarian.Instance;
            m_KnobBaseInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryBase.png", ResType.THIS_DLL);
            m_KnobRingInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryRing.png", ResType.THIS_DLL);
            m_KnobShadingInfo = l.LookupResource("TELTANEX.VALRIBEX.Controls.Images.RotaryShade.png", ResType.THIS_DLL);
            InvalidateEx();
            RefreshPropertyGrid("BaseImageInfo");
            RefreshPropertyGrid("KnobRingInfo");
            RefreshPropertyGrid("KnobShadingInfo");
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Only a left press in run mode, on a writable control, with no drag-and-drop in progress
        /// does anything. The order of checks is the up button, then the down button, then the
        /// interior; the first match wins.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!DesignMode && IsWriteable && e.Button == MouseButtons.Left && !dragDropActive)
            {
                // For counterclockwise, the stored start position is 1 - RelativePos, not
                // RelativePos.
                if (Orientation == KnobOrientation.Clockwise)
                {
                    m_downPosition = RelativePos;
                }
                else
                {
                    m_downPosition = 1 - RelativePos;
                }
                // The rotation accumulator and the previous angle are reset on every press, so the
                // wrap count in DetectZeroCrossings starts fresh for each gesture.
                m_fullRotation = 0;
                m_InteriorDownPoint = IsInInterior(e);
                m_downAngle = ToAngle((e.X - (Width / 2)), (e.Y - (Height / 2)));
                m_prevAngularPosition = m_downAngle;
                if (m_InteriorDownPoint)
                {
                    // OnMouseMove measures the drag from this point's Y. The point is recorded
                    // only for interior presses, which are the only presses that can start a drag.
                    m_downPt = new Point(e.X, e.Y);
                }
                // Handle nudge buttons:
                if (m_BumpUpRect.Contains(e.X, e.Y))
                {
                    m_BumpUpDown = true;
                    // The delay timer starts first, and the base class's timers drive the repeated
                    // bumps. OnMouseUp stops both timers.
                    InitializeBumpTimers();
                    m_BumpDelay.Start();
                }
                else if (m_BumpDnRect.Contains(e.X, e.Y))
                {
                    m_BumpDnDown = true;
                    InitializeBumpTimers();
                    m_BumpDelay.Start();
                }
                else if (m_InteriorDownPoint)
                {
                    // Capturing the mouse keeps move events coming while the pointer is dragged
                    // outside the control, until OnMouseUp releases the capture.
                    m_bControlling = true;
                    Capture = true;
                    if (IsWriteable)
                    {
                        Cursor.Current = Cursors.SizeNS;
                    }
                    if (m_displayPopupValue)
                    {
                        // The popup is created on first use and reused after that, with only its
                        // location updated.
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
                    }
                }
            }
            // The control is always invalidated, so the pressed button image appears straight
            // away.
            InvalidateEx();
        }

        /// <summary>
        /// Atan2 is called with (x, y), not (y, x), so 0 points along +y (straight below the centre
        /// on screen) and angles grow toward +x. Results are wrapped into [0, 360). For example,
        /// (10, 0) gives 90, and (-10, 0) gives -90, which becomes 270.
        /// </summary>
        public double ToAngle(double x, double y)
        {
            double angle = Math.Atan2(x, y) * 180 / Math.PI;
            if (angle < 0.0)
            {
                angle += 360.0;
            }
            return angle;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {

            // The popup fades only if a drag was in progress. A nudge-button press did not open it
            // here.
            if (m_bControlling)
            {
                if (m_popupValue != null)
                {
                    m_popupValue.FadeOut();
                }
            }
            // Capture and the drag flag are cleared only outside design mode, matching
            // OnMouseDown, which never sets them in design mode.
            if (!DesignMode)
            {
                Capture = false;
                m_bControlling = false;
            }

            // Releasing while still over the pressed button applies one final bump of +1 (or -1
            // for the down button). Moving off the button before release stops the repeats without
            // that final step.
            if (m_BumpUpDown)
            {
                m_BumpUpDown = false;
                m_BumpDelay.Stop();
                m_BumpRepeat.Stop();
                if (m_BumpUpRect.Contains(e.X, e.Y))
                {
                    BumpControl(1);
                    TempDisplayPopupValue();//Update position value with changes made by nudge buttons
                }
            }
            if (m_BumpDnDown)
            {
                m_BumpDnDown = false;
                m_BumpDelay.Stop();
                m_BumpRepeat.Stop();
                if (m_BumpDnRect.Contains(e.X, e.Y))
                {
                    BumpControl(-1);
                    TempDisplayPopupValue(); //Update position value with changes made by nudge buttons
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Returns the angle unwrapped by the number of full turns seen so far. For example, if the
        /// previous angle was 350 and this one is 10, m_fullRotation gains 360 and the result is
        /// 370. The method never writes thisAngle back into m_prevAngularPosition, so the caller
        /// must update that field between calls. The ranges tested for the previous angle (for
        /// example, 690..720) assume it already holds an unwrapped value.
        /// </summary>
        private double DetectZeroCrossings(double thisAngle)
        {
            // Attempt to determine how many full rotation have passed
            // by looking at the previous angular position and comparing
            // it to the current one.  If the previous angular position
            // and the current one cross the zero degree mark, then
            // assume a full rotation occured.  There are many different
            // conditions that must be handled, since the zero-crossing could
            // occur in the middle of the last full rotation or the next
            // full rotation.
            if (m_prevAngularPosition >= 0.0 && m_prevAngularPosition < 30.0 && thisAngle < 360.0 && thisAngle > 330.0)
            {
                // Crossing from 0 to -360
                m_fullRotation -= 360.0;
            }
            else if (m_prevAngularPosition < 360.0 && m_prevAngularPosition > 330.0 && thisAngle >= 0.0 && thisAngle < 30.0)
            {
                // Crossing from 360 to +360
                m_fullRotation += 360.0;
            }
            else if (m_prevAngularPosition < 0.0 && m_prevAngularPosition > -30.0 && thisAngle >= 0.0 && thisAngle < 30.0)
            {
                // Crossing from 0 to +360
                m_fullRotation += 360.0;
            }
            else if (m_prevAngularPosition >= 360.0 && m_prevAngularPosition < 390.0 && thisAngle < 360.0 && thisAngle > 330.0)
            {
                // Crossing from 360 to -360
                m_fullRotation -= 360.0;
            }
            else if (m_prevAngularPosition >= -360 && m_prevAngularPosition < -330.0 && thisAngle < 360.0 && thisAngle > 330.0)
            {
                // Crossing from -360 to 0
                m_fullRotation -= 360.0;
            }
            else if (m_prevAngularPosition < 720.0 && m_prevAngularPosition > 690.0 && thisAngle >= 0.0 && thisAngle < 30.0)
            {
                // Crossing from 720 to +360
                m_fullRotation += 360.0;
            }
            else if (m_prevAngularPosition < -360.0 && m_prevAngularPosition > -390.0 && thisAngle >= 0.0 && thisAngle < 30.0)
            {
                // Crossing from -360 to 720
                m_fullRotation += 360.0;
            }
            else if (m_prevAngularPosition >= 720.0 && m_prevAngularPosition < 750.0 && thisAngle < 360.0 && thisAngle > 330.0)
            {
                // Crossing from 720 to 360
                m_fullRotation -= 360.0;
            }

            // Crossings are only detected within a 30-degree window on each side of the wrap
            // point. A jump that skips over both windows between two events changes nothing.
            return thisAngle + m_fullRotation;
        }

        /// <summary>
        /// An active drag-and-drop cancels any knob control first: capture is released and the
        /// cursor is reset.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {

            if (dragDropActive)
            {
                dragDropActive = false;
                Capture = false;
                m_bControlling = false;
                Cursor = Cursors.Default;
            }

            if (m_bControlling == true)
            {
                double delta;

                double h, arcLen, orthoAngle;
                // The drag scale is 1.25 times the circumference of the inner circle. Moving up
                // increases the value. For example, with InnerRadius 25 the scale is about 196
                // pixels, so dragging up 98 pixels adds roughly 0.5 to the starting position. The
                // result is clamped to [0, 1].
                h = 1.25 * 2.0 * m_InnerRadius * Math.PI; // scaled circumference of the circle that we'll use as the slider scale
                arcLen = m_downPt.Y - e.Y; // distance between press and current position
                orthoAngle = arcLen / h; // how much of the scale is that change
                delta = orthoAngle;
                delta = (m_downPosition) + delta;
                delta = Math.Max(0.0, delta);
                delta = Math.Min(1.0, delta);
                RelativePos = delta;
                InvalidateEx();
            }
            else if (IsWriteable)
            {
                // While hovering, the cursor shows SizeNS only over the drag area and the default
                // cursor over the nudge buttons or anywhere else.
                if (m_BumpLocation != BumpLocation.None)
                {
                    if (m_BumpUpRect.Contains(e.X, e.Y) ||
                        m_BumpDnRect.Contains(e.X, e.Y))
                    {
                        Cursor.Current = Cursors.Default;
                    }
                    else
                    {
                        if (IsInInterior(e))
                        {
                            Cursor.Current = Cursors.SizeNS;
                        }
                        else
                        {
                            Cursor.Current = Cursors.Default;
                        }

                    }
                }
                else
                {
                    if (IsInInterior(e))
                    {
                        Cursor.Current = Cursors.SizeNS;
                    }
                    else
                    {
                        Cursor.Current = Cursors.Default;
                    }

                }
            }
            base.OnMouseMove(e);
        }
        /// <summary>
        /// The cursor current on entry is saved, so OnMouseLeave can restore it after the hover
        /// code has changed it.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            if (!DesignMode && IsWriteable)
            {
                m_currentCursor = Cursor.Current;
            }
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            if (!DesignMode && IsWriteable)
            {
                Cursor.Current = m_currentCursor;
                m_currentCursor = null;
            }
            base.OnMouseLeave(e);
        }
        #endregion

        /// <summary>
        /// Adds to the base list the names of inherited and raw-image properties that this control
        /// does not expose. This leaves the ImageInfo forms of the knob images as the editable
        /// ones.
        /// </summary>
        public override ArrayList HiddenProperties
        {
            get
            {
                ArrayList h = base.HiddenProperties;
                h.Add("AccessibleDescription");
                h.Add("AccessibleName");
                h.Add("AccessibleRole");
                h.Add("RightToLeft");
                h.Add("ForeColor");
                h.Add("AllowDrop");
                h.Add("ContextMenu");
                h.Add("Enabled");
                h.Add("ImeMode");
                h.Add("Locked");
                h.Add("CausesValidation");
                h.Add("Modifiers");
                h.Add("AutoScroll");
                h.Add("AutoScrollMargin");
                h.Add("AutoScrollMinSize");
                h.Add("Position");
                h.Add("Cursor");
                h.Add("Visible");
                h.Add("DynamicProperties");
                h.Add("Tag");
                h.Add("DataBindings");
                h.Add("Anchor");
                h.Add("Dock");
                h.Add("DockPadding");
                h.Add("BumpSeperation");
                h.Add("BaseImage");
                h.Add("KnobRing");
                h.Add("KnobShading");
                h.Add("BaseImage");
                h.Add("KnobRing");
                h.Add("KnobShading");
                h.Add("BackgroundImage");
                return h;
            }
        }
        /// <summary>
        /// For the factory set, the ImageInfo forms of the knob and background images are hidden as
        /// well.
        /// </summary>
        public override ArrayList FactoryHiddenProperties
        {
            get
            {
                ArrayList h = base.FactoryHiddenProperties;
                h.Add("BaseImageInfo");
                h.Add("KnobRingInfo");
                h.Add("KnobShadingInfo");
                h.Add("BackgroundImageInfo");
                return h;
            }
        }
        /// <summary>
        /// For each knob image, an existing handle is written directly. An image without a handle
        /// is first registered with the library as a FILE resource, and that replaces the field, so
        /// the handle is stable from then on. If there is no image at all, the key is omitted.
        /// KnobSize is written as the raw field, so 0,0 persists as "use the image's size".
        /// </summary>
        public override void WriteProperties(Hashtable h)
        {
            base.WriteProperties(h);
            if (m_KnobBaseInfo.Handle != -1)
            {
                h.Add("BaseHandle", m_KnobBaseInfo.Handle.ToString());
            }
            else if (m_KnobBaseInfo.Image != null)
            {
                m_KnobBaseInfo = ImageLibrarian.Instance.LookupResource(m_KnobBaseInfo.Image, ResType.FILE);
                h.Add("BaseHandle", m_KnobBaseInfo.Handle.ToString());
            }
            if (m_KnobRingInfo.Handle != -1)
            {
                h.Add("RingHandle", m_KnobRingInfo.Handle.ToString());
            }
            else if (m_KnobRingInfo.Image != null)
            {
                m_KnobRingInfo = ImageLibrarian.Instance.LookupResource(m_KnobRingInfo.Image, ResType.FILE);
                h.Add("RingHandle", m_KnobRingInfo.Handle.ToString());
            }
            if (m_KnobShadingInfo.Handle != -1)
            {
                h.Add("ShadingHandle", m_KnobShadingInfo.Handle.ToString());
            }
            else if (m_KnobShadingInfo.Image != null)
            {
                m_KnobShadingInfo = ImageLibrarian.Instance.LookupResource(m_KnobShadingInfo.Image, ResType.FILE);
                h.Add("ShadingHandle", m_KnobShadingInfo.Handle.ToString());
            }

            h.Add("StartPos", m_StartPos.ToString());
            h.Add("EndPos", m_EndPos.ToString());
            h.Add("Orientation", m_Orientation.ToString());
            h.Add("KnobSize", Safe.FromSize(m_KnobSize));
            h.Add("InnerRadius", m_InnerRadius.ToString());
            h.Add("LabelSep", m_LabelSep.ToString());
            h.Add("AntiAliasing", m_antiAliasing.ToString());
            
            h.Add("Version", Version.ToString());
        }
        /// <summary>
        /// Image handles are passed through GetForwardingHandle before lookup. A lookup that
        /// returns null shows an error dialog and falls back to an empty item. If BaseHandle is
        /// absent, the constructor's base image stays, but absent ring or shading handles clear
        /// those images to empty items.
        /// </summary>
        public override void ReadProperties(Hashtable h)
        {
            base.ReadProperties(h);
            if (h["BaseHandle"] != null)
            {
                int smartId = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["BaseHandle"], -1));
                m_KnobBaseInfo = ImageLibrarian.Instance.LookupResource(smartId);
                if (m_KnobBaseInfo == null)
                {
                    new Dialog<Answer>(DialogType.ERROR, "Image", "The Knob Base image associated with this control has been lost and will have to be reset.", Answer.OK);
                    m_KnobBaseInfo = new ImageInfoItem();
                }
            }
            if (h["RingHandle"] != null)
            {
                int smartId = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["RingHandle"], -1));
                m_KnobRingInfo = ImageLibrarian.Instance.LookupResource(smartId);
                if (m_KnobRingInfo == null)
                {
                    new Dialog<Answer>(DialogType.ERROR, "Control", "The Knob Ring image associated with this control has been lost and will have to be reset.", Answer.OK);
                    m_KnobRingInfo = new ImageInfoItem();
                }
            }
            else
            {
                m_KnobRingInfo = new ImageInfoItem();
            }
            if (h["ShadingHandle"] != null)
            {
                int smartId = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["ShadingHandle"], -1));
                m_KnobShadingInfo = ImageLibrarian.Instance.LookupResource(smartId);
                if (m_KnobShadingInfo == null)
                {
                    new Dialog<Answer>(DialogType.ERROR, "Control", "The Knob Shading image associated with this control has been lost and will have to be reset.", Answer.OK);
                    m_KnobShadingInfo = new ImageInfoItem();
                }
            }
            else
            {
                m_KnobShadingInfo = new ImageInfoItem();
            }
            
            // Angles are written straight to the fields, skipping the setters' ordering checks.
            // Values missing from the table keep their current defaults.
            m_StartPos = Safe.ToDouble(h["StartPos"], m_StartPos);
            m_EndPos = Safe.ToDouble(h["EndPos"], m_EndPos);
            if (h.Contains("Orientation"))
            {
                // Enum.Parse throws if the stored text is not a KnobOrientation name.
                m_Orientation = (KnobOrientation)Enum.Parse(typeof(KnobOrientation), h["Orientation"].ToString());
            }
            m_KnobSize = Safe.ToSize(h["KnobSize"], m_KnobSize);

            // Backwards compatible width defintion
            if (h["MajRadius"] != null)
            {
                m_majorTickLen = Safe.ToInt(h["MajRadius"], m_majorTickLen);
            }
            // Backwards compatible width defintion
            if (h["MinRadius"] != null)
            {
                m_minorTickLen = Safe.ToInt(h["MinRadius"], m_minorTickLen);
            }
            m_InnerRadius = Safe.ToInt(h["InnerRadius"], m_InnerRadius);
            m_LabelSep = Safe.ToInt(h["LabelSep"], m_LabelSep);
            if (h["SliderInterface"] != null)
            {
                m_InterfaceType = (BumpInterface)(Safe.ToEnum(typeof(BumpInterface), h["SliderInterface"], m_InterfaceType));
            }

            if (h["Increment"] != null)
            {
                m_Increment = Safe.ToDouble(h["Increment"], m_Increment);
            }
            m_antiAliasing = Safe.ToBool(h["AntiAliasing"], m_antiAliasing);
        }
        /// <summary>
        /// Any image that is still unregistered is registered first, so every knob image present
        /// ends up with a handle, and each of those handles is then marked in the library.
        /// </summary>
        public override void MarkImages()
        {
            base.MarkImages();
            if (m_KnobBaseInfo.Image != null && m_KnobBaseInfo.Handle == -1)
            {
                m_KnobBaseInfo = ImageLibrarian.Instance.LookupResource(m_KnobBaseInfo.Image, ResType.FILE);
            }
            if (m_KnobBaseInfo.Handle != -1)
            {
                ImageLibrarian.Instance.MarkItem(m_KnobBaseInfo.Handle);
            }

            if (m_KnobRingInfo.Image != null && m_KnobRingInfo.Handle == -1)
            {
                m_KnobRingInfo = ImageLibrarian.Instance.LookupResource(m_KnobRingInfo.Image, ResType.FILE);
            }
            if (m_KnobRingInfo.Handle != -1)
            {
                ImageLibrarian.Instance.MarkItem(m_KnobRingInfo.Handle);
            }

            if (m_KnobShadingInfo.Image != null && m_KnobShadingInfo.Handle == -1)
            {
                m_KnobShadingInfo = ImageLibrarian.Instance.LookupResource(m_KnobShadingInfo.Image, ResType.FILE);
            }
            if (m_KnobShadingInfo.Handle != -1)
            {
                ImageLibrarian.Instance.MarkItem(m_KnobShadingInfo.Handle);
            }
        }

        /// <summary>
        /// After the base class copies shared state from the source control, the knob goes back to
        /// its default images, size and sweep, with 6/5 tick lengths, no label gap and no nudge
        /// buttons. A control morphed from a text box also gets a percent interface with an
        /// increment of 5.
        /// </summary>
        public override void MorphMe(TeltaNexControl srcCtrl)
        {
            base.MorphMe(srcCtrl);
            ResetKnobImage();
            ResetKnobSize();
            ResetKnobSE();
            m_majorTickLen = 6;
            m_minorTickLen = 5;
            m_LabelSep = 0;
            m_BumpLocation = BumpLocation.None;
            if (srcCtrl is TeltaNexTextBox)
            {
                InterfaceType = BumpInterface.Percent;
                Increment = 5;
            }
        }
        /// <summary>
        /// Sets the sweep direction from minimum to maximum. It decides how start and end are
        /// ordered and how RelativePos maps to an angle and to a unit value.
        /// </summary>
        public enum KnobOrientation { Clockwise, Counterclockwise };
    }
}
