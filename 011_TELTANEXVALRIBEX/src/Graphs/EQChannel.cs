/*
 * Keeps a channel's array of curve controls and draws their summed response into a cached bitmap,
 * which is rebuilt only when a stale flag is set. Changes to visibility, the active switch,
 * bandpass gain or the curve array set that flag and, through SetCurvesStale, ask the parent graph
 * to repaint. The channel's primary parameter mirrors Active both ways: setting Active writes the
 * parameter, and a parameter change sets the field directly. Attach, readdress, bump and key
 * queries run on the channel's own items through the base class, then on each non-null curve.
 * Curves and their parameter sets are saved as a "Curves" ComplexProperties block and rebuilt by
 * type name when read back.
 */
namespace TELTANEX.VALRIBEX.Graphs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Linq;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>
    /// One channel of a TeltaNexEQGraph: its curves, its sum curve (the total response of its
    /// active curves) and its own parameter, the channel's on/off switch. The channel's colour
    /// and label show in the channel selector.
    /// </summary>
    public class EQChannel : TeltaNexSVControl, IEnumerable
    {
        /// <summary>
        /// Read from and written to the panel file, and given to each curve rebuilt in
        /// ReadComplexProperties as its ChannelNumber.
        /// </summary>
        protected int _channelNumber;
        protected bool _isSelected;
        /// <summary>
        /// May be null, and entries may be null; most members test for both and skip null curves.
        /// </summary>
        protected TeltaNexEQCurve[] _curves;
        protected string _channelLabel;
        protected Color _channelColor;
        /// <summary>
        /// Added to the summed gain only while the channel is active; CalcGain itself leaves it
        /// out.
        /// </summary>
        protected double _bandpassGain;
        protected bool _isVisible = true;
        protected bool _active = true;
        /// <summary>
        /// Cached picture of the sum curve, one column wider than the graph so that columns 0
        /// through GraphWidth all fit.
        /// </summary>
        protected Bitmap _sumCurveBitmap;
        /// <summary>
        /// One point per plot column, rebuilt together with the bitmap.
        /// </summary>
        protected PointF[] _sumCurvePoints;
        /// <summary>
        /// The horizontal band of the bitmap that the curve actually covers, so only that band is
        /// copied on each paint.
        /// </summary>
        protected RectangleF _blitRect;
        /// <summary>
        /// The same band moved by the graph's margins into graph coordinates.
        /// </summary>
        protected RectangleF _destRect;
        protected Color _sumCurveColor;
        protected float _sumCurveThickness;
        /// <summary>
        /// Starts true so that the first DrawSumCurve call builds the bitmap.
        /// </summary>
        protected bool _sumCurveStale = true;
        protected TeltaNexEQGraph _parentGraph;

        public EQChannel()
        {
        }

        /// <summary>
        /// A copy of the channel (as a dialog keeps to undo its changes): the same settings, the
        /// same parameters and copies of its curves.
        /// </summary>
        public EQChannel(EQChannel channel)
        {
            _active = channel._active;
            _bandpassGain = channel._bandpassGain;
            _channelColor = channel._channelColor;
            _channelLabel = channel._channelLabel;
            _channelNumber = channel._channelNumber;
            _isSelected = channel._isSelected;
            _isVisible = channel._isVisible;
            _sumCurveColor = channel._sumCurveColor;
            _sumCurveThickness = channel._sumCurveThickness;
            Size = channel.Size;
            _parentGraph = channel._parentGraph;
            // The copy takes the source's parameter items through the StateVariableItems property.
            StateVariableItems = channel.StateVariableItems;
            if (channel._curves != null)
            {
                // Each curve goes through CopyCurve, so its ParentChannel points at this copy and
                // not at the source channel.
                _curves = new TeltaNexEQCurve[channel._curves.Length];
                for (int i = 0; i < _curves.Length; i++)
                    _curves[i] = CopyCurve(channel._curves[i]);
            }
        }

        private TeltaNexEQCurve CopyCurve(TeltaNexEQCurve curve)
        {
            if (curve == null)
                return null;
            // Recreates the same concrete curve type through its parameterless constructor, so
            // every curve type used here needs one.
            var copy = (TeltaNexEQCurve)Activator.CreateInstance(curve.GetType());
            copy.ParentGraph = curve.ParentGraph;
            // The copy belongs to this channel, not to the curve's original parent channel.
            copy.ParentChannel = this;
            copy.BandNumber = curve.BandNumber;
            copy.ChannelNumber = curve.ChannelNumber;
            copy.CurveIndex = curve.CurveIndex;
            copy.CurveLabel = curve.CurveLabel;
            copy.BlockLabel = curve.BlockLabel;
            copy.Color = curve.Color;
            copy.Active = curve.Active;
            copy.IsVisible = curve.IsVisible;
            copy.IsFilterUsed = curve.IsFilterUsed;
            copy.Location = curve.Location;
            copy.Size = curve.Size;
            // Parameter sets are carried over when the curve has them; otherwise its plain
            // parameter items are.
            if (curve.Parameters != null)
                copy.Parameters = curve.Parameters;
            else
                copy.StateVariableItems = curve.StateVariableItems;
            return copy;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes every curve and the sum bitmap and drops the references, so later draws
            // return early because _curves is null.
            if (disposing)
            {
                if (_curves != null)
                {
                    foreach (TeltaNexEQCurve curve in _curves)
                    {
                        if (curve != null)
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

        public TeltaNexEQCurve this[int index]
        {
            // Reading with no curves or an index outside the array gives null instead of throwing.
            get { return (_curves != null && index >= 0 && _curves.Length > index) ? _curves[index] : null; }
            set { _curves[index] = value; }
        }

        public IEnumerator GetEnumerator()
        {
            // A channel with no curve array enumerates as empty, which lets the foreach loops over
            // this run without a null test.
            return (_curves ?? new TeltaNexEQCurve[0]).GetEnumerator();
        }

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        public string ChannelLabel
        {
            get { return _channelLabel; }
            set { _channelLabel = value; }
        }

        public Color ChannelColor
        {
            get { return _channelColor; }
            set { _channelColor = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsVisible
        {
            get { return _isVisible; }
            // Showing or hiding the channel marks the sum curve stale and requests a repaint.
            set { _isVisible = value; SetCurvesStale(); }
        }

        /// <summary>The channel's switch: an inactive channel sums to a flat line.</summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                // The parameter is written only when its on state (unit value not zero) differs
                // from the new value; for example unit value 0 and value true sends
                // UnitValueToValue(1), while an equal state sends nothing.
                _active = value;
                StateVariable sv = GetPrimarySV();
                if (sv != null && sv.IsWriteable && (sv.UnitValue != 0) != value)
                    sv.SetValue(this, sv.UnitValueToValue(value ? 1 : 0));
                SetCurvesStale();
            }
        }

        /// <summary>Extra gain of the channel, applied at its bandpass.</summary>
        public double BandpassGain
        {
            get { return _bandpassGain; }
            set { _bandpassGain = value; SetCurvesStale(); }
        }

        public void SetCurvesStale()
        {
            // Without a parent graph only the flag is raised; nothing is repainted until the graph
            // draws again.
            _sumCurveStale = true;
            if (_parentGraph != null)
                _parentGraph.InvalidateEx();
        }

        public int CurveCount
        {
            get { return _curves.Length; }
        }

        public TeltaNexEQCurve[] Curves
        {
            get { return _curves; }
            // Replacing the array makes the cached sum curve stale.
            set { _curves = value; SetCurvesStale(); }
        }

        public bool SumCurveStale
        {
            get { return _sumCurveStale; }
            // only raises the flag; DrawSumCurve clears it
            set { if (_sumCurveStale == false) _sumCurveStale = value; }
        }

        public Color SumCurveColor
        {
            get { return _sumCurveColor; }
            // Raises the flag directly, with no repaint request, unlike SetCurvesStale.
            set { _sumCurveColor = value; _sumCurveStale = true; }
        }

        public float SumCurveThickness
        {
            get { return _sumCurveThickness; }
            // As with the colour, the new thickness takes effect at the next DrawSumCurve.
            set { _sumCurveThickness = value; _sumCurveStale = true; }
        }

        public TeltaNexEQGraph ParentGraph
        {
            get { return _parentGraph; }
            set
            {
                // A new parent graph resizes every curve to that graph's ChildCurveSize.
                _parentGraph = value;
                if (_parentGraph != null)
                    ResetChildCurveSize(_parentGraph.ChildCurveSize);
            }
        }

        public void ResetChildCurveSize(Size newSize)
        {
            // Goes through the SumCurveStale setter, which can only raise the flag.
            SumCurveStale = true;
            if (_curves != null)
            {
                // Null curves are skipped; a channel with no array only marks itself stale.
                foreach (TeltaNexEQCurve curve in _curves)
                {
                    if (curve != null)
                        curve.Size = newSize;
                }
            }
        }

        /// <summary>The channel's first curve, or null when it has none.</summary>
        public TeltaNexEQCurve GetFirstCurve()
        {
            return (_curves != null && _curves.Length > 0) ? _curves[0] : null;
        }

        /// <summary>The channel's total gain in dB at freq: its active curves summed, 0 when off.</summary>
        public double CalcGain(double freq)
        {
            // Curves add up in dB; inactive curves and curves whose filter is unused add nothing.
            // For example two used bands giving +3 and -1 dB at freq give 2 dB, and an inactive
            // channel gives 0.
            double gain = 0.0;
            if (_active && _curves != null)
            {
                foreach (TeltaNexEQCurve curve in _curves)
                {
                    if (curve != null && curve.Active && curve.IsFilterUsed)
                        gain += curve.ComputeGainDB(freq);
                }
            }
            return gain;
        }

        #region drawing

        /// <summary>
        /// Lets DrawInOrder apply one ordering rule to curves, nubs and labels alike.
        /// </summary>
        private delegate void CurveDraw(TeltaNexEQCurve curve, Graphics g);

        /// <summary>Draws the curves worth drawing, the selected one last so it stays on top.</summary>
        private void DrawInOrder(Graphics g, CurveDraw draw)
        {
            if (_curves == null)
                return;
            // Only the last selected curve found is held back; if the channel itself is not
            // selected, every curve draws in array order.
            TeltaNexEQCurve selected = null;
            foreach (TeltaNexEQCurve curve in _curves)
            {
                // Null curves and curves that report they are not worth drawing are left out
                // entirely.
                if (curve == null || !curve.IsWorthDrawing)
                    continue;
                if (_isSelected && curve.IsSelected)
                    selected = curve;
                else
                    draw(curve, g);
            }
            if (selected != null)
                draw(selected, g);
        }

        public override void Draw(Graphics g)
        {
            // Draw, DrawNubs and DrawLabels share the same order, so the selected curve's outline,
            // nubs and labels all end up on top.
            DrawInOrder(g, (c, gr) => c.Draw(gr));
        }

        public void DrawNubs(Graphics g)
        {
            DrawInOrder(g, (c, gr) => c.DrawNubs(gr));
        }

        public void DrawLabels(Graphics g)
        {
            DrawInOrder(g, (c, gr) => c.DrawLabels(gr));
        }

        /// <summary>
        /// Draws the sum of the channel's curves, one sample per plot column. The curve is kept
        /// in a bitmap and rebuilt only when stale; at a parametric band's own centre column the
        /// band's exact centre frequency is used so the sum reaches its peak.
        /// </summary>
        public void DrawSumCurve(Graphics g)
        {
            // Nothing is drawn without curves or a parent graph, because the graph supplies the
            // size and the frequency, gain and pixel conversions.
            if (_curves == null || _curves.Length == 0 || _parentGraph == null)
                return;
            int width = _parentGraph.GraphWidth;
            int height = _parentGraph.GraphHeight;
            // A bitmap of the wrong size, for example after the graph was resized, is replaced,
            // and this forces a rebuild.
            if (_sumCurveBitmap == null || _sumCurveBitmap.Height != height || _sumCurveBitmap.Width != width + 1)
            {
                if (_sumCurveBitmap != null)
                    _sumCurveBitmap.Dispose();
                _sumCurveBitmap = new Bitmap(width + 1, height, PixelFormat.Format32bppArgb);
                _sumCurveStale = true;
            }
            // The point array must match width + 1 too; a new one forces a rebuild as well.
            if (_sumCurvePoints == null || _sumCurvePoints.Length != width + 1)
            {
                _sumCurvePoints = new PointF[width + 1];
                _sumCurveStale = true;
            }
            if (_sumCurveStale)
            {
                // Cleared before the rebuild; later changes raise it again for the next paint.
                _sumCurveStale = false;
                // Maps a plot column to the parametric band centred there; when two bands round to
                // the same column, the later one in the array wins.
                var centres = new Dictionary<int, TeltaNexParametricEQCurve>();
                // Only active parametric curves whose filter is used are registered, the same ones
                // that CalcGain counts.
                foreach (TeltaNexEQCurve curve in _curves)
                {
                    var peq = curve as TeltaNexParametricEQCurve;
                    if (peq != null && peq.Active && peq.IsFilterUsed)
                        centres[(int)Math.Round(_parentGraph.ConvertFreqToX(peq.CenterFreq))] = peq;
                }
                // Track the highest and lowest pixel rows so only the band they span is copied
                // later.
                float minY = float.MaxValue, maxY = float.MinValue;
                for (int x = 0; x <= width; x++)
                {
                    // Each column gets the frequency at its x; a band's own centre column uses the
                    // exact centre frequency so the peak is not missed between columns.
                    double freq = _parentGraph.ConvertXToFreq(x);
                    TeltaNexParametricEQCurve atCentre;
                    if (centres.TryGetValue(x, out atCentre))
                        freq = atCentre.CenterFreq;
                    // The bandpass gain is added only while active; since CalcGain also returns 0
                    // when off, an inactive channel draws a flat line at the 0 dB row.
                    float y = _parentGraph.ConvertGainToY(CalcGain(freq) + (_active ? _bandpassGain : 0));
                    _sumCurvePoints[x] = new PointF(x, y);
                    minY = Math.Min(minY, y);
                    maxY = Math.Max(maxY, y);
                }
                using (Graphics b = Graphics.FromImage(_sumCurveBitmap))
                using (var pen = new Pen(_sumCurveColor, _sumCurveThickness))
                {
                    b.SmoothingMode = SmoothingMode.HighQuality;
                    // Clearing to transparent removes the previous curve, so the old line does not
                    // show through the new one.
                    b.Clear(Color.Transparent);
                    // DrawLines needs at least two points; a width of 0 gives a single point and
                    // nothing is drawn.
                    if (_sumCurvePoints.Length > 1)
                        b.DrawLines(pen, _sumCurvePoints);
                }
                // The band is widened by the pen thickness and clipped to the bitmap. For example
                // minY 40, maxY 90, thickness 2 and height 200 give top 38 and bandHeight 92 - 38
                // = 54.
                float top = Math.Max(0, minY - _sumCurveThickness);
                float bandHeight = Math.Min(height, maxY + _sumCurveThickness) - top;
                _blitRect = new RectangleF(0, top, width + 1, bandHeight);
                // The destination keeps the same band and width, offset by the graph's margins.
                _destRect = new RectangleF(_parentGraph.MarginWidth, top + _parentGraph.MarginHeight, width + 1, bandHeight);
            }
            // When nothing is stale this copies the cached bitmap with the rectangles from the
            // last rebuild.
            g.DrawImage(_sumCurveBitmap, _destRect, _blitRect, GraphicsUnit.Pixel);
        }

        #endregion

        #region parameters

        public override void StateVariableValueChanged(Storage.Object obj, ushort svid)
        {
            // Any change on the object re-reads the primary parameter, whatever svid changed.
            StateVariable sv = GetPrimarySV();
            if (sv != null && sv.IsReadable)
            {
                // Sets the field directly, not the Active property, so the value read is not
                // written back to the parameter.
                _active = sv.UnitValue != 0;
                SetCurvesStale();
            }
        }

        /// <summary>
        /// Attached when the channel and all its curves have their parameters, detached when one
        /// of them is missing, unattached when nothing is assigned.
        /// </summary>
        public override void AssessControlAttachMode()
        {
            // any is set by any assigned item or curve; missing is set when an item or its
            // parameter is null or a curve is Detached.
            bool any = false, missing = false;
            foreach (StateVariableItem svi in StateVariableItems)
            {
                any = true;
                // A null item or a parameter that was not found counts as missing.
                missing |= svi == null || svi.SV == null;
            }
            if (_curves != null)
            {
                foreach (TeltaNexEQCurve curve in _curves)
                {
                    if (curve == null)
                        continue;
                    // Each curve is assessed first, so its mode is current before it is read.
                    curve.AssessControlAttachMode();
                    if (curve.ControlAttachMode != ControlAttachMode.Unattached)
                        any = true;
                    if (curve.ControlAttachMode == ControlAttachMode.Detached)
                        missing = true;
                }
            }
            // For example a channel whose own item was found and one Detached curve becomes
            // Detached; a channel with no items and only Unattached curves becomes Unattached.
            _controlAttachMode = !any ? ControlAttachMode.Unattached
                : missing ? ControlAttachMode.Detached : ControlAttachMode.Attached;
            // Adds one line per channel with missing parameters to the shared alert text, named by
            // its label or "Channel".
            if (missing)
                s_alertBuilder.AppendLine((_channelLabel ?? "Channel") + ": parameters not found");
        }

        public override void Attach(Storage.Object obj)
        {
            // The base class attaches the channel's own parameter items; each curve then attaches
            // its own.
            base.Attach(obj);
            if (_curves != null)
                foreach (TeltaNexEQCurve curve in _curves)
                    if (curve != null)
                        curve.Attach(obj);
        }

        public override HashSet<IVenueElementKey> GetReaddressableDeviceKeys()
        {
            // The result is the union of the channel's keys and those of every non-null curve.
            HashSet<IVenueElementKey> keys = base.GetReaddressableDeviceKeys();
            foreach (TeltaNexEQCurve curve in this)
                if (curve != null)
                    keys.UnionWith(curve.GetReaddressableDeviceKeys());
            return keys;
        }

        public override HashSet<IVenueElementKey> GetReaddressableSubconfigKeys()
        {
            HashSet<IVenueElementKey> keys = base.GetReaddressableSubconfigKeys();
            foreach (TeltaNexEQCurve curve in this)
                if (curve != null)
                    keys.UnionWith(curve.GetReaddressableSubconfigKeys());
            return keys;
        }

        public override ushort GetClassIDFromAddress(ushort addr)
        {
            // The first non-zero class id wins: the channel's own first, then the curves in array
            // order.
            ushort classID = base.GetClassIDFromAddress(addr);
            foreach (TeltaNexEQCurve curve in this)
            {
                if (classID != 0)
                    break;
                if (curve != null)
                    classID = curve.GetClassIDFromAddress(addr);
            }
            return classID;
        }

        public override void Readdress(Dictionary<ushort, ushort> addressMap)
        {
            // The channel's own addresses are remapped first, then each curve's with the same map.
            base.Readdress(addressMap);
            foreach (TeltaNexEQCurve curve in this)
                if (curve != null)
                    curve.Readdress(addressMap);
        }

        public override void Readdress(Dictionary<IQNetAddress, IQNetAddress> addressMap)
        {
            base.Readdress(addressMap);
            foreach (TeltaNexEQCurve curve in this)
                if (curve != null)
                    curve.Readdress(addressMap);
        }

        public override void BumpAddress(int bumpAmount, BumpType type)
        {
            // Every curve is bumped by the same amount and type as the channel.
            base.BumpAddress(bumpAmount, type);
            foreach (TeltaNexEQCurve curve in this)
                if (curve != null)
                    curve.BumpAddress(bumpAmount, type);
        }

        /// <summary>
        /// Gives the channel the values of another graph's channel: its switch and each
        /// parametric band's frequency, gain, Q and slope, sent to the parameters.
        /// </summary>
        public void CopySVValues(EQChannel src)
        {
            // Goes through the Active property, so the switch is also written to this channel's
            // parameter.
            Active = src.Active;
            if (_curves == null || src._curves == null)
                return;
            // Curves are paired by index up to the shorter array; a pair that is not parametric on
            // both sides is skipped.
            for (int i = 0; i < _curves.Length && i < src._curves.Length; i++)
            {
                var to = _curves[i] as TeltaNexParametricEQCurve;
                var from = src._curves[i] as TeltaNexParametricEQCurve;
                if (to == null || from == null)
                    continue;
                to.CenterFreq = from.CenterFreq;
                to.GainDB = from.GainDB;
                to.Q = from.Q;
                to.Slope = from.Slope;
                to.Active = from.Active;
                for (int p = 0; p < 5; p++)
                    to.UpdateShadowSVs(p);
            }
        }

        #endregion

        #region panel file

        public override void WriteProperties(Hashtable h)
        {
            base.WriteProperties(h);
            h.Add("ChannelNumber", _channelNumber.ToString());
            h.Add("ChannelLabel", _channelLabel ?? "");
            h.Add("ChannelColor", Safe.FromColor(_channelColor));
            h.Add("SumCurveColor", Safe.FromColor(_sumCurveColor));
            // Written with the invariant culture, so the decimal separator does not depend on the
            // machine's settings.
            h.Add("SumCurveThickness", _sumCurveThickness.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override void ReadProperties(Hashtable h)
        {
            base.ReadProperties(h);
            // Each read passes the current value as its default; only the label is read without
            // one.
            _channelNumber = Safe.ToInt(h["ChannelNumber"], _channelNumber);
            _channelLabel = Safe.ToString(h["ChannelLabel"]);
            _channelColor = Safe.ToColor(h["ChannelColor"], _channelColor);
            _sumCurveColor = Safe.ToColor(h["SumCurveColor"], _sumCurveColor);
            _sumCurveThickness = Safe.ToFloat(h["SumCurveThickness"], _sumCurveThickness);
        }

        /// <summary>The channel's curves, each with its parameter sets, then its parameter (the base writes it).</summary>
        public override void WriteComplexProperties(XmlTextWriter w)
        {
            // A channel without a curve array writes no Curves block, but the base class still
            // writes its own block.
            if (_curves != null)
            {
                w.WriteStartElement("ComplexProperties");
                w.WriteAttributeString("Tag", "Curves");
                foreach (TeltaNexEQCurve curve in _curves)
                {
                    if (curve == null)
                        continue;
                    w.WriteStartElement("Curve");
                    // The full type name lets ReadComplexProperties recreate the same curve type
                    // from this assembly.
                    w.WriteAttributeString("Type", curve.GetType().FullName);
                    w.WriteAttributeString("Band", curve.BandNumber.ToString());
                    w.WriteAttributeString("Index", curve.CurveIndex.ToString());
                    w.WriteAttributeString("Label", curve.CurveLabel ?? "");
                    w.WriteAttributeString("Color", Safe.FromColor(curve.Color));
                    // Only parameter sets are written; a curve without them is saved with its
                    // attributes alone.
                    GraphParamBase[] sets = curve.Parameters ?? new GraphParamBase[0];
                    foreach (GraphParamBase set in sets)
                    {
                        w.WriteStartElement("Parameters");
                        w.WriteAttributeString("Type", set.GetType().FullName);
                        foreach (StateVariableItem svi in ParameterSlots(set))
                        {
                            // A null slot is written as an Empty element so the slots after it
                            // keep their positions; for example a band with no gain item writes
                            // Empty third.
                            if (svi != null)
                                svi.ToXml(w);
                            else
                                w.WriteElementString("Empty", "");
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            base.WriteComplexProperties(w);
        }

        private static StateVariableItem[] ParameterSlots(GraphParamBase set)
        {
            // A parametric set always has six slots in this order: active, frequency, gain, Q,
            // slope, filter type; ReadParameterSet uses the same order.
            var peq = set as PEQ_Params;
            if (peq != null)
                return new[] { peq._ActiveSVI, peq._FrequencySVI, peq._GainSVI, peq._QSVI, peq._SlopeSVI, peq._FilterTypeSVI };
            var items = set as ItemGraphParams;
            // ReadParameterSet writes the items it reads into the array returned here; any other
            // set type has no slots.
            return items != null ? items.Items : new StateVariableItem[0];
        }

        private static GraphParamBase ReadParameterSet(XElement element)
        {
            // The type is looked up only in this assembly; an unknown or missing name gives null
            // and the set is dropped.
            Type type = typeof(EQChannel).Assembly.GetType((string)element.Attribute("Type") ?? "");
            var set = type == null ? null : Activator.CreateInstance(type) as GraphParamBase;
            if (set == null)
                return null;
            var items = new List<StateVariableItem>();
            foreach (XElement e in element.Elements())
                items.Add(e.Name == "StateVariableItem" ? StateVariableItem.FromXml(e) : null);
            var peq = set as PEQ_Params;
            if (peq != null)
            {
                // Fewer than six children leave the last slots null; more than six are ignored.
                StateVariableItem[] s = new StateVariableItem[6];
                items.CopyTo(0, s, 0, Math.Min(6, items.Count));
                peq._ActiveSVI = s[0]; peq._FrequencySVI = s[1]; peq._GainSVI = s[2];
                peq._QSVI = s[3]; peq._SlopeSVI = s[4]; peq._FilterTypeSVI = s[5];
            }
            else
            {
                StateVariableItem[] slots = ParameterSlots(set);
                // Items beyond the set's slot count are ignored, and slots beyond the items read
                // keep their value.
                for (int i = 0; i < slots.Length && i < items.Count; i++)
                    slots[i] = items[i];
            }
            return set;
        }

        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            if (tag == "Curves")
            {
                // Loads the whole Curves block at once through a subtree reader.
                XElement block = XElement.Load(r.ReadSubtree());
                var curves = new List<TeltaNexEQCurve>();
                foreach (XElement e in block.Elements("Curve"))
                {
                    // A curve whose type cannot be found or created is dropped, so the rebuilt
                    // array can be shorter than the saved one.
                    Type type = typeof(EQChannel).Assembly.GetType((string)e.Attribute("Type") ?? "");
                    var curve = type == null ? null : Activator.CreateInstance(type) as TeltaNexEQCurve;
                    if (curve == null)
                        continue;
                    curve.ParentGraph = _parentGraph;
                    curve.ParentChannel = this;
                    curve.ChannelNumber = _channelNumber;
                    // Without a Band or Index attribute the curve takes the number of curves kept
                    // so far; for example the third kept curve gets 2.
                    curve.BandNumber = (int?)e.Attribute("Band") ?? curves.Count;
                    curve.CurveIndex = (int?)e.Attribute("Index") ?? curves.Count;
                    curve.CurveLabel = (string)e.Attribute("Label");
                    curve.Color = Safe.ToColor((string)e.Attribute("Color"), curve.Color);
                    var sets = new List<GraphParamBase>();
                    foreach (XElement p in e.Elements("Parameters"))
                    {
                        GraphParamBase set = ReadParameterSet(p);
                        if (set != null)
                            sets.Add(set);
                    }
                    // If no set was read, the curve keeps whatever Parameters its constructor gave
                    // it.
                    if (sets.Count > 0)
                        curve.Parameters = sets.ToArray();
                    // Curves are kept hidden and disabled; the channel paints them itself through
                    // its Draw methods.
                    curve.Visible = false;
                    curve.Enabled = false;
                    if (_parentGraph != null)
                    {
                        // Added to the graph's controls and placed at its margins with the graph's
                        // child curve size, as ParentGraph does for existing curves.
                        _parentGraph.Controls.Add(curve);
                        curve.Location = new Point(_parentGraph.MarginWidth, _parentGraph.MarginHeight);
                        curve.Size = _parentGraph.ChildCurveSize;
                    }
                    curves.Add(curve);
                }
                // Replaces the channel's whole curve array and marks the sum curve stale.
                _curves = curves.ToArray();
                SetCurvesStale();
            }
            else
            {
                // Any other tag, including the channel's own parameter block, is left to the base
                // class.
                base.ReadComplexProperties(r, tag);
            }
        }

        #endregion
    }
}
