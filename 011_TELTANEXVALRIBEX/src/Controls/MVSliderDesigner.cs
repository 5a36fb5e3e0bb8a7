using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Designer for the multiple valued slider
    /// </summary>
    public class MVSliderDesigner : TeltaNexBaseDesigner
    {
        /// <summary>
        /// Handle being dragged, set on every drag start and cleared to None at drag end; None
        /// means the drag is handled by the base designer.
        /// </summary>
        private nubLoc dragMode;
        /// <summary>
        /// Drag origin in control client coordinates. Every move measures its offset from this
        /// point, not from the previous move.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// Cap size at drag start. Each move computes the new size from this value, so repeated
        /// moves do not compound. Drag end also compares against it to decide on an undo entry.
        /// </summary>
        private Size startSize;
        /// <summary>
        /// Holds ChannelEndPt at drag start and is the base for the ST handle.
        /// </summary>
        private Point startTop;
        /// <summary>
        /// Holds ChannelStartPt at drag start and is the base for both the SB and CT handles.
        /// </summary>
        private Point startBottom;
        /// <summary>
        /// Channel values at drag start, put back when the drag is cancelled.
        /// </summary>
        private float startEnd, startStart, startCenter;
        private DesignerVerbCollection verbCollection;

        /// <summary>
        /// Create a handle list. The nubbins are 8 ** 8, and the
        /// center of a nubbin is the coordinate from which the outer
        /// corner of the slider will be resized.
        /// </summary>
        private nubEnt[] sliLocs = new nubEnt[11];

        /// <summary>
        /// Initializes the slider designer, sets the up verbs and
        /// adds a list of Nub locations.
        /// </summary>
        /// <param name="component"></param>
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            // The base designer must run first, because GetService and Control below depend on it.
            base.Initialize (component);

            // Create class-based list of verbs...
            verbs[0] = new DesignerVerb("Reset Cap Size",
                new EventHandler(ResetSlider));
            verbs[1] = new DesignerVerb("Reset Channel Properties",
                new EventHandler(ResetChannel));
            // Built once here and returned by Verbs on every request. Dispose clears it.
            verbCollection = new DesignerVerbCollection(verbs);

            // Hook up to selection changed events so that we can determine
            // when we're selected and turn editing on or off.
            ISelectionService ss = (ISelectionService)GetService(typeof(ISelectionService));
            // The selection service can be missing from a host. In that case EditMode is never
            // switched on and no handles are drawn.
            if (ss != null)
            {
                ss.SelectionChanged += new EventHandler(OnSelectionChanged);
            }

            // Entries start as empty rectangles, so nothing is hit until the first adornment paint
            // fills in real positions.
            for (int i = 0; i < sliLocs.Length;i++)
            {
                sliLocs[i] = new nubEnt();
            }

            // Array order sets hit-test priority: the first rectangle that contains the point
            // wins, so cap handles beat the channel and centre handles where they overlap.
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

        /// <summary>
        /// Clean up designer assets
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be released as well as unmanaged
        /// resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Remove all of our verbs
            verbCollection.Clear ();
            // Unhooks the handler so the selection service no longer holds a reference to this
            // designer after it is disposed.
            ISelectionService ss = (ISelectionService)GetService(typeof(ISelectionService));
            if (ss != null)
            {
                ss.SelectionChanged -= new EventHandler(OnSelectionChanged);
            }

            // The base is disposed last, because GetService above still needs the designer to be
            // sited.
            base.Dispose (disposing);
        }

        /// <summary>
        /// Called when a new component selection happens.
        /// </summary>
        /// <param name="sender">The object</param>
        /// <param name="e">The event</param>
        private void OnSelectionChanged (object sender, EventArgs e)
        {
            // Determine if we are one of the selected components

            bool somethingSelected = false;

            ISelectionService ss = (ISelectionService)GetService(typeof(ISelectionService));
            if (ss != null) 
            {
                // Now see if we are one of those components.
                System.Collections.ICollection comps = ss.GetSelectedComponents ();
                foreach (Object obj in comps)
                {
                    // Matched by reference, so the control counts only when its own component is
                    // in the selection.
                    if (obj == Component)
                    {
                        somethingSelected = true;
                        break;
                    }
                }
            }

            // A locked control never gets handles, even when it is selected.
            EditMode = (somethingSelected && (SelectionRules & SelectionRules.Locked) == 0);

            // Only the newly selected control is repainted. When it is deselected, no extra
            // invalidate is issued here.
            if (somethingSelected )
            {
                TeltaNexMVSlider s = (TeltaNexMVSlider)Control;
                // Repaints so the handles appear or disappear at once.
                s.InvalidateEx ();
            }
        }

        /// <summary>
        ///  Our painting code.  Everything we draw here is a control adornment.
        /// </summary>
        /// <param name="pe">Info about what to draw and attributes</param>
        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
            TeltaNexMVSlider v = (TeltaNexMVSlider)Control;
            Graphics g = pe.Graphics;
            int x, y;

            // Paint order matters: every sliLocs rectangle is refreshed here, and hit testing
            // reads these positions. Handles follow the control only after a repaint.
            if (EditMode)
            {
                if (v.Orientation == SliderOrientation.Vertical)
                {
                    // Draw a couple of lines on the control. Draw them relative to
                    // the cap size, so that you can select them from the middle of the
                    // control.
                    Point drawPt = v.ChannelStartPt;

                    y = drawPt.Y;
                    // The cap is centred on the channel midpoint. Example: start Y 150, ChanLen
                    // 100 and cap height 20 give y = 150 - 50 - 10 = 90.
                    y -= (int)(v.ChanLen * 0.5);
                    y -= v.CapSize.Height / 2;
                    // ChannelCenter is a fraction of the width. Example: 0.5 of 60 gives 30, and
                    // with cap width 20 the result is x = 20.
                    x = (int)(v.Width * v.ChannelCenter);
                    x -= v.CapSize.Width / 2;
                    SolidBrush brush = new SolidBrush (Color.Gray);
                    Pen p = new Pen(brush, 1);
                    x += v.KnobSpanOffset;
                    y += v.KnobRunOffset;
                    // The frame sits one pixel outside the cap on every side, so it is cap size +
                    // 2.
                    g.DrawRectangle (p, x-1, y-1, v.CapSize.Width + 2, v.CapSize.Height + 2);

                    // Draw UL, U, UR, L, R, LL, L, LR nubbins.  
                    x = x- 4;
                    // Moves back by 4, about half of the 7-pixel handle, so each handle is centred
                    // on a corner or edge of the frame.
                    y = y - 4;
                    Color c = Color.FromArgb(180,180,240);

                    // This is the rectangle for each nubbin, when we
                    // save it away we need to add an alignment offset 
                    // so we pick the center of the nub
                    Rectangle r = new Rectangle(x, y, 7, 7);
                    DrawNubbin(g, r, c);
                    sliLocs[0].rec= r;

                    // Middle handle, at half the cap width from the left handle.
                    r.X = x + v.CapSize.Width / 2;
                    DrawNubbin(g, r, c);
                    sliLocs[1].rec = r;

                    // Right handle, offset by the full frame width (cap + 2).
                    r.X = x + v.CapSize.Width + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[2].rec = r;

                    r.X = x;
                    r.Y = y + v.CapSize.Height + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[3].rec = r;

                    r.X = x + v.CapSize.Width / 2;
                    DrawNubbin(g, r, c);
                    sliLocs[4].rec = r;

                    r.X = x + v.CapSize.Width + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[5].rec = r;

                    r.X = x;
                    // Side handles sit halfway down the frame, at half the cap height plus the
                    // 1-pixel frame border.
                    r.Y = y + v.CapSize.Height / 2 + 1;
                    DrawNubbin(g, r, c);
                    sliLocs[6].rec = r;

                    r.X = x + v.CapSize.Width + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[7].rec = r;

                    // Draw the chan start & end nubbins.  10W x 8H
                    c = Color.FromArgb(240,180,180);
                    Point topPt = v.ChannelStartPt;
                    Point botPt = v.ChannelEndPt;

                    x = topPt.X + 1;
                    // Centred vertically on the channel start point: handle height 8, offset 4.
                    y = topPt.Y - 4;
                    r = new Rectangle(x, y, 10, 8);
                    ChanNubbin (g, r, c);
                    sliLocs[8].rec = r;

                    // Same X as the start handle. Only Y moves to the channel end point.
                    r.Y = botPt.Y - 4;
                    ChanNubbin (g, r, c);
                    sliLocs[9].rec = r;

                    // Draw the Center position nub.
                    c = Color.FromArgb(240,240,180);
                    x = botPt.X - 8;
                    // The centre handle sits 20 pixels past the channel end point, so it clears
                    // the end handle.
                    y = botPt.Y + 20;
                    r = new Rectangle(x, y, 16, 8);
                    AlignNubbin (g, r, c);
                    sliLocs[10].rec = r;

                    // Mouse dragging values
                    if (dragMode == nubLoc.ST)
                    {
                        Font f = new Font("Arial", 7);
                        SolidBrush sbr = new SolidBrush(Color.White);
                        // The live percentage is drawn only while its own handle is being dragged.
                        // The end value goes at the top left, the start value at the bottom, and
                        // the centre value near the top middle.
                        string txt = v.ChannelEnd.ToString("#.00 %");
                        g.DrawString (txt, f, sbr, (float)1, (float)1);
                    }

                    if (dragMode == nubLoc.SB)
                    {
                        Font f = new Font("Arial", 7);
                        SolidBrush sbr = new SolidBrush(Color.White);
                        string txt = v.ChannelStart.ToString("#.00 %");
                        g.DrawString (txt, f, sbr, (float)1, (float)(v.Height-12));
                    }

                    if (dragMode == nubLoc.CT)
                    {
                        Font f = new Font("Arial", 7);
                        SolidBrush sbr = new SolidBrush(Color.White);
                        string txt = v.ChannelCenter.ToString("#.00 %");
                        g.DrawString (txt, f, sbr, (float)(v.Width/2-10), (float)1);
                    }
                }
                else 
                {
                    // Draw a couple of lines on the control. Draw them relative to
                    // the cap size, so that you can select them from the middle of the
                    // control.
                    Point drawPt = v.ChannelStartPt;

                    // Horizontal mirror of the vertical layout: the cap is centred along X at the
                    // channel midpoint, and ChannelCenter is a fraction of the height.
                    x = drawPt.X;
                    x += (int)(v.ChanLen * 0.5);
                    x -= v.CapSize.Width / 2;
                    y = (int)(v.Height * v.ChannelCenter);
                    y -= v.CapSize.Height / 2;
                    SolidBrush brush = new SolidBrush (Color.Gray);
                    Pen p = new Pen(brush, 1);
                    x += v.KnobSpanOffset;
                    y += v.KnobRunOffset;
                    g.DrawRectangle (p, x-1, y-1, v.CapSize.Width + 2, v.CapSize.Height + 2);

                    // Draw UL, U, UR, L, R, LL, L, LR nubbins.  
                    x = x- 4;
                    y = y - 4;
                    Color c = Color.FromArgb(180,180,240);

                    // This is the rectangle for each nubbin, when we
                    // save it away we need to add an alignment offset 
                    // so we pick the center of the nub
                    Rectangle r = new Rectangle(x, y, 7, 7);
                    DrawNubbin(g, r, c);
                    sliLocs[0].rec= r;

                    r.X = x + v.CapSize.Width / 2;
                    DrawNubbin(g, r, c);
                    sliLocs[1].rec = r;

                    r.X = x + v.CapSize.Width + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[2].rec = r;

                    r.X = x;
                    r.Y = y + v.CapSize.Height + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[3].rec = r;

                    r.X = x + v.CapSize.Width / 2;
                    DrawNubbin(g, r, c);
                    sliLocs[4].rec = r;

                    r.X = x + v.CapSize.Width + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[5].rec = r;

                    r.X = x;
                    r.Y = y + v.CapSize.Height / 2 + 1;
                    DrawNubbin(g, r, c);
                    sliLocs[6].rec = r;

                    r.X = x + v.CapSize.Width + 2;
                    DrawNubbin(g, r, c);
                    sliLocs[7].rec = r;

                    // Draw the chan start & end nubbins.  
                    c = Color.FromArgb(240,180,180);
                    Point topPt = v.ChannelStartPt;
                    Point botPt = v.ChannelEndPt;

                    // 8W x 10H
                    x = topPt.X - 4;
                    y = topPt.Y + 1;
                    r = new Rectangle(x, y, 8, 10);
                    ChanNubbin (g, r, c);
                    sliLocs[8].rec = r;

                    r.X = botPt.X - 4;
                    ChanNubbin (g, r, c);
                    sliLocs[9].rec = r;
                    
                    // Draw the Center position nub.
                    c = Color.FromArgb(240,240,180);
                    // Placed 20 pixels to the left of the channel end point, centred on its Y.
                    x = botPt.X - 20;
                    y = botPt.Y - 8;
                    r = new Rectangle(x, y, 8, 16);
                    AlignNubbin (g, r, c);
                    sliLocs[10].rec = r;
                }
            }
        }

        /// <summary>
        /// Sets the cursor based on the mouse position
        /// </summary>
        protected override void OnSetCursor()
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;
            
            // Get the mouse position, convert it to screen coords, and see if we are over
            // an adorner handle or edge.
            Point p = Control.PointToClient(Cursor.Position);
            // Checks cap handles before channel handles, following the sliLocs order.
            nubLoc loc = IsPointOverAnAdornment (p);

            // When over a handle, the method returns without calling the base, so the base cursor
            // does not overwrite the sizing cursor set here.
            if (loc != nubLoc.None)
            {
                // We are over a frame or nub, convert to the proper cursor
                switch (loc)
                {
                    case nubLoc.UL:
                        Cursor.Current = Cursors.SizeNWSE;
                        break;
                    case nubLoc.UC:
                        Cursor.Current = Cursors.SizeNS;
                        break;
                    case nubLoc.UR:
                        Cursor.Current = Cursors.SizeNESW;
                        break;
                    case nubLoc.LL:
                        Cursor.Current = Cursors.SizeNESW;
                        break;
                    case nubLoc.LC:
                        Cursor.Current = Cursors.SizeNS;
                        break;
                    case nubLoc.LR:
                        Cursor.Current = Cursors.SizeNWSE;
                        break;
                    case nubLoc.L:
                        Cursor.Current = Cursors.SizeWE;
                        break;
                    case nubLoc.R:
                        Cursor.Current = Cursors.SizeWE;
                        break;
                    case nubLoc.ST:
                        // Start and end handles move along the channel, so the cursor axis follows
                        // the orientation.
                        if (s.Orientation == SliderOrientation.Vertical)
                            Cursor.Current = Cursors.SizeNS;
                        else
                            Cursor.Current = Cursors.SizeWE;
                        break;
                    case nubLoc.SB:
                        if (s.Orientation == SliderOrientation.Vertical)
                            Cursor.Current = Cursors.SizeNS;
                        else
                            Cursor.Current = Cursors.SizeWE;
                        break;
                    case nubLoc.CT:
                        // The centre handle moves across the channel, at right angles to the start
                        // and end handles.
                        if (s.Orientation == SliderOrientation.Vertical)
                            Cursor.Current = Cursors.SizeWE;
                        else
                            Cursor.Current = Cursors.SizeNS;
                        break;
                }
                return;
            }
            base.OnSetCursor();
        }

        /// <summary>
        /// Determines if the point is over the list of nubbins that we track
        /// </summary>
        /// <param name="p">The mouse point</param>
        /// <returns>None = 0, UL = 1, UC = 2, UR = 3, L = 4, R = 5, LL = 6, LC = 7, LR = 8,
        /// ST = 9, SB = 10, CT = 11</returns>
        private nubLoc IsPointOverAnAdornment (Point p)
        {
            // Rectangles from the last paint stay in sliLocs after editing turns off. This check
            // keeps them from being hit.
            if (!EditMode) return nubLoc.None;

            foreach (nubEnt s in sliLocs)
            {
                // Rectangle.Contains excludes the right and bottom edges, so the outline pixel at
                // those edges of a 7x7 handle is not counted as a hit.
                if (s.rec.Contains (p))
                {
                    return (s.loc);
                }
            }
            return (nubLoc.None);
        }

        /// <summary>
        /// Draws a nubbin, our selection grab item, onto the selected control.
        /// </summary>
        /// <param name="g">The graphics object that will be drawn to</param>
        /// <param name="r">The rectangle for the nub location.</param>
        /// <param name="c">The color of the nub.</param>
        private void DrawNubbin (Graphics g, Rectangle r, Color c)
        {
            SolidBrush sb = new SolidBrush(c);
            SolidBrush outline = new SolidBrush(Color.Black);
            Pen p = new Pen(outline, 1);
            g.FillRectangle (sb, r);
            g.DrawRectangle (p, r);
        }

        /// <summary>
        /// Draws a nubbin, our selection grab item, onto the selected control.
        /// </summary>
        /// <param name="g">The graphics object that will be drawn to</param>
        /// <param name="r">The rectangle for the nub location.</param>
        /// <param name="c">The color of the nub.</param>
        private void ChanNubbin (Graphics g, Rectangle r, Color c)
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;
            SolidBrush sb = new SolidBrush(c);
            SolidBrush outline = new SolidBrush(Color.Black);
            Point[] pts = new Point[5];

            if (s.Orientation == SliderOrientation.Vertical)
            {
                // Vertical start/end handle: a five-point shape with a tip at mid-height on the
                // left edge, pointing at the channel.
                int h = r.Height / 2;

                pts [0] = (new Point (r.X, r.Y + h));
                pts [1] = (new Point (r.X + 4, r.Y));
                pts [2] = (new Point (r.X + r.Width, r.Y));
                pts [3] = (new Point (r.X + r.Width, r.Y + r.Height));
                pts [4] = (new Point (r.X + 4, r.Y + r.Height));
            }
            else
            {
                // Horizontal start/end handle: the tip is at mid-width on the top edge.
                int w = r.Width / 2;

                pts [0] = (new Point (r.X + w, r.Y));
                pts [1] = (new Point (r.X, r.Y + 4));
                pts [2] = (new Point (r.X, r.Y + r.Height));
                pts [3] = (new Point (r.X + r.Width, r.Y + r.Height));
                pts [4] = (new Point (r.X + r.Width, r.Y + 4));
            }

            Pen p = new Pen(outline, 1);
            g.FillPolygon (sb, pts);
            g.DrawPolygon (p, pts);
        }

        /// <summary>
        /// Draws a nubbin, our selection grab item, onto the selected control.
        /// </summary>
        /// <param name="g">The graphics object that will be drawn to</param>
        /// <param name="r">The rectangle for the nub location.</param>
        /// <param name="c">The color of the nub.</param>
        private void AlignNubbin (Graphics g, Rectangle r, Color c)
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;
            SolidBrush sb = new SolidBrush(c);
            SolidBrush outline = new SolidBrush(Color.Black);
            Point[] pts = new Point[10];

            if (s.Orientation == SliderOrientation.Vertical)
            {
                // Draw this as a diamond
                int h = r.Height / 2;

                // Points are spaced in fixed steps up to 16 pixels wide, which matches the 16x8
                // rectangle used for vertical layout. The two halves meet at the midpoint, forming
                // a bow-tie shape.
                pts[0] = new Point (r.X, r.Y);
                pts[1] = new Point (r.X + 4, r.Y);
                pts[2] = new Point (r.X + 8, r.Y + h);
                pts[3] = new Point (r.X + 12, r.Y);
                pts[4] = new Point (r.X + 16, r.Y);
                pts[5] = new Point (r.X + 16, r.Y + r.Height);
                pts[6] = new Point (r.X + 12, r.Y + r.Height);
                pts[7] = new Point (r.X + 8, r.Y + h);
                pts[8] = new Point (r.X + 4, r.Y + r.Height);
                pts[9] = new Point (r.X, r.Y + r.Height);
            }
            else
            {
                // Draw this as a diamond
                int w = r.Width / 2;

                // The fixed 16-pixel run here matches the 8x16 rectangle used for horizontal
                // layout.
                pts[0] = new Point (r.X, r.Y);
                pts[1] = new Point (r.X, r.Y + 4);
                pts[2] = new Point (r.X + w, r.Y + 8);
                pts[3] = new Point (r.X, r.Y + 12);
                pts[4] = new Point (r.X, r.Y + 16);
                pts[5] = new Point (r.X + r.Width, r.Y + 16);
                pts[6] = new Point (r.X + r.Width, r.Y + 12);
                pts[7] = new Point (r.X + w, r.Y + 8);
                pts[8] = new Point (r.X + r.Width, r.Y + 4);
                pts[9] = new Point (r.X + r.Width, r.Y);
            }

            Pen p = new Pen(outline, 1);
            g.FillPolygon (sb, pts);
            g.DrawPolygon (p, pts);
        }

        /// <summary>
        /// Handles the beginning of a mouse drag operation.
        /// 
        /// This code determines if the mouse is over an adornment. If
        /// so, then the designer notifies us and we cause the full size
        /// drawing of the control to occur.
        /// </summary>
        /// <param name="x">The x coordinate of the starting point</param>
        /// <param name="y">The y coordinate of the starting point</param>
        protected override void OnMouseDragBegin(int x, int y)
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;

            // Determine where the mouse is and if it is over an adornment
            Point p = s.PointToClient(new Point (x,y));
            nubLoc loc = IsPointOverAnAdornment (p);
            // Set before the None check so a drag outside the handles leaves dragMode at None, and
            // the move and end handlers then fall back to the base.
            dragMode = loc;

            // If there is no adornment, or we are not in edit mode,
            // then just let the control design as normal.
            if (loc == nubLoc.None || !EditMode)
            {
                base.OnMouseDragBegin (x, y);
                return;
            }

            // Otherwise save off the start point and record some information
            // about the current configuration so that it will be possible 
            // to restore the control to its prior state.
            dragStart = p;
            // Snapshot taken before any move changes the control. Moves compute from these values,
            // and drag end compares against them.
            startSize = s.CapSize;
            startTop = s.ChannelEndPt;
            startBottom = s.ChannelStartPt;
            startEnd = s.ChannelEnd;
            startStart = s.ChannelStart;
            startCenter = s.ChannelCenter;

            // Make sure the control repaints itself at the appropriate time.
            s.InvalidateEx();
        }

        /// <summary>
        /// Called fom the mouse move event. We check to see if we are dragging
        /// any part of the control and handle it if so. Normal control design
        /// stuff if not.
        /// </summary>
        /// <param name="x">The x coordinate of the mouse</param>
        /// <param name="y">The y coordinate of the mouse</param>
        protected override void OnMouseDragMove(int x, int y)
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;

            // Determine the length in x and y that the current drag is from
            // where we started.
            Point newP = s.PointToClient (new Point (x, y));
            // Offset from the drag origin, not from the previous move.
            Size diffS = new Size (newP.X - dragStart.X, newP.Y - dragStart.Y);
            int s1, s2, top, bot;
            float sPos;

            // Based on the nubbin we are dragging around, we figure out
            // the control changes that we need to make and apply them.
            switch (dragMode)
            {
                /////////////////////////
                // Right item of control
                case nubLoc.R:
                    // The cap stays centred, so moving one edge by d changes the size by 2d.
                    // Example: start width 40 and a drag of +5 give 50. The minimum is 20 pixels.
                    s1 = startSize.Width + 2 * diffS.Width;
                    s1 = Math.Max (20, s1);
                    s.CapSize = new Size(s1, s.CapSize.Height);
                    break;
                case nubLoc.L:
                    // The left edge works in reverse: dragging left (negative d) widens the cap.
                    s1 = startSize.Width - 2 * diffS.Width;
                    s1 = Math.Max (20, s1);
                    s.CapSize = new Size(s1, s.CapSize.Height);
                    break;
                case nubLoc.UC:
                    // The upper edge works in reverse: dragging up widens the cap.
                    s2 = startSize.Height - 2 * diffS.Height;
                    s2 = Math.Max (20, s2);
                    s.CapSize = new Size(s.CapSize.Width, s2);
                    break;
                case nubLoc.LC:
                    s2 = startSize.Height + 2 * diffS.Height;
                    s2 = Math.Max (20, s2);
                    s.CapSize = new Size(s.CapSize.Width, s2);
                    break;
                case nubLoc.UL:
                    s1 = startSize.Width - 2 * diffS.Width;
                    s1 = Math.Max (20, s1);
                    s2 = startSize.Height - 2 * diffS.Height;
                    s2 = Math.Max (20, s2);
                    s.CapSize = new Size(s1, s2);
                    break;
                case nubLoc.UR:
                    s1 = startSize.Width + 2 * diffS.Width;
                    s1 = Math.Max (20, s1);
                    s2 = startSize.Height - 2 * diffS.Height;
                    s2 = Math.Max (20, s2);
                    s.CapSize = new Size(s1, s2);
                    break;
                case nubLoc.LL:
                    s1 = startSize.Width - 2 * diffS.Width;
                    s1 = Math.Max (20, s1);
                    s2 = startSize.Height + 2 * diffS.Height;
                    s2 = Math.Max (20, s2);
                    s.CapSize = new Size(s1, s2);
                    break;
                case nubLoc.LR:
                    s1 = startSize.Width + 2 * diffS.Width;
                    s1 = Math.Max (20, s1);
                    s2 = startSize.Height + 2 * diffS.Height;
                    s2 = Math.Max (20, s2);
                    s.CapSize = new Size(s1, s2);
                    break;

                // Top position
                case nubLoc.ST:
                    if (s.Orientation == SliderOrientation.Vertical)
                    {
                        // The vertical channel is measured from the bottom, so Y is flipped.
                        // Example: Height 200, ChanTop 10 and ChanBot 10 give a usable length of
                        // 180. An end at y = 50 gives (200 - 50 - 10) / 180 ≈ 0.78.
                        top = startTop.Y + diffS.Height;
                        s1 = s.Height - (s.ChanTop + s.ChanBot);
                        top = s.Height - top;
                        top -= s.ChanBot;
                        sPos = (float)top / (float)s1;

                        // The end is clamped to 0.5..0.99, so it can never cross the start, which
                        // is capped at 0.5.
                        sPos = Math.Max ((float)0.5, sPos);
                        sPos = Math.Min ((float)0.99, sPos);
                        s.ChannelEnd = sPos;
                    }
                    else
                    {
                        top = startTop.X + diffS.Width;
                        s1 = s.Width - (s.ChanTop + s.ChanBot);
                        // The horizontal channel is measured from the left, with the ChanTop
                        // margin removed.
                        top -= s.ChanTop;
                        sPos = (float)top / (float)s1;

                        sPos = Math.Max ((float)0.5, sPos);
                        sPos = Math.Min ((float)0.99, sPos);
                        s.ChannelEnd = sPos;
                    }
                    break;

                // Bottom position
                case nubLoc.SB:
                    if (s.Orientation == SliderOrientation.Vertical)
                    {
                        // Same bottom-up flip as the end handle. Example: Height 200, margins of
                        // 10 and y = 170 give (200 - 170 - 10) / 180 ≈ 0.11.
                        bot = startBottom.Y + diffS.Height;
                        s1 = s.Height - (s.ChanTop + s.ChanBot);
                        bot = s.Height - bot;
                        bot -= s.ChanBot;
                        sPos = (float)bot / (float)s1;

                        // The start is clamped to 0.01..0.5, which keeps it at or below the end's
                        // lower bound.
                        sPos = Math.Max ((float)0.01, sPos);
                        sPos = Math.Min ((float)0.5, sPos);
                        s.ChannelStart = sPos;
                    }
                    else
                    {
                        bot = startBottom.X + diffS.Width;
                        s1 = s.Width - (s.ChanTop + s.ChanBot);
                        bot -= s.ChanBot;
                        sPos = (float)bot / (float)s1;

                        sPos = Math.Max ((float)0.01, sPos);
                        sPos = Math.Min ((float)0.5, sPos);
                        s.ChannelStart = sPos;
                    }
                    break;

                // Center position
                case nubLoc.CT:
                    if (s.Orientation == SliderOrientation.Vertical)
                    {
                        // The X of the channel start point is used as the current centre, and the
                        // result is a fraction of the full width with no margins. Example: X 40 in
                        // a width of 100 gives 0.40.
                        s2 = startBottom.X + diffS.Width;
                        sPos = (float)s2 / (float)s.Width;
                        sPos = Math.Max ((float)0.01, sPos);
                        sPos = Math.Min ((float)0.99, sPos);
                        s.ChannelCenter = sPos;
                    }
                    else
                    {
                        // The horizontal centre is a fraction of the full height.
                        s2 = startBottom.Y + diffS.Height;
                        sPos = (float)s2 / (float)s.Height;
                        sPos = Math.Max ((float)0.01, sPos);
                        sPos = Math.Min ((float)0.99, sPos);
                        s.ChannelCenter = sPos;
                    }
                    break;

                default:
                    // Any other mode, None included, uses normal move and resize.
                    base.OnMouseDragMove (x, y);
                    break;
            }

            // Make sure to redraw if we need to
            s.InvalidateEx();
        }

        /// <summary>
        /// Ends the mouse drag operation. We check for a cancel and handle it. Add
        /// one to the undo stack by using the Undo Services.
        /// </summary>
        /// <param name="cancel">True if the drag is canceled</param>
        protected override void OnMouseDragEnd (bool cancel)
        {
            if (dragMode != nubLoc.None)
            {
                TeltaNexMVSlider s = (TeltaNexMVSlider)Control;

                if (cancel)
                {
                    s.CapSize = startSize;
                    s.ChannelEnd = startEnd;
                    s.ChannelStart = startStart;
                    s.ChannelCenter = startCenter;
                    dragMode = nubLoc.None;
                    s.InvalidateEx();
                    base.OnMouseDragEnd (cancel);
                    return;
                }

                PropertyDescriptor propDesc;
                // Writing through the property descriptors raises change notification, so the
                // designer marks the form dirty and serialises the values. Direct sets made during
                // the drag do not.
                propDesc = TypeDescriptor.GetProperties(s)["CapSize"];
                propDesc.SetValue(s, s.CapSize);

                propDesc = TypeDescriptor.GetProperties(s)["ChannelEnd"];
                propDesc.SetValue(s, s.ChannelEnd);

                propDesc = TypeDescriptor.GetProperties(s)["ChannelStart"];
                propDesc.SetValue(s, s.ChannelStart);

                propDesc = TypeDescriptor.GetProperties(s)["ChannelCenter"];
                propDesc.SetValue(s, s.ChannelCenter);

                // For our purposes, only one undo item per drag operation is enough
                if (startSize != s.CapSize)
                {
                    // The component's container is treated as the designer host in order to reach
                    // the undo service.
                    IDesignerHost dh = (IDesignerHost)s.Container;
                    IUndoControl uc = (IUndoControl)(dh.GetService(typeof(IUndoControl)));
                    if (uc != null)
                        uc.CreatePropertyChangedAction (s, "Fader Cap Size", startSize, s.CapSize);
                }

                // Cleared before the base call, so the next drag starts with no handle.
                dragMode = nubLoc.None;
            }
            
            // The base runs for every drag, handle or not.
            base.OnMouseDragEnd (cancel);
        }

        private void RefreshProperties ()
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;

            PropertyDescriptor propDesc;
            // Pushes the current value of each property back through its descriptor so the host
            // records them.
            propDesc = TypeDescriptor.GetProperties(s)["BackColor"];
            propDesc.SetValue (s, s.BackColor);

            propDesc = TypeDescriptor.GetProperties(s)["ChannelColor"];
            propDesc.SetValue (s, s.ChannelColor);

            propDesc = TypeDescriptor.GetProperties(s)["ChannelCenter"];
            propDesc.SetValue (s, s.ChannelCenter);

            propDesc = TypeDescriptor.GetProperties(s)["ChannelStart"];
            propDesc.SetValue (s, s.ChannelStart);

            propDesc = TypeDescriptor.GetProperties(s)["ChannelEnd"];
            propDesc.SetValue (s, s.ChannelEnd);

            propDesc = TypeDescriptor.GetProperties(s)["ChannelWidth"];
            propDesc.SetValue (s, s.ChannelWidth);

            propDesc = TypeDescriptor.GetProperties(s)["KnobImageInfo"];
            // The value comes from FaderImageInfo but is written to the KnobImageInfo property.
            propDesc.SetValue (s, s.FaderImageInfo);

            propDesc = TypeDescriptor.GetProperties(s)["MajorTickColor"];
            propDesc.SetValue (s, s.MajorTickColor);

            propDesc = TypeDescriptor.GetProperties(s)["MinorTickColor"];
            propDesc.SetValue (s, s.MinorTickColor);
        }

        /// <summary>
        /// Verbs exposed to the user when they right click on the control.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get { return verbCollection; }
        }

        /// <summary>
        /// Handles the Reset () verb
        /// </summary>
        /// <param name="sender">The object passed in (unused).</param>
        /// <param name="e">The event passed in (unused).</param>
        private void ResetSlider (object sender, EventArgs e)
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;
            // Captured before the reset so undo can restore the earlier size.
            Size previousSize = s.CapSize;
            s.ResetKnobSize ();

            // Add an undo entry for this operation
            IDesignerHost dh = (IDesignerHost)s.Container;
            IUndoControl uc = (IUndoControl)(dh.GetService(typeof(IUndoControl)));
            if (uc != null)
                uc.CreatePropertyChangedAction (s, "Fader Cap Size", previousSize, s.CapSize);
        }

        /// <summary>
        ///  Handles the Reset () verb for the control.
        /// </summary>
        /// <param name="sender">The object passed in (unused).</param>
        /// <param name="e">The event passed in (unused).</param>
        private void ResetChannel (object sender, EventArgs e)
        {
            TeltaNexMVSlider s = (TeltaNexMVSlider)Control;
            // Every channel property that ResetChannel may change is snapshotted first.
            float st = s.ChannelStart;
            float end = s.ChannelEnd;
            float center = s.ChannelCenter;
            float width = s.ChannelWidth;
            Color c = s.ChannelColor;
            channelStyle cs = s.ChannelStyle;

            s.ResetChannel();

            // Add an undo entry for this operation
            IDesignerHost dh = (IDesignerHost)s.Container;
            IUndoControl uc = (IUndoControl)(dh.GetService(typeof(IUndoControl)));
            if (uc != null)
            {
                // All six changes go into one undo action, so a single undo restores the whole
                // channel.
                PropertyChangedItem[] items = new PropertyChangedItem[6];
                items[0] = new PropertyChangedItem ("Channel Start", st, s.ChannelStart);
                items[1] = new PropertyChangedItem ("Channel End", end, s.ChannelEnd);
                items[2] = new PropertyChangedItem ("Channel Center", center, s.ChannelCenter);
                items[3] = new PropertyChangedItem ("Channel Color", c, s.ChannelColor);
                items[4] = new PropertyChangedItem ("Channel Width", width, s.ChannelWidth);
                items[5] = new PropertyChangedItem ("Channel Style", cs, s.ChannelStyle);
                uc.CreatePropertiesChangedAction (s, items);
            }
        }

        /// <summary>
        /// Nubbin Locations
        /// </summary>
        private enum nubLoc {None = 0, UL = 1, UC = 2, UR = 3, L = 4, R = 5,
            LL = 6, LC = 7, LR = 8, ST = 9, SB = 10, CT = 11};

        /// <summary>
        /// Storage object for the nub locations
        /// </summary>
        private class nubEnt
        {
            public Rectangle rec;
            public nubLoc loc;
        }

        /// <summary>
        /// Our designer verbs
        /// </summary>
        private DesignerVerb[] verbs = new DesignerVerb[2];
    }
}
