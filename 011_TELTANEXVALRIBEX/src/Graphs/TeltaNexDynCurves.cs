namespace TELTANEX.VALRIBEX.Graphs
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// The parameters of a smart device's AGC handed to a dynamics graph as one model.
    /// </summary>
    public abstract class TeltaNexAbstractAGCDataModel : TeltaNexComplexDataModel
    {
        public DynProcessorGraphParams Parameters { get; set; }
    }

    /// <summary>
    /// A dynamics processor drawn as its static transfer curve (output level against input
    /// level, in dB), read from the first parameter set of its ParameterList. The threshold is
    /// its control point: dragging it moves the threshold, the wheel changes the ratio.
    /// </summary>
    public abstract class TeltaNexStaticDynCurve : TeltaNexDynProcessorCurve
    {
        private List<DynProcessorGraphParams> _parameterList = new List<DynProcessorGraphParams>();
        private double _threshold;
        private double _ratio;
        private double _gain;
        private int _knee;
        private bool _dragging;

        protected TeltaNexStaticDynCurve(double ratio)
        {
            _ratio = ratio;
            _color = Color.White;
        }

        public override List<DynProcessorGraphParams> ParameterList
        {
            get { return _parameterList; }
            set { _parameterList = value ?? new List<DynProcessorGraphParams>(); }
        }

        protected DynProcessorGraphParams Params
        {
            get { return _parameterList.Count > 0 ? _parameterList[0] : null; }
        }

        public override bool HaveParams
        {
            get
            {
                if (Params == null)
                    return false;
                foreach (StateVariableItem svi in Params.Items)
                    if (svi != null && svi.SV != null)
                        return true;
                return false;
            }
        }

        /// <summary>Attaches the items of the first parameter set.</summary>
        public override void AssignParameters()
        {
            Detach();
            var items = new List<StateVariableItem>();
            if (Params != null)
                foreach (StateVariableItem svi in Params.Items)
                    if (svi != null)
                        items.Add(svi);
            StateVariableItems = items.ToArray();
            Attach();
        }

        private static double Read(StateVariableItem svi, double fallback)
        {
            return (svi != null && svi.SV != null && svi.SV.IsReadable) ? svi.SV.UnitValue : fallback;
        }

        private void Write(StateVariableItem svi, double value)
        {
            if (svi != null && svi.SV != null && svi.SV.IsWriteable)
                svi.SV.SetValue(this, svi.SV.UnitValueToValue(value));
            InvalidateHelper();
        }

        public override double Threshold
        {
            get { return Read(Params == null ? null : Params.ThresholdSVI, _threshold); }
            set { _threshold = value; Write(Params == null ? null : Params.ThresholdSVI, value); }
        }

        public override double Ratio
        {
            get { return Read(Params == null ? null : Params.RatioSVI, _ratio); }
            set { _ratio = value; Write(Params == null ? null : Params.RatioSVI, value); }
        }

        public override double Gain
        {
            get { return Read(Params == null ? null : Params.GainSVI, _gain); }
            set { _gain = value; Write(Params == null ? null : Params.GainSVI, value); }
        }

        public override int Knee
        {
            get { return (int)Read(Params == null ? null : Params.KneeSVI, _knee); }
            set { _knee = value; Write(Params == null ? null : Params.KneeSVI, value); }
        }

        public override bool Active
        {
            get { return Params != null && Params.ActiveSVI != null && Params.ActiveSVI.SV != null ? Params.ActiveSVI.SV.UnitValue != 0 : base.Active; }
            set { base.Active = value; if (Params != null) Write(Params.ActiveSVI, value ? 1 : 0); }
        }

        /// <summary>The range of a gate or expander, in dB of attenuation.</summary>
        protected double Range
        {
            get { return Read(Params == null ? null : Params.RangeSVI, 80); }
        }

        /// <summary>The processor has no meters among its parameters: its meters read 0 dB.</summary>
        public override double InputMeter
        {
            get { return 0; }
        }

        public override double OutputMeter
        {
            get { return OutputFor(InputMeter); }
        }

        public override double GainReductionMeter
        {
            get { return Math.Min(0, OutputFor(InputMeter) - InputMeter - Gain); }
        }

        /// <summary>The output level for the input level, before the make-up gain.</summary>
        protected abstract double Transfer(double input);

        /// <summary>The output level in dB for the input level in dB; an inactive processor passes the input.</summary>
        public double OutputFor(double input)
        {
            return Active ? Transfer(input) + Gain : input;
        }

        /// <summary>
        /// A compressor's static curve with a soft knee of Knee dB around the threshold; ratio
        /// 0 stands for an infinite ratio (a limiter).
        /// </summary>
        protected double Compress(double input, double ratio)
        {
            double slope = ratio <= 0 ? 0 : 1 / ratio;
            double over = input - Threshold;
            double w = Knee;
            if (2 * over < -w)
                return input;
            if (w > 0 && 2 * Math.Abs(over) <= w)
                return input + (slope - 1) * (over + w / 2) * (over + w / 2) / (2 * w);
            return Threshold + over * slope;
        }

        private PointF ThresholdPoint
        {
            get
            {
                return new PointF(_parentGraph.ConvertInputToX(Threshold), _parentGraph.ConvertOutputToY(OutputFor(Threshold)));
            }
        }

        protected override void DrawCurve(Graphics g)
        {
            int width = _parentGraph.GraphWidth;
            var points = new PointF[width + 1];
            for (int x = 0; x <= width; x++)
                points[x] = new PointF(x + _parentGraph.MarginWidthOffset,
                    _parentGraph.ConvertOutputToY(OutputFor(_parentGraph.ConvertXToInput(x))) + _parentGraph.MarginHeightOffset);
            Color color = Active ? (_parentChannel != null ? _parentChannel.ChannelColor : _color) : Color.Gray;
            using (var pen = new Pen(color, _isSelected ? 2f : 1f))
            {
                pen.LineJoin = LineJoin.Round;
                g.DrawLines(pen, points);
            }
        }

        protected override void DrawControlPoints(Graphics g)
        {
            float d = _parentGraph.ControlPointDiameter;
            PointF p = ThresholdPoint;
            var rect = new RectangleF(p.X + _parentGraph.MarginWidthOffset - d / 2, p.Y + _parentGraph.MarginHeightOffset - d / 2, d, d);
            using (var brush = new SolidBrush(_parentGraph.ControlPointColor))
                g.FillEllipse(brush, rect);
        }

        public override void Draw(Graphics g)
        {
            if (_parentGraph == null || !IsWorthDrawing)
                return;
            DrawCurve(g);
            if (_isSelected)
                DrawControlPoints(g);
        }

        public override bool PointOnNubs(int x, int y, bool latch)
        {
            if (_parentGraph == null || !IsWorthDrawing)
                return false;
            PointF p = ThresholdPoint;
            float r = _parentGraph.ControlPointDiameterEx / 2f;
            bool on = Math.Abs(p.X - x) <= r && Math.Abs(p.Y - y) <= r;
            if (on && latch)
                _dragging = true;
            return on;
        }

        public override void Drag(int x, int y)
        {
            if (!_dragging || _parentGraph == null || !IsWriteable)
                return;
            double input = _parentGraph.ConvertXToInput(x);
            Threshold = Math.Max(_parentGraph.MinInputValue, Math.Min(_parentGraph.MaxInputValue, input));
        }

        public override void StopDrag()
        {
            _dragging = false;
        }

        /// <summary>Each wheel notch moves the ratio by a half.</summary>
        public override void Wheel(int delta)
        {
            if (IsWriteable && Ratio > 0)
                Ratio = Math.Max(1, Ratio + 0.5 * Math.Sign(delta));
        }

        public override void SetTheCursor()
        {
            System.Windows.Forms.Cursor.Current = _dragging ? System.Windows.Forms.Cursors.SizeWE : System.Windows.Forms.Cursors.Default;
        }

        public override void ResetCurve(bool active, bool selected)
        {
            Active = active;
            IsSelected = selected;
            Threshold = 0;
            Gain = 0;
            Knee = 0;
        }
    }

    /// <summary>A compressor: above the threshold the output rises 1/Ratio dB per dB.</summary>
    public class TeltaNexCompressorCurve : TeltaNexStaticDynCurve
    {
        public TeltaNexCompressorCurve() : base(4)
        {
        }

        protected override double Transfer(double input)
        {
            return Compress(input, Ratio);
        }
    }

    /// <summary>A limiter: the output does not rise above the threshold.</summary>
    public class TeltaNexDynLimiterCurve : TeltaNexStaticDynCurve
    {
        public TeltaNexDynLimiterCurve() : base(0)
        {
        }

        protected override double Transfer(double input)
        {
            return Compress(input, 0);
        }
    }

    /// <summary>
    /// A gate: below the threshold the signal is attenuated by Ratio dB per dB, at most by the
    /// range.
    /// </summary>
    public class TeltaNexGateCurve : TeltaNexStaticDynCurve
    {
        public TeltaNexGateCurve() : base(10)
        {
        }

        protected override double Transfer(double input)
        {
            double under = Threshold - input;
            if (under <= 0)
                return input;
            return input - Math.Min(Range, under * (Math.Max(Ratio, 1) - 1));
        }
    }

    /// <summary>
    /// An automatic gain control: above its threshold (the noise floor) the output is drawn
    /// towards the target level, 1/Ratio dB per dB away from it; below, the gain it has at the
    /// threshold holds.
    /// </summary>
    public class TeltaNexAGCCurve : TeltaNexStaticDynCurve
    {
        public TeltaNexAGCCurve() : base(4)
        {
        }

        private double Target
        {
            get
            {
                StateVariableItem svi = Params == null ? null : Params.TargetSVI;
                return (svi != null && svi.SV != null) ? svi.SV.UnitValue : -20;
            }
        }

        protected override double Transfer(double input)
        {
            double ratio = Math.Max(Ratio, 1);
            double level = Math.Max(input, Threshold);
            double output = Target + (level - Target) / ratio;
            return output - (level - input);
        }

        /// <summary>Takes its parameters from a smart device's AGC model.</summary>
        public void AddModel(TeltaNexAbstractAGCDataModel model)
        {
            if (model.Parameters == null)
                return;
            ParameterList = new List<DynProcessorGraphParams> { model.Parameters };
            AssignParameters();
        }
    }
}
