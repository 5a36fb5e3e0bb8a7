/*
 * Drives several state variables with one fader: it draws a channel with ticks, a box with one
 * arrow per parameter (or a shaded envelope beyond MaximumArrows), optional nudge buttons and a
 * cap. Each StateVariableItem's Tag holds an SVAdjunct with its color, limit strings, normalized
 * position and a down-time snapshot; Attached creates them and change handlers refresh positions
 * and flag the next DrawFast to recompute the cap and band. Input first snapshots the adjuncts in
 * RemeberStartParams, then adds a position or value delta to every snapshot, clamps per item and
 * fires the change. Layout rectangles rebuilt on each paint double as hit-test areas.
 */
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Xml;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Abstract: a derived type passes its SliderOrientation to the constructor. Ticks, the cap
    /// position and mouse drags act only when the orientation is not Horizontal, and nudge buttons
    /// are laid out and drawn only when it is Vertical.
    /// </summary>
    [Designer(typeof(MVSliderDesigner))]
    public abstract class TeltaNexMVSlider : TeltaNexContinuousControl, IDrawFastControl
    {
        /// <summary>
        /// DefaultSpan and DefaultRun are the fallback height and width that DrawFast restores when
        /// a dimension is zero; DefaultSpan is also the arrow box width in the non-panel style.
        /// </summary>
        private const int DefaultSpan = 24;
        private const int DefaultRun = 190;
        /// <summary>
        /// Size of the arrow palette; GetArrowColor wraps indexes modulo this count, so a ninth
        /// parameter reuses the first color.
        /// </summary>
        private const int NOMINAL_COLORS = 8;


        /// <summary>
        /// Highest and lowest adjunct positions in 0..1, recomputed by UpdateThumbPosition;
        /// DrawFast turns them into pixel rows for the highlight band and the envelope.
        /// </summary>
        double m_UpperPosition = 0.5;
        double m_LowerPosition = 0.5;
        /// <summary>
        /// Set by the change handlers instead of recomputing at once, so several notifications
        /// before a paint cost one UpdateThumbPosition in DrawFast.
        /// </summary>
        bool m_thumbNeedsUpdate = false;
        /// <summary>
        /// The cap position is kept within 0..1 and the offset holds any overflow of the averaged
        /// position; RemeberStartParams adds them back together, so a drag starts from the true
        /// average.
        /// </summary>
        double m_ThumbPosition = 0.5;
        double m_ThumbOffset = 0.0;
        /// <summary>
        /// Index into _StateVariableItems of the item whose StateVariable converts between
        /// positions and values; when it is out of range GetPrimarySV returns null and input is
        /// ignored.
        /// </summary>
        int m_primaryShadowIndex = 0;
        int m_Run = DefaultRun;
        int m_Span = DefaultSpan;
        /// <summary>
        /// Fractions of the run length (start, end) and of the span (center), so the channel scales
        /// with the control size.
        /// </summary>
        private float m_ChannelStart;
        private float m_ChannelEnd;
        private float m_ChannelCenter;
        SliderOrientation m_Orientation;

        TickLocV m_tickLocation;
        string m_tickFormat;

        bool m_labelsInside;
        int m_insideMargin;
        float m_insideLabelMargin;

        /// <summary>
        /// The info is the persisted source; m_FaderCapImage is the drawable image SetFaderCapImage
        /// derives from it, flipped for vertical file images.
        /// </summary>
        ImageInfoItem m_FaderCapInfo = new ImageInfoItem();
        System.Drawing.Image m_FaderCapImage;

        /// <summary>
        /// Size.Empty means no explicit size: the CapSize getter then falls back to the image's own
        /// size.
        /// </summary>
        Size m_FaderCapSize = Size.Empty;
        Point m_sliderPos = new Point(0, 0);

        /// <summary>
        /// Pixel offsets applied to the cap after it is placed from the thumb position: run along
        /// the channel, span across it.
        /// </summary>
        int m_sliderRunBias;
        int m_sliderSpanBias;

        Color m_channelColor = Color.DimGray;
        float m_channelWidth = 3;
        Pen m_channelPen;
        channelStyle m_channelStyle;
        Color m_highlightColor = Color.WhiteSmoke;

        FaderHotSpot m_ExtendSensitivity;

        /// <summary>
        /// Cap rectangle from the last paint; IsPointOnSlider tests against it, so hit-testing
        /// follows what was last drawn.
        /// </summary>
        Rectangle m_sliderRect = new Rectangle(0, 0, 0, 0);
 
        /// <summary>
        /// Multi-value box rectangle from the last paint; IsPointOnMV hit-tests it to open the
        /// popup editor.
        /// </summary>
        Rectangle m_mvdRect = new Rectangle();
        /// <summary>
        /// Primary value at the start of an input gesture. ProcessSliderDeltaPosition measures
        /// value deltas from it, and when it is infinite it switches to setting each item from its
        /// absolute position.
        /// </summary>
        double m_downValue;

        /// <summary>
        /// Above this many parameters the arrow box draws a single envelope instead of individual
        /// arrows.
        /// </summary>
        int m_maxArrows = 32;
        readonly int m_slowThresholdCount = 8; // if more than 8 items then slider moves are timer driven

        /// <summary>
        /// Default arrow colors, handed out by GetArrowColor to adjuncts created in Attached.
        /// </summary>
        Color[] m_colorArray;
        MVSArrowDir m_arrowDir;

        public System.Collections.ArrayList Nubbins = new System.Collections.ArrayList();
        /// <summary>
        /// True while the mouse hovers over the arrow box; DrawFast then tints the box.
        /// </summary>
        bool m_overMV;
        /// <summary>
        /// Width in pixels of the arrow box; arrows take 80% of it.
        /// </summary>
        int m_DisplayWidth = DefaultSpan;
        /// <summary>
        /// Interval in milliseconds of m_sliderTimer, which drains pending drag moves when there
        /// are many parameters.
        /// </summary>
        int m_sliderCounterInterval = 50;
        /// <summary>
        /// Latest mouse Y during a drag and a flag that it has not yet been applied;
        /// SliderMoveCallback consumes both, so a burst of moves between timer ticks applies once.
        /// </summary>
        int m_lastY;
        bool m_newSliderValue;
        System.Windows.Forms.Timer m_sliderTimer;

        /// <summary>
        /// Average places the cap at the mean of all adjunct positions; Primary places it at the
        /// primary item's position.
        /// </summary>
        InboundMode m_InMode = InboundMode.Average;

        // Used for rubberband stretching
        public Point ChannelStartPt;
        /// <summary>
        /// Channel geometry from the last DrawFast: end points in client pixels, ChanLen the pixel
        /// length between them, ChanTop and ChanBot the pixels reserved at each end for nudge
        /// buttons.
        /// </summary>
        public Point ChannelEndPt;
        public int ChanLen;
        public int ChanTop;
        public int ChanBot;

        public TeltaNexMVSlider(SliderOrientation o)
        {
            // Stored before anything else because SetFaderCapImage at the end of the constructor
            // reads it to decide whether to flip the cap.
            m_Orientation = o;

            _controlType = eControlCompatibility.Numeric;
            // Control types this fader can be morphed to and from.
            _SupportedMorphTypes = new Type[] { typeof(TeltaNexSliderV), typeof(TeltaNexSliderH) };
            // A dimension under 10 pixels gets the run and span defaults; otherwise 104 by 200.
            // The panel branch below sets 104 by 200 in either case.
            if (Width < 10 || Height < 10)
            {
                Width = DefaultRun;
                Height = DefaultSpan;
            }
            else
            {
                Width = 104;
                Height = 200;
            }
            // ResizeRedraw repaints on every resize, which matters because all channel and box
            // geometry is derived from the current size in DrawFast.
            SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;

            m_ChannelStart = 0.1f;
            m_ChannelEnd = 0.9f;

            m_tickLocation = TickLocV.RightSide;

            // A small fixed font for tick labels; DrawFast measures labels with it to size the
            // label column.
            base.Font = new Font("Microsoft Sans Serif", 7.0f);
            m_tickLabels = true;
            m_tickFormat = "0";

            m_labelsInside = false;
            m_insideMargin = 25;
            m_insideLabelMargin = 0.07f;

            m_arrowDir = MVSArrowDir.POINT_LEFT;

            // Eight fully opaque colors; the order decides which color each parameter gets by
            // index.
            m_colorArray = new Color[NOMINAL_COLORS];
            m_colorArray[0] = Color.FromArgb(255, 80, 255, 80);
            m_colorArray[1] = Color.FromArgb(255, 120, 120, 255);
            m_colorArray[2] = Color.FromArgb(255, 255, 80, 80);
            m_colorArray[3] = Color.FromArgb(255, 0, 255, 255);
            m_colorArray[4] = Color.FromArgb(255, 255, 255, 0);
            m_colorArray[5] = Color.FromArgb(255, 255, 0, 255);
            m_colorArray[6] = Color.FromArgb(255, 255, 128, 64);
            m_colorArray[7] = Color.FromArgb(255, 150, 150, 150);

            ImageLibrarian il = ImageLibrarian.Instance;
            // Two default styles: panel-created controls use a light-on-dark scheme with 6 ticks
            // and a centered channel, others a dark-on-light scheme with 11 ticks and the channel
            // at 40% of the width.
            if (CreatingControlOnCCPanel)
            {

                m_channelColor = Color.DimGray;
                m_highlightColor = Color.WhiteSmoke;
                m_DisplayWidth = 25;
                m_ChannelCenter = 0.5f;

                m_tickCount = 6;
                m_majorTickLen = 8;
                m_minorTickLen = 3;

                m_majorTickColor = Color.WhiteSmoke;
                m_minorTickColor = Color.FromArgb(210, 210, 210);

                m_insideMargin = 25;
                Size = new Size(104, 200);

                // Each style picks its own embedded cap image; SetFaderCapImage below derives the
                // drawable image and size from it.
                m_FaderCapInfo = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.WhiteFader_AH.png", ResType.THIS_DLL);
            }
            else
            {
                m_tickCount = 11;

                m_channelColor = Color.Black;
                m_highlightColor = Color.LightYellow;
                m_DisplayWidth = DefaultSpan;
                m_ChannelCenter = 0.4f;

                m_majorTickLen = 6;
                m_minorTickLen = 3;

                m_majorTickColor = Color.Black;
                m_minorTickColor = Color.DarkBlue;

                m_insideMargin = 12;
                m_FaderCapInfo = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.WhiteFader3.png", ResType.THIS_DLL);
            }

            // Built only after the style chose the color; ChannelColor and ChannelWidth setters
            // rebuild it, so the pen always matches both fields.
            m_channelPen = new Pen(m_channelColor, m_channelWidth);

            SetFaderCapImage();

            HelpLink = "Fader_MultiParameter.htm";
        }

        protected void SetFaderCapImage()
        {
            // Only file-sourced images are flipped for vertical sliders; embedded resources are
            // used as they are.
            if (m_Orientation == SliderOrientation.Vertical && m_FaderCapInfo.ResType == ResType.FILE)
            {
                m_FaderCapInfo.FlipImage();
                m_FaderCapImage = m_FaderCapInfo.ImageFlipped;
            }
            else
            {
                m_FaderCapImage = m_FaderCapInfo.Image;
            }

            // Resets the cap size to the image size, discarding any explicit CapSize; callers
            // wanting another size set it afterwards, as FaderImageInfo and ReadProperties do.
            m_FaderCapSize = new Size(m_FaderCapImage.Width, m_FaderCapImage.Height);
        }

        #region Properties

        // Hidden Properties - these must be re-ordered for UI display

        [Category("\t\t\t\t\t\tParameters")]
        [TypeConverter(typeof(EleItemsConverter))]
        [DisplayName("Parameter Information")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyOrder(100)]
        [Description("These are the parameters being controlled.")]
        public SVEle[] EleStateVariableItems
        {
            // Builds a fresh array of SVEle rows on each read, so editing a returned row changes
            // nothing until the array is assigned back.
            get
            {
                if (_StateVariableItems.Count == 0)
                {
                    return new SVEle[0];
                }
                else
                {
                    SVEle[] items = new SVEle[_StateVariableItems.Count];
                    for (int i = 0; i < _StateVariableItems.Count; ++i)
                    {
                        StateVariableItem svi = _StateVariableItems[i];
                        SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                        SVEle item = new SVEle();
                        item.iAddr = svi.iAddr;
                        item.SVID = svi.svID;

                        // Exactly one row is flagged primary, the one at m_primaryShadowIndex, if
                        // that index is in range.
                        item.Primary = (i == this.m_primaryShadowIndex);

                        // Items with no adjunct yet, before Attached, yield rows with default
                        // color and empty limits.
                        if (svAdj != null)
                        {
                            item.Color = svAdj.col;
                            item.Max = svAdj.maxStr;
                            item.Min = svAdj.minStr;
                        }


                        items[i] = item;
                    }
                    return items;
                }
            }
            set
            {
                // Rebuilds every item from the rows, replacing each Tag with a new adjunct, so
                // positions and snapshots start fresh until Attached or a change handler fills
                // them.
                StateVariableItem[] items = new StateVariableItem[value.Length];
                // Read once; when true, limit strings are converted to the control's localized
                // unit text before being stored.
                bool unitsLocalized = this.NeedsLocalization;
                for (int i = 0; i < value.Length; ++i)
                {
                    SVEle eleItem = value[i];

                    items[i] = new StateVariableItem();
                    items[i].iAddr = eleItem.iAddr;
                    items[i].svID = eleItem.SVID;

                    SVAdjunct svAdj = new SVAdjunct();
                    items[i].Tag = svAdj;

                    svAdj.col = eleItem.Color;

                    if (unitsLocalized)
                    {
                        svAdj.maxStr = this.LocalizeUnitString(eleItem.Max);
                        svAdj.minStr = this.LocalizeUnitString(eleItem.Min);
                    }
                    else
                    {
                        svAdj.maxStr = eleItem.Max;
                        svAdj.minStr = eleItem.Min;
                    }

                    // If several rows are flagged the last one wins; if none is, the previous
                    // index stays, which may now be beyond the new item count.
                    if (eleItem.Primary)
                    {
                        m_primaryShadowIndex = i;
                    }

                }
                // Assigned through the property so base-class handling of the item list runs, then
                // a repaint shows the new arrows.
                StateVariableItems = items;
                InvalidateEx();
            }
        }

        // Visible Properties - addresses must appear in this group for address hyper-links to work

        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("Addresses")]
        [TeltaNexRefreshPropertyGridOnChanged]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Editor("TELTANEX.VALRIBEX.Controls.SVEleEditor", typeof(UITypeEditor))]
        [Description("These are the parameters being controlled.")]
        [PropertyOrder(100)]
        [TypeConverter(typeof(ThisMVSliderConverter))]
        public TeltaNexMVSlider ThisMVSlider
        {
            // Returns the control itself so the property grid can show an address editor and
            // converter for it; assignments are ignored.
            get { return this; }
            set { }
        }

        [DisplayName("FaderCapImage")]
        [Category("\t\t\t\tFader")]
        [Description("USE ONLY in DevStudio Not in SystemArchitect.")]
        [Editor("TELTANEX.VALRIBEX.Controls.SliderImageEditor", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyOrder(100)]
        public System.Drawing.Image FaderImage
        {
            get
            {
                return m_FaderCapImage;
            }
            set
            {
                // Uses the shared TeltaNexSlider._hackAndCrackResType as the new image's resource
                // type, then resets it to FILE so the next assignment defaults to a file image
                // unless the shared value is set again.
                m_FaderCapInfo = new ImageInfoItem(-1, null, value, false, TeltaNexSlider._hackAndCrackResType);
                TeltaNexSlider._hackAndCrackResType = ResType.FILE;
                SetFaderCapImage();

                InvalidateEx();
            }
        }

        [Description("The image used for the fader cap.")]
        [Category("\t\t\t\tFader")]
        [Editor("TELTANEX.VALRIBEX.Controls.SliderImageInfoEditor", typeof(UITypeEditor))]
        [TypeConverter(typeof(ImageInfoConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TeltaNexDefaultValueString("TELTANEX.VALRIBEX.Controls.Images.WhiteFader_AH.png")]
        [DisplayName("Fader Cap Image")]
        [PropertyOrder(105)]
        public ImageInfoItem FaderImageInfo
        {
            get
            {
                return m_FaderCapInfo;
            }
            set
            {
                // An info with Handle -1 is ignored apart from the repaint.
                if (value.Handle != -1)
                {
                    m_FaderCapInfo = value;
                    SetFaderCapImage();

                    PropertyDescriptor pd = TypeDescriptor.GetProperties(this)["CapSize"];
                    // Sets CapSize through its property descriptor rather than the field, with
                    // width and height swapped for vertical sliders: a 20x40 image gives a 40x20
                    // cap size.
                    Size size = Orientation == SliderOrientation.Vertical ? new Size(m_FaderCapInfo.Image.Height, m_FaderCapInfo.Image.Width) : new Size(m_FaderCapInfo.Image.Width, m_FaderCapInfo.Image.Height);
                    pd.SetValue(this, size);
                }
                InvalidateEx();
            }
        }

        [Description("The size of the fader cap.")]
        [Category("\t\t\t\tFader")]
        [PropertyOrder(110)]
        [DisplayName("Fader Cap Size")]
        public Size CapSize
        {
            get
            {
                // With both dimensions set the stored size wins; if either is zero it falls back
                // to the image size, or the stored size when there is no image.
                if (!(this.m_FaderCapSize.Width == 0 || this.m_FaderCapSize.Height == 0))
                {
                    return new Size(m_FaderCapSize.Width, m_FaderCapSize.Height);
                }
                else
                {
                    return m_FaderCapImage != null ? new Size(m_FaderCapImage.Width, m_FaderCapImage.Height) : new Size(m_FaderCapSize.Width, m_FaderCapSize.Height);
                }
            }
            set
            {
                m_FaderCapSize = value; InvalidateEx();
            }
        }

        /// <summary>
        /// Restores the cap to its image size, repaints and refreshes the property grid entry named
        /// in the call.
        /// </summary>
        public void ResetKnobSize()
        {
            CapSize = new Size(m_FaderCapImage.Width, m_FaderCapImage.Height);
            InvalidateEx();
            RefreshPropertyGrid("KnobSize");
        }

        [Category("\t\t\t\tFader")]
        [PropertyOrder(200)]
        [DisplayName("Arrow Box Width")]
        [Description("The width of the arrow box in pixels.")]
        [DefaultValue(DefaultSpan)]
        public int DisplayWidth
        {
            get
            {
                return m_DisplayWidth;
            }
            set
            {
                m_DisplayWidth = value;
                InvalidateEx();
            }
        }

        [Category("\t\t\t\tFader")]
        [PropertyOrder(210)]
        [Description("The vertical offset of the fader cap, in pixels, from the fader channel.")]
        [DefaultValue(0)]
        [DisplayName("Vertical Offset")]
        public int KnobRunOffset
        {
            // Added to the cap's offset along the channel; because the cap's Y is reduced by the
            // offset, a positive value moves a vertical cap up.
            get { return m_sliderRunBias; }
            set { m_sliderRunBias = value; InvalidateEx(); }
        }

        [DefaultValue(0)]
        [PropertyOrder(220)]
        [Description("The horizontal offset of the fader cap, in pixels, from the fader channel.")]
        [Category("\t\t\t\tFader")]
        [DisplayName("Horizontal Offset")]
        public int KnobSpanOffset
        {
            // Added to the cap's X, so a positive value moves a vertical cap to the right of the
            // channel.
            get { return m_sliderSpanBias; }
            set { m_sliderSpanBias = value; InvalidateEx(); }
        }

        [DisplayName("Hot Spot")]
        [DefaultValue(typeof(FaderHotSpot), "FaderCap")]
        [Description("Sets the mouse sensitivity to the fader cap or the entire length of the fader.")]
        [PropertyOrder(230)]
        [Category("\t\t\t\tFader")]
        public FaderHotSpot ExtendedSensitivity
        {
            // Read by IsPointOnSlider: EntireSlider also accepts clicks anywhere along the channel
            // strip, not only on the cap.
            get { return m_ExtendSensitivity; }
            set { m_ExtendSensitivity = value; InvalidateEx(); }
        }

        [DefaultValue(typeof(Color), "LightYellow")]
        [PropertyOrder(240)]
        [Description("The channel highlight color.")]
        [Category("\t\t\t\tFader")]
        [DisplayName("Highlight Color")]
        public Color ChannelHighlight
        {
            // Drawn at alpha 120 over the channel between the lowest and highest parameter
            // positions.
            get { return m_highlightColor; }
            set { m_highlightColor = value; InvalidateEx(); }
        }

        [DefaultValue(12)]
        [PropertyOrder(250)]
        [Description("The distance between the arrow box and the fader channel in pixels.")]
        [Category("\t\t\t\tFader")]
        [DisplayName("Arrow Box Separation")]
        public int InsideMargin
        {
            // Pixels subtracted from the channel center before the arrow box width, so it is the
            // gap between the box's right edge and the channel (plus any label column).
            get { return m_insideMargin; }
            set { m_insideMargin = value; InvalidateEx(); }
        }

        [DefaultValue(0.07f)]
        [PropertyOrder(300)]
        [Description("The amount of space, as a decimal fraction of the width of the control, between the center channel and the tick marks.")]
        [Category("\t\t\t\tFader")]
        [DisplayName("Label Margin")]
        public float LabelMargin
        {
            // A fraction of the control width, not pixels: with labels outside, ticks sit this far
            // from the channel center on each side.
            get { return m_insideLabelMargin; }
            set { m_insideLabelMargin = value; InvalidateEx(); }
        }

        [DefaultValue(32)]
        [PropertyOrder(100)]
        [Description("The maximum number of arrows to display.")]
        [Category("\t\t\t\tArrows")]
        [DisplayName("Maximum Arrows")]
        public int MaximumArrows
        {
            get
            {
                return m_maxArrows;
            }
            set
            {
                // Zero and negative values are ignored; no repaint is requested, so the change
                // shows on the next paint.
                if (value > 0)
                {
                    m_maxArrows = value;
                }
            }
        }

        [DefaultValue(typeof(MVSArrowDir), "POINT_LEFT")]
        [TypeConverter(typeof(EnumDescConverter))]
        [PropertyOrder(120)]
        [Description("The direction the arrows should point.")]
        [Category("\t\t\t\tArrows")]
        [DisplayName("Arrow Direction")]
        public MVSArrowDir ArrowDir
        {
            get
            {
                return m_arrowDir;
            }
            set
            {
                // Read by DrawArrow on every paint.
                m_arrowDir = value;
                InvalidateEx();
            }
        }

        [DefaultValue(typeof(Color), "Black")]
        [PropertyOrder(100)]
        [Description("The color of the fader channel.")]
        [Category("\t\t\tChannel")]
        [DisplayName("Channel Color")]
        public Color ChannelColor
        {
            get { return m_channelColor; }
            // The pen is rebuilt from the new color and the current width.
            set { m_channelColor = value; m_channelPen = new Pen(m_channelColor, m_channelWidth); InvalidateEx(); }
        }

        [PropertyOrder(110)]
        [Description("This is the style used to draw the channel of the fader.")]
        [Category("\t\t\tChannel")]
        [DisplayName("Channel Style")]
        public channelStyle ChannelStyle
        {
            get { return m_channelStyle; }
            set { m_channelStyle = value; InvalidateEx(); }
        }

        [DefaultValue(3.0f)]
        [PropertyOrder(120)]
        [Description("The width of the fader channel.")]
        [Category("\t\t\tChannel")]
        [DisplayName("Channel Width")]
        public float ChannelWidth
        {
            get { return m_channelWidth; }
            set { m_channelWidth = value; m_channelPen = new Pen(m_channelColor, m_channelWidth); InvalidateEx(); }
        }

        [DefaultValue(0.1f)]
        [PropertyOrder(130)]
        [Description("The distance, as a percentage of length, from the bottom edge to where the fader channel will start.")]
        [Category("\t\t\tChannel")]
        [DisplayName("Channel Start")]
        public float ChannelStart
        {
            get { return m_ChannelStart; }
            // Accepted only when below the current end and at least 0.01; otherwise silently
            // ignored. When moving both ends past each other set them in an order that passes
            // these checks: from 0.1..0.2 to 0.5..0.8, set the end first.
            set { if (value < m_ChannelEnd && value >= 0.01f) { m_ChannelStart = value; InvalidateEx(); } }
        }

        [DefaultValue(0.9f)]
        [PropertyOrder(140)]
        [Description("The distance, as a percentage of length, from the bottom edge to where the fader channel will end.")]
        [Category("\t\t\tChannel")]
        [DisplayName("Channel End")]
        public float ChannelEnd
        {
            get { return m_ChannelEnd; }
            // Accepted only when above the current start and at most 0.99.
            set { if (value > m_ChannelStart && value <= 0.99f) { m_ChannelEnd = value; InvalidateEx(); } }
        }

        [DefaultValue(0.5f)]
        [PropertyOrder(150)]
        [Description("The distance, as a percentage of width, from the left edge to where the fader channel will be located.")]
        [Category("\t\t\tChannel")]
        [DisplayName("Channel Center")]
        public float ChannelCenter
        {
            get { return m_ChannelCenter; }
            // Accepted only within 0.01..0.99 of the control width.
            set { if (value >= 0.01f && value <= 0.99f) { m_ChannelCenter = value; InvalidateEx(); } }
        }

        public void ResetChannel()
        {
            // Start is set before end; this order passes both range checks from any valid state
            // because 0.1 is below any end and 0.9 above any start that the setters allow.
            ChannelStart = 0.1f;
            ChannelEnd = 0.9f;
            ChannelCenter = 0.5f;
            ChannelColor = Color.DimGray;
            ChannelWidth = 3.0f;
            InvalidateEx();
            RefreshPropertyGrid("ChannelColor");
            RefreshPropertyGrid("ChannelStart");
            RefreshPropertyGrid("ChannelEnd");
            RefreshPropertyGrid("ChannelStyle");
            RefreshPropertyGrid("ChannelWidth");
            RefreshPropertyGrid("ChannelCenter");
        }

        [Category("\t\tScale")]
        [Description("The location of the tick marks relative to the fader channel.")]
        [DefaultValue(typeof(TickLoc), "RightSide")]
        [PropertyOrder(110)]
        [DisplayName("Tick Location")]
        public TickLocV TickLocation
        {
            get { return m_tickLocation; }
            set { m_tickLocation = value; InvalidateEx(); }
        }
                
        [DefaultValue(false)]
        [Category("\t\tScale")]
        [Description("If 'True', labels are drawn between the tick marks and fader channel.  If 'False', tick marks are drawn between the labels and fader channel.")]
        [PropertyOrder(180)]
        [DisplayName("Labels Inside")]
        public bool LabelsInside
        {
            get { return m_labelsInside; }
            set { m_labelsInside = value; InvalidateEx(); }
        }
       
        [Category("\tNudge Buttons")]
        [Description("The location of the 'Nudge' buttons.")]
        [DefaultValue(typeof(BumpLocationV), "None")]
        [PropertyOrder(100)]
        [DisplayName("Nudge Button Location")]

        public BumpLocationV BumpLocV
        {
            // Translates the shared bump location to the vertical enum; any base value other than
            // Left, Right or Center reads as None.
            get
            {
                BumpLocationV vLoc = BumpLocationV.None;
                switch (m_BumpLocation)
                {
                    case BumpLocation.Left:
                        vLoc = BumpLocationV.Left;
                        break;
                    case BumpLocation.Right:
                        vLoc = BumpLocationV.Right;
                        break;
                    case BumpLocation.Center:
                        vLoc = BumpLocationV.Center;
                        break;
                }
                return vLoc;
            }
            set
            {
                // Any vertical value other than Left, Right or Center stores None.
                BumpLocationV vLoc = value;

                switch (vLoc)
                {
                    case BumpLocationV.Left:
                        m_BumpLocation = BumpLocation.Left;
                        break;
                    case BumpLocationV.Right:
                        m_BumpLocation = BumpLocation.Right;
                        break;
                    case BumpLocationV.Center:
                        m_BumpLocation = BumpLocation.Center;
                        break;
                    default:
                        m_BumpLocation = BumpLocation.None;
                        break;
                }
                InvalidateEx();
            }
        }

        [DefaultValue(typeof(Size), "104,200")]
        [TeltaNexCopyPasteProperty(false)]
        public override System.Drawing.Size ControlSize
        {
            get
            {
                // Passes straight through; overridden to carry this control's default size and
                // copy-paste attribute.
                return base.ControlSize;
            }
            set
            {
                base.ControlSize = value;
            }
        }

        [Description("The 'Run' dimension is the dimension parallel to the fader movement.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(null)]
        public int Run
        {
            get { return m_Run; }
            set
            {
                m_Run = value;
                InvalidateEx();
            }
        }

        [Description("The 'Span' dimension is the dimension perpendicular to the fader movement.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        public int Span
        {
            get { return m_Span; }
            set
            {
                m_Span = value;
                InvalidateEx();
            }
        }

        [Browsable(false)]
        [Description("The orientation specifies the direction of fader movement.")]
        [DefaultValue(SliderOrientation.Horizontal)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SliderOrientation Orientation
        {
            // Does not re-run SetFaderCapImage, so whether the cap is flipped is decided when the
            // image or its info is set.
            get { return m_Orientation; }
            set { m_Orientation = value; InvalidateEx(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int PrimaryShadowIndex
        {
            // No range check; an index past the item list makes GetPrimarySV and GetPrimarySVItem
            // return null.
            get { return m_primaryShadowIndex; }
            set
            {
                m_primaryShadowIndex = value;
            }
        }


        #endregion

        #region Methods
        public Color GetArrowColor(int idx)
        {
            // Wraps by palette length: index 10 gets color 2.
            return m_colorArray[idx % m_colorArray.Length];
        }
        #endregion

        /**********************************************************
         * Draw Routines
         **********************************************************/

        #region Draw routines

        public override void Draw(Graphics gr)
        {
            // Paints into an offscreen premultiplied-ARGB bitmap in three layers (background,
            // fader content, highlight image) and copies it to the target in one unscaled draw.
            UndoExTransparentStyle();

            Bitmap pic = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            Graphics graph = Graphics.FromImage(pic);

            DrawBackground(pic, graph);
            DrawFast(graph);
            DrawHighlightImage(graph, pic, this.ClientRectangle);

            gr.DrawImageUnscaled(pic, this.ClientRectangle);
            graph.Dispose();
            pic.Dispose();
        }

        public void DrawFast(Graphics dc)
        {
            int chanCenter, startX, startY, runLength;
            int upperPosY, lowerPosY;
            // At design time DrawBackground in Draw has already painted the background, so only
            // runtime paints draw it here.
            if (!DesignMode)
            {
                DrawFastBackground(dc);
            }

            // Consumes the flag set by the change handlers before any positions are read below.
            if (m_thumbNeedsUpdate)
            {
                m_thumbNeedsUpdate = false;
                UpdateThumbPosition();
            }


            // Button images larger than 50 pixels are capped to 50 for layout and drawing.
            int rectLeft = 0;
            int bumpUpWidth = m_BumpUpInfo.Image.Width;
            int bumpUpHeight = m_BumpUpInfo.Image.Height;
            if (bumpUpWidth > 50) bumpUpWidth = 50;
            if (bumpUpHeight > 50) bumpUpHeight = 50;
            int bumpDownWidth = m_BumpDnInfo.Image.Width;
            int bumpDownHeight = m_BumpDnInfo.Image.Height;
            if (bumpDownWidth > 50) bumpDownWidth = 50;
            if (bumpDownHeight > 50) bumpDownHeight = 50;

            // Guards against a zero-sized control so the geometry below has something to divide.
            if (Width == 0) Width = DefaultRun;
            if (Height == 0) Height = DefaultSpan;

            if (m_Orientation == SliderOrientation.Horizontal)
            {
                // For horizontal sliders the channel runs along X at a fixed Y, and only Center
                // nudge buttons reserve space at both ends: a 20-pixel image with separation 2
                // reserves 16 pixels each side.
                chanCenter = (int)(Height * m_ChannelCenter);

                ChanTop = 0;
                ChanBot = 0;

                switch (m_BumpLocation)
                {
                    case BumpLocation.Center:
                        ChanBot = bumpUpWidth - 6 + m_BumpSeperation;
                        ChanTop = bumpUpWidth - 6 + m_BumpSeperation;
                        break;
                }


                // With Width 190, no buttons, start 0.1 and end 0.9: run 190, start X 19, end X
                // 171, ChanLen 152.
                runLength = Width - (ChanTop + ChanBot);
                rectLeft = (int)(runLength * m_ChannelStart);
                startX = ChanTop + rectLeft;
                ChannelStartPt = new Point(startX, chanCenter);

                rectLeft = (int)(runLength * m_ChannelEnd);
                ChannelEndPt = new Point(ChanTop + rectLeft, chanCenter);
                ChanLen = Math.Abs(ChannelEndPt.X - ChannelStartPt.X);
            }
            else
            {
                // For vertical sliders Left and Center buttons reserve space at top and bottom;
                // Right buttons sit beside the channel and reserve none.
                chanCenter = (int)(Width * m_ChannelCenter);

                ChanTop = 0;
                ChanBot = 0;

                switch (m_BumpLocation)
                {
                    case BumpLocation.Left:
                    case BumpLocation.Center:
                        ChanBot = bumpDownHeight - 6 + m_BumpSeperation;
                        ChanTop = bumpUpHeight - 6 + m_BumpSeperation;
                        break;
                }

                // Y grows downward, so positions are measured up from the bottom: Height 200, no
                // buttons, start 0.1 and end 0.9 give start Y 180, end Y 20 and ChanLen 160.
                runLength = Height - (ChanTop + ChanBot);
                rectLeft = (int)(runLength * m_ChannelStart);

                startY = Height - (ChanBot + rectLeft);
                ChannelStartPt = new Point(chanCenter, startY);
                rectLeft = (int)(runLength * m_ChannelEnd);
                ChannelEndPt = new Point(chanCenter, Height - (ChanBot + rectLeft));
                ChanLen = Math.Abs(ChannelEndPt.Y - ChannelStartPt.Y);
            }

            // Converts the position band to pixel rows: with start Y 180, ChanLen 160, lower 0.2
            // and upper 0.7, lowerPosY is 148 and upperPosY 68. They use Y, so they follow the
            // channel only in vertical orientation.
            lowerPosY = ChannelStartPt.Y - (int)(ChanLen * m_LowerPosition);
            upperPosY = ChannelStartPt.Y - (int)(ChanLen * m_UpperPosition);

            if (m_BumpLocation != BumpLocation.None)
            {
                System.Drawing.Image tmpImage;
                System.Drawing.Image tmpImageDn;
                // The pressed image is shown while the matching button is held, as flagged in
                // OnMouseDown.
                if (m_BumpUpDown)
                {
                    tmpImage = m_BumpUpPInfo.Image;
                }
                else
                {
                    tmpImage = m_BumpUpInfo.Image;
                }

                if (m_BumpDnDown)
                {
                    tmpImageDn = m_BumpDnPInfo.Image;
                }
                else
                {
                    tmpImageDn = m_BumpDnInfo.Image;
                }

                // Only this vertical branch assigns m_BumpUpRect and m_BumpDnRect, which the mouse
                // handlers hit-test; up sits at the top edge, down at the bottom.
                if (m_Orientation == SliderOrientation.Vertical)
                {
                    switch (m_BumpLocation)
                    {

                        case BumpLocation.Right:
                            // Right: 15 pixels plus the separation to the right of the channel
                            // center.
                            m_BumpUpRect = new Rectangle(chanCenter + 15 + m_BumpSeperation, 1, bumpUpWidth, bumpUpHeight);
                            dc.DrawImage(tmpImage, m_BumpUpRect);
                            m_BumpDnRect = new Rectangle(chanCenter + 15 + m_BumpSeperation, Height - bumpDownHeight - 1, bumpDownWidth, bumpDownHeight);
                            dc.DrawImage(tmpImageDn, m_BumpDnRect);
                            break;
                        case BumpLocation.Left:
                            // Left: ends 7 pixels plus the separation left of the channel center.
                            m_BumpUpRect = new Rectangle(chanCenter - bumpUpWidth - 7 - m_BumpSeperation, 1, bumpUpWidth, bumpUpHeight);
                            dc.DrawImage(tmpImage, m_BumpUpRect);
                            m_BumpDnRect = new Rectangle(chanCenter - bumpDownWidth - 7 - m_BumpSeperation, Height - bumpDownHeight - 1, bumpDownWidth, bumpDownHeight);
                            dc.DrawImage(tmpImageDn, m_BumpDnRect);
                            break;
                        case BumpLocation.Center:
                            // Center: centered on the channel, in the space ChanTop and ChanBot
                            // reserved.
                            m_BumpUpRect = new Rectangle(chanCenter - bumpUpWidth / 2, 1, bumpUpWidth, bumpUpHeight);
                            dc.DrawImage(tmpImage, m_BumpUpRect);
                            m_BumpDnRect = new Rectangle(chanCenter - bumpDownWidth / 2, Height - bumpDownHeight - 1, bumpDownWidth, bumpDownHeight);
                            dc.DrawImage(tmpImageDn, m_BumpDnRect);
                            break;
                    }
                }
            }

            // All three styles draw the same straight line with the channel pen; any other value
            // draws no channel.
            switch (m_channelStyle)
            {
                case channelStyle.Flat: // Flat 
                case channelStyle.Beveled: // Beveled
                    dc.DrawLine(m_channelPen, ChannelStartPt, ChannelEndPt);
                    break;

                case channelStyle.Perspective: // Perspective
                    dc.DrawLine(m_channelPen, ChannelStartPt, ChannelEndPt);
                    break;
            }

            // Grows only in the left-side tick branch and pushes the arrow box left so it clears
            // the label column.
            int labelWidth = 0;
            if (m_dispTicks || m_tickLabels)
            {
                // At least two tick entries are needed; a single one draws no ticks or labels.
                if (m_tickData != null && m_tickData.Length >= 2)
                {
                    SolidBrush majorTickBrush, minorTickBrush;
                    
                    // A greyed control draws ticks and labels in colors passed through the grey
                    // matrix.
                    if (!Greyed)
                    {
                        majorTickBrush = new SolidBrush(m_majorTickColor);
                    }
                    else
                    {
                        majorTickBrush = new SolidBrush(AdjustColor(m_majorTickColor, greyMatrix));
                    }

                    Pen majorPen = new Pen(majorTickBrush, 1.0f);

                    if (!Greyed)
                    {
                        minorTickBrush = new SolidBrush(m_minorTickColor);
                    }
                    else
                    {
                        minorTickBrush = new SolidBrush(AdjustColor(m_minorTickColor, greyMatrix));
                    }

                    Pen minorPen = new Pen(minorTickBrush, 1.0f);

                    // Left side: with labels inside, ticks start at 5% of the width and grow right
                    // with labels after them; otherwise ticks start at the label margin left of
                    // the channel and grow left, labels further out.
                    if (m_tickLocation == TickLocV.LeftSide || m_tickLocation == TickLocV.BothSides)
                    {
                        float tickCenter;
                        float majorTickLength;
                        float minorTickLength;

                        if (m_labelsInside)
                        {
                            tickCenter = 0.05f;
                            majorTickLength = m_majorTickLen;
                            minorTickLength = m_minorTickLen;
                        }
                        else
                        {
                            tickCenter = (float)m_ChannelCenter - m_insideLabelMargin;
                            majorTickLength = -m_majorTickLen;
                            minorTickLength = -m_minorTickLen;
                        }

                        // A zero range maps every tick to the channel start instead of dividing by
                        // zero.
                        double tickRange = m_MaxPos - m_MinPos;

                        // The widest label decides the column width: a 20-pixel label with an
                        // 8-pixel outward tick (length -8) gives 20 + 8 + 6 = 34 pixels.
                        float dx = 0;
                        for (int i = 0; i < m_tickData.Length; ++i)
                        {
                            SizeF extent = dc.MeasureString(m_tickData[i].label, base.Font);
                            dx = Math.Max(dx, extent.Width);
                        }

                        labelWidth += (Convert.ToInt32(dx - majorTickLength) + 6);

                        for (int tickIndex = 0; tickIndex < m_tickData.Length; ++tickIndex)
                        {
                            // Ticks and labels are drawn only for non-horizontal sliders.
                            if (m_Orientation != SliderOrientation.Horizontal)
                            {
                                double tickPos = m_tickData[tickIndex].position;
                                double tickDist = tickRange == 0.0 ? 0.0 : (tickPos - m_MinPos) / tickRange;

                                // Maps the tick value onto the channel: range 0..1, tick 0.25,
                                // start Y 180 and ChanLen 160 give Y 140.
                                int tickY = (int)(ChannelStartPt.Y - ChanLen * tickDist);
                                int tickX = (int)(this.Width * tickCenter);

                                if (m_dispTicks)
                                {
                                    dc.DrawLine(majorPen, tickX, tickY, tickX + majorTickLength, tickY);

                                    // Minor ticks split the gap to the next major tick into
                                    // m_minorInterval + 1 steps: ticks at 0 and 0.2 with interval
                                    // 3 give steps of 0.05, which on a 160-pixel channel are 8, 16
                                    // and 24 pixels above the major tick.
                                    if (tickIndex < (m_tickData.Length) - 1 && (tickRange != 0.0))
                                    {
                                        double position = (m_tickData[tickIndex + 1].position - m_MinPos) / tickRange;
                                        double position1 = (m_tickData[tickIndex].position - m_MinPos) / tickRange;
                                        float tickPixelSize = (float)position - (float)position1;
                                        float minorTickPixels = tickPixelSize / (this.m_minorInterval + 1);
                                        for (int i = 1; i <= this.m_minorInterval; i++)
                                        {
                                            float dy = tickY - i * minorTickPixels * ChanLen;

                                            dc.DrawLine(minorPen, tickX, dy, tickX + minorTickLength, dy);
                                        }
                                    }
                                }

                                if (m_tickLabels)
                                {
                                    string strout = m_tickData[tickIndex].label;
                                    SizeF extent = dc.MeasureString(strout, base.Font);

                                    if (m_labelsInside)
                                    {
                                        // Inside labels sit 2 pixels past the tick's end; outside
                                        // labels end at the tick's end. Both are centered
                                        // vertically on the tick row.
                                        dc.DrawString(strout, base.Font, majorTickBrush, tickX + majorTickLength + 2, tickY - extent.Height / 2);
                                    }
                                    else
                                    {
                                        dc.DrawString(strout, base.Font, majorTickBrush, tickX + majorTickLength - extent.Width, tickY - extent.Height / 2);
                                    }
                                }
                            }
                        }
                    }

                    if (m_tickLocation == TickLocV.RightSide || m_tickLocation == TickLocV.BothSides)
                    {
                        float tickCenter;
                        float majorTickLength;
                        float minorTickLength;

                        if (m_labelsInside)
                        {
                            // Right side mirrors the left: inside ticks start at 95% of the width
                            // and grow left; outside ticks start at the label margin right of the
                            // channel, less 0.01 of the width, and grow right.
                            tickCenter = 0.95f;
                            majorTickLength = -m_majorTickLen;
                            minorTickLength = -m_minorTickLen;
                        }
                        else
                        {
                            tickCenter = (float)m_ChannelCenter + m_insideLabelMargin - 0.01f;
                            majorTickLength = m_majorTickLen;
                            minorTickLength = m_minorTickLen;
                        }

                        double tickRange = m_MaxPos - m_MinPos;

                        for (int tickIndex = 0; tickIndex < m_tickData.Length; ++tickIndex)
                        {
                            if (m_Orientation != SliderOrientation.Horizontal)
                            {
                                double tickPos = m_tickData[tickIndex].position;
                                double tickDist = tickRange == 0.0 ? 0.0 : (tickPos - m_MinPos) / tickRange;

                                int tickY = (int)(ChannelStartPt.Y - ChanLen * tickDist);
                                int tickX = (int)(this.Width * tickCenter);

                                if (this.m_dispTicks)
                                {
                                    dc.DrawLine(majorPen, tickX, tickY, tickX + majorTickLength, tickY);

                                    if (tickIndex < (m_tickData.Length) - 1 && (tickRange != 0.0))
                                    {
                                        double position = (m_tickData[tickIndex + 1].position - m_MinPos) / tickRange;
                                        double position1 = (m_tickData[tickIndex].position - m_MinPos) / tickRange;
                                        float tickPixelSize = (float)position - (float)position1;
                                        float minorTickPixels = tickPixelSize / (this.m_minorInterval + 1);
                                        for (int i = 1; i <= this.m_minorInterval; i++)
                                        {
                                            float dy = tickY - i * minorTickPixels * ChanLen;
                                            dc.DrawLine(minorPen, tickX, dy, tickX + minorTickLength, dy);
                                        }
                                    }
                                }

                                if (this.m_tickLabels)
                                {
                                    string strout = m_tickData[tickIndex].label;
                                    SizeF extent = dc.MeasureString(strout, base.Font);

                                    if (m_labelsInside)
                                    {
                                        dc.DrawString(strout, base.Font, majorTickBrush, tickX + majorTickLength - extent.Width, tickY - extent.Height / 2);
                                    }
                                    else
                                    {
                                        dc.DrawString(strout, base.Font, majorTickBrush, tickX + majorTickLength + 2, tickY - extent.Height / 2);
                                    }
                                }
                            }
                        }
                    }

                    // Brushes and pens are created on each paint and released here.
                    majorTickBrush.Dispose();
                    majorPen.Dispose();
                    minorTickBrush.Dispose();
                    minorPen.Dispose();
                }
            }

            // The arrow box ends InsideMargin plus the label column left of the channel and spans
            // the channel rows: Width 104, center 0.5, margin 25, display width 25 and no labels
            // put its left edge at X 2.
            m_mvdRect = new Rectangle(((int)(Width * m_ChannelCenter)) - m_insideMargin - (int)(m_DisplayWidth+labelWidth ), ChannelEndPt.Y, m_DisplayWidth, ChannelStartPt.Y - ChannelEndPt.Y + 1);
            // A box 2 pixels wide or less gets no hover tint or border.
            if (m_mvdRect.Width > 2)
            {

                if (m_overMV)
                {
                    SolidBrush br = new SolidBrush(Color.FromArgb(30, 255, 255, 255));
                    dc.FillRectangle(br, m_mvdRect);
                    br.Dispose();
                }
                SolidBrush oBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                Pen borderPen = new System.Drawing.Pen(oBrush, 1);

                dc.DrawRectangle(borderPen, m_mvdRect);

                oBrush.Dispose();
                borderPen.Dispose();
            }

            // Limit updates to the MVDisplay to its inner rectangle

            Region savedRegion = dc.Clip;
            // Inset by one pixel so arrows and the envelope cannot paint over the border.
            Rectangle rcClip = new Rectangle(m_mvdRect.X + 1, m_mvdRect.Y + 1, m_mvdRect.Width - 1, m_mvdRect.Height - 1);
            Region clipRegion = new Region(rcClip);
            dc.Clip = clipRegion;



            // Draw the Multi-Value Display
            SmoothingMode oldSmoothing = dc.SmoothingMode;
            dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Arrows are 80% of the box width and a third as tall, centered: a 25-pixel box gives
            // 20 by 6 arrows starting 2 pixels in.
            int arrowLength = (int)(m_mvdRect.Width * 0.80);
            int arrowHeight = arrowLength / 3;
            startX = m_mvdRect.X + (m_mvdRect.Width - arrowLength) / 2;

            if (arrowLength > 2)
            {
                // Within the arrow limit each item with a live StateVariable and an adjunct gets
                // its own arrow; the rest are skipped.
                if (_StateVariableItems.Count != 0 && _StateVariableItems.Count <= m_maxArrows)
                {
                    // Draw one arrow for each stateVariable present.
                    for (int idx = 0; idx < _StateVariableItems.Count; idx++)
                    {
                        StateVariableItem svi = _StateVariableItems[idx];
                        if (svi != null && svi.SV != null)
                        {
                            SVAdjunct svAdj = (SVAdjunct)svi.Tag;
                            if (svAdj != null)
                            {
                                // Position 0 is the bottom of the box: a box at Y 20, height 161
                                // and position 0.5 puts the arrow at Y 101.
                                int arrowY = (int)(svAdj.pos * (m_mvdRect.Height - 2));
                                startY = m_mvdRect.Y + m_mvdRect.Height - 1 - arrowY;

                                DrawArrow(dc, startX, startY, arrowLength, arrowHeight, svAdj.col);
                            }
                        }
                    }
                }
                else if (_StateVariableItems.Count != 0 && _StateVariableItems.Count > m_maxArrows)
                {
                    // plot a envelope channel.
                    if (lowerPosY - upperPosY < arrowHeight * 2)
                    {
                        // Envelope is too small to draw as gradient, so draw 'arrow' at center of envelope.
                        int startY1 = (lowerPosY + upperPosY) / 2;
                        this.DrawArrow(dc, startX, startY1, arrowLength, arrowHeight, Color.DimGray);
                    }
                    else
                    {
                        // The gradient fill spans exactly the band between the lowest and highest
                        // positions, centered in the box.
                        int centerX = m_mvdRect.X + (int)(m_mvdRect.Width / 2);
                        Rectangle boundingBox = new Rectangle(centerX - (arrowLength / 2), upperPosY, arrowLength, lowerPosY - upperPosY + 1);
                        LinearGradientBrush gradientBrush = new LinearGradientBrush(boundingBox, m_channelColor, Color.Gray, LinearGradientMode.ForwardDiagonal);
                        dc.FillRectangle(gradientBrush, boundingBox);
                        gradientBrush.Dispose();
                    }
                }
            }
            // return clipping region to entire control and reset smoothing mode.
            dc.Clip = savedRegion;
            dc.SmoothingMode = oldSmoothing;


            // Draw the Knob

            Size capSize = this.CapSize;
            // Only non-horizontal sliders compute a cap position; horizontal caps stay at 0,0.
            int sliderX = 0;
            int sliderY = 0;
            if (m_Orientation != SliderOrientation.Horizontal)
            {
                sliderY = ChannelStartPt.Y;
                double thumbPosition = m_ThumbPosition;
                // In the designer the cap shows the design-time preview position rather than the
                // live one.
                if (InDevStudioMode)
                {
                    thumbPosition = m_designTimePosition;
                }
                // Start Y 180, ChanLen 160, position 0.5 and no bias give 100; a 20-pixel cap is
                // then raised 10 so it is centered on Y 100.
                int offset = (int)(ChanLen * thumbPosition) + m_sliderRunBias;
                sliderY -= offset;

                sliderY -= capSize.Height / 2;
                sliderX = (int)(Width * m_ChannelCenter) + m_sliderSpanBias;
                sliderX++;
                sliderX -= capSize.Width / 2;
            }

            // The highlight is a 6-pixel strip from 2 pixels left of the channel center, spanning
            // the rows of the lowest and highest positions.
            int rectVTop = (int)(Width * m_ChannelCenter);
            // Highlight the portion on the track inside of the M.V.D.
            Rectangle rcHighLight = new Rectangle(rectVTop - 2, upperPosY, 6, lowerPosY - upperPosY + 1);
            SolidBrush sbHighlight = new SolidBrush(Color.FromArgb(120, m_highlightColor.R, m_highlightColor.G, m_highlightColor.B));

            // Update the Slider Rectangle 
            m_sliderRect = new Rectangle(sliderX, sliderY, capSize.Width, capSize.Height);

            // Unreadable controls draw neither the highlight nor the cap.
            if (IsReadable)
            {
                dc.FillRectangle(sbHighlight, rcHighLight);
                this.DrawImageUsingDrawState(dc, m_FaderCapImage, m_sliderRect, 0.15f);
            }

            sbHighlight.Dispose();

            // Draw the alert icon if necessary.
            if (!this.OverrideAlert)
            {
                // Attached controls show the normal alert icon and detached ones the red one, just
                // right of the channel end; other modes show none.
                if (this._controlAttachMode == ControlAttachMode.Attached)
                {
                    dc.DrawImage(this.AlertIcon, this.ChannelEndPt.X + m_channelWidth + 2.0f, 2);
                }
                else
                {
                    if (this._controlAttachMode == ControlAttachMode.Detached)
                    {
                        dc.DrawImage(this.AlertIconRed, (this.ChannelEndPt.X + m_channelWidth) + 2f, 2f);
                    }
                }
            }

            // The focus rectangle is skipped when the entry assembly has the name tested below.
            if (SeeFocus)
            {
                if (this.Focused)
                {
                    var asm = Assembly.GetEntryAssembly();
                    if (asm.GetName().Name != "BandManager")
                    System.Windows.Forms.ControlPaint.DrawFocusRectangle(dc, ClientRectangle);
                }
            }
        }

        private void DrawArrow(Graphics dc, int x, int y, int width, int height, Color col)
        {
            // POINT_LEFT gives a right triangle with its point at x and its tall edge at x +
            // width, lit half above the baseline and darker shadow half below; otherwise the tall
            // edge is at x and the point at x + width.
            Point[] pts = new Point[3];
            Point[] shadow = new Point[3];
            pts[0] = new Point(x, y);
            pts[1] = (ArrowDir == MVSArrowDir.POINT_LEFT) ? new Point(x + width, y) : new Point(x, y - height);
            pts[2] = (ArrowDir == MVSArrowDir.POINT_LEFT) ? new Point(x + width, y - height) : new Point(x + width, y);

            shadow[0] = new Point(x, y);
            shadow[1] = (ArrowDir == MVSArrowDir.POINT_LEFT) ? new Point(x + width, y) : new Point(x, y + height);
            shadow[2] = (ArrowDir == MVSArrowDir.POINT_LEFT) ? new Point(x + width, y + height) : new Point(x + width, y);

            SolidBrush brush = new SolidBrush(col);
            // The shadow is the arrow color shifted by -0.25 through ColorHelper.
            SolidBrush brushShadow = new SolidBrush(ColorHelper.ModifyColor(col, -0.25f));
            Rectangle arrowBox = new Rectangle(x, y - height / 2, width, height);
            // An arrow whose centered box is not wholly inside the client area is skipped rather
            // than clipped.
            if (ClientRectangle.Contains(arrowBox))
            {
                dc.FillPolygon(brushShadow, shadow);
                dc.FillPolygon(brush, pts);
            }

            brush.Dispose();
            brushShadow.Dispose();
        }

        // ReplaceColor - Replaces all the key pixels on the image with
        //					a mixture of the overColor and the original
        //					pixel. 
        // 	Assumes that the mask has been modified to be 255 white everywhere
        //  that should be replaced.  Also assume that the image bitmap has the same width, height as the mask bitmap, but drawn in its entirety at a 0,0 offset.

        private void ReplaceColor(Image image, Image maskIn, Color key, Color col)
        {
            // Works per pixel with GetPixel and SetPixel; only pixels equal to the key change. The
            // new alpha comes from col, and each channel blends by mask alpha: alpha 255 gives the
            // mask's color, alpha 0 gives col.
            Bitmap imageBits = (Bitmap)image;
            Bitmap mask = (Bitmap)maskIn;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    Color temp = imageBits.GetPixel(x, y);
                    if (temp == key)
                    {
                        // swap pixel according mask alpha value
                        Color maskPixel = mask.GetPixel(x, y);
                        Color newColor = Color.FromArgb(col.A, (maskPixel.A * maskPixel.R + (255 - maskPixel.A) * col.R) / 255, (maskPixel.A * maskPixel.G + (255 - maskPixel.A) * col.G) / 255, (maskPixel.A * maskPixel.B + (255 - maskPixel.A) * col.B) / 255);
                        imageBits.SetPixel(x, y, newColor);
                    }
                }
            }
        }

        #endregion

        /**********************************************************
         * Mouse Handling Routines
         **********************************************************/
        #region Mouse Handling Routines

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // Base handling runs first; everything below needs a primary StateVariable and the
            // left button.
            base.OnMouseDown(e);

            StateVariable sv = GetPrimarySV();

            if (sv != null && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (!dragDropActive)
                {
                    // Uses the current cursor position rather than the event point for the arrow
                    // box test.
                    Point p = this.PointToClient(System.Windows.Forms.Cursor.Position);
                    // check for mouse over GPV area first

                    if (IsWriteable)
                    {
                        // A click on the arrow box opens the modal multi-parameter editor instead
                        // of starting a drag; the wait cursor covers its generation only, and the
                        // method returns without snapshotting.
                        if (IsPointOnMV(p))
                        {
                            System.Windows.Forms.Cursor origCursor = System.Windows.Forms.Cursor.Current;
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                            PopupMVSliders p1 = new PopupMVSliders();
                            if (Parent is TeltaNexFormBase parentForm)
                            {
                                p1.ConvertToCustomHandler = parentForm.ConvertToCustomHandler;
                            }
                            p1.StateVariableItems = this.StateVariableItems;
                            p1.CallingControl = this;
                            p1.ControlPreferrence = PreferredControl.FADER;
                            p1.Generate();
                            System.Windows.Forms.Cursor.Current = origCursor;
                            p1.ShowDialog();
                            p1.Dispose();
                            // Cleared because the mouse may have left the box while the dialog was
                            // open.
                            m_overMV = false;
                            InvalidateEx();

                            return;
                        }

                        // The down point and snapshot must be taken before any delta processing,
                        // since both drag and nudge measure from them.
                        m_downPt.X = e.X;
                        m_downPt.Y = e.Y;

                        RemeberStartParams();

                        // check for mouse over slider cap
                        if (IsPointOnSlider(new Point(e.X, e.Y)))
                        {
                            // With more than eight parameters a timer applies drag moves at its
                            // interval instead of every mouse move; it is created once and reused.
                            m_bControlling = true;
                            if (this._StateVariableItems.Count > this.m_slowThresholdCount)
                            {
                                if (this.m_sliderTimer == null)
                                {
                                    this.m_sliderTimer = new System.Windows.Forms.Timer();
                                    this.m_sliderTimer.Interval = this.m_sliderCounterInterval;
                                    this.m_sliderTimer.Tick += new EventHandler(this.SliderMoveCallback);
                                }

                                if (this.m_sliderTimer != null)
                                {
                                    this.m_newSliderValue = false;
                                    this.m_sliderTimer.Start();
                                }
                            }

                            // When popup values are enabled one popup is created on first use and
                            // moved and refreshed on later presses.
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
                            }

                            if (m_Orientation == SliderOrientation.Vertical)
                            {
                                this.Cursor = System.Windows.Forms.Cursors.SizeNS;
                            }
                            else
                            {
                                this.Cursor = System.Windows.Forms.Cursors.SizeWE;
                            }
                        }
                        else if (m_BumpUpRect.Contains(e.X, e.Y))
                        {
                            // Marks the button pressed (drawn with its pressed image) and starts
                            // the initial delay timer; the step itself is applied on release in
                            // OnMouseUp.
                            m_BumpUpDown = true;
                            InitializeBumpTimers();
                            m_BumpDelay.Start();
                        }
                        else if (m_BumpDnRect.Contains(e.X, e.Y))
                        {
                            m_BumpDnDown = true;
                            InitializeBumpTimers();
                            m_BumpDelay.Start();
                        }
                    }
                }
            }
            InvalidateEx();
        }


        private void RemeberStartParams()
        {
            StateVariable sv = GetPrimarySV();
            if (sv == null)
            {
                return;
            }

            m_downPosition = m_ThumbPosition + m_ThumbOffset;
            double downTY = RelativePosToUnitPos(m_downPosition);
            m_downValue = sv.UnitPosToUnitVal(downTY);

            for (int i = 0, n = this._StateVariableItems.Count; i < n; ++i)
            {
                StateVariableItem item = (StateVariableItem)this._StateVariableItems[i];
                SVAdjunct adj = (SVAdjunct)item.Tag;

                if (item.SV != null && adj != null)
                {
                    adj.downUnitValue = adj.excurseUnitValue;
                    adj.downPosition = adj.excursePosition;
                }
            }
        }

        private bool IsPointOnSlider(Point pt)
        {
            if (m_FaderCapImage != null)
            {
                var rc = m_sliderRect;
                bool bRet = rc.Contains(pt);

                if (this.m_ExtendSensitivity == FaderHotSpot.EntireSlider)
                {
                    if (m_Orientation == SliderOrientation.Vertical)
                    {
                        int capWidth = m_FaderCapSize.Width == 0 ? m_FaderCapImage.Width : m_FaderCapSize.Width;

                        rc = new Rectangle(ChannelEndPt.X - capWidth / 2, ChannelEndPt.Y, capWidth, ChanLen);
                    }
                    else
                    {
                        int capHeight = m_FaderCapSize.Height == 0 ? m_FaderCapImage.Height : m_FaderCapSize.Height;

                        rc = new Rectangle(ChannelStartPt.X, ChannelStartPt.Y - capHeight / 2, ChanLen, capHeight);
                    }

                    bRet |= rc.Contains(pt);
                }

                return bRet;
            }

            return false;
        }
        private bool IsPointOnMV(Point pt)
        {
            return m_mvdRect.Contains(pt);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // The value popup fades out only if a drag was in progress.
            if (m_bControlling && m_popupValue != null)
            {
                m_popupValue.FadeOut();
            }

            // Nothing below runs without a primary item, including clearing the controlling flag.
            StateVariableItem svi = GetPrimarySVItem();

            if (svi != null)
            {

                this.Capture = false;
                m_bControlling = false;
                this.Cursor = System.Windows.Forms.Cursors.Default;

                // Stopping the timer drops any pending move that it had not applied yet.
                if (m_sliderTimer != null)
                {
                    m_sliderTimer.Stop();
                }

                if (m_BumpUpDown)
                {
                    m_BumpDelay.Stop();
                    m_BumpRepeat.Stop();
                }
                if (m_BumpDnDown)
                {
                    m_BumpDelay.Stop();
                    m_BumpRepeat.Stop();
                }

                // Releasing inside the up button applies one step. Position mode treats
                // m_Increment as a percentage of travel: 1 becomes 0.01.
                if (m_BumpUpDown)
                {
                    m_BumpUpDown = false;
                    if (m_BumpUpRect.Contains(e.X, e.Y))
                    {
                        if (m_InterfaceType == BumpInterface.Position)
                        {
                            ProcessSliderDeltaPosition(m_Increment / 100.0);
                        }
                        else if (m_InterfaceType == BumpInterface.Value)
                        {
                            if (svi.SV != null && svi.Tag != null)
                            {
                                SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                                // Value mode: the target is the primary's current value plus the
                                // increment, and the delta is taken from its snapshot value, so
                                // all items move by the same amount from their snapshots.
                                double newSetting = svi.SV.UnitValue + m_Increment;

                                double deltaVal = newSetting - svAdj.downUnitValue;

                                ProcessSliderDeltaValue(deltaVal);
                            }
                        }
                        else if (m_InterfaceType == BumpInterface.Bump)
                        {
                            if (svi.SV != null && svi.Tag != null)
                            {

                                SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                                // Bump mode lets the StateVariable convert a step count into a
                                // target value.
                                double newSetting = svi.SV.UnitBumpToUnitValue(m_Increment);

                                double deltaVal = newSetting - svAdj.downUnitValue;

                                ProcessSliderDeltaValue(deltaVal);
                            }
                        }

                        TempDisplayPopupValue();
                    }
                }
                if (m_BumpDnDown)
                {
                    m_BumpDnDown = false;
                    // The down button mirrors the up one with a negated increment; its value popup
                    // is shown after any release, inside or not.
                    if (m_BumpDnRect.Contains(e.X, e.Y))
                    {
                        if (m_InterfaceType == BumpInterface.Position)
                        {
                            ProcessSliderDeltaPosition(-m_Increment / 100.0);
                        }
                        else if (m_InterfaceType == BumpInterface.Value)
                        {
                            if (svi.SV != null && svi.Tag != null)
                            {
                                SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                                double newSetting = svi.SV.UnitValue - m_Increment;

                                double deltaVal = newSetting - svAdj.downUnitValue;

                                ProcessSliderDeltaValue(deltaVal);
                            }
                        }
                        else if (m_InterfaceType == BumpInterface.Bump)
                        {
                            if (svi.SV != null && svi.Tag != null)
                            {

                                SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                                double newSetting = svi.SV.UnitBumpToUnitValue(-m_Increment);

                                double deltaVal = newSetting - svAdj.downUnitValue;

                                ProcessSliderDeltaValue(deltaVal);
                            }
                        }
                    }

                    TempDisplayPopupValue();
                }
                InvalidateEx();
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // Without a drag, only the hover cursor and tint are updated, and only when there are
            // parameters.
            if (!m_bControlling)
            {
                Point pt = new Point(e.X, e.Y);
                if (this._StateVariableItems.Count != 0)
                {
                    if (IsPointOnSlider(pt) || IsPointOnMV(pt))
                    {
                        this.Cursor = System.Windows.Forms.Cursors.Hand;
                    }
                    else
                    {
                        this.Cursor = System.Windows.Forms.Cursors.Arrow;
                    }

                    // Only Highlight if over sv not bump

                    bool bSaveMV = m_overMV;
                    // A repaint is requested only when the hover state actually changes.
                    if (IsPointOnMV(pt))
                    {
                        m_overMV = true;
                    }
                    else
                    {
                        m_overMV = false;
                    }

                    if (bSaveMV != m_overMV)
                    {
                        InvalidateEx();
                    }
                }
            }
            else if (this.Orientation != TELTANEX.VALRIBEX.Controls.SliderOrientation.Horizontal)
            {
                // Horizontal drags are ignored. The Y is only recorded; up to eight parameters
                // apply it at once, more wait for the timer.
                this.m_lastY = e.Y;
                this.m_newSliderValue = true;
                if (this._StateVariableItems.Count <= this.m_slowThresholdCount)
                {
                    SliderMoveCallback(null, null);
                }
            }

            base.OnMouseMove(e);
        }

        private void SliderMoveCallback(object sender, EventArgs e)
        {
            // A timer tick with no new mouse Y does nothing.
            if (!m_newSliderValue)
            {
                return;
            }

            m_newSliderValue = false;
            SVAdjunct adj;
            StateVariableItem item = this.GetPrimarySVItem();
            StateVariable primarySV = item.SV;
            adj = (SVAdjunct)item.Tag;
            // Screen Y grows downward, so moving up is a positive delta: down at 150, now at 110
            // and ChanLen 160 give 0.25, so a start of 0.5 becomes 0.75.
            int deltaPixels = this.m_downPt.Y - this.m_lastY;
            double deltaRel = (this.ChanLen > 0) ? (((double)deltaPixels) / ((double)this.ChanLen)) : ((double)0);
            double newPos = this.m_downPosition + deltaRel;
            // The new position is clamped to 0..1 before the delta is taken, so a drag past an end
            // stops at that end.
            if (newPos < 0.0)
            {
                newPos = 0.0;
            }
            if (newPos > 1.0)
            {
                newPos = 1.0;
            }
            double deltaPos = newPos - this.m_downPosition;

            this.ProcessSliderDeltaPosition(deltaPos);
        }

        private void ProcessSliderDeltaPosition(double deltaPos)
        {
            // A zero delta returns early and fires nothing.
            if (deltaPos == 0.0)
            {
                return;
            }

            for (int i = 0; i < _StateVariableItems.Count; i++)
            {
                StateVariableItem item = _StateVariableItems[i];
                SVAdjunct adj = (SVAdjunct)item.Tag;

                if (item.SV != null && adj != null)
                {
                    // Each item's excurse position follows its own snapshot plus the same delta;
                    // it is not clamped here.
                    adj.excursePosition = adj.downPosition + deltaPos;
                }
            }

            StateVariable primarySV = GetPrimarySV();
            if (primarySV != null)
            {
                // With an infinite start value no finite value delta exists, so each item is set
                // from its own clamped position converted through the primary's scale.
                if (double.IsInfinity(m_downValue))
                {
                    // Can't do delta-value.  Calc new value for each based on absolute position.
                    for (int i = 0; i < _StateVariableItems.Count; i++)
                    {
                        StateVariableItem item = _StateVariableItems[i];
                        SVAdjunct adj = (SVAdjunct)item.Tag;

                        if (item.SV != null && adj != null)
                        {
                            double excursePosition = adj.excursePosition;

                            if (excursePosition > 1.0)
                            {
                                excursePosition = 1.0;
                            }
                            if (excursePosition < 0)
                            {
                                excursePosition = 0.0;
                            }

                            adj.excurseUnitValue = primarySV.UnitPosToUnitVal(excursePosition);

                            ClampAndFire(item);
                        }
                    }
                }
                else // Calc new value for each based on delta-value.
                {
                    // Otherwise the primary's new position becomes a value delta from m_downValue
                    // and every item moves by that value: start -10, new -4, items at -20 and -10
                    // become -14 and -4, keeping their spacing.
                    double downPosition = m_downPosition + deltaPos;

                    double downRelPosition = RelativePosToUnitPos(downPosition);

                    if (downRelPosition > 1.0)
                    {
                        downRelPosition = 1.0;
                    }
                    if (downRelPosition < 0.0)
                    {
                        downRelPosition = 0.0;
                    }

                    double downValue = primarySV.UnitPosToUnitVal(downRelPosition);

                    double deltaValue = downValue - m_downValue;

                    ProcessSliderDeltaValue(deltaValue);
                }
            }
        }

        private void ProcessSliderDeltaValue(double deltaValue)
        {
            // A zero delta returns early, so nothing is fired.
            if (deltaValue == 0.0)
            {
                return;
            }

            //For each state variable that is at its max, we should have more room to move negatively.
            //For each state variable that is at its min, we should have more room to move positively.
            //If either of the preceding conditions are true for all state variables then clamping each one individually
            // is the right answer Else if each is already clammped at its max or min it is the wrong answer.  So first
            // determine if we are in one of the two mutually exclusive states. If not, then every thing is good to go.

            int numberAtMax = 0;
            // Counts are taken from the snapshot values; items without a StateVariable or adjunct
            // are not counted but still count toward the total, so with any such item neither
            // all-at-limit case can match.
            int numberAtMin = 0;

            for (int i = 0; i < _StateVariableItems.Count; i++)
            {
                StateVariableItem item = _StateVariableItems[i];
                SVAdjunct adj = (SVAdjunct)item.Tag;

                if (item.SV != null && adj != null)
                {
                    if (adj.downUnitValue >= MaxValue(item))
                    {
                        ++numberAtMax;
                    }
                    if (adj.downUnitValue <= MinValue(item))
                    {
                        ++numberAtMin;
                    }
                }
            }

            // The only refused moves are further up when every item is at its maximum, or further
            // down when every item is at its minimum: three items at max and a delta of +2 fire
            // nothing.
            if (
                (numberAtMax == _StateVariableItems.Count && deltaValue < 0.0) ||
                (numberAtMin == _StateVariableItems.Count && deltaValue > 0.0) ||
                (numberAtMax < _StateVariableItems.Count && numberAtMin < _StateVariableItems.Count)
               )
            {
                for (int i = 0; i < _StateVariableItems.Count; i++)
                {
                    StateVariableItem item = _StateVariableItems[i];
                    SVAdjunct adj = (SVAdjunct)item.Tag;

                    if (item.SV != null && adj != null)
                    {
                        adj.excurseUnitValue = adj.downUnitValue + deltaValue;

                        ClampAndFire(item);
                    }
                }
            }
        }


        protected void ClampAndFire(StateVariableItem svi)
        {
            SVAdjunct svAdj = (SVAdjunct)svi.Tag;
            // Clamps against each item's own limits, then writes the value and fires a change with
            // this control as sender, which StateVariableChanged uses to keep the drag snapshot
            // intact.
            double clampedValue = svAdj.excurseUnitValue;

            double maxValue = MaxValue(svi);
            if (clampedValue > maxValue)
            {
                clampedValue = maxValue;
            }

            double minValue = MinValue(svi);
            if (clampedValue < minValue)
            {
                clampedValue = minValue;
            }

            svi.SV.UnitValue = clampedValue;
            svi.SV.FireChangeNotification(this, eSvChangeType.VALUE_CHANGE);
        }

        private double MaxValue(StateVariableItem svi)
        {
            SVAdjunct svAdj = (SVAdjunct)svi.Tag;

            // A per-item maximum applies only when tighter than the control's: with a control
            // maximum of 10, a limit of 6 gives 6 while 12 gives 10. Limits are parsed in the
            // control's units.
            if (!string.IsNullOrEmpty(svAdj.maxStr))
            {
                double v = svi.SV.UnitStringToUnitValueAttributed(svAdj.maxStr, this.SVUnits);
                if (v < m_MaxVal)
                {
                    return v;
                }
            }

            return m_MaxVal;
        }

        private double MinValue(StateVariableItem svi)
        {
            SVAdjunct svAdj = (SVAdjunct)svi.Tag;

            // Mirrors MaxValue: a per-item minimum applies only when above the control's minimum.
            if (!string.IsNullOrEmpty(svAdj.minStr))
            {
                double v = svi.SV.UnitStringToUnitValueAttributed(svAdj.minStr, SVUnits);
                if (v > m_MinVal)
                {
                    return v;
                }
            }

            return m_MinVal;
        }


        protected override void BumpRepeat(object o, System.EventArgs e)
        {
            // Resets the start position from the cap but does not re-snapshot the items, so value
            // deltas are still measured from the snapshot taken when the button was pressed.
            m_downPosition = m_ThumbPosition + m_ThumbOffset;

            double deltaPos = 0.0;

            if (m_BumpUpDown == true)
            {
                deltaPos = m_Increment;
            }
            else if (m_BumpDnDown == true)
            {
                deltaPos = -m_Increment;
            }

            // One step in the held direction, converted in the same three modes as a single click
            // in OnMouseUp.
            if (m_InterfaceType == BumpInterface.Position)
            {
                ProcessSliderDeltaPosition(deltaPos / 100.0);
            }
            else if (m_InterfaceType == BumpInterface.Value)
            {
                StateVariableItem svi = GetPrimarySVItem();

                if (svi != null && svi.SV != null && svi.Tag != null)
                {
                    SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                    double newSetting = svi.SV.UnitValue + deltaPos;

                    double deltaVal = newSetting - svAdj.downUnitValue;

                    ProcessSliderDeltaValue(deltaVal);
                }
            }
            else if (m_InterfaceType == BumpInterface.Bump)
            {
                StateVariableItem svi = GetPrimarySVItem();

                if (svi != null && svi.SV != null && svi.Tag != null)
                {
                    SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                    double newSetting = svi.SV.UnitBumpToUnitValue(deltaPos);

                    double deltaVal = newSetting - svAdj.downUnitValue;

                    ProcessSliderDeltaValue(deltaVal);
                }
            }

            TempDisplayPopupValue();
        }

        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            // Does nothing on read-only controls; each wheel event takes a fresh snapshot first.
            if (IsWriteable)
            {

                RemeberStartParams();

                // One standard notch of 120 is one increment: increment 0.5 and delta -240 give
                // -1.0. Non-position modes, including Bump, apply it as a raw value delta.
                double delta = m_Increment * e.Delta / 120.0;

                if (delta != 0.0)
                {

                    if (m_InterfaceType == BumpInterface.Position)
                    {
                        ProcessSliderDeltaPosition(delta / 100.0);
                    }
                    else
                    {
                        ProcessSliderDeltaValue(delta);
                    }
                }
            }
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Read-only controls return false without calling the base, so no dialog key is
            // processed for them.
            if (!IsWriteable)
            {
                return false;
            }

            // The snapshot is taken for every key, including ones that are then passed on.
            RemeberStartParams();

            double delta = 0.0;

            // Up and Right increase, Down and Left decrease; handled keys return true so the base
            // does not also use them for navigation.
            if (keyData == System.Windows.Forms.Keys.Up || keyData == System.Windows.Forms.Keys.Right)
            {
                delta = m_Increment;
            }
            else if (keyData == System.Windows.Forms.Keys.Down || keyData == System.Windows.Forms.Keys.Left)
            {
                delta = -m_Increment;
            }

            if (delta != 0.0)
            {
                if (m_InterfaceType == BumpInterface.Position)
                {
                    ProcessSliderDeltaPosition(delta / 100.0);
                }
                else
                {
                    ProcessSliderDeltaValue(delta);
                }
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        #endregion

        // ----------------------------------------------------------------------------------------
        // Storage and Control Event Processing Methods
        // ----------------------------------------------------------------------------------------

        public override void SetSVValue(string sVal)
        {
            // After the base sets the value, every adjunct is reset to its item's current position
            // and value so later deltas start from there.
            base.SetSVValue(sVal);

            foreach (StateVariableItem svi in this._StateVariableItems)
            {
                SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                if (svi.SV != null && svAdj != null)
                {
                    // Calc position during resolution of true svptr's;
                    double upos = svi.SV.UnitPosition;
                    // Normalizes into the control's position range: 0.2..0.8 maps 0.35 to 0.25. A
                    // zero or negative range stores m_MinPos itself.
                    double tRange = m_MaxPos - m_MinPos;
                    double tPos = tRange > 0.0 ? (upos - m_MinPos) / tRange : m_MinPos;
                    svAdj.pos = tPos;
                    svAdj.excursePosition = tPos;
                    svAdj.downPosition = tPos;
                    svAdj.excurseUnitValue = svi.UnitValue;
                    svAdj.downUnitValue = svAdj.excurseUnitValue;
                }
            }
        }

        protected override void ResetParamsAdjunct(StateVariableItem svi)
        {
            // The cap is placed at the given item's own position with no overflow, and its value
            // becomes the start value for deltas.
            m_downPosition = svi.SV.UnitPosition;
            m_ThumbPosition = m_downPosition;
            m_ThumbOffset = 0.0;
            m_downValue = svi.SV.UnitValue;

            // The adjunct, if present, is reset to the same current position and value.
            if (svi.Tag != null)
            {
                SVAdjunct svAdj = (SVAdjunct)svi.Tag;
                svAdj.excursePosition = svi.SV.UnitPosition;
                svAdj.downPosition = svAdj.excursePosition;
                svAdj.excurseUnitValue = svi.SV.UnitValue;
                svAdj.downUnitValue = svAdj.excurseUnitValue;
            }
        }

        public override StateVariableItem GetPrimarySVItem()
        {
            // Null for an empty list or an index past its end.
            if (this._StateVariableItems.Count != 0 && m_primaryShadowIndex < this._StateVariableItems.Count)
            {
                return (StateVariableItem)this._StateVariableItems[m_primaryShadowIndex];
            }

            return null;
        }

        public override StateVariable GetPrimarySV()
        {
            if (this._StateVariableItems.Count != 0 && m_primaryShadowIndex < this._StateVariableItems.Count)
            {
                StateVariableItem svi = (StateVariableItem)this._StateVariableItems[m_primaryShadowIndex];

                return svi.SV;
            }

            return null;
        }
        public override void Attached()
        {
            // Skipped during initialization; Attached is expected to run again once it ends.
            if (_inInitialization)
            {
                return;
            }
            base.Attached();

            if (_StateVariableItems.Count > 0)
            {
                // here the SVAdjunct items are created to hold rubber band information
                for (int i = 0; i < _StateVariableItems.Count; i++)
                {
                    // Only items with a resolved StateVariable get an adjunct; items that already
                    // have one keep its color and limits.
                    StateVariableItem svi = (StateVariableItem)_StateVariableItems[i];

                    StateVariable sv = svi.SV;

                    if (sv != null)
                    {
                        if (svi.Tag == null)
                        {
                            SVAdjunct adj = new SVAdjunct();

                            svi.Tag = adj;

                            // A new adjunct whose color is Transparent takes the palette color for
                            // its index.
                            if (adj.col == Color.Transparent)
                            {
                                adj.col = GetArrowColor(i);
                            }

                            // Default limits are the StateVariable's values at positions 0 and 1,
                            // formatted as unit strings.
                            adj.minStr = sv.UnitValueToUnitString(sv.UnitPosToUnitVal(0.0));
                            adj.maxStr = sv.UnitValueToUnitString(sv.UnitPosToUnitVal(1.0));
                        }

                        // At runtime each adjunct's position and snapshot are initialized from the
                        // live value, then the cap and band are recomputed.
                        if (!this.DesignMode)
                        {
                            SVAdjunct adj = (SVAdjunct)svi.Tag;
                            double upos = sv.UnitValToPos(sv.UnitValue);
                            double tRange = m_MaxPos - m_MinPos;
                            double tPos = tRange > 0.0 ? (upos - m_MinPos) / tRange : m_MinPos;
                            adj.pos = tPos;
                            adj.excursePosition = tPos;
                            adj.downPosition = tPos;
                            adj.excurseUnitValue = sv.UnitValue;
                            adj.downUnitValue = adj.excurseUnitValue;
                        }
                    }
                }
            }
            if (!this.DesignMode)
            {
                UpdateThumbPosition();
            }
            InvalidateEx();
        }

        public override void StateVariableChanged(object sender, TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            if (!this.DesignMode && _StateVariableItems.Count > 0)

            {
                // GetPrimarySVItem returns null when m_primaryShadowIndex is out of range.
                StateVariableItem primarySVItem = GetPrimarySVItem();
                // Positions of all items are computed on the primary's scale, so a missing primary
                // skips the update.
                StateVariable primarySV = primarySVItem?.SV;

                if (primarySV != null)
                {
                    foreach (StateVariableItem svi in _StateVariableItems)
                    {
                        if (svi.OBJ == obj && svi.svID == svid)
                        {
                            // While this control is dragging, changes from other senders go
                            // straight to the base and the method returns, leaving snapshots and
                            // the cap as they are.
                            if (m_bControlling && sender != this)
                            {
                                base.StateVariableChanged(sender, obj, svid);
                                return;
                            }

                            SVAdjunct svAdj = (SVAdjunct)svi.Tag;
                            if (svAdj != null && svi.SV != null)
                            {

                                // Calc position during resolution of true svptr's;
                                double upos = primarySV.UnitValToPos(svi.SV.UnitValue);
                                // Normalized exactly as in SetSVValue.
                                double tRange = m_MaxPos - m_MinPos;
                                double tPos = tRange > 0.0 ? (upos - m_MinPos) / tRange : m_MinPos;
                                svAdj.pos = tPos;

                                // Changes fired by this control only update the drawn position;
                                // the snapshot is kept so the drag continues from where it began.
                                if (sender != this)
                                {
                                    svAdj.excursePosition = tPos;
                                    svAdj.downPosition = tPos;
                                    svAdj.excurseUnitValue = svi.SV.UnitValue;
                                    svAdj.downUnitValue = svAdj.excurseUnitValue;
                                }
                            }
                        }
                    }
                    // The cap and band are recomputed lazily at the next paint.
                    m_thumbNeedsUpdate = true;
                    InvalidateEx();
                }
            }
            base.StateVariableChanged(sender, obj, svid);
        }


        public override void ObjectChanged(object sender, TELTANEX.VALRIBEX.Storage.Object obj, ulong type)
        {
            base.ObjectChanged(sender, obj, type);
            if (!DesignMode)
            {
                // Only these three object-change codes refresh the current value and position of
                // items on that object; snapshots and drawn positions are left alone.
                if (type == 702 || type == 701 || type == 700)
                {
                    foreach (StateVariableItem svi in _StateVariableItems)
                    {
                        if (svi.OBJ == obj && svi.SV != null && svi.Tag != null)
                        {
                            SVAdjunct svAdj = (SVAdjunct)svi.Tag;
                            svAdj.excurseUnitValue = svi.SV.UnitValue;
                            svAdj.excursePosition = svi.SV.UnitPosition;
                        }
                    }
                }
            }
        }

        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            if (!this.DesignMode && _StateVariableItems.Count > 0)
            {
                // Like StateVariableChanged but without a sender, so any drag in progress suspends
                // updates for a matching item.
                StateVariableItem primarySVItem = GetPrimarySVItem();
                StateVariable primarySV = primarySVItem?.SV;
                bool updatedSvAdj = false;

                if (primarySV != null)
                {
                    foreach (StateVariableItem svi in _StateVariableItems)
                    {
                        if (svi.OBJ == obj && svi.svID == svid)
                        {
                            if (m_bControlling)
                            {
                                base.StateVariableValueChanged(obj, svid);
                                return;
                            }

                            SVAdjunct svAdj = (SVAdjunct)svi.Tag;
                            if (svAdj != null && svi.SV != null)
                            {
                                // Calc position during resolution of true svptr's;
                                double upos = primarySV.UnitValToPos(svi.SV.UnitValue);
                                double tRange = m_MaxPos - m_MinPos;
                                double tPos = tRange > 0.0 ? (upos - m_MinPos) / tRange : m_MinPos;

                                // An adjunct is reset only when its position actually moved, and a
                                // repaint is requested only if at least one did.
                                if (svAdj.pos != tPos)
                                {
                                    svAdj.pos = tPos;
                                    svAdj.excursePosition = tPos;
                                    svAdj.downPosition = tPos;
                                    svAdj.excurseUnitValue = svi.SV.UnitValue;
                                    svAdj.downUnitValue = svAdj.excurseUnitValue;

                                    m_thumbNeedsUpdate = true;
                                    updatedSvAdj = true;
                                }
                            }
                        }
                    }

                    if (updatedSvAdj)
                    {
                        InvalidateEx();
                    }
                }
            }
            base.StateVariableValueChanged(obj, svid);
        }

        protected override void ValueUnitChanged()
        {
            // Converts each item's stored limit strings into the new unit format, so MaxValue and
            // MinValue parse them in the same units as the control.
            base.ValueUnitChanged();

            if (this._StateVariableItems == null)
            {
                return;
            }

            foreach (StateVariableItem svi in this._StateVariableItems)
            {
                if (svi.SV != null && svi.Tag != null)
                {
                    SVAdjunct svAdj = (SVAdjunct)svi.Tag;

                    eSvUnits svUnits = GetSVUnits(svi.SV);
                    svAdj.maxStr = svi.SV.ConvertUnitStringTo(svAdj.maxStr, svUnits, this.Format);
                    svAdj.minStr = svi.SV.ConvertUnitStringTo(svAdj.minStr, svUnits, this.Format);
                }
            }


        }

        protected void UpdateThumbPosition()
        {
            // Skipped during initialization, leaving the cap and band unchanged.
            if (_inInitialization)
            {
                return;
            }

            // Convert real value to phantom position
            switch (m_InMode)
            {
                // Averages positions of items with a StateVariable and adjunct; with none the
                // average is 0. Overflow is kept: an average of 1.2 gives a cap at 1.0 and an
                // offset of 0.2.
                case InboundMode.Average:
                    double newPos = 0.0;

                    if (_StateVariableItems.Count != 0)
                    {
                        int count = 0;
                        foreach (StateVariableItem svi in _StateVariableItems)
                        {
                            if (svi != null && svi.SV != null)
                            {
                                SVAdjunct adj = (SVAdjunct)svi.Tag;
                                if (adj != null)
                                {
                                    newPos += adj.pos;
                                    ++count;
                                }
                            }
                        }
                        if (count > 0)
                        {
                            newPos /= count;
                        }
                    }
                    if (newPos > 1.0)
                    {
                        m_ThumbPosition = 1.0;
                        m_ThumbOffset = newPos - m_ThumbPosition;
                    }
                    else
                    {
                        if (newPos < 0.0)
                        {
                            m_ThumbPosition = 0;
                            m_ThumbOffset = newPos - m_ThumbPosition;
                        }
                        else
                        {
                            m_ThumbPosition = newPos;
                            m_ThumbOffset = 0.0;
                        }
                    }
                    break;

                case InboundMode.Primary:
                    // Primary mode only moves the cap, leaving the offset as it was; an
                    // out-of-range index or missing adjunct leaves the cap where it was.
                    if (this._StateVariableItems.Count > m_primaryShadowIndex)
                    {
                        StateVariableItem svi = (StateVariableItem)this._StateVariableItems[m_primaryShadowIndex];
                        if (svi != null && svi.SV != null)
                        {
                            SVAdjunct adj = (SVAdjunct)svi.Tag;
                            if (adj != null)
                            {
                                m_ThumbPosition = adj.pos;
                            }
                        }
                    }
                    break;
            }

            // calc upper and lower limits
            m_UpperPosition = 0.0f;
            // Starts inverted so the loop finds the extremes: positions 0.2 and 0.7 give upper 0.7
            // and lower 0.2. With no adjuncts upper stays 0 and lower 1.
            m_LowerPosition = 1.0f;

            foreach (StateVariableItem svi in this._StateVariableItems)
            {
                // Items without an adjunct are skipped, as in the averaging loop above.
                SVAdjunct adj = (SVAdjunct)svi.Tag;
                if (adj == null)
                {
                    continue;
                }

                m_UpperPosition = Math.Max(m_UpperPosition, adj.pos);
                m_LowerPosition = Math.Min(m_LowerPosition, adj.pos);
            }

            // Both are clamped to 0..1 so DrawFast never draws the band off the channel.
            if (m_UpperPosition > 1)
            {
                m_UpperPosition = 1;
            }
            if (m_UpperPosition < 0)
            {
                m_UpperPosition = 0;
            }
            if (m_LowerPosition > 1)
            {
                m_LowerPosition = 1;
            }
            if (m_LowerPosition < 0)
            {
                m_LowerPosition = 0;
            }
        }

        #region Property Hiding
        public override System.Collections.ArrayList HiddenProperties
        {
            get
            {
                // Extends the base list with the names the property grid should not show for this
                // control.
                System.Collections.ArrayList hiddenPropertyNames = base.HiddenProperties;
                hiddenPropertyNames.Add("AccessibleDescription");
                hiddenPropertyNames.Add("AccessibleName");
                hiddenPropertyNames.Add("AccessibleRole");
                hiddenPropertyNames.Add("RightToLeft");
                hiddenPropertyNames.Add("ForeColor");
                hiddenPropertyNames.Add("AllowDrop");
                hiddenPropertyNames.Add("ContextMenu");
                hiddenPropertyNames.Add("Enabled");
                hiddenPropertyNames.Add("ImeMode");
                hiddenPropertyNames.Add("Locked");
                hiddenPropertyNames.Add("CausesValidation");
                hiddenPropertyNames.Add("Modifiers");
                hiddenPropertyNames.Add("AutoScroll");
                hiddenPropertyNames.Add("AutoScrollMargin");
                hiddenPropertyNames.Add("AutoScrollMinSize");
                hiddenPropertyNames.Add("Run");
                hiddenPropertyNames.Add("Span");
                hiddenPropertyNames.Add("ChannelStyle");
                hiddenPropertyNames.Add("Visible");
                hiddenPropertyNames.Add("Cursor");
                hiddenPropertyNames.Add("Visible");
                hiddenPropertyNames.Add("DynamicProperties");
                hiddenPropertyNames.Add("Tag");
                hiddenPropertyNames.Add("DataBindings");
                hiddenPropertyNames.Add("Anchor");
                hiddenPropertyNames.Add("Dock");
                hiddenPropertyNames.Add("DockPadding");
                hiddenPropertyNames.Add("ValueUnit");

                hiddenPropertyNames.Add("FaderImage");
                hiddenPropertyNames.Add("BackgroundImage");

                hiddenPropertyNames.Add("StateVariableItems");
                hiddenPropertyNames.Add("ThisSVObject");
                hiddenPropertyNames.Add("EleStateVariableItems");
                return hiddenPropertyNames;
            }
        }

        public override System.Collections.ArrayList FactoryHiddenProperties
        {
            get
            {
                // Extends the base list hidden in factory mode, including the address property.
                System.Collections.ArrayList hiddenPropertyNames = base.FactoryHiddenProperties;

                hiddenPropertyNames.Add("FaderImageInfo");
                hiddenPropertyNames.Add("BackgroundImageInfo");

                hiddenPropertyNames.Add("StateVariableItems");
                hiddenPropertyNames.Add("ThisSVObject");
                hiddenPropertyNames.Add("ThisMVSlider");

                return hiddenPropertyNames;
            }
        }

        #endregion
        public override void SerializeSVITag(StateVariableItem item, XmlTextWriter w)
        {

            // Writes only color and limit strings; positions and snapshots are not saved and are
            // rebuilt by Attached and the change handlers.
            SVAdjunct svAdj = (SVAdjunct)item.Tag;
            w.WriteStartElement("SVAdjunct");
            w.WriteAttributeString("color", Safe.FromColor(svAdj.col));
            w.WriteAttributeString("max", svAdj.maxStr);
            w.WriteAttributeString("min", svAdj.minStr);
            w.WriteEndElement();
        }

        /// <summary>
        /// WriteProperties -
        /// Writes the properties to a Hashtable.
        /// </summary>
        public override void WriteProperties(System.Collections.Hashtable h)
        {
            // Base properties first; every key below is added once per call.
            base.WriteProperties(h);

            // An image with no handle is first registered as a file resource, which replaces
            // m_FaderCapInfo so the handle can be saved.
            if (m_FaderCapInfo.Handle != -1)
            {
                h.Add("FaderHandle", m_FaderCapInfo.Handle.ToString());
            }
            else if (m_FaderCapImage != null)
            {
                m_FaderCapInfo = ImageLibrarian.Instance.LookupResource(m_FaderCapImage, ResType.FILE);
                h.Add("FaderHandle", m_FaderCapInfo.Handle.ToString());
            }
            
            // Saves the stored cap size, which may be empty, meaning use the image size.
            h.Add("CapSize", Safe.FromSize(m_FaderCapSize));
            h.Add("DisplayWidth", m_DisplayWidth.ToString());
            h.Add("KnobRunOffset", m_sliderRunBias.ToString());
            h.Add("KnobSpanOffset", m_sliderSpanBias.ToString());
            h.Add("ExtendSensitivity", m_ExtendSensitivity.ToString());
            h.Add("HighlightColor", Safe.FromColor(m_highlightColor));
            h.Add("InsideMargin", m_insideMargin.ToString());
            h.Add("ArrowDir", m_arrowDir.ToString());
            h.Add("MaxArrows", m_maxArrows.ToString());
            h.Add("LabelMargin", m_insideLabelMargin.ToString());

            h.Add("ChannelColor", Safe.FromColor(m_channelColor));
            h.Add("ChannelStyle", m_channelStyle.ToString());
            h.Add("ChannelWidth", m_channelWidth.ToString());
            h.Add("ChannelStart", m_ChannelStart.ToString());
            h.Add("ChannelEnd", m_ChannelEnd.ToString());
            h.Add("ChannelCenter", m_ChannelCenter.ToString());
            h.Add("TickLocation", m_tickLocation.ToString());
            h.Add("TickFormat", m_tickFormat);
            h.Add("LabelsInside", m_labelsInside.ToString());
            h.Add("Orientation", m_Orientation.ToString());
                      
            h.Add("Version", Version.ToString());
        }

        public override void DeserializeSVITag(StateVariableItem item, XmlTextReader r, string tag)
        {
            // Rebuilds the adjunct from the XML; missing limits become empty strings, so the
            // control limits apply, and a missing color keeps the new adjunct's default.
            if (tag == "SVAdjunct")
            {
                SVAdjunct svAdj = new SVAdjunct();

                svAdj.col = Safe.ToColor(r.GetAttribute("color"), svAdj.col);
                svAdj.maxStr = Safe.ToString(r.GetAttribute("max"), "");
                svAdj.minStr = Safe.ToString(r.GetAttribute("min"), "");

                item.Tag = svAdj;


            }
            else
            {
                base.DeserializeSVITag(item, r, tag);
            }
        }

        public override void ReadProperties(System.Collections.Hashtable h)
        {
            // Orientation is read first because SetFaderCapImage below uses it to decide flipping.
            base.ReadProperties(h);

            m_Orientation = (SliderOrientation)Safe.ToEnum(typeof(SliderOrientation), h["Orientation"], m_Orientation);

            if (h["FaderHandle"] != null)
            {
                // Saved handles may be forwarded to new ones; an unknown handle leaves an empty
                // info instead of null.
                int newHandle = ImageLibrarian.Instance.GetForwardingHandle(Safe.ToInt(h["FaderHandle"], -1));
                m_FaderCapInfo = ImageLibrarian.Instance.LookupResource(newHandle);
                if (m_FaderCapInfo != null)
                {
                    SetFaderCapImage();
                }
                else
                {
                    m_FaderCapInfo = new ImageInfoItem();
                }
            }
            // Read after SetFaderCapImage so a saved cap size overrides the image size it set.
            m_FaderCapSize = Safe.ToSize(h["CapSize"], m_FaderCapSize);
            m_DisplayWidth = Safe.ToInt(h["DisplayWidth"], m_DisplayWidth);
            m_sliderRunBias = Safe.ToInt(h["KnobRunOffset"], m_sliderRunBias);
            m_sliderSpanBias = Safe.ToInt(h["KnobSpanOffset"], m_sliderSpanBias);
            m_ExtendSensitivity = (FaderHotSpot)Safe.ToEnum(typeof(FaderHotSpot), h["ExtendSensitivity"], m_ExtendSensitivity);
            // Interface type and increment are read only when present, otherwise the current
            // values stay.
            if (h["SliderInterface"] != null)
            {
                m_InterfaceType = (BumpInterface)Safe.ToEnum(typeof(BumpInterface), h["SliderInterface"], m_InterfaceType);
            }
            if (h["Increment"] != null)
            {
                m_Increment = Safe.ToDouble(h["Increment"], m_Increment);
            }
            m_highlightColor = Safe.ToColor(h["HighlightColor"], m_highlightColor);
            m_channelStyle = (channelStyle)Safe.ToEnum(typeof(channelStyle), h["ChannelStyle"], m_channelStyle);
            // Width is read before ChannelColor, whose setter rebuilds the pen from both.
            m_channelWidth = Safe.ToFloat(h["ChannelWidth"], m_channelWidth);
            this.ChannelColor = Safe.ToColor(h["ChannelColor"], ChannelColor);
            // Channel fractions are assigned directly, bypassing the setters' range and ordering
            // checks.
            m_ChannelStart = Safe.ToFloat(h["ChannelStart"], m_ChannelStart);
            m_ChannelEnd = Safe.ToFloat(h["ChannelEnd"], m_ChannelEnd);
            m_ChannelCenter = Safe.ToFloat(h["ChannelCenter"], m_ChannelCenter);
            ParseTickLoc(h["TickLocation"]);
            m_tickFormat = Safe.ToString(h["TickFormat"], m_tickFormat);
            m_labelsInside = Safe.ToBool(h["LabelsInside"], m_labelsInside);
            // Parsed as a float and truncated to whole pixels.
            m_insideMargin = (int)Safe.ToFloat(h["InsideMargin"], m_insideMargin);
            m_insideLabelMargin = Safe.ToFloat(h["LabelMargin"], m_insideLabelMargin);
            m_arrowDir = (MVSArrowDir)Safe.ToEnum(typeof(MVSArrowDir), h["ArrowDir"], m_arrowDir);
            m_maxArrows = Safe.ToInt(h["MaxArrows"], m_maxArrows);
        }

        private void ParseTickLoc(object val)
        {
            string s = val as string;
            // Empty or unknown text keeps the current location; the horizontal names map to the
            // vertical sides, TopSide to LeftSide and BottomSides to RightSide.
            if (!string.IsNullOrEmpty(s))
            {
                switch (s)
                {
                    case "BothSides":
                        this.m_tickLocation = TickLocV.BothSides;
                        break;
                    case "LeftSide":
                        this.m_tickLocation = TickLocV.LeftSide;
                        break;
                    case "RightSide":
                        this.m_tickLocation = TickLocV.RightSide;
                        break;
                    case "TopSide":
                        this.m_tickLocation = TickLocV.LeftSide;
                        break;
                    case "BottomSides":
                        this.m_tickLocation = TickLocV.RightSide;
                        break;
                    default:
                        break;
                }
            }
        }

        public override void MarkImages()
        {
            base.MarkImages();

            // An image with no handle is registered first so it can be marked like the others.
            if (m_FaderCapImage != null && m_FaderCapInfo.Handle == -1)
            {
                m_FaderCapInfo = ImageLibrarian.Instance.LookupResource(m_FaderCapImage, ResType.FILE);
            }
            if (m_FaderCapInfo.Handle != -1)
            {
                ImageLibrarian.Instance.MarkItem(m_FaderCapInfo.Handle);
            }
        }


        #region MorphMethod
        /////////////////////////////////////////////////////////////////////////////////////////////
        // Name			: MorphMe
        // Description	: Morphs an object into this object type.  
        // Return		: void 
        //
        public override void MorphMe(TeltaNexControl srcCtrl)
        {
            // After the base copies the common settings the result is always vertical, with the
            // cap re-derived and sized from its image and the channel reset to defaults.
            base.MorphMe(srcCtrl);
            TeltaNexSlider srcSlider = srcCtrl as TeltaNexSlider;

            this.Orientation = SliderOrientation.Vertical;
            SetFaderCapImage();
            ResetKnobSize();

            this.ResetChannel();

            // A TeltaNexSlider's InsideMargin is its label margin, a fraction of the width like
            // LabelMargin. The source is also assumed to be a TeltaNexSlider, or this throws.
            this.LabelMargin = srcSlider.InsideMargin;

            // Fixed final size, the same as the panel default.
            this.Width = 104;
            this.Height = 200;
        }
        #endregion
    }
}
