/*
 * Curves for a crossover, a de-esser, an FIR or IIR filter and a two-frequency band EQ, plus
 * PassFilter, which the crossover and FIR curves use for their Butterworth edges. Each class reads
 * its fields from the primary parameter set in ReadParameters and sums its response in dB in
 * ComputeGainDB. NubPoint places nubs from the same fields, PointOnNubs latches the nub under the
 * pointer, and Drag changes it. Most value setters call WriteAll to send the new value to every
 * set at once and then call Changed, so dragging a nub updates the parameters straight away.
 */
namespace TELTANEX.VALRIBEX.Graphs
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>Which edges of an FIR filter are in use.</summary>
    public enum FirMode
    {
        /// <summary>
        /// Cast from the FIR Mode item; HasHighpass and HasLowpass are derived from it.
        /// </summary>
        LOWPASS,
        HIGHPASS,
        BANDPASS
    }

    /// <summary>
    /// Responses of the pass filters the graphs draw: Butterworth highpass and lowpass of a
    /// slope in dB per octave (6 dB per order).
    /// </summary>
    public static class PassFilter
    {
        /// <summary>Gain in dB at freq of a Butterworth lowpass (or highpass) at fc.</summary>
        public static double ButterworthDB(double freq, double fc, double slopeDbPerOct, bool highpass)
        {
            // A slope or corner frequency of 0 or below gives 0 dB, which leaves that edge out of
            // a summed response.
            if (slopeDbPerOct <= 0 || fc <= 0)
                return 0.0;
            // The order is the slope over 6, rounded to even and at least 1. For example, 24 gives
            // 4, 15 gives 2 (2.5 rounds to 2), and 3 gives 1.
            int order = Math.Max(1, (int)Math.Round(slopeDbPerOct / 6.0));
            // The highpass case uses the inverse ratio, which mirrors the lowpass about fc.
            double ratio = highpass ? fc / freq : freq / fc;
            // At freq = fc this gives -3.01 dB. A 24 dB lowpass at 2·fc gives -10·log10(1+2^8) =
            // -24.1 dB.
            return -10 * Math.Log10(1 + Math.Pow(ratio, 2 * order));
        }

        /// <summary>Short label of a filter type and slope, as "BW24".</summary>
        public static string Label(FilterType type, double slope)
        {
            // For example, Butterworth at 23.6 gives "BW24"; other types use their enum name.
            return (type == FilterType.Butterworth ? "BW" : type.ToString()) + Math.Round(slope);
        }
    }

    /// <summary>
    /// A crossover (bandpass): a highpass edge, a lowpass edge and the passband level, read from
    /// the items in XoverConfigSVs order. A slope of 0 leaves an edge out.
    /// </summary>
    public class TeltaNexCrossoverCurve : TeltaNexEQCurve
    {
        public enum SelectedNub
        {
            NONE,
            BANDPASS_GAIN_NUB,
            HIGHPASS_FREQ_NUB,
            LOWPASS_FREQ_NUB
        }

        /// <summary>
        /// By default the passband runs from 20 Hz to 20 kHz with 24 dB/oct edges, both
        /// Butterworth.
        /// </summary>
        private double _highpassFrequency = 20;
        private double _lowpassFrequency = 20000;
        private double _highpassSlope = 24;
        private double _lowpassSlope = 24;
        private FilterType _highpassType = FilterType.Butterworth;
        private FilterType _lowpassType = FilterType.Butterworth;
        private double _bandpassGain;

        public override TeltaNexCurveType CurveType
        {
            get { return TeltaNexCurveType.CROSSOVER; }
        }

        public override WidgetCollaborationType CollaborationType
        {
            get { return WidgetCollaborationType.BANDPASS; }
        }

        /// <summary>
        /// PointOnNubs sets this latched nub and Drag reads it.
        /// </summary>
        [Browsable(false)]
        public SelectedNub CurrentNub { get; private set; }

        public double HighpassFrequency
        {
            get { return _highpassFrequency; }
            set { _highpassFrequency = value; WriteAll((ushort)XoverConfigSVs.HighpassFrequency, value); Changed(); }
        }

        public double LowpassFrequency
        {
            get { return _lowpassFrequency; }
            set { _lowpassFrequency = value; WriteAll((ushort)XoverConfigSVs.LowpassFrequency, value); Changed(); }
        }

        public double BandpassGain
        {
            get { return _bandpassGain; }
            set { _bandpassGain = value; WriteAll((ushort)XoverConfigSVs.BandpassGain, value); Changed(); }
        }

        [TypeConverter(typeof(SlopeTypeConverter))]
        public string HighpassSlopeType
        {
            get { return _highpassType.ToString(); }
            // Enum.Parse throws on a name that is not a FilterType member. The type is sent as its
            // int value.
            set { _highpassType = (FilterType)Enum.Parse(typeof(FilterType), value); WriteAll((ushort)XoverConfigSVs.HighpassType, (int)_highpassType); Changed(); }
        }

        [TypeConverter(typeof(SlopeTypeConverter))]
        public string LowpassSlopeType
        {
            get { return _lowpassType.ToString(); }
            set { _lowpassType = (FilterType)Enum.Parse(typeof(FilterType), value); WriteAll((ushort)XoverConfigSVs.LowpassType, (int)_lowpassType); Changed(); }
        }

        public string HighpassSlopeTypeLabelShort
        {
            // The slope comes only from ReadParameters; this class has no slope setter.
            get { return PassFilter.Label(_highpassType, _highpassSlope); }
        }

        public string LowpassSlopeTypeLabelShort
        {
            get { return PassFilter.Label(_lowpassType, _lowpassSlope); }
        }

        public FilterGenus HighpassCurveGenus
        {
            get { return FilterGenus.PASS; }
        }

        public FilterGenus LowpassCurveGenus
        {
            get { return FilterGenus.PASS; }
        }

        protected override StateVariableItem[] ParameterItems(GraphParamBase p)
        {
            var bp = p as Bandpass_Params;
            // Any other parameter type gives no items.
            return bp != null ? bp.Items : new StateVariableItem[0];
        }

        protected override void ReadParameters()
        {
            // Fields are assigned directly, so a read neither sends values back nor calls Changed.
            _highpassFrequency = PrimaryValue((ushort)XoverConfigSVs.HighpassFrequency, _highpassFrequency);
            _lowpassFrequency = PrimaryValue((ushort)XoverConfigSVs.LowpassFrequency, _lowpassFrequency);
            _highpassSlope = PrimaryValue((ushort)XoverConfigSVs.HighpassSlope, _highpassSlope);
            _lowpassSlope = PrimaryValue((ushort)XoverConfigSVs.LowpassSlope, _lowpassSlope);
            // The value is truncated to int before the cast to FilterType.
            _highpassType = (FilterType)(int)PrimaryValue((ushort)XoverConfigSVs.HighpassType, (int)_highpassType);
            _lowpassType = (FilterType)(int)PrimaryValue((ushort)XoverConfigSVs.LowpassType, (int)_lowpassType);
            _bandpassGain = PrimaryValue((ushort)XoverConfigSVs.BandpassGain, _bandpassGain);
        }

        public override double ComputeGainDB(double freq)
        {
            // The dB values add. With a 100 Hz highpass, a 10 kHz lowpass (both 24 dB) and 2 dB
            // gain, the response at 100 Hz is about 2 - 3.01 = -1.0 dB.
            return _bandpassGain
                + PassFilter.ButterworthDB(freq, _highpassFrequency, _highpassSlope, true)
                + PassFilter.ButterworthDB(freq, _lowpassFrequency, _lowpassSlope, false);
        }

        private PointF NubPoint(SelectedNub nub)
        {
            switch (nub)
            {
                case SelectedNub.HIGHPASS_FREQ_NUB:
                    // Edge nubs sit on the curve at their own frequency, so they move with the
                    // gain.
                    return new PointF(ParentGraph.ConvertFreqToX(_highpassFrequency), ParentGraph.ConvertGainToY(ComputeGainDB(_highpassFrequency)));
                case SelectedNub.LOWPASS_FREQ_NUB:
                    return new PointF(ParentGraph.ConvertFreqToX(_lowpassFrequency), ParentGraph.ConvertGainToY(ComputeGainDB(_lowpassFrequency)));
                default:
                    // The gain nub sits at the geometric mean of the two edges: 20 Hz and 20 kHz
                    // give 632.5 Hz.
                    double mid = Math.Sqrt(_highpassFrequency * _lowpassFrequency);
                    return new PointF(ParentGraph.ConvertFreqToX(mid), ParentGraph.ConvertGainToY(_bandpassGain));
            }
        }

        public override bool PointOnNubs(int x, int y, bool latch)
        {
            if (ParentGraph == null || !IsWorthDrawing || !IsSelectable)
                return false;
            // Edge nubs are tested before the gain nub and win where they overlap.
            foreach (SelectedNub nub in new[] { SelectedNub.HIGHPASS_FREQ_NUB, SelectedNub.LOWPASS_FREQ_NUB, SelectedNub.BANDPASS_GAIN_NUB })
            {
                if (Near(NubPoint(nub), x, y))
                {
                    // A hover without latch takes a nub only if none is held; latch always takes
                    // it.
                    if (latch || CurrentNub == SelectedNub.NONE)
                        CurrentNub = nub;
                    return true;
                }
            }
            // A miss without latch clears the nub, while a miss with latch keeps the one held.
            if (!latch)
                CurrentNub = SelectedNub.NONE;
            return false;
        }

        public override void Drag(int x, int y)
        {
            if (ParentGraph == null || !IsWriteable || !IsSelectable)
                return;
            switch (CurrentNub)
            {
                case SelectedNub.HIGHPASS_FREQ_NUB:
                    // The highpass stops at the lowpass: dragging to 15 kHz against a 10 kHz
                    // lowpass gives 10 kHz. There is no clamp to the graph's range.
                    HighpassFrequency = Math.Min(ParentGraph.ConvertXToFreq(x), _lowpassFrequency);
                    break;
                case SelectedNub.LOWPASS_FREQ_NUB:
                    LowpassFrequency = Math.Max(ParentGraph.ConvertXToFreq(x), _highpassFrequency);
                    break;
                case SelectedNub.BANDPASS_GAIN_NUB:
                    // The gain is not clamped to the graph's range.
                    BandpassGain = ParentGraph.ConvertYToGain(y);
                    break;
            }
        }

        public override void ResetCurve()
        {
            // Only the gain resets; frequencies, slopes and types are kept.
            BandpassGain = 0;
        }

        public override void DrawNubs(Graphics g)
        {
            // Nubs show when the curve is selected, when the graph says ALWAYS, or when it says
            // ACTIVE and the curve is active.
            if (ParentGraph == null || !IsWorthDrawing || !(IsSelected || ParentGraph.NubDrawBpWhen == NubDrawWhen.ALWAYS || (ParentGraph.NubDrawBpWhen == NubDrawWhen.ACTIVE && Active)))
                return;
            float d = ParentGraph.NubDiameter;
            // The gain nub is drawn full size in the primary style, the edge nubs at 0.75 in the
            // secondary style.
            DrawNub(g, NubPoint(SelectedNub.BANDPASS_GAIN_NUB), d, ParentGraph.NubDrawStyleBpPrimary);
            DrawNub(g, NubPoint(SelectedNub.HIGHPASS_FREQ_NUB), d * 0.75f, ParentGraph.NubDrawStyleBpSecondary);
            DrawNub(g, NubPoint(SelectedNub.LOWPASS_FREQ_NUB), d * 0.75f, ParentGraph.NubDrawStyleBpSecondary);
        }

        public override void DrawLabels(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing || !ParentGraph.BpLabelCurves)
                return;
            DrawLabel(g, NubPoint(SelectedNub.BANDPASS_GAIN_NUB));
        }
    }

    /// <summary>A crossover of a device whose bands take their parameters as one model.</summary>
    public class TeltaNexRalrarexCrossoverCurve : TeltaNexCrossoverCurve
    {
    }

    /// <summary>
    /// A de-esser: it acts only on its detector band, so its curve is flat; the nub marks its
    /// frequency (items: active, frequency, threshold).
    /// </summary>
    public class TeltaNexDeEsserCurve : TeltaNexEQCurve
    {
        public enum SelectedNub
        {
            NONE,
            FREQUENCY_NUB
        }

        /// <summary>
        /// Only the frequency is read; the threshold item is never read here.
        /// </summary>
        private double _frequency = 6000;

        public override TeltaNexCurveType CurveType
        {
            get { return TeltaNexCurveType.DEESSER; }
        }

        public override WidgetCollaborationType CollaborationType
        {
            get { return WidgetCollaborationType.DE_ESSER; }
        }

        [Browsable(false)]
        public SelectedNub CurrentNub { get; private set; }

        public double Frequency
        {
            get { return _frequency; }
            set { _frequency = value; WriteAll((ushort)DeEsserIndex.Frequency, value); Changed(); }
        }

        protected override StateVariableItem[] ParameterItems(GraphParamBase p)
        {
            var de = p as DeEsser_Params;
            return de != null ? de.Items : new StateVariableItem[0];
        }

        protected override void ReadParameters()
        {
            // Active changes only when the item exists and is readable.
            StateVariable active = GetPrimarySV((ushort)DeEsserIndex.Active);
            if (active != null && active.IsReadable)
                base.Active = active.UnitValue != 0;
            _frequency = PrimaryValue((ushort)DeEsserIndex.Frequency, _frequency);
        }

        public override double ComputeGainDB(double freq)
        {
            // The de-esser draws flat at 0 dB at all frequencies.
            return 0.0;
        }

        private PointF NubPoint()
        {
            // The nub sits on the 0 dB line at the detector frequency.
            return new PointF(ParentGraph.ConvertFreqToX(_frequency), ParentGraph.ConvertGainToY(0));
        }

        public override bool PointOnNubs(int x, int y, bool latch)
        {
            bool on = ParentGraph != null && IsWorthDrawing && IsSelectable && Near(NubPoint(), x, y);
            // A hit latches the frequency nub. A miss with latch clears it, and a miss without
            // latch leaves it as it was.
            CurrentNub = on ? SelectedNub.FREQUENCY_NUB : (latch ? SelectedNub.NONE : CurrentNub);
            return on;
        }

        public override void Drag(int x, int y)
        {
            // The frequency follows the pointer without clamping.
            if (ParentGraph != null && IsWriteable && IsSelectable && CurrentNub == SelectedNub.FREQUENCY_NUB)
                Frequency = ParentGraph.ConvertXToFreq(x);
        }

        public override void DrawNubs(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing || !(IsSelected || ParentGraph.NubDrawDeWhen == NubDrawWhen.ALWAYS || (ParentGraph.NubDrawDeWhen == NubDrawWhen.ACTIVE && Active)))
                return;
            DrawNub(g, NubPoint(), ParentGraph.NubDiameter, ParentGraph.NubDrawStyleDePrimary);
        }
    }

    /// <summary>
    /// An FIR (or IIR) filter: a highpass edge, a lowpass edge or both, and a passband level.
    /// Items in FirSVs order.
    /// </summary>
    public class TeltaNexFIRCurve : TeltaNexEQCurve
    {
        /// <summary>
        /// Bandpass mode uses the BANDPASS_ edge members, while single-edge modes use
        /// HIGH_FREQUENCY or LOW_FREQUENCY; Nubs picks them by mode.
        /// </summary>
        public enum SelectedNub
        {
            NONE,
            BANDPASS_GAIN,
            BANDPASS_HIGH_FREQ,
            BANDPASS_LOW_FREQ,
            HIGH_FREQUENCY,
            LOW_FREQUENCY
        }

        public enum FirSVs : ushort
        {
            Mode,
            HighpassFrequency,
            LowpassFrequency,
            HighpassSlope,
            LowpassSlope,
            Gain
        }

        /// <summary>One edge of the filter as its control block shows it.</summary>
        public class Edge
        {
            /// <summary>
            /// Both edges hold a BandpassGain; the Gain setter and ReadParameters keep the two
            /// equal.
            /// </summary>
            public double Frequency;
            public double Slope = 24;
            public double BandpassGain;

            public FilterGenus CurveGenus
            {
                get { return FilterGenus.PASS; }
            }

            public string TypeLabel
            {
                // Always labelled as Butterworth, e.g. "BW24" for the default slope.
                get { return PassFilter.Label(FilterType.Butterworth, Slope); }
            }
        }

        private FirMode _mode = FirMode.BANDPASS;

        public TeltaNexFIRCurve()
        {
            // The default edges are 20 Hz and 20 kHz with the Edge default slope of 24.
            HighpassCurve = new Edge { Frequency = 20 };
            LowpassCurve = new Edge { Frequency = 20000 };
        }

        public override TeltaNexCurveType CurveType
        {
            get { return TeltaNexCurveType.FIR; }
        }

        public override WidgetCollaborationType CollaborationType
        {
            get { return WidgetCollaborationType.FIR; }
        }

        [Browsable(false)]
        public SelectedNub CurrentNub { get; private set; }

        [Browsable(false)]
        public Edge HighpassCurve { get; private set; }

        [Browsable(false)]
        public Edge LowpassCurve { get; private set; }

        public FirMode Mode
        {
            get { return _mode; }
            // Unlike the frequency and gain setters, the mode is not sent to the parameters.
            set { _mode = value; Changed(); }
        }

        public double HighpassFrequency
        {
            get { return HighpassCurve.Frequency; }
            set { HighpassCurve.Frequency = value; WriteAll((ushort)FirSVs.HighpassFrequency, value); Changed(); }
        }

        public double LowpassFrequency
        {
            get { return LowpassCurve.Frequency; }
            set { LowpassCurve.Frequency = value; WriteAll((ushort)FirSVs.LowpassFrequency, value); Changed(); }
        }

        private double Gain
        {
            get { return HighpassCurve.BandpassGain; }
            // Sets both edges' copies, then sends the value once.
            set { HighpassCurve.BandpassGain = LowpassCurve.BandpassGain = value; WriteAll((ushort)FirSVs.Gain, value); Changed(); }
        }

        private bool HasHighpass
        {
            // BANDPASS has both edges, HIGHPASS only the highpass and LOWPASS only the lowpass.
            get { return _mode != FirMode.LOWPASS; }
        }

        private bool HasLowpass
        {
            get { return _mode != FirMode.HIGHPASS; }
        }

        protected override StateVariableItem[] ParameterItems(GraphParamBase p)
        {
            var fir = p as FIRIIR_Params;
            return fir != null ? fir.Items : new StateVariableItem[0];
        }

        protected override void ReadParameters()
        {
            _mode = (FirMode)(int)PrimaryValue((ushort)FirSVs.Mode, (int)_mode);
            HighpassCurve.Frequency = PrimaryValue((ushort)FirSVs.HighpassFrequency, HighpassCurve.Frequency);
            LowpassCurve.Frequency = PrimaryValue((ushort)FirSVs.LowpassFrequency, LowpassCurve.Frequency);
            HighpassCurve.Slope = PrimaryValue((ushort)FirSVs.HighpassSlope, HighpassCurve.Slope);
            LowpassCurve.Slope = PrimaryValue((ushort)FirSVs.LowpassSlope, LowpassCurve.Slope);
            // One read fills both edges' gain.
            HighpassCurve.BandpassGain = LowpassCurve.BandpassGain = PrimaryValue((ushort)FirSVs.Gain, HighpassCurve.BandpassGain);
        }

        public override double ComputeGainDB(double freq)
        {
            // The highpass copy of the gain stands for both.
            double gain = HighpassCurve.BandpassGain;
            if (HasHighpass)
                gain += PassFilter.ButterworthDB(freq, HighpassCurve.Frequency, HighpassCurve.Slope, true);
            if (HasLowpass)
                gain += PassFilter.ButterworthDB(freq, LowpassCurve.Frequency, LowpassCurve.Slope, false);
            return gain;
        }

        private PointF NubPoint(SelectedNub nub)
        {
            double f;
            switch (nub)
            {
                case SelectedNub.HIGH_FREQUENCY:
                case SelectedNub.BANDPASS_HIGH_FREQ:
                    f = HighpassCurve.Frequency;
                    break;
                case SelectedNub.LOW_FREQUENCY:
                case SelectedNub.BANDPASS_LOW_FREQ:
                    f = LowpassCurve.Frequency;
                    break;
                default:
                    // The gain nub sits at the geometric mean in bandpass mode, or two octaves
                    // inside the single edge: a 100 Hz highpass puts it at 400 Hz, and a 4 kHz
                    // lowpass at 1 kHz.
                    f = _mode == FirMode.BANDPASS ? Math.Sqrt(HighpassCurve.Frequency * LowpassCurve.Frequency)
                        : _mode == FirMode.HIGHPASS ? HighpassCurve.Frequency * 4 : LowpassCurve.Frequency / 4;
                    // The gain nub sits at the set gain rather than on the curve.
                    return new PointF(ParentGraph.ConvertFreqToX(f), ParentGraph.ConvertGainToY(Gain));
            }
            // Edge nubs sit on the curve at their frequency.
            return new PointF(ParentGraph.ConvertFreqToX(f), ParentGraph.ConvertGainToY(ComputeGainDB(f)));
        }

        private SelectedNub[] Nubs
        {
            get
            {
                // The gain nub comes last, so edge nubs win the hit test where they overlap.
                switch (_mode)
                {
                    case FirMode.HIGHPASS: return new[] { SelectedNub.HIGH_FREQUENCY, SelectedNub.BANDPASS_GAIN };
                    case FirMode.LOWPASS: return new[] { SelectedNub.LOW_FREQUENCY, SelectedNub.BANDPASS_GAIN };
                    default: return new[] { SelectedNub.BANDPASS_HIGH_FREQ, SelectedNub.BANDPASS_LOW_FREQ, SelectedNub.BANDPASS_GAIN };
                }
            }
        }

        public override bool PointOnNubs(int x, int y, bool latch)
        {
            if (ParentGraph == null || !IsWorthDrawing || !IsSelectable)
                return false;
            foreach (SelectedNub nub in Nubs)
            {
                if (Near(NubPoint(nub), x, y))
                {
                    // Unlike the other curves, a hit latches even without latch.
                    CurrentNub = nub;
                    return true;
                }
            }
            if (!latch)
                CurrentNub = SelectedNub.NONE;
            return false;
        }

        public override void Drag(int x, int y)
        {
            if (ParentGraph == null || !IsWriteable || !IsSelectable)
                return;
            switch (CurrentNub)
            {
                case SelectedNub.HIGH_FREQUENCY:
                case SelectedNub.BANDPASS_HIGH_FREQ:
                    // The highpass is clamped at the lowpass only when a lowpass edge exists.
                    HighpassFrequency = HasLowpass ? Math.Min(ParentGraph.ConvertXToFreq(x), LowpassCurve.Frequency) : ParentGraph.ConvertXToFreq(x);
                    break;
                case SelectedNub.LOW_FREQUENCY:
                case SelectedNub.BANDPASS_LOW_FREQ:
                    // The lowpass is clamped at the highpass only when a highpass edge exists.
                    LowpassFrequency = HasHighpass ? Math.Max(ParentGraph.ConvertXToFreq(x), HighpassCurve.Frequency) : ParentGraph.ConvertXToFreq(x);
                    break;
                case SelectedNub.BANDPASS_GAIN:
                    Gain = ParentGraph.ConvertYToGain(y);
                    break;
            }
        }

        public override void ResetCurve()
        {
            // Only the gain resets; mode, frequencies and slopes are kept.
            Gain = 0;
        }

        public override void DrawNubs(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing || !(IsSelected || ParentGraph.NubDrawBpWhen == NubDrawWhen.ALWAYS || (ParentGraph.NubDrawBpWhen == NubDrawWhen.ACTIVE && Active)))
                return;
            // Draws the same nubs PointOnNubs tests, with the gain nub larger and in the primary
            // style.
            foreach (SelectedNub nub in Nubs)
                DrawNub(g, NubPoint(nub), nub == SelectedNub.BANDPASS_GAIN ? ParentGraph.NubDiameter : ParentGraph.NubDiameter * 0.75f,
                    nub == SelectedNub.BANDPASS_GAIN ? ParentGraph.NubDrawStyleBpPrimary : ParentGraph.NubDrawStyleBpSecondary);
        }
    }

    /// <summary>
    /// A band EQ between two frequencies (FreqLo, FreqHi) with one gain: first-order edges at
    /// both ends (items: frequency low, frequency high, gain).
    /// </summary>
    public class TeltaNexMEQCurve : TeltaNexEQCurve
    {
        /// <summary>
        /// Defaults give a 200 Hz to 2 kHz band at 0 dB.
        /// </summary>
        private double _freqLo = 200;
        private double _freqHi = 2000;
        private double _gainDB;

        public override TeltaNexCurveType CurveType
        {
            get { return TeltaNexCurveType.MEQ; }
        }

        public override WidgetCollaborationType CollaborationType
        {
            get { return WidgetCollaborationType.PARAMETRIC; }
        }

        public double FreqLo
        {
            get { return _freqLo; }
            // Items 0, 1 and 2 are frequency low, frequency high and gain, the same order
            // ReadParameters uses.
            set { _freqLo = value; WriteAll(0, value); Changed(); }
        }

        public double FreqHi
        {
            get { return _freqHi; }
            set { _freqHi = value; WriteAll(1, value); Changed(); }
        }

        public double GainDB
        {
            get { return _gainDB; }
            set { _gainDB = value; WriteAll(2, value); Changed(); }
        }

        protected override void ReadParameters()
        {
            _freqLo = PrimaryValue(0, _freqLo);
            _freqHi = PrimaryValue(1, _freqHi);
            _gainDB = PrimaryValue(2, _gainDB);
        }

        public override double ComputeGainDB(double freq)
        {
            // |H| of a first-order highpass at FreqLo times a first-order lowpass at FreqHi
            // weights the gain: full inside the band, fading outside.
            double hp = (freq / _freqLo) / Math.Sqrt(1 + Math.Pow(freq / _freqLo, 2));
            double lp = 1 / Math.Sqrt(1 + Math.Pow(freq / _freqHi, 2));
            // The gain in dB becomes a linear amplitude: 6 dB gives about 1.995.
            double a = Math.Pow(10, _gainDB / 20);
            // Gain 0 gives exactly 0 dB everywhere. With 6 dB, FreqLo 200 and FreqHi 2000, at 200
            // Hz hp·lp = 0.707·0.995 = 0.704, so 20·log10(1 + 0.995·0.704) = 4.61 dB.
            return 20 * Math.Log10(1 + (a - 1) * hp * lp);
        }
    }
}
