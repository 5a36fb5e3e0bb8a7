namespace TELTANEX.VALRIBEX.Graphs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using EQGraphControl;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>The kinds of curve an EQ graph holds.</summary>
    public enum TeltaNexCurveType
    {
        PARAMETRIC_EQ,
        CROSSOVER,
        DEESSER,
        FIR,
        MEQ
    }

    /// <summary>The parameters of one parametric band, in the order of its buddy set.</summary>
    public enum EqParameterType
    {
        eqActive,
        eqFreqency,
        eqGain,
        eqQ,
        eqSlope,
        eqFilterType
    }

    /// <summary>The parameters of a parametric curve by their index in its items.</summary>
    public enum BlockConfigSVs : ushort
    {
        Active,
        Frequency,
        Gain,
        Q,
        Slope,
        FilterType
    }

    /// <summary>The parameters of a crossover curve by their index in its items.</summary>
    public enum XoverConfigSVs : ushort
    {
        HighpassFrequency,
        HighpassType,
        HighpassSlope,
        LowpassFrequency,
        LowpassType,
        LowpassSlope,
        BandpassGain
    }

    /// <summary>Maps a graph's curve kind to the buddy group whose parameters it takes.</summary>
    public static class CurveMapper
    {
        public static BuddyProcessingGroups EQCurveTypeToBuddyType(TeltaNexCurveType type)
        {
            switch (type)
            {
                case TeltaNexCurveType.CROSSOVER: return BuddyProcessingGroups.CROSSOVER;
                case TeltaNexCurveType.DEESSER: return BuddyProcessingGroups.DE_ESSER;
                case TeltaNexCurveType.FIR: return BuddyProcessingGroups.FIR_IIR;
                default: return BuddyProcessingGroups.PARAMETRIC_EQ;
            }
        }
    }

    /// <summary>
    /// One filter of a channel on a TeltaNexEQGraph. Its Location is the plot origin and its
    /// Size the plot size; it draws its response into the graph's Graphics through the graph's
    /// frequency/gain scales. Its parameters come from Parameters (one set per device block it
    /// drives; the first is the one shown).
    /// </summary>
    public abstract class TeltaNexEQCurve : TeltaNexComplexSVControl
    {
        private bool _active = true;
        private bool _isSelected;
        private bool _isVisible = true;
        private bool _isFilterUsed = true;
        private Color _color = Color.White;
        protected GraphParamBase[] _parameters;

        protected TeltaNexEQCurve()
        {
            IsSelectable = true;
            CanBeDrawn = true;
            DrawBlockLabel = true;
            IsMixedStateOnGraphLabelVisible = true;
        }

        [Browsable(false)]
        public TeltaNexEQGraph ParentGraph { get; set; }

        [Browsable(false)]
        public EQChannel ParentChannel { get; set; }

        public int BandNumber { get; set; }

        public int ChannelNumber { get; set; }

        public int CurveIndex { get; set; }

        public string CurveLabel { get; set; }

        /// <summary>Extra text shown as the first line of the curve's control block.</summary>
        public string BlockLabel { get; set; }

        /// <summary>Set on curves that a group of tunings shares; empty for a curve of its own.</summary>
        [Browsable(false)]
        public Guid CompositeGuid { get; set; }

        public abstract TeltaNexCurveType CurveType { get; }

        /// <summary>The widget panels that follow this kind of curve.</summary>
        public abstract WidgetCollaborationType CollaborationType { get; }

        public Color Color
        {
            get { return _color; }
            set { _color = value; Changed(); }
        }

        public virtual bool Active
        {
            get { return _active; }
            set { _active = value; Changed(); }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; Changed(); }
        }

        /// <summary>Whether the band is in use; an unused band rests on the 0 dB line.</summary>
        public virtual bool IsFilterUsed
        {
            get { return _isFilterUsed; }
            set { _isFilterUsed = value; Changed(); }
        }

        /// <summary>False for a curve the user may not pick (nor drag, nor drag its block).</summary>
        [Browsable(false)]
        public bool IsSelectable { get; set; }

        /// <summary>False for a curve that may not be drawn by dragging it off the 0 dB line.</summary>
        [Browsable(false)]
        public bool CanBeDrawn { get; set; }

        [Browsable(false)]
        public bool IsMixedStateOnGraphLabelVisible { get; set; }

        public bool DrawBlockLabel { get; set; }

        /// <summary>A curve is drawn (with its nubs, label and block) when visible and in use.</summary>
        [Browsable(false)]
        public bool IsWorthDrawing
        {
            get { return _isVisible && _isFilterUsed; }
        }

        /// <summary>
        /// The parameter sets the curve drives. Setting them attaches their items: the curve
        /// follows the first set and writes its changes to all.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GraphParamBase[] Parameters
        {
            get { return _parameters; }
            set
            {
                Detach();
                _parameters = value;
                var items = new List<StateVariableItem>();
                if (value != null)
                    foreach (GraphParamBase p in value)
                        items.AddRange(ItemsOf(p));
                StateVariableItems = items.ToArray();
                Attach();
                if (ParentChannel != null)
                    ParentChannel.AssessControlAttachMode();
            }
        }

        /// <summary>The items of one parameter set, in the set's order; missing ones are null.</summary>
        protected virtual StateVariableItem[] ParameterItems(GraphParamBase p)
        {
            return new StateVariableItem[0];
        }

        private IEnumerable<StateVariableItem> ItemsOf(GraphParamBase p)
        {
            foreach (StateVariableItem svi in ParameterItems(p))
                if (svi != null)
                    yield return svi;
        }

        /// <summary>The item of the given parameter (by its index in the set) of the first set.</summary>
        public virtual StateVariableItem GetPrimarySVItem(ushort index)
        {
            if (_parameters == null || _parameters.Length == 0)
            {
                StateVariableItem[] own = StateVariableItems;
                return (own != null && index < own.Length) ? own[index] : null;
            }
            StateVariableItem[] items = ParameterItems(_parameters[0]);
            return index < items.Length ? items[index] : null;
        }

        public StateVariable GetPrimarySV(ushort index)
        {
            StateVariableItem svi = GetPrimarySVItem(index);
            return svi == null ? null : svi.SV;
        }

        public StateVariable GetPrimarySV(TeltaNexParametricEQCurve.SvType type)
        {
            return GetPrimarySV((ushort)type);
        }

        /// <summary>The unit value of a parameter of the first set, or the fallback when unattached.</summary>
        protected double PrimaryValue(ushort index, double fallback)
        {
            StateVariable sv = GetPrimarySV(index);
            return (sv != null && sv.IsReadable) ? sv.UnitValue : fallback;
        }

        /// <summary>Writes a unit value to the given parameter of every set.</summary>
        protected void WriteAll(ushort index, double unitValue)
        {
            if (_parameters == null)
                return;
            foreach (GraphParamBase p in _parameters)
            {
                StateVariableItem[] items = ParameterItems(p);
                if (index < items.Length && items[index] != null && items[index].SV != null && items[index].SV.IsWriteable)
                    items[index].SV.SetValue(this, items[index].SV.UnitValueToValue(unitValue));
            }
        }

        public override bool MixedState
        {
            get
            {
                if (_parameters == null || _parameters.Length < 2)
                    return false;
                StateVariableItem[] first = ParameterItems(_parameters[0]);
                for (int p = 1; p < _parameters.Length; p++)
                {
                    StateVariableItem[] other = ParameterItems(_parameters[p]);
                    for (int i = 0; i < first.Length && i < other.Length; i++)
                    {
                        if (first[i] != null && other[i] != null && first[i].SV != null && other[i].SV != null &&
                            !Equals(first[i].SV.Value, other[i].SV.Value))
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>Reads the curve's values from its first parameter set.</summary>
        protected virtual void ReadParameters()
        {
        }

        public override void Attached()
        {
            ReadParameters();
            Changed();
        }

        public override void StateVariableValueChanged(Storage.Object obj, ushort svid)
        {
            ReadParameters();
            Changed();
        }

        public override void AssessControlAttachMode()
        {
            bool any = false, missing = false;
            foreach (StateVariableItem svi in StateVariableItems ?? new StateVariableItem[0])
            {
                if (svi == null)
                    continue;
                any = true;
                if (svi.SV == null)
                    missing = true;
            }
            _controlAttachMode = !any ? ControlAttachMode.Unattached
                : missing ? ControlAttachMode.Detached : ControlAttachMode.Attached;
        }

        /// <summary>The curve's gain in dB at the given frequency.</summary>
        public abstract double ComputeGainDB(double freq);

        public virtual void DrawNubs(Graphics g)
        {
        }

        public virtual void DrawLabels(Graphics g)
        {
        }

        /// <summary>Tests whether the plot point is over a nub; latch makes it the one dragged.</summary>
        public virtual bool PointOnNubs(int x, int y, bool latch)
        {
            return false;
        }

        /// <summary>Moves the latched nub to the plot point.</summary>
        public virtual void Drag(int x, int y)
        {
        }

        /// <summary>Returns the curve to flat.</summary>
        public virtual void ResetCurve()
        {
        }

        /// <summary>Pixels to the next sample worth taking from x.</summary>
        public virtual int ComputeSampleDelta(int x)
        {
            return ParentGraph != null ? ParentGraph.SampleRate : 1;
        }

        /// <summary>The plot y of the curve's response at plot column x.</summary>
        protected float CurveY(float x)
        {
            double gain = _isFilterUsed ? ComputeGainDB(ParentGraph.ConvertXToFreq(x)) : 0.0;
            return ParentGraph.ConvertGainToY(gain);
        }

        /// <summary>Whether the plot point lies within a few pixels of the drawn response.</summary>
        public virtual bool PointOnCurve(int x, int y)
        {
            if (ParentGraph == null || !IsWorthDrawing || !IsSelectable || x < 0 || x > ParentGraph.GraphWidth)
                return false;
            return Math.Abs(CurveY(x) - y) <= 3;
        }

        /// <summary>The fill under the drawn response; none by default.</summary>
        protected virtual CurveFillStyle? FillStyle
        {
            get { return null; }
        }

        public override void Draw(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing)
                return;
            PointF[] points = EQCurve.ResponsePoints(Location, ParentGraph.GraphWidth, ComputeSampleDelta, CurveY);
            Color color = _active ? _color : Color.Gray;
            CurveFillStyle? fill = FillStyle;
            if (fill.HasValue)
            {
                // ZERO_FILL and UPPER shade down (or up) to the 0 dB line, BANDPASS_FILL to the
                // bottom of the plot.
                float baseY = Location.Y + (fill.Value == CurveFillStyle.BANDPASS_FILL
                    ? ParentGraph.GraphHeight : ParentGraph.ConvertGainToY(0));
                var area = new List<PointF>(points);
                area.Add(new PointF(points[points.Length - 1].X, baseY));
                area.Add(new PointF(points[0].X, baseY));
                using (var brush = new SolidBrush(Color.FromArgb(_isSelected ? 90 : 50, color)))
                    g.FillPolygon(brush, area.ToArray());
            }
            using (var pen = new Pen(color, _isSelected ? 2f : 1f))
            {
                pen.LineJoin = LineJoin.Round;
                g.DrawLines(pen, points);
            }
        }

        /// <summary>Draws one round, square or pointer nub centred on the plot point.</summary>
        protected void DrawNub(Graphics g, PointF p, float d, NubDrawStyle style)
        {
            EQCurve.DrawNubShape(g, new PointF(Location.X + p.X, Location.Y + p.Y), d, style, Active ? Color : Color.Gray, IsSelected, ParentGraph.NubThickness);
        }

        /// <summary>Draws the curve's label above its nub at the plot point, when the graph labels curves.</summary>
        protected void DrawLabel(Graphics g, PointF p)
        {
            string label = CurveLabel ?? (BandNumber + 1).ToString();
            EQCurve.DrawLabelAbove(g, label, ParentGraph.CurveFont ?? ParentGraph.Font, Active ? Color : Color.Gray,
                new PointF(Location.X + p.X, Location.Y + p.Y), ParentGraph.NubDiameter);
        }

        /// <summary>Whether the plot point is within the nub's reach around p.</summary>
        protected bool Near(PointF p, int x, int y)
        {
            float r = ParentGraph.NubDiameterEx / 2;
            return Math.Abs(p.X - x) <= r && Math.Abs(p.Y - y) <= r;
        }

        /// <summary>Marks the channel's sum curve stale and repaints the graph.</summary>
        protected void Changed()
        {
            if (ParentChannel != null)
                ParentChannel.SetCurvesStale();
            else if (ParentGraph != null)
                ParentGraph.SetCurvesStale();
        }
    }
}
