namespace EQGraphControl
{
    using System;
    using System.Drawing;
    using TELTANEX.VALRIBEX.Graphs;

    /// <summary>
    /// A parametric band: centre frequency, gain, Q (or slope for shelves) and a filter type
    /// given by its short label (PEQ, LPSh2, HPSh2, LPSh1, HPSh1, LPBw6, HPBw6, LPEQ, HPEQ, AP1,
    /// AP2). The response is that of the analog prototype of each type.
    /// </summary>
    public class ParametricEQCurve : EQCurve
    {
        public enum SelectedNub
        {
            NONE,
            CENTER_NUB,
            LEFT_Q_NUB,
            RIGHT_Q_NUB
        }

        private double _centerFreq = 1000.0;
        private double _gainDB;
        private double _q = 1.0;
        private double _slope = 1.0;
        private string _filterType = "PEQ";
        private SelectedNub _currentNub = SelectedNub.NONE;

        public ParametricEQCurve()
        {
        }

        public ParametricEQCurve(ParametricEQCurve curve) : base(curve)
        {
            _centerFreq = curve._centerFreq;
            _gainDB = curve._gainDB;
            _q = curve._q;
            _slope = curve._slope;
            _filterType = curve._filterType;
        }

        public double CenterFreq
        {
            get { return _centerFreq; }
            set { _centerFreq = value; Changed(); }
        }

