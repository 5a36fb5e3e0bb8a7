/*
 * Holds one parametric band's frequency, gain, Q, slope and filter type, works out its response
 * from the filter type's short label, and lets the user drag its nubs on the parent graph.
 * ReadParameters pulls the values from the primary parameter set. The property setters only change
 * the fields and call Changed; values reach every set through UpdateShadowSVs. While a drag runs,
 * StartTimer sends frequency, gain and Q every 100 ms until StopTimer. PointOnNubs (with latch) or
 * SetCurrentNub sets _currentNub, which Drag and CurrentNubPosition then read.
 */
namespace TELTANEX.VALRIBEX.Graphs
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using EQGraphControl;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// A parametric band: centre frequency, gain, Q (or slope for shelves) and filter type, read
    /// from and written to its PEQ_Params. The filter type's value indexes the short labels
    /// (PEQ, LPSh2, HPSh2, LPSh1, HPSh1, LPBw6, HPBw6, LPEQ, HPEQ, AP1, AP2); the response is
    /// that of the analog prototype of each type.
    /// </summary>
    public class TeltaNexParametricEQCurve : TeltaNexEQCurve
    {
        /// <summary>
        /// NubPoint casts these members by value to ParametricEQCurve.SelectedNub, so reordering
        /// them changes which nub position is computed.
        /// </summary>
        public enum SelectedNub
        {
            NONE,
            CENTER_NUB,
            LEFT_Q_NUB,
            RIGHT_Q_NUB
        }

        /// <summary>The parameters of the band, by their index in PEQ_Params.</summary>
        public enum SvType : ushort
        {
            /// <summary>
            /// The values 0 to 5 follow the order of the items ParameterItems returns: active,
            /// frequency, gain, Q, slope, filter type.
            /// </summary>
            ACTIVE,
            FREQUENCY,
            GAIN,
            Q,
            SLOPE,
            FILTER_TYPE
        }

        /// <summary>
        /// _filterType indexes this array. CurveGenus and ComputeGainDB key off the label string,
        /// so renaming an entry changes both the genus and the response.
        /// </summary>
        public static readonly string[] FilterTypeLabels =
            { "PEQ", "LPSh2", "HPSh2", "LPSh1", "HPSh1", "LPBw6", "HPBw6", "LPEQ", "HPEQ", "AP1", "AP2" };

        /// <summary>How often a dragged band sends its values while the mouse is down.</summary>
        private const int DragSendInterval = 100;

        /// <summary>
        /// Matches the DefaultFreq set in the constructor.
        /// </summary>
        private double _centerFreq = 1000.0;
        private double _gainDB;
        private double _q = 1.0;
        private double _slope = 1.0;
        private int _filterType;
        /// <summary>
        /// This is the nub latched for dragging, not the hovered one (OverNub). Drag and
        /// CurrentNubPosition read it.
        /// </summary>
        private SelectedNub _currentNub = SelectedNub.NONE;
        /// <summary>
        /// Created on the first StartTimer, then reused and disposed in Dispose.
        /// </summary>
        private Timer _sendTimer;

        public event Action GainDBChanged;
        public event Action FilterTypeChanged;

        public TeltaNexParametricEQCurve()
        {
            DefaultFreq = 1000.0;
        }

        public override TeltaNexCurveType CurveType
        {
            get { return TeltaNexCurveType.PARAMETRIC_EQ; }
        }

        public override WidgetCollaborationType CollaborationType
        {
            get { return WidgetCollaborationType.PARAMETRIC; }
        }

        public double CenterFreq
        {
            get { return _centerFreq; }
            // Like Q and Slope, this setter writes nothing to the parameters; UpdateShadowSVs or
            // the drag timer does that.
            set { _centerFreq = value; Changed(); }
        }

        public double GainDB
        {
            get { return _gainDB; }
            set
            {
                // The comparison is taken before the assignment, so GainDBChanged fires only on a
                // real change, while Changed runs on every set.
                bool changed = _gainDB != value;
                _gainDB = value;
                Changed();
                if (changed && GainDBChanged != null)
                    GainDBChanged();
            }
        }

        public double Q
        {
            get { return _q; }
            set { _q = value; Changed(); }
        }

        /// <summary>The shelf slope (1 is the steepest without overshoot).</summary>
        public double Slope
        {
            get { return _slope; }
            set { _slope = value; Changed(); }
        }

        /// <summary>The centre frequency a reset puts the band back to.</summary>
        [Browsable(false)]
        public double DefaultFreq { get; set; }

        [Browsable(false)]
        public FilterType Filter
        {
            // Any int casts; a value with no FilterType member still comes back.
            get { return (FilterType)_filterType; }
            set { _filterType = (int)value; Changed(); }
        }

        public string FilterTypeLabelShort
        {
            // An out-of-range type such as -1 or 11 falls back to "PEQ".
            get { return (_filterType >= 0 && _filterType < FilterTypeLabels.Length) ? FilterTypeLabels[_filterType] : FilterTypeLabels[0]; }
        }

        public FilterGenus CurveGenus
        {
            get
            {
                // "PEQ" maps to PARAMETRIC and the four shelf labels to SHELF. LPBw6, HPBw6, LPEQ,
                // HPEQ, AP1 and AP2 all map to PASS.
                switch (FilterTypeLabelShort)
                {
                    case "PEQ": return FilterGenus.PARAMETRIC;
                    case "LPSh1":
                    case "LPSh2":
                    case "HPSh1":
                    case "HPSh2": return FilterGenus.SHELF;
                    default: return FilterGenus.PASS;
                }
            }
        }

        /// <summary>The nub the pointer was over at the last PointOnNubs.</summary>
        [Browsable(false)]
        public SelectedNub OverNub { get; private set; }

        /// <summary>
        /// Passing NONE ends a drag: Drag then does nothing and CurrentNubPosition returns null.
        /// </summary>
        public void SetCurrentNub(SelectedNub nub)
        {
            _currentNub = nub;
        }

        /// <summary>Where the nub being dragged sits on the plot, if one is latched.</summary>
        [Browsable(false)]
        public PointF? CurrentNubPosition
        {
            get
            {
                // NubPoint needs the parent graph for its coordinate conversions.
                if (ParentGraph == null || _currentNub == SelectedNub.NONE)
                    return null;
                return NubPoint(_currentNub);
            }
        }

        protected override StateVariableItem[] ParameterItems(GraphParamBase p)
        {
            // Any other parameter type gives no items.
            var peq = p as PEQ_Params;
            if (peq == null)
                return new StateVariableItem[0];
            return new[] { peq._ActiveSVI, peq._FrequencySVI, peq._GainSVI, peq._QSVI, peq._SlopeSVI, peq._FilterTypeSVI };
        }

        protected override void ReadParameters()
        {
            // The old type is kept so that FilterTypeChanged fires only when the read value
            // differs.
            int oldType = _filterType;
            StateVariable active = GetPrimarySV(SvType.ACTIVE);
            // Active changes only when the item exists and is readable; otherwise it keeps its
            // value.
            if (active != null && active.IsReadable)
                base.Active = active.UnitValue != 0;
            _centerFreq = PrimaryValue((ushort)SvType.FREQUENCY, _centerFreq);
            // Gain goes into a local and is set last through GainDB. GainDBChanged therefore fires
            // after frequency, Q, slope and type are already updated.
            double gain = PrimaryValue((ushort)SvType.GAIN, _gainDB);
            _q = PrimaryValue((ushort)SvType.Q, _q);
            _slope = PrimaryValue((ushort)SvType.SLOPE, _slope);
            // The (int) cast truncates, so a value of 2.7 gives type 2 (LPSh2).
            _filterType = (int)PrimaryValue((ushort)SvType.FILTER_TYPE, _filterType);
            GainDB = gain;
            if (oldType != _filterType && FilterTypeChanged != null)
                FilterTypeChanged();
        }

        /// <summary>
        /// Sends one of the band's values (an EqParameterType) to the parameters of every set.
        /// </summary>
        public void UpdateShadowSVs(int parameter)
        {
            // An EqParameterType outside these six cases sends nothing.
            switch ((EqParameterType)parameter)
            {
                // Active is sent as 1 or 0.
                case EqParameterType.eqActive: WriteAll((ushort)SvType.ACTIVE, Active ? 1 : 0); break;
                case EqParameterType.eqFreqency: WriteAll((ushort)SvType.FREQUENCY, _centerFreq); break;
                case EqParameterType.eqGain: WriteAll((ushort)SvType.GAIN, _gainDB); break;
                case EqParameterType.eqQ: WriteAll((ushort)SvType.Q, _q); break;
                case EqParameterType.eqSlope: WriteAll((ushort)SvType.SLOPE, _slope); break;
                case EqParameterType.eqFilterType: WriteAll((ushort)SvType.FILTER_TYPE, _filterType); break;
            }
        }

        /// <summary>While a band is dragged its values go out every DragSendInterval ms.</summary>
        public void StartTimer()
        {
            // The Tick handler is attached only when the timer is created, so repeated StartTimer
            // calls don't stack handlers.
            if (_sendTimer == null)
            {
                _sendTimer = new Timer { Interval = DragSendInterval };
                _sendTimer.Tick += (s, e) =>
                {
                    // Only the three values Drag changes are sent; slope, type and active are not.
                    UpdateShadowSVs((int)EqParameterType.eqFreqency);
                    UpdateShadowSVs((int)EqParameterType.eqGain);
                    UpdateShadowSVs((int)EqParameterType.eqQ);
                };
            }
            _sendTimer.Start();
        }

        public void StopTimer()
        {
            // Stopping sends no final update; changes made after the last tick go out only through
            // UpdateShadowSVs.
            if (_sendTimer != null)
                _sendTimer.Stop();
        }

        public override double ComputeGainDB(double freq)
        {
            return ParametricEQCurve.Response(FilterTypeLabelShort, freq, _centerFreq, _gainDB, _q, _slope);
        }

        private double NubGain()
        {
            // When the band is unused or the genus is PASS, the nub sits at 0 dB.
            return IsFilterUsed && CurveGenus != FilterGenus.PASS ? _gainDB : 0.0;
        }

        private PointF NubPoint(SelectedNub nub)
        {
            double f = ParametricEQCurve.NubFrequency(_centerFreq, _q, (ParametricEQCurve.SelectedNub)nub);
            // Q nubs sit at half the centre gain; at +6 dB they sit at +3 dB.
            double gain = nub == SelectedNub.CENTER_NUB ? NubGain() : NubGain() / 2;
            return new PointF(ParentGraph.ConvertFreqToX(f), ParentGraph.ConvertGainToY(gain));
        }

        private bool ShowsQNubs
        {
            // Q nubs exist only for the PEQ type and only when the graph asks for all nubs.
            get { return CurveGenus == FilterGenus.PARAMETRIC && ParentGraph.NubDrawPeqWhich == NubDrawWhich.ALL; }
        }

        public override bool PointOnNubs(int x, int y, bool latch)
        {
            // Cleared first, so a miss leaves NONE.
            OverNub = SelectedNub.NONE;
            if (ParentGraph == null || !IsWorthDrawing || !IsSelectable)
                return false;
            // The centre nub is tested first and wins where the nubs overlap.
            foreach (SelectedNub nub in new[] { SelectedNub.CENTER_NUB, SelectedNub.LEFT_Q_NUB, SelectedNub.RIGHT_Q_NUB })
            {
                // Q nubs are hit-tested only under the same conditions DrawNubs uses to show them.
                if (nub != SelectedNub.CENTER_NUB && (!ShowsQNubs || !IsSelected))
                    continue;
                if (Near(NubPoint(nub), x, y))
                {
                    OverNub = nub;
                    // Without latch only OverNub changes, so a hover does not start a drag.
                    if (latch)
                        _currentNub = nub;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The centre nub moves frequency and gain (gain only while the graph locks frequency);
        /// a Q nub sets the bandwidth from its distance to the centre.
        /// </summary>
        public override void Drag(int x, int y)
        {
            if (ParentGraph == null || !IsWriteable || !IsSelectable)
                return;
            switch (_currentNub)
            {
                case SelectedNub.CENTER_NUB:
                    // Clamped to the graph's range; a pointer past the right edge gives MaxFreq.
                    // The field is written directly.
                    if (!ParentGraph.IsFrequencyLocked)
                        _centerFreq = Math.Max(ParentGraph.MinFreq, Math.Min(ParentGraph.MaxFreq, ParentGraph.ConvertXToFreq(x)));
                    if (CurveGenus != FilterGenus.PASS)
                        GainDB = Math.Max(ParentGraph.MinGain, Math.Min(ParentGraph.MaxGain, ParentGraph.ConvertYToGain(y)));
                    // Marks the band used, so NubGain starts reporting its gain.
                    IsFilterUsed = true;
                    break;
                case SelectedNub.LEFT_Q_NUB:
                case SelectedNub.RIGHT_Q_NUB:
                    Q = ParametricEQCurve.QForEdge(ParentGraph.ConvertXToFreq(x), _centerFreq);
                    break;
            }
        }

        public override void ResetCurve()
        {
            // Q and slope are set directly, while gain goes through GainDB so Changed and
            // GainDBChanged run. All three are then sent; frequency and type are untouched.
            _q = 1.0;
            _slope = 1.0;
            GainDB = 0.0;
            UpdateShadowSVs((int)EqParameterType.eqQ);
            UpdateShadowSVs((int)EqParameterType.eqSlope);
            UpdateShadowSVs((int)EqParameterType.eqGain);
        }

        /// <summary>
        /// Resets the band and puts it back at its default frequency; a band to be deactivated is
        /// switched off as well.
        /// </summary>
        public void ResetSpacedCurve(bool deactivate)
        {
            // The frequency is sent before ResetCurve sends Q, slope and gain.
            _centerFreq = DefaultFreq;
            UpdateShadowSVs((int)EqParameterType.eqFreqency);
            ResetCurve();
            if (deactivate)
            {
                Active = false;
                UpdateShadowSVs((int)EqParameterType.eqActive);
            }
        }

        protected override CurveFillStyle? FillStyle
        {
            get { return ParentGraph.PeqFillStyle; }
        }

        private bool NubsWanted
        {
            get
            {
                switch (ParentGraph.NubDrawPeqWhen)
                {
                    case NubDrawWhen.ALWAYS: return true;
                    // In ACTIVE mode a selected band shows nubs even while inactive.
                    case NubDrawWhen.ACTIVE: return Active || IsSelected;
                    default: return IsSelected || ParentGraph.AlwaysDrawNubsAndLabels;
                }
            }
        }

        public override void DrawNubs(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing || !NubsWanted)
                return;
            // The Q nubs are drawn at three quarters of the centre nub's diameter.
            float d = ParentGraph.NubDiameter;
            DrawNub(g, NubPoint(SelectedNub.CENTER_NUB), d, ParentGraph.NubDrawStylePeqPrimary);
            if (ShowsQNubs && IsSelected)
            {
                DrawNub(g, NubPoint(SelectedNub.LEFT_Q_NUB), d * 0.75f, ParentGraph.NubDrawStylePeqSecondary);
                DrawNub(g, NubPoint(SelectedNub.RIGHT_Q_NUB), d * 0.75f, ParentGraph.NubDrawStylePeqSecondary);
            }
        }

        public override void DrawLabels(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing || !ParentGraph.PeqLabelCurves)
                return;
            DrawLabel(g, NubPoint(SelectedNub.CENTER_NUB));
        }

        protected override void Dispose(bool disposing)
        {
            // Nulled so that a later StartTimer would build a new timer.
            if (disposing && _sendTimer != null)
            {
                _sendTimer.Dispose();
                _sendTimer = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A parametric band of a device whose bands take their parameters as one model.</summary>
    public class TeltaNexRalrarexParametricEQCurve : TeltaNexParametricEQCurve
    {
    }
}
