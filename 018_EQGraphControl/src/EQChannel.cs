using System;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;


namespace EQGraphControl
{
    /// <summary>
    /// A usercontrol custom designed to support a rather complex process.
    /// The form which displays the control is more or less just a 
    /// container to rephrase technical aspects of the user control.
    /// This control is only concerned with:
    ///     1. Setting it's own presystence/retrieval of state/preset paramter data.
    ///     2. Converting user settings into inteligence to send to the filter.
    ///     3. Inform the user via a visual representation of what the filter will do.
    /// </summary>
    public class EQChannel : GraphControl, IEnumerable
    {
        #region Class Fields

        protected int _channelNumber;
        protected bool _isSelected;
        protected EQCurve[] _curves;
        protected string _channelLabel;
        protected Color _channelColor;
        protected double _bandpassGain;
        protected bool _isVisible = true;
        protected bool _active = true;
        protected Bitmap _sumCurveBitmap;
        protected PointF[] _sumCurvePoints;
        protected RectangleF _blitRect;
        protected RectangleF _destRect;
        protected Color _sumCurveColor;
        protected float _sumCurveThickness;
        protected bool _sumCurveStale = true;
        protected EQGraph _parentGraph;

        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public EQChannel()
        {
        }
        /// <summary>
        /// Custom Conversion Constructor
        /// Copy constructor
        /// </summary>
        /// <param name="channel"></param>
        public EQChannel(EQChannel channel)
        {
            // Fills the next free slot in cArray. Curves that are not ParametricEQCurve are
            // skipped, and the array is trimmed to the copied curves.
            int i = 0;
            Active = channel.Active;
            BandpassGain = channel.BandpassGain;
            _blitRect = channel._blitRect;
            ChannelColor = channel.ChannelColor;
            // A null ChannelLabel is copied as null.
            ChannelLabel = channel.ChannelLabel == null ? null : (string)channel.ChannelLabel.Clone();
            ChannelNumber = channel.ChannelNumber;
            // The Site is shared with the source channel rather than copied.
            Site = channel.Site;
            _destRect = channel._destRect;
            Height = channel.Height;
            Width = channel.Width;
            _isSelected = channel.IsSelected;
            _isVisible = channel.IsVisible;
            // Setting ParentGraph before Curves means ResetChildCurveSize still sees no curves.
            // The cloned curves are not resized by this call.
            ParentGraph = channel.ParentGraph;
            _sumCurveStale = channel.SumCurveStale;
            _sumCurveColor = channel.SumCurveColor;
            _sumCurveThickness = channel.SumCurveThickness;
            EQCurve[] cArray = new EQCurve[channel.Curves.Length];
            foreach(EQCurve curve in channel.Curves)
            {
                ParametricEQCurve parCurve = curve as ParametricEQCurve;
                if (parCurve != null) cArray[i++] = new ParametricEQCurve(parCurve);
            }
            Array.Resize(ref cArray, i);
            Curves = cArray;
        }

        #endregion

        #region Clean Up

        /// <summary>
        /// Explicitly disposes of the curves and the sum-of-curves bitmap.
        /// </summary>
        /// <param name="disposing">true, if Dispose callled otherwise when finalizer called</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_curves != null)
                {
                    foreach (EQCurve curve in _curves)
                    {
                        // A null entry in _curves would throw here.
                        curve.Dispose();
                    }
                    _curves = null;
                }
                if (_sumCurveBitmap != null)
                {
                    _sumCurveBitmap.Dispose();
                    _sumCurveBitmap = null;
                }
                _sumCurvePoints = null;
                _parentGraph = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        public EQCurve this[int index]
        {
            get
            {
                // A negative index still reaches the array and throws. The setter has no such
                // guard and also throws when _curves is null.
                return (_curves != null && _curves.Length > index) ? _curves[index] : null;
            }
            set { _curves[index] = value; }
        }


        #endregion

        #region Enumerator Support

