/*
 * Draws a strip of equal-width buttons for the graph named by GraphName and keeps it in step with
 * that graph's selection both ways. RedoGraph, or ResetChannelMapping for an EQ selector, fills
 * the entry list from the graph's bands or channels, and Draw lights each entry that matches the
 * stored channel and band. A click stores the clicked entry's selection and passes it to the graph
 * with this panel as sender. Calls to SetSelectedBand or SetSelectedChannel that name this panel
 * as sender are ignored. The graph is looked up through the parent form on each access, so it is
 * null until the panel sits on a TeltaNexFormBase and GraphName is set.
 */
namespace TELTANEX.VALRIBEX.Graphs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using TELTANEX.VALRIBEX.Controls;

    /// <summary>What a selector panel picks on its graph.</summary>
    public enum SelectorType
    {
        EQ,
        Channel
    }

    /// <summary>
    /// A row of buttons beside a graph: one per band of the graph's selected channel (EQ) or one
    /// per channel (Channel). A click selects on the graph; the graph's selection lights the
    /// matching button.
    /// </summary>
    [ToolboxName("Graph - Selector Panel")]
    [TeltaNexGraph]
    public class TeltaNexSelectorPanel : TeltaNexControl
    {
        /// <summary>
        /// One button: the label and colour it shows and the band and channel it selects; channel
        /// buttons carry Band -1.
        /// </summary>
        private class Entry
        {
            public string Label;
            public Color Color;
            public int Band;
            public int Channel;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        /// <summary>
        /// Both start at -1, so no button is lit until a selection arrives, unless an entry carries
        /// channel -1.
        /// </summary>
        private int _selectedBand = -1;
        private int _selectedChannel = -1;
        private string _graphName;

        public TeltaNexSelectorPanel()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            Size = new Size(300, 24);
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        public override string HappyClassName
        {
            get { return "Graph - Selector Panel"; }
        }

        [Category("General")]
        [DisplayName("Selector Type")]
        [Description("Whether the buttons pick the bands of the selected channel or the channels.")]
        public SelectorType SelectorType { get; set; }

        /// <summary>The name of the graph the panel works with.</summary>
        [Category("General")]
        [DisplayName("Graph Name")]
        public string GraphName
        {
            get { return _graphName; }
            // Rebuilds at once; while no graph is found, RedoGraph leaves the existing entries
            // untouched and only repaints.
            set { _graphName = value; RedoGraph(); }
        }

        private Control Graph
        {
            get
            {
                var form = ParentForm as TeltaNexFormBase;
                // Found by name on every access and never cached, so a renamed or replaced graph
                // is picked up on the next use.
                return (form == null || string.IsNullOrEmpty(_graphName)) ? null : form.FindChildControl(_graphName);
            }
        }

        /// <summary>Rebuilds the buttons from the graph's channels.</summary>
        public void RedoGraph()
        {
            var eq = Graph as TeltaNexEQGraph;
            if (eq != null)
            {
                // An EQ selector shows the bands of the graph's selected channel; a Channel
                // selector gets one entry per channel with Band -1.
                if (SelectorType == SelectorType.EQ)
                    ResetChannelMapping(eq.SelectedChannel);
                else
                {
                    _entries.Clear();
                    foreach (EQChannel ch in eq.Channels)
                        _entries.Add(new Entry { Label = ch.ChannelLabel, Color = ch.ChannelColor, Band = -1, Channel = ch.ChannelNumber });
                }
            }
            var dyn = Graph as TeltaNexDynProcessorGraph;
            if (dyn != null)
            {
                _entries.Clear();
                foreach (TeltaNexDynChannel ch in dyn.Channels)
                    _entries.Add(new Entry { Label = ch.ChannelLabel, Color = ch.ChannelColor, Band = -1, Channel = ch.ChannelNumber - 1 });
            }
            Invalidate();
        }

        /// <summary>An EQ selector shows the bands of the given channel.</summary>
        public void ResetChannelMapping(EQChannel channel)
        {
            // A Channel selector keeps its entries, so this call cannot wipe its channel buttons.
            if (SelectorType != SelectorType.EQ)
                return;
            _entries.Clear();
            if (channel != null && channel.Curves != null)
            {
                var graph = channel.ParentGraph;
                foreach (TeltaNexEQCurve curve in channel.Curves)
                {
                    // Skips null curves, and skips crossover curves when the graph turns
                    // BandpassInSelector off; with no parent graph, crossovers are kept.
                    if (curve == null || (curve is TeltaNexCrossoverCurve && graph != null && !graph.BandpassInSelector))
                        continue;
                    _entries.Add(new Entry { Label = curve.CurveLabel, Color = curve.Color, Band = curve.BandNumber, Channel = channel.ChannelNumber });
                }
            }
            Invalidate();
        }

        public void SetSelectedBand(int bandNumber, int channelNumber, Control sender)
        {
            if (sender == this)
                return;
            _selectedBand = bandNumber;
            _selectedChannel = channelNumber;
            Invalidate();
        }

        public void SetSelectedChannel(int channelNumber, Control sender)
        {
            if (sender == this)
                return;
            // Only the channel changes; in an EQ selector a band button stays lit only if the
            // stored band still matches.
            _selectedChannel = channelNumber;
            Invalidate();
        }

        private Rectangle ButtonRect(int i)
        {
            // With Width 300 and 4 entries each button is 75 wide, at x 0, 75, 150 and 225; the
            // division leaves any remainder unused at the right, and an empty list avoids dividing
            // by zero.
            int w = _entries.Count == 0 ? Width : Width / _entries.Count;
            return new Rectangle(i * w, 0, w - 1, Height - 1);
        }

        private bool IsLit(Entry e)
        {
            // A Channel selector compares the channel alone, while an EQ selector needs both band
            // and channel to match.
            return e.Channel == _selectedChannel && (SelectorType == SelectorType.Channel || e.Band == _selectedBand);
        }

        public override void Draw(Graphics g)
        {
            g.Clear(BackColor);
            for (int i = 0; i < _entries.Count; i++)
            {
                Entry e = _entries[i];
                Rectangle r = ButtonRect(i);
                bool lit = IsLit(e);
                // A lit button is filled with its colour and labelled in BackColor; an unlit one
                // is only outlined and labelled in ForeColor.
                using (var fill = new SolidBrush(lit ? e.Color : BackColor))
                using (var pen = new Pen(e.Color))
                using (var text = new SolidBrush(lit ? BackColor : ForeColor))
                {
                    g.FillRectangle(fill, r);
                    g.DrawRectangle(pen, r);
                    var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                    g.DrawString(e.Label ?? "", Font, text, r, sf);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draw clears the whole surface itself, so the base paint is not run.
            Draw(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            for (int i = 0; i < _entries.Count; i++)
            {
                // Rectangles are one pixel narrower than the step and Contains excludes the right
                // edge, so clicks on the last column of a button, or past the last button, select
                // nothing.
                if (!ButtonRect(i).Contains(e.Location))
                    continue;
                Entry entry = _entries[i];
                // Stored here first, because a selection that comes back naming this panel as
                // sender is ignored and would not light the button.
                _selectedChannel = entry.Channel;
                _selectedBand = entry.Band;
                var eq = Graph as TeltaNexEQGraph;
                if (eq != null)
                {
                    if (SelectorType == SelectorType.EQ)
                        eq.SetSelectedCurve(entry.Band, entry.Channel, this);
                    else
                        eq.SetSelectedChannel(entry.Channel, this);
                }
                var dyn = Graph as TeltaNexDynProcessorGraph;
                if (dyn != null)
                    dyn.SetSelectedChannel(entry.Channel, this);
                Invalidate();
                break;
            }
        }
    }
}
