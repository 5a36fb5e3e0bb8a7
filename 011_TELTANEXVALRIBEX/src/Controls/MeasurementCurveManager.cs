/*
 * Keeps a list of captured traces, at most one per timestamp, and paints them onto a Graphics
 * surface together with the selected channel's live curve, RTA bars and coherence curve. Callers
 * fill the list and set the selected channel and bar-separator flag, then call DrawCurve, which
 * picks a drawing order from which trace is selected, whether the channel is hidden and the state
 * machine's mode. Curves drawn later paint over earlier ones, so the order decides which curve is
 * on top, and that top curve is usually widened by EXTRA_LINE_THICKNESS. Red coherence curves
 * appear only when the settings model enables coherence and the current mode allows it.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using System.Drawing;
using System.Linq;
using System.Drawing.Drawing2D;
using TELTANEX.VALRIBEX.Graphs;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Represents the Measurement Manager, responsible for 
    /// managing all the (curve) draw operations that are graph-related and is channel-specific.
    /// </summary>
    public class MeasurementCurveManager : IMeasurementCurveManager
    {
        /// <summary>
        /// Added to a curve's base GraphLineThickness when it is drawn emphasized, e.g. a thickness
        /// of 2 becomes 3.
        /// </summary>
        private const int EXTRA_LINE_THICKNESS = 1;

        /// <summary>
        /// Non-selected traces are drawn in this list's order, so a later entry paints over an
        /// earlier one.
        /// </summary>
        private IList<ITrace> _capTraces;
        private IStateMachine _stateMachine;
        private IMeasurementSettingModel _msrmtSettingsModel;
        /// <summary>
        /// Read only by DrawRTAGraph, to decide whether black outlines are drawn around the bars.
        /// </summary>
        private bool _isRTABarSeperatorVisible;

        #region Public methods

        public MeasurementCurveManager(IStateMachine stateMachine, IMeasurementSettingModel msrmtSettingsModel)
        {
            GuardClause.Confirm("Msrmt Curve Manager c'tor", new object[] { stateMachine, msrmtSettingsModel });
            _stateMachine = stateMachine;
            _msrmtSettingsModel = msrmtSettingsModel;
            _capTraces = new List<ITrace>();
            // Registers this manager with the state machine for the three modes that the draw
            // methods later test with IsInMode.
            _stateMachine.Subscribe(this, PMMeasurementShow.AUTO_FRQRESP);
            _stateMachine.Subscribe(this, PMMeasurementShow.AUTO_FO);
            _stateMachine.Subscribe(this, PMMeasurementShow.AUTO_SPLINE);
        }

        /// <summary>
        /// Changed only through SetSelectedChannel; null means there is no live channel, so only
        /// captured traces can be drawn.
        /// </summary>
        public IMeasurementParamViewModel SelectedChannel { get; private set; }

        public IEnumerable<ITrace> CapTraces
        {
            get
            {
                // Returns the live list itself, so callers see later additions and removals.
                return _capTraces;
            }
        }

        public void AddToSavedTrace(ITrace trace)
        {
            // Traces are matched by Timestamp rather than by reference, so a trace with an
            // existing timestamp replaces the old entry.
            ITrace foundTrace = _capTraces.FirstOrDefault(d => d.Timestamp.Equals(trace.Timestamp));
            if (foundTrace == null)
            {
                _capTraces.Add(trace);
            }
            else
            {
                // Remove then Add moves the replacement to the end of the list, so it is drawn
                // after the other non-selected traces.
                _capTraces.Remove(foundTrace);
                _capTraces.Add(trace);
            }
        }

        public void DeleteSavedTrace(ITrace trace)
        {
            // Also matched by Timestamp, so the argument need not be the stored instance; an
            // unknown timestamp changes nothing.
            ITrace foundTrace = _capTraces.FirstOrDefault(d => (d.Timestamp.Equals(trace.Timestamp)));
            if (foundTrace != null)
            {
                _capTraces.Remove(foundTrace);
            }
        }

        public void ClearAllTraces()
        {
            _capTraces.Clear();
        }

        public void SetRTABarSeperatorVisibility(bool isSeperatorVisible)
        {
            _isRTABarSeperatorVisible = isSeperatorVisible;
        }

        public void SetSelectedChannel(IMeasurementParamViewModel channelToSet)
        {
            SelectedChannel = channelToSet;
        }

        /// <param name="dc">Graphics Object to draw on</param>
        public void DrawCurve(Graphics dc)
        {
            // With no traces, only hidden traces, or in AUTO_SPLINE mode, just the channel curves
            // are drawn at normal width and captured traces are skipped entirely.
            if (_capTraces.Count == 0 || _capTraces.All(d => d.IsHideGraph == true) ||
                this._stateMachine.IsInMode(PMMeasurementShow.AUTO_SPLINE))
            {
                DrawChannelCurves(dc);
                return;
            }

            // Only the first IsSelected trace counts here; if it is hidden, isTracesVisible is
            // false even though visible unselected traces are still drawn.
            var selectedTrace = _capTraces.FirstOrDefault(d => d.IsSelected);
            bool isTracesVisible = (selectedTrace != null && !selectedTrace.IsHideGraph);
            if (SelectedChannel != null)
            {
                if (isTracesVisible)
                {
                    // If the channel was the most recent selection and is visible, it is drawn
                    // last and thicker, above the selected trace; otherwise the selected trace
                    // goes on top and is widened.
                    if (SelectedChannel.RecentSelectionType == RecentSelectionType.IQNetDevice
                     && !SelectedChannel.IsHideGraph)
                    {
                        DrawNonSelectedCapturedTraces(dc);
                        DrawSelectedCapturedTrace(dc);
                        DrawChannelCurves(dc, true);
                    }
                    else
                    {
                        DrawNonSelectedCapturedTraces(dc);
                        DrawChannelCurves(dc);
                        DrawSelectedCapturedTrace(dc, true);
                    }
                    return;
                }
            }
            // Channel set but no visible selected trace: unselected traces first, then the widened
            // channel on top (nothing, if the channel is hidden).
            if (SelectedChannel != null &&
                     !(isTracesVisible))
            {
                DrawNonSelectedCapturedTraces(dc);
                DrawChannelCurves(dc, true);
                return;
            }
            else if (SelectedChannel == null)
            {
                if (isTracesVisible)
                {
                    DrawNonSelectedCapturedTraces(dc);
                    DrawSelectedCapturedTrace(dc, true);
                    return;
                }
            }

            // Reaching this point means SelectedChannel is null and there is no visible selected
            // trace.
            if (!(isTracesVisible) && SelectedChannel == null)
            {
                DrawNonSelectedCapturedTraces(dc);
            }
        }

        /// <param name="dc">Graphics Object to draw on</param>
        void DrawChannelCurves(Graphics dc, bool extraThicknessReq = false)
        {
            // RTA bars take precedence: when any rectangles exist, neither the line curve nor the
            // coherence curve is drawn, and extraThicknessReq has no effect.
            if (SelectedChannel != null && !SelectedChannel.IsHideGraph)
            {
                if (SelectedChannel.RTAGraphData != null && SelectedChannel.RTAGraphData.Count() > 0)
                {
                    DrawRTAGraph(dc);
                }
                else
                {
                    this.DrawMsrmtCurve(dc, extraThicknessReq);
                    this.DrawCoherenceCurve(dc);
                }
            }
        }

        /// <param name="dc">Graphics Object to draw on</param>
        public void DrawRTAGraph(Graphics dc)
        {
            // Expects SelectedChannel and RTAGraphData to be set; DrawChannelCurves checks both
            // before calling, but direct public callers must ensure it.
            using (Brush brushYellow = new SolidBrush(SelectedChannel.ChannelInfo.DrawableColor))
            {
                dc.FillRectangles(brushYellow, SelectedChannel.RTAGraphData);
            }

            // Outlines are drawn after the fill so the separators lie on top of the bars.
            if (_isRTABarSeperatorVisible)
            {
                using (Pen pen = new Pen(Color.Black, 1))
                {
                    dc.DrawRectangles(pen, SelectedChannel.RTAGraphData);
                }
            }
        }

        /// <param name="dc">Graphics Object to draw on</param>
        void DrawMsrmtCurve(Graphics dc, bool extraThicknessReq = false)
        {
            if (SelectedChannel == null) return;

            int thickness = SelectedChannel.ChannelInfo.GraphLineThickness;

            if (extraThicknessReq == true)
            {
                thickness += EXTRA_LINE_THICKNESS;
            }

            Pen pen;
            // Each array in CurveData is drawn as its own polyline, leaving gaps between segments
            // open; null or one-point arrays are skipped because DrawLines needs at least two
            // points.
            foreach (PointF[] items in SelectedChannel.CurveData)
            {
                if (items != null && items.Count() > 1)
                {
                    // A new pen per segment, disposed right after its DrawLines call.
                    pen = new Pen(SelectedChannel.ChannelInfo.DrawableColor, thickness);
                    pen.StartCap = LineCap.Flat;
                    pen.EndCap = LineCap.Flat;
                    pen.LineJoin = LineJoin.Miter;
                    dc.DrawLines(pen, items);
                    pen.Dispose();
                }
            }
        }

        /// <param name="dc">Graphics Object to draw on</param>
        void DrawCoherenceCurve(Graphics dc)
        {
            // Channel coherence is drawn only when enabled in settings and the mode is neither
            // AUTO_SPLINE nor AUTO_FRQRESP.
            if (_msrmtSettingsModel.IsCohEnabled && !this._stateMachine.IsInMode(PMMeasurementShow.AUTO_SPLINE) &&
                !this._stateMachine.IsInMode(PMMeasurementShow.AUTO_FRQRESP))
            {
                var selectedTrace = _capTraces.FirstOrDefault(trace => trace.IsSelected);
                // If a visible selected trace was the most recent selection, the channel's
                // coherence is suppressed; that trace may show its own coherence in
                // DrawCapturedTraceCurve instead.
                if (selectedTrace != null && !selectedTrace.IsHideGraph &&
                    selectedTrace.RecentSelectionType == RecentSelectionType.CapturedTrace)
                {
                    return;
                }
                if (SelectedChannel != null && SelectedChannel.CohCurveData.Count() > 1)
                {
                    // Fixed red at width 1.5, independent of the channel's line thickness.
                    Pen pen = new Pen(Color.Red, 1.5f);
                    pen.StartCap = LineCap.Flat;
                    pen.EndCap = LineCap.Flat;
                    pen.LineJoin = LineJoin.Miter;
                    dc.DrawLines(pen, SelectedChannel.CohCurveData);
                    pen.Dispose();
                }
            }
        }

        /// <param name="dc">Graphics Object to draw on</param>
        void DrawSelectedCapturedTrace(Graphics dc, bool extraThicknessRequired = false)
        {
            // Unlike DrawCurve, this picks the first trace that is both selected and visible.
            var capturedTrace = _capTraces.FirstOrDefault(d => d.IsHideGraph == false && d.IsSelected == true);
            if (capturedTrace == null) return;
            
            int thickness = capturedTrace.ChannelInfo.GraphLineThickness;
            if (extraThicknessRequired == true)
            {
                thickness += EXTRA_LINE_THICKNESS;
            }
            DrawCapturedTraceCurve(capturedTrace, thickness , dc);
        }

        /// <param name="dc">Graphics Object to draw on</param>
        void DrawNonSelectedCapturedTraces(Graphics dc)
        {
            // Visible unselected traces keep their base thickness and are never emphasized.
            var capturedTraces = _capTraces.Where(d => d.IsHideGraph == false && d.IsSelected == false);
            foreach(ITrace trace in capturedTraces)
            {
                DrawCapturedTraceCurve(trace, trace.ChannelInfo.GraphLineThickness, dc);
            }
        }

        /// <param name="capTrace">captured trace to draw</param>
        /// <param name="thickness">line thickness for the capTrace</param>
        /// <param name="dc">Graphics Object to draw on</param>
        void DrawCapturedTraceCurve(ITrace capTrace, float thickness, Graphics dc)
        {
            // A trace with null or empty CurveData draws nothing, including its coherence curve.
            if (capTrace.CurveData != null && capTrace.CurveData.Count() > 0)
            {
                Pen pen;
                foreach (PointF[] items in capTrace.CurveData)
                {
                    if (items.Count() > 1)
                    {
                        pen = new Pen(capTrace.ChannelInfo.DrawableColor, thickness);
                        pen.StartCap = LineCap.Flat;
                        pen.EndCap = LineCap.Flat;
                        pen.LineJoin = LineJoin.Miter;
                        dc.DrawLines(pen, items);
                        pen.Dispose();
                    }
                }

                // E.g. a trace whose RecentSelectionType is IQNetDevice still shows coherence when
                // the live channel is hidden, since nothing else would then display it.
                bool showCoherence = capTrace.RecentSelectionType == RecentSelectionType.CapturedTrace ||
                    (capTrace.RecentSelectionType == RecentSelectionType.IQNetDevice &&
                    SelectedChannel != null && SelectedChannel.IsHideGraph == true);
                // Only in AUTO_FO with coherence enabled, and only for the selected trace, so
                // unselected traces never show a coherence curve.
                if (this._stateMachine.IsInMode(PMMeasurementShow.AUTO_FO) && this._msrmtSettingsModel.IsCohEnabled)
                {
                    if (showCoherence && capTrace.IsSelected &&
                        capTrace.CohCurveData != null && capTrace.CohCurveData.Count() > 1)
                    {
                        Pen pen1 = new Pen(Color.Red, 1.5f);
                        pen1.StartCap = LineCap.Flat;
                        pen1.EndCap = LineCap.Flat;
                        pen1.LineJoin = LineJoin.Miter;
                        dc.DrawLines(pen1, capTrace.CohCurveData);
                        pen1.Dispose();
                    }
                }                
            }
        }        
    }
    #endregion Public member functions
}