        public double GainDB
        {
            get { return _gainDB; }
            set { _gainDB = value; Changed(); }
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

        public string FilterTypeLabelShort
        {
            get { return _filterType; }
            set { _filterType = value; Changed(); }
        }

        public FilterGenus CurveGenus
        {
            get
            {
                switch (_filterType)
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
        public SelectedNub OverNub { get; private set; }

        public void SetCurrentNub(SelectedNub nub)
        {
            _currentNub = nub;
        }

        public override double ComputeGainDB(double freq)
        {
            return Response(_filterType, freq, _centerFreq, _gainDB, _q, _slope);
        }

        /// <summary>
        /// The gain in dB at freq of a band of the given type (short label), centre frequency,
        /// gain, Q and shelf slope.
        /// </summary>
        public static double Response(string filterType, double freq, double centerFreq, double gainDB, double q, double slope)
        {
            double w = freq / centerFreq;
            double w2 = w * w;
            double a = Math.Pow(10.0, gainDB / 40.0);
            double g = a * a;
            double re, im, dre, dim;
            switch (filterType)
            {
                case "PEQ":
                    // (s^2 + s A/Q + 1) / (s^2 + s/(A Q) + 1)
                    re = dre = 1 - w2;
                    im = w * a / q;
                    dim = w / (a * q);
                    break;
                case "LPSh2":
                case "HPSh2":
                {
                    // A (s^2 + s sqrt(A)/Q + A) / (A s^2 + s sqrt(A)/Q + 1), Q from the slope
                    double alpha = Math.Sqrt(a) * Math.Sqrt((a + 1 / a) * (1 / slope - 1) + 2);
                    bool low = filterType == "LPSh2";
                    re = low ? a - w2 : 1 - a * w2;
                    im = w * alpha;
                    dre = low ? 1 - a * w2 : a - w2;
                    dim = w * alpha;
                    return 20 * Math.Log10(a) + 10 * Math.Log10((re * re + im * im) / (dre * dre + dim * dim));
                }
                case "LPSh1":
                    // (s + G) / (s + 1): G at low frequencies, unity above the corner
                    re = g; im = w; dre = 1; dim = w;
                    break;
                case "HPSh1":
                    re = 1; im = g * w; dre = 1; dim = w;
                    break;
                case "LPBw6":
                    re = 1; im = 0; dre = 1; dim = w;
                    break;
                case "HPBw6":
                    re = 0; im = w; dre = 1; dim = w;
                    break;
                case "LPEQ":
                    re = 1; im = 0; dre = 1 - w2; dim = w / q;
                    break;
                case "HPEQ":
                    re = -w2; im = 0; dre = 1 - w2; dim = w / q;
                    break;
                default:
                    // all-pass: flat magnitude
                    return 0.0;
            }
            double num = re * re + im * im;
            double den = dre * dre + dim * dim;
            if (num <= 0)
                return double.NegativeInfinity;
            return 10 * Math.Log10(num / den);
        }

        /// <summary>Half the bandwidth in octaves that the Q gives.</summary>
        private static double HalfBandwidthOctaves(double q)
        {
            return Math.Log(1 / (2 * q) + Math.Sqrt(1 / (4 * q * q) + 1)) / Math.Log(2);
        }

        /// <summary>The frequency of a band's nub: its centre, or a band edge for a Q nub.</summary>
        public static double NubFrequency(double centerFreq, double q, SelectedNub nub)
        {
            if (nub == SelectedNub.LEFT_Q_NUB)
                return centerFreq / Math.Pow(2, HalfBandwidthOctaves(q));
            if (nub == SelectedNub.RIGHT_Q_NUB)
                return centerFreq * Math.Pow(2, HalfBandwidthOctaves(q));
            return centerFreq;
        }

        /// <summary>The Q whose band edge lies at freq, for a band centred at centerFreq.</summary>
        public static double QForEdge(double freq, double centerFreq)
        {
            // the nub sits half the bandwidth away from the centre, in octaves
            double half = Math.Abs(Math.Log(freq / centerFreq, 2));
            double bw = Math.Max(2 * half, 0.01);
            return 1 / (2 * Math.Sinh(Math.Log(2) / 2 * bw));
        }

        private double NubGain()
        {
            return IsFilterUsed && CurveGenus != FilterGenus.PASS ? _gainDB : 0.0;
        }

        private PointF NubPoint(SelectedNub nub)
        {
            double f = NubFrequency(_centerFreq, _q, nub);
            double gain = nub == SelectedNub.CENTER_NUB ? NubGain() : NubGain() / 2;
            return new PointF(ParentGraph.ConvertFreqToX(f), ParentGraph.ConvertGainToY(gain));
        }

        private bool ShowsQNubs
        {
            get { return CurveGenus == FilterGenus.PARAMETRIC && ParentGraph.NubDrawPeqWhich == NubDrawWhich.ALL; }
        }

        public override bool PointOnNubs(int x, int y, bool latch)
        {
            OverNub = SelectedNub.NONE;
            if (ParentGraph == null)
                return false;
            float r = ParentGraph.NubDiameterEx / 2;
            foreach (SelectedNub nub in new[] { SelectedNub.CENTER_NUB, SelectedNub.LEFT_Q_NUB, SelectedNub.RIGHT_Q_NUB })
            {
                if (nub != SelectedNub.CENTER_NUB && (!ShowsQNubs || !IsSelected))
                    continue;
                PointF p = NubPoint(nub);
                if (Math.Abs(p.X - x) <= r && Math.Abs(p.Y - y) <= r)
                {
                    OverNub = nub;
                    if (latch)
                        _currentNub = nub;
                    return true;
                }
            }
            return false;
        }

        public override void Drag(int x, int y)
        {
            if (ParentGraph == null || !IsWriteable)
                return;
            switch (_currentNub)
            {
                case SelectedNub.CENTER_NUB:
                    _centerFreq = ParentGraph.ConvertXToFreq(x);
                    if (CurveGenus != FilterGenus.PASS)
                        _gainDB = ParentGraph.ConvertYToGain(y);
                    IsFilterUsed = true;
                    break;
                case SelectedNub.LEFT_Q_NUB:
                case SelectedNub.RIGHT_Q_NUB:
                    Q = QForEdge(ParentGraph.ConvertXToFreq(x), _centerFreq);
                    break;
            }
        }

        public override void ResetCurve()
        {
            _q = 1.0;
            _slope = 1.0;
            GainDB = 0.0;
        }

        private bool NubsWanted
        {
            get
            {
                switch (ParentGraph.NubDrawPeqWhen)
                {
                    case NubDrawWhen.ALWAYS: return true;
                    case NubDrawWhen.ACTIVE: return Active || IsSelected;
                    default: return IsSelected || ParentGraph.AlwaysDrawNubsAndLabels;
                }
            }
        }

        public override void DrawNubs(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing || !NubsWanted)
                return;
            float d = ParentGraph.DrawLargeNubs ? ParentGraph.NubDiameterEx : ParentGraph.NubDiameter;
            DrawNub(g, NubPoint(SelectedNub.CENTER_NUB), d, ParentGraph.NubDrawStylePeqPrimary);
            if (ShowsQNubs && IsSelected)
            {
                DrawNub(g, NubPoint(SelectedNub.LEFT_Q_NUB), d * 0.75f, ParentGraph.NubDrawStylePeqSecondary);
                DrawNub(g, NubPoint(SelectedNub.RIGHT_Q_NUB), d * 0.75f, ParentGraph.NubDrawStylePeqSecondary);
            }
        }

        private void DrawNub(Graphics g, PointF p, float d, NubDrawStyle style)
        {
            DrawNubShape(g, new PointF(Location.X + p.X, Location.Y + p.Y), d, style, Active ? Color : Color.Gray, IsSelected, 1f);
        }

        public override void DrawLabels(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing || !ParentGraph.PeqLabelCurves)
                return;
            string label = CurveLabel ?? (BandNumber + 1).ToString();
            Font font = ParentGraph.CurveFont ?? ParentGraph.Font;
            PointF p = NubPoint(SelectedNub.CENTER_NUB);
            DrawLabelAbove(g, label, font, Active ? Color : Color.Gray, new PointF(Location.X + p.X, Location.Y + p.Y), ParentGraph.NubDiameter);
        }
    }
}
