/*
 * Implements a WinForms frequency/gain graph control. It plots EQ curves, grouped into channels,
 * on a logarithmic frequency axis and a linear dB axis, and users edit them by dragging curve nubs
 * and control blocks. Channels and curves are built by SpawnGraphCurveHierarchy, AddNewChannel and
 * AddNewCurves, or read back from XML; ConstructCurve and BuddiesUnite then map state-variable
 * buddies onto those curves. Selection passes through SetSelectedCurve, which updates the selected
 * channel, rebuilds control blocks and notifies selector and widget panels that are linked by name
 * on the parent form. DrawFast paints everything, and each screen position comes from the
 * ConvertFreqToX/ConvertGainToY family, which depends on margins, block height and the frequency
 * and gain bounds.
 */
namespace TELTANEX.VALRIBEX.Graphs
{
    using TELTANEX.VALRIBEX.Controls;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using TELTANEX.VALRIBEX.Storage;
    using Foundation;
    using Foundation.Interfaces;
    using Caliburn.Micro;
    using global::Utilities;

    /// <summary>
    /// Each channel's curves are child controls of this graph that stay disabled and invisible. The
    /// graph paints them itself in DrawFast and forwards mouse input to them from its own handlers,
    /// so curve hit-testing works in coordinates relative to the margins. Control blocks are drawn
    /// and hit-tested here as well, but they work in raw control coordinates.
    /// </summary>
    [ToolboxOrder(11)]
    [Designer(typeof(TeltaNexEQGraphDesigner))]
    [ToolboxName("Graph - Frequency/Gain")]
    [TeltaNexGraph]
    [ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.EQGraph.bmp")]
    [TypeConverter(typeof(global::Utilities.PropertiesTypeConverter))]
    [Description("Frequency/Gain Graph")]
    public class TeltaNexEQGraph : TeltaNexComplexSVControl, IHProContainer, ILiveControl, IDrawFastControl, IGraph
    {
        /// <summary>
        /// Backing field for DoHighPerformanceDrawing; DrawFast reads it to choose between the
        /// high-speed and high-quality SmoothingMode and CompositingQuality settings.
        /// </summary>
        private bool _doHighPerformanceDrawing;
        #region properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string HappyClassName
        {
            get { return "Graph - Frequency/Gain"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Version
        {
            // Written to the property table under the Version key by WriteProperties.
            get { return 1.6; }
        }

        [Browsable(false)]
        public bool AlwaysDrawNubsAndLabels { get; set; }

        [Browsable(false)]
        public bool DrawLargeNubs { get; set; }

        [Browsable(false)]
        public bool InArrayCalibrationPanel { get; set; }

        /// <summary>
        /// The setter writes _sampleRate directly and does not go through the SampleRate setter, so
        /// no SetCurvesStale call or repaint happens here. Per the SampleRate description, the
        /// value is the pixel interval between curve samples, so the high-performance setting of 5
        /// samples more sparsely than the default 4.
        /// </summary>
        [Browsable(false)]
        public bool DoHighPerformanceDrawing
        {
            get
            {
                return _doHighPerformanceDrawing;
            }
            set
            {
                _doHighPerformanceDrawing = value;
                if (value)
                {
                    _sampleRate = 5;
                }
                else
                {
                    _sampleRate = 4;    
                }
            }
        }

        #region General

        /// <summary>
        /// The setter accepts a name only when the designer's INameCreationService reports it valid
        /// and no component in the host container already uses it; otherwise it throws with the
        /// listed rules. Both services are read from the designer site, so the setter needs the
        /// control to be sited in a designer host.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("\t\t\t\t\t\t\tGeneral")]
        [PropertyOrder(110)]
        [DisplayName("Graph Name")]
        [DescriptionAttribute("The Windows name of the control, used in collaboration.")]
        public string ControlName
        {
            get
            {
                return CtrlName;
            }
            set
            {
                INameCreationService nameCreationService = (INameCreationService)GetService(typeof(INameCreationService));
                IDesignerHost host = (IDesignerHost)this.Container;

                if (nameCreationService.IsValidName(value) && (host.Container.Components[value] == null))
                    CtrlName = value;
                else
                    throw (new Exception("Invalid Name: must not be duplicate, must not have white space and must start with an alpha character and contain only alpha-numeric characters."));
            }
        }
        /// <summary>
        /// Created per instance, written by WriteProperties as ParentID and restored by
        /// ReadProperties. FindChildContainer implementations compare against the string form of
        /// this id.
        /// </summary>
        Guid _ParentID = Guid.NewGuid();
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid ParentID
        {
            get { return _ParentID; }
        }

        #region Inherited Property Overrides

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override bool HasStateVariables
        {
            get
            {
                // True only when at least one channel exists and GetSVIList, which lists each
                // channel's items followed by its curves' items, returns something.
                return ((Channels.Length > 0) && (GetSVIList().Count > 0));
            }
        }

        #endregion

        #region Appearance


        [DisplayName("Show Grid")]
        [DefaultValue(true)]
        [Category("\t\t\t\t\tAppearance")]
        [DescriptionAttribute("Enable display of the grid lines.")]
        [PropertyOrder(115)]
        public bool ShowGrid
        {
            get { return _showGrid; }
            // Besides drawing the grid, this flag decides in DrawTicksAndGrid whether DrawBounds
            // frames the plot instead.
            set { _showGrid = value; InvalidateEx(); }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DescriptionAttribute("Foreground color for the graph.")]
        [DefaultValue(typeof(Color), "White")]
        [PropertyOrder(120)]
        [DisplayName("Fore Color")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; InvalidateEx(); }
        }

        [DescriptionAttribute("Background color for the graph.")]
        [DefaultValue(typeof(Color), "Black")]
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(125)]
        [DisplayName("Background Color")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            // An assignment of Color.Transparent is dropped and the previous color kept. DrawFast
            // clears the whole surface with BackColor, or with its highlighted variant.
            set { if (value != Color.Transparent) { base.BackColor = value; InvalidateEx(); } }
        }

        [Category("\t\t\t\t\tAppearance")]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(130)]
        [DisplayName("Font")]
        [DescriptionAttribute("Font for tick labels.")]
        [DefaultValue(typeof(Font), "Arial, 6pt")]
        [TypeConverter(typeof(TeltaNexFontContverter))]
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; InvalidateEx(); }
        }


        /// <summary>
        /// The constructor assigns the same pattern as the DefaultValue, so the designer treats it
        /// as unchanged until edited.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(133)]
        [DisplayName("Value Format")]
        [DescriptionAttribute("The format of the value displayed next to major tick marks.  This is an advanced feature and must follow English conventions.")]
        [DefaultValue("0.##")]
        [Browsable(true)]
        public override string Format
        {
            get { return base.Format; }
            set { base.Format = value; InvalidateEx(); }
        }

        /// <summary>
        /// Pushes the current plot rectangle to every curve. Each curve is placed at the margin
        /// offset and sized GraphWidth by GraphHeight, so curves draw in the same space that
        /// ConvertFreqToX and ConvertGainToY produce. Sum curves and the composite curve are
        /// flagged stale, then all curves are marked stale and block sizes and locations are
        /// recomputed. Example: a 570x260 graph with 15 px margins and a 40 px block strip puts
        /// every curve at (15,15) with size 540x190.
        /// </summary>
        private void PropagateMargins()
        {
            Point locationPoint = new Point(_marginWidth, _marginHeight);
            Size size = new Size(GraphWidth, GraphHeight);
            foreach (EQChannel channel in _channels)
            {
                foreach (TeltaNexEQCurve curve in channel)
                {
                    curve.Location = locationPoint;
                    curve.Size = size;
                }
                channel.SumCurveStale = true;
            }
            _compositeCurveStale = true;
            this.SetCurvesStale();
            this.PropagateBlockSize();
        }

        [DescriptionAttribute("Margin for the sides.")]
        [DisplayName("Margin Width")]
        [DefaultValue(12)]
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(136)]
        public int MarginWidth
        {
            get { return _marginWidth; }
            // Values outside 0 to a quarter of the current width are ignored without error. For a
            // 570 px wide graph the largest accepted margin is 142, by integer division. Because
            // the limit uses the width at the time of assignment, the order in which size and
            // margin are set matters.
            set { if ((value >= 0) && (value <= (this.Width / 4))) { _marginWidth = value; PropagateMargins(); } }
        }

        [DescriptionAttribute("Margin for the top/bottom.")]
        [DefaultValue(12)]
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(138)]
        [DisplayName("Margin Height")]
        public int MarginHeight
        {
            get { return _marginHeight; }
            // Same rule as MarginWidth, applied to the height: a 260 px tall graph accepts at most
            // 65.
            set { if ((value >= 0) && (value <= (this.Height / 4))) { _marginHeight = value; PropagateMargins(); } }
        }
        /// <summary>
        /// Distance from the control edge to the plot area. Every drawing and curve routine adds
        /// these values, and the mouse handlers subtract them before hit-testing curves.
        /// </summary>
        protected int _marginWidth;
        protected int _marginHeight;


        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Grid Color")]
        [DefaultValue(typeof(Color), "DarkSlateGray")]
        [PropertyOrder(140)]
        [DescriptionAttribute("Color for the grid lines.")]
        public Color GridColor
        {
            get { return _gridColor; }
            set { _gridColor = value; InvalidateEx(); }
        }

        [PropertyOrder(142)]
        [Category("\t\t\t\t\tAppearance")]
        [DefaultValue(typeof(Color), "White")]
        [DisplayName("Tick Color")]
        [DescriptionAttribute("Color for the tick marks.")]
        public Color TickColor
        {
            get { return _tickColor; }
            set { _tickColor = value; InvalidateEx(); }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DefaultValue(typeof(Color), "DarkGray")]
        [PropertyOrder(144)]
        [DisplayName("Centerline Color")]
        [DescriptionAttribute("Color for the graph centerline.")]
        public Color CenterlineColor
        {
            get { return _centerlineColor; }
            set { _centerlineColor = value; InvalidateEx(); }
        }

        /// <summary>
        /// DrawTicksAndGrid turns these into pens and a brush on every paint and disposes them at
        /// the end.
        /// </summary>
        protected Color _gridColor;
        protected Color _tickColor;
        protected Color _centerlineColor;



        /// <summary>
        /// Propagates the recalculation and redraw of the interactive curves, but does not affect the Frequency Response graph.        
        /// </summary>
        public void SetCurvesStale()
        {
            // When the array is null or empty no channel is touched, but the graph still repaints.
            if (_channels != null && _channels.Length > 0)
                foreach (var channel in _channels)
                    channel.SetCurvesStale();

            InvalidateEx();   
        }

        /// <summary>
        /// Resets curves to use current set of colors.
        /// </summary>
        internal void ResetCurveColors()
        {
            // The early return checks only the first channel's curve array. Channel colors are
            // always indexed by channel number, and curve colors follow the scheme. Indices wrap
            // modulo the palette length: with the nine default colors, band 10 under BY_BAND gets
            // color 1. An unrecognised scheme leaves curve colors unchanged.
            if (_channels == null || _channels.Length == 0)
            {
                return;
            }
            if (_channels[0].Curves == null || _channels[0].Curves.Length == 0)
            {
                return;
            }
            foreach (EQChannel channel in _channels)
            {
                channel.ChannelColor = this.CurveColors[channel.ChannelNumber % this.CurveColors.Length];
                foreach (TeltaNexEQCurve curve in channel)
                {
                    switch (_curveColorScheme)
                    {
                        case CurveColorScheme.BY_INDEX:
                            curve.Color = this.CurveColors[curve.CurveIndex % this.CurveColors.Length];
                            break;
                        case CurveColorScheme.BY_CHANNEL:
                            curve.Color = this.CurveColors[curve.ChannelNumber % this.CurveColors.Length];
                            break;
                        case CurveColorScheme.BY_BAND:
                            curve.Color = this.CurveColors[curve.BandNumber % this.CurveColors.Length];
                            break;
                        default: 
                            break;
                    }
                }
            }
            this.SetCurvesStale();
        }

        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(146)]
        [DescriptionAttribute("The way in which the Channel Colors are to be used.")]
        [DisplayName("Color Scheme")]
        public CurveColorScheme ColorScheme
        {
            get { return _curveColorScheme; }
            // Curves are recolored immediately only in design mode. At run time the scheme is
            // applied to curves created afterwards by SpawnGraphCurveHierarchy or AddNewCurves, or
            // on the next ResetCurveColors call.
            set { _curveColorScheme = value; if (this.DesignMode) this.ResetCurveColors(); }
        }
        protected CurveColorScheme _curveColorScheme;

        [Browsable(false)]
        public Color[] CurveColors
        {
            get { return _curveColors; }
            // Null or empty arrays are rejected, so any palette assigned here has at least one
            // entry for the modulo indexing used when coloring curves and channels.
            set { if ((value != null) && value.Length > 0) { _curveColors = value; if (this.DesignMode) this.ResetCurveColors(); } }
        }

        /// <summary>
        /// Nine semi-transparent entries from the constructor; ReadComplexProperties replaces the
        /// array with as many entries as the stored Count.
        /// </summary>
        protected Color[] _curveColors;

        #endregion

        #region Curves     

        [Category("\t\t\t\t\tCurves")]
        [DescriptionAttribute("Fill style for parametric EQ curves.")]
        [PropertyOrder(110)]
        [DisplayName("PEQ Curve Fill Style")]
        public CurveFillStyle PeqFillStyle
        {
            get { return _peqFillStyle; }
            // Goes through SetCurvesStale, which marks every curve stale and repaints, whereas the
            // label and font setters only repaint.
            set { _peqFillStyle = value; SetCurvesStale(); }
        }
        protected CurveFillStyle _peqFillStyle;

        [DescriptionAttribute("Should the parametric curves be labeled?")]
        [Category("\t\t\t\t\tCurves")]
        [PropertyOrder(120)]
        [DisplayName("Label PEQ Curves")]
        public bool PeqLabelCurves
        {
            get { return _peqLabelCurves; }
            set { _peqLabelCurves = value; InvalidateEx(); }
        }
        protected bool _peqLabelCurves = true;


        [DescriptionAttribute("Should the parametric curves be labeled?")]
        [Category("\t\t\t\t\tCurves")]
        [PropertyOrder(130)]
        [DisplayName("Label Bandpass Curves")]
        public bool BpLabelCurves
        {
            get { return _bpLabelCurves; }
            set { _bpLabelCurves = value; InvalidateEx(); }
        }
        protected bool _bpLabelCurves = true;


        [DescriptionAttribute("Font for the curve labels.")]
        [Category("\t\t\t\t\tCurves")]
        [PropertyOrder(140)]
        [DisplayName("Label Font")]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue(typeof(Font), "Arial, 6pt")]
        [TypeConverter(typeof(TeltaNexFontContverter))]
        public Font CurveFont
        {
            get { return _curveFont; }
            set { _curveFont = value; InvalidateEx(); }
        }
        protected Font _curveFont;

        #endregion

        #region nubbins

        /// <summary>
        /// Multiplier the NubDiameter and NubDiameterEx getters apply while DrawLargeNubs is set; a
        /// stored 8 px reads back as 14.4 px.
        /// </summary>
        public const float LARGER_NUB_FACTOR = 1.8f;

        /// <summary>
        /// The getter scales by LARGER_NUB_FACTOR while the setter stores the unscaled value, so a
        /// value read while DrawLargeNubs is on is already enlarged. Values of 1 or less are
        /// ignored.
        /// </summary>
        [DescriptionAttribute("Drawing diameter for control point nubs.")]
        [Category("\t\t\t\tNubbins")]
        [DefaultValue(8)]
        [PropertyOrder(150)]
        [DisplayName("Diameter")]
        public float NubDiameter
        {
            get
            {
                if (DrawLargeNubs)
                    return _nubDiameter * LARGER_NUB_FACTOR;
                else
                    return _nubDiameter;
            }
            set { if (value > 1) { _nubDiameter = value; InvalidateEx(); } }
        }

        /// <summary>
        /// Interaction diameter. Besides nub hit-testing, OnMouseDown and SetTheCursor use it as
        /// the half-height of the band around the 0 dB line in which a click can activate an unused
        /// parametric band.
        /// </summary>
        [DescriptionAttribute("Interaction diameter for control point nubs.")]
        [DefaultValue(8)]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(151)]
        [DisplayName("Diameter Extended")]
        public float NubDiameterEx
        {
            get
            {
                if (DrawLargeNubs)
                    return _nubDiameterEx * LARGER_NUB_FACTOR;
                else
                    return _nubDiameterEx;
            }
            set { if (value > 1) { _nubDiameterEx = value; InvalidateEx(); } }
        }


        [DescriptionAttribute("When should the nubs be drawn?")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(152)]
        [DisplayName("PEQ Nub Draw When")]
        public NubDrawWhen NubDrawPeqWhen
        {
            get { return _nubDrawPeqWhen; }
            set { _nubDrawPeqWhen = value; InvalidateEx(); }
        }

        [DescriptionAttribute("Which nubs should be drawn?")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(153)]
        [DisplayName("PEQ Nub Draw Which")]
        public NubDrawWhich NubDrawPeqWhich
        {
            get { return _nubDrawPeqWhich; }
            set { _nubDrawPeqWhich = value; InvalidateEx(); }
        }

        [DescriptionAttribute("The style of the parametric primary nubs.")]
        [DisplayName("PEQ Primary Nub Style")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(154)]
        public NubDrawStyle NubDrawStylePeqPrimary
        {
            get { return _nubDrawStylePeqPrimary; }
            set { _nubDrawStylePeqPrimary = value; InvalidateEx(); }
        }


        [DescriptionAttribute("The style of the parametric secondary nubs.")]
        [DisplayName("PEQ Secondary Nub Style")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(154)]
        public NubDrawStyle NubDrawStylePeqSecondary
        {
            get { return _nubDrawStylePeqSecondary; }
            set { _nubDrawStylePeqSecondary = value; InvalidateEx(); }
        }


        [DescriptionAttribute("When should the nubs be drawn?")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(152)]
        [DisplayName("Bandpass Nub Draw When")]
        public NubDrawWhen NubDrawBpWhen
        {
            get { return _nubDrawBpWhen; }
            set { _nubDrawBpWhen = value; InvalidateEx(); }
        }

        [DescriptionAttribute("Which nubs should be drawn?")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(153)]
        [DisplayName("Bandpass Nub Draw Which")]
        public NubDrawWhich NubDrawBpWhich
        {
            get { return _nubDrawBpWhich; }
            set { _nubDrawBpWhich = value; InvalidateEx(); }
        }

        [DescriptionAttribute("The style of the bandpass primary nubs.")]
        [DisplayName("Bandpass Primary Nub Style")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(155)]
        public NubDrawStyle NubDrawStyleBpPrimary
        {
            get { return _nubDrawStyleBpPrimary; }
            set { _nubDrawStyleBpPrimary = value; InvalidateEx(); }
        }


        [DescriptionAttribute("The style of the bandpass secondary nubs.")]
        [DisplayName("Bandpass Secondary Nub Style")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(156)]
        public NubDrawStyle NubDrawStyleBpSecondary
        {
            get { return _nubDrawStyleBpSecondary; }
            set { _nubDrawStyleBpSecondary = value; InvalidateEx(); }
        }


        [DescriptionAttribute("When should the nubs be drawn?")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(152)]
        [DisplayName("DeEsser Nub Draw When")]
        public NubDrawWhen NubDrawDeWhen
        {
            get { return _nubDrawDeWhen; }
            set { _nubDrawDeWhen = value; InvalidateEx(); }
        }

        [DescriptionAttribute("The style of the bandpass primary nubs.")]
        [DisplayName("DeEsser Primary Nub Style")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(156)]
        public NubDrawStyle NubDrawStyleDePrimary
        {
            get { return _nubDrawStyleDePrimary; }
            set { _nubDrawStyleDePrimary = value; InvalidateEx(); }
        }



        /// <summary>
        /// Nub defaults. The primary styles without an initializer start at the enum's zero value.
        /// </summary>
        protected float _nubDiameter = 6;
        protected float _nubDiameterEx = 8;
        protected float _nubThickness = 1;
        protected NubDrawWhen _nubDrawPeqWhen = NubDrawWhen.ACTIVE;
        protected NubDrawWhich _nubDrawPeqWhich = NubDrawWhich.ALL;
        protected NubDrawStyle _nubDrawStylePeqPrimary;
        protected NubDrawStyle _nubDrawStylePeqSecondary = NubDrawStyle.SQUARE;
        protected NubDrawWhen _nubDrawBpWhen = NubDrawWhen.ACTIVE;
        protected NubDrawWhich _nubDrawBpWhich = NubDrawWhich.ALL;
        protected NubDrawStyle _nubDrawStyleBpPrimary = NubDrawStyle.POINTER;
        protected NubDrawStyle _nubDrawStyleBpSecondary = NubDrawStyle.POINTER;
        protected NubDrawWhen _nubDrawDeWhen = NubDrawWhen.ACTIVE;
        protected NubDrawStyle _nubDrawStyleDePrimary;


        #endregion

        #region Frequency/Gain properties

        /// <summary>
        /// Text front end to MinFreq for the property grid. The getter forces the shared static
        /// _bogusFreqSV back to Hertz before formatting, because one instance serves every graph.
        /// The setter localizes the text when NeedsLocalization is set, parses it as Hertz and
        /// assigns through MinFreq, so the range check still applies.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Min Frequency")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DescriptionAttribute("Lower bound frequency for the graph.")]
        [PropertyOrder(160)]
        public string MinFreqString
        {
            get
            {
                if (_bogusFreqSV.UnitType != eSvUnits.Hertz) _bogusFreqSV.UnitType = eSvUnits.Hertz;
                return _bogusFreqSV.ValueToUnitStringAttributed(MinFreq, eSvUnits.Hertz, "0.##", true);
            }
            set
            {
                if (NeedsLocalization) { value = LocalizeUnitString(value); }
                MinFreq = _bogusFreqSV.DeprecatedUnitStringToValueAttributed(value, eSvUnits.Hertz);
            }
        }

        /// <summary>
        /// Accepted only when at least 20 and below _maxFreq; anything else is dropped without
        /// error. An accepted value marks curves stale and recalculates block locations.
        /// </summary>
        [DefaultValue(19.70)]
        public double MinFreq 
        {
            get { return _minFreq; } 
            set { if (value < _maxFreq && value >= 20) { _minFreq = value; this.SetCurvesStale(); this.PropagateBlockSize(); } } 
        }

        [Category("\t\t\t\t\tAppearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DescriptionAttribute("Upper bound for frequency for the graph.")]
        [DisplayName("Max Frequency")]
        [PropertyOrder(163)]
        public string MaxFeqString
        {
            get
            {
                if (_bogusFreqSV.UnitType != eSvUnits.Hertz) _bogusFreqSV.UnitType = eSvUnits.Hertz;
                return _bogusFreqSV.ValueToUnitStringAttributed(MaxFreq, eSvUnits.Hertz, "0.##", true);
            }
            set
            {
                if (NeedsLocalization) { value = LocalizeUnitString(value); }
                MaxFreq = _bogusFreqSV.DeprecatedUnitStringToValueAttributed(value, eSvUnits.Hertz);
            }
        }

        /// <summary>
        /// Accepted only when above _minFreq and at most 20200, with the same follow-up as MinFreq.
        /// </summary>
        [DefaultValue(20200d)]
        public double MaxFreq
        {
            get { return _maxFreq; } 
            set { if (value > _minFreq && value <= 20200) { _maxFreq = value; this.SetCurvesStale(); this.PropagateBlockSize(); } }
        }

        [PropertyOrder(164)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Min Gain")]
        [DescriptionAttribute("Lower bound for gain for the graph.")]
        public string MinGainString
        {
            get
            {
                if (_bogusGainSV.UnitType != eSvUnits.Gain) _bogusGainSV.UnitType = eSvUnits.Gain;
                return _bogusGainSV.ValueToUnitStringAttributed(MinGain, eSvUnits.Gain, "0.##", true);
            }
            set
            {
                if (NeedsLocalization) { value = LocalizeUnitString(value); }
                MinGain = _bogusGainSV.DeprecatedUnitStringToValueAttributed(value, eSvUnits.Gain);
            }
        }

        /// <summary>
        /// Bounded below by _bogusGainSV.Min and above by the current maximum. Unlike the frequency
        /// setters it only marks curves stale and does not recalculate block locations.
        /// </summary>
        [DefaultValue(-21d)]
        public double MinGain 
        {
            get { return _minGain; }
            set { if (value < _maxGain && value >= (double)_bogusGainSV.Min) { _minGain = value; this.SetCurvesStale(); } } 
        }

        [DisplayName("Max Gain")]
        [PropertyOrder(166)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DescriptionAttribute("Upper bound for gain for the graph.")]
        [Category("\t\t\t\t\tAppearance")]
        public string MaxGainString
        {
            get
            {
                if (_bogusGainSV.UnitType != eSvUnits.Gain) _bogusGainSV.UnitType = eSvUnits.Gain;
                return _bogusGainSV.ValueToUnitStringAttributed(MaxGain, eSvUnits.Gain, "0.##", true);
            }
            set
            {
                if (NeedsLocalization) { value = LocalizeUnitString(value); }
                MaxGain = _bogusGainSV.DeprecatedUnitStringToValueAttributed(value, eSvUnits.Gain);
            }
        }

        [DefaultValue(21d)]
        public double MaxGain 
        {
            get { return _maxGain; }
            set { if (value > _minGain && value <= (double)_bogusGainSV.Max) { _maxGain = value; this.SetCurvesStale(); } } 
        }

        /// <summary>
        /// DrawTicksAndGrid steps through each decade in increments of the decade size divided by
        /// this value. A value of 10 gives lines at 1, 2, ... 9 times each power of ten; a value of
        /// 4 gives steps of 2.5, 25, 250 and so on. The accepted range is 1 to 12.
        /// </summary>
        [Description("Number of grid lines to display for each power of 10 in frequency")]
        [DefaultValue(10d)]
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(170)]
        [DisplayName("Vert Grids per pow")]
        public double VertGridsPerPow { get { return _vertGridsPerPow; } set { if (value >= 1 && value <= 12) { _vertGridsPerPow = value; InvalidateEx(); } } }

        /// <summary>
        /// The range check uses the raw value and the stored value is then rounded, so 4.6 is
        /// stored as 5. The result in 1 to 5 picks one of the ord1..ord5 mantissa tables in
        /// DrawTicksAndGrid.
        /// </summary>
        [DisplayName("Vert Ticks per pow")]
        [DefaultValue(4d)]
        [Category("\t\t\t\t\tAppearance")]
        [PropertyOrder(172)]
        [Description("Number of ticks to display for each power of 10 in frequency")]
        public double VertTicksPerPow { get { return _vertTicksPerPow; } set { if (value >= 1 && value <= 5) { _vertTicksPerPow = Math.Round(value); InvalidateEx(); } } }

        /// <summary>
        /// Spacing of horizontal grid lines, counted outward from 0 dB rather than from MinGain.
        /// With 3 dB spacing and ±21 dB bounds, lines fall at 0, ±3, ... ±21.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Horiz Grid dB")]
        [Description("Number of db between each horizontal grid line.")]
        [DefaultValue(3d)]
        [PropertyOrder(174)]
        public double HorizGridEachDb { get { return _horizGridEachDb; } set { if (value >= 0.5 && value <= 20) { _horizGridEachDb = value; InvalidateEx(); } } }

        /// <summary>
        /// Spacing of labelled gain ticks, also counted from 0 dB; 6 dB spacing with ±21 dB bounds
        /// labels 0, ±6, ±12 and ±18.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Horiz Tick dB")]
        [DefaultValue(6d)]
        [PropertyOrder(176)]
        [Description("Number of db between each horizontal tick mark")]
        public double HorizTickEachDb { get { return _horizTickEachDb; } set { if (value >= 0.5 && value <= 20) { _horizTickEachDb = value; InvalidateEx(); } } }


        /// <summary>
        /// Plot bounds and grid spacing. ReadProperties assigns the four bounds directly instead of
        /// going through their setters.
        /// </summary>
        protected double _minFreq = 19.7;
        protected double _maxFreq = 20200;
        protected double _minGain = -21;
        protected double _maxGain = 21;
        protected double _vertGridsPerPow = 10;
        protected double _vertTicksPerPow = 4;
        protected double _horizGridEachDb = 3;
        protected double _horizTickEachDb = 6;
        /// <summary>
        /// While true, GraphHeight and GraphAndMarginHeight reserve _blockHeight pixels at the
        /// bottom for the control blocks.
        /// </summary>
        private bool _showBlocks = true;

       

        #endregion

        #region control block properties

        [PropertyOrder(100)]
        [Category("\t\t\t\tControl Blocks")]
        [DescriptionAttribute("Enable the display of the filter control blocks.")]
        [DisplayName("Show Control Blocks")]
        public bool ShowBlocks
        {
            get { return _showBlocks; }
            // Toggling changes GraphHeight, so PropagateMargins resizes every curve before they
            // are marked stale.
            set
            {
                _showBlocks = value;
                PropagateMargins();
                SetCurvesStale();
                InvalidateEx();
            }
        }

        /// <summary>
        /// Applies the current block size to every existing block, lets each recompute its location
        /// and repaints; when no block array exists nothing happens. A width change needs only
        /// this, while BlockHeight also changes GraphHeight and therefore goes through
        /// PropagateMargins, which ends by calling this method.
        /// </summary>
        protected void PropagateBlockSize()
        {
            if (_blocks != null)
            {
                Size theSize = new Size(_blockWidth, _blockHeight);
                foreach (TeltaNexControlBlock block in _blocks)
                {
                    block.Size = theSize;
                    block.CalculateLocation();
                }
                InvalidateEx();
            }
        }

        [Category("\t\t\t\tControl Blocks")]
        [PropertyOrder(110)]
        [DisplayName("Block Width")]
        [DescriptionAttribute("The width of the filter control blocks.")]
        public int BlockWidth
        {
            get { return _blockWidth; }
            // Accepted only strictly between 10 and 100. CalculateBlockLocations also uses it as
            // the minimum spacing between neighbouring blocks.
            set { if (value > 10 && value < 100) { _blockWidth = value; PropagateBlockSize(); } }
        }

        [Category("\t\t\t\tControl Blocks")]
        [PropertyOrder(120)]
        [DisplayName("Block Height")]
        [DescriptionAttribute("The height of the filter control blocks.")]
        public int BlockHeight
        {
            get { return _blockHeight; }
            set { if (value > 10 && value < 100) { _blockHeight = value; PropagateMargins(); InvalidateEx(); } }
        }

        [DescriptionAttribute("Font for control block labels.")]
        [Category("\t\t\t\tControl Blocks")]
        [PropertyOrder(130)]
        [DefaultValue(typeof(Font), "Arial, 6pt")]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(TeltaNexFontContverter))]
        [DisplayName("Block Font")]
        public Font BlockFont { get { return _blockFont; } set { _blockFont = value; InvalidateEx(); } }


        /// <summary>
        /// Blocks for the selected channel only, rebuilt by RedoControlBlocks: two per crossover or
        /// FIR curve and one per other curve.
        /// </summary>
        private TeltaNexControlBlock[] _blocks;

        private int _blockHeight;

        private int _blockWidth;

        private System.Drawing.Font _blockFont;

        #endregion

        #region Measurement Properties

        /// <summary>
        /// When false, DrawFast skips blocks and all channel layers, and every mouse handler
        /// returns before hit-testing, leaving only the grid and the measurement curves.
        /// </summary>
        public bool AreEQCurvesNeededForMeasurement { get; set; }

        /// <summary>
        /// Setting true resolves IMeasurementCurveManager through Caliburn.Micro's IoC the first
        /// time; the manager is kept if the flag is later cleared. The curve overload of
        /// SetMeasurementData and SetCaptureTraceData return early while no manager exists, and
        /// DrawFast asks the manager to draw only while this flag is true.
        /// </summary>
        public bool IsMeasurementGraphNeeded
        {
            get { return _isMeasurementGraphNeeded; }
            set { _isMeasurementGraphNeeded = value;
            if (_isMeasurementGraphNeeded && _msrmtCurveMgr == null)
                _msrmtCurveMgr = IoC.Get<IMeasurementCurveManager>();
            }
        }

        private bool _isMeasurementGraphNeeded = false;

        private IMeasurementCurveManager _msrmtCurveMgr;

        /// <summary>
        /// Add coherence to trace object if points are valid
        /// </summary>
        /// <param name="trace"></param>
        public void SetTraceCoherenceData(ITrace trace)
        {
            // Maps each coherence sample to a screen point: frequency through ConvertFreqToX,
            // coherence through ConvertCohToY, then both axis offsets are added. Frequencies below
            // MinFreq become -1 and therefore x = 19, so the X > 19 filter removes them, and the
            // stored array can be shorter than the input.
            var points = new PointF[trace.CohDataCollection.Count];

            for (var j = 0; j < trace.CohDataCollection.Count; j++)
                points[j] = new PointF(ConvertFreqToX(trace.CohDataCollection[j].X) + _xAxisOffset,
                    ConvertCohToY(trace.CohDataCollection[j].Y) + _yAxisOffset);

            points = points.Where(d => d.X > 19).ToArray();
            trace.CohCurveData = points;
        }

        /// <summary>
        /// Used to determine where the SV drawing should occur
        /// </summary>
        private const float _xAxisOffset = 20; // Zero is not plotted, so start at 19
        /// <summary>
        /// Added to every y produced for measurement, coherence and RTA data.
        /// RemoveLowerLimitMagLines relies on GraphHeight plus this value being the y of any gain
        /// at or below MinGain.
        /// </summary>
        private const float _yAxisOffset = 14;

        /// <summary>
        /// Add data points to view model with both curve and coherence
        /// </summary>
        public void SetMeasurementData(IMeasurementParamViewModel channelVM, bool isPhase = false, bool isCohBlanked = false)
        {
            // Builds the magnitude or phase polylines and the coherence points for one channel
            // view model, then repaints. Returns without touching the view model when the
            // measurement manager has not been created or any required collection is null.
            if (_msrmtCurveMgr == null || channelVM == null || channelVM.DataCollection == null ||
                channelVM.CohDataCollection == null)
                return;

            var points = new List<PointF>();
            var curve = new List<PointF[]>();

            if (isCohBlanked)
            {
                // The blanked collection is cut at samples whose Y is exactly 0. Each piece is
                // converted on its own, which may split it further, and only resulting lines with
                // at least two points are kept, so gaps appear where the blanked data holds zeros.
                var splits = SplitOnBlankedZero(channelVM.BlankedDataCollection);

                foreach (var split in splits)
                {
                    var splitCurve = ConvertToGraphRepresentation(split, channelVM.ChannelInfo, isPhase);

                    foreach (var line in splitCurve)
                        if (line.Count() > 1)
                            curve.Add(line);
                }
                    
            }
            else
                curve = ConvertToGraphRepresentation(channelVM.DataCollection, channelVM.ChannelInfo, isPhase);

            // Convert each X and Y coordinate to point on the graph

            for (var j = 0; j < channelVM.CohDataCollection.Count; j++)
            {
                var cohPoint = new PointF(ConvertFreqToX(channelVM.CohDataCollection[j].X) + _xAxisOffset,
                    ConvertCohToY(channelVM.CohDataCollection[j].Y) + _yAxisOffset);

                points.Add(cohPoint);
            }

            var cohCurve = points.Where(d => d.X > 19).ToArray();

            channelVM.CurveData = curve;
            channelVM.CohCurveData = cohCurve;

            InvalidateEx();
        }

        /// <summary>
        /// Convert to graph representation, checks the gain vs. frequency by default
        /// </summary>
        /// <param name="dataCollection"></param>
        /// <param name="channelInfo"></param>
        /// <param name="isPhase"></param>
        /// <returns></returns>
        private List<PointF[]> ConvertToGraphRepresentation(List<IDataPoint> dataCollection, IMeasurementInfo channelInfo, 
            bool isPhase)
        {
            // For phase, Y maps linearly over -180..180 degrees, and all points stay in one
            // polyline even when clamped to the bottom. For magnitude, offset and inversion are
            // applied in an order set by LastOperationDone. With Y = 3, an offset of 2 and
            // inversion on, a last operation of Invert negates first (-3 + 2 = -1); any other
            // value offsets first (-(3 + 2) = -5). RemoveLowerLimitMagLines then removes runs
            // along the bottom edge.
            var points = new List<PointF>();
            var curve = new List<PointF[]>();

            for (var j = 0; j < dataCollection.Count; j++)
            {
                PointF point = new PointF(0, 0);

                if (isPhase)
                    point = new PointF(ConvertFreqToX(dataCollection[j].X) + _xAxisOffset,
                        ConvertPhaseToY(dataCollection[j].Y) + _yAxisOffset);
                else
                {
                    var dataPointY = dataCollection[j].Y;
                    // magnitude equation adding invert capability if checked and then the gain offset value
                    if (channelInfo.LastOperationDone == LastOperation.Invert)
                    {
                        dataPointY = TryInvertYCoordinate(channelInfo, dataPointY);
                        dataPointY = TryOffsetYCoordinate(channelInfo, dataPointY);
                    }
                    else
                    {
                        dataPointY = TryOffsetYCoordinate(channelInfo, dataPointY);
                        dataPointY = TryInvertYCoordinate(channelInfo, dataPointY);
                    }

                    point = new PointF(ConvertFreqToX(dataCollection[j].X) + _xAxisOffset,
                        ConvertGainToY(dataPointY) + _yAxisOffset);
                }
                if (point.Y != 0 && point.X != 0)
                    points.Add(point);
            }
            // ConvertFreqToX returns -1 below MinFreq, which becomes x = 19 once the 20 px offset
            // is added, so this filter drops those points.
            points = points.Where(d => d.X > 19).ToList();

            // Via spec - Phase data will plot out of bounds and will run to the bottom
            // of the graph and not be split by two.
            if (isPhase)
                curve.Add(points.ToArray());
            else
                curve = RemoveLowerLimitMagLines(points);

            return curve;

        }

        /// <summary>
        /// Add data points to view model with RTA
        /// </summary>
        public void SetMeasurementData(IMeasurementParamViewModel channelVM, SAPI_BAND spectrumBand)
        {
            // Turns each RTA sample into a bar rectangle spanning the band edges around its center
            // frequency, after adding the channel offset; no inversion is applied. Empty
            // rectangles for levels under the floor are filtered out, as are bars whose left edge
            // is exactly 0. This overload does not depend on the measurement manager.
            if (channelVM == null)
                return;

            var points = new RectangleF[channelVM.DataCollection.Count];

            for (var j = 0; j < channelVM.DataCollection.Count; j++)
            {
                var dataPointY = channelVM.DataCollection[j].Y;
                dataPointY = TryOffsetYCoordinate(channelVM.ChannelInfo,
                    dataPointY);

                points[j] = ConvertRTAPointToRectangle(spectrumBand, dataPointY, 
                    channelVM.DataCollection[j].X);
            }
            points = points.Where(d => d.Left != 0 && (d.Height != 0)).ToArray();

            channelVM.RTAGraphData = points;
            InvalidateEx();

        }

        /// <summary>
        /// used for taking a trace and adding it captured trace manager
        /// </summary>
        public void SetCaptureTraceData(ITrace trace, bool isPhase = false, bool isCohBlanked = false)
        {
            // Same conversion as the curve overload of SetMeasurementData, applied to a captured
            // trace, which is then added to the manager's saved traces. The coherence array is
            // sized to the full sample count and replaced by its filtered copy.
            if (_msrmtCurveMgr == null)
                return;

            var points = new PointF[trace.CohDataCollection.Count];

            List<PointF[]> curve = new List<PointF[]>();

            if (isCohBlanked)
            {
                var splits = SplitOnBlankedZero(trace.BlankedDataCollection);

                foreach (var split in splits)
                {
                    var splitCurve = ConvertToGraphRepresentation(split, trace.ChannelInfo, isPhase);

                    foreach (var line in splitCurve)
                        if (line.Count() > 1)
                            curve.Add(line);
                }

            }
            else
            {
                curve = ConvertToGraphRepresentation(trace.DataCollection, trace.ChannelInfo,
                    isPhase);
            }

            for (var j = 0; j < trace.CohDataCollection.Count; j++)
                points[j] = new PointF(ConvertFreqToX(trace.CohDataCollection[j].X) + _xAxisOffset,
                    ConvertCohToY(trace.CohDataCollection[j].Y) + _yAxisOffset);

            points = points.Where(d => d.X > 19).ToArray();

            trace.CurveData = curve;
            trace.CohCurveData = points;

            _msrmtCurveMgr.AddToSavedTrace(trace);
            InvalidateEx();
        }

        /// <summary>
        /// Adds the channel's gain offset; null channel info leaves the value unchanged.
        /// </summary>
        private float TryOffsetYCoordinate(IMeasurementInfo channelInfo, float yCoordinate)
        {
            if (channelInfo != null)

                yCoordinate += channelInfo.Offset;

            return yCoordinate;
        }

        /// <summary>
        /// Negates only when IsInverted has a value and that value is true; null info or an unset
        /// flag leaves Y unchanged.
        /// </summary>
        private float TryInvertYCoordinate(IMeasurementInfo channelInfo, float yCoordinate)
        {
            if (channelInfo != null)
                if (channelInfo.IsInverted != null)
                    if (channelInfo.IsInverted.Value)
                        yCoordinate = -yCoordinate;

            return yCoordinate;
        }

        /// <summary>
        /// Cuts the magnitude polyline where it runs along the floor, F = GraphHeight +
        /// _yAxisOffset. After the first floor point of a run a (0,0) marker is written and the
        /// remaining floor points are skipped. When the curve leaves the floor, the last floor
        /// point is added back before the next normal point. SplitOnZero then cuts at the markers.
        /// Example: A, B(F), C(F), D(F), E becomes A, B, (0,0), D, E, giving the pieces [A,B] and
        /// [D,E]. Floor points before the first normal point are dropped.
        /// </summary>
        private List<PointF[]> RemoveLowerLimitMagLines(List<PointF> pointList)
        {
            List<PointF[]> final = new List<PointF[]>();
            List<PointF> finalList = new List<PointF>();
            PointF previousPoint = new PointF(0, 0);
            var gainYOffsetCoordinate = GraphHeight + _yAxisOffset;

            for (int i = 0; i < pointList.Count; i++)
            {
                int count = finalList.Count();
                // Only a point off the floor can start the list.
                if (pointList[i].Y != gainYOffsetCoordinate && count == 0)
                    finalList.Add(pointList[i]);

                if (count - 1 >= 0)
                {
                    if (pointList[i].Y == gainYOffsetCoordinate)
                    {
                        if (finalList[count - 1].Y != gainYOffsetCoordinate
                            && finalList[count - 1].Y != 0)
                            finalList.Add(pointList[i]);
                        else if (finalList[count - 1].Y == gainYOffsetCoordinate
                            && finalList[count - 1].Y != 0)
                            finalList.Add(new PointF(0, 0));
                    }
                    else
                    {
                        if (finalList[count - 1].Y != gainYOffsetCoordinate
                            && finalList[count - 1].Y != 0)
                            finalList.Add(pointList[i]);
                        else if (finalList[count - 1].Y == gainYOffsetCoordinate
                            && finalList[count - 1].Y != 0)
                                finalList.Add(new PointF(0, 0));
                        else if (finalList[count - 1].Y != gainYOffsetCoordinate)
                        {
                            if (finalList[count - 1].Y == 0)
                            {
                                finalList.Add(previousPoint);
                                finalList.Add(pointList[i]);
                            }
                        }
                    }
                }

                // Remembers the last input point so that, on leaving a floor run, the final floor
                // point can be added back and the curve joins the floor at both ends.
                previousPoint = pointList[i];
            }
            var splits = SplitOnZero(finalList);
            foreach (var split in splits)
            {
                var splitCurve = split.Where(d => d.X > 19).ToArray();
                final.Add(splitCurve);
            }
            return final;
        }

        /// <summary>
        /// Band edges come from Q: lower = fc·(√(1 + 1/(4Q²)) − 1/(2Q)) and upper = fc·(√(1 +
        /// 1/(4Q²)) + 1/(2Q)). For the octave Q of 1.414 these factors are about 0.707 and 1.414,
        /// so a 1 kHz bar spans roughly 707 Hz to 1414 Hz. The bar's top is the level mapped by
        /// ConvertRTAToY plus the y offset.
        /// </summary>
        private RectangleF ConvertRTAPointToRectangle(SAPI_BAND band, float magnitude, float centerFrequency)
        {
            // baseline curve would be sent to GraphAnalyzer. y values would be the gain of 
            // the frequency at each x value or actual data points

            var qFactor = GetBandQFactor(band);
            // mathematical way to get x values of
            // rectangles were Q=QF, w=bandwidth, f=fc, H=height
            var mathForBW = Math.Sqrt(1 + 1 / (4 * qFactor * qFactor));
            var bandwidth = 1 / (2 * qFactor);

            var firstFcFactor = centerFrequency * (mathForBW - bandwidth);
            var secondFcFactor = centerFrequency * (mathForBW + bandwidth);
            var x1 = ConvertFreqToX(firstFcFactor) + _xAxisOffset;
            var y = ConvertRTAToY(magnitude) + _yAxisOffset;
            var x2 = ConvertFreqToX(secondFcFactor) + _xAxisOffset;
            var width = x2 - x1;
            var height = y;
            // A bar whose top is above GraphHeight extends down to GraphHeight plus the y offset.
            // A top below the GraphHeight line gives an empty rectangle, which the caller filters
            // out; this includes every level under -100 dB once the offset is added.
            if (y != GraphHeight)
            {
                if (y < GraphHeight)
                    height =  GraphHeight - y + _yAxisOffset;
                else if (y > GraphHeight)
                    return new RectangleF(0, 0, 0, 0);
            }

            var rectangle = new RectangleF(x1, y, width, height);

            return rectangle; 
        }

        private const float Q_FACTOR_OCT_BAND = 1.414f;
        private const float Q_FACTOR_3RD_OCT_BAND = 4.318f;
        private const float Q_FACTOR_6TH_OCT_BAND = 8.651f;
        private const float Q_FACTOR_12TH_OCT_BAND = 17.31003f;
        private const float Q_FACTOR_24TH_OCT_BAND = 34.62403f;
        private const float Q_FACTOR_48TH_OCT_BAND = 69.24887f;

        /// <summary>
        /// Any band value not listed falls back to the octave Q.
        /// </summary>
        private float GetBandQFactor(SAPI_BAND band)
        {
            switch (band)
            {
                case SAPI_BAND.STAPI_BAND_OCTAVE:
                    return Q_FACTOR_OCT_BAND;
                case SAPI_BAND.STAPI_BAND_THIRD_OCT:
                    return Q_FACTOR_3RD_OCT_BAND;
                case SAPI_BAND.STAPI_BAND_SIXTH_OCT:
                    return Q_FACTOR_6TH_OCT_BAND;
                case SAPI_BAND.STAPI_BAND_12TH_OCT:
                    return Q_FACTOR_12TH_OCT_BAND;
                case SAPI_BAND.STAPI_BAND_24TH_OCT:
                    return Q_FACTOR_24TH_OCT_BAND;
                case SAPI_BAND.STAPI_BAND_48TH_OCT:
                    return Q_FACTOR_48TH_OCT_BAND;
                default:
                    return Q_FACTOR_OCT_BAND;

            }
        }

        /// <summary>
        /// Splits a sample list at each sample whose Y is exactly 0. The zero samples are discarded
        /// and each opens a new group, so consecutive zeros leave empty groups. Example: Y values
        /// 3, 4, 0, 5, 0, 0, 6 give [3,4], [5], [], [6]. Callers keep only converted lines with
        /// more than one point.
        /// </summary>
        private List<List<IDataPoint>> SplitOnBlankedZero(
            List<IDataPoint> collection)
        {
            IEnumerable<IDataPoint> input = collection;

            var start = new List<List<IDataPoint>>
            {
                new List<IDataPoint>(),
            };

            return input.Aggregate(start, (list, value) =>
            {
                if (value.Y != 0)
                    list.Last().Add(value);
                if (value.Y == 0)
                    list.Add(new List<IDataPoint>());
                return list;
            });
        }

        /// <summary>
        /// Same splitting as SplitOnBlankedZero, applied to screen points and used to cut at the
        /// (0,0) markers from RemoveLowerLimitMagLines.
        /// </summary>
        private IEnumerable<IEnumerable<PointF>> SplitOnZero(IEnumerable<PointF> source)
        {
            IEnumerable<PointF> input = source;

            var start = new List<List<PointF>>
            {
                new List<PointF>(),
            };

            return input.Aggregate(start, (list, value) =>
            {
                if (value.Y != 0)
                    list.Last().Add(value);
                if (value.Y == 0)
                    list.Add(new List<PointF>());
                return list;
            });
        }

        [DefaultValue(true)]
        [PropertyOrder(100)]
        [DisplayName("Show Sum Curves")]
        [DescriptionAttribute("Enable display of each channel's sum curve.")]
        [Category("\t\t\t\tSum Curve")]
        public bool ShowSumCurves { get { return _showSumCurves; } set { _showSumCurves = value; InvalidateEx(); } }
        protected bool _showSumCurves;

        [DefaultValue(true)]
        [DescriptionAttribute("Enable display of the overall composite curve.")]
        [Category("\t\t\t\tSum Curve")]
        [PropertyOrder(100)]
        [DisplayName("Show Composite Curve")]
        public bool ShowCompositeCurve { get { return _showCompositeCurve; } set { _showCompositeCurve = value; InvalidateEx(); } }
        protected bool _showCompositeCurve;


        /// <summary>
        /// Unlike the composite color, this value is also pushed onto every existing channel.
        /// Channels created later take it from the field in AddNewChannel and
        /// SpawnGraphCurveHierarchy.
        /// </summary>
        [DefaultValue(typeof(Color), "White")]
        [Category("\t\t\t\tSum Curve")]
        [PropertyOrder(110)]
        [DisplayName("Sum Curve Color")]
        [DescriptionAttribute("Color for the channel sum curve.")]
        public Color SumCurveColor
        {
            get
            {
                return _sumCurveColor;
            }
            set
            {
                _sumCurveColor = value;
                foreach (EQChannel c in _channels)
                {
                    c.SumCurveColor = value;
                }
                InvalidateEx();
            }
        }
        protected Color _sumCurveColor;

        [DescriptionAttribute("Color for the composite curve.")]
        [Category("\t\t\t\tSum Curve")]
        [PropertyOrder(112)]
        [DefaultValue(typeof(Color), "LightGray")]
        [DisplayName("Composite Curve Color")]
        public Color CompositeCurveColor { get { return _compositeCurveColor; } set { _compositeCurveColor = value; _compositeCurveStale = true; InvalidateEx(); } }
        protected Color _compositeCurveColor;


        [Category("\t\t\t\tSum Curve")]
        [PropertyOrder(120)]
        [DescriptionAttribute("Thickness for the channel sum curve.")]
        [DisplayName("Sum Curve Thickness")]
        [DefaultValue(1f)]
        public float SumCurveThickness
        {
            get
            {
                return _sumCurveThickness;
            }
            set
            {
                // Accepted in 0..10 and pushed to every existing channel, as the sum color is.
                if ((value >= 0) && (value <= 10))
                {
                    _sumCurveThickness = value;
                    foreach (EQChannel c in _channels)
                    {
                        c.SumCurveThickness = value;
                    }
                    InvalidateEx();
                }
            }
        }

        [PropertyOrder(120)]
        [DisplayName("Composite Curve Thickness")]
        [DescriptionAttribute("Thickness for the composite curve.")]
        [DefaultValue(2f)]
        [Category("\t\t\t\tSum Curve")]
        public float CompositeCurveThickness 
        { 
            get { return _compositeCurveThickness; } 
            set 
            { 
                if ((value >= 0) && (value <= 10))
                { 
                    _compositeCurveThickness = value; 
                    _compositeCurveStale = true;
                    InvalidateEx(); 
                } 
            } 
        }

        [DisplayName("Nubbins Thickness")]
        [Category("\t\t\t\tNubbins")]
        [PropertyOrder(120)]
        [DefaultValue(1f)]
        [DescriptionAttribute("Thickness for the Nubbins on the curve.")]
        public float NubThickness
        {
            get { return _nubThickness; }
            set
            {
                if ((value >= 0) && (value <= 10))
                {
                    _nubThickness = value; InvalidateEx();
                }
            }
        }

        #endregion

        /// <summary>
        /// Scale from mouse movement to curve movement for parametric drags in
        /// DeltaDragSelectedCurve; the constructor's 1 makes the nub follow the pointer exactly.
        /// Any other value also makes a click on the 0 dB line start the new band exactly on that
        /// line rather than at the pointer.
        /// </summary>
        [Browsable(false)]
        public float DragDelta { get { return _dragDelta; } set { _dragDelta = value; } }
        protected float _dragDelta;



        #region collaboration


        /// <summary>
        /// Null or empty unlinks the panel. Otherwise the control is looked up on the parent
        /// TeltaNexFormBase and linked only when it is a TeltaNexSelectorPanel. The name is stored
        /// either way, so DoCollaborations can repeat the lookup once the form is shown and its
        /// siblings exist.
        /// </summary>
        [Description("The name of the band selector panel associated with this graph.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyOrder(200)]
        [Category("General")]
        [DisplayName("Band Selector Name")]
        public string SelectorPanelName
        {
            get { return _selectorPanelName; }
            set
            {
                if ((value == null) || (value == ""))
                {
                    _selectorPanelName = null; _selectorPanel = null; return;
                }

                TeltaNexFormBase frm = this.ParentForm as TeltaNexFormBase;
                if (frm != null)
                {
                    Control ctrl = frm.FindChildControl(value);
                    if ((ctrl != null) && (ctrl is TeltaNexSelectorPanel))
                    {
                        _selectorPanelName = value; ;
                        _selectorPanel = (TeltaNexSelectorPanel)ctrl;
                    }
                }
                _selectorPanelName = value;
            }
        }
        protected string _selectorPanelName;
        protected TeltaNexSelectorPanel _selectorPanel;


        /// <summary>
        /// Same lookup pattern as SelectorPanelName. The linked panel receives SetSelectedChannel
        /// from SetSelectedCurve and RedoGraph from RedrawChannelSelector and RedoChannelSelector.
        /// </summary>
        [DisplayName("Channel Selector Name")]
        [Category("General")]
        [Description("The name of the channel selector panel associated with this graph.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyOrder(205)]
        public string ChannelSelectorName
        {
            get { return _channelSelectorName; }
            set
            {
                if ((value == null) || (value == ""))
                {
                    _channelSelectorName = null;
                    _channelSelector = null;
                    return;
                }
                TeltaNexFormBase frm = this.ParentForm as TeltaNexFormBase;
                if (frm != null)
                {
                    Control ctrl = frm.FindChildControl(value);
                    if ((ctrl != null) && (ctrl is TeltaNexSelectorPanel))
                    {
                        _channelSelectorName = value; ;
                        _channelSelector = (TeltaNexSelectorPanel)ctrl;
                    }
                }
                _channelSelectorName = value;
            }
        }
        protected string _channelSelectorName;
        protected TeltaNexSelectorPanel _channelSelector;

        public void RedrawChannelSelector()
        {
            if (_channelSelector != null)
                _channelSelector.RedoGraph();
        }


        /// <summary>
        /// Same pattern for a TeltaNexWidgetPanel. SetSelectedCurve passes it the channel's first
        /// curve when the channel changed or when the selected curve's CollaborationType equals the
        /// panel's GraphCollaboration.
        /// </summary>
        [Description("The name of the widget panel associated with this graph.")]
        [DisplayName("Widget Panel Name")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("General")]
        [PropertyOrder(210)]
        public string WidgetPanelName
        {
            get { return _widgetPanelName; }
            set
            {
                if ((value == null) || (value == ""))
                {
                    _widgetPanelName = null; _widgetPanel = null; return;
                }
                TeltaNexFormBase frm = this.ParentForm as TeltaNexFormBase;
                if (frm != null)
                {
                    Control ctrl = frm.FindChildControl(value);
                    if ((ctrl != null) && (ctrl is TeltaNexWidgetPanel))
                    {
                        _widgetPanelName = value; ;
                        _widgetPanel = (TeltaNexWidgetPanel)ctrl;
                    }
                }
                _widgetPanelName = value;
            }
        }
        protected string _widgetPanelName;
        protected TeltaNexWidgetPanel _widgetPanel;


        /// <summary>
        /// A second widget panel, resolved and notified exactly like WidgetPanelName.
        /// </summary>
        [Description("The name of the secondary widget panel associated with this graph.")]
        [PropertyOrder(220)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("General")]
        [DisplayName("Widget Panel-B Name")]
        public string WidgetPanelBName
        {
            get { return _widgetPanelBName; }
            set
            {
                if ((value == null) || (value == ""))
                {
                    _widgetPanelBName = null; _widgetPanelB = null; return;
                }
                TeltaNexFormBase frm = this.ParentForm as TeltaNexFormBase;
                if (frm != null)
                {
                    Control ctrl = frm.FindChildControl(value);
                    if ((ctrl != null) && (ctrl is TeltaNexWidgetPanel))
                    {
                        _widgetPanelBName = value; ;
                        _widgetPanelB = (TeltaNexWidgetPanel)ctrl;
                    }
                }
                _widgetPanelBName = value;
            }
        }
        protected string _widgetPanelBName;
        protected TeltaNexWidgetPanel _widgetPanelB;
        #endregion

        #endregion

        #region Graph Curve Properties
        // static so display won't flag shen there's a curve type mismatch
        public static StateVariable _bogusFreqSV = new BogusFreqSV();
        /// <summary>
        /// Shared by every graph. Its Min and Max bound MinGain and MaxGain, and the gain string
        /// getters reset its UnitType before use because any graph may have changed it.
        /// </summary>
        public static StateVariable _bogusGainSV = new BogusGainSV();

        [DisplayName("Channel Count")]
        [DescriptionAttribute("The number of channels currently in the graph.")]
        [PropertyOrder(100)]
        [Category("\t\t\t\t\t\tGraph")]
        public int ChannelCount
        {
            get { return _numChannels; }
        }

        /// <summary>
        /// Only records the number; no channel is created. AddNewChannel and
        /// SpawnGraphCurveHierarchy size the channel array from it, so it must be set before either
        /// is called.
        /// </summary>
        public void SetChannelCount(int count) { _numChannels = count; }


        [PropertyOrder(102)]
        [DisplayName("Channel Visibility")]
        [DescriptionAttribute("How many channels should be visible?")]
        [Category("\t\t\t\t\t\tGraph")]
        public ChannelVisibility ChannelVisibility { get { return _channelVisibility; } set { _channelVisibility = value; UpdateChannelVisibility(); } }

        /// <summary>
        /// Returns new EQChannel instances, each constructed from the matching entry of Channels;
        /// the graph's own array is not changed.
        /// </summary>
        private List<EQChannel> GetCopyGraphChannels()
        {
            List<EQChannel> chs = new List<EQChannel>();
            foreach (EQChannel ch in Channels)
            {
                chs.Add(new EQChannel(ch));
            }
            return chs;
        }

        /// <summary>
        /// With ALL_VISIBLE every channel is visible; otherwise only the selected channel is, so
        /// none is visible while nothing is selected.
        /// </summary>
        private void UpdateChannelVisibility()
        {
            foreach (EQChannel channel in _channels)
            {
                channel.IsVisible = (_channelVisibility == ChannelVisibility.ALL_VISIBLE) || (channel == _selectedChannel);
            }
        }

        [DescriptionAttribute("The number of Parametric curves currently in each channel.")]
        [Category("\t\t\t\t\t\tGraph")]
        [PropertyOrder(104)]
        [DisplayName("Parametric/Channel Count")]
        public int NumParametricCurvesPerChannel { get { return _numParametricCurvesPerChannel; } }
        /// <summary>
        /// These setters only record the per-channel curve layout that SpawnGraphCurveHierarchy and
        /// AddNewChannel build from and WriteProperties persists; no curves are added or removed.
        /// </summary>
        public void SetNumParametricCurvesPerChannel(int count) { _numParametricCurvesPerChannel = count; }


        [PropertyOrder(104)]
        [Category("\t\t\t\t\t\tGraph")]
        [DisplayName("Crossover/Channel Count")]
        [DescriptionAttribute("The number of Crossover/Bandpass curves currently in each channel.")]
        public int NumCrossoverCurvesPerChannel { get { return _numCrossoverCurvesPerChannel; } }
        public void SetNumCrossoverCurvesPerChannel(int count) { _numCrossoverCurvesPerChannel = count; }


        [DisplayName("DeEsser/Channel Count")]
        [Category("\t\t\t\t\t\tGraph")]
        [DescriptionAttribute("The number of DeEsser curves currently in each channel.")]
        [PropertyOrder(104)]
        public int NumDeEsserCurvesPerChannel { get { return _numDeEsserCurvesPerChannel; } }
        public void SetNumDeEsserCurvesPerChannel(int count) { _numDeEsserCurvesPerChannel = count; }

        [DescriptionAttribute("The number of FIR curves currently in each channel.")]
        [Category("\t\t\t\t\t\tGraph")]
        [PropertyOrder(104)]
        [DisplayName("FIR/Channel Count")]
        public int NumFIRCurvesPerChannel { get { return _numFIRCurvesPerChannel; } }
        public void SetNumFIRCurvesPerChannel(int count) { _numFIRCurvesPerChannel = count; }


        [DescriptionAttribute("Should bandpass curves be in the selector panels?")]
        [Category("\t\t\t\t\t\tGraph")]
        [PropertyOrder(106)]
        [DisplayName("Bandpass in Selector")]
        public bool BandpassInSelector
        {
            get { return _bandpassInSelector; }
            set
            {
                _bandpassInSelector = value;
            }
        }

        /// <summary>
        /// Returns -1 when nothing is selected; otherwise the curve's graph-wide CurveIndex, not
        /// its band number within the channel.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedCurveIndex
        {
            get
            {
                if (_selectedCurve == null)
                    return -1;
                return _selectedCurve.CurveIndex;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TeltaNexEQCurve SelectedCurve
        {
            get { return _selectedCurve; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EQChannel SelectedChannel
        {
            get { return _selectedChannel; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TeltaNexControlBlock SelectedBlock
        {
            get { return _selectedBlock; }
        }


        [Category("\t\t\t\t\t\tGraph")]
        [Browsable(false)]
        [PropertyOrder(120)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DisplayName("Channels")]
        public EQChannel[] Channels
        {
            get { return _channels; }
            set
            {
                // Null becomes an empty array. A non-empty array selects and flags its first
                // channel, resizes all curves to the plot and rebuilds that channel's control
                // blocks. An empty array only clears the count and the selected channel.
                _channels = value ?? new EQChannel[0];

                if (_channels != null && _channels.Length > 0)
                {
                    _numChannels = _channels.Length;
                    _selectedChannel = _channels[0];
                    _selectedChannel.IsSelected = true;
                    PropagateMargins();
                    RedoControlBlocks();
                }
                else
                {
                    _numChannels = 0;
                    _selectedChannel = null;
                }
            }
        }

        /// <summary>
        /// The info snapshot is refreshed only for parametric curves; any other curve type, or
        /// null, keeps the previous CopiedCurveInfo.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TeltaNexEQCurve CopiedCurve
        {
            get { return _copiedCurve; }
            set
            {
                _copiedCurve = value;
                TeltaNexParametricEQCurve asParamCurve = _copiedCurve as TeltaNexParametricEQCurve;
                if (asParamCurve != null)
                {
                    _copiedCurveInfo = new TELTANEX.VALRIBEX.Controls.Graphs.EQCurveInfo(asParamCurve);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TELTANEX.VALRIBEX.Controls.Graphs.EQCurveInfo CopiedCurveInfo
        {
            get { return _copiedCurveInfo; }
        }

        /// <summary>
        /// Central selection routine used by clicks, linked panels and loading. A call whose sender
        /// is this graph is ignored, which stops the echo when panels call back. It deselects the
        /// old curve and picks the channel by number and the curve by band index; a band that is
        /// not selectable keeps the previous curve. Blocks are rebuilt when the channel changed.
        /// Panels and OnSelectionChanged are then notified, with this graph as sender when none was
        /// given.
        /// </summary>
        public void SetSelectedCurve(int bandNumber, int channelNumber, Control sender)
        {

            if (sender == this)
            {
                return;
            }
            if (_selectedCurve != null)
            {
                _selectedCurve.IsSelected = false;
            }
            bool channeHasChanged = false;
            if (_selectedChannel == null)
            {
                channeHasChanged = true;
            }
            else
            {
                if (_selectedChannel.ChannelNumber != channelNumber)
                {
                    _selectedChannel.IsSelected = false;

                    channeHasChanged = true;
                }
            }
            // Selection is cleared before it is resolved again, so an out-of-range channel number
            // leaves no channel or curve selected.
            _selectedChannel = null;
            TeltaNexEQCurve previousSelectedCurve = _selectedCurve;
            _selectedCurve = null;
            if ((_channels != null) && (_channels.Length > 0) && (channelNumber < _channels.Length) && (channelNumber >= 0))
            {
                _selectedChannel = _channels[channelNumber];
                _selectedChannel.IsSelected = true;

                if (_selectedChannel.Curves != null && _selectedChannel.Curves.Length > bandNumber)
                {
                    if (_selectedChannel[bandNumber].IsSelectable)
                    {
                        _selectedCurve = _selectedChannel[bandNumber];
                    }
                    else
                    {
                        // When the channel changed, the curve kept here can belong to the
                        // previously selected channel.
                        _selectedCurve = previousSelectedCurve;
                    }
                    if (_selectedCurve != null)
                    {
                        _selectedCurve.IsSelected = true;
                    }
                }
            }

            UpdateChannelVisibility();

            // _blocks is null only before the first rebuild or after disposal, so this also covers
            // the very first selection.
            if (channeHasChanged || _blocks == null)
            {
                _selectedBlock = null;
                RedoControlBlocks();
            }
            // A selection driven by another control discards the block chosen by a click, so the
            // loop below picks the block that belongs to the new curve.
            if (sender != null)
            {
                _selectedBlock = null;
            }
            if (_selectedCurve != null && _blocks != null && _selectedBlock == null)
            {
                foreach (var block in _blocks)
                {
                    // Takes the first drawable block of the curve; for crossover and FIR curves
                    // that is the lowpass block.
                    if (block.Curve == _selectedCurve && block.Curve.IsWorthDrawing)
                    {
                        _selectedBlock = block;
                        break;
                    }
                }
            }

            if (_selectedCurve != null)
            {
                // Panels get this graph as sender when the call had none, so their callbacks into
                // this graph hit the sender == this guard and return.
                Control theSender = (sender == null) ? (Control)this : sender;
                // Widget panels receive the channel's first curve, not the selected curve.
                TeltaNexEQCurve firstCurve = _selectedChannel.GetFirstCurve();
                if (_selectorPanel != null)
                {
                    if (channeHasChanged)
                        _selectorPanel.ResetChannelMapping(_selectedChannel);
                    _selectorPanel.SetSelectedBand(bandNumber, channelNumber, theSender);
                }

                if (_channelSelector != null)
                {
                    _channelSelector.SetSelectedChannel(channelNumber, theSender);
                }

                if (_widgetPanel != null)
                {
                    if (channeHasChanged || _selectedCurve.CollaborationType == _widgetPanel.GraphCollaboration)
                        SetWidgetPanelsActiveCurve(_widgetPanel, firstCurve, theSender);
                }
                if (_widgetPanelB != null)
                {
                    if (channeHasChanged || _selectedCurve.CollaborationType == _widgetPanelB.GraphCollaboration)
                        SetWidgetPanelsActiveCurve(_widgetPanelB, firstCurve, theSender);
                }
            }

            if ((OnSelectionChanged != null) && (_selectedCurve != null))
            {
                CurveSelectionEventArgs args = new CurveSelectionEventArgs(this, _selectedCurve);
                OnSelectionChanged.Invoke(this, args);
            }
            InvalidateEx();
        }


        /// <summary>
        /// Selects the first curve of the channel through SetSelectedCurve. A valid channel without
        /// a first curve changes nothing. An invalid number clears the channel and curve without
        /// repainting, rebuilding blocks or notifying panels.
        /// </summary>
        public void SetSelectedChannel(int channelNumber, Control sender)
        {

            if (sender == this)
            {
                return;
            }

            if ((_channels != null) && (_channels.Length > 0) && (channelNumber < _channels.Length) && (channelNumber >= 0))
            {
                var cha = _channels[channelNumber];

                var curve = cha.GetFirstCurve();
                if (curve != null)
                    SetSelectedCurve(curve.BandNumber, cha.ChannelNumber, sender);
            }
            else
            {
                _selectedChannel = null;
                _selectedCurve = null;
            }
        }

        private void SetWidgetPanelsActiveCurve(TeltaNexWidgetPanel wp, TeltaNexEQCurve curve, Control sender)
        {
            if (wp != null && curve != null)
                wp.SetActiveCurve(curve.CurveIndex, sender);
        }


        /// <summary>
        /// Zero-based; returns 0 when nothing is selected, the same as for channel 0. The setter
        /// selects with no sender, so linked panels are notified.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedChannelNumber
        {
            get
            {
                if (_selectedChannel == null)
                    return 0;

                return _selectedChannel.ChannelNumber;
            }
            set
            {
                SetSelectedChannel(value, null);
            }
        }

        /// <summary>
        /// One-based view for the property grid, returning 1 when nothing is selected. Values
        /// outside 1 to the channel count are ignored.
        /// </summary>
        [PropertyOrder(130)]
        [Category("\t\t\t\t\t\tGraph")]
        [DisplayName("Selected Channel Number")]
        [DescriptionAttribute("The currently selected channel -- for panel debugging.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedChannelNumberUser
        {
            get
            {
                if (_selectedChannel == null)
                    return 1;

                return _selectedChannel.ChannelNumber + 1;
            }
            set
            {
                if (value > 0 && _channels != null && value <= _channels.Length)
                    SetSelectedChannel(value - 1, null);
            }
        }

        /// <summary>
        /// Returns the first curve in array order that is a TeltaNexParametricEQCurve, including
        /// subclasses, or null for a null or empty channel.
        /// </summary>
        public TeltaNexEQCurve GetFirstPeq(EQChannel channel)
        {
            if (channel != null && channel.Curves != null && channel.Curves.Length > 0)
            {
                foreach (TeltaNexEQCurve curve in channel.Curves)
                {
                    if (curve is TeltaNexParametricEQCurve)
                    {
                        return curve;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetFirstPeq for TeltaNexCrossoverCurve.
        /// </summary>
        public TeltaNexEQCurve GetFirstCrossover(EQChannel channel)
        {
            if (channel != null && channel.Curves != null && channel.Curves.Length > 0)
            {
                foreach (TeltaNexEQCurve curve in channel.Curves)
                {
                    if (curve is TeltaNexCrossoverCurve)
                    {
                        return curve;
                    }
                }
            }
            return null;
        }

        public TeltaNexEQCurve GetFirstCrossover()
        {
            if (_selectedChannel != null)
            {
                return GetFirstCrossover(_selectedChannel);
            }
            return null;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GraphDragType GraphDragMode { get { return _dragMode; } }


        [DisplayName("Sample Rate")]
        [PropertyOrder(140)]
        [Category("\t\t\t\t\t\tGraph")]
        [DescriptionAttribute("The interval at which the curve is sampled in pixels.")]
        public int SampleRate
        {
            get { return _sampleRate; }
            // Only values 1 to 5 are stored and mark curves stale, but the graph repaints on every
            // assignment.
            set { if (value > 0 && value < 6) { _sampleRate = value; this.SetCurvesStale(); } this.InvalidateEx(); }
        }

        [DisplayName("Interaction Disabled")]
        [PropertyOrder(150)]
        [Category("\t\t\t\t\t\tGraph")]
        [DescriptionAttribute("Disables user interaction.")]
        [DefaultValue(false)]
        public bool InteractionDisabled { get { return _interactionDisabled; } set { _interactionDisabled = value; } }

        [Browsable(false)]
        public bool ParentGraphInDesignMode
        {
            get
            {
                return this.DesignMode;
            }
        }

        /// <summary>
        /// Setting true switches on user-painted, double-buffered drawing; setting false leaves
        /// those styles in place. While true, AttachSVBuddies treats a dropped variable as a new
        /// channel without asking.
        /// </summary>
        [Browsable(false)]
        public bool IsContainedInFormsHost
        {
            get { return _isContainedInFormsHost; }
            set
            {
                _isContainedInFormsHost = value;
                
                if (value)
                    this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            }
        }

        [Browsable(false)]
        public bool IsHitTestVisible { get; set; }

        [Browsable(false)]
        public bool IsFrequencyLocked { get; set; }

        [Browsable(false)]
        public float FrequecnyBlockDragRestrictInPixels { get; set; }

        #endregion

        #endregion

        #region Protected member variables

        /// <summary>
        /// These per-channel counts are the template every channel is built from, not a tally of
        /// curves that currently exist.
        /// </summary>
        protected int _numChannels;
        protected int _numParametricCurvesPerChannel;
        protected int _numCrossoverCurvesPerChannel;
        protected int _numDeEsserCurvesPerChannel;
        protected int _numFIRCurvesPerChannel;
        protected bool _bandpassInSelector;
        protected ChannelVisibility _channelVisibility;

        /// <summary>
        /// Set whenever plot geometry or composite styling changes.
        /// </summary>
        protected bool _compositeCurveStale;

        protected float _sumCurveThickness;
        protected float _compositeCurveThickness;
        
        protected bool _interactionDisabled;

        /// <summary>
        /// Set by OnMouseDown: CURVE when a nub or the 0 dB band was hit, BLOCK when a block was
        /// hit, otherwise NONE. OnMouseMove drags only in these modes, and OnMouseUp resets it.
        /// </summary>
        protected GraphDragType _dragMode;


        protected EQChannel _selectedChannel;
        protected TeltaNexEQCurve _selectedCurve;
        protected TeltaNexEQCurve _copiedCurve;
        protected TELTANEX.VALRIBEX.Controls.Graphs.EQCurveInfo _copiedCurveInfo;
        protected TeltaNexControlBlock _selectedBlock;

        /// <summary>
        /// State for DeltaDragSelectedCurve: the last point passed to Drag, the last mouse
        /// position, and the fractional remainders carried between moves. OnMouseUp clears
        /// _previousDragisValid, so each drag starts again from the nub.
        /// </summary>
        protected bool _previousDragisValid;
        protected PointF _previousActualCurve;
        protected int _previousMouseDragPointX;
        protected int _previousMouseDragPointY;
        protected double _deltaRoundoffX;
        protected double _deltaRoundoffY;

        /// <summary>
        /// Alert text used while the graph has no channels.
        /// </summary>
        protected static string s_unattachedChString = "No channels in graph";
        protected bool _isContainedInFormsHost;

        #endregion

        #region Collaboration methods

        /// <summary>
        /// Adds items for the selected curve, when it is writeable, to the inherited context menu
        /// strip. Parametric curves with an ACTIVE state variable get an active/inactive toggle,
        /// and curves that are being drawn get a reset item.
        /// </summary>
        public override void SetupContextMenu()
        {
            if (_selectedCurve != null && _selectedCurve.IsWriteable)
            {
                if (_selectedCurve is TeltaNexParametricEQCurve)
                {
                    TELTANEX.VALRIBEX.Storage.StateVariable activeSV = _selectedCurve.GetPrimarySV(TeltaNexParametricEQCurve.SvType.ACTIVE);
                    if (activeSV != null)
                    {
                        ToolStripMenuItem activeMenuItem = new ToolStripMenuItem();
                        // The caption reflects the Active state at the time the menu is built.
                        activeMenuItem.Text = (_selectedCurve.Active) ? "Set Selected Inactive" : "Set Selected Active";
                        activeMenuItem.Click += new EventHandler(ToggleActive);
                        _contexMenuStrip.Items.Add(activeMenuItem);
                    }
                }
                if (_selectedCurve.IsWorthDrawing)
                {
                    ToolStripMenuItem resetMenuItem = new ToolStripMenuItem();
                    resetMenuItem.Text = "Reset Selected Curve";
                    resetMenuItem.Click += new EventHandler(ResetCurve);
                    _contexMenuStrip.Items.Add(resetMenuItem);
                }
            }
        }
        private void ToggleActive(object sender, EventArgs e)
        {
            if (_selectedCurve != null)
            {
                _selectedCurve.Active = !(_selectedCurve.Active);
            }
        }

        /// <summary>
        /// In an array calibration panel only parametric curves are reset, through
        /// ResetSpacedCurve(false); other curve types are left unchanged there.
        /// </summary>
        private void ResetCurve(object sender, EventArgs e)
        {
            if (_selectedCurve != null)
            {
                if (InArrayCalibrationPanel)
                {
                    var asParamCurve = _selectedCurve as TeltaNexParametricEQCurve;

                    if (asParamCurve != null)
                        asParamCurve.ResetSpacedCurve(false);
                }

                else
                    _selectedCurve.ResetCurve();
            }
        }

        /// <summary>
        /// Collaboration links need the parent form, which may not be reachable yet when this
        /// control is parented inside a container that is not on a form. If the form is found, the
        /// callbacks are registered now; otherwise ancestor_ParentChanged is hooked on the parent
        /// and climbs one level per event until a form appears. Only live controls do this.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            if (this.Parent != null && LiveControl)
            {
                Form frm = this.ParentForm;
                if (frm != null)
                    AddCollaborationCallbacks(frm);
                else
                    this.Parent.ParentChanged += new EventHandler(ancestor_ParentChanged);
            }
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Short bandaid hack while we get under way integrating WPF shells with C# .NET.  Otherwise the blocks are not sized correctly
        /// </summary>
        public void FixParentChangedForWPF()
        {
            // Unhooks the handler from the immediate parent only; a handler already moved to a
            // higher ancestor stays registered.
            if (this.Parent != null)
                this.Parent.ParentChanged -= new EventHandler(ancestor_ParentChanged);
        }

        /// <summary>
        /// Each firing unhooks itself from the control that raised it and then either registers the
        /// form callbacks or moves the hook one level up.
        /// </summary>
        private void ancestor_ParentChanged(object sender, EventArgs e)
        {
            Control cntl = (Control)sender;
            cntl.ParentChanged -= new EventHandler(ancestor_ParentChanged);
            Form frm = this.ParentForm;
            if (frm != null)
            {
                AddCollaborationCallbacks(frm);
            }
            else
            {
                if (cntl.Parent != null)
                {
                    cntl.Parent.ParentChanged += new EventHandler(ancestor_ParentChanged);
                }
            }
        }


        /// <summary>
        /// At run time the collaborations wait for Form.Shown so that sibling controls exist. At
        /// design time they wait for the TeltaNexFormBase FormHosted event instead.
        /// </summary>
        private void AddCollaborationCallbacks(Form parentForm)
        {
            if (!this.DesignMode)
            {
                // The handler removes itself after the first Shown, so collaborations run once per
                // form.
                parentForm.Shown += new EventHandler(parentForm_Shown);
            }
            else
            {
                if (parentForm is TeltaNexFormBase)
                {
                    TeltaNexFormBase teltanexParentForm = (TeltaNexFormBase)parentForm;
                    teltanexParentForm.FormHosted += new TeltaNexFormBase.HostFormDelegate(teltanexParentForm_FormHosted);
                }
            }
        }

        private void parentForm_Shown(object sender, EventArgs e)
        {
            DoCollaborations();
            Form frm = (Form)sender;
            frm.Shown -= new EventHandler(parentForm_Shown);
        }

        private void teltanexParentForm_FormHosted(TeltaNexFormBase frm)
        {
            DoCollaborations();
            frm.FormHosted -= new TeltaNexFormBase.HostFormDelegate(teltanexParentForm_FormHosted);
        }

        /// <summary>
        /// Runs each name setter again whose panel is still unresolved, since sibling controls
        /// exist by now. If nothing is selected yet, it selects band 0 of channel 0, which also
        /// notifies the panels, then rebuilds blocks.
        /// </summary>
        private void DoCollaborations()
        {
            if (_selectorPanelName != null && _selectorPanel == null)
            {
                SelectorPanelName = _selectorPanelName;
            }
            if (_channelSelectorName != null && _channelSelector == null)
            {
                ChannelSelectorName = _channelSelectorName;
            }
            if (_widgetPanelName != null && _widgetPanel == null)
            {
                WidgetPanelName = _widgetPanelName;
            }
            if (_widgetPanelBName != null && _widgetPanelB == null)
            {
                WidgetPanelBName = _widgetPanelBName;
            }

            if (_selectedCurve == null && _channels != null && _channels.Length > 0)
            {
                SetSelectedCurve(0, 0, null);
            }
            RedoControlBlocks();
        }

        /// <summary>
        /// Moves the selected curve by DragDelta times the mouse movement and carries fractions so
        /// small scales still move. The first call of a drag starts from the nub's current
        /// position, so the nub does not jump to the pointer. Example with DragDelta 0.25: each
        /// one-pixel step adds 0.25 to the remainder, the fourth step floors to the next whole
        /// pixel, and the remainder returns to 0.
        /// </summary>
        private void DeltaDragSelectedCurve(int newMouseDragPointX, int newMouseDragPointY)
        {
            int dragPointX;
            int dragPointY;
            if (_previousDragisValid)
            {
                // Positions are computed as doubles; the part lost by flooring is carried into the
                // next call through the roundoff fields.
                double actualX = _previousActualCurve.X + DragDelta * (newMouseDragPointX - _previousMouseDragPointX);
                double actualY = _previousActualCurve.Y + DragDelta * (newMouseDragPointY - _previousMouseDragPointY);
                dragPointX = (int)Math.Floor(actualX + _deltaRoundoffX);
                dragPointY = (int)Math.Floor(actualY + _deltaRoundoffY);
                _deltaRoundoffX += actualX - dragPointX;
                _deltaRoundoffY += actualY - dragPointY;
            }
            else
            {
                PointF? nubPosition = null;
                TeltaNexParametricEQCurve paramCurve = _selectedCurve as TeltaNexParametricEQCurve;
                if (paramCurve != null && paramCurve.Parent != null)
                    nubPosition = paramCurve.CurrentNubPosition;

                if (nubPosition.HasValue)
                {
                    dragPointX = (int)nubPosition.Value.X;
                    dragPointY = (int)nubPosition.Value.Y;
                }
                else
                {
                    dragPointX = newMouseDragPointX;
                    dragPointY = newMouseDragPointY;
                }
                _deltaRoundoffX = 0;
                _deltaRoundoffY = 0;
            }
            _selectedCurve.Drag(dragPointX, dragPointY);
            _previousActualCurve.X = dragPointX;
            _previousActualCurve.Y = dragPointY;
            _previousMouseDragPointX = newMouseDragPointX;
            _previousMouseDragPointY = newMouseDragPointY;
            _previousDragisValid = true;
        }
        #endregion

        #region Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Sets the base colors and the 570x260 default size between BeginInit and EndInit; the
        /// constructor may override all of them afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ((ISupportInitialize)this).BeginInit();
            BackColor = Color.Black;
            ForeColor = Color.White;
            this.Name = "TeltaNexEQGraph";
            Size = new Size(570, 260);
            ((ISupportInitialize)this).EndInit();
        }
        #endregion


        #region delegates and events
        /// <summary>
        /// Disposes the child controls, which include every curve added by the build methods.
        /// </summary>
        public void ResetGraphCurveHierarchy()
        {
            TELTANEX.VALRIBEX.Controls.IHProContainerHelper.DisposeChildren(Controls);
        }

        /// <summary>
        /// Raised at the end of SetSelectedCurve, and only when a curve ended up selected.
        /// </summary>
        public delegate void SelectionChangedEventHandler(object sender,CurveSelectionEventArgs args);
        public event SelectionChangedEventHandler OnSelectionChanged;

        #endregion


        #region constructor
        /// <summary>
        /// Chooses one of two default profiles. When TeltaNexControl.CreatingControlOnCCPanel is
        /// set it uses wider side margins, BY_CHANNEL coloring, a hidden composite curve, custom
        /// colors and a 400x200 size; otherwise BY_BAND coloring with the composite curve shown.
        /// The nine palette entries share alpha 200, so curves drawn in them are partly
        /// transparent.
        /// </summary>
        public TeltaNexEQGraph()
        {
            InitializeComponent();
            _controlType = eControlCompatibility.Numeric;
            SetStyle(System.Windows.Forms.ControlStyles.ContainerControl | System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            _curveColors = new Color[9];
            Format = "0.##";
            _curveColors[0] = Color.FromArgb(200, 86, 86, 255);
            _curveColors[1] = Color.FromArgb(200, 255, 86, 86);
            _curveColors[2] = Color.FromArgb(200, 86, 255, 86);
            _curveColors[3] = Color.FromArgb(200, 255, 86, 255);
            _curveColors[4] = Color.FromArgb(200, 255, 255, 86);
            _curveColors[5] = Color.FromArgb(200, 86, 255, 255);
            _curveColors[6] = Color.FromArgb(200, 255, 85, 145);
            _curveColors[7] = Color.FromArgb(200, 192, 0, 192);
            _curveColors[8] = Color.FromArgb(200, 118, 73, 78);
            this.HelpLink = "Graph_-_Frequency.htm";
            if (TeltaNexControl.CreatingControlOnCCPanel)
            {
                _marginWidth = 20;
                _marginHeight = 15;
                _gridColor = Color.FromArgb(34, 61, 111);
                _tickColor = Color.FromArgb(222, 222, 225);
                _centerlineColor = Color.FromArgb(169, 169, 200);

                _peqFillStyle = CurveFillStyle.ZERO_FILL;
                _blockHeight = 30;
                _blockWidth = 42;
                _curveColorScheme = CurveColorScheme.BY_CHANNEL;
                _showSumCurves = true;
                _showCompositeCurve = false;
                _compositeCurveStale = true;
                _sumCurveThickness = 2;
                _compositeCurveThickness = 2;
                _sumCurveColor = Color.FromArgb(200, 200, 255);
                _compositeCurveColor = Color.White;
                base.Font = new Font("Microsoft Sans Serif", 7);
                _curveFont = new Font("Estrangelo Edessa", 10);
                _blockFont = new Font("Microsoft Sans Serif", 7);
                this.ForeColor = Color.FromArgb(172, 172, 220);
                this.BackColor = Color.FromArgb(9, 9, 42);
                this.Size = new Size(400, 200);
            }
            else
            {
                _marginWidth = 15;
                _marginHeight = 15;
                _gridColor = Color.DarkSlateGray;
                _tickColor = Color.White;
                _centerlineColor = Color.DarkGray;

                _peqFillStyle = CurveFillStyle.BANDPASS_FILL;
                _blockHeight = 40;
                _blockWidth = 40;
                _curveColorScheme = CurveColorScheme.BY_BAND;
                _showSumCurves = true;
                _showCompositeCurve = true;
                _compositeCurveStale = true;
                _sumCurveThickness = 1;
                _compositeCurveThickness = 2;
                _sumCurveColor = Color.LightGray;
                _compositeCurveColor = Color.White;
                base.Font = new Font("Arial", 6);
                _curveFont = new Font("Arial", 7);
                _blockFont = new Font("Arial", 7);
            }

            // Shared by both profiles; NubThickness is assigned through its setter, which accepts
            // 1.
            IsHitTestVisible = true;
            AreEQCurvesNeededForMeasurement = true;
            AlertString = s_unattachedChString;
            DragDelta = 1;
            FrequecnyBlockDragRestrictInPixels = 0;
            NubThickness = 1;
            _isMeasurementGraphNeeded = false;
        }

        #endregion


        #region graph component-related code

        /// <summary>
        /// A channel, currently being shown in the EQGraph (there can be more than one currently visible).
        /// </summary>
        protected EQChannel[] _channels = new EQChannel[0];
        /// <summary>
        /// Pixel interval for curve sampling: 4 by default and 5 with high-performance drawing.
        /// </summary>
        protected int _sampleRate = 4;
        /// <summary>
        /// Performs the cleanup for the graph and its children.
        /// </summary>
        /// <param name="disposing">Whether or not the objects should have their Dispose() method called.</param>        
        protected override void Dispose(bool disposing)
        {            
            // Child controls are disposed first, then channels are detached and disposed, then
            // blocks. References to linked panels are only released, not disposed.
            if (disposing)
            {
                IHProContainerHelper.DisposeChildren(this.Controls);

                if (_channels != null)
                {
                    foreach (EQChannel ch in _channels)
                    {
                        ch.Detach();
                        ch.Dispose();
                    }

                    _channels = null;
                }

                if (_blocks != null)
                {
                    foreach (TeltaNexControlBlock block in _blocks)
                    {
                        block.Dispose();
                    }
                    _blocks = null;
                }

                _curveColors = null;
                _selectedChannel = null;
                _selectedCurve = null;
                _selectedBlock = null;
                _selectorPanel = null;
                _copiedCurve = null;
                _channelSelector = null;
                _widgetPanel = null;
                _widgetPanelB = null;

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the graph to an empty state. It detaches every curve and channel, disposes child
        /// controls, installs an empty channel array and zeroes all counts. Reassessing the attach
        /// mode sets the no-channels alert, and SetSelectedCurve(0, 0, null) then leaves nothing
        /// selected and builds an empty block array.
        /// </summary>
        public void ClearAllParameters()
        {
            if (Channels == null)
            {
                return;
            }
            foreach (EQChannel channel in Channels)
            {
                foreach (var curve in channel.Curves)
                {
                    curve.Detach();
                } 
                channel.Curves = null;
                channel.Detach();
            }
            ResetGraphCurveHierarchy();
            Channels = new EQChannel[0];
            SetChannelCount(0);
            _numChannels = 0;
            SetNumParametricCurvesPerChannel(0);
            SetNumCrossoverCurvesPerChannel(0);
            SetNumDeEsserCurvesPerChannel(0);
            SetNumFIRCurvesPerChannel(0);

            AssessControlAttachMode();
            SetSelectedCurve(0, 0, null);

            InvalidateEx(); 
        }

        /// <summary>
        /// Counts are given as negative numbers: -2 removes two curves of that type, while zero or
        /// any positive count removes none. The array is walked from the end, so the last curves of
        /// each type go first. Kept curves are inserted at the front to keep their order, take
        /// their old array index as BandNumber, and control blocks are rebuilt.
        /// </summary>
        public void RemoveCurves(int parametrics, int crossOvers, int deEssers, int FIRs, EQChannel channel)
        {
            if (channel == null)
            {
                return;
            }
            parametrics = (parametrics < 0) ? Math.Abs(parametrics) : 0;
            crossOvers = (crossOvers < 0) ? Math.Abs(crossOvers) : 0;
            deEssers = (deEssers < 0) ? Math.Abs(deEssers) : 0;
            FIRs = (FIRs < 0) ? Math.Abs(FIRs) : 0;
            List<TeltaNexEQCurve> theCurves = new List<TeltaNexEQCurve>();
            TeltaNexEQCurve checkCurve = null;
            for (int i = (channel.Curves.Length - 1); i >= 0 ; i--)
            {
                checkCurve = channel.Curves[i];

                if (checkCurve is TeltaNexParametricEQCurve && parametrics != 0)
                {
                    parametrics--;
                }
                else if (checkCurve is TeltaNexCrossoverCurve && crossOvers != 0)
                {
                    crossOvers--;
                }
                else if (checkCurve is TeltaNexDeEsserCurve && deEssers != 0)
                {
                    deEssers--;
                }
                else if (checkCurve is TeltaNexFIRCurve && FIRs != 0)
                {
                    FIRs--;
                }
                else
                {
                    theCurves.Insert(0, checkCurve);
                    checkCurve.BandNumber = i;
                }
            }
            channel.Curves = theCurves.ToArray();
            RedoControlBlocks();
        }



        /// <summary>
        /// Appends curves to a channel in the fixed order parametric, crossover, de-esser, FIR;
        /// negative counts count as zero. The channel is treated as the newest one: its curves get
        /// channel number _numChannels - 1, and their CurveIndex continues after the curves of the
        /// first _numChannels - 1 channels. Example: with three channels of 4 curves each, new
        /// curves start at index 8. New parametric curves get 10 dB and a center of
        /// 40·2^_numChannels Hz, which is 160 Hz for two channels.
        /// </summary>
        public void AddNewCurves(int parametrics, int crossOvers, int deEssers, int fIRs, EQChannel channel, bool useRALRAREXPeqCurves = false)
        {
            if (parametrics < 0)
            {
                parametrics = 0;
            }
            if (crossOvers < 0)
            {
                crossOvers = 0;
            }
            if (deEssers < 0)
            {
                deEssers = 0;
            }
            if (fIRs < 0)
            {
                fIRs = 0;
            }
            int numCurves = parametrics + crossOvers + deEssers + fIRs;
            if (channel == null)
            {
                return;
            }
            IDesignerHost host = (IDesignerHost)this.Container;

            Point locationPoint = new Point(_marginWidth, _marginHeight);
            Size size = new Size(GraphWidth, GraphHeight);
            // Existing curves are copied to the front of a larger array; a channel with no curves
            // gets an array holding only the new ones.
            TeltaNexEQCurve[] tempHold = new TeltaNexEQCurve[numCurves];

            int oldSize = 0;
            if (channel.Curves != null && channel.Curves.Length != 0)
            {
                oldSize = channel.Curves.Length;
                TeltaNexEQCurve[] oldCurveHold = new TeltaNexEQCurve[channel.Curves.Length];
                oldCurveHold = channel.Curves;
                tempHold = new TeltaNexEQCurve[channel.Curves.Length + numCurves];
                for (int i = 0; i < oldCurveHold.Length; i++)
                {
                    tempHold[i] = oldCurveHold[i];
                }
            }
            channel.Curves = tempHold;
            int firstCurveIndex = 0;
            for (int c = 0; _channels != null && c < _numChannels - 1 && c < _channels.Length; c++)
            {
                if (_channels[c] != null && _channels[c].Curves != null)
                    firstCurveIndex += _channels[c].Curves.Length;
            }

            for (int i = oldSize; i < channel.Curves.Length; i++)
            {
                TeltaNexEQCurve curve = null;
                if (parametrics != 0)
                {
                    // The flag selects the alternate classes for parametric and crossover curves
                    // only; de-esser and FIR curves always use the standard types.
                    curve = CreateEQCurveComponent(host, (useRALRAREXPeqCurves) ? typeof(TeltaNexRalrarexParametricEQCurve) : typeof(TeltaNexParametricEQCurve), i);
                    TeltaNexParametricEQCurve paraCurve = curve as TeltaNexParametricEQCurve;
                    paraCurve.GainDB = 10;
                    paraCurve.CenterFreq = (float)Math.Pow(2, _numChannels) * 40;
                    parametrics--;
                }
                else if (crossOvers != 0)
                {
                    curve = CreateEQCurveComponent(host, (useRALRAREXPeqCurves) ? typeof(TeltaNexRalrarexCrossoverCurve) : typeof(TeltaNexCrossoverCurve), i);
                    crossOvers--;
                }
                else if (deEssers != 0)
                {
                    curve = CreateEQCurveComponent(host, typeof(TeltaNexDeEsserCurve), i);
                    deEssers--;
                }
                else if (fIRs != 0)
                {
                    curve = CreateEQCurveComponent(host, typeof(TeltaNexFIRCurve), i);
                    curve.ParentGraph = this;
                    fIRs--;
                }
                else
                    break;
                tempHold[i] = curve;
                curve.ParentGraph = this;
                curve.ParentChannel = channel;
                curve.CurveIndex = firstCurveIndex + i;
                curve.BandNumber = i;
                curve.ChannelNumber = _numChannels - 1;
                switch (_curveColorScheme)
                {
                    case CurveColorScheme.BY_INDEX:
                        curve.Color = this.CurveColors[curve.CurveIndex % this.CurveColors.Length];
                        break;
                    case CurveColorScheme.BY_CHANNEL:
                        curve.Color = this.CurveColors[curve.ChannelNumber % this.CurveColors.Length];
                        break;
                    case CurveColorScheme.BY_BAND:
                        curve.Color = this.CurveColors[curve.BandNumber % this.CurveColors.Length];
                        break;
                    default: break;
                }
                curve.Enabled = false;
                curve.Visible = false;
                this.Controls.Add(curve);
                curve.Location = locationPoint;
                curve.Size = size;
            }
        }

        /// <summary>
        /// Instantiates the curve type through its public parameterless constructor and labels it
        /// with its one-based position in the channel.
        /// </summary>
        private TeltaNexEQCurve CreateEQCurveComponent(IDesignerHost host, Type type, int counter)
        {
            TeltaNexEQCurve curve = null;

            ConstructorInfo ctorInfo = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, new Type[0], null);
            curve = ctorInfo.Invoke(new object[0]) as TeltaNexEQCurve;
            curve.CurveLabel = (counter + 1).ToString();
            return curve;
        }

        /// <summary>
        /// Makes a new collection of channels.
        /// </summary>
        public void AddNewChannel(bool useRALRAREXPeqCurves = false)
        {
            // SetChannelCount must have been raised first: the new channel takes number
            // _numChannels - 1, and the array is resized to _numChannels with the old entries
            // copied over. Example: with two channels and the count set to 3, the new channel is
            // number 2, labelled "Ch. 3". Its curves follow the current per-channel counts.
            IDesignerHost host = (IDesignerHost)this.Container;

            Point locationPoint = new Point(_marginWidth, _marginHeight);
            Size size = new Size(GraphWidth, GraphHeight);



            EQChannel newChannel = new EQChannel();
            newChannel.SuspendLayout();
            newChannel.ParentGraph = this;
            newChannel.ChannelNumber = _numChannels - 1;
            newChannel.SumCurveColor = _sumCurveColor;
            newChannel.SumCurveThickness = _sumCurveThickness;
            newChannel.ChannelColor = CurveColors[newChannel.ChannelNumber % CurveColors.Length];
            newChannel.ChannelLabel = "Ch. " + (newChannel.ChannelNumber + 1).ToString();
            AddNewCurves(_numParametricCurvesPerChannel, _numCrossoverCurvesPerChannel, _numDeEsserCurvesPerChannel, _numFIRCurvesPerChannel, newChannel, useRALRAREXPeqCurves);


            EQChannel[] tempHold = new EQChannel[_channels.Length];
            tempHold = _channels;
            _channels = new EQChannel[_numChannels];
            int x;
            for (x = 0; x < tempHold.Length; x++)
            {
                _channels[x] = tempHold[x];
            }

            newChannel.ResumeLayout(false);

            _channels[_numChannels - 1] = newChannel;
        }

        /// <summary>
        /// Keeps the first Channels.Length - numChannels channels and assigns them through
        /// Channels, which reselects channel 0 and rebuilds blocks. The selection is then cleared
        /// and blocks are rebuilt again, this time empty because no channel is selected.
        /// </summary>
        public void RemoveChannels(int numChannels)
        {
            if (numChannels == 0)
            {
                return;
            }
            EQChannel[] cleanedChannels = new EQChannel[Channels.Length - numChannels];
            for (int i = 0; i < (Channels.Length - numChannels); i++)
            {
                cleanedChannels[i] = Channels[i];
            }
            Channels = cleanedChannels;
            _selectedChannel = null;
            _selectedCurve = null;
            _selectedBlock = null;

            RedoControlBlocks();
         }

       
        /// <summary>
        /// Rebuilds the whole hierarchy from _numChannels and the four per-channel counts. Existing
        /// curves and channels are first detached and disposed, and Controls is cleared. Each
        /// channel gets curves in the order parametric, crossover, de-esser, FIR. CurveIndex keeps
        /// counting across channels, and layout is suspended while building. Storage is marked
        /// dirty at the end.
        /// </summary>
        public void SpawnGraphCurveHierarchy()
        {
            IDesignerHost host = (IDesignerHost)this.Container;

            this.SuspendLayout();

            if (_channels != null)
            {
                foreach (EQChannel ch in _channels)
                {
                    ch.Detach();

                    if (ch.Curves != null)
                        foreach (TeltaNexEQCurve cv in ch.Curves)
                        {
                            cv.Detach();
                            cv.Dispose();
                        }

                    ch.Dispose();
                }
                _channels = null;
            }

            this.Controls.Clear();

            Point locationPoint = new Point(_marginWidth, _marginHeight);
            Size size = new Size(GraphWidth, GraphHeight);
            _channels = new EQChannel[_numChannels];


            int counter = 0;
            for (int ch = 0; ch < _numChannels; ch++)
            {
                EQChannel newChannel = null;
                newChannel = new EQChannel();
                newChannel.SuspendLayout();
                _channels[ch] = newChannel;
                newChannel.ParentGraph = this;
                newChannel.ChannelNumber = ch;
                newChannel.SumCurveColor = _sumCurveColor;
                newChannel.SumCurveThickness = _sumCurveThickness;
                newChannel.ChannelColor = CurveColors[newChannel.ChannelNumber % CurveColors.Length];
                newChannel.ChannelLabel = "Ch. " + (newChannel.ChannelNumber + 1).ToString();

                int numPeqs = _numParametricCurvesPerChannel + _numCrossoverCurvesPerChannel + _numDeEsserCurvesPerChannel + _numFIRCurvesPerChannel;
                TeltaNexEQCurve[] channelCurves = new TeltaNexEQCurve[numPeqs];
                _channels[ch].Curves = channelCurves;
                int paraCounter = 0;
                int crossCounter = 0;
                int deEssCounter = 0;
                int firCounter = 0;
                for (int eq = 0; eq < numPeqs; eq++)
                {
                    TeltaNexEQCurve curve = null;

                    if (paraCounter < _numParametricCurvesPerChannel)
                    {
                        paraCounter++;
                        curve = CreateEQCurveComponent(host, typeof(TeltaNexParametricEQCurve), eq);
                        TeltaNexParametricEQCurve paraCurve = curve as TeltaNexParametricEQCurve;
                        paraCurve.GainDB = 10;
                        // The center uses the graph-wide counter, giving 40, 80, 160 Hz and so on;
                        // the first parametric curve of channel 1 continues the doubling where
                        // channel 0 stopped.
                        paraCurve.CenterFreq = (float)Math.Pow(2, counter) * 40;

                    }
                    else if (crossCounter < _numCrossoverCurvesPerChannel)
                    {
                        crossCounter++;
                        curve = CreateEQCurveComponent(host, typeof(TeltaNexCrossoverCurve), eq);
                    }
                    else if (deEssCounter < _numDeEsserCurvesPerChannel)
                    {
                        deEssCounter++;
                        curve = CreateEQCurveComponent(host, typeof(TeltaNexDeEsserCurve), eq);
                    }
                    else
                    {
                        // Any slot left after the other three counts becomes an FIR curve.
                        firCounter++;
                        curve = CreateEQCurveComponent(host, typeof(TeltaNexFIRCurve), eq);
                    }

                    channelCurves[eq] = curve;
                    curve.ParentGraph = this;
                    curve.ParentChannel = newChannel;
                    curve.CurveIndex = counter;
                    curve.BandNumber = eq;
                    curve.ChannelNumber = ch;
                    switch (_curveColorScheme)
                    {
                        case CurveColorScheme.BY_INDEX:
                            curve.Color = this.CurveColors[curve.CurveIndex % this.CurveColors.Length];
                            break;
                        case CurveColorScheme.BY_CHANNEL:
                            curve.Color = this.CurveColors[curve.ChannelNumber % this.CurveColors.Length];
                            break;
                        case CurveColorScheme.BY_BAND:
                            curve.Color = this.CurveColors[curve.BandNumber % this.CurveColors.Length];
                            break;
                        default: break;
                    }
                    curve.Enabled = false;
                    curve.Visible = false;
                    this.Controls.Add(curve);
                    curve.Location = locationPoint;
                    curve.Size = size;
                    counter++;
                }

                newChannel.ResumeLayout(false);
            }
            this.ResumeLayout(false);
            TeltaNexStorage.IsDirty = true;
        }
        #endregion

        #region property access

        /// <summary>
        /// Returns the graph itself so the Addresses entry can open EQGraphEditor on it;
        /// assignments are ignored.
        /// </summary>
        [Editor("TELTANEX.VALRIBEX.Graphs.EQGraphEditor", typeof(UITypeEditor))]
        [Category("\t\t\t\t\t\t\tParameters"), PropertyOrder(100)]
        [DisplayName("Addresses")]
        [DescriptionAttribute("The addresses for the parameters attached to the graph hierarchy.")]
        [TypeConverter(typeof(ThisEQGraphConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TeltaNexRefreshPropertyGridOnChanged]
        public TeltaNexSVControl ThisEQGraph
        {
            get { return this; }
            set { }
        }

        #endregion


        #region overrides


        /// <summary>
        /// Combines the channel states. Any Detached channel makes the graph Detached; otherwise
        /// any Unattached channel makes it Unattached; otherwise it is Attached. No channels means
        /// Unattached with the no-channels alert. The shared s_alertBuilder is emptied before the
        /// channels are assessed; any text it holds afterwards becomes AlertString and is then
        /// cleared.
        /// </summary>
        public override void AssessControlAttachMode()
        {
            base.AssessControlAttachMode();
            if (s_alertBuilder.Length > 0)
            {
                s_alertBuilder.Remove(0, s_alertBuilder.Length);
            }
            if (_channels == null || _channels.Length == 0)
            {
                _controlAttachMode = ControlAttachMode.Unattached;
                AlertString = s_unattachedChString;
                return;
            }
            bool hasDetachedElements = false;
            bool hasUnattachedElements = false;
            foreach (EQChannel channel in Channels)
            {
                channel.AssessControlAttachMode();
                switch (channel.ControlAttachMode)
                {
                    case ControlAttachMode.Detached:
                        hasDetachedElements = true;
                        break;
                    case ControlAttachMode.Unattached:
                        hasUnattachedElements = true;
                        break;
                    default:
                        break;
                }
            }
            if (hasDetachedElements)
            {
                _controlAttachMode = ControlAttachMode.Detached;
            }
            else if (hasUnattachedElements)
            {
                _controlAttachMode = ControlAttachMode.Unattached;
            }
            else
            {
                _controlAttachMode = ControlAttachMode.Attached;
            }
            if (s_alertBuilder.Length > 0)
            {
                AlertString = s_alertBuilder.ToString();
                s_alertBuilder.Remove(0, s_alertBuilder.Length);
            }
            else
            {
                AlertString = "";
            }
            InvalidateEx();
        }

        /// <summary>
        /// Any storage object change re-evaluates the attach state, which also repaints.
        /// </summary>
        public override void ObjectChanged(object Sender, TELTANEX.VALRIBEX.Storage.Object obj, ulong type)
        {
            base.ObjectChanged(Sender, obj, type);
            AssessControlAttachMode();
        }

        /// <summary>
        /// Disposes channels and resets the per-channel counts before the base detach runs.
        /// </summary>
        public override void Detach()
        {
            if (_channels != null && _channels.Length > 0)
            {
                foreach (EQChannel channel in _channels)
                {
                    channel.Dispose();
                }
                _channels = new EQChannel[0];
            }
            _numParametricCurvesPerChannel = 0;
            _numCrossoverCurvesPerChannel = 0;
            _numDeEsserCurvesPerChannel = 0;
            _numFIRCurvesPerChannel = 0;


            base.Detach();
        }

        /// <summary>
        /// Lists each channel's items followed by its curves' items, channel by channel;
        /// HasStateVariables, AttachObjectOrNode and DropNodeList read this list.
        /// </summary>
        public override List<StateVariableItem> GetSVIList()
        {
            var svisForDump = new List<StateVariableItem>();
            foreach (EQChannel channel in Channels)
            {
                svisForDump.AddRange(channel.StateVariableItems);
                foreach (TeltaNexEQCurve curve in channel)
                {
                    svisForDump.AddRange(curve.StateVariableItems);
                }
            }
            return svisForDump;
        }

        /// <summary>
        /// Strictly used to re-initialize the graph such that channel selectors can be more easily
        /// screwed with.
        /// </summary>
        public void RedoChannelSelector()
        {
            if (_channelSelector != null)
                _channelSelector.RedoGraph();            
        }

        /// <summary>
        /// Attaches channels first, then each child control implementing IHProSVControl, all to the
        /// same storage object.
        /// </summary>
        public void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj)
        {
            foreach (EQChannel ch in _channels)
                ch.Attach(obj);

            foreach (Control ctrl in this.Controls)
            {
                if (ctrl is IHProSVControl)
                {
                    IHProSVControl svCtrl = (IHProSVControl)ctrl;
                    svCtrl.Attach(obj);
                }
            }
        }
        

        /// <summary>
        /// Depth-first search over child controls. A match on the designer site name comes first,
        /// then on Name, then the search descends into nested IHProContainer controls. The first
        /// hit is returned, or null when there is none.
        /// </summary>
        public Control FindChildControl(string name)
        {
            foreach (Control ctrl in Controls)
            {
                if (ctrl.Site != null && ctrl.Site.Name == name)
                {
                    return ctrl;
                }
                if (ctrl.Name == name)
                {
                    return ctrl;
                }

                if (ctrl is IHProContainer)
                {
                    IHProContainer container = (IHProContainer)ctrl;
                    Control childCtrl = container.FindChildControl(name);
                    if (childCtrl != null)
                    {
                        return childCtrl;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a child container based on the parent ID.
        /// </summary>
        /// <param name="parentID">ID of the parent container to search for.</param>
        /// <returns>The child container found.</returns>
        public IHProContainer FindChildContainer(string parentID)
        {
            foreach (var cont in Controls)
            {
                if (cont is IHProContainer)
                {
                    IHProContainer container = (IHProContainer)cont;
                    // Compares with the string form of each child's ParentID and searches deeper
                    // before moving on to the next sibling.
                    if (parentID.Equals(container.ParentID.ToString()))
                    {
                        return container;
                    }
                    else
                    {
                        container = container.FindChildContainer(parentID);
                        if (container != null)
                        {
                            return container;
                        }
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// The walk over child controls is delegated to IHProContainerHelper.
        /// </summary>
        public void WalkForm(FormWalkerCallback cb, object args)
        {

            IHProContainerHelper.WalkForm(Controls, cb, args);

        }

        Control.ControlCollection IHProContainer.Controls
        {
            get { return this.Controls; }
        }


        #region hidden properties

        /// <summary>
        /// Property names hidden from the property grid for this control; a new list is built on
        /// each read.
        /// </summary>
        public override System.Collections.ArrayList HiddenProperties
        {
            get
            {
                return new System.Collections.ArrayList {
                "BackgroundImage", 
                "BackgroundImageInfo", 
                "BackgroundImageTiled", 
                "Title", 
                "AccessibleDescription", 
                "AccessibleName", 
                "AccessibleRole", 
                "Cursor", 
                "RightToLeft", 
                "AllowDrop", 
                "ContextMenu", 
                "Enabled", 
                "ImeMode", 
                "Visible", 
                "DataBindings", 
                "Tag", 
                "DrawGrid", 
                "GridSize", 
                "Locked", 
                "SnapToGrid", 
                "CausesValidation", 
                "Anchor", 
                "AutoScroll", 
                "AutoScrollMargin", 
                "AutoScrollMinSize", 
                "Dock", 
                "DockPadding", 
                "AutoValidate", 
                "ContextMenuStrip", 
                "AutoSize", 
                "AutoSizeMode", 
                "Margin", 
                "MaximumSize", 
                "MinimumSize", 
                "Padding", 
                "UseWaitCursor", 
                "BorderStyle", 
                "BackgroundImageLayout", 
                "SeeFocus", 
                "HiddenProperties", 
                "FactoryHiddenProperties", 
                "DynamicHiddenProperties", 
                "MinFreq", 
                "MaxFreq", 
                "MinGain",
                "MaxGain", 
                "ValueUnit", 
                "DisplayUnits",
                "ThisSVObject", 
                "StateVariableItemsInfo", 
                "ResetParamString", 
                "InteractionDisabled", 
                "StateVariableItems",
                "TabIndex",
                "TabStop" };
            }
        }

        /// <summary>
        /// This list of strings, hold the names of the properties that we should be hidden
        /// when the control is originally placed down on a form.
        /// Note that these properties
        /// are in addition to the FactoryHiddenProperties.
        /// The hidden Properties that factory hides are likely to work across
        /// most controls.
        /// But, standard microsoft controls are generally very different and
        /// these properties will need to be added to this list in those controls
        /// to remove the extra options, unique for them, that we dont use in our product.
        /// </summary>
        public override System.Collections.ArrayList FactoryHiddenProperties
        {
            get
            {
                return new System.Collections.ArrayList {
                "BackgroundImage", 
                "BackgroundImageInfo", 
                "BackgroundImageTiled", 
                "AccessibleDescription", 
                "AccessibleName", 
                "AccessibleRole", 
                "Cursor", 
                "RightToLeft", 
                "AllowDrop", 
                "ContextMenu", 
                "ImeMode", 
                "DataBindings", 
                "Dock", 
                "DockPadding", 
                "HiddenProperties", 
                "FactoryHiddenProperties", 
                "DynamicHiddenProperties", 
                "MinFreqString", 
                "MaxFreqString", 
                "MinGainString",
                "MaxGainString", 
                "ValueUnit", 
                "DisplayUnits", 
                "Parameters", 
                "ThisEQGraphObject", 
                "ResetParamString" };
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds blocks for the selected channel only. Crossover and FIR curves get a lowpass
        /// block followed by a highpass block, and every other curve gets one; both types share the
        /// same lowpass/highpass toggle. Example: curves PEQ, crossover, PEQ give PEQ_CURVE,
        /// LOWPASS_CROSSOVER, HIGHPASS_CROSSOVER, PEQ_CURVE. New blocks are built before the old
        /// ones are disposed, and an exception while disposing is logged rather than thrown.
        /// </summary>
        internal void RedoControlBlocks()
        {
            if (_selectedChannel == null || _selectedChannel.Curves == null || _selectedChannel.Curves.Length == 0)
            {
                _blocks = new TeltaNexControlBlock[0];
                return;
            }

            this.SuspendLayout();
            int numControlBlocksNeeded = 0;
            foreach (TeltaNexEQCurve curve in _selectedChannel.Curves)
            {
                numControlBlocksNeeded += (curve is TeltaNexCrossoverCurve || curve is TeltaNexFIRCurve) ? 2 : 1;
            }
            TeltaNexControlBlock[] newBlockHold = new TeltaNexControlBlock[numControlBlocksNeeded];
            Size size = new Size(_blockWidth, _blockHeight);
            bool nextCrossoverIsHighpass = false;
            int numCurveCounter = 0;
            int curveCounter = 0;
            for (int i = 0; i < numControlBlocksNeeded; i++)
            {
                TeltaNexControlBlock block = new TeltaNexControlBlock();
                block.Size = size;
                block.ParentGraph = this;
                // numCurveCounter advances only after the last block of a curve, so a two-block
                // curve is read twice.
                TeltaNexEQCurve curve = _selectedChannel.Curves[numCurveCounter];
                block.Curve = curve;
                if (curve is TeltaNexParametricEQCurve)
                {
                    block.BlockType = BlockType.PEQ_CURVE;
                    numCurveCounter++;
                }
                else if (curve is TeltaNexCrossoverCurve)
                {
                    if (nextCrossoverIsHighpass)
                    {
                        block.BlockType = BlockType.HIGHPASS_CROSSOVER;
                        numCurveCounter++;
                    }
                    else
                    {
                        block.BlockType = BlockType.LOWPASS_CROSSOVER;
                    }
                    nextCrossoverIsHighpass = !(nextCrossoverIsHighpass);
                }
                else if (curve is TeltaNexDeEsserCurve)
                {
                    block.BlockType = BlockType.DEESSER_CURVE;            
                    numCurveCounter++;        
                }
                else if (curve is TeltaNexFIRCurve)
                {
                    if (nextCrossoverIsHighpass)
                    {
                        block.BlockType = BlockType.FIR_HIGHPASS_CURVE;

                    }
                    else
                    {
                        block.BlockType = BlockType.FIR_LOWPASS_CURVE;
                    }
                    nextCrossoverIsHighpass = !(nextCrossoverIsHighpass);
                    curveCounter++;

                    // FIR curves advance on every second FIR block, counted by curveCounter.
                    if ((float)curveCounter % 2 == 0)
                    {
                        numCurveCounter++;
                    }
                }
                else if (curve is TeltaNexMEQCurve)
                {
                    block.BlockType = BlockType.MEQ_CURVE;            
                    numCurveCounter++;
                }
                // Blocks are disabled, hidden and never added to Controls; DrawFast paints them
                // and the mouse handlers hit-test them directly.
                block.Enabled = false;
                block.Visible = false;
                newBlockHold[i] = block;            
            }
            if (_blocks != null)
            {
                try
                {
                    foreach (TeltaNexControlBlock curBlock in _blocks)
                    {
                        curBlock.Dispose();
                    }
                }
                catch (Exception e)
                {
                    EventLog.TeltaNexLog.Log(0, EventLog.logType.PROPAGATED, EventLog.logCategory.SYSTEM, EventLog.logPriority.HIGH, DateTime.Now, "TeltaNexEQGraph", e.ToString());
                }
            }
            _blocks = newBlockHold;
            this.ResumeLayout(false);
            InvalidateEx();
        }



        #region draw methods



        public void PaintTransparentBackground(Control cont, Bitmap bmp)
        {
        }

        public void CreateBackgroundImage_Reset()
        {
        }

        public override void Draw(Graphics dc)
        {
            // use this instead of base.Draw so we don't get the rounded edges
            UndoExTransparentStyle();
            DrawFast(dc);
        }

        /// <summary>
        /// Paint order, back to front: background, grid and ticks, measurement curves, control
        /// blocks, unselected visible channels then the selected channel, sum curves in the same
        /// order, nubs and labels. The selected channel always goes last so it sits on top, and
        /// nubs are skipped while interaction is disabled. In design mode only the grid and alert
        /// icon are drawn. The Graphics quality settings are saved and restored.
        /// </summary>
        public void DrawFast(Graphics dc)
        {            

            SmoothingMode oldSmoothingMode = dc.SmoothingMode;
            CompositingQuality oldCompositingQuality = dc.CompositingQuality;
            CompositingMode oldCompositingMode = dc.CompositingMode;

            if (DoHighPerformanceDrawing)
            {
                dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                dc.CompositingQuality = CompositingQuality.HighSpeed;
            }
            else
            {
                dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                dc.CompositingQuality = CompositingQuality.HighQuality;                        
            }

            dc.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

            // Highlight tints the background through the base's color matrix.
            if(Highlight)
                dc.Clear(AdjustColorNA(BackColor, highlightMatrix));
            else
                dc.Clear(BackColor);

            DrawTicksAndGrid(dc);

            if (!this.DesignMode)
            {
                if (IsMeasurementGraphNeeded && _msrmtCurveMgr != null)
                    _msrmtCurveMgr.DrawCurve(dc);

                if (AreEQCurvesNeededForMeasurement)
                {
                    if (_showBlocks && _blocks != null)
                    {
                        // Block positions are resolved on every paint, so they follow curve
                        // changes without a separate update.
                        CalculateBlockLocations();
                        foreach (TeltaNexControlBlock block in _blocks)
                        {
                            // Blocks whose curve is not worth drawing are neither positioned nor
                            // painted.
                            if (block.Curve.IsWorthDrawing)
                            {
                                block.Draw(dc);
                            }
                        }
                    }
                    // Unselected channels are drawn first so the selected channel, drawn
                    // afterwards, appears over them.
                    foreach (EQChannel ch in _channels)
                        if (!ch.IsSelected && ch.IsVisible)
                            ch.Draw(dc);

                    if (_selectedChannel != null && _selectedChannel.IsVisible)
                        _selectedChannel.Draw(dc);

                    if (_showSumCurves)
                    {
                        foreach (EQChannel ch in _channels)
                            if (!ch.IsSelected && ch.IsVisible)
                                ch.DrawSumCurve(dc);

                        if (_selectedChannel != null && _selectedChannel.IsVisible)
                            _selectedChannel.DrawSumCurve(dc);
                    }

                    // Nubs are the drag handles, so they are not drawn while interaction is
                    // disabled.
                    if (!(_interactionDisabled))
                    {
                        foreach (EQChannel ch in _channels)
                            if (!ch.IsSelected && ch.IsVisible)
                                ch.DrawNubs(dc);

                        if (_selectedChannel != null && _selectedChannel.IsVisible)
                            _selectedChannel.DrawNubs(dc);
                    }

                    foreach (EQChannel ch in _channels)
                        if (!ch.IsSelected && ch.IsVisible)
                            ch.DrawLabels(dc);

                    if (_selectedChannel != null && _selectedChannel.IsVisible)
                        _selectedChannel.DrawLabels(dc);
                }
            }

            // AlertIcon marks Unattached and AlertIconRed marks Detached; both are placed 2 px
            // from the top-right corner, offset by AlertIcon's width.
            if (!(OverrideAlert))
            {
                if (_controlAttachMode == ControlAttachMode.Unattached)
                {
                    dc.DrawImage(AlertIcon, (this.Width - AlertIcon.Width - 2), 2);
                }
                else if (_controlAttachMode == ControlAttachMode.Detached)
                {
                    dc.DrawImage(AlertIconRed, (this.Width - AlertIcon.Width - 2), 2);
                }
            }

            dc.SmoothingMode = oldSmoothingMode;
            dc.CompositingQuality = oldCompositingQuality;
            dc.CompositingMode = oldCompositingMode;            
        }

        /// <summary>
        /// Mantissas of the labelled frequencies in each decade; VertTicksPerPow picks the table,
        /// so 4 labels 1, 2, 4, 7, 10, 20, 40, 70, 100 and so on.
        /// </summary>
        private static double[] ord1 = { 1 };
        private static double[] ord2 = { 1, 3 };
        private static double[] ord3 = { 1, 2, 5 };
        private static double[] ord4 = { 1, 2, 4, 7 };
        private static double[] ord5 = { 1, 2, 3, 5, 7 };

        /// <summary>
        /// Draws the vertical grid per decade, horizontal grid lines outward from 0 dB, both axis
        /// lines, frequency and gain labels, and finally the 0 dB centerline. Each x is
        /// ConvertFreqToX plus the side margin, and each y is ConvertGainToY plus the top margin.
        /// Pens and the brush are created and disposed on every call.
        /// </summary>
        private void DrawTicksAndGrid(Graphics g)
        {
            Pen gridPen = new Pen(_gridColor);
            Pen tickPen = new Pen(_tickColor);
            SolidBrush tickBrush = new SolidBrush(_tickColor);
            Pen centerPen = new Pen(_centerlineColor);
            double gainCounter;

            if (_showGrid)
            {
                // draw the vertical grid lines--because of the spacing a few special ticks are drawn
                double freqCounter = 0;
                // freqCounter starts at 0 and steps by one decade divided by _vertGridsPerPow; the
                // step grows tenfold at 10, 100, 1000 and 10000. Only lines at or above _minFreq
                // are drawn, so with 10 per decade lines appear at 20, 30, ... 100, 200 Hz and so
                // on for the default bounds.
                while (freqCounter <= _maxFreq)
                {
                    if (freqCounter >= _minFreq)
                    {
                        int x = this._marginWidth + (int)Math.Round(ConvertFreqToX(freqCounter));
                        g.DrawLine(gridPen, x, _marginHeight, x, GraphHeight + _marginHeight);
                    }
                    if (freqCounter < 10)
                    {
                        freqCounter += (10.0 / this._vertGridsPerPow);
                    }
                    else if (freqCounter < 100)
                    {
                        freqCounter += (100.0 / this._vertGridsPerPow);
                    }
                    else if (freqCounter < 1000)
                    {
                        freqCounter += (1000.0 / this._vertGridsPerPow);
                    }
                    else if (freqCounter < 10000)
                    {
                        freqCounter += (10000.0 / this._vertGridsPerPow);
                    }
                    else if (freqCounter < 100000)
                    {
                        freqCounter += (100000.0 / this._vertGridsPerPow);
                    }
                }

                // draw the lower horiz grid lines--stop at 0dB
                gainCounter = (_minGain < 0) ? (0) : (_minGain);
                // Both loops start at 0 dB, or at the bound when 0 lies outside the range, so
                // lines are aligned to 0 dB and the 0 dB line is drawn by both loops.
                while (gainCounter <= _maxGain)
                {
                    int y = this._marginHeight + (int)Math.Round(ConvertGainToY(gainCounter));
                    g.DrawLine(gridPen, this._marginWidth, y, this.GraphWidth + _marginWidth, y);
                    gainCounter += _horizGridEachDb;
                }

                // upper horiz grid lines--stop at 0dB
                gainCounter = (_maxGain > 0) ? (0) : (_maxGain);
                while (gainCounter >= _minGain)
                {
                    int y = this._marginHeight + (int)Math.Round(ConvertGainToY(gainCounter));
                    g.DrawLine(gridPen, this._marginWidth, y, this.GraphWidth + _marginWidth, y);
                    gainCounter -= _horizGridEachDb;
                }
            }

            // draw tick marks for graph's X axis (Frequency)
            g.DrawLine(tickPen, _marginWidth, _marginHeight - 3, _marginWidth, GraphHeight + _marginHeight + 3);
            // The x axis sits at GraphAndMarginHeight - _marginHeight, which equals GraphHeight +
            // _marginHeight, the bottom of the plot area.
            g.DrawLine(tickPen, _marginWidth - 3, GraphAndMarginHeight - _marginHeight, this.Width - _marginWidth + 3, GraphAndMarginHeight - _marginHeight);
            double[] ords = ord1;
            switch ((int)_vertTicksPerPow)
            {
                case 1:
                    ords = ord1;
                    break;
                case 2:
                    ords = ord2;
                    break;
                case 3:
                    ords = ord3;
                    break;
                case 4:
                    ords = ord4;
                    break;
                case 5:
                    ords = ord5;
                    break;
            }
            int counter = 0;
            double power = 1;
            double freq = ords[counter] * power;
            double rightmostFreq = 0;
            // Steps through the chosen table times successive powers of ten; the index wraps and
            // the power grows tenfold at each wrap. Values of 1000 Hz and above are labelled in K,
            // so 2000 reads 2K. rightmostFreq ends as the last value not above _maxFreq, which is
            // 20000 for the defaults with four ticks per decade.
            while (freq <= _maxFreq)
            {
                rightmostFreq = freq;
                if (freq >= _minFreq)
                {
                    float x = this._marginWidth + this.ConvertFreqToX(freq);
                    string fStr;
                    if (freq >= 1000)
                    {
                        fStr = (freq / 1000).ToString() + "K";
                    }
                    else
                    {
                        fStr = freq.ToString();
                    }
                    // The measured width centres each label under its tick.
                    SizeF measureThis = TeltaNexEQGraph.MeasureString(g, fStr, Font);
                    g.DrawLine(tickPen, x, (GraphHeight + _marginHeight), x, (GraphHeight + _marginHeight + 2));
                    g.DrawString(fStr, this.Font, tickBrush, x - (measureThis.Width) / 2, (GraphHeight + _marginHeight + 2));
                }
                counter = (counter + 1) % ((int)_vertTicksPerPow);
                if (counter == 0)
                {
                    power *= 10;
                }
                freq = ords[counter] * power;
            }

            // Without the grid, the plot is framed by lines at both gain bounds and at the
            // rightmost labelled frequency.
            if (!_showGrid)
            {
                DrawBounds(g, gridPen, rightmostFreq);
            }

            // draw tick marks for graph's Y axis (Gain)
            gainCounter = (_minGain < 0) ? (0) : (_minGain);
            // Gain labels use base.Font, are right-aligned 3 px left of the plot edge and are
            // centred vertically on their tick.
            while (gainCounter <= _maxGain)
            {
                int y = this._marginHeight + (int)Math.Round(ConvertGainToY(gainCounter));
                string gStr = gainCounter.ToString();
                SizeF measureThis = TeltaNexEQGraph.MeasureString(g, gStr, Font);
                g.DrawLine(tickPen, this._marginWidth, y, this._marginWidth - 2, y);
                g.DrawString(gStr, base.Font, tickBrush, this._marginWidth - measureThis.Width - 3, y - (measureThis.Height / 2) - 2);
                gainCounter += _horizTickEachDb;
            }
            gainCounter = (_maxGain > 0) ? (0) : (_maxGain);
            while (gainCounter >= _minGain)
            {
                int y = this._marginHeight + (int)Math.Round(ConvertGainToY(gainCounter));
                string gStr = gainCounter.ToString();
                SizeF measureThis = TeltaNexEQGraph.MeasureString(g, gStr, Font);
                g.DrawLine(tickPen, this._marginWidth, y, this._marginWidth - 2, y);
                g.DrawString(gStr, base.Font, tickBrush, this._marginWidth - measureThis.Width - 3, y - (measureThis.Height / 2) - 2);
                gainCounter -= _horizTickEachDb;
            }

            // The centerline sits at 0 dB: y 95 plus the top margin for ±21 dB on a 190 px plot.
            int zeroDbLine = (int)Math.Round(ConvertGainToY(0)) + _marginHeight;
            g.DrawLine(centerPen, _marginWidth, zeroDbLine, GraphWidth + _marginWidth, zeroDbLine);

            gridPen.Dispose();
            tickPen.Dispose();
            tickBrush.Dispose();
            centerPen.Dispose();
        }

        /// <summary>
        /// The right edge line is skipped when no labelled frequency reached _minFreq.
        /// </summary>
        private void DrawBounds(Graphics g, Pen boundsPen, double rightmostFreq)
        {
            int y = this._marginHeight + (int)Math.Round(ConvertGainToY(_minGain));
            g.DrawLine(boundsPen, this._marginWidth, y, this.GraphWidth + _marginWidth, y);

            int y2 = this._marginHeight + (int)Math.Round(ConvertGainToY(_maxGain));
            g.DrawLine(boundsPen, this._marginWidth, y2, this.GraphWidth + _marginWidth, y2);

            if (rightmostFreq >= _minFreq)
            {
                int x = this._marginWidth + (int)Math.Round(ConvertFreqToX(rightmostFreq));
                g.DrawLine(boundsPen, x, _marginHeight, x, GraphHeight + _marginHeight);
            }
        }

        /// <summary>
        /// Lays out the drawable blocks so that none overlap. Each block first takes its own
        /// position. The anchor is the selected block if it is drawable, otherwise the first
        /// drawable block. The other blocks are ordered by distance from the anchor and pushed
        /// outward by one block width when they collide. Example with width 40 and the anchor at
        /// 100: a block at 90 moves to 60, then one at 120 moves to 140. Finally the blocks are
        /// re-sorted by x and clamped into 0 .. Width - BlockWidth by two sweeps.
        /// </summary>
        private void CalculateBlockLocations()
        {
            TeltaNexControlBlock firstBlockToMove = (_selectedBlock != null && _selectedBlock.Curve.IsWorthDrawing) ? _selectedBlock : null;
            int blocksToDraw = 0;
            foreach (TeltaNexControlBlock block in _blocks)
            {
                if (block.Curve.IsWorthDrawing)
                {
                    block.CalculateLocation();
                    blocksToDraw++;
                    if (firstBlockToMove == null)
                    {
                        firstBlockToMove = block;
                    }
                }
            }

            int temp;
            TeltaNexControlBlock holder;

            if (blocksToDraw > 0)
            {
                var orderedBlocks = new TeltaNexControlBlock[blocksToDraw];
                int[] distances = new int[blocksToDraw];
                orderedBlocks[0] = firstBlockToMove;
                distances[0] = 0;
                int numBlocks = 1;
                foreach (TeltaNexControlBlock block in _blocks)
                {
                    // The anchor already holds slot 0, and the count guard stops once every
                    // drawable block has a slot.
                    if (!(block.Curve.IsWorthDrawing) || block == firstBlockToMove || numBlocks >= blocksToDraw) continue;
                    orderedBlocks[numBlocks] = block;
                    distances[numBlocks] = Math.Abs(firstBlockToMove.DrawX - block.DrawX);
                    //use insertion sort to order the blocks according to distances
                    for (int i = 1; i < numBlocks; i++ )
                    {
                        // The scan starts at index 1, so the anchor always keeps the first
                        // position.
                        if (distances[numBlocks] < distances[i])
                        {
                            holder = orderedBlocks[numBlocks];
                            temp = distances[numBlocks];
                            for (int k = numBlocks; k > i; k--)
                            {
                                orderedBlocks[k] = orderedBlocks[k - 1];
                                distances[k] = distances[k - 1];
                            }
                            orderedBlocks[i] = holder;
                            distances[i] = temp;
                            break;
                        }
                    }
                    numBlocks++;
                }

                int firstBlockX = orderedBlocks[0].DrawX;
                int blockSizeLeftLimit = firstBlockX;
                int blockSizeRightLimit = blockSizeLeftLimit + BlockWidth;

                for (int i = 1; i < blocksToDraw; i++)
                {                    
                    int drawXi = orderedBlocks[i].DrawX;
                    if (drawXi < firstBlockX)
                    {
                        if (drawXi + BlockWidth > blockSizeLeftLimit)
                        {
                            orderedBlocks[i].DrawX = blockSizeLeftLimit - BlockWidth;
                            blockSizeLeftLimit -= BlockWidth;
                        }
                        else
                        {
                            blockSizeLeftLimit = orderedBlocks[i].DrawX;
                        }
                    }
                    else if (drawXi >= firstBlockX)
                    {
                        if (drawXi < blockSizeRightLimit)
                        {
                            orderedBlocks[i].DrawX = blockSizeRightLimit;
                            blockSizeRightLimit += BlockWidth;
                        }
                        else
                        {
                            blockSizeRightLimit = orderedBlocks[i].DrawX + BlockWidth;
                        }
                    }
                }
                //sort again the blocks according to their position on the graph using insertion sort
                var sortedPositionBlocks = new TeltaNexControlBlock[blocksToDraw];
                sortedPositionBlocks[0] = orderedBlocks[0];
                numBlocks = 1;
                for (; numBlocks < blocksToDraw; numBlocks++)
                {
                    sortedPositionBlocks[numBlocks] = orderedBlocks[numBlocks];
                    for (int i = 0; i < numBlocks; i++)
                    {
                        if (sortedPositionBlocks[numBlocks].DrawX < sortedPositionBlocks[i].DrawX)
                        {
                            holder = sortedPositionBlocks[numBlocks];
                            for (int k = numBlocks; k > i; k--)
                            {
                                sortedPositionBlocks[k] = sortedPositionBlocks[k - 1];
                            }
                            sortedPositionBlocks[i] = holder;
                            break;
                        }
                    }
                }

                blockSizeLeftLimit = 0;                                         //at this point the new xPosition of the first block can be calculated
                for (numBlocks = 0; numBlocks < blocksToDraw; numBlocks++)
                {
                    var curBlock = sortedPositionBlocks[numBlocks];
                    if (curBlock.DrawX < blockSizeLeftLimit)
                    {
                        curBlock.DrawX = blockSizeLeftLimit;
                    }
                    blockSizeLeftLimit = curBlock.DrawX + BlockWidth;
                }

                blockSizeRightLimit = this.Width - BlockWidth;                  //at this point the new xPosition of the last block can be calculated
                for (numBlocks = blocksToDraw - 1; numBlocks >= 0; numBlocks--)
                {
                    var curBlock = sortedPositionBlocks[numBlocks];
                    if (curBlock.DrawX > blockSizeRightLimit)
                    {
                        curBlock.DrawX = blockSizeRightLimit;
                    }
                    blockSizeRightLimit = curBlock.DrawX - BlockWidth;
                }
            }
        }
        #endregion

        #region numeric<-->X conversions

        /// <summary>
        /// Returns the width of the graph, in pixel coordinates.
        /// </summary>
        /// <returns>The width of the graph.</returns>
        [Browsable(false)]
        public int GraphWidth
        {
            // Width minus both side margins, never below 1, so the conversion divisions stay
            // finite; 570 − 2·15 = 540.
            get
            {
                int width = this.Width - (2 * _marginWidth);
                if (width < 1)
                {
                    width = 1;
                }
                return width;
            }
        }

        /// <summary>
        /// Returns the height of the graph, in pixel coordinates.
        /// </summary>
        /// <returns>The height of the graph.</returns>
        [Browsable(false)]
        public int GraphHeight
        {
            // Height minus both margins and, while blocks are shown, the block strip, never below
            // 1; 260 − 30 − 40 = 190 for the default graph.
            get
            {
                int height = this.Height - (2 * _marginHeight);
                if (_showBlocks)
                {
                    height -= _blockHeight;
                }
                if (height < 1)
                {
                    height = 1;
                }
                return height;
            }
        }

        [Browsable(false)]
        public int GraphAndMarginHeight
        {
            // Height without the block strip, margins included; DrawTicksAndGrid subtracts the
            // bottom margin from it to place the x axis.
            get
            {
                int height = this.Height;
                if (_showBlocks)
                {
                    height -= _blockHeight;
                }
                if (height < 1)
                {
                    height = 1;
                }
                return height;
            }
        }

        /// <summary>
        /// Converts a distinct frequency value into the corresponding x coordinate.
        /// </summary>
        /// <param name="freq">A value in Hz.</param>
        /// <returns>The x-coordinate pixel component corresponding to the frequency.</returns>
        public float ConvertFreqToX(double freq)
        {
            // Logarithmic mapping measured from the plot's left edge. Below-range input, NaN or
            // negative infinity returns -1; above-range input or positive infinity returns
            // GraphWidth + 1, just outside the plot. Example with 19.7..20200 Hz on a 540 px plot:
            // 1000 Hz gives 540·(3 − 1.2945)/3.0109 ≈ 305.9.
            if (freq < _minFreq)
            {
                return -1;
            }
            if (double.IsPositiveInfinity(freq))
            {
                return (GraphWidth + 1);
            }
            if (double.IsNegativeInfinity(freq) || double.IsNaN(freq))
            {
                return -1;
            }
            if (freq > _maxFreq)
            {
                return (GraphWidth + 1);
            }
            return (float)((GraphWidth) * (Math.Log10(freq) - Math.Log10(_minFreq)) / (Math.Log10(_maxFreq) - Math.Log10(_minFreq)));
        }

        /// <summary>
        /// Converts a decibel value into the corresponding y coordinate.
        /// </summary>
        /// <param name="gain">A value in decibels.</param>
        /// <returns>The y-coordinate pixel component corresponding to the gain value.</returns>        
        public float ConvertGainToY(double gain)
        {
            // Linear mapping with MaxGain at y 0 and MinGain at GraphHeight. Below-range input,
            // NaN or negative infinity clamps to GraphHeight; above-range input or positive
            // infinity returns -1. With ±21 dB on a 190 px plot, 6 dB gives 190 − 190·27/42 ≈ 67.9
            // and 0 dB gives 95.
            if (gain < _minGain)
            {
                return GraphHeight;
            }
            if (double.IsPositiveInfinity(gain))
            {
                return -1;
            }
            if (double.IsNegativeInfinity(gain) || double.IsNaN(gain))
            {
                return GraphHeight;
            }
            if (gain > _maxGain)
            {
                return -1;
            }
            return (float)(GraphHeight - GraphHeight * (gain - _minGain) / (_maxGain - _minGain));
        }

        /// <summary>
        /// Same mapping over a fixed −180..180 degree range, ignoring the gain bounds; 90 degrees
        /// gives 190 − 190·270/360 = 47.5 on a 190 px plot.
        /// </summary>
        public float ConvertPhaseToY(double phase)
        {
            int maxPhase = 180;
            int minPhase = -180;

            if (phase < minPhase)
            {
                return GraphHeight;
            }
            if (double.IsPositiveInfinity(phase))
            {
                return -1;
            }
            if (double.IsNegativeInfinity(phase) || double.IsNaN(phase))
            {
                return GraphHeight;
            }
            if (phase > maxPhase)
            {
                return -1;
            }
            return (float)(GraphHeight - GraphHeight *
                (phase - minPhase) / (maxPhase - minPhase));
        }

        /// <summary>
        /// Maps coherence 0..1 onto the top part of the plot: 1 at y 0 and 0 at GraphHeight / 4.
        /// The division is integer, so a 190 px plot gives 47, and 0.5 lands at 23.5. Values below
        /// 0, NaN or negative infinity clamp to that height.
        /// </summary>
        public float ConvertCohToY(double coherence)
        {
            int minCoherence = 0;
            int maxCoherence = 1;
            // seems ad-hoc but is good enough for scope of project
            // will need to change to publically accessible parameter if needed
            int estimatedSize = GraphHeight / 4;

            if (coherence < minCoherence)
            {
                return estimatedSize;
            }
            if (double.IsPositiveInfinity(coherence))
            {
                return -1;
            }
            if (double.IsNegativeInfinity(coherence) || double.IsNaN(coherence))
            {
                return estimatedSize;
            }
            if (coherence > maxCoherence)
            {
                return -1;
            }
            return (float)(estimatedSize - estimatedSize *
                (coherence - minCoherence) / (maxCoherence - minCoherence));
        }

        /// <summary>
        /// Returns the frequency value corresponding to the specified x coordinate.
        /// </summary>
        /// <param name="x">An x-coordinate pixel value.</param>
        /// <returns>The frequency that corresponds to this x value.</returns>
        public double ConvertXToFreq(float x)
        {
            // Inverse of ConvertFreqToX without clamping: x 305.9 on the 540 px example returns
            // about 1000 Hz, and x outside 0..GraphWidth extrapolates beyond the bounds.
            return Math.Pow(10, (x / GraphWidth) * (Math.Log10(_maxFreq) - Math.Log10(_minFreq)) + Math.Log10(_minFreq));
        }

        /// <summary>
        /// Returns the gain value corresponding to the specified y coordinate
        /// </summary>
        /// <param name="y">An y-coordinate pixel value.</param>
        /// <returns>The gain that corresponds to this y value.</returns>
        public double ConvertYToGain(float y)
        {

            // Inverse of ConvertGainToY, then moved toward zero to a multiple of 0.24 dB by
            // subtracting the remainder. Example: y 47.5 on a 190 px ±21 dB plot is 10.5 dB, and
            // 10.5 % 0.24 = 0.18 leaves 10.32. C#'s % keeps the sign, so −10.5 becomes −10.32.
            double gain = (_maxGain - ((_maxGain - _minGain) * (y / GraphHeight)));
            var gainLsb = gain % 0.24;
            return gain - gainLsb;
        }


        /// <summary>
        /// Fixed scale from 0 dB at the top to −100 dB at the bottom, independent of MinGain and
        /// MaxGain; −50 dB lands at 95 on a 190 px plot. Clamping matches ConvertGainToY.
        /// </summary>
        public float ConvertRTAToY(double gain)
        {
            var minGain = -100;
            var maxGain = 0;

            if (gain < minGain)
            {
                return GraphHeight;
            }
            if (double.IsPositiveInfinity(gain))
            {
                return -1;
            }
            if (double.IsNegativeInfinity(gain) || double.IsNaN(gain))
            {
                return GraphHeight;
            }
            if (gain > maxGain)
            {
                return -1;
            }
            return (float)(GraphHeight - GraphHeight * (gain - minGain) / (maxGain - minGain));
        }

        #endregion
        #region mouse handling



        /// <summary>
        /// Curves are given the margin-reduced size here, less the block height when blocks are
        /// shown, as GraphHeight is.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            _compositeCurveStale = true;
            // Only sizes are pushed, through each channel; curve locations are set by
            // PropagateMargins and the build methods.
            Size size = ChildCurveSize;
            foreach (EQChannel channel in _channels)
            {
                channel.ResetChildCurveSize(size);
            }
            PropagateBlockSize();
            InvalidateEx(); // force a repaint
        }

        [Browsable(false)]
        public Size ChildCurveSize
        {
            // The width here is not clamped to 1, unlike GraphWidth.
            get { return new Size(this.Width - (2 * _marginWidth), this.GraphHeight); }
        }

        /// <summary>
        /// Handles a left click while the key polled with GetAsyncKeyState is up (high bit 0x8000
        /// clear) and the selected channel has curves. It hit-tests in priority order: nubs of the
        /// selected channel, the band around the 0 dB line, curve bodies, control blocks, then
        /// curves of any visible channel to switch channel. A 0 dB hit activates the first unused
        /// drawable parametric curve at the pointer. A hit selects the curve, and no drag starts in
        /// design mode or while interaction is disabled.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!AreEQCurvesNeededForMeasurement)
                return;

            if ((e.Button == MouseButtons.Left) && (GetAsyncKeyState(17) & 0x8000) == 0 && IsAValidChannel())
            {
                // Curves are hit-tested in plot coordinates, so the margins are removed here;
                // blocks further down use the raw control coordinates.
                int newMouseDragPointX = e.X - _marginWidth;
                int newMouseDragPointY = e.Y - _marginHeight;
                _selectedBlock = null;
                TeltaNexEQCurve curveToSacrifice = null;
                _dragMode = GraphDragType.NONE;
                foreach (TeltaNexEQCurve curve in _selectedChannel.Curves)
                {
                    if (curve.PointOnNubs(newMouseDragPointX, newMouseDragPointY, true))
                    {
                        curveToSacrifice = curve;
                        if (this.DesignMode || _interactionDisabled)
                        {
                            break;
                        }
                        _dragMode = GraphDragType.CURVE;
                        break;
                    }
                }
                if (curveToSacrifice == null)
                {
                    // The band spans NubDiameterEx on each side of 0 dB: with 0 dB at y 95 and an
                    // 8 px diameter, y values 88 to 102 qualify.
                    int gainY = (int)(ConvertGainToY(0) + 0.5f);
                    if (newMouseDragPointY > gainY - NubDiameterEx && newMouseDragPointY < gainY + NubDiameterEx)
                    {
                        foreach (TeltaNexEQCurve curve in _selectedChannel.Curves)
                        {
                            TeltaNexParametricEQCurve paraCurveToSacrifice = curve as TeltaNexParametricEQCurve;
                            if (!curve.IsFilterUsed && paraCurveToSacrifice != null && paraCurveToSacrifice.CanBeDrawn)
                            {
                                curveToSacrifice = curve;
                                paraCurveToSacrifice.SetCurrentNub(TeltaNexParametricEQCurve.SelectedNub.CENTER_NUB);
                                paraCurveToSacrifice.Active = true;
                                if (this.DesignMode || _interactionDisabled)
                                {
                                    break;
                                }
                                // With a scaled DragDelta the new band starts exactly on the 0 dB
                                // line instead of at the pointer's y.
                                if (DragDelta != 1)
                                    curveToSacrifice.Drag(newMouseDragPointX, gainY);
                                else
                                    curveToSacrifice.Drag(newMouseDragPointX, newMouseDragPointY);
                                _dragMode = GraphDragType.CURVE;
                                break;
                            }
                        }
                    }
                }
                //if curve is not found, see if we are on an actual curve itself.  This is when we select it.
                if (curveToSacrifice == null)
                {
                    foreach (TeltaNexEQCurve curve in _selectedChannel.Curves)
                    {
                        if (curve.PointOnCurve(newMouseDragPointX, newMouseDragPointY) && curve.IsVisible)
                        {
                            curveToSacrifice = curve;
                            if (this.DesignMode || _interactionDisabled)
                            {
                                break;
                            }
                            _dragMode = GraphDragType.NONE;
                            break;
                        }
                    }
                }
                if (curveToSacrifice == null && _blocks != null)
                {
                    foreach (TeltaNexControlBlock block in _blocks)
                    {
                        if (block.Curve.IsWorthDrawing && block.PointOnBlock(e.X, e.Y, true))
                        {
                            curveToSacrifice = block.Curve;
                            if (!this.DesignMode && !(_interactionDisabled))
                            {
                                _dragMode = GraphDragType.BLOCK;
                            }
                            _selectedBlock = block;
                            _selectedBlock.OnMouseDownBackdoor(e);
                            break;
                        }
                    }
                }
                if (curveToSacrifice != null)
                {
                    SetSelectedCurve(curveToSacrifice.BandNumber, curveToSacrifice.ChannelNumber, null);
                    // Parametric curves start their timer on press; OnMouseUp stops it.
                    TeltaNexParametricEQCurve asParaCurve = curveToSacrifice as TeltaNexParametricEQCurve;
                    if (asParaCurve != null)
                        asParaCurve.StartTimer();
                }
                if (curveToSacrifice == null)
                {
                    foreach (EQChannel channel in Channels)
                    {
                        foreach (TeltaNexEQCurve curve in channel.Curves)
                        {
                            if (curve.PointOnCurve(newMouseDragPointX, newMouseDragPointY) && channel.IsVisible)
                            {
                                SetSelectedChannel(channel.ChannelNumber, null);
                                break;
                            }
                        }
                    }
                }
                IDesignerHost host = (IDesignerHost)this.Container;
                if (host != null)
                {
                    // With a designer host, the hit curve, or else the graph, becomes the
                    // designer's selected component.
                    ISelectionService selectionService = (ISelectionService)host.GetService(typeof(ISelectionService));
                    var selColl = new object[1];
                    selColl[0] = (curveToSacrifice != null) ? curveToSacrifice : (object)this;
                    selectionService.SetSelectedComponents(selColl, SelectionTypes.Click);
                }
            }
            
            if (IsHitTestVisible)
                SetTheCursor(e);

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Requires the selected channel to have curves and SelectedChannelNumber to index a
        /// channel that also has curves.
        /// </summary>
        private bool IsAValidChannel()
        {
            return (_selectedChannel != null 
                && Channels.Length > 0 
                && _selectedChannel.Curves != null 
                && _selectedChannel.Curves.Length > 0
                && SelectedChannelNumber < Channels.Length 
                && Channels[SelectedChannelNumber].Curves.Length > 0);
        }

        /// <summary>
        /// Reports whether a point would hit a curve of the selected channel (plot coordinates) or
        /// a drawable block (control coordinates), without changing the selection.
        /// </summary>
        public bool CanIHitAChildControl(Point pnt)
        {
            if (_selectedChannel != null && _selectedChannel.Curves != null && _selectedChannel.Curves.Length > 0)
            {
                int mouseX = pnt.X - _marginWidth;
                int mouseY = pnt.Y - _marginHeight;

                foreach (TeltaNexEQCurve curve in _selectedChannel.Curves)
                {
                    if (curve.PointOnCurve(mouseX, mouseY))
                    {
                        return true;
                    }
                }
                if (_blocks != null)
                {
                    foreach (TeltaNexControlBlock block in _blocks)
                    {
                        if (block.Curve.IsWorthDrawing && block.PointOnBlock(pnt.X, pnt.Y, false))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// While a drag is active, passes the pointer to the selected curve or block and repaints;
        /// parametric curves go through DeltaDragSelectedCurve so DragDelta scaling applies. The
        /// cursor is updated on every move.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!IsHitTestVisible || !AreEQCurvesNeededForMeasurement)
                return;

            if (_selectedCurve != null)
            {
                int newMouseDragPointX = e.X - _marginWidth;
                int newMouseDragPointY = e.Y - _marginHeight;
                if (_dragMode == GraphDragType.CURVE)
                {
                    if (_selectedCurve is TeltaNexParametricEQCurve)
                        DeltaDragSelectedCurve(newMouseDragPointX, newMouseDragPointY);
                    else
                        _selectedCurve.Drag(newMouseDragPointX, newMouseDragPointY);
                    InvalidateEx();
                }
                else if (_dragMode == GraphDragType.BLOCK && _selectedBlock != null)
                {
                    _selectedBlock.Drag(e.X, e.Y);
                    InvalidateEx();
                }
            }            

             SetTheCursor(e);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Picks a cursor from the nub under the pointer: vertical for gain nubs, horizontal for
        /// frequency and Q nubs, and all directions for a parametric center nub unless frequency is
        /// locked. The first curve whose nubs are hit decides. Otherwise a selectable drawable
        /// block gives a horizontal cursor, and the 0 dB band can show the move cursor.
        /// </summary>
        protected void SetTheCursor(MouseEventArgs e)
        {
            if (_selectedCurve == null || _selectedChannel.Curves == null || _selectedChannel.Curves.Length == 0 || this.DesignMode || _interactionDisabled)
            {
                return;
            }
            int newMouseDragPointX = e.X - _marginWidth;
            int newMouseDragPointY = e.Y - _marginHeight;

            bool nubBasedNubs = false;
            foreach (TeltaNexEQCurve curve in _selectedChannel.Curves)
            {
                if (curve.PointOnNubs(newMouseDragPointX, newMouseDragPointY, false))
                {
                    if (curve is TeltaNexParametricEQCurve)
                    {
                        TeltaNexParametricEQCurve pc = (TeltaNexParametricEQCurve)curve;
                        switch (pc.OverNub)
                        {
                            case TeltaNexParametricEQCurve.SelectedNub.NONE:
                                Cursor.Current = Cursors.Default;
                                break;
                            case TeltaNexParametricEQCurve.SelectedNub.CENTER_NUB:
                                Cursor.Current = (IsFrequencyLocked) ? Cursors.SizeNS : Cursors.SizeAll;
                                break;
                            case TeltaNexParametricEQCurve.SelectedNub.LEFT_Q_NUB:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                            case TeltaNexParametricEQCurve.SelectedNub.RIGHT_Q_NUB:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                        }
                    }
                    else if (curve is TeltaNexCrossoverCurve)
                    {
                        TeltaNexCrossoverCurve cc = (TeltaNexCrossoverCurve)curve;
                        switch (cc.CurrentNub)
                        {
                            case TeltaNexCrossoverCurve.SelectedNub.NONE:
                                Cursor.Current = Cursors.Default;
                                break;
                            case TeltaNexCrossoverCurve.SelectedNub.BANDPASS_GAIN_NUB:
                                Cursor.Current = Cursors.SizeNS;
                                break;
                            case TeltaNexCrossoverCurve.SelectedNub.HIGHPASS_FREQ_NUB:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                            case TeltaNexCrossoverCurve.SelectedNub.LOWPASS_FREQ_NUB:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                        }
                    }
                    else if (curve is TeltaNexDeEsserCurve)
                    {
                        TeltaNexDeEsserCurve dc = (TeltaNexDeEsserCurve)curve;
                        switch (dc.CurrentNub)
                        {
                            case TeltaNexDeEsserCurve.SelectedNub.NONE:
                                Cursor.Current = Cursors.Default;
                                break;
                            case TeltaNexDeEsserCurve.SelectedNub.FREQUENCY_NUB:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                        }
                    }
                    else if (curve is TeltaNexFIRCurve)
                    {
                        TeltaNexFIRCurve firc = (TeltaNexFIRCurve)curve;
                        switch (firc.CurrentNub)
                        {
                            case TeltaNexFIRCurve.SelectedNub.NONE:
                                Cursor.Current = Cursors.Default;
                                break;
                            case TeltaNexFIRCurve.SelectedNub.BANDPASS_GAIN:
                                Cursor.Current = Cursors.SizeNS;
                                break;
                            case TeltaNexFIRCurve.SelectedNub.BANDPASS_HIGH_FREQ:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                            case TeltaNexFIRCurve.SelectedNub.BANDPASS_LOW_FREQ:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                            case TeltaNexFIRCurve.SelectedNub.HIGH_FREQUENCY:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                            case TeltaNexFIRCurve.SelectedNub.LOW_FREQUENCY:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                        }
                    }
                    return;
                }
                else if (!curve.IsWorthDrawing && !(curve is TeltaNexFIRCurve))
                {
                    // Notes that some non-FIR curve is not drawn; the 0 dB band cursor below is
                    // shown only in that case and only when frequency is not locked.
                    nubBasedNubs = true;
                }
            }
            if (_blocks != null)
            {
                foreach (TeltaNexControlBlock block in _blocks)
                {
                    if (block.Curve.IsWorthDrawing && block.Curve.IsSelectable && block.PointOnBlock(e.X, e.Y, false))
                    {
                        Cursor.Current = Cursors.SizeWE;
                        return;
                    }
                }
            }
            if (nubBasedNubs && !IsFrequencyLocked)
            {
                int gainY = (int)(ConvertGainToY(0) + 0.5f);
                if (newMouseDragPointY > gainY - NubDiameterEx && newMouseDragPointY < gainY + NubDiameterEx)
                {
                    Cursor.Current = Cursors.SizeAll;
                }
            }
        }

        /// <summary>
        /// Applies the final drag position and ends the drag mode. For a selected parametric curve
        /// it then stops the timer and calls UpdateShadowSVs for indices 0 through 5. Clearing
        /// _previousDragisValid makes the next drag start from the nub.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!IsHitTestVisible || !AreEQCurvesNeededForMeasurement)
                return;

            if (_selectedCurve != null)
            {
                int newMouseDragPointX = e.X - _marginWidth;
                int newMouseDragPointY = e.Y - _marginHeight;
                if (_dragMode == GraphDragType.CURVE)
                {
                    _dragMode = GraphDragType.NONE;

                    if (_selectedCurve is TeltaNexParametricEQCurve)
                        DeltaDragSelectedCurve(newMouseDragPointX, newMouseDragPointY);
                    else
                        _selectedCurve.Drag(newMouseDragPointX, newMouseDragPointY);


                    InvalidateEx();
                }
                else if (_dragMode == GraphDragType.BLOCK && _selectedBlock != null)
                {
                    _dragMode = GraphDragType.NONE;
                    _selectedBlock.Drag(e.X, e.Y);
                    InvalidateEx();
                }
            }

            if (_selectedCurve != null)
            {
                var asparam = _selectedCurve as TeltaNexParametricEQCurve;
                if (asparam != null)
                {
                    asparam.StopTimer();
                    for (int i = 0; i < 6; i++)
                    {
                        asparam.UpdateShadowSVs(i);
                    }
                }
            }
            _previousDragisValid = false;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Modal prompt asking whether a dropped variable becomes a new channel or a band.
        /// ButtonState stays None when the dialog closes without a button. The owner is the shell
        /// view's window when the shell resolved through IoC exposes a Form, and Enter picks
        /// Channel.
        /// </summary>
        private class MyBuddyForm : Form
        {
            public ButtonPressed ButtonState;

            public enum ButtonPressed
            {
                None,
                Channel,
                Band
            }

            public MyBuddyForm(StringBuilder s)
            {
                this.Owner = (IoC.Get<IPMShell>() as IViewAware)?.GetView() as Form;
                this.StartPosition = FormStartPosition.CenterParent;
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

                const int ADJUST_DISTANCE_TEXT_Y = 75;
                const int ADJUST_DISTANCE_TEXT_X = 14;

                this.Text = "Buddy Dialog";
                this.Size = new System.Drawing.Size(430, 190);
                Label label1 = new Label();
                label1.Text = s.ToString();
                label1.Location = new System.Drawing.Point(ADJUST_DISTANCE_TEXT_X, 20);
                label1.Size = new System.Drawing.Size(390, ADJUST_DISTANCE_TEXT_Y);
                this.Controls.Add(label1);
                Button btnChannel = new Button();
                Button btnBand = new Button();
                btnChannel.Text = "Channel";
                btnBand.Text = "Band";
                btnChannel.Size = new System.Drawing.Size(150, 30);
                btnBand.Size = new System.Drawing.Size(150, 30);
                btnChannel.Location = new System.Drawing.Point(ADJUST_DISTANCE_TEXT_X + 10, ADJUST_DISTANCE_TEXT_Y + 20);
                btnBand.Location = new System.Drawing.Point(btnChannel.Location.X + 190, ADJUST_DISTANCE_TEXT_Y + 20);
                this.Controls.Add(btnChannel);
                this.Controls.Add(btnBand);
                btnChannel.Click += new EventHandler(this.bChannel_Click);
                btnBand.Click += new EventHandler(this.bBand_Click);
                this.ButtonState = ButtonPressed.None;
                this.AcceptButton = btnChannel;
            }

            private void bChannel_Click(object sender, EventArgs e)
            {
                this.ButtonState = ButtonPressed.Channel;
                this.Close();
            }

            private void bBand_Click(object sender, EventArgs e)
            {
                this.ButtonState = ButtonPressed.Band;
                this.Close();
            }
        }
        #endregion        
           
        #endregion

        #region property overrides

        /// <summary>
        /// Passes through to the base; the attributes set the 570x260 default and exclude the value
        /// from copy-paste.
        /// </summary>
        [TeltaNexCopyPasteProperty(false)]
        [DefaultValue(typeof(Size), "570,260")]
        public override Size ControlSize
        {
            get
            {
                return base.ControlSize; 
            }
            set
            {
                base.ControlSize = value; 
            }
        }

        protected bool _showGrid = true;

        #endregion

        #region disabled properties

        [Browsable(false)]
        [DescriptionAttribute("Disables the display of the normal mouseover handling over the EQ graph.")]
        [DisplayName("Disable EQ Interaction")]
        public bool DisableEQInteraction { get; set; }

        #endregion

        #region Live deploy

        /// <summary>
        /// Assigns fixed state variable items at the given address, plus demonstration values. The
        /// running counter scale covers every curve processed so far: with two parametric curves
        /// per channel and nothing else, channel 1's first curve gets ids 120 to 125.
        /// Crossover-slot items use 51 + 8i to 57 + 8i for channel i, and the channel itself gets
        /// 50 + 8i. Demo gains alternate +10/−10 dB by channel, and centers are 40·2^(c mod 10) Hz.
        /// </summary>
        public void ConnectGolem(IQNetAddress addr)
        {
            int scale = 0;
            for (int i = 0; i < _numChannels; i++)
            {
                EQChannel chan = _channels[i];
                StateVariableItem[] stateVariableList = null;

                int c = 0;
                while (c < _numParametricCurvesPerChannel)
                {
                    TeltaNexParametricEQCurve curve = (TeltaNexParametricEQCurve)chan[c];
                    PEQ_Params[] p = new PEQ_Params[1];
                    PEQ_Params p0 = new PEQ_Params();
                    p[0] = p0;
                    p0._ActiveSVI = new StateVariableItem(addr, (ushort)(100 + (scale * 10)), (ushort)1);
                    p0._FrequencySVI = new StateVariableItem(addr, (ushort)(100 + (scale * 10) + 1), (ushort)2);
                    p0._GainSVI = new StateVariableItem(addr, (ushort)(100 + (scale * 10) + 2), (ushort)3);
                    p0._QSVI = new StateVariableItem(addr, (ushort)(100 + (scale * 10) + 3), (ushort)4);
                    p0._SlopeSVI = new StateVariableItem(addr, (ushort)(100 + (scale * 10) + 4), (ushort)5);
                    p0._FilterTypeSVI = new StateVariableItem(addr, (ushort)(100 + (scale * 10) + 5), (ushort)6);
                    curve.Parameters = p;
                    // Randomize Channel Curves Input Data
                    curve.GainDB = 10 * (int)Math.Pow(-1, i % 2);
                    curve.CenterFreq = (float)Math.Pow(2, (c % 10)) * 40;
                    c++;
                    scale++;
                }

                while (c < _numParametricCurvesPerChannel + _numCrossoverCurvesPerChannel + _numDeEsserCurvesPerChannel)
                {
                    TeltaNexCrossoverCurve cc = (TeltaNexCrossoverCurve)chan[c];

                    stateVariableList = new StateVariableItem[7];
                    stateVariableList[0] = new StateVariableItem(addr, (ushort)(50 + (i * 8) + 1), (ushort)21);
                    stateVariableList[1] = new StateVariableItem(addr, (ushort)(50 + (i * 8) + 2), (ushort)22);
                    stateVariableList[2] = new StateVariableItem(addr, (ushort)(50 + (i * 8) + 3), (ushort)24);
                    stateVariableList[3] = new StateVariableItem(addr, (ushort)(50 + (i * 8) + 4), (ushort)23);
                    stateVariableList[4] = new StateVariableItem(addr, (ushort)(50 + (i * 8) + 5), (ushort)25);
                    stateVariableList[5] = new StateVariableItem(addr, (ushort)(50 + (i * 8) + 6), (ushort)27);
                    stateVariableList[6] = new StateVariableItem(addr, (ushort)(50 + (i * 8) + 7), (ushort)26);
                    cc.StateVariableItems = stateVariableList;
                    // Randomize Channel Curves Input Data
                    cc.BandpassGain = 0;
                    cc.HighpassFrequency = 020;
                    cc.LowpassFrequency = 20000;
                    c++;
                    scale++;
                }

                stateVariableList = new StateVariableItem[1];
                stateVariableList[0] = new StateVariableItem(addr, (ushort)(50 + (i * 8)), (ushort)1);
                chan.StateVariableItems = stateVariableList;
            }

            if (!InDevStudioMode)
                TeltaNexStorage.IsDirty = true;
        }
        #endregion

        #region collaboration methods

        /// <summary>
        /// Decides how a dropped state variable joins the graph. An object whose parent is a Node
        /// but not an Object adds a Band. A primary buddy, or a graph inside a forms host, adds a
        /// Channel. Otherwise the user is asked. When the object has no parent, the state stays
        /// None and nothing is attached.
        /// </summary>
        protected override void AttachSVBuddies(StateVariable selectedSV, ISVBuddiesBase svBuddies)
        {
            TELTANEX.VALRIBEX.Storage.Object obj = (TELTANEX.VALRIBEX.Storage.Object)selectedSV.Parent;
            MyBuddyForm frm = new MyBuddyForm(
                new StringBuilder("Do you want to attach the Channel or just the Band? If you attach the channel, a new channel will be created. If you attach the band, a new band will be added to the channel that is currently selected.")
                );
            ISVBuddies svb = selectedSV as ISVBuddies;
            if (obj.Parent != null)
            {
                if (obj.Parent is TELTANEX.VALRIBEX.Storage.Node && !(obj.Parent is TELTANEX.VALRIBEX.Storage.Object))
                {
                    frm.ButtonState = MyBuddyForm.ButtonPressed.Band;
                }
                else if ((svb != null && svb.MyBuddyType == BuddyType.PRIMARY)
                    || IsContainedInFormsHost)
                {
                    frm.ButtonState = MyBuddyForm.ButtonPressed.Channel;
                }
                else
                {
                    frm.ShowDialog();
                }
            }

            if (frm.ButtonState == MyBuddyForm.ButtonPressed.Channel)
            {
                AddChannelToGraph(obj);

            }
            else if (frm.ButtonState == MyBuddyForm.ButtonPressed.Band)
            {
                AddBandToChannel(selectedSV, svBuddies, obj);
            }
        }

        /// <summary>
        /// Raises the channel count by one and builds a channel from all of the object's state
        /// variables, in reverse collection order because each one is inserted at the front.
        /// </summary>
        private void AddChannelToGraph(TELTANEX.VALRIBEX.Storage.Object obj)
        {
            TeltaNexEQGraph eqGraph = this;
            if (eqGraph.Channels.Length == 0)
            {
                eqGraph.SetChannelCount(1);
            }
            else
            {
                int channelCount = eqGraph.ChannelCount;
                eqGraph.SetChannelCount(++channelCount);
            }
            List<StateVariable> stateVars = new List<StateVariable>();
            foreach (StateVariable sv in obj.StateVariables.Collection)
            {
                stateVars.Insert(0, sv);
            }

            ConstructCurve(stateVars, eqGraph);
        }

        /// <summary>
        /// With no channels the graph is rebuilt with a single curve of the buddy group's type.
        /// Otherwise one curve of that type is appended to the selected channel and its per-channel
        /// count raised. For parametric-type groups the last channel also receives the group's
        /// primary buddy as its item. The new curve then gets a parameter object whose buddies are
        /// attached from the object.
        /// </summary>
        private void AddBandToChannel(StateVariable selectedSV, ISVBuddiesBase svBuddies, TELTANEX.VALRIBEX.Storage.Object obj)
        {
            TeltaNexEQGraph eqGraph = this;
            if (eqGraph.Channels.Length < 1)
            {
                ResetCurvesPerChannel();
                if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.TRIMTONE_BUDDIES ||
                    svBuddies.MyBuddyGroup == BuddyProcessingGroups.LATENCY_BUDDIES ||
                    svBuddies.MyBuddyGroup == BuddyProcessingGroups.SPEAKERPROCESSOR_BUDDIES)
                {
                    eqGraph.SetNumParametricCurvesPerChannel(1);
                }
                else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.BANDPASS_FILTER)
                {
                    eqGraph.SetNumCrossoverCurvesPerChannel(1);
                }
                else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.DEESSER_BUDDIES)
                {
                    eqGraph.SetNumDeEsserCurvesPerChannel(1);
                }
                else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.FIR_BUDDIES)
                {
                    eqGraph.SetNumFIRCurvesPerChannel(1);
                }
                // The hierarchy is spawned with the count as it stands; then the count is set to 1
                // and AddNewChannel builds channel 0 in a new one-element array.
                eqGraph.SpawnGraphCurveHierarchy();
                eqGraph.SetChannelCount(1);
                eqGraph.AddNewChannel();
                eqGraph.SetSelectedChannel(0, null);
            }
            else
            {
                if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.TRIMTONE_BUDDIES ||
                    svBuddies.MyBuddyGroup == BuddyProcessingGroups.LATENCY_BUDDIES ||
                    svBuddies.MyBuddyGroup == BuddyProcessingGroups.SPEAKERPROCESSOR_BUDDIES)
                {
                    eqGraph.SetNumParametricCurvesPerChannel(eqGraph.NumParametricCurvesPerChannel + 1);
                    eqGraph.AddNewCurves(1, 0, 0, 0, eqGraph.Channels[eqGraph.SelectedChannelNumber]);
                }
                else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.BANDPASS_FILTER)
                {
                    eqGraph.SetNumCrossoverCurvesPerChannel(eqGraph.NumCrossoverCurvesPerChannel + 1);
                    eqGraph.AddNewCurves(0, 1, 0, 0, eqGraph.Channels[eqGraph.SelectedChannelNumber]);
                }
                else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.DEESSER_BUDDIES)
                {
                    eqGraph.SetNumDeEsserCurvesPerChannel(eqGraph.NumDeEsserCurvesPerChannel + 1);
                    eqGraph.AddNewCurves(0, 0, 1, 0, eqGraph.Channels[eqGraph.SelectedChannelNumber]);
                }
                else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.FIR_BUDDIES)
                {
                    eqGraph.SetNumFIRCurvesPerChannel(eqGraph.NumFIRCurvesPerChannel + 1);
                    eqGraph.AddNewCurves(0, 0, 0, 1, eqGraph.Channels[eqGraph.SelectedChannelNumber]);
                }
            }
            int selectedChannelNumber = eqGraph.SelectedChannelNumber;
            // The curve count right after appending; SetCurveParameters uses it one-based, so the
            // new last curve is addressed.
            int selectedCurveNumber = (eqGraph.Channels[selectedChannelNumber]).Curves.Length;
            BuddyProcessingGroups group = svBuddies.MyBuddyGroup;

            if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.TRIMTONE_BUDDIES ||
                    svBuddies.MyBuddyGroup == BuddyProcessingGroups.LATENCY_BUDDIES ||
                    svBuddies.MyBuddyGroup == BuddyProcessingGroups.SPEAKERPROCESSOR_BUDDIES)
            {                
                int[] numbers = selectedSV.GetBuddySVIDs();
                for (int i = 0; i < selectedSV.GetBuddyCount(); i++)
                {
                    StateVariable sv = obj.StateVariables[(ushort)numbers[i]];
                    ISVBuddiesBase b = sv as ISVBuddiesBase;
                    if (b != null && b.MyBuddyType == BuddyType.PRIMARY)
                    {
                        StateVariableItem[] svis = new StateVariableItem[1];
                        svis[0] = new StateVariableItem(sv);
                        svis[0].iAddr = obj.IQAddress;
                        svis[0].nubIdx = 1;                        
                        eqGraph.Channels[eqGraph.Channels.Length - 1].StateVariableItems = svis;
                        if ((eqGraph.Channels.Length - 1) == 0)
                        {
                            eqGraph.SetSelectedChannel(0, null);
                        }
                        Attach(svis);
                        eqGraph.RedrawChannelSelector();
                    }
                }
                SetCurveParameters(new Graphs.PEQ_Params(), selectedSV, selectedCurveNumber, selectedChannelNumber, obj);
            }
            else if (group == BuddyProcessingGroups.BANDPASS_FILTER)
            {
                SetCurveParameters(new Graphs.Bandpass_Params(), selectedSV, selectedCurveNumber, selectedChannelNumber, obj);
            }
            else if (group == BuddyProcessingGroups.DEESSER_BUDDIES)
            {
                SetCurveParameters(new Graphs.DeEsser_Params(), selectedSV, selectedCurveNumber, selectedChannelNumber, obj);
            }
            else if (group == BuddyProcessingGroups.FIR_BUDDIES)
            {
                SetCurveParameters(new Graphs.FIRIIR_Params(), selectedSV, selectedCurveNumber, selectedChannelNumber, obj);
            }
        }

        /// <summary>
        /// Attaches the buddies of sv from obj to the parameter object and installs it as the only
        /// parameter set of curve curveNumber − 1 in the given channel.
        /// </summary>
        private void SetCurveParameters(Graphs.GraphParamBase param, StateVariable sv, int curveNumber, int channelNumber, TELTANEX.VALRIBEX.Storage.Object obj)
        {
            Graphs.GraphParamBase[] peq_p = new Graphs.GraphParamBase[1];
            ISVBuddiesBase b = sv as ISVBuddiesBase;
            param.AttachBuddies(b, obj);
            peq_p[0] = param;
            Graphs.TeltaNexEQCurve eqCurve = Channels[channelNumber].Curves[curveNumber - 1];
            eqCurve.Parameters = peq_p;
        }

        /// <summary>
        /// Clears the per-channel template before ConstructCurve or AddBandToChannel sets the one
        /// type that applies.
        /// </summary>
        private void ResetCurvesPerChannel()
        {
            _numParametricCurvesPerChannel = 0;
            _numCrossoverCurvesPerChannel = 0;
            _numDeEsserCurvesPerChannel = 0;
            _numFIRCurvesPerChannel = 0;
        }

        /// <summary>
        /// A dropped node that is not an object is split into runs of consecutive variables sharing
        /// an object address string. Each run becomes a channel unless an existing item already has
        /// the run's address. Anything else becomes one channel built from the whole list.
        /// </summary>
        protected override void AttachObjectOrNode(List<StateVariable> svList, bool isObject, bool isNode)
        {
            if (isNode && !isObject)
            {
                List<StateVariableItem> newSVIList = new List<StateVariableItem>();
                int startIndex = 0;
                Predicate<StateVariableItem> pred = null;
                while (startIndex < svList.Count)
                {
                    newSVIList.Clear();
                    StateVariableItem firstSVI = new StateVariableItem(svList[startIndex]);
                    newSVIList.Add(firstSVI);
                    
                    int c = startIndex + 1;

                    while (c < svList.Count)
                    {
                        StateVariableItem curSVI = new StateVariableItem(svList[c]);
                        if (!(firstSVI.ObjectAddrStr == curSVI.ObjectAddrStr))
                            break;

                        newSVIList.Add(curSVI);
                        c++; 
                    }
                    startIndex = c;

                    List<StateVariableItem> myHoldSVIList = GetSVIList();
                    if (pred == null)
                    {
                        // Built once, but it reads newSVIList[0] when called, and that list is
                        // cleared and refilled for each run, so it always compares against the
                        // current run.
                        pred = new Predicate<StateVariableItem>((StateVariableItem svItem) =>
                            {
                                return svItem.iAddr == newSVIList[0].iAddr;
                            });
                    }
                    if (myHoldSVIList.Find(pred) == null)
                    {
                        TeltaNexEQGraph graph = SetupChannelsForGraph();
                        ConstructCurve(newSVIList, graph);
                    }
                }
            }
            else
            {
                TeltaNexEQGraph graph = SetupChannelsForGraph();
                ConstructCurve(svList, graph);
            }
        }

        /// <summary>
        /// Switches to a single visible channel and BY_BAND coloring, then raises the channel count
        /// by one (to 1 when there are none) before ConstructCurve runs.
        /// </summary>
        private TeltaNexEQGraph SetupChannelsForGraph()
        {
            TeltaNexEQGraph graph = this;
            graph.ChannelVisibility = TELTANEX.VALRIBEX.Graphs.ChannelVisibility.SINGLE_VISIBLE;
            graph.ColorScheme = CurveColorScheme.BY_BAND;
            if (graph.Channels.Length == 0)
            {
                graph.SetChannelCount(1);
            }
            else
            {
                int channelCount = graph.ChannelCount;
                graph.SetChannelCount(++channelCount);
            }
            return graph;
        }

        /// <summary>
        /// Unwraps each item to its state variable and forwards to the state variable overload.
        /// </summary>
        private void ConstructCurve(List<StateVariableItem> sviList, TeltaNexEQGraph graph)
        {
            List<StateVariable> stateVariableList = new List<StateVariable>();
            foreach (StateVariableItem svi in sviList)
            {
                stateVariableList.Add(svi.SV);
            }
            ConstructCurve(stateVariableList, graph);
        }

        /// <summary>
        /// Builds one channel from a list of state variables. The first buddy id of the first
        /// primary buddy becomes the exception id. Each non-primary variable contributes its buddy
        /// id array once, as judged by FindArrayInList with the exception list. The number of
        /// arrays sets the curve count for the type of the first variable with valid buddies. The
        /// channel is then spawned or appended, the primary variable attached as its item, curves
        /// wired by BuddiesUnite, and channel 0 selected.
        /// </summary>
        private void ConstructCurve(List<StateVariable> stateVariables, TeltaNexEQGraph graph)
        {
            List<int> exceptionList = new List<int>();
            int exceptionID = -1;
            for (ushort i = 0; i < stateVariables.Count; i++)
            {	// This if statement is for the current object, whose channel switch (owner) may not exist
                // already.
                StateVariable curSV = stateVariables[i];
                if (curSV == null || !curSV.HasValidBuddies())
                    continue;// current object doesn't need channel switch (owner) so go back to for loop

                int[] numbers = curSV.GetBuddySVIDs();
                ISVBuddiesBase s = curSV as ISVBuddiesBase;
                if (s.MyBuddyType == BuddyType.PRIMARY)
                {
                    exceptionID = numbers[0];
                    break;
                }
            }

            if (exceptionID != -1)
            {
                exceptionList.Add(exceptionID);
            }

            // Each distinct buddy id array stands for one curve, so its count becomes the
            // per-channel curve count below.
            List<int[]> processedNumbers = new List<int[]>();
            for (ushort i = 0; i < stateVariables.Count; i++)
            {
                StateVariable curSV = stateVariables[i];
                if (curSV == null || !curSV.HasValidBuddies())
                    continue;

                ISVBuddiesBase s = curSV as ISVBuddiesBase;
                if (s.MyBuddyType != BuddyType.PRIMARY)
                {
                    int[] numbers = curSV.GetBuddySVIDs();

                    if (processedNumbers.Count == 0)
                    {
                        processedNumbers.Add(numbers);
                    }
                    else if (!FindArrayInList(numbers, processedNumbers, exceptionList))
                    {
                        processedNumbers.Add(numbers);
                    }
                }
            }

            ResetCurvesPerChannel();
            foreach (StateVariable stateVariable in stateVariables)
            {
                if (stateVariable.HasValidBuddies() == true)
                {
                    ISVBuddiesBase s = stateVariable as ISVBuddiesBase;
                    if (s.MyBuddyGroup == BuddyProcessingGroups.TRIMTONE_BUDDIES ||
                    s.MyBuddyGroup == BuddyProcessingGroups.LATENCY_BUDDIES ||
                    s.MyBuddyGroup == BuddyProcessingGroups.SPEAKERPROCESSOR_BUDDIES)
                    {
                        graph.SetNumParametricCurvesPerChannel(processedNumbers.Count);
                    }
                    else if (s.MyBuddyGroup == BuddyProcessingGroups.BANDPASS_FILTER)
                    {
                        graph.SetNumCrossoverCurvesPerChannel(processedNumbers.Count);
                    }
                    else if (s.MyBuddyGroup == BuddyProcessingGroups.DEESSER_BUDDIES)
                    {
                        graph.SetNumDeEsserCurvesPerChannel(processedNumbers.Count);
                    }
                    else if (s.MyBuddyGroup == BuddyProcessingGroups.FIR_BUDDIES)
                    {
                        graph.SetNumFIRCurvesPerChannel(processedNumbers.Count);
                    }
                    // Only the first variable with valid buddies decides the curve type for the
                    // whole channel.
                    break;
                }
            }

            // The first channel comes from SpawnGraphCurveHierarchy and later ones from
            // AddNewChannel; both use the count raised before this call.
            if (graph.Channels.Length < 1)
            {
                graph.SpawnGraphCurveHierarchy();
            }
            else
            {
                graph.AddNewChannel();
            }
            if (exceptionID != -1)
            {
                StateVariable primarySV = null;
                foreach (StateVariable sv in stateVariables)
                {
                    if (sv.ID == exceptionID)
                        primarySV = sv;
                }
                if (primarySV != null && primarySV.HasValidBuddies())
                {
                    ISVBuddiesBase s = primarySV as ISVBuddiesBase;
                    if (s.MyBuddyType == BuddyType.PRIMARY)
                    {
                        StateVariableItem[] svis = new StateVariableItem[1];
                        svis[0] = new StateVariableItem(primarySV);
                        TeltaNexEQGraph eqGraph = graph;
                        TELTANEX.VALRIBEX.Storage.Object temp = stateVariables[0].Parent as TELTANEX.VALRIBEX.Storage.Object;
                        // Without an owning object this returns at once, so BuddiesUnite and the
                        // final channel selection are skipped as well.
                        if (temp == null)
                        {
                            return;
                        }

                        svis[0].iAddr = temp.IQAddress;
                        svis[0].nubIdx = 1;                       
                        eqGraph.Channels[eqGraph.Channels.Length - 1].StateVariableItems = svis;
                        if ((eqGraph.Channels.Length - 1) == 0)
                        {
                            eqGraph.SetSelectedChannel(0, null);
                        }
                        Attach(svis);
                        eqGraph.RedrawChannelSelector();
                    }
                }
            }

            BuddiesUnite(stateVariables, graph, exceptionList);

            graph.SetSelectedChannel(0, null);
        }

        /// <summary>
        /// Walks the variables in order and gives each non-primary one a parameter object of its
        /// group's type, on the next curve of the last channel. ChannelCount serves as a one-based
        /// index into Channels. After a curve is filled, the loop skips the next buddy count − 1 −
        /// exceptions variables: with 6 buddies and 1 exception, the index moves by 4 plus the
        /// loop's own 1.
        /// </summary>
        private void BuddiesUnite(List<StateVariable> stateVariables, TeltaNexEQGraph graph, List<int> exceptionList)
        {
            int channelCurves = graph.ChannelCount;
            int curveCounter = 0;
            TELTANEX.VALRIBEX.Storage.Object obj = stateVariables[0].Parent as TELTANEX.VALRIBEX.Storage.Object;
            if (obj == null)
            {
                return;
            }
            List<PEQ_Params> peqCurves = new List<PEQ_Params>();
            for (ushort index = 0; index < stateVariables.Count; index++)
            {
                StateVariable stateVariable = stateVariables[index];
                if (stateVariable.HasValidBuddies() == true)
                {
                    ISVBuddiesBase s = stateVariable as ISVBuddiesBase;
                    if (s.MyBuddyGroup == BuddyProcessingGroups.TRIMTONE_BUDDIES ||
                        s.MyBuddyGroup == BuddyProcessingGroups.LATENCY_BUDDIES ||
                        s.MyBuddyGroup == BuddyProcessingGroups.SPEAKERPROCESSOR_BUDDIES)
                    {
                        SetCurveParameters(new Graphs.PEQ_Params(), stateVariable, ref index, channelCurves, ref curveCounter, exceptionList.Count,obj);
                    }
                    else if (s.MyBuddyGroup == BuddyProcessingGroups.BANDPASS_FILTER)
                    {
                        SetCurveParameters(new Graphs.Bandpass_Params(), stateVariable, ref index, channelCurves, ref curveCounter, exceptionList.Count, obj);
                    }
                    else if (s.MyBuddyGroup == BuddyProcessingGroups.DEESSER_BUDDIES)
                    {
                        SetCurveParameters(new Graphs.DeEsser_Params(), stateVariable, ref index, channelCurves, ref curveCounter, exceptionList.Count, obj);
                    }
                    else if (s.MyBuddyGroup == BuddyProcessingGroups.FIR_BUDDIES)
                    {
                        SetCurveParameters(new Graphs.FIRIIR_Params(), stateVariable, ref index, channelCurves, ref curveCounter, exceptionList.Count, obj);
                    }
                }
            }
        }

        /// <summary>
        /// Only non-primary buddies fill a curve, and nothing is installed once curveIndex reaches
        /// the channel's curve count.
        /// </summary>
        private void SetCurveParameters(Graphs.GraphParamBase param, StateVariable sv,
            ref ushort counter, int channelIndex, ref int curveIndex, int numExceptions, TELTANEX.VALRIBEX.Storage.Object obj)
        {
            ISVBuddiesBase b = sv as ISVBuddiesBase;
            if (b.MyBuddyType != BuddyType.PRIMARY)
            {
                param.AttachBuddies(b, (TELTANEX.VALRIBEX.Storage.Object)obj);
                if (curveIndex < Channels[channelIndex - 1].Curves.Length)
                {
                    counter += (ushort)(sv.GetBuddyCount() - 1 - numExceptions);
                    Channels[channelIndex - 1].Curves[curveIndex++].Parameters = new Graphs.GraphParamBase[] { param };
                }
            }
        }


        #endregion
        #region readdressing


        // GetReaddressableDeviceKeys
        // GetReaddressableSubconfigKeys
        // GetClassIDFromAddress
        // Readdress
        // BumpAddress

        public override HashSet<IVenueElementKey> GetReaddressableDeviceKeys()
        {
            // Union of the base keys and every channel's keys.
            HashSet<IVenueElementKey> keys = base.GetReaddressableDeviceKeys();
            foreach (EQChannel channel in _channels)
            {
                var temp = channel.GetReaddressableDeviceKeys();
                foreach (IVenueElementKey key in temp)
                {
                    if (!keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                }
            }
            return keys;
        }

        public override HashSet<IVenueElementKey> GetReaddressableSubconfigKeys()
        {
            HashSet<IVenueElementKey>  keys = base.GetReaddressableSubconfigKeys();
            foreach (EQChannel channel in _channels)
            {
                var temp = channel.GetReaddressableSubconfigKeys();
                foreach (IVenueElementKey key in temp)
                {
                    if (!keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// 0 means not found. The base is asked first, then each channel in order, and the first
        /// nonzero class id wins.
        /// </summary>
        public override ushort GetClassIDFromAddress(ushort addr)
        {
            ushort class_id = base.GetClassIDFromAddress(addr);
            if (class_id != 0)
            {
                return class_id;
            }
            foreach (EQChannel ch in _channels)
            {
                class_id = ch.GetClassIDFromAddress(addr);
                if (class_id != 0)
                    return class_id;
            }
            return 0;
        }

        /// <summary>
        /// Readdresses the global SVIs for this graph.
        /// </summary>
        /// <param name="addressMap"></param>
        public override void Readdress(Dictionary<ushort, ushort> addressMap)
        {
            base.Readdress(addressMap);

            foreach (EQChannel ch in _channels)
            {
                ch.Readdress(addressMap);
            }
            // Re-evaluates the attach state against the new addresses and repaints.
            this.AssessControlAttachMode();
        }

        public override void Readdress(Dictionary<IQNetAddress, IQNetAddress> addressMap)
        {
            base.Readdress(addressMap);

            foreach (EQChannel ch in _channels)
            {
                ch.Readdress(addressMap);
            }
            this.AssessControlAttachMode();
        }

        /// <summary>
        /// Channels are bumped before the base, the reverse of the order used by Readdress.
        /// </summary>
        public override void BumpAddress(
            int bumpAmount,
            BumpType type)
        {
            foreach (EQChannel ch in _channels)
            {
                ch.BumpAddress(bumpAmount, type);
            }
            base.BumpAddress(bumpAmount, type);
        }

        /// <summary>
        /// Builds items for the dropped nodes from the current item list through GenNewObjectSVList
        /// and adds them to this control.
        /// </summary>
        protected override void DropNodeList(List<Node> newNode)
        {
            List<StateVariableItem> dumpStateVariableItems = GenNewObjectSVList(newNode, GetSVIList());
            AddStateVariables(dumpStateVariableItems);
        }

        /// <summary>
        /// This is used to allow a graph's handles to be moved by another graph's set of 
        /// user interface handles without that graph actually being dragged.  
        /// </summary>
        /// <param name="src"></param>
        public void CopySVValues(TeltaNexEQGraph src)
        {
            // Values are copied channel by channel only when both graphs have the same channel
            // count; otherwise nothing happens.
            if (Channels.Length == src.Channels.Length)
            {
                for (int i = 0; i < src.Channels.Length; i++)
                    Channels[i].CopySVValues(src.Channels[i]);
            }
        }

        #endregion

        #region XML

        /// <summary>
        /// In design mode the Name stored in the XML is kept only when it is valid and unused by
        /// another component. Otherwise, and always outside design mode, CtrlName falls back to
        /// this control's Name after FromXml.
        /// </summary>
        public override void CopyFromXml(System.Xml.XmlTextReader r)
        {
            bool usePropQuality = false;
            string controlName = r.GetAttribute("Name");
            if (this.DesignMode)
            {
                INameCreationService nameCreationService = (INameCreationService)GetService(typeof(INameCreationService));
                IDesignerHost host = (IDesignerHost)this.Container;

                if (nameCreationService.IsValidName(controlName) && (host.Container.Components[controlName] == null))
                    usePropQuality = true;
            }

            FromXml(r);

            if (usePropQuality)
                CtrlName = controlName;
            else
                CtrlName = this.Name;
        }

        /// <summary>
        /// Keys must match those read in ReadProperties, including the spellings
        /// NubPrimrayPeqStyle, NubPrimrayBpStyle and NubPrimaryDeStype. Panel names are written
        /// only when set, ChannelCount is the channel array length, and SelChannel is zero-based.
        /// </summary>
        public override void WriteProperties(Hashtable h)
        {
            base.WriteProperties(h);

            if (_selectorPanelName != null)
                h.Add("SelectorPanelName", _selectorPanelName);
            
            if (_channelSelectorName != null)
                h.Add("ChannelSelectorName", _channelSelectorName);

            if (_widgetPanelName != null)
                h.Add("WidgetPanelName", _widgetPanelName);

            if (_widgetPanelBName != null)
                h.Add("WidgetPanelBName", _widgetPanelBName);

            h.Add("MarginWidth", _marginWidth.ToString());
            h.Add("MarginHeight", _marginHeight.ToString());
            h.Add("GridColor", global::Utilities.Safe.FromColor(_gridColor));
            h.Add("TickColor", global::Utilities.Safe.FromColor(_tickColor));
            h.Add("CenterlineColor", global::Utilities.Safe.FromColor(_centerlineColor));
            h.Add("PeqFillStyle", _peqFillStyle.ToString());
            h.Add("PeqLabelCurves", _peqLabelCurves.ToString());
            h.Add("BpLabelCurves", _bpLabelCurves.ToString());
            h.Add("CurveFont", global::Utilities.Safe.FromFont(_curveFont));
            h.Add("NubDiameter", _nubDiameter.ToString());
            h.Add("NubDiameterEx", _nubDiameterEx.ToString());
            h.Add("NubDrawPeqWhen", _nubDrawPeqWhen.ToString());
            h.Add("NubDrawPeqWhich", _nubDrawPeqWhich.ToString());
            h.Add("NubPrimrayPeqStyle", _nubDrawStylePeqPrimary.ToString());
            h.Add("NubSecondaryPeqStyle", _nubDrawStylePeqSecondary.ToString());
            h.Add("NubDrawBpWhen", _nubDrawBpWhen.ToString());
            h.Add("NubDrawBpWhich", _nubDrawBpWhich.ToString());
            h.Add("NubPrimrayBpStyle", _nubDrawStyleBpPrimary.ToString());
            h.Add("NubSecondaryBpStyle", _nubDrawStyleBpSecondary.ToString());
            h.Add("NubDrawDeWhen", _nubDrawDeWhen.ToString());
            h.Add("NubPrimaryDeStype", _nubDrawStyleDePrimary.ToString());
            h.Add("ShowGrid", _showGrid.ToString());
            h.Add("MinFreq", _minFreq.ToString());
            h.Add("MaxFreq", _maxFreq.ToString());
            h.Add("MinGain", _minGain.ToString());
            h.Add("MaxGain", _maxGain.ToString());
            h.Add("VertGrids", _vertGridsPerPow.ToString());
            h.Add("VertTicks", _vertTicksPerPow.ToString());
            h.Add("HorizGrids", _horizGridEachDb.ToString());
            h.Add("HorizTicks", _horizTickEachDb.ToString());
            h.Add("ShowBlocks", _showBlocks.ToString());
            h.Add("BlockHeight", _blockHeight.ToString());
            h.Add("BlockWidth", _blockWidth.ToString());
            h.Add("BlockFont", global::Utilities.Safe.FromFont(_blockFont));
            h.Add("ChannelCount", _channels.Length.ToString());
            h.Add("ParametricPerChannel", _numParametricCurvesPerChannel.ToString());
            h.Add("CrossoverPerChannel", _numCrossoverCurvesPerChannel.ToString());
            h.Add("BandpassInSelector", _bandpassInSelector.ToString());
            h.Add("DeEsserPerChannel", _numDeEsserCurvesPerChannel.ToString());
            h.Add("FIRPerChannel", _numFIRCurvesPerChannel.ToString());
            h.Add("ColorScheme", _curveColorScheme.ToString());
            h.Add("ChannelVisibility", _channelVisibility.ToString());
            h.Add("ShowSumCurve", _showSumCurves.ToString());
            h.Add("ShowCompositeCurve", _showCompositeCurve.ToString());
            h.Add("SumCurveThickness", _sumCurveThickness.ToString());
            h.Add("CompositeCurveThickness", _compositeCurveThickness.ToString());
            h.Add("SumCurveColor", global::Utilities.Safe.FromColor(_sumCurveColor));
            h.Add("CompositeCurveColor", global::Utilities.Safe.FromColor(_compositeCurveColor));
            h.Add("SampleRate", _sampleRate.ToString());
            h.Add("InteractionDisabled", _interactionDisabled.ToString());
            h.Add("SelChannel", SelectedChannelNumber.ToString());
            h.Add("ParentID", _ParentID.ToString());
            h.Add("Version", Version.ToString());
        }

        /// <summary>
        /// Writes two ComplexProperties elements. CustomColors carries Count and attributes Color0
        /// to ColorN. Channels is written only when channels exist and holds one Control element
        /// per channel, serialized by the channel itself. ReadComplexProperties reads both back by
        /// their Tag.
        /// </summary>
        public override void WriteComplexProperties(XmlTextWriter w)
        {
            w.WriteStartElement("ComplexProperties");
            w.WriteAttributeString("Tag", "CustomColors");
            int count = _curveColors.Length;
            w.WriteAttributeString("Count", count.ToString());
            for (int x = 0; x < count; x++)
            {
                string name = "Color" + x.ToString();
                w.WriteAttributeString(name, global::Utilities.Safe.FromColor(_curveColors[x]));
            }
            w.WriteEndElement();

            if (_channels != null && _channels.Length > 0)
            {
                w.WriteStartElement("ComplexProperties");
                w.WriteAttributeString("Tag", "Channels");
                int chCount = _channels.Length;
                w.WriteAttributeString("ChannelCount", chCount.ToString());
                w.WriteStartElement("Channels");
                foreach (EQChannel ch in _channels)
                {
                    w.WriteStartElement("Control");
                    ch.ToXml(w);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }

            base.WriteComplexProperties(w);
        }

        /// <summary>
        /// Some entries go through property setters and so get range checks and repaints: colors,
        /// grid and tick spacing, channel visibility and the selected channel. The rest are written
        /// straight to fields. Each call passes the current value as its fallback.
        /// </summary>
        public override void ReadProperties(Hashtable h)
        {
            base.ReadProperties(h);

            // When the parent form or the named panel cannot be found yet, only the name is
            // stored, and DoCollaborations repeats the lookup later.
            SelectorPanelName = global::Utilities.Safe.ToString(h["SelectorPanelName"]);
            ChannelSelectorName = global::Utilities.Safe.ToString(h["ChannelSelectorName"]);
            WidgetPanelName = global::Utilities.Safe.ToString(h["WidgetPanelName"]);
            WidgetPanelBName = global::Utilities.Safe.ToString(h["WidgetPanelBName"]);
            _marginWidth = global::Utilities.Safe.ToInt(h["MarginWidth"], _marginWidth);
            _marginHeight = global::Utilities.Safe.ToInt(h["MarginHeight"], _marginHeight);
            GridColor = global::Utilities.Safe.ToColor(h["GridColor"], _gridColor);
            TickColor = global::Utilities.Safe.ToColor(h["TickColor"], _tickColor);
            CenterlineColor = global::Utilities.Safe.ToColor(h["CenterlineColor"], _centerlineColor);
            _peqFillStyle = (CurveFillStyle)global::Utilities.Safe.ToEnum(typeof(CurveFillStyle), h["PeqFillStyle"], _peqFillStyle);
            _peqLabelCurves = global::Utilities.Safe.ToBool(h["PeqLabelCurves"], _peqLabelCurves);
            _bpLabelCurves = global::Utilities.Safe.ToBool(h["BpLabelCurves"], _bpLabelCurves);
            _curveFont = global::Utilities.Safe.ToFont(h["CurveFont"], _curveFont);
            _nubDiameter = global::Utilities.Safe.ToFloat(h["NubDiameter"], _nubDiameter);
            _nubDiameterEx = global::Utilities.Safe.ToFloat(h["NubDiameterEx"], _nubDiameter);
            _nubDrawPeqWhen = (NubDrawWhen)global::Utilities.Safe.ToEnum(typeof(NubDrawWhen), h["NubDrawPeqWhen"], _nubDrawPeqWhen);
            _nubDrawPeqWhich = (NubDrawWhich)global::Utilities.Safe.ToEnum(typeof(NubDrawWhich), h["NubDrawPeqWhich"], _nubDrawPeqWhich);
            _nubDrawStylePeqPrimary = (NubDrawStyle)global::Utilities.Safe.ToEnum(typeof(NubDrawStyle), h["NubPrimrayPeqStyle"], _nubDrawStylePeqPrimary);
            _nubDrawStylePeqSecondary = (NubDrawStyle)global::Utilities.Safe.ToEnum(typeof(NubDrawStyle), h["NubSecondaryPeqStyle"], _nubDrawStylePeqSecondary);
            _nubDrawBpWhen = (NubDrawWhen)global::Utilities.Safe.ToEnum(typeof(NubDrawWhen), h["NubDrawBpWhen"], _nubDrawBpWhen);
            _nubDrawBpWhich = (NubDrawWhich)global::Utilities.Safe.ToEnum(typeof(NubDrawWhich), h["NubDrawBpWhich"], _nubDrawBpWhich);
            _nubDrawStyleBpPrimary = (NubDrawStyle)global::Utilities.Safe.ToEnum(typeof(NubDrawStyle), h["NubPrimrayBpStyle"], _nubDrawStyleBpPrimary);
            _nubDrawStyleBpSecondary = (NubDrawStyle)global::Utilities.Safe.ToEnum(typeof(NubDrawStyle), h["NubSecondaryBpStyle"], _nubDrawStyleBpSecondary);
            _nubDrawDeWhen = (NubDrawWhen)global::Utilities.Safe.ToEnum(typeof(NubDrawWhen), h["NubDrawDeWhen"], _nubDrawDeWhen);
            _nubDrawStyleDePrimary = (NubDrawStyle)global::Utilities.Safe.ToEnum(typeof(NubDrawStyle), h["NubPrimaryDeStype"], _nubDrawStyleDePrimary);
            _showGrid = global::Utilities.Safe.ToBool(h["ShowGrid"], _showGrid);
            _minFreq = global::Utilities.Safe.ToDouble(h["MinFreq"], _minFreq);
            _maxFreq = global::Utilities.Safe.ToDouble(h["MaxFreq"], _maxFreq);
            _minGain = global::Utilities.Safe.ToDouble(h["MinGain"], _minGain);
            _maxGain = global::Utilities.Safe.ToDouble(h["MaxGain"], _maxGain);
            this.VertGridsPerPow = global::Utilities.Safe.ToDouble(h["VertGrids"], _vertGridsPerPow);
            this.VertTicksPerPow = global::Utilities.Safe.ToDouble(h["VertTicks"], _vertTicksPerPow);
            this.HorizGridEachDb = global::Utilities.Safe.ToDouble(h["HorizGrids"], _horizGridEachDb);
            this.HorizTickEachDb = global::Utilities.Safe.ToDouble(h["HorizTicks"], _horizTickEachDb);
            _showBlocks = global::Utilities.Safe.ToBool(h["ShowBlocks"], _showBlocks);
            _blockWidth = global::Utilities.Safe.ToInt(h["BlockWidth"], _blockWidth);
            _blockHeight = global::Utilities.Safe.ToInt(h["BlockHeight"], _blockHeight);
            _blockFont = global::Utilities.Safe.ToFont(h["BlockFont"], _blockFont);
            _numChannels = global::Utilities.Safe.ToInt(h["ChannelCount"], _numChannels);
            _numParametricCurvesPerChannel = global::Utilities.Safe.ToInt(h["ParametricPerChannel"], _numParametricCurvesPerChannel);
            _numCrossoverCurvesPerChannel = global::Utilities.Safe.ToInt(h["CrossoverPerChannel"], _numCrossoverCurvesPerChannel);
            _numDeEsserCurvesPerChannel = global::Utilities.Safe.ToInt(h["DeEsserPerChannel"], _numDeEsserCurvesPerChannel);
            _numFIRCurvesPerChannel = global::Utilities.Safe.ToInt(h["FIRPerChannel"], _numFIRCurvesPerChannel);
            _bandpassInSelector = global::Utilities.Safe.ToBool(h["BandpassInSelector"], _bandpassInSelector);
            _curveColorScheme = (CurveColorScheme)global::Utilities.Safe.ToEnum(typeof(CurveColorScheme), h["ColorScheme"], _curveColorScheme);
            this.ChannelVisibility = (ChannelVisibility)global::Utilities.Safe.ToEnum(typeof(ChannelVisibility), h["ChannelVisibility"], _channelVisibility);
            _showSumCurves = global::Utilities.Safe.ToBool(h["ShowSumCurve"], _showSumCurves);
            _showCompositeCurve = global::Utilities.Safe.ToBool(h["ShowCompositeCurve"], _showCompositeCurve);
            _sumCurveThickness = global::Utilities.Safe.ToFloat(h["SumCurveThickness"], _sumCurveThickness);
            _compositeCurveThickness = global::Utilities.Safe.ToFloat(h["CompositeCurveThickness"], _compositeCurveThickness);
            _sumCurveColor = global::Utilities.Safe.ToColor(h["SumCurveColor"], _sumCurveColor);
            _compositeCurveColor = global::Utilities.Safe.ToColor(h["CompositeCurveColor"], _compositeCurveColor);
            _sampleRate = global::Utilities.Safe.ToInt(h["SampleRate"], _sampleRate);
            _interactionDisabled = global::Utilities.Safe.ToBool(h["InteractionDisabled"], _interactionDisabled);
            SelectedChannelNumber = global::Utilities.Safe.ToInt(h["SelChannel"], SelectedChannelNumber);
            _ParentID = global::Utilities.Safe.ToGuid(h["ParentID"], _ParentID);
        }

        /// <summary>
        /// CustomColors replaces the palette with Count colors. Channels allocates the stored
        /// channel count and reads Control elements up to the closing Channels element. Each
        /// element is created by SerializationControlFactory and named if the designer accepts the
        /// name. An EQChannel is parented to this graph, given LiveControl, filled from XML and
        /// attached. Channel 0 is then selected and the reader moves one node further before the
        /// base handles the tag.
        /// </summary>
        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            if (tag == "CustomColors")
            {
                int count = global::Utilities.Safe.ToInt(r.GetAttribute("Count"), 0);
                _curveColors = new Color[count];
                for (int x = 0; x < count; x++)
                {
                    string name = "Color" + x.ToString();
                    _curveColors[x] = global::Utilities.Safe.ToColor(r.GetAttribute(name));
                }
            }
            else if (tag == "Channels")
            {
                _numChannels = global::Utilities.Safe.ToInt(r.GetAttribute("ChannelCount"), 0);
                _channels = new EQChannel[_numChannels];
                int currentChannel = 0;
                while (r.Read())
                {
                    if (r.NodeType == XmlNodeType.Element)
                    {
                        // Empty elements carry no channel content and are skipped.
                        if (r.IsEmptyElement)
                            continue;
                        if (r.Name == "Control")
                        {
                            string type = r.GetAttribute("Type");
                            string assembly = r.GetAttribute("Assembly");
                            string ctrlName = r.GetAttribute("Name");
                            IDesignerHost host = (IDesignerHost)this.Container;

                            Control ctrl = SerializationControlFactory.CreateControl(type, assembly);

                            IControlInfo ctrlInfo = ctrl as IControlInfo;
                            if (ctrlInfo != null)
                            {
                                if (host != null)
                                {
                                    INameCreationService nameCreationService = (INameCreationService)host.GetService(typeof(INameCreationService));
                                    if (nameCreationService.IsValidName(ctrlName) && (host.Container.Components[ctrlName] == null))
                                        ctrlInfo.CtrlName = ctrlName;
                                }
                                else
                                    ctrlInfo.CtrlName = ctrlName;                                
                            }

                            if (ctrl is EQChannel)
                            {
                                EQChannel ch = (EQChannel)ctrl;
                                _channels[currentChannel++] = ch;
                                ch.ParentGraph = this;
                                ch.LiveControl = LiveControl;
                                ch.FromXml(r);
                                ch.Attach();
                            }
                        }
                    }
                    else if (r.NodeType == XmlNodeType.EndElement && r.Name == "Channels")
                    {
                        break;
                    }
                }
                this.SetSelectedChannel(0, null);
                r.Read();
            }
            base.ReadComplexProperties(r, tag);
        }

        #endregion
    }
}
