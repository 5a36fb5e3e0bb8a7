/*
 * Provides design-time editing of a TeltaNexSlider. While the slider is selected and not locked,
 * it paints grab handles around the knob, at both channel ends and for the channel centre line,
 * and lets the user drag them. Each paint stores the handle rectangles in sliLocs. OnSetCursor and
 * OnMouseDragBegin hit-test the mouse against those stored rectangles, so a handle responds only
 * after it has been painted. A drag takes a snapshot of the knob size and channel values, and
 * OnMouseDragMove rewrites the slider's properties live from the mouse offset. OnMouseDragEnd then
 * restores the snapshot on cancel, or commits the values through property descriptors and records
 * an undo entry for a size change.
 */
using TELTANEX.VALRIBEX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TELTANEX.VALRIBEX.Controls
{
    public class SliderDesigner:TeltaNexBaseDesigner
    {

        /// <summary>
        /// Identifies a grab handle. None means the point is over no handle, and each other value
        /// appears exactly once in sliLocs.
        /// </summary>
        enum nubLoc
        {
            None,
            UL,
            UC,
            UR,
            L,
            R,
            LL,
            LC,
            LR,
            ST, // Slider Top
            SB, // Slider Bottom
            CT, // Center Line
        }
        /// <summary>
        /// Pairs one handle's hit rectangle with its identity. The rectangle is overwritten on
        /// every adornment paint, so hit-testing uses the position last drawn.
        /// </summary>
        private class nubEnt
        {
            public Rectangle rec;
            public nubLoc loc;
            public nubEnt()
            { }
        }
        /// <summary>
        /// Holds eleven slots, one per nubLoc value except None. IsPointOverAnAdornment scans them
        /// in index order, so where rectangles overlap the lower index wins.
        /// </summary>
        nubEnt[] sliLocs = new nubEnt[11];
        /// <summary>
        /// Holds the handle being dragged, or None when the current drag belongs to the base
        /// designer. OnPaintAdornments also reads it to choose which percentage readout to draw.
        /// </summary>
        private nubLoc dragMode;
        /// <summary>
        /// Stored in client coordinates. Each move measures its offset from this point rather than
        /// from the previous move, so small steps do not accumulate rounding.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// Snapshot taken in OnMouseDragBegin. It is the base for the size arithmetic during the
        /// drag and the value restored when the drag is cancelled.
        /// </summary>
        Size startSize;
        /// <summary>
        /// Holds ChannelEndPoint at drag start, while startBottom holds ChannelStartPoint; the
        /// channel and centre-line cases add the mouse offset to these.
        /// </summary>
        Point startTop;
        Point startBottom;
        /// <summary>
        /// The three channel fractions at drag start, used only to restore them on a cancelled
        /// drag.
        /// </summary>
        float startEnd, startStart, startCenter;


        /// <summary>
        /// Built once in Initialize; Verbs hands out this same collection on every call.
        /// </summary>
        DesignerVerb[] verbs = new DesignerVerb[2];
        DesignerVerbCollection verbCollection;
        /// <summary>
        /// Creates the two verbs, subscribes to selection changes (unsubscribed in Dispose) and
        /// allocates the handle table before any paint can use it.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            verbs[0] = new DesignerVerb("Reset Cap Size", new EventHandler(this.ResetSlider));
            verbs[1] = new DesignerVerb("Reset Channel Properties", new EventHandler(this.ResetChannel));
            verbCollection = new DesignerVerbCollection(verbs);
            // If the selection service is missing, OnSelectionChanged is never attached and this
            // designer never changes EditMode itself.
            ISelectionService isvc = (ISelectionService)GetService(typeof(ISelectionService));
            if (isvc != null)
            {
                isvc.SelectionChanged += OnSelectionChanged;
            }
            // Every slot must be non-null, because IsPointOverAnAdornment reads ne.rec from each
            // entry without a null check.
            for (int i=0;i<sliLocs.Length;i++)
            {
                sliLocs[i] = new nubEnt();
            }
                // Empty rectangles contain no point, so no handle can be hit before the first
                // adornment paint. The index assigned to each handle here must match the index
                // OnPaintAdornments writes its rectangle to.
                sliLocs[0].rec = new Rectangle();
                sliLocs[0].loc = nubLoc.UL;
                sliLocs[1].rec = new Rectangle();
                 sliLocs[1].loc = nubLoc.UC;
                sliLocs[2].rec = new Rectangle();
                sliLocs[2].loc = nubLoc.UR;
                sliLocs[3].rec = new Rectangle();
                 sliLocs[3].loc = nubLoc.LL;
                sliLocs[4].rec = new Rectangle();
                 sliLocs[4].loc = nubLoc.LC;
                sliLocs[5].rec = new Rectangle();
                sliLocs[5].loc = nubLoc.LR;
                sliLocs[6].rec = new Rectangle();
                 sliLocs[6].loc = nubLoc.L;
                sliLocs[7].rec = new Rectangle();
                 sliLocs[7].loc = nubLoc.R;
                sliLocs[8].rec = new Rectangle();
                sliLocs[8].loc = nubLoc.SB;
                sliLocs[9].rec = new Rectangle();
                 sliLocs[9].loc = nubLoc.ST;
                sliLocs[10].rec = new Rectangle();
                 sliLocs[10].loc = nubLoc.CT;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // cleanup any publically exposed properties here:
                verbCollection.Clear();

                // Unhooking matters because the service keeps a delegate to this designer and
                // would otherwise go on calling OnSelectionChanged after disposal.
                ISelectionService isvc = (ISelectionService)GetService(typeof(ISelectionService));
                if (isvc != null)
                {
                    isvc.SelectionChanged -= OnSelectionChanged;
                }
            }
            base.Dispose(disposing);
        }
        //----------------------------------------------------------------------
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Edit mode holds only while this designer's own component is among the selected
            // objects (compared by reference) and the Locked selection rule is clear. A locked or
            // unselected slider shows no handles and ignores handle hits.
            bool isSelected = false;
            ISelectionService isvc = (ISelectionService)GetService(typeof(ISelectionService));
            if (isvc != null)
            {
                System.Collections.ICollection selComps = isvc.GetSelectedComponents();
                foreach (object selObj in selComps)
                {
                    if (selObj == Component)
                    {
                        isSelected = true;
                        break;
                    }
                }
            }
            EditMode = isSelected && (SelectionRules & System.Windows.Forms.Design.SelectionRules.Locked) == 0;
            // Only a slider that has just become selected is repainted here, so that its handles
            // appear.
            if (isSelected)
            {
                TeltaNexSlider hs = (TeltaNexSlider)Control;
               hs.InvalidateEx();
            }

        }

        //----------------------------------------------------------------------
        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
            TeltaNexSlider hs = (TeltaNexSlider)Control;
            int x, y;
            Graphics g = pe.Graphics;
            // Outside edit mode nothing is drawn and no rectangle is updated. Stale rectangles
            // stay, but IsPointOverAnAdornment returns None before it looks at them.
            if(EditMode)
            {
            if (hs.Orientation == SliderOrientation.Vertical)
            {
                // In the vertical case the knob centre sits InitialValue of the channel length
                // above ChannelStartPoint, and at ChannelCenter of the control width across.
                // Example: start Y 200, length 150, InitialValue 0.5, knob 40x30, width 60, centre
                // 0.5 gives y = 200 - 75 - 15 = 110 and x = 30 - 20 = 10 as the knob's top-left
                // corner.
                Point p = hs.ChannelStartPoint;
                y = p.Y;
               y -=(int)(hs.ChannelLength * hs.InitialValue);
                y -= hs.KnobSize.Height / 2;
                x = (int)(hs.Width * hs.ChannelCenter);
                x -= hs.KnobSize.Width / 2;
                SolidBrush sb = new SolidBrush(Color.Gray);
                Pen pen = new Pen(sb, 1.0f);
                // FaderCapBias moves the outline and all eight knob handles together, so they
                // follow the knob as it is drawn.
                x += hs.FaderCapBias.X;
                y += hs.FaderCapBias.Y;
                // The outline is one pixel larger on every side, so it surrounds the knob instead
                // of covering its edge.
                g.DrawRectangle(pen, x - 1, y - 1, hs.KnobSize.Width+2,hs.KnobSize.Height+2);
                // Stepping back 4 pixels makes each 7x7 handle straddle the outline. Indices 0 to
                // 7 then receive, in order, the top corners and top middle, the bottom corners and
                // bottom middle, and the two middle sides.
                x -= 4;
                y -= 4;
                Color purp = Color.FromArgb(180, 180, 240);
                Rectangle rec = new Rectangle(x, y, 7, 7);
                DrawNubbin(g, rec, purp);
                sliLocs[0].rec = rec;
                rec.X = x + hs.KnobSize.Width / 2;
                DrawNubbin(g, rec, purp);
                sliLocs[1].rec = rec;
                rec.X = x + hs.KnobSize.Width + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[2].rec = rec;
                rec.X = x;
                rec.Y = y + hs.KnobSize.Height + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[3].rec = rec;
                rec.X = x + hs.KnobSize.Width / 2;
                DrawNubbin(g, rec, purp);
                sliLocs[4].rec = rec;
                rec.X = x + hs.KnobSize.Width + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[5].rec = rec;
                rec.X = x;
                rec.Y = y + hs.KnobSize.Height / 2+1;
                DrawNubbin(g, rec, purp);
                sliLocs[6].rec = rec;
                rec.X = x + hs.KnobSize.Width + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[7].rec = rec;
                Point ps, pe2;
                Color red = Color.FromArgb(240, 180, 180);
                // Each channel-end handle is a 10x8 block that starts one pixel right of its
                // channel point and is centred on that point vertically. Index 8 sits at the start
                // point and index 9 at the end point.
                ps = hs.ChannelStartPoint;
                pe2 = hs.ChannelEndPoint;
                x = ps.X + 1;
                y = ps.Y - 4;
                rec = new Rectangle(x, y, 10, 8);
                ChanNubbin(g, rec, red);
                sliLocs[8].rec = rec;
                rec.Y = pe2.Y - 4;
                ChanNubbin(g, rec, red);
                sliLocs[9].rec = rec;
                Color yell = Color.FromArgb(240, 240, 180);

                   // The centre-line handle is 16x8, centred horizontally on the end point's X and
                   // placed 20 pixels below the end point.
                   x = pe2.X-8;
                   y = pe2.Y+20;
                   rec = new Rectangle(x, y, 16, 8);
                   AlignNubbin(g, rec, yell);
                   sliLocs[10].rec = rec;

                // While a channel handle is dragged, its current fraction is printed in small
                // white text. The percent format multiplies by 100, so 0.75 shows as "75.00 %".
                // The end value goes at the top left, the start value near the bottom and the
                // centre value near the top middle.
                if (dragMode == nubLoc.ST)
                {
                    Font f = new Font("Arial", 7);
                    SolidBrush sb1 = new SolidBrush(Color.White);
                    g.DrawString(hs.ChannelEnd.ToString("#.00 %"), f, sb1, 1, 1);
                }
                if (dragMode == nubLoc.SB)
                {
                    Font f = new Font("Arial", 7);
                    SolidBrush sb1 = new SolidBrush(Color.White);
                    g.DrawString(hs.ChannelStart.ToString("#.00 %"), f, sb1, 1, hs.Height - 12);
                }
                if (dragMode == nubLoc.CT)
                {
                    Font f = new Font("Arial", 7);
                    SolidBrush sb1 = new SolidBrush(Color.White);
                    g.DrawString(hs.ChannelCenter.ToString("#.00 %"), f, sb1, hs.Width / 2-10, 1);
                }
            }
            else
            {
                // The horizontal case mirrors the vertical one. The knob centre lies InitialValue
                // of the channel length to the right of ChannelStartPoint and at ChannelCenter of
                // the control height, and the eight knob handles are placed with the same offsets.
                Point p = hs.ChannelStartPoint;
                x = p.X;
                x += (int)(hs.ChannelLength * hs.InitialValue);
                x -= hs.KnobSize.Width / 2;
                y = (int)(hs.Height * hs.ChannelCenter);
                y -= hs.KnobSize.Height / 2;
                SolidBrush sb = new SolidBrush(Color.Gray);
                Pen pen = new Pen(sb, 1.0f);
                x += hs.FaderCapBias.X;
                y += hs.FaderCapBias.Y;
                g.DrawRectangle(pen, x - 1, y - 1, hs.KnobSize.Width + 2, hs.KnobSize.Height + 2);
                x -= 4;
                y -= 4;
                Color purp = Color.FromArgb(180, 180, 240);
                Rectangle rec = new Rectangle(x, y, 7, 7);
                DrawNubbin(g, rec, purp);
                sliLocs[0].rec = rec;
                rec.X = x + hs.KnobSize.Width / 2;
                DrawNubbin(g, rec, purp);
                sliLocs[1].rec = rec;
                rec.X = x + hs.KnobSize.Width + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[2].rec = rec;
                rec.X = x;
                rec.Y = y + hs.KnobSize.Height + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[3].rec = rec;
                rec.X = x + hs.KnobSize.Width / 2;
                DrawNubbin(g, rec, purp);
                sliLocs[4].rec = rec;
                rec.X = x + hs.KnobSize.Width + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[5].rec = rec;
                rec.X = x;
                rec.Y = y + hs.KnobSize.Height / 2 + 1;
                DrawNubbin(g, rec, purp);
                sliLocs[6].rec = rec;
                rec.X = x + hs.KnobSize.Width + 2;
                DrawNubbin(g, rec, purp);
                sliLocs[7].rec = rec;
                Point ps, pe2;
                Color red = Color.FromArgb(240, 180, 180);
                ps = hs.ChannelStartPoint;
                pe2 = hs.ChannelEndPoint;
                // Here each channel handle is 8x10, centred horizontally on its channel point and
                // starting one pixel below it. The centre handle is 8x16, lies 20 pixels left of
                // the end point and is centred on it vertically. No percentage readout is drawn in
                // this orientation.
                x = ps.X - 4;
                y = ps.Y + 1;
                rec = new Rectangle(x, y, 8, 10);
                ChanNubbin(g, rec, red);
                sliLocs[8].rec = rec;
                rec.X = pe2.X - 4;
                ChanNubbin(g, rec, red);
                sliLocs[9].rec = rec;
                Color yell = Color.FromArgb(240, 240, 180);

                x = pe2.X - 20;
                y = pe2.Y - 8;
                rec = new Rectangle(x, y, 8, 16);
                AlignNubbin(g, rec, yell);
                sliLocs[10].rec = rec;
            }
            }

        }
        //----------------------------------------------------------------------
        protected override void OnSetCursor()
        {
            TeltaNexSlider hs = (TeltaNexSlider)Control;
            // Cursor.Position is in screen coordinates, so it is converted to the slider's client
            // space, where the handle rectangles were recorded.
            Point p = Control.PointToClient(Cursor.Position);
            nubLoc nl = IsPointOverAnAdornment(p);
            // Over a handle the method returns without calling the base, so the resize cursor
            // chosen here stays in place; anywhere else the base designer sets the cursor. Corner
            // handles get diagonal cursors and mid-edge handles get straight ones.
            if (nl != nubLoc.None)
            {
            switch (nl)
            {
                default:
                    return;
                case nubLoc.UL:
                    Cursor.Current = Cursors.SizeNWSE;
                    return;
                case nubLoc.UC:
                    Cursor.Current = Cursors.SizeNS;
                    return;
                case nubLoc.UR:
                    Cursor.Current = Cursors.SizeNESW;
                    return;
                case nubLoc.LL:
                    Cursor.Current = Cursors.SizeNESW;
                    return;
                case nubLoc.LC:
                    Cursor.Current = Cursors.SizeNS;
                    return;
                case nubLoc.LR:
                    Cursor.Current = Cursors.SizeNWSE;
                    return;
                case nubLoc.L:
                    Cursor.Current = Cursors.SizeWE;
                    return;
                case nubLoc.R:
                    Cursor.Current = Cursors.SizeWE;
                    return;
                // Channel-end handles move along the channel, so their cursor follows the
                // orientation. The centre-line handle below moves across the channel and gets the
                // opposite cursor.
                case nubLoc.ST:
                    if(hs.Orientation == SliderOrientation.Vertical)
                    Cursor.Current = Cursors.SizeNS;
                    else
                        Cursor.Current = Cursors.SizeWE;
                    return;
                case nubLoc.SB:
                    if (hs.Orientation == SliderOrientation.Vertical)
                        Cursor.Current = Cursors.SizeNS;
                    else
                        Cursor.Current = Cursors.SizeWE;
                    return;
                case nubLoc.CT:
                    if (hs.Orientation == SliderOrientation.Vertical)
                        Cursor.Current = Cursors.SizeWE;
                    else
                        Cursor.Current = Cursors.SizeNS;
                    return;
            }
            }
            base.OnSetCursor();
        }

        //----------------------------------------------------------------------
        private nubLoc IsPointOverAnAdornment(Point p)
        {
            // Outside edit mode no point counts as a handle, even though old rectangles are still
            // stored.
            if(!EditMode)
            { return nubLoc.None; }
            foreach(nubEnt ne in sliLocs)
            {
                if(ne.rec.Contains(p))
                { return ne.loc; }
            }
            return nubLoc.None;
        }
        /// <summary>
        /// Fills the rectangle and outlines it in black. GDI+ draws the outline one pixel past the
        /// right and bottom edges, so a 7x7 handle covers 8x8 pixels.
        /// </summary>
        private void DrawNubbin(Graphics g, Rectangle r, Color c)
        {
            SolidBrush sb = new SolidBrush(c);
            SolidBrush sb2 = new SolidBrush(Color.Black);
            Pen p = new Pen(sb2, 1.0f);
            g.FillRectangle(sb, r);
            g.DrawRectangle(p, r);
        }
        //----------------------------------------------------------------------
        //
        // This routine draws a channel nubbin with a pointed front
        // and a square back portion.
        // The register position (r) is for the outside left/top corner
        //
        private void ChanNubbin(Graphics g, Rectangle r, Color c)
        {
            TeltaNexSlider hs = (TeltaNexSlider)Control;
            SolidBrush sb = new SolidBrush(c);
            SolidBrush sb2 = new SolidBrush(Color.Black);

            // In the vertical case the five points make a pentagon with its tip at the left middle
            // and a square back on the right, with a fixed 4-pixel tip depth. Because painting
            // starts the rectangle one pixel past the channel point, the tip sits next to that
            // point.
            Point[] pts = new Point[5];
            int halfHeight, halfWidth;
            if (hs.Orientation == SliderOrientation.Vertical)
            {
                halfHeight = r.Height / 2;
                pts[0] = new Point(r.X, r.Y + halfHeight);
                pts[1] = new Point(r.X + 4, r.Y);
                pts[2] = new Point(r.X + r.Width, r.Y);
                pts[3] = new Point(r.X + r.Width, r.Y + r.Height);
                pts[4] = new Point(r.X + 4, r.Y + r.Height);
            }
            else
            {
                // In the horizontal case the tip is at the top middle and the square back runs
                // along the bottom edge.
                halfWidth = r.Width / 2;
                pts[0] = new Point(r.X + halfWidth, r.Y);
                pts[1] = new Point(r.X, r.Y + 4);
                pts[2] = new Point(r.X, r.Y + r.Height);
                pts[3] = new Point(r.X + r.Width, r.Y + r.Height);
                pts[4] = new Point(r.X + r.Width, r.Y + 4);
            }
            Pen p = new Pen(sb2, 1.0f);
            g.FillPolygon(sb, pts);
           g.DrawPolygon(p, pts);
        }
        //----------------------------------------------------------------------
        //
        // This routine draws an align nubbin.  The sizing rectangle sent in
        // is 16x8 (or 8x16).
        //
        private void AlignNubbin(Graphics g, Rectangle r, Color c)
        {
            TeltaNexSlider hs = (TeltaNexSlider)Control;
            SolidBrush sb = new SolidBrush(c);
            SolidBrush sb2 = new SolidBrush(Color.Black);

            // In the vertical case the ten-point outline runs along the top, dips to a point at
            // mid-height in the middle and rises again, and the bottom mirrors this, so two
            // notches meet at the centre. The X offsets 4, 8, 12 and 16 are fixed, so only a
            // 16-wide rectangle is filled exactly.
            Point[] pts = new Point[10];
            int halfHeight, halfWidth;
            if (hs.Orientation == SliderOrientation.Vertical)
            {
                halfHeight = r.Height / 2;
                pts[0] = new Point(r.X, r.Y);
                pts[1] = new Point(r.X + 4, r.Y);
                pts[2] = new Point(r.X + 8, r.Y + halfHeight);
                pts[3] = new Point(r.X + 12, r.Y);
                pts[4] = new Point(r.X + 16, r.Y);
                pts[5] = new Point(r.X + 16, r.Y + r.Height);
                pts[6] = new Point(r.X + 12, r.Y + r.Height);
                pts[7] = new Point(r.X + 8, r.Y + halfHeight);
                pts[8] = new Point(r.X + 4, r.Y + r.Height);
                pts[9] = new Point(r.X , r.Y + r.Height);
            }
            else
            {
                // In the horizontal case the notches come in from the left and right edges and
                // meet at Y + 8, with fixed Y offsets that fit a 16-high rectangle.
                halfWidth = r.Width / 2;
                pts[0] = new Point(r.X, r.Y);
                pts[1] = new Point(r.X, r.Y + 4);
                pts[2] = new Point(r.X + halfWidth, r.Y + 8);
                pts[3] = new Point(r.X , r.Y + 12);
                pts[4] = new Point(r.X, r.Y + 16);
                pts[5] = new Point(r.X +r.Width, r.Y + 16);
                pts[6] = new Point(r.X +r.Width, r.Y + 12);
                pts[7] = new Point(r.X + halfWidth, r.Y + 8);
                pts[8] = new Point(r.X +r.Width, r.Y + 4);
                pts[9] = new Point(r.X +r.Width, r.Y );
            }
            Pen p = new Pen(sb2, 1.0f);
            g.FillPolygon(sb, pts);
            g.DrawPolygon(p, pts);
        }
        //----------------------------------------------------------------------
        protected override void OnMouseDragBegin(int x, int y)
        {
            TeltaNexSlider hs = (TeltaNexSlider)Control;
            // The drag coordinates arrive in screen space and are converted to client space to
            // match the handle rectangles.
            Point p = hs.PointToClient(new Point(x, y));
            nubLoc nl = IsPointOverAnAdornment(p);
            // dragMode is set even when no handle is hit. It is then None for base drags, and
            // OnMouseDragMove and OnMouseDragEnd pass those drags through.
            dragMode = nl;
            if (nl == nubLoc.None || !EditMode)
            {   // Not in a repositioning drag...
                base.OnMouseDragBegin(x, y);
                return;
            }

            // Every value that a move can change, or that a cancel must restore, is captured
            // before the first move.
            dragStart = p;
            startSize = hs.KnobSize;
            startTop = hs.ChannelEndPoint;
            startBottom = hs.ChannelStartPoint;
            startEnd = hs.ChannelEnd;
            startStart = hs.ChannelStart;
            startCenter = hs.ChannelCenter;
           hs.InvalidateEx();
        }
        //--------------------------------------------------------------------
        // Utility routine to push the current property values through the designer.
        private void RefreshProperties()
        {
            // Writes each listed property back with its own current value through its property
            // descriptor, so the change passes through the designer rather than only through the
            // control's setter. Each name must match a slider property, or the lookup yields null
            // and SetValue fails.
            TeltaNexSlider hs = (TeltaNexSlider)Control;
            PropertyDescriptor pdProp = TypeDescriptor.GetProperties(hs)["BackColor"];
            pdProp.SetValue(hs, hs.BackColor);
            pdProp = TypeDescriptor.GetProperties(hs)["ChannelColor"];
            pdProp.SetValue(hs, hs.ChannelColor);
            pdProp = TypeDescriptor.GetProperties(hs)["ChannelCenter"];
            pdProp.SetValue(hs, hs.ChannelCenter);
            pdProp = TypeDescriptor.GetProperties(hs)["ChannelStart"];
            pdProp.SetValue(hs, hs.ChannelStart);
            pdProp = TypeDescriptor.GetProperties(hs)["ChannelEnd"];
            pdProp.SetValue(hs, hs.ChannelEnd);
            pdProp = TypeDescriptor.GetProperties(hs)["ChannelWidth"];
            pdProp.SetValue(hs, hs.ChannelWidth);
            pdProp = TypeDescriptor.GetProperties(hs)["KnobImageInfo"];
            pdProp.SetValue(hs, hs.KnobImageInfo);
            pdProp = TypeDescriptor.GetProperties(hs)["MajorTickColor"];
            pdProp.SetValue(hs, hs.MajorTickColor);
            pdProp = TypeDescriptor.GetProperties(hs)["MinorTickColor"];
            pdProp.SetValue(hs, hs.MinorTickColor);
        }
        //----------------------------------------------------------------------
        protected override void OnMouseDragMove(int x, int y)
        {
            TeltaNexSlider hs = (TeltaNexSlider)Control;
            Point p = hs.PointToClient(new Point(x, y));
            // The offset is taken from the drag start, not from the last move.
            Size ds = new Size(p.X - dragStart.X, p.Y - dragStart.Y);
            int width, height, amt;
            float fnum;
            // For knob handles the size changes by twice the offset, because the knob is drawn
            // centred on its position: the grabbed edge follows the mouse and the opposite edge
            // moves the other way. Width and height never drop below 20. Example: start width 40
            // with R dragged 5 right gives 50, and L dragged 5 left also gives 50.
            switch (dragMode)
            {
                case nubLoc.R:
                    width = startSize.Width+2*ds.Width;
                    width = Math.Max(20, width);
                    hs.KnobSize = new Size(width, hs.KnobSize.Height);
                    return;
                case nubLoc.L:
                    width = startSize.Width-  2*ds.Width;
                    width = Math.Max(20, width);
                    hs.KnobSize = new Size(width, hs.KnobSize.Height);
                    return;
                case nubLoc.UC:
                    height = startSize.Height - 2* ds.Height;
                    height = Math.Max(20, height);
                    hs.KnobSize = new Size(hs.KnobSize.Width, height);
                    return;
                case nubLoc.LC:
                    height = startSize.Height + 2 * ds.Height;
                    height = Math.Max(20, height);
                    hs.KnobSize = new Size(hs.KnobSize.Width, height);
                    return;
                case nubLoc.UL:
                    width = startSize.Width-2*ds.Width;
                    width = Math.Max(20, width);
                    height = startSize.Height - 2*ds.Height;
                    height = Math.Max(20, height);
                    hs.KnobSize = new Size(width, height);
                    return;
                case nubLoc.UR:
                    width = startSize.Width+2*ds.Width;
                    width = Math.Max(20, width);
                    height = startSize.Height - 2* ds.Height;
                    height = Math.Max(20, height);
                    hs.KnobSize = new Size(width, height);
                    return;
                case nubLoc.LL:
                    width = startSize.Width -2* ds.Width;
                    width = Math.Max(20, width);
                    height = startSize.Height + 2* ds.Height;
                    height = Math.Max(20, height);
                    hs.KnobSize = new Size(width, height);
                    return;
                case nubLoc.LR:
                    width = startSize.Width + 2*ds.Width;
                    width = Math.Max(20, width);
                    height = startSize.Height + 2* ds.Height;
                    height = Math.Max(20, height);
                    hs.KnobSize = new Size(width, height);
                    return;
                case nubLoc.ST:
                    // ChannelEnd becomes the dragged point's distance above the bottom margin
                    // divided by the usable height (Height minus ChannelTop and ChannelBottom),
                    // clamped to 0.5..0.99. Example: Height 300 with margins of 10 and 10, start
                    // end-point Y 50 dragged 20 up gives tempY 30, amt 300 - 30 - 10 = 260, and
                    // 260 / 280 ≈ 0.93.
                    if (hs.Orientation == SliderOrientation.Vertical)
                    {
                        int tempY = startTop.Y + ds.Height;
                        int fullHeight = hs.Height - (hs.ChannelTop + hs.ChannelBottom);
                        amt = hs.Height - tempY - hs.ChannelBottom;
                        fnum = ((float)amt / (float)fullHeight);
                        fnum = (float)Math.Max(0.5, fnum);
                        fnum = (float)Math.Min(0.99, fnum);
                        hs.ChannelEnd = fnum;
                        return;
                    }
                    else
                    {
                        // In the horizontal case the distance is measured from ChannelTop across
                        // the width minus both margins, with the same 0.5..0.99 clamp.
                        int tempX = startTop.X+ ds.Width;
                        int fullWidth = hs.Width - (hs.ChannelTop + hs.ChannelBottom);
                        amt = tempX - hs.ChannelTop;
                        fnum = ((float)amt / (float)fullWidth);
                        fnum = (float)Math.Max(0.5, fnum);
                        fnum = (float)Math.Min(0.99, fnum);
                        hs.ChannelEnd = fnum;
                        return;
                    }

                // ChannelStart uses the same formula but is clamped to 0.01..0.50, while
                // ChannelEnd cannot fall below 0.5, so the start handle never passes the end
                // handle.
                case nubLoc.SB:
                    if (hs.Orientation == SliderOrientation.Vertical)
                    {
                        int tempY = startBottom.Y + ds.Height;
                        int fullHeight = hs.Height - (hs.ChannelTop + hs.ChannelBottom);
                        amt = hs.Height - tempY - hs.ChannelBottom;
                        fnum = ((float)amt / (float)fullHeight);
                        fnum = (float)Math.Max(0.01, fnum);
                        fnum = (float)Math.Min(0.50, fnum);
                        hs.ChannelStart = fnum;
                        return;
                    }
                    else
                    {
                        // In the horizontal case the start distance is measured from ChannelBottom
                        // across the same reduced width.
                        int tempX = startBottom.X + ds.Width;
                        int fullWidth = hs.Width - (hs.ChannelTop + hs.ChannelBottom);
                        amt = tempX - hs.ChannelBottom;
                        fnum = ((float)amt/ (float)fullWidth);
                        fnum = (float)Math.Max(0.01, fnum);
                        fnum = (float)Math.Min(0.50, fnum);
                        hs.ChannelStart = fnum;
                        return;
                    }

                // The centre line is the channel start point moved by the offset across the
                // channel, divided by the control's width (vertical) or height (horizontal), and
                // clamped to 0.01..0.99. Example: width 60 with start X 30 dragged 6 right gives
                // 36 / 60 = 0.6.
                case nubLoc.CT:
                    if (hs.Orientation == SliderOrientation.Vertical)
                    {
                        int tempX = startBottom.X + ds.Width;
                        fnum = (float)tempX / (float)hs.Width;
                        fnum = (float)Math.Max(0.01, fnum);
                        fnum = (float)Math.Min(0.99, fnum);
                        hs.ChannelCenter = fnum;
                        return;
                    }
                    else
                    {
                        int tempY = startBottom.Y + ds.Height;
                        fnum = (float)tempY / (float)hs.Height;
                        fnum = (float)Math.Max(0.01, fnum);
                        fnum = (float)Math.Min(0.99, fnum);
                        hs.ChannelCenter = fnum;
                        return;
                    }
            }
            // Reached only for dragMode None, because every handle case returns before this point.
            base.OnMouseDragMove(x, y);
        }
        //----------------------------------------------------------------------
        protected override void OnMouseDragEnd(bool cancel)
        {
            // Base drags skip all handle handling and go straight to the base designer.
            if (dragMode != nubLoc.None)
            {
                TeltaNexSlider hs = (TeltaNexSlider)Control;
                if (cancel)
                {
                    // A cancelled drag puts the values of its start back.
                    hs.KnobSize = startSize;
                    hs.ChannelEnd = startEnd;
                    hs.ChannelStart = startStart;
                    hs.ChannelCenter = startCenter;
                    dragMode = nubLoc.None;
                    hs.InvalidateEx();
                    base.OnMouseDragEnd(cancel);
                    return;
                }
                // The final values are committed through property descriptors so that the designer
                // sees them. An undo entry is added below only when the knob size changed;
                // channel-only drags get none here.
                PropertyDescriptor pdProp = TypeDescriptor.GetProperties(hs)["KnobSize"];
                pdProp.SetValue(hs, hs.KnobSize);
                pdProp = TypeDescriptor.GetProperties(hs)["ChannelEnd"];
                pdProp.SetValue(hs, hs.ChannelEnd);
                pdProp = TypeDescriptor.GetProperties(hs)["ChannelStart"];
                pdProp.SetValue(hs, hs.ChannelStart);
                pdProp = TypeDescriptor.GetProperties(hs)["ChannelCenter"];
                pdProp.SetValue(hs, hs.ChannelCenter);
                if (startSize != hs.KnobSize)
                {
                    // The slider's Container is cast to IDesignerHost to reach the undo service.
                    // If that service is absent, the size change stays but no undo entry is made.
                    IDesignerHost dh = (IDesignerHost)hs.Container;
                    IUndoControl iUndo = (IUndoControl)dh.GetService(typeof(IUndoControl));
                    if (iUndo != null)
                    { iUndo.CreatePropertyChangedAction(hs, "Fader Cap Size", startSize, hs.KnobSize); }
                }
                // Cleared so that later paints show no readout and the next drag starts from None.
                dragMode = nubLoc.None;
            }
            base.OnMouseDragEnd(cancel);
        }
        //----------------------------------------------------------------------
        public override DesignerVerbCollection Verbs
        {
            // Returns the same two-verb collection built in Initialize.
            get
            {
                return verbCollection;
            }
        }
        //----------------------------------------------------------------------
        private void ResetSlider(object sender, EventArgs e)
        {
            // Saves the current size, lets the control reset it, then writes a 0x0 size through
            // the property descriptor. The undo entry pairs the saved size with whatever KnobSize
            // reads after that write.
            TeltaNexSlider p = (TeltaNexSlider)Control;
            Size s = p.KnobSize;
            p.ResetKnobSize();
            PropertyDescriptor cs = TypeDescriptor.GetProperties(p)["KnobSize"];
            cs.SetValue(p, new Size(0, 0));
            IDesignerHost dh = (IDesignerHost)p.Container;
            IUndoControl iUndo = (IUndoControl)dh.GetService(typeof(IUndoControl));
            if (iUndo != null)
            { iUndo.CreatePropertyChangedAction(p, "Fader Cap Size", s, p.KnobSize); }
        }
        //----------------------------------------------------------------------
        private void ResetChannel(object sender, EventArgs e)
        {
            // Captures the six channel values, lets the control reset them, then records a single
            // undo action holding a before/after pair for each, so all six revert together.
            // Without an undo service the reset still happens, but nothing is recorded.
            TeltaNexSlider p = (TeltaNexSlider)Control;
            float st = p.ChannelStart;
            float en = p.ChannelEnd;
            float ct = p.ChannelCenter;
            float wt = p.ChannelWidth;
            Color c = p.ChannelColor;
            channelStyle ch = p.ChannelStyle;
            p.ResetChannel();
            IDesignerHost dh = (IDesignerHost)p.Container;
            IUndoControl iUndo = (IUndoControl)dh.GetService(typeof(IUndoControl));
            if (iUndo != null)
            {
                var props = new PropertyChangedItem[]{
                    new PropertyChangedItem("Channel Start", st, p.ChannelStart),
                    new PropertyChangedItem("Channel End", en, p.ChannelEnd),
                    new PropertyChangedItem("Channel Center", ct, p.ChannelCenter),
                    new PropertyChangedItem("Channel Color", c, p.ChannelColor),
                        new PropertyChangedItem("Channel Width", wt, p.ChannelWidth),
                        new PropertyChangedItem("Channel Style", ch, p.ChannelStyle)
                };
                iUndo.CreatePropertiesChangedAction(p, props);
            }
        }
    }

}
