using System;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EQGraphControl
{
    // this class draws a parametric EQ plot
    public class EQGraph : GraphControl, IDrawFastControl
    {
        /* Graph Appearance */
        protected int _marginWidth = 15;
        protected int _marginHeight = 15;
        protected Color _gridColor = Color.DarkSlateGray;
        protected Color _tickColor = Color.White;
        protected Color _centerlineColor = Color.DarkGray;
        protected Color[] _curveColors;
        protected CurveFillStyle _peqFillStyle = CurveFillStyle.BANDPASS_FILL;
        protected bool _peqLabelCurves = true;
        protected bool _bpLabelCurves = true;
        protected Font _curveFont;
        protected float _nubDiameter = 12.0f;
        protected float _nubDiameterEx = 16.0f;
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
        protected bool _showGrid = true;
        protected double _minFreq = 19.7;
        protected double _maxFreq = 20200;
        protected double _minGain = -21;
        protected double _maxGain = 21;
        protected bool _backgroundStale = true;

        protected double _vertGridsPerPow = 10;
        protected double _vertTicksPerPow = 4;
        protected double _horizGridEachDb = 3;
        protected double _horizTickEachDb = 6;

        protected static string s_unattachedChString = "No channels in graph";

        // these give the tick marks nicely rounded values
        private static double[] ord1 = new double[] { 1.0 };
        private static double[] ord2 = new double[] { 1.0, 3.0 };
        private static double[] ord3 = new double[] { 1.0, 2.0, 5.0 };
        private static double[] ord4 = new double[] { 1.0, 2.0, 4.0, 7.0 };
        private static double[] ord5 = new double[] { 1.0, 2.0, 3.0, 5.0, 7.0 };

        /* Block Related Fields */
        private bool _showBlocks = true;
        private int _blockHeight = 40;
        private int _blockWidth = 40;
        private Font _blockFont;

        // the images used for drawing the graph background, including ticks and grid
        protected Bitmap _backgroundImage;

        /* Graph Logic */
        protected int _numChannels;
        protected int _numParametricCurvesPerChannel = 6; // curves per channel, including shelves
        protected int _numCrossoverCurvesPerChannel = 7; // 3 bands, 3 bandpasses, and cumulative
        protected int _numDeEsserCurvesPerChannel = 7; // 3 bands, 3 bandpasses, and cumulative
        protected int _numFIRCurvesPerChannel = 18; // 6 types of bands, 3 bands each
        protected CurveColorScheme _curveColorScheme = CurveColorScheme.BY_BAND;

        // each EQChannel holds all of the curves and id's for a channel
        protected EQChannel[] _channels = new EQChannel[0];
        private EQBlock[] _blocks;

        // these indicate whether the composite/sum curves are displayed
        protected bool _showSumCurves = true;
        protected bool _showCompositeCurve = true;
        // this indicates whether a composite curve is stale and needs to be recalculated
        protected bool _compositeCurveStale = true;
        protected float _sumCurveThickness = 1.0f;
        protected float _compositeCurveThickness = 2.0f;
        protected Color _sumCurveColor = Color.LightGray;
        protected Color _compositeCurveColor = Color.White;

        // draw this every _sampleRate pixels
        protected int _sampleRate = 4;
        protected bool _bandpassInSelector;
        protected ChannelVisibility _channelVisibility;
        protected bool _interactionDisabled;
        protected GraphDragType _dragMode;
        protected EQChannel _selectedChannel;
        protected EQCurve _selectedCurve;
        protected EQBlock _selectedBlock;

        protected bool _isContainedInFormsHost;

        /* Event Declarations */
        public event SelectionChangedEventHandler OnSelectionChanged;
        public event EventHandler UpdateGraph; // controlBlock communication
        public event EventHandler LMouseDown; // forward mouse event to setter control
        private Guid _ParentID = Guid.NewGuid();

        /* Constructors */
        public EQGraph()
        {
            // UserPaint together with AllPaintingInWmPaint and DoubleBuffer means OnPaint draws
            // everything into a back buffer with no separate background erase, which avoids
            // flicker.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.UserMouse |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
            Invalidate();                              
        }

        public EQGraph(IContainer container)
        {
            container.Add(this);
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.UserMouse |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
            Invalidate();
        }

        // Required for configuring the control as seet by a human operator
        [Description("The Windows name of the control, used in collaboration.")]
        [PropertyOrder(110)]
        [Category("\t\t\t\t\t\t\tGeneral")]
        [DisplayName("Graph Name")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ControlName
        {
            get { return CtrlName; }
            set
            {
                // A new name is accepted only if the designer's name service accepts it and no
                // other component in the host container already uses it. Otherwise an exception is
                // thrown. This setter needs a designer host, since Container is cast to
                // IDesignerHost.
                System.ComponentModel.Design.Serialization.INameCreationService nameService = 
                    (System.ComponentModel.Design.Serialization.INameCreationService)GetService(typeof(System.ComponentModel.Design.Serialization.INameCreationService));
                System.ComponentModel.Design.IDesignerHost host;
                host = (System.ComponentModel.Design.IDesignerHost)Container;
                if (nameService.IsValidName(value) &&
                    host.Container.Components[value] == null)                    
                    CtrlName = value;
                else
                    throw (new Exception("Invalid Name: must not be duplicate, must not have white space and must start with an alpha character and contain only alpha-numeric characters."));            
            }
        }

       
        // this is read by the control inerface from the OCX container
        public bool AlwaysDrawNubsAndLabels { get; set; }
                
        // this peculiar member indicates if nubs should be larger in interactive settings
        public bool DrawLargeNubs { get; set; }

        /* Public Properties */
        [PropertyOrder(115)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Enable display of the grid lines.")]
        [DefaultValue(true)]
        [DisplayName("Show Grid")]
        public bool ShowGrid
        {
            get { return _showGrid; }
            set { _showGrid = value; _backgroundStale = true; InvalidateEx(); }
        }

        [PropertyOrder(120)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Foreground color for the graph.")]
        [DefaultValue(typeof(Color), "White")]
        [DisplayName("Fore Color")]
        // Use this method instead of a private field so the object doesn't have to be recreated every time the
        // color is changed. Makes it efficient for ocx containers
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; _backgroundStale = true; InvalidateEx(); }
        }

        [PropertyOrder(125)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Background color for the graph.")]
        [DefaultValue(typeof(Color), "Black")]
        [DisplayName("Back Color")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set {
                // Transparent is ignored, because the whole surface is cleared to BackColor on
                // each paint.
                if (value != Color.Transparent)
                {
                    base.BackColor = value;
                    _backgroundStale = true;
                    InvalidateEx();
                }
            }
        }

        [PropertyOrder(130)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Font for tick labels.")]
        [DefaultValue(typeof(Font), "Arial, 6pt")]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Font")]
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; _backgroundStale = true; InvalidateEx(); }
        }

        [PropertyOrder(133)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("The format of the value displayed next to major tick marks.  This is an advanced feature and must follow English conventions.")]
        [DefaultValue("0.##")]
        [Browsable(true)]
        [DisplayName("Value Format")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Format
        {
            get
            {
                return base.Format;
            }
            set
            {
                base.Format = value;
                InvalidateEx();
            }
        }      

        /// <summary>
        /// Every curve gets the plot origin (the margins) and the plot size. All sum curves and the
        /// composite curve are marked stale so they resample at the new scale.
        /// </summary>
        private void PropagateMargins()
        {
            // tell each curve what size it has available to draw itself
            Point origin = new Point(_marginWidth, _marginHeight);
            Size curveSize = new Size(GraphWidth, GraphHeight);
            foreach (EQChannel channel in _channels)
            {
                foreach (EQCurve eq in channel)
                {
                    eq.Location = origin;
                    eq.Size = curveSize;
                }
                // Marking each channel's sum curve stale forces it to be recomputed.
                channel.SumCurveStale = true;
            }
            // force a repaint of the background image
            _backgroundStale = true;
            _compositeCurveStale = true;
            SetCurvesStale();
            PropagateBlockSize();
        }
        
        // allow for the adjustment of margins    
        [PropertyOrder(136)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Margin for the sides.")]
        [DefaultValue(12)]
        [DisplayName("Margin Width")]
        public int MarginWidth
        {
            get { return _marginWidth; }
            // The margin may be at most a quarter of the current size. Both margins together then
            // take no more than half the width. Rejected values are dropped silently.
            set { if (value >= 0 && value <= this.Width / 4) { _marginWidth = value; PropagateMargins(); } }
        }

        [PropertyOrder(138)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Margin for the top/bottom.")]
        [DefaultValue(12)]
        [DisplayName("Margin Height")]
        public int MarginHeight
        {
            get { return _marginHeight; }
            set { if (value >= 0 && value <= this.Height / 4) { _marginHeight = value; PropagateMargins(); } }
        }

        [PropertyOrder(140)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Color for the grid lines.")]
        [DefaultValue(typeof(Color), "DarkSlateGray")]
        [DisplayName("Grid Color")]
        public Color GridColor
        {
            get { return _gridColor; }
            set { _gridColor = value; _backgroundStale = true; InvalidateEx(); }
        }

        [PropertyOrder(142)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Color for the tick marks.")]
        [DefaultValue(typeof(Color), "White")]
        [DisplayName("Tick Color")]
        public Color TickColor
        {
            get { return _tickColor; }
            set { _tickColor = value; _backgroundStale = true; InvalidateEx(); }            
        }

        [PropertyOrder(144)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("Color for the graph centerline.")]
        [DefaultValue(typeof(Color), "DarkGray")]
        [DisplayName("Centerline Color")]
        public Color CenterlineColor
        {
            get { return _centerlineColor; }
            set { _centerlineColor = value; _backgroundStale = true; InvalidateEx(); }
        }

        // call this to indicate that the curves have changed and the background needs to be redrawn
        public void SetCurvesStale()
        {
            // let each EQChannel know to redraw their curves
            if (_channels != null && _channels.Length > 0)
                foreach (EQChannel channel in _channels)
                    channel.SetCurvesStale();
            InvalidateEx();
        }

        // resets color of channels
        internal void ResetCurveColors()
        {
            if (_channels == null || _channels.Length == 0 || _channels[0].Curves == null || _channels[0].Curves.Length == 0)
                return; // no channels or curves
            // this is called by the designer when a new color is selected

            foreach (EQChannel channel in _channels)
            {
                // Colours repeat when there are more channels, bands or indices than colours. For
                // example, with 4 colours band 5 uses _curveColors[1]. The check above needs only
                // the first channel to have curves.
                channel.ChannelColor = _curveColors[channel.ChannelNumber % _curveColors.Length];

                foreach (EQCurve curve in channel)
                {
                    switch (_curveColorScheme)
                    {
                        case CurveColorScheme.BY_INDEX:
                            curve.Color = _curveColors[curve.CurveIndex % _curveColors.Length];
                            break;
                        case CurveColorScheme.BY_CHANNEL:
                            curve.Color = _curveColors[curve.ChannelNumber % _curveColors.Length];
                            break;
                        case CurveColorScheme.BY_BAND:
                            curve.Color = _curveColors[curve.BandNumber % _curveColors.Length];
                            break;
                    }
                }
            }

            SetCurvesStale();
        }

      
        [PropertyOrder(146)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("The way in which the Channel Colors are to be used.")]
        [DisplayName("Color Scheme")]
        public CurveColorScheme ColorScheme
        {
            get { return _curveColorScheme; }
            set
            {
                _curveColorScheme = value;
                // Outside design mode a new scheme or palette only takes effect on the next
                // ResetCurveColors call.
                if (DesignMode)
                    ResetCurveColors();
            }
        }

        [PropertyOrder(100)]
        [Category("\t\t\t\t\tCurves")]
        [Description("Colors for the graph's curve according to color scheme.")]
        [DisplayName("Curve Colors")]
        [TypeConverter(typeof(TeltaNexColorArrayConverter))]
        [Editor(typeof(System.ComponentModel.Design.ArrayEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Color[] CurveColors
        {
            get { return _curveColors; }
            // Use of the Editor associates the ? button in the PropertyGrid with the ArrayEditor
            set
            {
                // A null or empty palette is ignored, so the modulo in ResetCurveColors never
                // divides by zero once a palette is set.
                if (value != null && value.Length > 0)
                {
                    _curveColors = value;
                    if (DesignMode)
                        ResetCurveColors();
                }
            }
        }

        [PropertyOrder(110)]
        [Category("\t\t\t\t\tCurves")]
        [Description("Fill style for parametric EQ curves.")]
        [DisplayName("PEQ Curve Fill Style")]
        public CurveFillStyle PeqFillStyle
        {
            get { return _peqFillStyle; }
            set { _peqFillStyle = value; SetCurvesStale(); }
        }

        [PropertyOrder(120)]
        [Category("\t\t\t\t\tCurves")]
        [Description("Should the parametric curves be labeled?")]
        [DisplayName("Label PEQ Curves")]
        public bool PeqLabelCurves
        {
            get { return _peqLabelCurves; }
            set { _peqLabelCurves = value; InvalidateEx(); }
        }

        [PropertyOrder(130)]
        [Category("\t\t\t\t\tCurves")]
        [Description("Should the parametric curves be labeled?")]
        [DisplayName("Label Bandpass Curves")]
        public bool BpLabelCurves
        {
            get { return _bpLabelCurves; }
            set { _bpLabelCurves = value; InvalidateEx(); }
        }

        [PropertyOrder(140)]
        [Category("\t\t\t\t\tCurves")]
        [Description("Font for the curve labels.")]
        [DefaultValue(typeof(Font), "Arial, 6pt")]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Label Font")]
        public Font CurveFont
        {
            get { return _curveFont; }
            set { _curveFont = value; InvalidateEx(); }
        }

        [PropertyOrder(150)]
        [Category("\t\t\t\tNubbins")]
        [Description("Drawing diameter for control point nubs.")]
        [DefaultValue(8)]
        [DisplayName("Diameter")]
        public float NubDiameter
        {
            get { return _nubDiameter; }
            // Values of 1 or less are dropped, so a nub always keeps a visible size.
            set { if (value > 1.0) { _nubDiameter = value; InvalidateEx(); } }
        }

        [PropertyOrder(151)]
        [Category("\t\t\t\tNubbins")]
        [Description("Interaction diameter for control point nubs.")]
        [DefaultValue(8)]
        [DisplayName("Diameter Extended")]
        public float NubDiameterEx
        {
            get { return _nubDiameterEx; }
            set { if (value > 1.0) { _nubDiameterEx = value; InvalidateEx(); } }
        }

        [PropertyOrder(152)]
        [Category("\t\t\t\tNubbins")]
        [Description("When should the nubs be drawn?")]
        [DisplayName("PEQ Nub Draw When")]
        public NubDrawWhen NubDrawPeqWhen
        {
            get { return _nubDrawPeqWhen; }
            set { _nubDrawPeqWhen = value; InvalidateEx(); }
        }

        [PropertyOrder(153)]
        [Category("\t\t\t\tNubbins")]
        [Description("Which nubs should be drawn?")]
        [DisplayName("PEQ Nub Draw Which")]
        public NubDrawWhich NubDrawPeqWhich
        {
            get { return _nubDrawPeqWhich; }
            set { _nubDrawPeqWhich = value; InvalidateEx(); }
        }

        [PropertyOrder(154)]
        [Category("\t\t\t\tNubbins")]
        [Description("The style of the parametric primary nubs.")]
        [DisplayName("PEQ Primary Nub Style")]
        public NubDrawStyle NubDrawStylePeqPrimary
        {
            get { return _nubDrawStylePeqPrimary; }
            set { _nubDrawStylePeqPrimary = value; InvalidateEx(); }
        }

        [PropertyOrder(154)]
        [Category("\t\t\t\tNubbins")]
        [Description("The style of the parametric secondary nubs.")]
        [DisplayName("PEQ Secondary Nub Style")]
        public NubDrawStyle NubDrawStylePeqSecondary
        {
            get { return _nubDrawStylePeqSecondary; }
            set { _nubDrawStylePeqSecondary = value; InvalidateEx(); }
        }

        [PropertyOrder(152)]
        [Category("\t\t\t\tNubbins")]
        [Description("When should the nubs be drawn?")]
        [DisplayName("Bandpass Nub Draw When")]
        public NubDrawWhen NubDrawBpWhen
        {
            get { return _nubDrawBpWhen; }
            set { _nubDrawBpWhen = value; InvalidateEx(); }
        }

        [PropertyOrder(153)]
        [Category("\t\t\t\tNubbins")]
        [Description("Which nubs should be drawn?")]
        [DisplayName("Bandpass Nub Draw Which")]
        public NubDrawWhich NubDrawBpWhich
        {
            get { return _nubDrawBpWhich; }
            set { _nubDrawBpWhich = value; InvalidateEx(); }
        }

        [PropertyOrder(155)]
        [Category("\t\t\t\tNubbins")]
        [Description("The style of the bandpass primary nubs.")]
        [DisplayName("Bandpass Primary Nub Style")]
        public NubDrawStyle NubDrawStyleBpPrimary
        {
            get { return _nubDrawStyleBpPrimary; }
            set { _nubDrawStyleBpPrimary = value; InvalidateEx(); }
        }

        [PropertyOrder(156)]
        [Category("\t\t\t\tNubbins")]
        [Description("The style of the bandpass secondary nubs.")]
        [DisplayName("Bandpass Secondary Nub Style")]
        public NubDrawStyle NubDrawStyleBpSecondary
        {
            get { return _nubDrawStyleBpSecondary; }
            set { _nubDrawStyleBpSecondary = value; InvalidateEx(); }
        }

        [PropertyOrder(152)]
        [Category("\t\t\t\tNubbins")]
        [Description("When should the nubs be drawn?")]
        [DisplayName("DeEsser Nub Draw When")]
        public NubDrawWhen NubDrawDeWhen
        {
            get { return _nubDrawDeWhen; }
            set { _nubDrawDeWhen = value; InvalidateEx(); }
        }

        [PropertyOrder(156)]
        [Category("\t\t\t\tNubbins")]
        [Description("The style of the bandpass primary nubs.")]
        [DisplayName("DeEsser Primary Nub Style")]
        public NubDrawStyle NubDrawStyleDePrimary
        {
            get { return _nubDrawStyleDePrimary; }
            set { _nubDrawStyleDePrimary = value; InvalidateEx(); }
        }

        [DefaultValue(19.7)]
        public double MinFreq
        {
            get { return _minFreq; }
            set
            {
                // The setter accepts only values from 20 up to just below MaxFreq, so the 19.7
                // default cannot be assigned back through it.
                if (value < _maxFreq && value >= 20)
                {
                    _minFreq = value;
                    _backgroundStale = true;
                    SetCurvesStale();
                    PropagateBlockSize();
                }
            }
        }

        [DefaultValue(20200d)]
        public double MaxFreq
        {
            get { return _maxFreq; }
            // MaxFreq is capped at 20200 and must stay above MinFreq. Change the ends in an order
            // that keeps min below max, or the setter drops the value.
            set { if (value > _minFreq && value <= 20200) { _maxFreq = value; _backgroundStale = true; SetCurvesStale(); PropagateBlockSize(); } }
        }

        [DefaultValue(-21d)]
        public double MinGain
        {
            get { return _minGain; }
            // Gain limits need only keep min below max, with no fixed bounds. Both 0-based sweeps
            // in DrawTicksAndGrid handle ranges that do not include 0.
            set { if (value < _maxGain) { _minGain = value; _backgroundStale = true; SetCurvesStale(); } }
        }

        [DefaultValue(21d)]
        public double MaxGain
        {
            get { return _maxGain; }
            set { if (value > _minGain) { _maxGain = value; _backgroundStale = true; SetCurvesStale(); } }
        }

        //////////////////////////////////////
        // Control Block Members
        //////////////////////////////////////
        [PropertyOrder(100)]
        [Category("\t\t\t\tControl Blocks")]
        [Description("Enable the display of the filter control blocks.")]
        [DisplayName("Show Control Blocks")]
        public bool ShowBlocks
        {
            get { return _showBlocks; }
            // Toggling blocks changes GraphHeight, so the curve sizes must be pushed again through
            // PropagateMargins.
            set { _showBlocks = value; _backgroundStale = true; PropagateMargins(); SetCurvesStale(); InvalidateEx(); }
        }

        // tell each curve what size it has available to draw itself
        protected void PropagateBlockSize()
        {
            // Blocks are resized and re-positioned only when they exist. This method also runs on
            // range changes because block positions come from frequencies.
            if (_blocks != null)
            {
                Size size = new Size(_blockWidth, _blockHeight);
                foreach (EQBlock block in _blocks)
                {
                    block.Size = size;
                    block.CalculateLocation();
                }
                InvalidateEx();
            }
        }

        [PropertyOrder(110)]
        [Category("\t\t\t\tControl Blocks")]
        [Description("The width of the filter control blocks.")]
        [DisplayName("Block Width")]
        public int BlockWidth
        {
            get
            {
                return _blockWidth;
            }
            set
            {
                // Only values from 11 to 99 are taken. Width changes only move the blocks, while
                // height also changes GraphHeight, so the background and curves are marked stale
                // too.
                if (value > 10 && value < 100)
                {
                    _blockWidth = value;
                    PropagateBlockSize();
                }
            }
        }

        [PropertyOrder(120)]
        [Category("\t\t\t\tControl Blocks")]
        [Description("The height of the filter control blocks.")]
        [DisplayName("Block Height")]
        public int BlockHeight
        {
            get
            {
                return _blockHeight;
            }
            set
            {
                if (value > 10 && value < 100)
                {
                    _blockHeight = value;
                    PropagateMargins();
                    _backgroundStale = true;
                    SetCurvesStale();
                    PropagateBlockSize();
                    InvalidateEx();
                }
            }
        }

        [PropertyOrder(130)]
        [Category("\t\t\t\tControl Blocks")]
        [Description("Font for control block labels.")]
        [DefaultValue(typeof(Font), "Arial, 6pt")]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Block Font")]
        public Font BlockFont
        {
            get { return _blockFont; }
            set { _blockFont = value; InvalidateEx(); }
        }

        [DefaultValue(typeof(Size), "570,260")]
        public override Size ControlSize
        {
            get { return base.ControlSize; }
            set { base.ControlSize = value; }
        }  
 
        [PropertyOrder(110)]
        [Category("\t\t\t\tSum Curve")]
        [Description("Color for the channel sum curve.")]
        [DefaultValue(typeof(Color), "White")]
        [DisplayName("Sum Curve Color")]
        public Color SumCurveColor
        {
            get { return _sumCurveColor; }
            set {
                _sumCurveColor = value;
                foreach (EQChannel channel in _channels)
                    channel.SumCurveColor = value;
                InvalidateEx();
            }
        }

        [PropertyOrder(120)]
        [Category("\t\t\t\tSum Curve")]
        [Description("Thickness for the channel sum curve.")]
        [DefaultValue(1.0f)]
        [DisplayName("Sum Curve Thickness")]
        public float SumCurveThickness
        {
            get { return _sumCurveThickness; }
            set { 
                // Thickness is limited to 0–10 and copied into every current channel. Channels set
                // later are not updated by this setter.
                if (value >= 0 && value <= 10)
                {
                    _sumCurveThickness = value;
                    foreach (EQChannel channel in _channels)
                        channel.SumCurveThickness = value;
                    InvalidateEx();
                }
            }
        }        

        [PropertyOrder(112)]
        [Category("\t\t\t\tSum Curve")]
        [Description("Color for the composite curve.")]
        [DefaultValue(typeof(Color), "LightGray")]
        [DisplayName("Composite Curve Color")]
        public Color CompositeCurveColor
        {
            get { return _compositeCurveColor; }
            set { _compositeCurveColor = value; _compositeCurveStale = true; InvalidateEx(); }
        }

        /* Graph Logic */       
        [PropertyOrder(100)]
        [Category("\t\t\t\t\t\tGraph")]
        [Description("The number of channels currently in the graph.")]
        [DisplayName("Channel Count")]
        public int ChannelCount
        {
            get { return _numChannels; }
        }

        public void SetChannelCount(int count)
        {
            _numChannels = count;
        }
       
        [PropertyOrder(102)]
        [Category("\t\t\t\t\t\tGraph")]
        [Description("How many channels should be visible?")]
        [DisplayName("Channel Visibility")]
        public ChannelVisibility ChannelVisibility
        {
            get { return _channelVisibility; }
            set
            {
                _channelVisibility = value;
                UpdateChannelVisibility();
            }
        }

        private List<EQChannel> GetCopyGraphChannels()
        {
            List<EQChannel> cCopy = new List<EQChannel>();
            foreach (EQChannel c in Channels)
                cCopy.Add(new EQChannel(c));
            return cCopy;
        }

        private void UpdateChannelVisibility()
        {
            foreach (EQChannel channel in _channels)
                channel.IsVisible = _channelVisibility == ChannelVisibility.ALL_VISIBLE || channel == _selectedChannel;
        }
               
        [PropertyOrder(106)]
        [Category("\t\t\t\t\t\tGraph")]
        [Description("Should bandpass curves be in the selector panels?")]
        [DisplayName("Bandpass in Selector")]
        public bool BandpassInSelector
        {
            get { return _bandpassInSelector; }
            set { _bandpassInSelector = value; }
        }

        // show the ctrlnum of the selected Block
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EQBlock SelectedBlock
        {
            get { return _selectedBlock; }
            // Selecting a block drops the selected curve so the graph shows the block rather than
            // a channel. Later curve selection goes through SetSelectedCurve.
            set { _selectedBlock = value; 
            
            // all blocks point to a curve. Here we make it null so that we always see a block. E.g.
            // when you go from SelectedBlock to SelectedChannel, the curve still remains the same, but now
            // the graph will show a channel. It is better to show a block in this case, hence we set the curve
            // to null.
            _selectedCurve = null;
            }
        }         

        [PropertyOrder(120)]
        [Category("\t\t\t\t\t\tGraph")]
        [Description("Channels")]
        [DisplayName("Channels")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public EQChannel[] Channels
        {
            get { return _channels; }

            // the calling app must construct the EQChannel objects with the appropriate amount and
            // type of curves and pass them to this function
            set
            {
                // Assigning channels selects the first one and pushes the margins and size to
                // every curve. An empty or null array clears the selection. The blocks are not
                // rebuilt here.
                _channels = value ?? new EQChannel[0];
                if (_channels != null && _channels.Length > 0)
                {
                    _numChannels = _channels.Length;
                    _selectedChannel = _channels[0];
                    _selectedChannel.IsSelected = true;                    
                    PropagateMargins();
                }
                else
                {
                    _numChannels = 0;
                    _selectedChannel = null;
                }
            }
        }

        // ensure all non-selected curves are not highlighted
        public void SetSelectedCurve(int bandNumber, int channelNumber, Control sender)
        {
            // A call with sender == this is ignored. Calls from this graph's own mouse handling
            // pass null, not this.
            if (sender == this)
                return; // this call is from the graph as it responds to mouse down - we ignore this one and wait for the one from semantics

            // The old curve is deselected first. Every path below either selects a new curve or
            // leaves _selectedCurve null.
            if (_selectedCurve != null)            
                _selectedCurve.IsSelected = false;           

            bool forceRedpaint = false;
            if (_selectedChannel == null)            
                forceRedpaint = true; // we need to repaint the blocks since we don't see them currently        
            else if (_selectedChannel.ChannelNumber != channelNumber)
            {
                _selectedChannel.IsSelected = false;
                forceRedpaint = true; // we need to repaint the blocks since we don't see them currently                        
            }

            _selectedChannel = null;
            _selectedCurve = null;
            // Out-of-range channel numbers, including negative ones, leave both the selected
            // channel and the selected curve null.
            if (_channels != null && _channels.Length > 0 && channelNumber < _channels.Length && channelNumber >= 0)
            {
                _selectedChannel = _channels[channelNumber];
                _selectedChannel.IsSelected = true;

                if (_selectedChannel.Curves != null && _selectedChannel.Curves.Length >= bandNumber)
                {
                    _selectedCurve = _selectedChannel[bandNumber];
                    if (_selectedCurve != null)
                        _selectedCurve.IsSelected = true;
                }                               
            }

            UpdateChannelVisibility();             
            

            // Blocks belong to the selected channel only, so they are rebuilt when the channel
            // changes, when nothing was selected before, or when they were never built.
            if (forceRedpaint || _blocks == null)
            {
                _selectedBlock = null;
                RedoControlBlocks(); // each blocks's enabled and visible state is dependent on the selection            
                
            }

            // Any non-null sender other than this clears the selected block. The lookup below then
            // re-picks the block whose curve is selected, if that curve is worth drawing.
            if (sender != null)
                _selectedBlock = null; // slider has been touched so we draw the knob

            if (_selectedCurve != null && _blocks != null && _selectedBlock == null)
            {
                foreach (EQBlock block in _blocks)
                {
                    if (block.Curve == _selectedCurve && block.Curve.IsWorthDrawing)
                    {
                        _selectedBlock = block;
                        break;
                    }
                }
            }

            // The event fires on every call, including the repeated calls made during mouse moves,
            // even when the selection did not change.
            if (OnSelectionChanged != null)
            {
                CurveSelectionEventArgs args = new CurveSelectionEventArgs(this, _selectedCurve);
                OnSelectionChanged(this, args);
            }

            InvalidateEx();
        }

        public void SetSelectedChannel(int channelNumber, Control sender)
        {
            if (sender == this)
                return; // this call is from the graph as it responds to mouse down - we ignore this one and wait for the one from semantics

            // For a valid channel, selection is passed to SetSelectedCurve with its first curve. A
            // channel with no first curve changes nothing. An out-of-range number clears the
            // selection without raising OnSelectionChanged.
            if (_channels != null && _channels.Length > 0 && channelNumber < _channels.Length && channelNumber >= 0)
            {
                EQChannel channel = _channels[channelNumber];
                EQCurve curve = channel.GetFirstCurve();
                if (curve != null)
                {
                    SetSelectedCurve(curve.BandNumber, channel.ChannelNumber, sender);
                    return;
                }
            }
            else
            {
                _selectedChannel = null;
                _selectedCurve = null;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedChannelNumber
        {
            // With no selection this reports 0, the same value as a real channel 0.
            get { return _selectedChannel == null ? 0 : _selectedChannel.ChannelNumber; }
            set { SetSelectedChannel(value, null); }
        }

        [PropertyOrder(140)]
        [Category("\t\t\t\t\t\tGraph")]
        [Description("The interval at which the curve is sampled in pixels.")]
        [DisplayName("Sample Rate")]
        public int SampleRate
        {
            get { return _sampleRate; }
            // Only 1–5 pixels is accepted, yet the control is repainted even when the value is
            // dropped.
            set { if (value > 0 && value < 6) { _sampleRate = value; SetCurvesStale(); } InvalidateEx(); }
        }

        /* IDrawFastControl Interface */
        [Browsable(false)]
        public bool ParentGraphInDesignMode { get { return DesignMode; } }

        [Browsable(false)]
        public bool IsContainedInFormsHost
        {
            get { return _isContainedInFormsHost; }
            set
            {
                _isContainedInFormsHost = value;

                // In a forms host, optimized double buffering is turned on as well. Setting false
                // leaves the styles as they were.
                if (value)
                {
                    SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer |
                        ControlStyles.OptimizedDoubleBuffer, true);

                }
            }
        }

        /* Overrides */
        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics);
            base.OnPaint(e);
        }

        public override void Draw(Graphics dc)
        {
            // Draw resets the transparency style and then paints everything through DrawFast.
            UndoExTransparentStyle();
            DrawFast(dc);
        }

        // drawFast draws directly into the IO device and requires the caller to arrange the graphic hierarchy or double buffering
        public void DrawFast(Graphics dc)
        {
            // DrawFast clears and paints the whole surface itself. It relies on the caller for
            // double buffering.
            dc.SmoothingMode = SmoothingMode.HighQuality;
            dc.CompositingQuality = CompositingQuality.HighQuality;
            dc.CompositingMode = CompositingMode.SourceOver;

            // When highlighted, both the clear colour and the background bitmap go through the
            // highlight colour transform. The source rectangle is the full control width by
            // GraphAndMarginHeight.
            if (Highlight)
            {
                dc.Clear(AdjustColorNA(BackColor, highlightMatrix));
            }
            else
            {
                dc.Clear(BackColor);
            }

            // first, redraw the stale background if it needs to be redrawn, or it hasn't been drawn for the first time
            if (_backgroundImage == null || _backgroundStale)
                DrawTicksAndGrid(); // must also handle the Size thats going to kick in

            // then draw it to the real dc
            if (Highlight)
            {
                dc.DrawImage(_backgroundImage, new Rectangle(new Point(0, 0), _backgroundImage.Size),
                    0, 0, Width, GraphAndMarginHeight, GraphicsUnit.Pixel, highlightAttr);
            }
            else
            {
                // The bitmap covers only the graph and margins. The block strip below it keeps the
                // plain BackColor cleared above.
                dc.DrawImageUnscaled(_backgroundImage, 0, 0, Width, GraphAndMarginHeight);
            }

            // need to regenerate blocks on paint because form may have been resized(though, we can respond to that event...)
            if (!DesignMode)
            {
                // In design mode only the background is painted. Blocks, curves, sum curves, nubs
                // and labels need live channel data.
                if (_showBlocks && _blocks != null)
                {
                    CalculateBlockLocations();
                    foreach (EQBlock block in _blocks)
                    {
                        if (block.Curve.IsWorthDrawing)
                            block.Draw(dc);
                    }
                }


                // draw the channel curves, (2 passes: non selected first so selected is up front)
                foreach (EQChannel channel in _channels)
                    if (!channel.IsSelected && channel.IsVisible)
                        channel.Draw(dc);

                if (_selectedChannel != null && _selectedChannel.IsVisible)
                    _selectedChannel.Draw(dc);

                // draw the sum curves
                if (_showSumCurves)
                {
                    foreach (EQChannel channel in _channels)
                        if (!channel.IsSelected && channel.IsVisible)
                            channel.DrawSumCurve(dc);

                    if (_selectedChannel != null && _selectedChannel.IsVisible)
                        _selectedChannel.DrawSumCurve(dc);
                }

                // draw the nubs
                if (!_interactionDisabled)
                {
                    foreach (EQChannel channel in _channels)
                        if (!channel.IsSelected && channel.IsVisible)
                            channel.DrawNubs(dc);

                    if (_selectedChannel != null && _selectedChannel.IsVisible)
                        _selectedChannel.DrawNubs(dc);
                }

                // draw the labels
                foreach (EQChannel channel in _channels)
                    if (!channel.IsSelected && channel.IsVisible)
                        channel.DrawLabels(dc);

                if (_selectedChannel != null && _selectedChannel.IsVisible)
                    _selectedChannel.DrawLabels(dc);

            }
        }

        // draw the ticks and grid to a separate image that will be blitted to the main dc during Draw
        private void DrawTicksAndGrid()
        {
            // reset the stale flag
            _backgroundStale = false;

            // replace the background image in case the size has changed
            if (_backgroundImage == null || _backgroundImage.Height != GraphAndMarginHeight || _backgroundImage.Width != Width)
            {
                if (_backgroundImage != null) _backgroundImage.Dispose();
                _backgroundImage = new Bitmap(Width, GraphAndMarginHeight,
                  System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }

            // clear the background image to the background color, and draw the ticks we always draw over     
            // get a dc for the background image and draw and clear all to BackColor
            Graphics g = Graphics.FromImage(_backgroundImage);
            g.Clear(BackColor);

            // draw the grid lines in GridColor
            Pen gridPen = new Pen(_gridColor);

            // draw and label the axes in TickColor
            Pen tickPen = new Pen(_tickColor);

            // draw the axis labels
            SolidBrush labelBrush = new SolidBrush(_tickColor);

            // draw the axes after drawing the grid so the grid doesn't overwrite them
            Pen boundsPen = new Pen(_centerlineColor);

            // Vertical grid lines step through the frequencies starting at 0. Values under
            // _minFreq are only stepped over, not drawn.
            double arbFreq = 0;
            if (_showGrid)
            {
                // Draw the vertical grid lines
                while (arbFreq <= _maxFreq)
                {
                    if (arbFreq >= _minFreq)
                    {
                        int x = _marginWidth + (int)Math.Round(ConvertFreqToX(arbFreq));
                        g.DrawLine(gridPen, x, _marginHeight, x, GraphHeight + _marginHeight);
                    }

                    // the log scale is linear in discrete octaves, subdivided according to a user defined grid bars setting
                    if (arbFreq < 10)
                        arbFreq += (10 / _vertGridsPerPow);
                    else if (arbFreq < 100)
                        arbFreq += (100 / _vertGridsPerPow);
                    else if (arbFreq < 1000)
                        arbFreq += (1000 / _vertGridsPerPow);
                    else if (arbFreq < 10000)
                        arbFreq += (10000 / _vertGridsPerPow);
                    else if (arbFreq < 100000)
                        arbFreq += (100000 / _vertGridsPerPow);
                }

                // draw the horizontal gridlines
                // the zero axis, though it seems harcoded, can be set by the user and the graph will still look good
                double arbGain = (_minGain < 0) ? 0 : _minGain;
                while (arbGain <= _maxGain)
                {
                    int y = _marginHeight + (int)(Math.Round(ConvertGainToY(arbGain)));
                    g.DrawLine(gridPen, _marginWidth, y, GraphWidth + _marginWidth, y);

                    // to be truly flexible, we allow 0 gain axis to be someplace that won't fit on the grid
                    // nicely, but still appear not to be partial grid bar components when min and max gains
                    // are similar distances from zero.
                    arbGain += _horizGridEachDb;
                }

                // draw the horizontal gridlines
                // the zero axis, though it seems harcoded, can be set by the user and the graph will still look good
                arbGain = (_maxGain > 0) ? 0 : _maxGain;
                while (arbGain >= _minGain)
                {
                    int y = _marginHeight + (int)(Math.Round(ConvertGainToY(arbGain)));
                    g.DrawLine(gridPen, _marginWidth, y, GraphWidth + _marginWidth, y);

                    // to be truly flexible, we allow 0 gain axis to be someplace that won't fit on the grid
                    // nicely, but still appear not to be partial grid bar components when min and max gains
                    // are similar distances from zero.
                    arbGain -= _horizGridEachDb;
                }
            }

            // draw the x axis
            g.DrawLine(tickPen, _marginWidth, _marginHeight - 3, _marginWidth, GraphHeight + _marginHeight + 3);
            g.DrawLine(tickPen, _marginWidth - 3, GraphAndMarginHeight, Width - _marginWidth + 3, GraphAndMarginHeight);

            // draw the "tick" marks the number and value depends on what ticks per power we are using
            double[] ticks = ord1;
            switch ((int)_vertTicksPerPow)
            {
                case 1: ticks = ord1; break;
                case 2: ticks = ord2; break;
                case 3: ticks = ord3; break;
                case 4: ticks = ord4; break;
                case 5: ticks = ord5; break;
            }

            // Ticks advance through the table and multiply pow by 10 when the index wraps. With 4
            // per power this gives 1, 2, 4, 7, 10, 20, 40, 70, 100 and so on. rightmostFreq ends
            // as the last tick at or under _maxFreq.
            int i = 0;
            double pow = 1.0;
            arbFreq = ticks[i] * pow;
            double rightmostFreq = 0;
            while (arbFreq <= _maxFreq)
            {
                rightmostFreq = arbFreq;
                if (arbFreq >= _minFreq)
                {
                    // vertical ticks, bottom of graph
                    float xPoint = _marginWidth + ConvertFreqToX(arbFreq);

                    // z-axis tick labels
                    //
                    // either print in K or not
                    string s;
                    // Labels of 1000 Hz and above are shown in thousands with a K, so 2000 prints
                    // as "2K" and 700 as "700". The label is centred on the tick, below the plot.
                    if (arbFreq >= 1000)
                        s = (arbFreq / 1000.0).ToString() + "K";
                    else
                        s = arbFreq.ToString();
                    SizeF sze = GraphControl.MeasureString(g, s, Font);
                    g.DrawLine(tickPen, xPoint, GraphHeight + _marginHeight, xPoint, GraphHeight + _marginHeight + 2);
                    g.DrawString(s, Font, labelBrush, xPoint - (sze.Width / 2), GraphHeight + _marginHeight + 2);
                }

                // wrap the order
                i = (i + 1) % (int)_vertTicksPerPow;
                if (i == 0)
                    pow *= 10.0;
                arbFreq = ticks[i] * pow;
            }

            // if we didn't draw a grid, we have to draw the top and bottom bounds.
            if (!_showGrid)
            {
                // Without the grid, the top, bottom and last-tick lines are still drawn so the
                // plot area stays outlined.
                DrawBounds(g, gridPen, rightmostFreq);
            }

            // Draw the left and right ticks, using the determined increments
            // this is a direct application of GridBars osc to real world distances, as expressed in decibells
            double arbGain1 = (_minGain < 0) ? 0 : _minGain;
            while (arbGain1 <= _maxGain)
            {
                int yPoint = _marginHeight + (int)(Math.Round(ConvertGainToY(arbGain1)));

                // y-axis tick labels
                string s = arbGain1.ToString();
                SizeF sze = GraphControl.MeasureString(g, s, Font);
                g.DrawLine(tickPen, _marginWidth, yPoint, _marginWidth - 2, yPoint);
                g.DrawString(s, Font, labelBrush, _marginWidth - sze.Width - 3,
                  yPoint - (sze.Height / 2) - 2);

                arbGain1 += _horizTickEachDb;
            }

            // Draw the negative ticks.
            arbGain1 = (_maxGain > 0) ? 0 : _maxGain;
            while (arbGain1 >= _minGain)
            {
                int yPoint = _marginHeight + (int)(Math.Round(ConvertGainToY(arbGain1)));
                string s = arbGain1.ToString();
                SizeF sze = GraphControl.MeasureString(g, s, Font);
                g.DrawLine(tickPen, _marginWidth, yPoint, _marginWidth - 2, yPoint);
                g.DrawString(s, Font, labelBrush, _marginWidth - sze.Width - 3,
                  yPoint - (sze.Height / 2) - 2);

                arbGain1 -= _horizTickEachDb;
            }

            // draw the zero gain horiz line
            int horLoc = _marginHeight + (int)(Math.Round(ConvertGainToY(0)));
            g.DrawLine(boundsPen, _marginWidth, horLoc, GraphWidth + _marginWidth, horLoc);

            // The Graphics and the GDI pens and brush are released here. The method runs on each
            // stale repaint, so leaving them to the finalizer would pile up GDI handles.
            g.Dispose();
            gridPen.Dispose();
            tickPen.Dispose();
            labelBrush.Dispose();
            boundsPen.Dispose();
        }

        private void DrawBounds(Graphics g, Pen boundsPen, double rightmostFreq)
        {
            // we also always draw bounds lines to set off the graph
            int bottomLoc = _marginHeight + (int)(Math.Round(ConvertGainToY(_minGain)));
            g.DrawLine(boundsPen, _marginWidth, bottomLoc, GraphWidth + _marginWidth, bottomLoc);
            int topLoc = _marginHeight + (int)(Math.Round(ConvertGainToY(_maxGain)));
            g.DrawLine(boundsPen, _marginWidth, topLoc, GraphWidth + _marginWidth, topLoc);

            if (rightmostFreq >= _minFreq)
            {
                int rightLoc = _marginWidth + (int)(Math.Round(ConvertFreqToX(rightmostFreq)));
                g.DrawLine(boundsPen, rightLoc, _marginHeight, rightLoc, GraphHeight + _marginHeight);
            }
        }

        // this will calculate drawing positions of control nubs that are competing for the same space in the
        // blocks area by shuffling them horizontally toward either side.
        //
        // the control nubs corresponding to curves are also checked that they are being used at all. The
        // control nubs directly controlling the filters are always visible.
        private void CalculateBlockLocations()
        {
            // this is a simple shuffling sort that moves nodes left or right as needed to avoid overlap
            // the rightmost and leftmost nubs are locked in place (so we also do a validity check at the beginning)
            // successive positions are moved to the left or right depending on their relation to the last node that
            // would have to move

            // calculate the location of the active blocks frist so that we can put the rest of
            // the blocks next to the active one.
            EQBlock mainBlock = _selectedBlock != null && _selectedBlock.Curve.IsWorthDrawing ? _selectedBlock : null;
            // Blocks are placed around one anchor. That anchor is the selected block if its curve
            // is worth drawing, otherwise the first drawable block in _blocks. CalculateLocation
            // resets DrawX to each block's natural position, so every pass starts fresh and
            // earlier shuffles do not build up.
            int totalBlocks = 0;
            foreach (EQBlock block in _blocks)
            {
                if (block.Curve.IsWorthDrawing)
                {
                    block.CalculateLocation();
                    totalBlocks++;
                    if (mainBlock == null)
                        mainBlock = block;
                }
            }

            // With no drawable blocks there is no anchor. Returning here keeps the arrays below
            // from being sized zero and read at index 0.
            if (totalBlocks <= 0)
            {
                return;
            }

            // displayBlocks is kept ordered by horizontal distance from the anchor, which always
            // stays at index 0. Nearer blocks are placed first, so they stay close to their
            // natural spots and farther ones get pushed outward.
            EQBlock[] displayBlocks = new EQBlock[totalBlocks];
            int[] distances = new int[totalBlocks];
            displayBlocks[0] = mainBlock;
            distances[0] = 0;

            // insert the rest of the blocks at increasing distances from the SelectedBlock
            int i = 1;
            foreach (EQBlock block in _blocks)
            {
                // The anchor is skipped by FilterNumber, not by reference. The i < totalBlocks
                // guard keeps the array in bounds if two drawable blocks share the anchor's
                // FilterNumber.
                if (block.Curve.IsWorthDrawing && block.FilterNumber != mainBlock.FilterNumber && i < totalBlocks)
                {
                    displayBlocks[i] = block;
                    distances[i] = Math.Abs(mainBlock.DrawX - block.DrawX);
                    // This is an insertion sort step. The new entry moves ahead of the first entry
                    // it is strictly closer than, so ties keep _blocks order. Index 0 is never
                    // compared, so the anchor keeps its slot.
                    for (int j = 1; j < i; j++)
                    {
                        if (distances[i] < distances[j])
                        {
                            // insert new item
                            EQBlock tmp = displayBlocks[i];
                            int distTmp = distances[i];
                            for (int k = i; k > j; k--)
                            {
                                displayBlocks[k] = displayBlocks[k - 1];
                                distances[k] = distances[k - 1];
                            }
                            displayBlocks[j] = tmp;
                            distances[j] = distTmp;
                            break;
                        }
                    }
                    i++;
                }
            }

            // move the ones that are about to be drawn over top of another block in the main block
            int left = displayBlocks[0].DrawX;
            int right = left;
            int restRight = right + BlockWidth;
            for (int a = 1; a < totalBlocks; a++)
            {
                if (displayBlocks[a].DrawX < left)
                {
                    // A left-side block overlaps when its right edge (DrawX + BlockWidth) passes
                    // the current left boundary. It is then butted against that boundary. A block
                    // with no overlap just becomes the new boundary.
                    if (displayBlocks[a].DrawX + BlockWidth > right)
                    {
                        displayBlocks[a].DrawX = right - BlockWidth;
                        right -= BlockWidth;
                    }
                    else
                        right = displayBlocks[a].DrawX;
                }
                else if (displayBlocks[a].DrawX >= left)
                {
                    if (displayBlocks[a].DrawX < restRight)
                    {
                        displayBlocks[a].DrawX = restRight;
                        restRight += BlockWidth;
                    }
                    else
                        restRight = displayBlocks[a].DrawX + BlockWidth;
                }
            }

            // After shuffling, the blocks are re-sorted by DrawX, left to right. The two
            // edge-clamping passes below rely on this order.
            EQBlock[] drawBlocks = new EQBlock[totalBlocks];
            drawBlocks[0] = displayBlocks[0];
            for (i = 1; i < totalBlocks; i++)
            {
                drawBlocks[i] = displayBlocks[i];
                for (int j = 0; j < i; j++)
                {
                    if (drawBlocks[i].DrawX < drawBlocks[j].DrawX)
                    {
                        // insert new item
                        EQBlock tmp = drawBlocks[i];
                        for (int k = i; k > j; k--)
                        {
                            drawBlocks[k] = drawBlocks[k - 1];
                        }
                        drawBlocks[j] = tmp;
                        break;
                    }
                }
            }
            // fix all the positions so that they appear within the graph area
            right = 0;
            for (i = 0; i < totalBlocks; i++)
            {
                EQBlock b = drawBlocks[i];
                if (b.DrawX < right)
                    b.DrawX = right;
                right = b.DrawX + BlockWidth;
            }

            // The backward pass pulls blocks in from the right edge (Width - BlockWidth) and keeps
            // each at least BlockWidth left of the one after it. It runs last, so when there are
            // more blocks than fit across the width, it wins and blocks can end up past the left
            // edge.
            left = Width - BlockWidth;
            for (i = totalBlocks - 1; i >= 0; i--)
            {
                EQBlock b = drawBlocks[i];
                if (b.DrawX > left)
                    b.DrawX = left;
                left = b.DrawX - BlockWidth;
            }
        }

        /* Helper Functions */
        [Browsable(false)]
        public int GraphWidth
        {
            get
            {
                // Width and height are floored at 1, so the conversions never divide by zero or
                // work with a negative size when the control is tiny.
                int width = Width - (2 * _marginWidth);
                if (width < 1)
                    width = 1;
                return width;
            }
        }

        [Browsable(false)]
        public int GraphHeight
        {
            get
            {
                // The plot height leaves out both margins and, when blocks are shown, the block
                // strip under the graph. For example, 260 − 2×15 − 40 = 190.
                int height = Height - (2 * _marginHeight);
                if (_showBlocks) // take away space for the blocks
                    height -= _blockHeight;

                if (height < 1)
                    height = 1;

                return height;
            }
        }

        [Browsable(false)]
        public int GraphAndMarginHeight
        {
            get
            {
                // This is the height of the background bitmap: the whole control minus the block
                // strip. Blocks are drawn straight into the dc below this area.
                int height = Height;
                if (_showBlocks) // take away space for the blocks
                    height -= _blockHeight;
                if (height < 1)
                    height = 1;
                return height;
            }
        }

        public float ConvertFreqToX(double freq)
        {
            // Out-of-range values return sentinels just outside the plot, -1 or GraphWidth + 1,
            // instead of throwing. Callers test for these.
            if (freq < _minFreq || Double.IsNegativeInfinity(freq) || Double.IsNaN(freq))
                return -1; // this allows us to check for invalid conversions
            if (freq > _maxFreq || Double.IsPositiveInfinity(freq))
                return GraphWidth + 1; // this signal's that we're asking for points that aren't on the graph

            // Frequency maps to x by the log ratio, with x relative to the left margin. With the
            // default range 19.7–20200 and GraphWidth 540: log10(19.7) ≈ 1.294 and log10(20200) ≈
            // 4.305, so 1000 Hz gives 540 × (3 − 1.294) / 3.011 ≈ 306.
            return (float)(GraphWidth * ((Math.Log10(freq) - Math.Log10(_minFreq))
              / (Math.Log10(_maxFreq) - Math.Log10(_minFreq))));
        }

        public float ConvertGainToY(double gain)
        {
            // The sentinels are reversed from the frequency case. Gain below range returns the
            // bottom edge (GraphHeight) and gain above range returns -1.
            if (gain < _minGain || Double.IsNegativeInfinity(gain) || Double.IsNaN(gain))
                return GraphHeight; // this allows us to check for invalid conversions
            if (gain > _maxGain || Double.IsPositiveInfinity(gain))
                return -1; // this signal's that we're asking for points that aren't on the graph

            // this is just a linear scaling, with negative gain mapping onto the [height--0] portion
            // of the y axis
            return (float)(GraphHeight - (GraphHeight * ((gain - _minGain) /
              (_maxGain - _minGain))));
        }

        public double ConvertXToFreq(float x)
        {
            // This is the inverse of ConvertFreqToX. With the same numbers, x = 306 over 540 gives
            // 10^(0.5667 × 3.011 + 1.294) ≈ 1000 Hz. The result is clamped to the current range,
            // so out-of-plot mouse positions become the edge frequency.
            double freq = Math.Pow(10.0, ((x / GraphWidth) *
              (Math.Log10(_maxFreq) - Math.Log10(_minFreq))) + Math.Log10(_minFreq));

            // occasionally, rounding errors put us just off the screen.
            // this becomes problematic when using this as a plot converter instead of a conversion from mouse
            // to data
            if (freq > this.MaxFreq)
                return this.MaxFreq;
            if (freq < this.MinFreq)
                return this.MinFreq;

            return freq;
        }

        public double ConvertYToGain(float y)
        {
            // This is the inverse of ConvertGainToY. y = 0 gives _maxGain and y = GraphHeight
            // gives _minGain, clamped the same way.
            double gain = _maxGain - ((_maxGain - _minGain) * (y / GraphHeight));

            // occasionally, rounding errors put us just off the screen.
            // this becomes problematic when using this as a plot converter instead of a conversion from mouse
            // to data
            if (gain > this.MaxGain)
                return this.MaxGain;
            if (gain < this.MinGain)
                return this.MinGain;

            return gain;
        }

        /* Interaction Methods */

        // when the user changes the size, we need to make proper adjustments to Nubs, etx
        protected override void OnSizeChanged(EventArgs e)
        {
            // The base runs first so Width and Height are already new when the child size and
            // block positions are computed.
            base.OnSizeChanged(e);
            _backgroundStale = true;
            _compositeCurveStale = true;

            // the parent must be resized before the children
            Size cSize = ChildCurveSize;
            // Channels are resized before blocks are re-placed because block positions depend on
            // their curves.
            foreach (EQChannel channel in _channels)
                channel.ResetChildCurveSize(cSize);

            PropagateBlockSize();
            InvalidateEx();
        }

        // returns the size of the curve area
        [Browsable(false)]
        public Size ChildCurveSize
        {
            // Like GraphHeight, this height subtracts the block strip when blocks are shown.
            // OnSizeChanged passes this size to the channels.
            get { return new Size(Width - (2 * _marginWidth), GraphHeight); }
        }

        // deal with clicks that may be changing a curve's position or selection
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // we don't change anything if we aren't dealing with the left button
            if (e.Button == MouseButtons.Left && (GraphControl.GetAsyncKeyState((int)Keys.ControlKey) & 0x8000) == 0
              && IsAValidChannel())
            {
                // Curves work in plot coordinates relative to the margins. Blocks are hit-tested
                // with the raw e.X, e.Y further down, because they are placed in control
                // coordinates.
                int x = e.X - _marginWidth;  // taking ocx semantics onto screen semantics
                int y = e.Y - _marginHeight;

                // unselect any currently selected blocks
                _selectedBlock = null;

                // deal with changes to selection and positions here
                EQCurve curve = null;
                _dragMode = GraphDragType.NONE;
                foreach (EQCurve c in _selectedChannel.Curves)
                {
                    if (c.PointOnNubs(x, y, true))
                    {
                        // found the curve the mouse click was over
                        curve = c;

                        // if it's inactive, merely selecting the curve is enough
                        // unless it's not being used
                        if (!c.IsFilterUsed && c is ParametricEQCurve)
                        {
                            (curve as ParametricEQCurve).SetCurrentNub(ParametricEQCurve.SelectedNub.CENTER_NUB);
                            (curve as ParametricEQCurve).Active = true;
                        }

                        // all clicks are ignored if in design mode
                        if (DesignMode || _interactionDisabled)
                            break;
                        // update drag information
                        _dragMode = GraphDragType.CURVE;
                        break;
                    }
                }

                // this is rubbish when compared against the above loop structure.
                if (curve == null)
                {
                    foreach (EQCurve c in _selectedChannel.Curves)
                    {
                        if (c.PointOnCurve(x, y) && c.IsVisible)
                        {
                            // found the curve the mouse click was over
                            curve = c;

                            // all clicks are ignored if in design mode
                            if (DesignMode || _interactionDisabled)
                                break;

                            // update drag information
                            // only curves are draggable, if you click onto a line, you can't drag it - you have to move the nubs
                            _dragMode = GraphDragType.NONE;
                            break;
                        }
                    }
                }

                // the nubs are tested first, because they are nearly always bigger, so the user is more
                // likely wanting to change the nub.  the blocks are checked second.
                if (curve == null && _blocks != null)
                {
                    foreach (EQBlock b in _blocks)
                    {
                        if (b.Curve.IsWorthDrawing && b.PointOnBlock(e.X, e.Y, true))
                        {
                            // found the curve the mouse click was over
                            curve = b.Curve;

                            // update drag information
                            if (!DesignMode && !_interactionDisabled)
                                _dragMode = GraphDragType.BLOCK;

                            // make this the active block
                            _selectedBlock = b;
                            break;
                        }
                    }
                }

                // update the selection if something was clicked
                if (curve != null)
                    SetSelectedCurve(curve.BandNumber, curve.ChannelNumber, null);

                // select the channel of any visible curve under the mouse when no curve was hit
                if (curve == null)
                {
                    // No curve of the selected channel was hit, so the first visible channel with
                    // a curve under the point becomes selected. The break leaves only the inner
                    // loop, so later channels can still override that choice.
                    foreach (EQChannel c in Channels)
                    {
                        foreach (EQCurve cc in c.Curves)
                        {
                            if (cc.PointOnCurve(x, y) && c.IsVisible)
                            {
                                // hold onto a reference to this channel, then find a curve to make active
                                SetSelectedChannel(c.ChannelNumber, null);
                                break;
                            }
                        }
                    }
                }
            }

            // change the cursor as per the visual queue convention of hiqnet control suite
            SetTheCursor(e);

            base.OnMouseDown(e);
        }

        /// <summary>
        /// This also checks that SelectedChannelNumber indexes Channels, so the channel array can
        /// be indexed with it.
        /// </summary>
        private bool IsAValidChannel()
        {
            return _selectedChannel != null && Channels.Length > 0 && _selectedChannel.Curves != null &&
              _selectedChannel.Curves.Length > 0 && (SelectedChannelNumber < Channels.Length && 
              Channels[SelectedChannelNumber].Curves.Length > 0);
        }


        /// <summary>
        /// When the mouse down event is fired in a host, this method will determine whether you have clicked in a place 
        /// where a curve or a block resides.
        /// </summary>
        public bool CanIHitAChildControl(Point pnt)
        {
            // If a channel exists - We can iterate over its curves to see if we hit one                
            if (_selectedChannel != null && _selectedChannel.Curves != null && _selectedChannel.Curves.Length > 0)
            {
                // Shift the coordinate onto the child sub-rectangle 
                int x = pnt.X - _marginWidth;
                int y = pnt.Y - _marginHeight;

                foreach (EQCurve c in _selectedChannel.Curves)
                {
                    if (c.PointOnCurve(x, y))
                    {
                        return true;
                    }
                }


                // Check Blocks
                if (_blocks != null)
                {
                    foreach (EQBlock b in _blocks)
                    {
                        if (b.Curve.IsWorthDrawing && b.PointOnBlock(pnt.X, pnt.Y, false))
                        {
                            // Found a block the mousedown was over
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        // Update the current curve selection as well as update the cursor to indicate if nubs can be gained/lost etc.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // if there's a selected curve, see if the mouse drag should move it
            if (_selectedCurve != null)
            {
                int xOff = e.X - _marginWidth;
                int yOff = e.Y - _marginHeight;

                // Curves receive margin-relative coordinates while blocks receive raw control
                // coordinates, the same convention as in OnMouseDown.
                if (_dragMode == GraphDragType.CURVE)
                {
                    // transform everything for the curve that's being moved
                    // right now only deals with parametric eq curves
                    _selectedCurve.Drag(xOff, yOff);
                    InvalidateEx();
                }
                else if (_dragMode == GraphDragType.BLOCK && _selectedBlock != null)
                {
                    // transform everything for the block that's being moved
                    _selectedBlock.Drag(e.X, e.Y);
                    InvalidateEx();
                }

                // The selection is refreshed on every move while a curve is selected, so blocks
                // and listeners follow the drag. A null sender clears _selectedBlock, which the
                // lookup in SetSelectedCurve then re-picks.
                SetSelectedCurve(_selectedCurve.BandNumber, _selectedCurve.ChannelNumber, null);
            }

            // change the cursor as per the visual queue convention of hiqnet control suite
            SetTheCursor(e);

            base.OnMouseMove(e);
        }
        protected void SetTheCursor(MouseEventArgs e)
        {
            // change the cursor to indicate to the player that they're being granted special functionality
            if (_selectedCurve == null || _selectedChannel.Curves == null || _selectedChannel.Curves.Length == 0 || DesignMode || _interactionDisabled)
                return;

            int x = e.X - _marginWidth;
            int y = e.Y - _marginHeight;
            bool inactiveCurve = false;

            foreach (EQCurve c in _selectedChannel.Curves)
            {
                if (c.PointOnNubs(x, y, false))
                {
                    // change the cursor to give feedback on what we're able to move
                    if (c is ParametricEQCurve)
                    {
                        ParametricEQCurve p = (ParametricEQCurve)c;
                        switch (p.OverNub)
                        {
                            case ParametricEQCurve.SelectedNub.NONE:
                                Cursor.Current = Cursors.Default;
                                break;
                            case ParametricEQCurve.SelectedNub.CENTER_NUB:
                                Cursor.Current = Cursors.SizeAll;
                                break;
                            case ParametricEQCurve.SelectedNub.LEFT_Q_NUB:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                            case ParametricEQCurve.SelectedNub.RIGHT_Q_NUB:
                                Cursor.Current = Cursors.SizeWE;
                                break;
                        }
                    }
                    return;
                }
                else if (!c.IsWorthDrawing)
                    inactiveCurve = true;
            }

            if (_blocks != null)
            {
                foreach (EQBlock b in _blocks)
                {
                    if (b.Curve.IsWorthDrawing && b.PointOnBlock(e.X, e.Y, false))
                    {
                        Cursor.Current = Cursors.SizeWE;
                        return;
                    }
                }
            }
            

            if (inactiveCurve)
            {
                // Adding 0.5 before the cast rounds to the nearest pixel. Any inactive curve in
                // the channel makes a band of ±NubDiameterEx around 0 dB show the move cursor.
                int zeroYLoc = (int)((ConvertGainToY(0) + 0.5f));
                if ((float)y > zeroYLoc - NubDiameterEx && (float)y < zeroYLoc +
                  NubDiameterEx)
                    Cursor.Current = Cursors.SizeAll;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_selectedCurve != null)
            {
                int x = e.X - _marginWidth;
                int y = e.Y - _marginHeight;

                // we will turn off dragging whether we are dragging or not.
                if (_dragMode == GraphDragType.CURVE)
                {
                    _dragMode = GraphDragType.NONE;
                    _selectedCurve.Drag(x, y);
                    // redraw to show movement
                    InvalidateEx();
                }
                else if (_dragMode == GraphDragType.BLOCK && _selectedBlock != null)
                {
                    _dragMode = GraphDragType.NONE;
                    _selectedBlock.Drag(e.X, e.Y);
                    // redraw to show movement
                    InvalidateEx();
                }

                // reset the selection to refresh it
                SetSelectedCurve(_selectedCurve.BandNumber, _selectedCurve.ChannelNumber, null);
            }

            base.OnMouseUp(e);
        }

        // the ToggleActive and ResetCurve events handle pop up menu clicks
        private void ToggleActive(object sender, EventArgs e)
        {
            if (_selectedCurve != null)
            {
                _selectedCurve.Active = !_selectedCurve.Active;
            }
        }

        private void ResetCurve(object sender, EventArgs e)
        {
            if (_selectedCurve != null)
            {
                _selectedCurve.ResetCurve();
            }
        }

        // reset the number of blocks and where they're pointing
        internal void RedoControlBlocks()
        {
            if (_selectedChannel == null || _selectedChannel.Curves == null ||
              _selectedChannel.Curves.Length == 0)
            {
                // Without curves the block array is set empty rather than null, so later loops
                // over _blocks do nothing.
                _blocks = new EQBlock[0];
                return;
            }

            // Layout is suspended while the block array is replaced. ResumeLayout(false) skips an
            // immediate layout pass because the next paint positions the blocks.
            SuspendLayout();

            // first, figure out how many PEQChannel curves we have to generate for each channel.
            int numTotalBlocks = 0;
            foreach (EQCurve c in _selectedChannel.Curves)
            {
                numTotalBlocks++;
            }

            // create uninitialized array with appropriate number of EQBlocks
            EQBlock[] nb = new EQBlock[numTotalBlocks];

            Size blockSize = new Size(_blockWidth, _blockHeight);

            int curveNum = 0;
            // There is one block per curve of the selected channel. b advances inside the body,
            // and curveNum advances for every curve.
            for (int b = 0; b < numTotalBlocks; /* n/a */)
            {
                // set up the block's basic fields
                EQBlock bl = new EQBlock();
                bl.Size = blockSize;
                bl.ParentGraph = this;

                // set up the EQCurve referenced by the block
                EQCurve c = _selectedChannel.Curves[curveNum];
                bl.Curve = c;
                if (c is ParametricEQCurve)
                {
                    bl.BlockType = BlockType.PEQ_CURVE;
                }
                curveNum++;

                // New blocks start disabled and hidden. They are drawn only through DrawFast,
                // which checks IsWorthDrawing.
                bl.Enabled = false;
                bl.Visible = false;

                nb[b++] = bl;
            }

            // destroy all references to children - this has become a huge headache for the C# and C++ implementations.  
            // destroy references to controls in the OCX host by assigning them to this
            if (_blocks != null)
            {
                // The old blocks are disposed only after the new array is built. A failure here is
                // shown in a message box instead of stopping the rebuild.
                try
                {
                    foreach (EQBlock b in _blocks)
                    {
                        // disposing these is necessary for them to be garbage collected...
                        b.Dispose();
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }

            _blocks = nb;

            ResumeLayout(false);
            InvalidateEx();
        }

        public void ResetSelect()
        {
            _selectedBlock = null;
            _selectedCurve = null;
        }

        public delegate void SelectionChangedEventHandler(object sender, CurveSelectionEventArgs args);
    }
}