        /// <summary>
        /// For-Each Looping. 
        /// Support is required by IEnumerable contract which governs arrays and collections in general.
        /// sample use: "foreach(EQCurve curve in channel) {... }" rather than having to manage the 
        /// array directly.
        /// </summary>
        /// <returns>Framework enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // The enumerator keeps the array reference, so replacing Curves during a loop does not
            // affect an enumeration already in progress.
            return new EQChannelEnumerator(_curves);
        }

        /// <summary>
        /// A class to support an enumerable interface.
        /// Required / used by foreach construct.
        /// </summary>
        private class EQChannelEnumerator : IEnumerator
        {
            private int _index;
            private readonly EQCurve[] _curves;

            /// <summary>
            /// Create an enumerator to support a looping commands
            /// </summary>
            /// <param name="curves">An array of curves to process</param>
            public EQChannelEnumerator(EQCurve[] curves)
            {
                _curves = curves;
                _index = -1;    
            }
            /// <summary>
            /// The framework mandates this property (which suggests that our own contracts
            /// do not mandate it)
            /// </summary>
            /// <returns>True if more data, otherwise false</returns>
            public bool MoveNext()
            {
                if (_curves != null && _index < _curves.Length - 1)
                {
                    // We have not exhausted the array
                    _index++; // Increment the counter indicating the
                    // array element to process
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Support for interable currrent calls.
            /// </summary>
            /// <returns></returns>
            public object Current
            {
                // Reading Current before the first MoveNext, when _index is -1, throws
                // IndexOutOfRangeException.
                get { return (_curves == null)?null : _curves[_index]; }
            }
            /// <summary>
            /// Start the iterator from the beginning of the array
            /// </summary>
            public void Reset()
            {
                _index = -1;
            }
        }

        #endregion

        #region EQChannel Properties

        /// <summary>
        /// An integer identifying the Eq channel
        /// </summary>
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        /// <summary>
        /// The name (channel no: 1,2,3 .. etc)
        /// </summary>
        public string ChannelLabel
        {
            get { return _channelLabel; }
            set { _channelLabel = value; }
        }

        /// <summary>
        /// The color to paint the curve on the graph.
        /// </summary>
        public Color ChannelColor
        {
            get { return _channelColor; }
            set { _channelColor = value; }
        }

        /// <summary>
        /// Whether the user has selected the channel ( mouse clicked on channel control).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.
            Hidden)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        /// <summary>
        /// Whether the channel is visible (or drawn on the graph)
        /// Note that channel does not maintain, or discard, it's
        /// visiblility status, that is left for the parent form.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.
            Hidden)]
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                // Also invalidates the parent graph, so the sum curve is rebuilt on the next draw.
                SetCurvesStale();
            }
        }

        /// <summary>
        /// Whether the channel is is active (checkbox selected on the UI control).
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                _sumCurveStale = true;
                if (_parentGraph != null) _parentGraph.InvalidateEx();
            }
        }

        /// <summary>
        /// Extra EQ for channel, applied at the bandpass event.
        /// </summary>
        public double BandpassGain
        {
            get { return _bandpassGain; }
            set
            {
                _bandpassGain = value;
                _sumCurveStale = true;
                SetCurvesStale();
            }
        }

        /// <summary>
        /// To indicate that the sum-of-curves is out of kilter with
        /// the individual curvels; and thereby require a rebuild of
        /// the sum-of-curves when Draw is next called.
        /// </summary>
        public void SetCurvesStale()
        {
            _sumCurveStale = true;
            if (_parentGraph != null)
            {
                _parentGraph.InvalidateEx();
            }
        }

        /// <summary>
        /// Gets the number of curves ordinarily 2 or 3
        /// Provided so we don't have to cripple the code to use arrays
        /// </summary>
        public int CurveCount
        {
            // Throws when Curves has not been assigned.
            get { return _curves.Length; }
        }

        /// <summary>
        /// The EQCurves that form the total EQ curve
        /// </summary>
        public EQCurve[] Curves
        {
            get { return _curves; }
            set
            {
                _curves = value;
                _sumCurveStale = true;
                SetCurvesStale();
            }
        }

        public bool SumCurveStale
        {
            get { return _sumCurveStale; }
            // Can only raise the flag: once it is stale, setting false is ignored. Only
            // DrawSumCurve clears it.
            set { if (_sumCurveStale == false) _sumCurveStale = value; }
        }

        public Color SumCurveColor
        {
            get { return _sumCurveColor; }
            set
            {
                _sumCurveColor = value;
                _sumCurveStale = true;
            }
        }

        public float SumCurveThickness
        {
            get { return _sumCurveThickness; }
            set
            {
                _sumCurveThickness = value;
                _sumCurveStale = true;
            }
        }


        public EQGraph ParentGraph
        {
            get
            {
                return _parentGraph;
            }
            set
            {
                _parentGraph = value;
                if (_parentGraph != null)
                {
                    // Applies the graph's child curve size to each existing curve and marks the
                    // sum curve stale.
                    ResetChildCurveSize(_parentGraph.ChildCurveSize);
                }
            }
        }

        public void ResetChildCurveSize(Size newSize)
        {
            SumCurveStale = true;
            if (_curves != null)
            {
                foreach (EQCurve curve in _curves)
                {
                    if (curve != null) curve.Size = newSize;
                }
            }

        }

        [Browsable(false)]
        public bool ParentGraphInDesignMode
        {
            get
            {
                return (_parentGraph != null && _parentGraph.ParentGraphInDesignMode);
            }
        }
        #endregion
        #region Drawing Functions

        /// <summary>
        /// Draw the visualised curve
        /// </summary>
        /// <param name="graphGr"></param>
        public override void Draw(Graphics graphGr)
        {
            if (_curves == null || _curves.Length == 0)
            {
                return;
            }
            // When the channel is selected, the selected curve is drawn last so it appears above
            // the other curves. DrawNubs and DrawLabels use the same order.
            if (IsSelected)
            {
                EQCurve selCurve = null;
                /* Plot un-selected curves first so selected channel on top */
                foreach (EQCurve curve in _curves)
                {
                    // Every entry is dereferenced, so _curves must not contain nulls.
                    if (curve.IsWorthDrawing)
                    {
                        if (!curve.IsSelected)
                        {
                            curve.Draw(graphGr);
                        }
                        else
                        {
                            selCurve = curve;
                        }
                    }
                }

                if (selCurve != null && selCurve.IsWorthDrawing)
                    selCurve.Draw(graphGr);
            }
            else
            {
                foreach (EQCurve curve in _curves)
                {
                    if (curve.IsWorthDrawing)
                    {
                        curve.Draw(graphGr);
                    }
                }
            }
        }

        /// <summary>
        /// Draw the nubs in a separate phase, so they can be plotted on top of curves.
        /// </summary>
        /// <param name="graphGr"></param>
        public void DrawNubs(Graphics graphGr)
        {
            if (_curves == null || _curves.Length == 0)
            {
                return;
            }
            if (IsSelected)
            {
                EQCurve selCurve = null;
                /* Plot un-selected curves first so selected channel on top */
                foreach (EQCurve curve in _curves)
                {
                    if (curve.IsWorthDrawing)
                    {
                        if (!curve.IsSelected)
                        {
                            curve.DrawNubs(graphGr);
                        }
                        else
                        {
                            selCurve = curve;
                        }
                    }
                }

                if (selCurve != null && selCurve.IsWorthDrawing)
                    selCurve.DrawNubs(graphGr);
            }
            else
            {
                foreach (EQCurve curve in _curves)
                {
                    if (curve.IsWorthDrawing)
                    {
                        curve.DrawNubs(graphGr);
                    }
                }
            }
        }

        /// <summary>
        /// Draw the Labels in a separate phase, so they can be plotted on top of nubs.
        /// </summary>
        /// <param name="graphGr"></param>
        public void DrawLabels(Graphics graphGr)
        {
            if (_curves == null || _curves.Length == 0)
            {
                return;
            }
            if (IsSelected)
            {
                EQCurve selCurve = null;
                /* Plot un-selected curves first so selected channel on top */
                foreach (EQCurve curve in _curves)
                {
                    if (curve.IsWorthDrawing)
                    {
                        if (!curve.IsSelected)
                        {
                            curve.DrawLabels(graphGr);
                        }
                        else
                        {
                            selCurve = curve;
                        }
                    }
                }

                if (selCurve != null && selCurve.IsWorthDrawing)
                    selCurve.DrawLabels(graphGr);
            }
            else
            {
                foreach (EQCurve curve in _curves)
                {
                    if (curve.IsWorthDrawing)
                    {
                        curve.DrawLabels(graphGr);
                    }
                }
            }
        }

        /// <summary>
        /// Compute the next x-coordinate at which point the sum-of-curves
        /// will change gradient given the current pixel grid reprentation.
        /// </summary>
        /// <param name="x">Current x pixel on the graph</param>
        /// <returns>the number of samples to the next change in curve which
        /// we are able to detect given the current resolution contraint.</returns>
        public int ComputeSampleDelta(int x)
        {
            // The result is capped at the graph width and also shortened so that x plus the result
            // never passes the right edge. For example, width 500, x 480 and a curve delta of 40
            // gives 20.
            int nSamples = _parentGraph.GraphWidth;
            foreach (EQCurve curve in _curves)
            {
                if (curve.IsWorthDrawing)
                {
                    nSamples = Math.Min(curve.ComputeSampleDelta(x), 
                                        nSamples);
                }
            }
            // bit of a hack - our for loop in DrawSumCurve does not like values which roll off the edge
            if (x < _parentGraph.GraphWidth && nSamples + x > _parentGraph.GraphWidth)
                nSamples = _parentGraph.GraphWidth - x;
            return nSamples;
        }

        public void DrawSumCurve(Graphics graphGr)
        {
            Graphics b;
            int x;
            float y;
            int i;
            double FQ;
            ParametricEQCurve peqCurve;
            Pen p1;
            PointF[] points;

            if (_curves == null || _curves.Length == 0)
            {
                return;
            }
            /* Create a sum-of-curves bitmap lazything in the draw phase 
               the sizing of the overall graph is not known in advance */
            if (_sumCurveBitmap == null ||
                _sumCurveBitmap.Height != _parentGraph.GraphHeight ||
                _sumCurveBitmap.Width != _parentGraph.GraphWidth)
            {
                // The bitmap is rebuilt whenever the plot size changes. The previous bitmap is
                // disposed here.
                if (_sumCurveBitmap != null) _sumCurveBitmap.Dispose();
                _sumCurveBitmap =
                    new Bitmap(_parentGraph.GraphWidth,
                               _parentGraph.GraphHeight,
                               PixelFormat.Format32bppArgb);
                _sumCurveStale = true;
            }
            if (_sumCurvePoints == null ||
                _sumCurvePoints.Length != (_parentGraph.GraphWidth + 1))
            {
                _sumCurvePoints = new PointF[_parentGraph.GraphWidth + 1];
                _sumCurveStale = true;
            }
            if (_sumCurveStale)
            {
                // The flag is cleared before the rebuild, so a change made during drawing marks it
                // stale again.
                _sumCurveStale = false;

                b = Graphics.FromImage(_sumCurveBitmap);
                /* We could use lower quality settings than HiQuality here
                   but these settings are not perceptibly slower */
                b.SmoothingMode = SmoothingMode.HighQuality;
                b.CompositingQuality = CompositingQuality.HighQuality;
                b.CompositingMode = CompositingMode.SourceOver;
                /* This wipes out the bitmap on each call, but only if
                   the curves are stale (fortunately its cheap) */
                b.Clear(Color.Transparent);

                float minY = float.MaxValue;
                float maxY = float.MinValue;

                /* Determine the minimum and maximum cordinates of the
                   sum-of-curves bitmap to that we can size it 'just so' */
                int pcnt;
                /* Create a grid-intersect array for the center freqs */
                int[] xInt = new int[_curves.Length];
                foreach (EQCurve cc in _curves)
                {
                    if (cc is ParametricEQCurve && cc.Active)
                    {
                        var pc = (ParametricEQCurve) cc;
                        // Uses BandNumber as an index into an array sized to the curve count, so
                        // band numbers must run from 0 to the count minus one. Inactive bands
                        // leave their entry at 0.
                        xInt[pc.BandNumber] = (int)Math.Round(_parentGraph.ConvertFreqToX(pc.CenterFreq));
                    }
                }
                // There are GraphWidth + 1 samples, one per pixel column including both ends,
                // which matches the length of _sumCurvePoints.
                for (x = 0, pcnt = 0; x <= _parentGraph.GraphWidth; x++, pcnt++)
                {
                    FQ = 0.0;
                    foreach (EQCurve curve1 in _curves)
                    {
                        // When the channel is inactive, every column sums to 0 dB, which draws a
                        // flat line.
                        if (_active && curve1.Active)
                        {
                            peqCurve = curve1 as ParametricEQCurve;
                            // At a band's own centre pixel, the gain is evaluated at its exact
                            // centre frequency. The pixel-to-frequency conversion would otherwise
                            // miss the peak. A band whose entry is 0 gets this treatment at x = 0.
                            if (peqCurve != null && (x == xInt[peqCurve.BandNumber]))
                            {
                                FQ += peqCurve.ComputeGainDB(peqCurve.CenterFreq);
                            }
                            else
                            {// What the symmetrical convert functions dont do properly
                                FQ += curve1.ComputeGainDB(_parentGraph.ConvertXToFreq(x)); 
                            }
                        }
                    }
                    y = _parentGraph.ConvertGainToY(FQ);
                    _sumCurvePoints[pcnt].X = x;
                    _sumCurvePoints[pcnt].Y = y;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;
                }
                // Only the vertical band that the curve actually covers, padded by the pen
                // thickness above and below, is copied. This keeps each draw small.
                _blitRect = new RectangleF(0, (minY - _sumCurveThickness), 
                    _sumCurveBitmap.Width, ((maxY - minY) + (_sumCurveThickness * 2)));
                int xb = _parentGraph.MarginWidth;
                int yb = _parentGraph.MarginHeight;
                // The target rectangle is the same band, shifted by the graph margins into control
                // coordinates.
                _destRect = new RectangleF(xb, (minY + yb - _sumCurveThickness) , _sumCurveBitmap.Width, 
                    ((maxY - minY) + (_sumCurveThickness * 2)));
                // Always true once the array exists, because its length is GraphWidth + 1. The
                // copy into points is the same length as _sumCurvePoints.
                if (_sumCurvePoints.Length > 2)
                {
                    p1 = new Pen(_sumCurveColor, _sumCurveThickness);
                    points = new PointF[pcnt];
                    for (i = 0; i < pcnt; i++)
                    {
                        points[i] = _sumCurvePoints[i];
                    }
                    b.DrawLines(p1, points);
                }
                b.Dispose();
            }
            // The cached bitmap is drawn on every call, including when nothing was stale.
            graphGr.DrawImage(_sumCurveBitmap, _destRect, _blitRect, GraphicsUnit.Pixel);
        }

        #endregion

        /// <summary>
        /// Returns the channel's total gain in dB at frequency Fr, summing only the active curves,
        /// and 0 when the channel is inactive. Throws when Curves is null.
        /// </summary>
        public double CalcGain(double Fr)
        {
            double gain = 0.0;

            foreach (EQCurve curveIndex in _curves)
            {
                if (_active && curveIndex.Active)
                {
                    if (curveIndex is ParametricEQCurve curve)
                    {
                        gain += curve.ComputeGainDB(Fr);
                    } else
                    {
                        gain += curveIndex.ComputeGainDB(Fr);
                    }
                }
            }

            return gain;
        }

        /// <summary>
        /// Returns element 0 even when it is null, and returns null when there are no curves.
        /// </summary>
        public EQCurve GetFirstCurve()
        {
            if (_curves != null &&  _curves.Length > 0)
            {
                foreach (EQCurve curve in _curves)
                {
                    return curve;
                }
            }
            return null;
        }
    }
}
