/*
 * Draws and edits the transfer curves of a dynamics processor, plotting input dB against output dB
 * for a list of channels, each holding curves whose class follows DynGraphType. Channels are built
 * by SpawnDynGraphHierarchy, SetupNewChannel and AddChannel, or read back from XML by
 * ReadComplexProperties. Their curves become hidden child controls that are later attached to
 * storage objects and address buddies. Each paint redraws a grid bitmap from the dB range and
 * margins, lets every visible channel draw itself, and then stacks the channel label tabs so they
 * do not overlap. Mouse input is shifted into plot-local coordinates and passed to the selected
 * curve, while SetSelectedChannel keeps the selected channel and curve, channel visibility and any
 * linked selector or widget panel in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;



namespace TELTANEX.VALRIBEX.Graphs
{
	#region Public Classes


    #region The main DynProcessorGraph Run-time Class
    
    /// <summary>
    /// Graph control that owns the channel list, a cached grid bitmap and the current selection. It
    /// finds optional selector and widget panels by name on the parent form, and it implements the
    /// container interfaces so that curve child controls can be searched, walked and attached. The
    /// attributes register it with the toolbox, the designer and the property grid.
    /// </summary>
    [ToolboxName("Graph - Dynamics")]
	[Description("Dynamic Processor Graph")]
	[TeltaNexGraph]
	[ToolboxOrder(12)]
	[TypeConverter(typeof(PropertiesTypeConverter))]
	[ToolboxBitmapAttribute(typeof(resfinder),"TELTANEX.VALRIBEX.Controls.Images.DynGraph.bmp")]
    [Designer(typeof(TeltaNexDynGraphDesigner))]
    public class TeltaNexDynProcessorGraph : TeltaNexComplexSVControl, IHProContainer, Foundation.Interfaces.ILiveControl, IDrawFastControl, IGraph
	{
        #region static vars
        /// <summary>
        /// Alert text used while the graph has no channels; both the constructor and
        /// AssessControlAttachMode assign it when the channel list is empty.
        /// </summary>
        protected static string s_unattachedChString = "No channels in graph";
        #endregion // static vars

		#region Attributes
        // Graph
		protected bool _backgroundStale;
		/// <summary>
		/// Raised by changes to size, font, ticks, grid spacing and the accepted range setters.
		/// </summary>
		protected bool _showGrid = true;
		/// <summary>
		/// User-set margin offsets. MarginWidthOffset and MarginHeightOffset add them to the base
		/// margins below.
		/// </summary>
		protected int _marginWidthOffset, _marginHeightOffset; 
		/// <summary>
		/// Base margins in pixels. The EnableLabels and EnableGraphTypeLabel setters overwrite them
		/// from a small table keyed on both label flags.
		/// </summary>
		protected int _marginWidth = 35, _marginHeight = 19;
		protected Color _gridColor;
		protected Color _controlPointColor;
		protected Color _backColor, _tickColor, _kneeColor = Color.DarkOrange;
		/// <summary>
		/// Spacing in dB. A grid line or tick is drawn at every whole dB value in range that is an
		/// exact multiple of the spacing.
		/// </summary>
		protected double _inputGridDb = 10, _inputTickDb = 10;
		protected double _outputGridDb = 10, _outputTickDb = 10;
		/// <summary>
		/// Space kept for meters. It is subtracted from GraphAndMarginHeight and
		/// GraphAndMarginWidth only while _showMeters is set.
		/// </summary>
		private int _meterHeight = 40, _meterWidth = 40;
		protected Color _labelColor;
		private bool _showMeters;
		protected bool _showGuideLines = true;
		/// <summary>
		/// Label tab geometry for StackLabel and IsOverlapping. A colliding tab moves by _tabSize
		/// (15) pixels, and two tabs collide when their Y positions are less than _tabBuffer - 2
		/// (8) pixels apart.
		/// </summary>
		private readonly int _tabSize = 15, _tabBuffer = 10;
		private bool _enableGraphLabel;
		private Font _labelFont;
		private bool _enableAxisLabels = true;
		// Curves
		protected TeltaNexDynProcessorCurve _selectedCurve;
		/// <summary>
		/// Chooses the curve class that SetupNewChannel creates. With NONE no curves are created,
		/// so the type must be set before channels are added.
		/// </summary>
		protected DynGraphType _dynGraphType = DynGraphType.NONE;
		protected CurveFillStyle _fillStyle = CurveFillStyle.BANDPASS_FILL;
		protected bool _labelCurves = true;
		protected float _guildLineWidth = 1;
		protected Color _guideLineColor;
		protected Font _curveFont;
		protected CurveColorScheme _curveColorScheme = CurveColorScheme.BY_BAND;
		// default nubs
		protected int _controlPointDiameter = 6, _controlPointDiameterEx = 8;
		protected NubDrawWhen _controlPointDrawDPGWhen;
		protected NubDrawWhich _controlPointDrawDPGWhich = NubDrawWhich.ALL;
		protected NubDrawStyle _controlPointDrawDPGStylePrimary;
		protected NubDrawStyle _controlPointDrawDPGStyleSecondary = NubDrawStyle.SQUARE;
		protected DynGraphDragType _dragMode;
		/// <summary>
		/// Axis range in dB. The public setters keep min below max, but ReadProperties writes these
		/// fields directly.
		/// </summary>
		private int _minInputValue = -60;
		private int _maxInputValue = 20;
		private int _minOutputValue = -60;
		private int _maxOutputValue = 20;
        // Channels
        protected string _channelSelectorName;
        /// <summary>
        /// Linked panels, resolved by name from the parent form. SetSelectedChannel forwards each
        /// curve selection to whichever of them is set.
        /// </summary>
        protected TeltaNexSelectorPanel _channelSelector;
        protected string _widgetPanelName;
        protected TeltaNexWidgetPanel _widgetPanel;
        /// <summary>
        /// Offscreen bitmap holding the axes, grid, ticks, captions and type band. DrawGrid
        /// reallocates it when the size changes, and Dispose releases it.
        /// </summary>
        private Bitmap _background;
        private List<TeltaNexDynChannel> _channels = new List<TeltaNexDynChannel>();
        private TeltaNexDynChannel _selectedChannel;
        /// <summary>
        /// Intended channel count. It can differ from _channels.Count, for example after
        /// SetChannelCount and before SpawnDynGraphHierarchy, or after ReadComplexProperties takes
        /// it from an attribute.
        /// </summary>
        protected int _numChannels = 0;
        /// <summary>
        /// Zero-based index of the selection. It is taken from the selected channel's ChannelNumber
        /// - 1, not from its list position.
        /// </summary>
        protected int _selectedChannelNumber = 0;
        protected ChannelVisibility _channelVisibility = ChannelVisibility.ALL_VISIBLE;
        /// <summary>
        /// Number of curves SetupNewChannel puts into each new channel.
        /// </summary>
        protected int _numCurvesPerChannel = 1;
        /// <summary>
        /// Identifier exposed as ParentID and compared as a string by FindChildContainer. Each
        /// instance starts with a new one, and ReadProperties replaces it with the saved value.
        /// </summary>
        private Guid _parentID = Guid.NewGuid();
        #endregion // Attributes

        #region Costructors
        // Constructor 1
		public TeltaNexDynProcessorGraph()
		{
            // ContainerControl lets the graph host curve controls. ResizeRedraw repaints on every
            // resize, so the grid bitmap follows the new size.
            SetStyle(ControlStyles.ContainerControl | ControlStyles.ResizeRedraw, true);
            _controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
            base.HelpLink = "Graph_-_Dynamics.htm";
            // Two sets of defaults for palette, size and fonts: one used while
            // CreatingControlOnCCPanel is true, the other in all other cases.
            if (CreatingControlOnCCPanel)
            {
                _gridColor = Color.FromArgb(34, 61, 111);
                _controlPointColor = Color.FromArgb(190, 221, 221, 225);
                _tickColor = Color.FromArgb(221, 221, 225);
                _guideLineColor = Color.FromArgb(180, 221, 221, 225);
                _controlPointDrawDPGWhen = NubDrawWhen.SELECTED;
                Size = new Size(200, 200);
                base.Font = new Font("Microsoft Sans Serif", 7);
                _labelFont = new Font("Estrangelo Edessa", 7, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
                _labelColor = Color.WhiteSmoke;
                // There are no channels yet, so the ChannelColor setter stores nothing (index 0 is
                // not below Count 0) and only asks for a repaint.
                ChannelColor = Color.FromArgb(222, 222, 225);
                BackColor = Color.FromArgb(9, 9, 42);
                _enableGraphLabel = false;
                _labelColor = Color.WhiteSmoke;
            }
            else
            {
                _gridColor = Color.FromArgb(255, 50, 57, 49);
                _controlPointColor = Color.FromArgb(190, 81, 91, 79);
                _tickColor = Color.White;
                _guideLineColor = Color.FromArgb(180, 81, 91, 79);
                _controlPointDrawDPGWhen = NubDrawWhen.ALWAYS;
                Size = new Size(300, 300);
                base.Font = new Font("Microsoft Sans Serif", 7);
                _labelFont = new Font("Microsoft Sans Serif", 7);
                _labelColor = Color.Yellow;
                BackColor = Color.FromArgb(9, 9, 42);
                _enableGraphLabel = false;
                _labelColor = Color.Yellow;

            }
            // The graph starts with no channels, so the no-channels alert text is shown until
            // channels are attached.
            this.AlertString = TeltaNexDynProcessorGraph.s_unattachedChString;
		}

        // Constructor
        public TeltaNexDynProcessorGraph(TeltaNexDynProcessorGraph graph)
        {
            // Each channel is cloned through the channel copy constructor, so the new graph shares
            // no channel objects with the source. The graph type and a new list over the source's
            // state variable items are copied only when the source has a channel list.
            if (graph.Channels != null)
            {
                List<TeltaNexDynChannel> channels = new List<TeltaNexDynChannel>();
                foreach (TeltaNexDynChannel channel in graph.Channels)
                {
                    TeltaNexDynChannel c = new TeltaNexDynChannel(channel);
                    channels.Add(c);
                }
                _channels = channels;
                DynGraphType = graph.DynGraphType;
                _StateVariableItems = new List<StateVariableItem>(graph._StateVariableItems);
            }
        }
		#endregion // Constructors


        #region Dispose()
        // Clean up any resources being used.
        protected override void Dispose( bool disposing )
		{
			// Channels are detached before they are disposed. After that the selection, panel
			// references and background bitmap are released so that none of them is used after
			// disposal.
			if (disposing)
			{
                IHProContainerHelper.DisposeChildren(this.Controls);
                if (_channels != null)
                {
                    foreach (TeltaNexDynChannel channel in _channels)
                    {
                        channel.Detach();
                        channel.Dispose();
                    }
                }
                _selectedCurve = null;
                _channelSelector = null;
                _widgetPanel = null;
                _selectedChannel = null;
                if (_background != null)
                {
                    _background.Dispose();
                    _background = null;
                }
			}
			base.Dispose (disposing);
		}

		#endregion  // Dispose()
        
		#region The Properties Component: all methods to support the property support (setting, getting and drawing the value parameters)

        #region HRPO interface Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string HappyClassName { get { return "Graph - Dynamics"; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Version { get { return 1.6; } }
        [DisplayName("Graph Name"), Description("The Windows name of the control, used in collaboration."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("\t\t\t\t\t\t\tGeneral"), PropertyOrder(110)]
        public string ControlName
        {
            get { return base.CtrlName; }
            set // set the name for the graph
            {
                // The name must pass the designer's INameCreationService check and must not
                // already name a component in the host container. Otherwise the setter throws and
                // CtrlName stays unchanged. Both services come from the designer site.
                INameCreationService nameService = (INameCreationService)GetService(typeof(INameCreationService));
                IDesignerHost host = (IDesignerHost)this.Container;
                //Basic validation... also occurs in set and in adding a component
                if (nameService.IsValidName(value) && host.Container.Components[value] == null)
                {
                    CtrlName = value;
                }
                else
                {
                    throw new Exception("Invalid Name: must not be duplicate, must not have white space and must start with an alpha character and contain only alpha-numeric characters.");
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid ParentID { get { return _parentID;} }
        #endregion // HRPO interface Properties

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        protected override bool HasStateVariables { get { return Channels.Count > 0 && GetSVIList().Count > 0; } }
        [Browsable(false)]
        public int ChannelCount { get { return _numChannels; } }
        [Browsable(false)]
        public int NumCurvesPerChannel { get { return _numCurvesPerChannel; } }

        #region Channel searialization
        /// <summary>
		///  this property return a reference to the collection of channels
		/// </summary>
		[Category("\t\t\t\t\t\tGraph"), Browsable(false), PropertyOrder(120), DisplayName("Channels"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<TeltaNexDynChannel> Channels
		{
			get { return _channels; }
			// Replacing the list recounts the channels and, when the list is not empty, selects
			// channel 0 and its first curve.
			set { _channels = value; RecalcNumChannels(); }
		}

		#endregion  // Channel searialization
		#endregion // Properties

        #region Public Methods
        /// <summary>
        /// Keeps _numChannels equal to the list size. For a null or empty list it sets zero and
        /// leaves the selection as it is.
        /// </summary>
        private void RecalcNumChannels()
        {
            if (_channels != null && _channels.Count > 0)
            {
                _numChannels = _channels.Count;
                SetSelectedChannel(0, null);
            }
            else
            {
                _numChannels = 0;
            }
        }

		public void SetChannelCount(int count)
		{
			// Only counts from 1 to 16 are accepted; any other value leaves _numChannels
			// unchanged. No channel is created or removed here.
			if (count > 0 && count < 17)
			{
				_numChannels = count;
			}
		}

		// called by framework - physically creates as many channels as needed
		internal void InitializeCountChannels(int count)
		{
			// Grows or trims the channel list to count, which must be from 1 to 16. An empty list
			// is first rebuilt by SpawnDynGraphHierarchy using the previous _numChannels. Missing
			// channels are then appended through SetupNewChannel, or extras are cut from the end.
			// Example: with 4 channels and count 2, RemoveRange drops indices 2 and 3.
			if (count > 0 && count < 17)
			{
				// count the channels (probably count<1)
				if(_channels.Count == 0)
				{
                    // Spawn the entire hierarchy
					SpawnDynGraphHierarchy();
				}
				_numChannels = count;

				// see if we need to add file channels
				if(_channels.Count != _numChannels)
				{
					if(_channels.Count < _numChannels && _numChannels >= 0)
					{  // add more
						int channelsToAdd = _numChannels - Channels.Count;
						for(int i = 0 ; i < channelsToAdd ; i++)
						{
                            TeltaNexDynChannel newChannel = new TeltaNexDynChannel();
                            SetupNewChannel(null, newChannel);
						}
					}
					else if(_channels.Count > _numChannels && _numChannels > 0)
					{// remove extras
						int channelsToRemove = Channels.Count - _numChannels;
						if(channelsToRemove == 1)
						{
							Channels.RemoveAt(Channels.Count - 1);
						}
						else
						{
							Channels.RemoveRange(Channels.Count - channelsToRemove, channelsToRemove);
						}
					}
				}
			}
		} // InitializeCountChannels with Host

        public void SetCurvePerChannelCount(int count)
        {
            // Stored without a range check. It only affects channels created after the call.
            _numCurvesPerChannel = count;
        }

        public void SetSelectedChannel(int channelNumber, Control sender)
        {
            // The graph passes itself as target when it forwards a selection it started itself. A
            // call with this graph as sender therefore stops here, so the same selection is not
            // applied again.
            if (sender == this) return;

            // The old selection is cleared first. An out-of-range channelNumber therefore leaves
            // no channel and no curve selected.
            if (_selectedCurve != null) _selectedCurve.IsSelected = false;
            if (_selectedChannel != null) _selectedChannel.IsSelected = false;

            _selectedChannel = null;
            _selectedCurve = null;

            if (_channels != null && _channels.Count > 0 && channelNumber < _channels.Count && channelNumber >= 0)
            {
                _selectedChannel = _channels[channelNumber];
                _selectedChannel.IsSelected = true;

                // Example: selecting list index 2 of a channel numbered 3 sets the index to 2. The
                // two agree while channels are numbered 1..n in list order, which BumpAddress
                // restores.
                _selectedChannelNumber = _selectedChannel.ChannelNumber - 1;

                if (_selectedChannel.Curves != null && _selectedChannel.Curves.Count > 0)
                {
                    // The channel's first curve becomes the selected curve. Mouse drags, the wheel
                    // and the context menu act on this curve.
                    _selectedCurve = _selectedChannel.Curves[0];
                    _selectedCurve.IsSelected = true;
                }
            }

            // apply channel visibility
            UpdateChannelVisibility();

            // Panels are told only when a curve was selected. A null sender means the graph
            // started the change, so the graph passes itself as target.
            if (_selectedCurve != null)
            {
                Control target = (sender == null) ? this : sender;
                if (_channelSelector != null) _channelSelector.SetSelectedChannel(channelNumber, target);
                if (_widgetPanel != null) _widgetPanel.SetActiveCurve(channelNumber, target);
            }

            InvalidateEx();
        }

        [DisplayName("Channel Visibility"), Category("\t\t\t\t\t\tGraph"), PropertyOrder(102)]
        [Description("How many channels should be visible?")]
        public ChannelVisibility ChannelVisibility
        { // either 1 channel at a time, or all channels
            // Reading returns the stored mode. Setting it reapplies visibility to every channel at
            // once.
            get { return _channelVisibility; }
            set {
                _channelVisibility = value;
                UpdateChannelVisibility();
            }
        } // ChannelVisibility

        /// <summary>
        /// In ALL_VISIBLE mode every channel is shown. In the other mode only the selected channel
        /// is shown, so with no selection no channel is shown.
        /// </summary>
        private void UpdateChannelVisibility()
        {
            foreach (TeltaNexDynChannel c in _channels)
            {
                c.IsVisible = (_channelVisibility == ChannelVisibility.ALL_VISIBLE || c == _selectedChannel);
            }
        }

        /// <summary>
        /// The currently selected channel number (0-based).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int SelectedChannelNumber
        {
            get { return _selectedChannelNumber; }
            // Values of zero or below are ignored. Setting this moves only the stored index;
            // SetSelectedChannel is what changes the selected channel and curve.
            set { if (value > 0) _selectedChannelNumber = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public TeltaNexDynProcessorCurve SelectedCurve { get { return _selectedCurve; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public TeltaNexDynChannel SelectedChannel { get { return _selectedChannel; } set { _selectedChannel = value; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public DynGraphType DynGraphType { get { return _dynGraphType; } set { _dynGraphType = value; } }

        /// <summary>
        /// Uses the public setters, so range checks, rounding and repaint apply. The setters clamp
        /// min and max against the current values, which change one at a time in the order written.
        /// </summary>
        public void ResetGraphProperties()
        {
            MinInputValue = -60;
            MaxInputValue = 20;
            MinOutputValue = -60;
            MaxOutputValue = 20;
            InputGridDb = 10;
            InputTicksDb = 10;
            OutputGridDb = 10;
            OutputTicksDb = 10;
        }
        #endregion // Public Methods

        #region Channel
        [PropertyOrder(125), Description("Sets the selected channel."), DisplayName("Selected Channel"), Category("\t\t\t\t\t\tChannel"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedChannelNumberUser
        {
            // One-based view of the selection for the property grid. Stored index 0 shows as 1,
            // and setting 3 selects index 2 when at least three channels exist.
            get { return _selectedChannelNumber + 1; }
            set { if (value > 0 && _channels != null && value <= _channels.Count) SetSelectedChannel(value - 1, null); }
        }

        [Description("Color for the channel."), DisplayName("Channel Color"), DefaultValue(typeof(Color), "DarkOrange"), Category("\t\t\t\t\t\tChannel"), PropertyOrder(200)]
        public Color ChannelColor
        {
            get
            {
                // Reads the color of the channel at _selectedChannelNumber. With no channels it
                // returns a fixed light grey, the same one SetupNewChannel gives new channels.
                if (_channels != null && _channels.Count > 0)
                {
                    return _channels[_selectedChannelNumber].ChannelColor;
                }

                return Color.FromArgb(222, 222, 225);
            }
            set
            {
                // Writes only when the selected index lies inside the list; the control repaints
                // in either case.
                if (_selectedChannelNumber < _channels.Count)
                {
                    _channels[_selectedChannelNumber].ChannelColor = value;
                }

                InvalidateEx();
            }
        }

        [PropertyOrder(210), DisplayName("Channel Guide Lines"), Description("Channel Guide Lines."), DefaultValue(typeof(bool), "True"), Category("\t\t\t\t\t\tChannel")]
        public bool ShowGuideLines
        {
            get { return _showGuideLines; }
            // Toggles the channel guide lines and repaints.
            set { _showGuideLines = value; InvalidateEx(); }
        }

        [Category("\t\t\t\t\t\tChannel"), PropertyOrder(220), DisplayName("Channel Guide Line Color"), DefaultValue(typeof(Color), "180, 81, 91, 79"), Description("Guide line color.")]
        public Color GuideLineColor
        {
            get { return _guideLineColor; }
            set { _guideLineColor = value; InvalidateEx(); }
        }

        [Browsable(false), DefaultValue(typeof(float), "1F")]
        public float GuideLineWidth
        {
            get { return _guildLineWidth; }
            set { _guildLineWidth = value; InvalidateEx(); }
        }

        #endregion  // Channel

		#region Clear Data & Getting Data
		public void ClearAllParameters()
		{
            // Each channel's curves are copied into a separate list before removal, because
            // removing items from Curves while enumerating it would break the enumeration. Once
            // every curve and channel is detached, the list is emptied and the attach mode is
            // reassessed, which makes an empty graph Unattached. Then the control repaints.
            for (int i = 0; i < Channels.Count; i++)
            {
                List<TeltaNexDynProcessorCurve> curves = new List<TeltaNexDynProcessorCurve>(Channels[i].Curves);
                foreach (TeltaNexDynProcessorCurve c in curves)
                {
                    c.Detach();
                    Channels[i].Curves.Remove(c);
                }
                Channels[i].Detach();
            }

            ResetChannel();
            AssessControlAttachMode();
            InvalidateEx();
		} // ClearAllParameters

		/// <summary>
		/// Empties the list and zeroes the count. It neither detaches nor disposes the channels.
		/// </summary>
		public void ResetChannel()
		{
            _numChannels = 0;
            _channels.Clear();
		}

		/// <summary>
		/// Copies the Channels
		/// </summary>
		/// <returns></returns>
		public List<TeltaNexDynChannel> GetCopyGraphChannels()
		{
			// Each copy receives its own array of the source channel's state variable items, taken
			// from GetSVIList at the moment of the call.
			List<TeltaNexDynChannel> Channels = new List<TeltaNexDynChannel>();
			foreach(TeltaNexDynChannel c1 in _channels)
			{
				TeltaNexDynChannel c2 = new TeltaNexDynChannel(c1);
				c2.StateVariableItems = c1.GetSVIList().ToArray();
				Channels.Add(c2);
			}
			return (Channels);
		}
		#endregion // Clear Data & Getting Data

		#region Appearance Properties

        #region appearance controls
        /// <summary>
        /// Excluded when properties are copied and pasted between controls.
        /// </summary>
        [TELTANEX.VALRIBEX.Controls.TeltaNexCopyPasteProperty(false)]
        [DefaultValue(typeof(Size), "300,300")]
        public override Size ControlSize
        {
            get { return base.ControlSize; }
            set { base.ControlSize = value; }
        }

        [Description("Enable display of the grid lines."), Category("\t\t\t\t\tAppearance"), DefaultValue(true), DisplayName("Show Grid"), PropertyOrder(300)]
		public bool ShowGrid
		{
			// Switches the full-length grid lines on or off. Ticks and their labels are drawn
			// either way.
			get { return _showGrid; }
			set { _showGrid = value; InvalidateEx(); }
		}
		
		[Description("Font for tick labels."), Category("\t\t\t\t\tAppearance"), DefaultValue(typeof(Font), "Microsoft Sans Serif, 8.25pt"), TypeConverter(typeof(TeltaNexFontContverter)), Editor(typeof(System.Drawing.Design.FontEditor), typeof(UITypeEditor)), PropertyOrder(305), DisplayName("Font")]
		public override Font Font
		{
			get { return base.Font; }
			// A font change marks the grid bitmap stale, because tick labels are drawn with this
			// font.
			set { base.Font = value; _backgroundStale = true; InvalidateEx(); }
		}
		
		[TypeConverter(typeof(TeltaNexFontContverter)), Editor(typeof(FontEditor), typeof(UITypeEditor)), PropertyOrder(305), DisplayName("Axis Font"), Description("Font for Input[dB] and Output[dB] labels."), DefaultValue(typeof(Font), "Estrangelo Edessa, 9pt"), Category("\t\t\t\t\tAppearance")]
		public Font FontLabel
		{
			get { return _labelFont; }
			// Font for the Input[dB] and Output[dB] captions. DrawGrid also measures tick labels
			// with it.
			set { _labelFont = value; InvalidateEx(); }
		}
		
		[Category("\t\t\t\t\tAppearance"), DisplayName("Axis Label Color"), Description("Axis Label Color."), DefaultValue(typeof(Color), "WhiteSmoke"), PropertyOrder(305)]
		public Color AxisLabelColor
		{
			get { return _labelColor; }
			set { _labelColor = value; InvalidateEx(); }
		}
		
		[Description("Axis Color."), DefaultValue(typeof(Color), "White"), PropertyOrder(305), DisplayName("Axis Color"), Category("\t\t\t\t\tAppearance")]
		public Color AxisColor
		{
			get { return _tickColor; }
			set { _tickColor = value; InvalidateEx(); }
		}

        [Category("\t\t\t\t\tAppearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), PropertyOrder(0310), DisplayName("Value Format"), Description("The format of the value displayed next to major tick marks. This is an advanced feature and must follow English conventions."), DefaultValue("0.##"), Browsable(true)]
		public override string Format
		{
			get
			{
				// Format string for values, kept in the base class. Setting it triggers a repaint.
				return base.Format;
			}
			set
			{
				base.Format = value;
				InvalidateEx();
			}
		} // Format

        #endregion  // appearance controls

        #region Graph

        /// <summary>BROWSABLE=FALSE
		/// The (current) width of the actual graph,
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int GraphWidth
		{
			// Plot width is the control width minus twice the total side margin, with a floor of
			// 1. Example: width 300 and margin 35 give 230.
			get	{ int w = this.Width - 2 * (MarginWidthOffset); if (w < 1) w = 1;	return w; }
		}

		/// <summary>BROWSABLE=FALSE
		/// The (current) height of the actual graph
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int GraphHeight
		{
			// Plot height subtracts four total top margins, which leaves room below the plot for
			// tick labels, the caption and the type band. Example: height 300 and margin 19 give
			// 224. The floor of 1 keeps the dB converters from dividing by zero.
			get { int h = this.Height - 4 * (MarginHeightOffset);	if (h < 1) h = 1;	return h; }
		}

		/// <summary>BROWSABLE=FALSE
		/// The (current) height of the graph and the area below it: this._background
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int GraphAndMarginHeight
		{
			// Height of the area drawn into the grid bitmap: the full control height, less the
			// meter strip when meters are shown.
			get { int h = this.Height; if (_showMeters) h -= _meterHeight; if (h < 1) h = 1; return h; }
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int GraphAndMarginWidth
		{
			// Width used to center the Input caption and to size the type band, less the meter
			// strip when meters are shown.
			get { int w = this.Width; if (_showMeters) w -= _meterWidth; if (w < 1) w = 1; return w; }
		}

		/// <summary>BROWSABLE=FALSE
		/// The width of the margin, in pixels.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginWidthOffset
		{
			// Total side margin: the base margin from the label flags plus the user offset. Plot
			// coordinates are shifted by this amount.
			get { return _marginWidth + _marginWidthOffset; }
		}

		/// <summary>BROWSABLE=FALSE
		/// The height of the margin, in pixels.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int MarginHeightOffset
		{
			// Total top margin: the base margin plus the user offset. GraphHeight subtracts it
			// four times.
			get { return _marginHeight + _marginHeightOffset; }
		}

		[PropertyOrder(325), DisplayName("Margin Width"), Category("\t\t\t\t\tAppearance"), DefaultValue(0), Description("Margin for the sides.")]
		public int MarginWidth
		{
			get { return _marginWidthOffset; }
			set 
			{ 
				// Accepts values from 0 up to a quarter of the control height; other values are
				// ignored without any effect.
				if (value <= (Height/4) && value >= 0) // breaks at very small settings...
				{
						_marginWidthOffset = value;
						InvalidateEx();
				
				}
			}
		}

        [Category("\t\t\t\t\tAppearance"), DisplayName("Margin Height"), DefaultValue(0), PropertyOrder(330), Description("Margin for the top/bottom.")]
		public int MarginHeight
		{
			get { return _marginHeightOffset; }
			set 
			{
                // Accepts values from 0 up to a quarter of the control width; other values are
                // ignored.
                if (value <= (Width/4) && value >= 0) //  without that, it breaks at very small settings...
                { 	_marginHeightOffset = value; InvalidateEx(); }
            }
        }

        [Description("Display the graphs axis labels."), DefaultValue(typeof(Color), "True"), DisplayName("Enable Labels"), Category("\t\t\t\t\tAppearance"), PropertyOrder(336)]
        public bool EnableLabels
        {
            get { return _enableAxisLabels; }
            set
            {
                // Base margins come from both label flags. With axis labels on, the width is 35
                // and the height is 19 or 13. With them off, the width is 27 and the height is 15
                // or 10. The user offsets are added on top of these.
                _enableAxisLabels = value;
                if (value)
                {
                    if (_enableGraphLabel)
                    {
                        _marginWidth = 35;
                        _marginHeight = 19;
                    }
                    else
                    {
                        _marginWidth = 35;
                        _marginHeight = 13;
                    }
                }
                else
                {
                    if (_enableGraphLabel)
                    {
                        _marginWidth = 27;
                        _marginHeight = 15;
                    }
                    else
                    {
                        _marginWidth = 27;
                        _marginHeight = 10;
                    }
                }
                InvalidateEx();
            }
        }

        [Category("\t\t\t\t\tAppearance"), PropertyOrder(336), DefaultValue(typeof(Color), "True"), DisplayName("Enable Graph Label"), Description("Display the graphs type label.")]
        public bool EnableGraphTypeLabel
        {
            get { return _enableGraphLabel; }
            set
            {
                // Uses a slightly different table from EnableLabels. With the type label on, the
                // margins are 35/19 or 25/13; with it off, 35/15 or 25/10, chosen by the
                // axis-label flag.
                _enableGraphLabel = value;
                if (value)
                {
                    if (_enableAxisLabels)
                    {
                        _marginWidth = 35;
                        _marginHeight = 19;
                    }
                    else
                    {
                        _marginWidth = 25;
                        _marginHeight = 13;
                    }
                }
                else
                {
                    if (_enableAxisLabels)
                    {
                        _marginWidth = 35;
                        _marginHeight = 15;
                    }
                    else
                    {
                        _marginWidth = 25;
                        _marginHeight = 10;
                    }
                }
                InvalidateEx();
            }
        }

        [DefaultValue(typeof(Color), "Black"), Category("\t\t\t\t\tAppearance"), DisplayName("Background Color"), Description("Background color for the graph."), PropertyOrder(335)]
		public override Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				// Transparent is refused and the previous color is kept, because the graph fills
				// its whole area with this color.
				if (value != Color.Transparent)
				{
					_backColor = value;
					InvalidateEx();
				}
			}
		}
		
		[DefaultValue(typeof(Color), "50, 57, 49"), Category("\t\t\t\t\tAppearance"), PropertyOrder(340), DisplayName("Grid Color"), Description("Color for the grid lines.")]
		public Color GridColor
		{
			get { return _gridColor; }
			set { _gridColor = value; InvalidateEx(); }
		}
		
		[Category("\t\t\t\t\tAppearance"), PropertyOrder(340), DisplayName("Tick Color"), Description("Color for the tick marks."), DefaultValue(typeof(Color), "White")]
		public Color TickColor
		{
			get { return this._tickColor; }
			set
			{
				_tickColor = value;
				_backgroundStale = true;
				InvalidateEx();
			}
		}

		[DefaultValue(typeof(Color), "190, 81, 91, 79"), Category("\t\t\t\t\tAppearance"), PropertyOrder(345), DisplayName("Control Point Color"), Description("Color for the control points.")]
		public Color ControlPointColor
		{
			get { return _controlPointColor; }
			set { _controlPointColor = value; InvalidateEx(); }
		}

		[PropertyOrder(350), DefaultValue(10.0), Category("\t\t\t\t\tAppearance"), DisplayName("Input Grid Spacing (dB)"), Description("Spacing (in dB) between each vertical grid line.")]
		public double InputGridDb
		{
			get { return _inputGridDb; }
			set
			{
				// Accepts 1 to 20 dB. Values outside that range are ignored.
				if (value >= 1 && value <= 20)
				{
					_inputGridDb = value;
					_backgroundStale = true;
					InvalidateEx();
				}
			}
		}

		[PropertyOrder(360), Category("\t\t\t\t\tAppearance"), DefaultValue(10.0), DisplayName("Input Tick Spacing (dB)"), Description("Spacing (in dB) between each vertical tick mark.")]
		public double InputTicksDb
		{
			get { return _inputTickDb; }
			set
			{
				// Accepts 1 to 40 dB. The value is rounded to a whole dB (2.6 becomes 3), so the
				// modulo test in DrawGrid falls on whole-dB positions.
				if (value >= 1 && value <= 40)
				{
					_inputTickDb = Math.Round(value);
					_backgroundStale = true;
					InvalidateEx();
				}
			}
		}
		
		[DisplayName("Output Grid Spacing (dB)"), Description("Spacing (in dB) between each horizontal grid line."), DefaultValue(10.0), PropertyOrder(370), Category("\t\t\t\t\tAppearance")]
		public double OutputGridDb
		{
			get { return _outputGridDb; }
			set
			{
				// Accepts 1 to 40 dB. Unlike the input tick spacing, the value is not rounded.
				if (value >= 1 && value <= 40)
				{
					_outputGridDb = value;
					_backgroundStale = true;
					InvalidateEx();
				}
			}
		}

		[DefaultValue(10.0), PropertyOrder(380), DisplayName("Output Tick Spacing (dB)"), Description("Spacing (in dB) between each horizontal tick mark."), Category("\t\t\t\t\tAppearance")]
		public double OutputTicksDb
		{
			get { return _outputTickDb; }
			set
			{
				if (value >= 1 && value <= 40)
				{
					// Accepts 1 to 40 dB and marks the grid stale.
					_outputTickDb = value;
					_backgroundStale = true;
					InvalidateEx();
				}
			}
		}

		[Category("\t\t\t\t\tAppearance"), PropertyOrder(390), DisplayName("Min Input (dB)"), Description("Lower input bound for the graph."), DefaultValue(- 60)]
		public int MinInputValue
		{
			get { return _minInputValue; }
			set
			{
				// Accepts -140 to 40 dB. A value at or above the maximum is clamped to one below
				// it: with max 20, setting 30 stores 19.
				if ((value >= -140) && (value <= 40))
				{
					if (value < _maxInputValue)
					{
                        _minInputValue = value;
						_backgroundStale = true;
					}
					else
					{
						_minInputValue = _maxInputValue - 1;
					}
					InvalidateEx();
				}
			}
		}
		
        [Category("\t\t\t\t\tAppearance"), DefaultValue(20), PropertyOrder(395), DisplayName("Max Input (dB)"), Description("Upper input bound for the graph.")]
		public int MaxInputValue
		{
			get { return _maxInputValue; }
			set
			{
				// Accepts -100 to 40 dB. A value at or below the minimum is clamped to one above
				// it: with min -60, setting -70 stores -59.
				if ((value >= -100) && (value <= 40))
				{
					if (value > _minInputValue)
					{
						_maxInputValue = value;
						_backgroundStale = true;
					}
					else
					{
						_maxInputValue = _minInputValue + 1;
					}
					InvalidateEx();
				}
			}
		}

		[Category("\t\t\t\t\tAppearance"), DisplayName("Min Output (dB)"), Description("Lower output bound for the graph."), DefaultValue(- 60), PropertyOrder(400)]
		public int MinOutputValue
		{
			get { return _minOutputValue; }
			set
			{
				// Same rule as MinInputValue, applied to the vertical axis.
				if ((value >= -140) && (value <= 40))
				{
					if (value < _maxOutputValue)
					{
						_minOutputValue = value;
						_backgroundStale = true;
					}
					else
					{
						_minOutputValue = _maxOutputValue - 1;
					}
					InvalidateEx();
				}
			}
		}
		
		[DefaultValue(20), Category("\t\t\t\t\tAppearance"), PropertyOrder(405), DisplayName("Max Output (dB)"), Description("Upper output bound for the graph.")]
		public int MaxOutputValue
		{
			get { return _maxOutputValue; }
			set
			{
				// Same rule as MaxInputValue, applied to the vertical axis.
				if ((value >= -100) && (value <= 40))
				{
					if (value > _minOutputValue)
					{
						_maxOutputValue = value;
						_backgroundStale = true;
					}
					else
					{
						_maxOutputValue = _minOutputValue + 1;
					}
					InvalidateEx();
				}
			}
		}
        #endregion // Graph
		
		#region TeltaNexChannelSelectorPanel
		[DisplayName("Channel Selector Name"), Category("General"), PropertyOrder(500), Description("The name of the channel selector panel associated with this graph."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ChannelSelectorName
		{
			get
			{
				return _channelSelectorName;
			}

			set
			{
				// Null or empty unlinks the panel. Any other name is looked up on the parent form.
				// The name is stored even when there is no form yet or no matching panel, so
				// DoCollaborations can resolve it later.
				if (value == null || value == "")
				{
					_channelSelectorName = null;
					_channelSelector = null;
					return;
				}

                TeltaNexFormBase parentForm = this.ParentForm as TeltaNexFormBase;
                if (parentForm != null)
                {
                    Control c = parentForm.FindChildControl(value);
                    if (c != null && c is TeltaNexSelectorPanel)
                    {
                        _channelSelectorName = value;
                        _channelSelector  = (TeltaNexSelectorPanel) c;
                    }
                }

                _channelSelectorName = value;
			}
		} // ChannelSelectorName

        public void RedoChannelSelector()
        {
            // Asks the linked selector, if any, to rebuild its view of this graph, for example
            // after the channels change.
            if (_channelSelector != null)
            {
                _channelSelector.RedoGraph();
            }
        }
		#endregion TeltaNexChannelSelectorPanel

		#region TeltaNexWidgetPanel
		[DisplayName("Widget Panel Name"), Category("General"), PropertyOrder(505), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("The name of the widget panel associated with this graph.")]
		public string WidgetPanelName
		{
			get
			{
				return _widgetPanelName;
			}
            set
            {
                // Same rules as ChannelSelectorName, for the widget panel that SetSelectedChannel
                // tells about the active curve.
                if (value == null || value == "")
                {
                    _widgetPanelName = null;
                    _widgetPanel = null;
                    return;
                }

                TeltaNexFormBase parentForm = this.ParentForm as TeltaNexFormBase;
                if (parentForm != null)
                {
                    Control c = parentForm.FindChildControl(value);
                    if (c != null && c is TeltaNexWidgetPanel)
                    {
                        _widgetPanelName = value;
                        _widgetPanel = (TeltaNexWidgetPanel)c;
                    }
                }

                _widgetPanelName = value;
            }
		} // WidgetPanelName
        #endregion TeltaNexWidgetPanel


        #region FilterFuncGraph: like hi and low cut filter control point, unselected color and size
        [Category("\t\t\t\tControl Point"), DefaultValue(6), PropertyOrder(600), DisplayName("Diameter"), Description("Diameter for unselected control points.")]
        public int ControlPointDiameter
        {
            get { return _controlPointDiameter; }
            // Diameters of 1 or less are ignored.
            set { if (value > 1) { _controlPointDiameter = value; InvalidateEx(); } }
        }

        [Category("\t\t\t\tControl Point"), Description("Diameter for selected control points."), PropertyOrder(605), DisplayName("Selected Diameter"), DefaultValue(8)]
        public int ControlPointDiameterEx
        {
            get { return _controlPointDiameterEx; }
            // The selected diameter must be from 2 to 29; other values are ignored.
            set { if (value > 1 && value < 30) { _controlPointDiameterEx = value; InvalidateEx(); } }
        }

        [Description("When should the nubs be drawn?"), Category("\t\t\t\tControl Point"), PropertyOrder(610), DisplayName("Draw When")]
        public NubDrawWhen ControlPointDrawDPGWhen
        {
            get { return _controlPointDrawDPGWhen; }
            set { _controlPointDrawDPGWhen = value; InvalidateEx(); }
        }

        [DisplayName("Draw Which"), Description("Which nubs should be drawn?"), Category("\t\t\t\tControl Point"), PropertyOrder(615)]
        public NubDrawWhich ControlPointDrawDPGWhich
        {
            get { return _controlPointDrawDPGWhich; }
            set { _controlPointDrawDPGWhich = value; InvalidateEx(); }
        }

        [Description("The style of the parametric primary nubs."), Category("\t\t\t\tControl Point"), PropertyOrder(620), DisplayName("Primary Style")]
        public NubDrawStyle ControlPointDrawStyleDPGPrimary
        {
            get { return _controlPointDrawDPGStylePrimary; }
            set { _controlPointDrawDPGStylePrimary = value; InvalidateEx(); }
        }
        #endregion  // FilterFuncGraph: like hi and low cut filter control point, unselected and selected color + size properties
        #endregion // Apperance Properties

        #region IHProContainer
        [Browsable(false)]
        public bool ParentGraphInDesignMode { get { return DesignMode; } }

        Control.ControlCollection IHProContainer.Controls
        {
            // Explicit interface member that exposes the child controls, which include the curves
            // added by SetupNewChannel.
            get { return this.Controls; }
        }

        public override ArrayList HiddenProperties
        {
            get
            {
                // Property names hidden from the grid for this control. A new list is built on
                // every read.
                return new ArrayList() 
                {"BackgroundImage", "BackgroundImageInfo", "BackgroundImageTiled", "Title", "AccessibleDescription", "AccessibleName", "AccessibleRole", "ForeColor", "Cursor", "RightToLeft", "AllowDrop", "ContextMenu", "Enabled", "ImeMode", "Visible", "DataBindings", "Tag", "DrawGrid", "GridSize", "Locked", "SnapToGrid", "CausesValidation", "Anchor", "AutoScroll", "AutoScrollMargin", "AutoScrollMinSize", "Dock", "DockPadding", "AutoValidate", "ContextMenuStrip", "AutoSize", "AutoSizeMode", "Margin", "MaximumSize", "MinimumSize",  "Padding", "UseWaitCursor", "BorderStyle", "BackgroundImageLayout", "SeeFocus", "HiddenProperties", "FactoryHiddenProperties", "DynamicHiddenProperties", "ValueUnit", "DisplayUnits", "ThisSVObject", "StateVariableItemsInfo", "ResetParamString", "TabStop", "TabIndex", "StateVariableItems"};
            }
        }

        public override ArrayList FactoryHiddenProperties
        {
            get
            {
                // Names hidden by the factory settings. Like HiddenProperties, a new list is built
                // on every read.
                return new ArrayList()
                {
                    "BackgroundImage", "BackgroundImageInfo", "BackgroundImageTiled", "AccessibleDescription", "AccessibleName", "AccessibleRole", "Cursor", "RightToLeft", "AllowDrop", "ContextMenu", "ImeMode", "DataBindings", "Dock", "DockPadding", "HiddenProperties", "FactoryHiddenProperties", "DynamicHiddenProperties", "ValueUnit", "DisplayUnits", "ResetParamString", "TabStopUser", "TabIndexUser"
                };
            }
        }
        #endregion // IHProContainer

		#endregion The Properties Component: all methods to support the property support

		#region Drawing/Rendering Methods

        #region Draw
		public override void Draw(System.Drawing.Graphics gr)
		{
			// Clears any extended transparent style, then paints through the same path as
			// DrawFast.
			UndoExTransparentStyle();
			DrawFast(gr);
		}
		
		public void DrawFast(System.Drawing.Graphics dc)
		{
			// Paint order is background fill, grid bitmap, highlight overlay, each channel's
			// curves and label tab, then the attach icon. Each step draws over the ones before it.
			dc.SmoothingMode = SmoothingMode.HighQuality;
			dc.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			dc.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			// While highlighted, both the fill color and the grid bitmap go through the highlight
			// color adjustment.
			if (Highlight) 
            {
				dc.Clear(AdjustColorNA(BackColor, highlightMatrix));
            }
			else
            {
				dc.Clear(BackColor);
            }

			// The grid bitmap is rebuilt on every paint, so changes to range, margins, colors or
			// fonts show at once.
			DrawGrid(_showGrid);

			if (Highlight)
			{
				dc.DrawImage(_background, new Rectangle(new Point(0,0),_background.Size), 0, 0, Width, GraphAndMarginHeight, GraphicsUnit.Pixel, highlightAttr);
			}
			else
			{
				// The bitmap is drawn at the origin, clipped to the control width and the grid
				// area height.
				dc.DrawImageUnscaled(_background,0,0, Width, GraphAndMarginHeight);
			}

            DrawHighlightImage(dc, _background, ClientRectangle);

                Color channelColor = Color.Empty;
                Brush var_gBrush = new SolidBrush(Color.Empty);
                Brush var_cBrush = new SolidBrush(channelColor);
                Pen var_wPen = new Pen(var_cBrush);

            foreach (TeltaNexDynChannel channel in _channels)
            {
                // A channel draws only when it is visible, which UpdateChannelVisibility decides,
                // and readable.
                if (channel.IsVisible && channel.IsReadable)
                    channel.Draw(dc);

                // A new brush and pen are created for every channel; the previous ones are
                // disposed first and the last ones after the loop.
                var_gBrush.Dispose();
                var_cBrush.Dispose();
                var_wPen.Dispose();
                var_gBrush = new SolidBrush(channel.ChannelColor);

                // The tab fill uses the channel color at alpha 64 for the selected channel and 16
                // for the others, so the selected tab stands out.
                if (channel.IsSelected)
                    channelColor = Color.FromArgb(64, channel.ChannelColor.R, channel.ChannelColor.G, channel.ChannelColor.B);
                else
                    channelColor = Color.FromArgb(16, channel.ChannelColor.R, channel.ChannelColor.G, channel.ChannelColor.B);

                var_gBrush.Dispose();
                var_gBrush = new SolidBrush(channel.ChannelColor);
                var_cBrush = new SolidBrush(channelColor);
                var_wPen = new Pen(var_cBrush);

                Point p = new Point((int)channel.ChannelLabelPos.X, (int)channel.ChannelLabelPos.Y);
                Font f = new Font("Estrangelo Edessa", 9, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
                // The tab is moved off any tab it would overlap, and the new position is stored on
                // the channel. Later channels and the hit test in OnMouseDown then see where it
                // is.
                channel.ChannelLabelPos = StackLabel(p, channel, false);

                if (channel.IsVisible && channel.Curves.Count > 0 && _enableAxisLabels && channel.IsReadable)
                {
                    //Dinamic Width
                    int d = 0;
                    // Two-digit channel numbers widen the tab by 5 pixels, extending it to the
                    // left.
                    if (channel.ChannelNumber >= 10)
                        d = 5;

                    // The tab is 28 by 12 pixels, the same area OnMouseDown tests, and its outline
                    // is inset by one pixel.
                    dc.FillRectangle(var_cBrush, channel.ChannelLabelPos.X - d, channel.ChannelLabelPos.Y, 28 + d, 12);
                    dc.DrawRectangle(var_wPen, channel.ChannelLabelPos.X + 1 - d, channel.ChannelLabelPos.Y + 1, 26 + d, 10);
                    dc.DrawString(channel.ChannelLabel, f, var_gBrush, channel.ChannelLabelPos.X - d, channel.ChannelLabelPos.Y);
                }
                f.Dispose();

            }
            var_gBrush.Dispose();
            var_cBrush.Dispose();
            var_wPen.Dispose();

			// Shows the normal alert icon when Attached and the red one when Detached. Nothing is
			// drawn when Unattached or when OverrideAlert is set.
			if (!OverrideAlert)
			{
				if (_controlAttachMode == ControlAttachMode.Attached)
				{
					dc.DrawImage(AlertIcon, Width - AlertIcon.Width - 2, 2);
				}
				else if (_controlAttachMode == ControlAttachMode.Detached)
				{
					dc.DrawImage(AlertIconRed, Width - AlertIcon.Width - 2, 2);
				}
			}
		}

		/// <summary>
		/// calculates whether the spot on the graphic where we're about to draw the label is already occupied
		/// by an existing label
		/// </summary>
		/// <param name="pos">the position where we want to put a new label</param>
		/// <returns></returns>
		Point StackLabel(Point pos, TeltaNexDynChannel sortChannel, bool backward)
		{
			// A colliding label moves by 15 pixels, downward while it stays above
			// GraphAndMarginHeight - 60 and upward after that. Once it has moved up, the recursive
			// calls keep moving it up. Example: a tab at Y 100 with another at 105 collides, moves
			// to 115, which is 10 away, and stays there.
			if (IsOverlapping(pos, sortChannel))
			{
				if(pos.Y + _tabSize > GraphAndMarginHeight - 60 || backward == true)
				{
					pos = new Point(pos.X, pos.Y - _tabSize);
					backward = true;
				}
				else
				{
					pos = new Point(pos.X, pos.Y + _tabSize);
				}
				if (IsOverlapping(pos, sortChannel))
				{
					pos = StackLabel(pos, sortChannel, backward);
				}
			}
			return new Point(pos.X, pos.Y);
		}

		bool IsOverlapping(Point pos, TeltaNexDynChannel sortChannel)
		{
			foreach (TeltaNexDynChannel c in _channels)
			{
				// A collision is any other channel whose tab Y lies strictly within 8 pixels of
				// pos.Y. X is not compared, so tabs in different columns still count.
				if((int)c.ChannelLabelPos.Y + (_tabBuffer-2) > pos.Y && (int)c.ChannelLabelPos.Y - (_tabBuffer-2) < pos.Y && c != sortChannel)
				{
					return true;
				}
			}
			return false;
		}
		#endregion  // Draw

        #region Draw Grid
        /// <summary>
        /// draws a grid on our graph to the dc we gave it
        /// </summary>
        /// <param name="showGrid">determines whether or not we want to have lots of lines</param>
        private void DrawGrid(bool showGrid)
		{
			// The bitmap is reallocated only when the size changes, and the old one is disposed.
			// Its width is GraphWidth + 70, which leaves room for labels beside the plot.
			if( this._background == null || this._background.Height != GraphAndMarginHeight || this._background.Width != GraphWidth + 70)
			{
				// The bitmap is GraphWidth+70 wide and is only reallocated when that width or the
				// height changes; the old one is disposed.
				if (_background != null) _background.Dispose();
				_background = new Bitmap(GraphWidth + 70,GraphAndMarginHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			}

			Font vfont = FontLabel;
			Pen gridPen = new Pen(_gridColor);
			Pen tickPen = new Pen(_tickColor);
			SolidBrush tickBrush = new SolidBrush(_tickColor);
			SolidBrush gridBrush = new SolidBrush(_gridColor);
			SolidBrush vgridBrush = new SolidBrush(_labelColor);
			Graphics g = Graphics.FromImage(_background);

			g.Clear(BackColor);
			/// loop through to generate the vertical grid and ticks as per the user's spec
			for (int i = MinInputValue; i <= MaxInputValue; i ++)
			{
				// if interval is reached, draw a full line
				if (i % InputGridDb == 0 && showGrid)
				{
					// The grid X position is the margin plus the converted dB value, rounded to
					// whole pixels. Every whole dB is tested, and lines fall where i % InputGridDb
					// is 0, so they line up with 0 dB. Example: range -60..20 with 10 dB spacing
					// gives nine lines, from -60 to 20.
					int x = MarginWidthOffset + (int)Math.Round(ConvertInputToX(i));
					g.DrawLine(gridPen, x, MarginHeightOffset, x, GraphHeight + MarginHeightOffset);
				}
				if (i % InputTicksDb == 0)
				{
					int x = MarginWidthOffset + (int)Math.Round(ConvertInputToX(i));
					// Ticks are 2-pixel marks below the bottom axis. Each value label is centered
					// under its tick, 5 pixels lower.
					g.DrawLine(tickPen, x, MarginHeightOffset + GraphHeight, x, MarginHeightOffset + GraphHeight + 2);
					SizeF stringSize = MeasureString(g, i.ToString(), vfont);
					g.DrawString(i.ToString(), this.Font, tickBrush, x - (stringSize.Width / 2 + 1), (float)GraphHeight + MarginHeightOffset + 5);
				}
			}

			// loop through to generate the horizontal grid and ticks as per the user's spec
			for (int i = MaxOutputValue; i >= MinOutputValue; i --)
			{
				// if interval is reached, draw a full line
				if (i % OutputGridDb == 0 && showGrid)
				{
					// Output values run from max down to min, and ConvertOutputToY puts higher dB
					// nearer the top.
					int y = MarginHeightOffset + (int)Math.Round(ConvertOutputToY(i));
					g.DrawLine(gridPen, MarginWidthOffset, y, GraphWidth + MarginWidthOffset, y);
				}
				if (i % OutputTicksDb == 0)
				{
					int y =	MarginHeightOffset	+ (int)Math.Round(ConvertOutputToY(i));
					// Left-axis ticks point outward into the margin. Their labels are vertically
					// centered on the tick and sit 16 pixels further left.
					g.DrawLine(tickPen, MarginWidthOffset, y, MarginWidthOffset - 2, y);
					SizeF stringSize = MeasureString(g, i.ToString(), vfont);
					g.DrawString( i.ToString() , base.Font, tickBrush, MarginWidthOffset - stringSize.Width/2 - 16, y - stringSize.Height/2-2);
				}
			}

            if (_enableAxisLabels)
            {
                // draw in input and output labels
                SizeF stringSize = MeasureString(g, "Output[dB]", vfont);
                // The Output caption is drawn vertically, so its measured width is its height on
                // screen. Subtracting half of it centers the caption within the plot's vertical
                // span.
                float o = ((GraphAndMarginHeight - MarginHeightOffset * 2) / 2) - (stringSize.Width / 2);
                StringFormat s = new StringFormat(StringFormatFlags.DirectionVertical);
                g.DrawString("Output[dB]", vfont, vgridBrush, MarginWidthOffset - 34, o, s);

                stringSize = MeasureString(g, "Input[dB]", vfont);
                // The Input caption is centered across GraphAndMarginWidth and sits 20 pixels
                // below the bottom axis.
                float n = (int)(GraphAndMarginWidth / 2 - stringSize.Width / 2);
                g.DrawString("Input[dB]", vfont, vgridBrush, n, GraphHeight + MarginHeightOffset + 20);
            }

			//now print dyn graph type centered horizontally:
            if (_dynGraphType == DynGraphType.COMPRESSOR)
            {
                // The type band is drawn only when the graph label is enabled. Type NONE draws no
                // band.
                if (_enableGraphLabel)
                    DrawGraphType(g, "Compressor", _gridColor);
            }
            else if (_dynGraphType == DynGraphType.LIMITER)
            {
                if (_enableGraphLabel)
                    DrawGraphType(g, "Limiter", _gridColor);
            }
            else if (_dynGraphType == DynGraphType.GATE)
            {
                if (_enableGraphLabel)
                    DrawGraphType(g, "Gate", _gridColor);
            }
            else if (_dynGraphType == DynGraphType.AGC)
            {
                if (_enableGraphLabel)
                    DrawGraphType(g, "AGC", _gridColor);
            }
			
            // The axes are drawn last so that grid lines do not cover them.
            g.DrawLine(tickPen, MarginWidthOffset, MarginHeightOffset, MarginWidthOffset, GraphHeight + MarginHeightOffset);
            g.DrawLine(tickPen, MarginWidthOffset, MarginHeightOffset + GraphHeight, MarginWidthOffset + GraphWidth, MarginHeightOffset + GraphHeight);
			g.Dispose();
			gridPen.Dispose();
			tickPen.Dispose();
			tickBrush.Dispose();
			gridBrush.Dispose();
            vgridBrush.Dispose();
		}
        #endregion  // Draw Grid

        private void DrawGraphType(Graphics g, string label, Color gridColor)
        {
            // Fills an 18-pixel band along the bottom of the grid area with a silver-to-grid-color
            // gradient. It then puts a yellow half-disc and a gradient half-disc just right of the
            // label width and writes the label in black at the left.
            Font fontLabel = new Font("Trebuchet MS", 10, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            SizeF stringSize = g.MeasureString(label, fontLabel);

            LinearGradientBrush rBrush = new LinearGradientBrush(new Rectangle((int)(stringSize.Width) + 15, GraphAndMarginHeight - 21, 70, 18), Color.Silver, gridColor, LinearGradientMode.Vertical);
            g.FillRectangle(rBrush, 0, GraphAndMarginHeight - 20, stringSize.Width, 18);
            g.FillRectangle(rBrush, stringSize.Width, GraphAndMarginHeight - 20, GraphAndMarginWidth - stringSize.Width, 18);
            g.FillPie(new SolidBrush(Color.FromArgb(150, 255, 255, 0)), (float)(stringSize.Width - 5), GraphAndMarginHeight - 20, 20, 18, -90, 180);
            g.FillPie(rBrush, (float)(stringSize.Width - 10), GraphAndMarginHeight - 20, 20, 18, -90, 180);

            StringFormat format = new StringFormat();
            g.DrawString(label, fontLabel, new SolidBrush(Color.Black), 1, GraphAndMarginHeight - 20, format);
        }

        #region Converter functions
        /// <summary>convert a dB value that wants to be drawn at the horizontal axis to a x pixel value </summary>
		public float ConvertInputToX(double input)
		{
			// Maps dB to plot-local X in a straight line. Values below the range and NaN give -1,
			// and values above give GraphWidth. Example: range -60..20 and width 230 put -20 at
			// 230 * 40 / 80 = 115. Callers add MarginWidthOffset to get control coordinates.
			if (input < MinInputValue || double.IsNegativeInfinity(input) || double.IsNaN(input))
			{	return -1; }
			else if (input > MaxInputValue || double.IsPositiveInfinity(input))
			{ return GraphWidth; }
			
            return (float)(GraphWidth * (input - MinInputValue) / (MaxInputValue - MinInputValue));
		}
		
		/// <summary>convert a dB value that wants to be drawn at the vertical axis to a y pixel value</summary>
		public float ConvertOutputToY(double output)
		{
			// Y grows downward, so the value is flipped. Example: range -60..20 and height 224 put
			// 0 dB at 224 - 224 * 60 / 80 = 56. Values below the range and NaN give GraphHeight,
			// and values above give -1.
			if (output < MinOutputValue || double.IsNegativeInfinity(output) || double.IsNaN(output))
			{ return GraphHeight; }
			else if (output > MaxOutputValue || double.IsPositiveInfinity(output))
			{ return -1;	}
			
            return (float)(GraphHeight - GraphHeight * (output - MinOutputValue) / (MaxOutputValue - MinOutputValue));
		}
		
		public float ConvertXToInput(float x)
		{
            // Inverse of ConvertInputToX, without clamping: x 115 on width 230 gives -20.
            // Positions outside the plot give values outside the range.
            return (float)(MinInputValue + (MaxInputValue - MinInputValue) * (x / (float)GraphWidth));
		}


        /// <summary>
        /// Forwarder kept under the misspelled name.
        /// </summary>
        [Obsolete("Droping ConvertYToOuput in favor of ConvertYToOutput")]
        public float ConvertYToOuput(float y)
        { return ConvertYToOutput(y); }

		public float ConvertYToOutput(float y)
		{
			// Inverse of ConvertOutputToY: y 56 on height 224 with range -60..20 gives 20 - 80 *
			// 0.25 = 0.
			return MaxOutputValue - (MaxOutputValue - MinOutputValue) * (y / GraphHeight);
		}
		#endregion // Converter functions

		#endregion // Drawing/Rendering Methods

		#region The Property Integration and Running Controls Programatically Components: when a parameter is changed, this class sets itself with it; when a user drags a control thing, these method update the parameter set.
		
        #region  Props and Initialization components (addresses and doedition)
        [Category("\t\t\t\t\t\t\tParameters")]
		[Description("Graph parameter information and the device wizard.")]
		[TypeConverter(typeof(DynProcessorGraphConverter))]
		[TeltaNexRefreshPropertyGridOnChanged]
		[PropertyOrder(100)]
		[DisplayName("Addresses")]
		[Editor("TELTANEX.VALRIBEX.Graphs.DynProcessorGraphEditor", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TELTANEX.VALRIBEX.Controls.TeltaNexSVControl DynamicProcessorGraph
		{
			get
			{
				// Returns the graph itself, so the Addresses entry edits this control through its
				// converter and editor. Assignments are ignored.
				return this;
			}
			set
			{
			}
		} //---END DynamicProcessorGraph

        public override void AssessControlAttachMode()
        {
            // Detached beats Unattached, which beats Attached: a single detached channel makes the
            // whole graph Detached. With no channels the graph is Unattached and shows the
            // no-channels text.
            base.AssessControlAttachMode();

            // reset alert string builder
            if (TeltaNexSVControl.s_alertBuilder.Length > 0) TeltaNexSVControl.s_alertBuilder.Remove(0, TeltaNexSVControl.s_alertBuilder.Length);

            if (_channels == null || _channels.Count == 0)
            {
                _controlAttachMode = ControlAttachMode.Unattached;
                this.AlertString = s_unattachedChString;
            }
            else
            {
                bool anyDetached = false, anyUnattached = false;
                foreach (TeltaNexDynChannel channel in this.Channels)
                {
                    // Each channel reassesses itself. Any text left afterwards in the shared
                    // static alert builder becomes this graph's alert string.
                    channel.AssessControlAttachMode();

                    if (channel.ControlAttachMode == ControlAttachMode.Detached)
                    {
                        anyDetached = true;
                    }
                    else if (channel.ControlAttachMode == ControlAttachMode.Unattached)
                    {
                        anyUnattached = true;
                    }
                }
                if (anyDetached)
                {
                    _controlAttachMode = ControlAttachMode.Detached;
                }
                else if (anyUnattached)
                {
                    _controlAttachMode = ControlAttachMode.Unattached;
                }
                else
                {
                    _controlAttachMode = ControlAttachMode.Attached;
                }

                // standard alert handling for logic control with function param
                if (TeltaNexSVControl.s_alertBuilder.Length > 0)
                {
                    // The builder is static and shared, so it is emptied once its text has been
                    // taken.
                    AlertString = TeltaNexSVControl.s_alertBuilder.ToString();
                    TeltaNexSVControl.s_alertBuilder.Remove(0, TeltaNexSVControl.s_alertBuilder.Length);
                }
                else
                {
                    AlertString = "";
                }

                InvalidateEx();
            }
        }
		
		public void SetupNewChannel(IDesignerHost host, TeltaNexDynChannel channel)
		{
			// Without a host argument, the container is used as the designer host.
			if(host == null)
			{
                host = (IDesignerHost)this.Container;
			}

            // Builds a new channel and numbers it after the existing ones (the fifth becomes "Ch.
            // 5"), then appends it. It is filled with _numCurvesPerChannel curves of the class
            // chosen by DynGraphType.
            channel = new TeltaNexDynChannel();
			Point newLocation = new Point(MarginWidthOffset, MarginHeightOffset);
			Size newSize = new Size(GraphWidth, GraphHeight);
			int index = _channels.Count;
			channel.SuspendLayout();
			channel.ParentGraph = this;
			channel.ChannelNumber = index + 1;
			channel.ChannelLabel = "Ch. " + channel.ChannelNumber.ToString();
			channel.ChannelColor = Color.FromArgb(222, 222, 225);
			_channels.Insert(index, channel);

            int numCurves = _numCurvesPerChannel;
            List<TeltaNexDynProcessorCurve> newCurves = new List<TeltaNexDynProcessorCurve>(numCurves);
            for(int i=0; i<numCurves; i++)
            {
                TeltaNexDynProcessorCurve newCurve = null;
                // This is always true inside the loop. If DynGraphType is NONE, newCurve stays
                // null and the channel is left without curves.
                if (i < _numCurvesPerChannel )
                {
                    if (_dynGraphType == DynGraphType.COMPRESSOR)
                    {
                        newCurve = new TeltaNexCompressorCurve();
                    }
                    else if (_dynGraphType == DynGraphType.LIMITER)
                    {
                        newCurve = new TeltaNexDynLimiterCurve();
                    }
                    else if (_dynGraphType == DynGraphType.GATE)
                    {
                        newCurve = new TeltaNexGateCurve();
                    }
                    else if (_dynGraphType == DynGraphType.AGC)
                    {
                        newCurve = new TeltaNexAGCCurve();
                    }
                }

                // A null curve means the type is NONE. The channel keeps its current list, which
                // may be empty, and the loop stops.
                if (newCurve == null)
                {
                    _channels[index].Curves = newCurves;
                    channel.ResumeLayout(false);
                    break;
                }
                newCurve.ParentGraph = this;
                newCurve.ParentChannel = channel;
                // The curve is parented to the graph and channel and added to Controls hidden and
                // disabled. It is sized to the plot at the margin offset, so its local coordinates
                // match the ones the mouse handlers compute.
                newCurves.Insert(i, newCurve);
                _channels[index].Curves = newCurves;
                newCurve.Enabled = false;
                newCurve.Visible = false;
                this.Controls.Add(newCurve);
                newCurve.Location = newLocation;
                newCurve.Size = newSize;
                channel.ResumeLayout(false);
            }
		} // SetupNewChannel

		/// <summary>
		/// This call spawns off all the channels, stages, parameters, etc. that make up a dynamics. gategraph
		/// </summary>
		public void SpawnDynGraphHierarchy()
		{
			// Tears down every channel and curve (detach, then dispose), removes all child
			// controls, and builds _numChannels new channels. _numChannels must be set first;
			// SetChannelCount leaves it alone outside 1..16. Afterwards channel 0 is selected and
			// the count is taken from the list.
			IDesignerHost host = (IDesignerHost)this.Container;
			this.SuspendLayout();
            if(_channels != null)
            {
        		foreach(TeltaNexDynChannel c in _channels)
        		{
                    c.Detach();
                    if (c.Curves != null)
                    {
                        foreach (TeltaNexDynProcessorCurve curve in c.Curves)
                        {
                            curve.Detach();
                            curve.Dispose();
                        }
                    }
                    c.Dispose();
        		}
                _channels = null;
            }

			this.Controls.Clear();

            SetChannelCount(_numChannels);
            _channels = new List<TeltaNexDynChannel>(_numChannels);
			for(int i=0; i < _numChannels;i++)
			{			
                TeltaNexDynChannel c = new TeltaNexDynChannel();
                SetupNewChannel(host, c);
				
			}
			SetSelectedChannel(0, null);	// make sure the states match
            _numChannels = _channels.Count;
            this.ResumeLayout(false);
		}
        #region Adding New Curves
        public void CreateInitParamList()
        {
            // Adds a parameter set to the first curve of the last channel, so a channel with at
            // least one curve must exist. Each slot gets a fixed nub ID: active 1, gain 2, knee 3,
            // ratio 4, threshold 5, range 6. AttachBuddies fills the slots later.
            DynProcessorGraphParams newParams = new DynProcessorGraphParams();

            newParams.ActiveSVI = new StateVariableItem();
            newParams.ActiveSVI.NubID = 1;
            newParams.ThresholdSVI = new StateVariableItem();
            newParams.ThresholdSVI.NubID = 5;
            newParams.RatioSVI = new StateVariableItem();
            newParams.RatioSVI.NubID = 4;
            newParams.GainSVI = new StateVariableItem();
            newParams.GainSVI.NubID = 2;
            newParams.KneeSVI = new StateVariableItem();
            newParams.KneeSVI.NubID = 3;
            newParams.RangeSVI = new StateVariableItem();
            newParams.RangeSVI.NubID = 6;

            _channels[_channels.Count - 1].Curves[0].ParameterList.Add(newParams);
        }
        #endregion // Adding New Curves

		public override void Detach()
		{
            // The channel list is emptied, without disposing the channels, before the base detach
            // runs.
            if (_channels.Count > 0)
                _channels.Clear();
            base.Detach();
        }

        /// <summary>
        /// Gets all the SVI for us.
        /// </summary>
        /// <returns></returns>
        public override List<StateVariableItem> GetSVIList()
        {
            // Collects the items of all channels and their curves in order. Enumerating a channel
            // yields its curves.
            List<StateVariableItem> svi = new List<StateVariableItem>();
            foreach (TeltaNexDynChannel ch in this.Channels)
            {
                foreach (TeltaNexDynProcessorCurve pCurve in ch)
                {
                    foreach (StateVariableItem sv in pCurve.StateVariableItems)
                    {
                        svi.Add(sv);
                    }
                }
            }
            return svi;
        }
		#endregion  // Props and Initialization components (addresses and doedition)

		#region Reaction to Mouse and Keyboard and Focues actions methods
		#region Reactions to Mouse/Keyboard Actions On the Graph
		/// the parent resize event, which we use to basically just update the _background bitmap
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// A resize marks the grid stale and asks for a repaint.
			_backgroundStale = true;
			InvalidateEx();
		}

		/// the mouse down event used when we want to drag parameters around the graph.... handles grabbing them
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Acts only on a left click with Ctrl not held (the 0x8000 bit of GetAsyncKeyState is
			// clear), and only when the first channel has curves.
			if(e.Button == MouseButtons.Left && (GetAsyncKeyState((int)Keys.ControlKey) & 32768) == 0 && _channels != null && _channels.Count > 0 && _channels[0].Curves != null && _channels[0].Curves.Count > 0)
			{
				// Shifted into plot-local coordinates, which match the curves placed at the margin
				// offset.
				int x = e.X - MarginWidthOffset;
				int y = e.Y - MarginHeightOffset;
				TeltaNexDynProcessorCurve newSelectedCurve = null;

                foreach (TeltaNexDynChannel c in _channels)
                {
                    // A click inside a 28 by 12 label tab selects that channel. If several tabs
                    // match, the last one in list order wins.
                    if(e.X > c.ChannelLabelPos.X && e.Y > c.ChannelLabelPos.Y && e.X < c.ChannelLabelPos.X + 28 && e.Y < c.ChannelLabelPos.Y + 12 && c.Curves.Count > 0)
                    {
                        SetSelectedChannel(c.ChannelNumber - 1, null);
                    }
                }
				
				// The selected channel's first curve is tested first. Otherwise any other channel
				// whose first curve has a nub under the pointer is selected. Either hit starts
				// point drag mode.
				if(	_selectedChannel != null && _selectedChannel.Curves[0].PointOnNubs(x, y, true))
				{
					_dragMode = DynGraphDragType.POINT;
				}
				else
				{
					foreach(TeltaNexDynChannel channel in _channels)
					{
						if(_selectedChannel != channel && channel.Curves.Count > 0 && channel.Curves[0].PointOnNubs(x, y, true))
						{
							SetSelectedChannel(channel.ChannelNumber - 1, null);
							_dragMode = DynGraphDragType.POINT;
						}
					}
				}

				// When hosted in a designer, the click also sets the selection on the design
				// surface.
				IDesignerHost host = (IDesignerHost)this.Container;	// select on design surface
				if(host != null)
				{
					ISelectionService selsvc = (ISelectionService)host.GetService(typeof (ISelectionService));		
					object[] o = new object[1];
					o[0] = (newSelectedCurve != null) ? (object) newSelectedCurve : (object) this;
					selsvc.SetSelectedComponents(o,SelectionTypes.Click);
				}
			}
			SetTheCursor(e);
			base.OnMouseDown(e);
		}

		/// the mouse up event that just stops the entire thing....
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Ends a point drag, tells the curve to stop, and repaints.
			if(_selectedCurve != null)
			{
				if(_dragMode == DynGraphDragType.POINT)
				{
					_dragMode = DynGraphDragType.NONE;
					_selectedCurve.StopDrag();
					InvalidateEx();
				}
			}
			base.OnMouseUp(e);
		}

		/// the mouse move event, which actually drags the control points around when we tell it to
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(_selectedCurve != null)
			{
				int x = e.X - MarginWidthOffset;
				int y = e.Y - MarginHeightOffset;
				// Only point drags move anything, and the selected curve receives plot-local
				// coordinates.
				if(_dragMode == DynGraphDragType.POINT)
				{
					_selectedCurve.Drag(x, y);
					InvalidateEx();
				}
			}
			SetTheCursor(e);
			base.OnMouseMove(e);
		}

		/// the mouse wheel event, which handles scrolling with the mouse
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if(e.Delta != 0)
			{
				// The wheel delta goes to the selected curve. A zero delta is ignored.
				if(_selectedChannel !=null && _selectedChannel.Curves != null && _selectedCurve != null && _selectedChannel.Curves.Count > 0)
				{
					_selectedCurve.Wheel(e.Delta);
					InvalidateEx();
				}
			}
			base.OnMouseWheel(e);
		}
		#endregion   // Reactions to Mouse/Keyboard Actions On the Graph

		#region Context menu
        public override void SetupContextMenu()
        {
            // Adds an item that toggles the selected curve's active state and, if the curve
            // reports it is worth drawing, a reset item.
            if (_selectedCurve != null)
            {
                if (_selectedCurve != null)
                {
                    ToolStripMenuItem actTogg = new ToolStripMenuItem();
                    actTogg.Text = (_selectedCurve.Active) ? "Set Selected Inactive" : "Set Selected Active";
                    actTogg.Click += new EventHandler(ToggleActive);
                    _contexMenuStrip.Items.Add(actTogg);
                }
                if (_selectedCurve.IsWorthDrawing)
                {
                    ToolStripMenuItem reset = new ToolStripMenuItem();
                    reset.Text = "Reset Selected Curve";
                    reset.Click += new EventHandler(ResetCurve);
                    _contexMenuStrip.Items.Add(reset);
                }
            }
        }

        private void ToggleActive(object sender, EventArgs e)
        { if (_selectedCurve != null) _selectedCurve.Active = !_selectedCurve.Active; }

        private void ResetCurve(object sender, EventArgs e)
        {
            if (_selectedCurve != null)
            {
                // The second ResetCurve argument is true only when the graph has exactly one
                // channel.
                if (Channels.Count == 1)
                {
                    _selectedCurve.ResetCurve(false, true);
                }
                else
                {
                    _selectedCurve.ResetCurve(false, false);
                }
            }
        }
		#endregion   // Context menu
		#endregion // Reaction to Mouse and Keyboard and Focues actions

        #region LiveControl
        protected override void OnParentChanged(EventArgs e)
        {
            // Live controls need the linked panels from the parent form. If the form is not
            // reachable yet, the graph listens on its parent and, through ancestor_ParentChanged,
            // climbs one level at a time until a TeltaNexFormBase appears.
            if (this.Parent != null && LiveControl)
            {
                Form form = this.ParentForm as TeltaNexFormBase;
                if (form != null)
                {
                    AddCollaborationCallbacks(form);
                }
                else
                {
                    // wait for an ancestor to get this event
                    this.Parent.ParentChanged += new EventHandler(ancestor_ParentChanged);
                }
            }
            base.OnParentChanged(e);
        }

        private void ancestor_ParentChanged(object sender, EventArgs e)
        {
            // remove event hooking
            Control control = (Control)sender;
            // Each handler unhooks itself, so any one ancestor is watched only once.
            control.ParentChanged -= new EventHandler(ancestor_ParentChanged);

            // see if we found the form
            Form form = this.ParentForm as TeltaNexFormBase;
            if (form != null)
            {
                AddCollaborationCallbacks(form);
            }
            else if (control.Parent != null)
            {
                control.Parent.ParentChanged += new EventHandler(ancestor_ParentChanged);
            }
        }

        #region Setup for _channelSelectorName and _widgetPanelName
        private void AddCollaborationCallbacks(Form parentForm)
        {
            // register a callback when we have a valid ParentForm
            if (!DesignMode)
            {
                // At run time the links are resolved when the form is first shown. In design mode
                // they wait for FormHosted, because the form may be created dynamically.
                parentForm.Shown += new EventHandler(parentForm_Shown);
            }
            else
            { // handle collaborations in case parentForm is TeltaNexFormBase
                if (parentForm is TeltaNexFormBase)
                {
                    // the form might be dynamically created, so we need to be notified after this actually happens if that is the case.
                    TeltaNexFormBase teltanexParentForm = (TeltaNexFormBase)parentForm;
                    teltanexParentForm.FormHosted += teltanexParentForm_FormHosted;
                }
            }
        } // AddCollaborationCallbacks

        private void parentForm_Shown(object sender, EventArgs e)
        {
            // Resolves the links and then unhooks itself, so this runs once per form.
            DoCollaborations();
            // remove the callback
            Form f = (Form)sender;
            f.Shown -= new EventHandler(parentForm_Shown);
        }

        private void teltanexParentForm_FormHosted(TeltaNexFormBase frm)
        {
            DoCollaborations();
            // Same one-time pattern for forms hosted dynamically.
            frm.FormHosted -= teltanexParentForm_FormHosted;
        }


        // carved out so we can call earlier for dynamically created forms.
        private void DoCollaborations()
        {
            // Assigning the stored name through the setter looks up the panel now that the form
            // exists. A name with no panel found stays stored.
            if (_channelSelectorName != null && _channelSelector == null)
            {
                ChannelSelectorName = _channelSelectorName;
            }
            if (_widgetPanelName != null && _widgetPanel == null)
            {
                WidgetPanelName = _widgetPanelName;
            }
            // Makes sure a curve is selected, so mouse input and the panels have a target.
            if (_selectedCurve == null && _channels != null && _channels.Count > 0)
            {
                SetSelectedChannel(0, null);
            }
        }
        #endregion // Setup for _channelSelectorName and _widgetPanelName

        #endregion // LiveControl

        #region set the right icon to the cursor and associtied logic
        protected void SetTheCursor(MouseEventArgs e)
        {
            // Does nothing in design mode or with no curve selected. Otherwise the first curve of
            // the selected channel with a nub under the pointer sets the cursor.
            if (_selectedCurve == null || _selectedChannel == null || _selectedChannel.Curves == null || _selectedChannel.Curves.Count == 0 || DesignMode)
            {
                return;
            }
            // we need to check if there is curve underneth the mouse to set the hand cursor
            int x = e.X - MarginWidthOffset;
            int y = e.Y - MarginHeightOffset;
            foreach (TeltaNexDynProcessorCurve curve in _selectedChannel.Curves)
            {
                if (curve.PointOnNubs(x, y, false))
                {
                    curve.SetTheCursor();
                    break;
                }
            }
        }
        #endregion // end of cursor setup

        #region Publicly available methods to get the full graph

        #region Possibly Obselete
        public void PaintTransparentBackground(Control cont, Bitmap bmp)
		{
			return;
		}
		
		// not needed
		public void CreateBackgroundImage_Reset()
		{
		} // CreateBackgroundImage_Reset

		#endregion // Obselete

		public void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj)
		{
            // Channels attach to the storage object first. Then every child control that
            // implements IHProSVControl attaches to it.
            for (int i = 0; i < _channels.Count; i ++)
            {
                _channels[i].Attach(obj);
            }

            IHProSVControl nubChild;
            foreach (Control curCtrl in this.Controls)
            {
                if (curCtrl is IHProSVControl)
                {
                    nubChild = (IHProSVControl)curCtrl;
                    nubChild.Attach(obj);
                }
            }
		}	// AttachControls

		/// <summary>
		/// Looks for a child control with the given name at any depth. It returns null if not found.
		/// </summary>
		public Control FindChildControl(string name)
		{
			IHProContainer childContainer;
            foreach (Control control in this.Controls) 
            {
                // Depth-first search that returns the first match in Controls order. A control's
                // site name is checked before its Name.
                if (control.Site != null && control.Site.Name == name)
                {
                    return(control);
                }
                else if (control.Name == name)
                {
                    return(control);
                }

                if (control is IHProContainer)
                {
                    childContainer = (IHProContainer)control;
                    Control foundControl = childContainer.FindChildControl(name);
                    if (foundControl != null)
                        return foundControl;
                }
		    }

			return(null);
		} // FindChildControl

        /// <summary>
        /// Does a depth search for a container that has the given id set as its parent.
        /// </summary>
        public IHProContainer FindChildContainer(string parentID)
        {
            IHProContainer curCont;

            foreach (Control curCtrl in this.Controls)
            {
                if (curCtrl is IHProContainer)
                {
                    curCont = (IHProContainer)curCtrl;
                    // Matches on the string form of ParentID. Each container is checked before the
                    // search descends into it.
                    if (parentID.Equals((curCont.ParentID).ToString()))
                    {
                        return (curCont);
                    }

                    curCont = curCont.FindChildContainer(parentID);
                    if (curCont != null)
                    {
                        return (curCont);
                    }
                }
            }

            return (null);
        } // FindChildContainer

        public void WalkForm(FormWalkerCallback cb, object args)
        {
            // The walk over child controls is delegated to the shared helper.
            IHProContainerHelper.WalkForm(Controls, cb, args);
        }

		public override void CopyFromXml(XmlTextReader r)
		{
			// In design mode the name from XML is checked before FromXml loads the rest. A valid,
			// unused name is kept. Otherwise, and always outside design mode, CtrlName falls back
			// to the control's Name.
			bool isUnique = false;
			string rawName = r.GetAttribute("Name");
			if(this.DesignMode)
			{
				INameCreationService nameService = (INameCreationService)this.GetService(typeof(INameCreationService));
				IDesignerHost host = (IDesignerHost)this.Container;
				//Basic validation... also occurs in set and in adding a component
				if (nameService.IsValidName(rawName) && host.Container.Components[rawName] == null)
				{
					isUnique = true;
				}
			}
			FromXml(r);
			if(isUnique)
			{
				CtrlName = rawName;
			}
			else
			{
				CtrlName = this.Name;
			}
		}
		#endregion // serialization methods

        #region Serialization into Hashtable
        public override void WriteProperties(Hashtable h)
        {
            // Writes the flat settings as strings after the base class does;
            // WriteComplexProperties writes the channels. Keys must match ReadProperties exactly,
            // including "CPPrimrayDPGStyle". Hashtable.Add throws when a key is already present.
            base.WriteProperties(h);

            // Panel names are written only when a panel is linked by name.
            if (_channelSelectorName != null)
            {
                h.Add("ChannelSelectorName", _channelSelectorName);
            }
            if (_widgetPanelName != null)
            {
                h.Add("WidgetPanelName", _widgetPanelName);
            }
            h.Add("MinInput", _minInputValue.ToString());
            h.Add("MaxInput", _maxInputValue.ToString());
            h.Add("MinOutput", _minOutputValue.ToString());
            h.Add("MaxOutput", _maxOutputValue.ToString());
            h.Add("MarginWidth", _marginWidth.ToString());
            h.Add("MarginHeight", _marginHeight.ToString());

            h.Add("MarginWidthOffset", _marginWidthOffset.ToString());
            h.Add("MarginHeightOffset", _marginHeightOffset.ToString());
            h.Add("GridColor", Safe.FromColor(_gridColor));
            h.Add("TickColor", Safe.FromColor(_tickColor)); 
            h.Add("GuideLineColor", Safe.FromColor(_guideLineColor));
            h.Add("ShowGuideLines", _showGuideLines.ToString());  
            h.Add("ControlPointColor", Safe.FromColor(_controlPointColor));
            h.Add("DynGraphType", _dynGraphType.ToString());
            h.Add("EnableLabels", _enableAxisLabels.ToString());
            h.Add("EnableGraphTypeLabel", _enableGraphLabel.ToString());
            h.Add("FillStyle", _fillStyle.ToString());
            h.Add("LabelCurves", _labelCurves.ToString());
            h.Add("CurveFont", Safe.FromFont(_curveFont));
            h.Add("CPDiameter", _controlPointDiameter.ToString());
            h.Add("CPDiameterEx", _controlPointDiameterEx.ToString());
            h.Add("CPDrawDPGWhen", _controlPointDrawDPGWhen.ToString());
            h.Add("CPDrawDPGWhich", _controlPointDrawDPGWhich.ToString());
            h.Add("CPPrimrayDPGStyle", _controlPointDrawDPGStylePrimary.ToString());
            h.Add("CPSecondaryDPGStyle", _controlPointDrawDPGStyleSecondary.ToString());

            h.Add("ShowGrid", _showGrid.ToString());
            h.Add("InputGrids", _inputGridDb.ToString());
            h.Add("InputTicks", _inputTickDb.ToString());
            h.Add("OutputGrids", _outputGridDb.ToString());
            h.Add("OutputTicks", _outputTickDb.ToString());

            h.Add("ChannelCount", _numChannels.ToString());
            h.Add("DynamicsPerChannel", _numCurvesPerChannel.ToString());
            h.Add("ChannelVisibility", _channelVisibility.ToString());
            h.Add("ParentID", _parentID.ToString());
            // Written from the Version property, which is 1.6.
            h.Add("Version", Version.ToString());
            h.Add("AxisLabelColor", Safe.FromColor(_labelColor));  
        }

        public override void WriteComplexProperties(XmlTextWriter w)
        {
            // serialize channels
            if (_channels != null && _channels.Count > 0)
            {
                // Written only when channels exist. The layout is a ComplexProperties element
                // tagged Channels with a ChannelCount attribute, holding a Channels element with
                // one Control element per channel. ReadComplexProperties expects this same layout.
                w.WriteStartElement("ComplexProperties");   // <ComplexProperties>
                w.WriteAttributeString("Tag", "Channels");  // <ComplexProperties Tag="Channels">

                // write out the channel count
                int channelCount = _channels.Count;
                w.WriteAttributeString("ChannelCount", channelCount.ToString());

                w.WriteStartElement("Channels");    // <Channels>

                foreach (TeltaNexDynChannel channel in _channels)
                {
                    w.WriteStartElement("Control"); // <Control>
                    channel.ToXml(w);
                    w.WriteEndElement();    // </Control>
                }
                w.WriteEndElement();    // </Channels>

                w.WriteEndElement();    // </ComplexProperties>
            }

            // base call
            base.WriteComplexProperties(w);
        }
        #endregion  // serialization methods

        #region Serialization out of Hashtable: call base, then sets props
        public override void ReadProperties(Hashtable h)
        {
            // Entries that are missing or cannot be parsed keep the current value, through the
            // Safe defaults.
            base.ReadProperties(h);

            // Panel names go through the setters. They resolve at once when the parent form is
            // known and are kept for DoCollaborations otherwise.
            ChannelSelectorName = Safe.ToString(h["ChannelSelectorName"]);
            WidgetPanelName = Safe.ToString(h["WidgetPanelName"]);
            // Range and margin fields are set directly, bypassing the setters' range checks and
            // min/max clamping.
            _minInputValue = Safe.ToInt(h["MinInput"], _minInputValue);
            _maxInputValue = Safe.ToInt(h["MaxInput"], _maxInputValue);
            _minOutputValue = Safe.ToInt(h["MinOutput"], _minOutputValue);
            _maxOutputValue = Safe.ToInt(h["MaxOutput"], _maxOutputValue);
            _marginWidth = Safe.ToInt(h["MarginWidth"], _marginWidth);
            _marginHeight = Safe.ToInt(h["MarginHeight"], _marginHeight);

            _marginWidthOffset = Safe.ToInt(h["MarginWidthOffset"], _marginWidthOffset);
            _marginHeightOffset = Safe.ToInt(h["MarginHeightOffset"], _marginHeightOffset);
            _gridColor = Safe.ToColor(h["GridColor"], _gridColor);
            _tickColor = Safe.ToColor(h["TickColor"], _tickColor);
            _controlPointColor = Safe.ToColor(h["ControlPointColor"], _controlPointColor);
            _guideLineColor = Safe.ToColor(h["GuideLineColor"], _guideLineColor);
            _showGuideLines = Safe.ToBool(h["ShowGuideLines"], _showGuideLines);
            _dynGraphType = (DynGraphType)Safe.ToEnum(typeof(DynGraphType), h["DynGraphType"], _dynGraphType);

            #region Compatibility Transition to No Dynmaics Type Comboboxes
            // When the saved type reads as NONE, it is taken from the class of the first curve of
            // the first channel, if there is one.
            if (_dynGraphType == DynGraphType.NONE)
            {
                if (Channels != null && Channels.Count > 0 && Channels[0].Curves != null && Channels[0].Curves.Count > 0)
                {
                    if (Channels[0].Curves[0] is TeltaNexCompressorCurve)
                    {
                        _dynGraphType = DynGraphType.COMPRESSOR;
                    }
                    else if (Channels[0].Curves[0] is TeltaNexDynLimiterCurve)
                    {
                        _dynGraphType = DynGraphType.LIMITER;
                    }
                    else if (Channels[0].Curves[0] is TeltaNexGateCurve)
                    {
                        DynGraphType = DynGraphType.GATE;
                    }
                    else if (Channels[0].Curves[0] is TeltaNexAGCCurve)
                    {
                        DynGraphType = DynGraphType.AGC;
                    }
                }
                else
                {
                    _dynGraphType = DynGraphType.NONE;
                }
            }
            #endregion  // Compatibility Transition to No Dynmaics Type Comboboxes

            _enableAxisLabels = Safe.ToBool(h["EnableLabels"], _enableAxisLabels);
            _enableGraphLabel = Safe.ToBool(h["EnableGraphTypeLabel"], _enableGraphLabel);
            _fillStyle = (CurveFillStyle)Safe.ToEnum(typeof(CurveFillStyle), h["FillStyle"],  _fillStyle);
            _labelCurves = Safe.ToBool(h["LabelCurves"], _labelCurves);
            _curveFont = Safe.ToFont(h["CurveFont"], _curveFont);
            _controlPointDiameter = Safe.ToInt(h["CPDiameter"], _controlPointDiameter);
            _controlPointDiameterEx = Safe.ToInt(h["CPDiameterEx"], _controlPointDiameterEx);
            _controlPointDrawDPGWhen = (NubDrawWhen)Safe.ToEnum(typeof(NubDrawWhen), h["CPDrawDPGWhen"], _controlPointDrawDPGWhen);
            _controlPointDrawDPGWhich = (NubDrawWhich)Safe.ToEnum(typeof(NubDrawWhich), h["CPDrawDPGWhich"], _controlPointDrawDPGWhich);
            _controlPointDrawDPGStylePrimary = (NubDrawStyle)Safe.ToEnum(typeof(NubDrawStyle), h["CPPrimrayDPGStyle"], _controlPointDrawDPGStylePrimary);
            _controlPointDrawDPGStyleSecondary = (NubDrawStyle)Safe.ToEnum(typeof(NubDrawStyle), h["CPSecondaryDPGStyle"], _controlPointDrawDPGStyleSecondary);

            _showGrid = Safe.ToBool(h["ShowGrid"], _showGrid);
            // Spacings go through the setters, so saved values outside their ranges are dropped
            // and the current spacing is kept.
            InputGridDb = Safe.ToDouble(h["InputGrids"], _inputGridDb);
            InputTicksDb = Safe.ToDouble(h["InputTicks"], _inputTickDb);
            OutputGridDb = Safe.ToDouble(h["OutputGrids"], _outputGridDb);
            OutputTicksDb = Safe.ToDouble(h["OutputTicks"], _outputTickDb);

            _numChannels = Safe.ToInt(h["ChannelCount"], _numChannels);
            _numCurvesPerChannel = Safe.ToInt(h["DynamicsPerChannel"], _numCurvesPerChannel);
            // Set through the property so that channel visibility is reapplied.
            this.ChannelVisibility = (ChannelVisibility)Safe.ToEnum(typeof(ChannelVisibility), h["ChannelVisibility"], _channelVisibility);
            _parentID = Safe.ToGuid(h["ParentID"], _parentID);
            _labelColor = Safe.ToColor(h["AxisLabelColor"], _labelColor);
        }

        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            // Rebuilds the channels from the layout written by WriteComplexProperties. Elements
            // are read until the closing Channels tag. Each non-empty Control element is created
            // from its type and assembly name and given its name. If it is a channel, it is
            // inserted in read order, parented, loaded with FromXml and attached.
            if (tag == "Channels")
            {
                // need to initialize _channels
                _numChannels = Safe.ToInt(r.GetAttribute("ChannelCount"), 0);
                // _numChannels comes from the ChannelCount attribute, or 0 when it is absent, and
                // is used as the list's starting capacity.
                _channels = new List<TeltaNexDynChannel>(_numChannels);
                
                int chCount = 0;
                while (r.Read())
                {
                    if (r.NodeType == XmlNodeType.Element)
                    {
                        if (!r.IsEmptyElement && r.Name == "Control")
                        {
                            // valid control
                            string controlType = r.GetAttribute("Type");
                            string assemblyName = r.GetAttribute("Assembly");
                            string controlName = r.GetAttribute("Name");

                            IDesignerHost host = (IDesignerHost)this.Container;

                            Control c = SerializationControlFactory.CreateControl(controlType, assemblyName);
                            if (c is IControlInfo)
                            {
                                IControlInfo ci = (IControlInfo)c;
                                // With a designer host, the saved name is applied only if it is
                                // valid and unused. Without a host it is applied as is.
                                if (host != null)
                                {
                                    // running in design mode: should be checking for valid names, etc...
                                    INameCreationService nameService = (INameCreationService)host.GetService(typeof(INameCreationService));
                                    //Basic validation... also occurs in set and in adding a component
                                    if (nameService.IsValidName(controlName) && host.Container.Components[controlName] == null)
                                    {
                                        ci.CtrlName = controlName;
                                    }
                                }
                                else
                                {
                                    // running at runtime: we just set the name..
                                    ci.CtrlName = controlName;
                                }
                            }

                            if (c is TeltaNexDynChannel)
                            {
                                TeltaNexDynChannel ch = (TeltaNexDynChannel)c;
                                _channels.Insert(chCount++, ch);
                                ch.ParentGraph = this;
                                ch.LiveControl = this.LiveControl;
                                ch.FromXml(r);
                                ch.Attach();
                            }
                        }
                    }
                    else if (r.NodeType == XmlNodeType.EndElement && r.Name == "Channels")
                    {
                        break;  // all done
                    }
                } // end while

                #region Select the first channel so that a curve is selected
                // Selecting channel 0 also selects its first curve for the mouse and the panels.
                if (_channels != null && _channels.Count > 0)
                {
                    SetSelectedChannel(0, null);
                }
                #endregion

                // Reads past the closing ComplexProperties tag, so the caller's reader continues
                // at the next element.
                r.Read();   // read off </ComplexProperties> tag to move to the next
            }
            else
            {
                base.ReadComplexProperties(r, tag);
            }
        }
        #endregion // serialize data to the macros

        #region Smart Device DM stuff, Spawn Device callback code and some helper functions
        /// <summary>
        /// Attaches a parameter data model to the graph; an AGC data model switches the graph to AGC
        /// and adds a channel whose curve takes the model.
        /// </summary>
        /// <param name="model">a data model, which is of the timing of the dyntype, i.e. AGC w/ AGC param DM</param>
        protected override void AttachComplexDataModel(TELTANEX.VALRIBEX.Controls.TeltaNexComplexDataModel model)
        {
            if(model is TeltaNexAbstractAGCDataModel)
            {
                TeltaNexAbstractAGCDataModel agcModel = (TeltaNexAbstractAGCDataModel)model;

                // The type is set before AddChannel, so the new channel's first curve is an AGC
                // curve, which the cast that follows relies on.
                this.DynGraphType = DynGraphType.AGC;
                this.AddChannel();
                ((TeltaNexAGCCurve)Channels[Channels.Count - 1].Curves[0]).AddModel(agcModel);
            }
        }

        protected override void AttachSVBuddies(StateVariable sv, ISVBuddiesBase svBuddies)
        {
            TeltaNexDynProcessorGraph ctrl = this;

            // The graph type follows the buddy group and is set before AddChannel, because the new
            // curve's class is chosen from it. A group outside these four leaves the type
            // unchanged.
            if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.COMPRESSOR)
            {
                ctrl.DynGraphType = DynGraphType.COMPRESSOR;
            }
            else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.LIMITER)
            {
                ctrl.DynGraphType = DynGraphType.LIMITER;
            }
            else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.GATE)
            {
                ctrl.DynGraphType = DynGraphType.GATE;
            }
            else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.AGC)
            {
                ctrl.DynGraphType = DynGraphType.AGC;
            }

            this.AddChannel();

            // Creates the parameter set on the new channel's first curve, attaches the buddies
            // using the state variable's parent object, and then has the curve take its
            // parameters.
            ctrl.CreateInitParamList();
            DynProcessorGraphParams param = ctrl.Channels[ctrl.Channels.Count - 1].Curves[0].ParameterList[0];
            TELTANEX.VALRIBEX.Storage.Object parentClass = (TELTANEX.VALRIBEX.Storage.Object)sv.Parent;

            param.AttachBuddies(svBuddies, parentClass);
            ctrl.Channels[ctrl.Channels.Count - 1].Curves[0].AssignParameters();
        } // AttachSVBuddies

        protected override void AttachObjectOrNode(List<StateVariable> svList, bool isObject, bool isNode)
        {
            TeltaNexDynProcessorGraph ctrl = this;

            // The type comes from the first state variable with valid buddies, or from the first
            // entry if none has them. svList must not be empty.
            StateVariable firstSV = svList[0];
            if (!firstSV.HasValidBuddies())
            { // see if there is one with valid buddies
                foreach (StateVariable sv in svList)
                {
                    if (sv.HasValidBuddies())
                    {
                        firstSV = sv;
                        break;
                    }
                }
            }

            ISVBuddiesBase svBuddies = (ISVBuddiesBase)firstSV;
            if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.COMPRESSOR)
            {
                ctrl.DynGraphType = DynGraphType.COMPRESSOR;
            }
            else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.LIMITER)
            {
                ctrl.DynGraphType = DynGraphType.LIMITER;
            }
            else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.GATE)
            {
                ctrl.DynGraphType = DynGraphType.GATE;
            }
            else if (svBuddies.MyBuddyGroup == BuddyProcessingGroups.AGC)
            {
                ctrl.DynGraphType = DynGraphType.AGC;
            }
            // Node lists get one channel per node. Object lists get a single channel fed by all
            // entries.
            if (isNode && !isObject)
            {
                for (ushort i = 0; i < svList.Count; i ++) // for each node in list
                {
                    firstSV = svList[i];

                    // first check to be sure no channel already has this address
                    StateVariableItem tempSVI = new StateVariableItem(firstSV);
                    // A node is skipped when its address already appears among the graph's items
                    // or it has no valid buddies. Dropping the same node twice therefore adds only
                    // one channel.
                    if (GetSVIList().Find( delegate(StateVariableItem svItem) { return svItem.iAddr == tempSVI.iAddr; }) == null && firstSV.HasValidBuddies())
                    {
                        AddChannel();
                        ctrl.CreateInitParamList();
                        DynProcessorGraphParams param = ctrl.Channels[ctrl.Channels.Count - 1].Curves[0].ParameterList[0];
                        TELTANEX.VALRIBEX.Storage.Object parentClass = (TELTANEX.VALRIBEX.Storage.Object)firstSV.Parent;
                        svBuddies = (ISVBuddiesBase)firstSV;

                        param.AttachBuddies(svBuddies, parentClass);
                        ctrl.Channels[ctrl.Channels.Count - 1].Curves[0].ParameterList[0] = param;
                        ctrl.Channels[ctrl.Channels.Count - 1].Curves[0].AssignParameters();
                    }
                } // for each node
            }
            else
            {
                // One channel and one parameter set receive the buddies of every valid entry.
                AddChannel();

                ctrl.CreateInitParamList();
                DynProcessorGraphParams param = ctrl.Channels[ctrl.Channels.Count - 1].Curves[0].ParameterList[0];
                TELTANEX.VALRIBEX.Storage.Object parentClass;
                for (ushort i = 0; i < svList.Count; i ++)
                { // for each parameter
                    firstSV = svList[i];
                    if (firstSV.HasValidBuddies())
                    {
                        // Every buddy attaches using the parent object of the first entry in the
                        // list.
                        parentClass = (TELTANEX.VALRIBEX.Storage.Object)svList[0].Parent;
                        svBuddies = (ISVBuddiesBase)firstSV;
                        param.AttachBuddies(svBuddies, parentClass);
                    }

                    int buddyCount = firstSV.GetBuddyCount();
                    if (buddyCount > 0)
                    {
                        // Skips the rest of a buddy group: with 3 buddies at i = 0, i becomes 2
                        // and the loop step moves on to 3.
                        i += (ushort)(buddyCount - 1);
                    }
                } // for each parameter

                ctrl.Channels[ctrl.Channels.Count - 1].Curves[0].AssignParameters();
            }
        } // AttachObjectOrNode

        private void AddChannel()
        {
            // The first channel rebuilds the whole hierarchy from a count of 1. Later channels
            // raise the count (SetChannelCount ignores values above 16) and append one channel.
            if (Channels.Count == 0)
            {
                SetChannelCount(1);
                SpawnDynGraphHierarchy();
                return;
            }

            SetChannelCount(ChannelCount + 1);
            TeltaNexDynChannel c = new TeltaNexDynChannel();
            SetupNewChannel(null, c);
        } // AddChannel

        /// <summary>
        /// this method is the final stop for addresses dropped on a dyngraph. This method
        /// should be extended to work with addresses, functions, etc.
        /// </summary>
        /// <param name="newNode">a list of = to comp nodes</param>
        protected override void DropNodeList(List<Node> newNode)
		{
			// Works on copies, so pairing the dropped nodes with addresses leaves the live
			// channels untouched. The first state variable item of each channel, in channel order,
			// is passed with the nodes to build the new list.
			List<TeltaNexDynChannel> cEx = GetCopyGraphChannels(); // copy it since we need to get paired with the right param address
			
			List<TELTANEX.VALRIBEX.Controls.StateVariableItem> sList = new List<StateVariableItem>();

			foreach(TeltaNexDynChannel item in cEx){sList.Add(item.StateVariableItems[0]);}

			this.AddStateVariables(GenNewObjectSVList(newNode, sList));
		}
        #endregion // Smart Device DM stuff, Spawn Device callback code and some helper functions

        #region Readdress Calls

        public override HashSet<Foundation.Interfaces.IVenueElementKey> GetReaddressableDeviceKeys()
        {
            // Union of the base keys and every channel's keys. The Contains check keeps each key
            // only once.
            HashSet<Foundation.Interfaces.IVenueElementKey> readdressList = base.GetReaddressableDeviceKeys();
            foreach (TeltaNexDynChannel ch in _channels)
            {
                HashSet<Foundation.Interfaces.IVenueElementKey> keys = ch.GetReaddressableDeviceKeys();
                foreach (Foundation.Interfaces.IVenueElementKey key in keys)
                {
                    if (!readdressList.Contains(key)) readdressList.Add(key);
                }
            }

            return readdressList;
        }
        public override HashSet<Foundation.Interfaces.IVenueElementKey> GetReaddressableSubconfigKeys()
        {
            // Same union as above, for subconfiguration keys.
            HashSet<Foundation.Interfaces.IVenueElementKey> readdressList = base.GetReaddressableSubconfigKeys();
            foreach (TeltaNexDynChannel ch in _channels)
            {
                HashSet<Foundation.Interfaces.IVenueElementKey> keys = ch.GetReaddressableSubconfigKeys();
                foreach (Foundation.Interfaces.IVenueElementKey key in keys)
                {
                    if (!readdressList.Contains(key)) readdressList.Add(key);
                }
            }

            return readdressList;
        }

        #region GetClassIDFromAddress
        /// <summary>
        /// Asks if the given address is in this control
        /// </summary>
        /// <param name="addr">the address to check for in the tree</param>
        /// <returns>the class ID or 0 if not found</returns>
        public override ushort GetClassIDFromAddress(ushort addr)
        {
            // does the general check first
            ushort classID = base.GetClassIDFromAddress(addr);
            // Zero means not found. The base check runs first, then the channels in order, and the
            // first non-zero class ID wins.
            if (classID != 0)
            {
                return classID;
            }

            // channels second
            foreach (TeltaNexDynChannel ch in _channels)
            {
                classID = ch.GetClassIDFromAddress(addr);
                if (classID != 0)
                {
                    return classID;
                }
            }

            return 0;
        }
        #endregion

        #region Readdress callbacks
        public override void Readdress(Dictionary<ushort, ushort> addressMap)
        {
            // After the base and the channels are remapped, the attach state is reassessed so the
            // icon and alert follow the new addresses.
            base.Readdress(addressMap);
            foreach (TeltaNexDynChannel ch in _channels)
            {
                ch.Readdress(addressMap);
            }

            this.AssessControlAttachMode();
        }

        public override void Readdress(Dictionary<IQNetAddress, IQNetAddress> addressMap)
        {
            // Same steps as the ushort overload, for network addresses.
            base.Readdress(addressMap);
            foreach (TeltaNexDynChannel ch in _channels)
            {
                ch.Readdress(addressMap);
            }

            this.AssessControlAttachMode();
        }

        // from IHProSVContainer
        public override void BumpAddress(int bumpAmount, BumpType type)
        {
            // After addresses shift, curves that are no longer validated are dropped from each
            // channel, and channels left with no curves are removed.
            base.BumpAddress(bumpAmount, type);
            // do channels, removing ones that are no longer valid...
            List<TeltaNexDynProcessorCurve> curvesCleaned;
            int iCurve;
            foreach (TeltaNexDynChannel ch in _channels)
            {
                ch.BumpAddress(bumpAmount, type);
                
                curvesCleaned = new List<TeltaNexDynProcessorCurve>();
                for (iCurve = 0; iCurve < ch.Curves.Count; iCurve++)
                {
                    if (ch.Curves[iCurve].IsValidated)
                    {
                        curvesCleaned.Add(ch.Curves[iCurve]);
                    }
                }
                ch.Curves = curvesCleaned;
            }

            // remove channels that have been pruned
            List<TeltaNexDynChannel> channelCleaned = new List<TeltaNexDynChannel>();
            for (int iChannel = 0; iChannel < Channels.Count; iChannel++)
            {
                if (Channels[iChannel].Curves.Count != 0)
                {
                    // Remaining channels are renumbered from 1 in order: if channel 2 of 3
                    // empties, the former channel 3 becomes 2. This keeps ChannelNumber - 1 equal
                    // to the list index.
                    Channels[iChannel].ChannelNumber = channelCleaned.Count + 1;
                    channelCleaned.Add(Channels[iChannel]);
                }
            }
            // Assigning Channels recounts the channels and selects channel 0.
            Channels = channelCleaned;
            this.AssessControlAttachMode();
        } // BumpAddress            
        #endregion

        #endregion // Readdress Calls
		#endregion // The Property Integration and Running Controls Programatically Components
    }
	#endregion  // Main Run (used in simple) and Hi Design Calsses
	#endregion  // Public Classes
}
