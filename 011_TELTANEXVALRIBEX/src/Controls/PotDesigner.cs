/*
 * Design-time support for the TeltaNexPot knob control. When the control is selected and not
 * locked, it draws a frame with eight square sizing handles around the knob, plus two round
 * handles that mark the start and end angles. It then lets the user drag those handles. The handle
 * rectangles are stored in sliLocs during each paint, and later cursor, drag-begin and hit-test
 * calls read them, so hit-testing always reflects the last paint. While a drag is in progress,
 * KnobSize, StartPos or EndPos is updated live. When the drag ends, the values are either restored
 * or committed with undo records, and three designer verbs reset groups of properties the same
 * way.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TELTANEX.VALRIBEX.Controls
{
  public class PotDesigner:TeltaNexBaseDesigner
  {
		#region Fields
    /// <summary>
    /// Handle currently being dragged, or None. It is set in OnMouseDragBegin and cleared in
    /// OnMouseDragEnd, and the paint code reads it to decide whether to show the angle readout.
    /// </summary>
    private nubLoc dragMode = nubLoc.None;
    /// <summary>
    /// Client-space point where the handle drag began; each drag-move offset is measured from here.
    /// </summary>
    private Point dragStart;
    /// <summary>
    /// Knob size captured at drag start, used both to compute new sizes and to restore or compare
    /// at drag end.
    /// </summary>
    private Size startSize;
    private double startPos;
    private double endPos;
    /// <summary>
    /// Hit-test table with one entry per handle. IsPointOverAnAdornment returns the first rectangle
    /// that contains the point, so the sizing handles win over the angle handles where they
    /// overlap.
    /// </summary>
    private nubEnt[] sliLocs = new nubEnt[10];
    /// <summary>
    /// Built once in Initialize and handed out by the Verbs property.
    /// </summary>
    private DesignerVerb[] verbs = new DesignerVerb[3];
    private DesignerVerbCollection verbCollection;
    /// <summary>
    /// Centre of the control's client area, refreshed on each edit-mode paint. ToAngle measures
    /// angles around this point, so it depends on a paint having happened.
    /// </summary>
    private Point csp;
		#endregion

		#region Constructor
    public PotDesigner()
    {
    }
		#endregion

	  #region Initialization
    public override void Initialize(IComponent component) 
    {
      base.Initialize (component);
      verbs[0] = new DesignerVerb("Reset Knob Size", new EventHandler(ResetKnob));
      verbs[1] = new DesignerVerb("Reset S/E Points", new EventHandler(ResetChannel));
      verbs[2] = new DesignerVerb("Reset Knob Image", new EventHandler(ResetImage));
      verbCollection = new DesignerVerbCollection(verbs);
      // Listening to selection changes lets edit mode, and with it the adornments, follow whether
      // this control is selected.
      ISelectionService s = (ISelectionService)GetService(typeof(ISelectionService));
      if (s != null)
        s.SelectionChanged += new EventHandler(OnSelectionChanged);

      // Entries start with empty rectangles, so no handle can be hit until the first edit-mode
      // paint fills them in.
      for(int i=0; i<sliLocs.Length; i++)
        sliLocs[i] = new nubEnt();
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
      sliLocs[8].loc = nubLoc.SP;
      sliLocs[9].rec = new Rectangle();
      sliLocs[9].loc = nubLoc.EP;
    }
    protected override void Dispose(bool disposing)
    {
      verbCollection.Clear();
      ISelectionService s = (ISelectionService)GetService(typeof(ISelectionService));
      if (s != null)
        s.SelectionChanged -= new EventHandler(OnSelectionChanged);

      base.Dispose (disposing);
    }
    private void OnSelectionChanged(object sender, EventArgs e)
    {
      ISelectionService s = (ISelectionService)GetService(typeof(ISelectionService));

      bool bSelected = false;
      if (s != null)
      {
        // Each selected component is compared by reference with this designer's component.
        ICollection col = s.GetSelectedComponents();
        foreach(object o in col)
        {
          if (o == this.Component)
          {
            bSelected = true;
            break;
          }
        }
      }

      //set edit mode if and only if control is selected and control is not locked
      this.EditMode =  bSelected && (this.SelectionRules & SelectionRules.Locked) == 0;

      // Repainting the control makes the adornments appear straight away for the new edit-mode
      // state.
      if(bSelected)
      {
      	TeltaNexPot h = (TeltaNexPot)this.Control;
      	h.InvalidateEx();
      }
    }
		#endregion

	  #region Override Methods
    protected override void OnPaintAdornments(PaintEventArgs pe) 
    {
      TeltaNexPot c = (TeltaNexPot)this.Control;
      int x=0;
      int y=0;
      Graphics g = pe.Graphics;
      if(this.EditMode)
      {
        // The knob is drawn centred, so its top-left corner is found by offsetting half the knob
        // size from the control's centre.
        this.csp = new Point(c.Width/2, c.Height/2);

        y = csp.Y - c.KnobSize.Height/2;
        x = csp.X - c.KnobSize.Width/2;

        SolidBrush lineBrush = new SolidBrush(Color.Gray);
        Pen pen = new Pen(lineBrush, 1);
        // The gray frame sits one pixel outside the knob on every side.
        g.DrawRectangle(pen, x-1, y-1, c.KnobSize.Width+2, c.KnobSize.Height+2);

        // Moving back 4 pixels centres the 7x7 handles on the frame corners. For example, with a
        // 100-wide control and knob width 40, x=30, the frame runs from 29 to 71, and the handles
        // start at 26 and 68, so they are centred on 29 and 71.
        x = x-4;
        y = y-4;

        Color fillColor = Color.FromArgb(180, 180, 240);
        Rectangle r = new Rectangle(x, y, 7,7);
        DrawNubbin(g, r, fillColor);
        sliLocs[0].rec = r;

        r.X = x + c.KnobSize.Width/2;
        DrawNubbin(g, r, fillColor);
        sliLocs[1].rec = r;

        r.X = x + c.KnobSize.Width + 2;
        DrawNubbin(g, r, fillColor);
        sliLocs[2].rec = r;

        r.X = x;
        r.Y = y + c.KnobSize.Height+2;
        DrawNubbin(g, r, fillColor);
        sliLocs[3].rec = r;

        r.X = x + c.KnobSize.Width/2;
        DrawNubbin(g, r, fillColor);
        sliLocs[4].rec = r;

        r.X = x + c.KnobSize.Width + 2;
        DrawNubbin(g, r, fillColor);
        sliLocs[5].rec = r;

        r.X = x;
        r.Y = y + c.KnobSize.Height/2 + 1;
        DrawNubbin(g, r, fillColor);
        sliLocs[6].rec = r;

        r.X = x + c.KnobSize.Width + 2;
        DrawNubbin(g, r, fillColor);
        sliLocs[7].rec = r;

        Color lineColor = Color.FromArgb(220, 180, 180);
        Color circleColor = Color.FromArgb(255, 180, 180);
        double ir = 0;
        // Both angle handles run as a line from the centre (inner radius 0) out to 12 pixels
        // beyond the major tick length.
        double or = c.MajorTickLength + 12;
        Rectangle cr = DrawRadNubbin(g, lineColor, circleColor, csp, c.StartPos, ir, or, 9);
        this.sliLocs[8].rec = cr;

        cr = DrawRadNubbin(g, lineColor, circleColor, csp, c.EndPos, ir, or, 9);
        this.sliLocs[9].rec = cr;
        
        // During a start-point drag, the current angle is drawn in the top-left corner using
        // format "#.0"; the end point's readout goes near the top-right corner.
        if(this.dragMode == nubLoc.SP)
        {
          Font f = new Font("Arial", 7);
          SolidBrush b = new SolidBrush(Color.White);
          g.DrawString(c.StartPos.ToString("#.0"), f, b, 1, 1);
        }

        if(this.dragMode == nubLoc.EP)
        {
          Font f = new Font("Arial", 7);
          SolidBrush b = new SolidBrush(Color.White);
          g.DrawString(c.EndPos.ToString("#.0"), f, b, c.Width-45, 1);
        }
      }
    }
    private void DrawNubbin(Graphics g, Rectangle r, Color c)
    {
      // Fills the handle first, then outlines it in black so the border stays visible.
      SolidBrush fillBrush = new SolidBrush(c);
      SolidBrush lineBrush = new SolidBrush(Color.Black);
      Pen pen = new Pen(lineBrush, 1);
      g.FillRectangle(fillBrush, r);
      g.DrawRectangle(pen, r);
    }
    private Rectangle DrawRadNubbin(Graphics g, Color lc, Color cc, Point p, double a, double ir, double or, int s)
    {
      // Angles are in degrees, measured clockwise from straight up. X uses sin, and Y subtracts
      // cos because screen Y grows downward. So a=0 points up, a=90 points right, and a=180 points
      // down.
      double ratio = Math.PI/180;
      Point ip = new Point(p.X + (int)(ir *Math.Sin(a*ratio)), p.Y - (int)(ir * Math.Cos(a*ratio)));
      Point op = new Point(p.X + (int)(or *Math.Sin(a*ratio)), p.Y - (int)(or * Math.Cos(a*ratio)));

      SolidBrush lineBrush = new SolidBrush(lc);
      Pen pen = new Pen(lineBrush, 1);
      g.DrawLine(pen, ip, op);

      int aoff = 5;
      Point lp1 = new Point(p.X + (int)(ir *Math.Sin((a-aoff)*ratio)), p.Y - (int)(ir * Math.Cos((a-aoff)*ratio)));
      Point lp2 = new Point(p.X + (int)(ir *Math.Sin((a+aoff)*ratio)), p.Y - (int)(ir * Math.Cos((a+aoff)*ratio)));
      g.DrawLine(pen, lp1, lp2);

      SolidBrush outsideBrush = new SolidBrush(Color.Black);
      Pen outsidePen = new Pen(outsideBrush, 1);
      SolidBrush insideBrush = new SolidBrush(cc);

      // The circle of size s is centred on the outer end of the line.
      g.FillEllipse(insideBrush, op.X - s/2, op.Y - s/2, s, s);
      g.DrawEllipse(outsidePen, op.X - s/2, op.Y-s/2, s, s);

      // Returns the circle's bounds so the caller can store them for hit-testing.
      return new Rectangle(op.X - s/2, op.Y - s/2, s, s);
    }
    protected override void OnSetCursor() 
    {
      TeltaNexPot c = (TeltaNexPot)this.Control;
      // The screen cursor position is converted to client coordinates to match the stored handle
      // rectangles.
      Point p = this.Control.PointToClient(Cursor.Position);
      nubLoc loc = IsPointOverAnAdornment(p);
      switch(loc)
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
        case nubLoc.SP:
          Cursor.Current = Cursors.Hand;
          break;
        case nubLoc.EP:
          Cursor.Current = Cursors.Hand;
          break;
        // Anything that is not a handle falls back to the base designer's cursor.
        default:
          base.OnSetCursor();
          break;
      }
    }
    private nubLoc IsPointOverAnAdornment(Point p)
    {
      // Outside edit mode no handles are drawn, so nothing can be hit.
      if(!this.EditMode)
        return nubLoc.None;

      foreach (nubEnt e in this.sliLocs)
      {
        if (e.rec.Contains(p))
          return e.loc;
      }
      return nubLoc.None;
    }
		#endregion

		#region Mouse Methods
    protected override void OnMouseDragBegin(int x, int y)
    {
      TeltaNexPot c = (TeltaNexPot)this.Control;
      // Drag coordinates arrive in screen space and are converted to client space before
      // hit-testing.
      Point p = c.PointToClient(new Point(x, y));

      nubLoc loc = IsPointOverAnAdornment(p);
      this.dragMode = loc;
      // A press that misses every handle becomes an ordinary designer drag, and dragMode stays
      // None so the move and end calls also defer to base.
      if((loc == nubLoc.None)||(!this.EditMode))
      {
        base.OnMouseDragBegin (x,y);
        return;
      }
      // Captures the starting values so the drag can be cancelled or turned into undo records.
      this.dragStart = p;
      this.startSize = c.KnobSize;
      this.startPos = c.StartPos;
      this.endPos = c.EndPos;

      c.InvalidateEx();
    }
    /// <summary>
    /// Writes each listed property back to itself through its PropertyDescriptor, which routes the
    /// value through the designer's property machinery and change notification.
    /// </summary>
    private void RefreshProperties()
    {
      TeltaNexPot c = (TeltaNexPot)this.Control;
      PropertyDescriptor pd;
      pd = TypeDescriptor.GetProperties(c)["BackColor"];
      pd.SetValue(c, c.BackColor);

      pd = TypeDescriptor.GetProperties(c)["StartPos"];
      pd.SetValue(c, c.StartPos);

      pd = TypeDescriptor.GetProperties(c)["EndPos"];
      pd.SetValue(c, c.EndPos);

      pd = TypeDescriptor.GetProperties(c)["BaseImageInfo"];
      pd.SetValue(c, c.BaseImageInfo);

      pd = TypeDescriptor.GetProperties(c)["KnobRingInfo"];
      pd.SetValue(c, c.KnobRingInfo);

      pd = TypeDescriptor.GetProperties(c)["KnobShadingInfo"];
      pd.SetValue(c, c.KnobShadingInfo);

      pd = TypeDescriptor.GetProperties(c)["MajorTickColor"];
      pd.SetValue(c, c.MajorTickColor);

      pd = TypeDescriptor.GetProperties(c)["MinorTickColor"];
      pd.SetValue(c, c.MinorTickColor);
    }
    protected override void OnMouseDragMove(int x, int y)
    {
      TeltaNexPot c = (TeltaNexPot)this.Control;
      Point p = c.PointToClient(new System.Drawing.Point(x, y));
      // Offset of the cursor since the drag began, in client pixels.
      Size s = new Size(p.X - dragStart.X, p.Y - dragStart.Y);

      int size;
      switch(dragMode)
      {
        case nubLoc.R:
          // The offset is doubled because the knob stays centred, so moving one edge by d grows
          // the knob by d on both sides. For example, startSize 40 dragged right by 10 gives 60.
          // Sizes never go below 20, and the knob stays square.
          size = startSize.Width + s.Width*2;
          size = Math.Max(20, size);
          c.KnobSize = new Size(size, size);
          break;
        case nubLoc.L:
          size = startSize.Width - s.Width*2;
          size = Math.Max(20, size);
          c.KnobSize = new Size(size, size);
          break;
        case nubLoc.UC:
          size = startSize.Height - s.Height*2;
          size = Math.Max(20, size);
          c.KnobSize = new Size(size, size);
          break;
        case nubLoc.LC:
          size = startSize.Height + s.Height*2;
          size = Math.Max(20, size);
          c.KnobSize = new Size(size, size);
          break;
        case nubLoc.UL:
          // Corner handles compute a candidate from each axis and keep the smaller one, so the
          // knob stays square. For example, 40x40 dragged by (-5,-10) gives candidates 50 and 60,
          // and the result is 50.
          int x1 = startSize.Width - s.Width*2;
          x1 = Math.Max(20, x1);
          int y1 = startSize.Height - s.Height*2;
          y1 = Math.Max(20, y1);
          int sm = Math.Min(y1, x1);
          c.KnobSize = new Size(sm, sm);
          break;
        case nubLoc.UR:
          int x2 = startSize.Width + s.Width*2;
          x2 = Math.Max(20, x2);
          int y2 = startSize.Height - s.Height*2;
          y2 = Math.Max(20, y2);
          int sp = Math.Min(y2, x2);
          c.KnobSize = new Size(sp, sp);
          break;
        case nubLoc.LL:
          int x3 = startSize.Width - s.Width*2;
          x3 = Math.Max(20, x3);
          int y3 = startSize.Height + s.Height*2;
          y3 = Math.Max(20, y3);
          int sd = Math.Min(y3, x3);
          c.KnobSize = new Size(sd, sd);
          break;
        case nubLoc.LR:
          int x4 = startSize.Width + s.Width*2;
          x4 = Math.Max(20, x4);
          int y4 = startSize.Height + s.Height*2;
          y4 = Math.Max(20, y4);
          int si = Math.Min(y4, x4);
          c.KnobSize = new Size(si, si);
          break;
        case nubLoc.SP:
          // The start angle is kept within [-180, EndPos], so it cannot pass the end point.
          double a5 = ToAngle(p.X, p.Y);
          a5 = Math.Max(a5, -180);
          a5 = Math.Min(a5, c.EndPos);
          c.StartPos = a5;
          break;
        case nubLoc.EP:
          // The end angle is kept within [StartPos, 180], so it cannot pass the start point.
          double a6 = ToAngle(p.X, p.Y);
          a6 = Math.Min(a6, 180);
          a6 = Math.Max(a6, c.StartPos);
          c.EndPos = a6;
          break;
        default:
          base.OnMouseDragMove (x, y);
          break;
      }
    }
    public double ToAngle(double x, double y)
    {
      // dx is positive to the right of centre and dy is positive above it. Passing (dx, dy) to
      // Atan2 makes 0 straight up and positive clockwise, matching DrawRadNubbin. For example, a
      // point to the right gives 90, a point below gives 180, and a point to the left gives -90.
      double dx = -(csp.X - x);
      double dy = csp.Y - y;
      double angle = Math.Atan2(dx, dy)*180/Math.PI;
      return angle;
    }
    /// <summary>
    /// Writes the final values through property descriptors so the designer sees the change, then
    /// records undo steps only for values that differ from those captured at drag start. A cancelled
    /// handle drag puts those values back instead.
    /// </summary>
    protected override void OnMouseDragEnd(bool cancel)
    {
      // Drags that did not start on a handle belong entirely to the base designer.
      if (dragMode == nubLoc.None)
      {
        base.OnMouseDragEnd (cancel);
        return;
      }
      TeltaNexPot p = this.Control as TeltaNexPot;

      if (cancel)
      {
        // Cancelling restores all three captured values, whichever handle was dragged.
        p.KnobSize = this.startSize;
        p.StartPos = this.startPos;
        p.EndPos = this.endPos;
        dragMode = nubLoc.None;
        p.InvalidateEx();
        base.OnMouseDragEnd (cancel);
        return;
      }

      PropertyDescriptor pd;

      pd = TypeDescriptor.GetProperties(p)["KnobSize"];
      pd.SetValue(p, p.KnobSize);

      pd = TypeDescriptor.GetProperties(p)["StartPos"];
      pd.SetValue(p, p.StartPos);

      pd = TypeDescriptor.GetProperties(p)["EndPos"];
      pd.SetValue(p, p.EndPos);

      IDesignerHost dh;
      dh = p.Container as IDesignerHost;
      // The undo service is taken from the designer host found through the control's container.
      // Without it, the values are still written but no undo record is made.
      IUndoControl undoControl = dh.GetService(typeof(IUndoControl)) as IUndoControl;
      if (undoControl != null)
      {
        // Only values that actually changed get an undo entry, so a drag that returns to its start
        // records nothing.
        if(this.startSize != p.KnobSize)
          undoControl.CreatePropertyChangedAction(p, "Knob Size", this.startSize, p.KnobSize);
        if(this.startPos != p.StartPos)
          undoControl.CreatePropertyChangedAction(p, "Start Position", this.startPos, p.StartPos);
        if(this.endPos != p.EndPos)
          undoControl.CreatePropertyChangedAction(p, "End Position", this.endPos, p.EndPos);
      }
      // Clearing the mode hides the angle readout and ends handle handling for later drags.
      dragMode = nubLoc.None;
      base.OnMouseDragEnd (cancel);
    }
		#endregion

		#region Designer Verbs
		public override DesignerVerbCollection Verbs 
		{
			get
			{
				return verbCollection;
			}
		}
		private void ResetKnob(object sender, EventArgs e)
		{
      TeltaNexPot p = (TeltaNexPot)this.Control;
      // The old size is captured before the reset so the undo action has both values.
      Size s = p.KnobSize;
      p.ResetKnobSize();

      IDesignerHost dh = (IDesignerHost)p.Container;
      IUndoControl undoControl = (IUndoControl)dh.GetService(typeof(IUndoControl));
      if (undoControl != null)
      {
        undoControl.CreatePropertyChangedAction(p, "Knob Size", s, p.KnobSize);
      }
		}
		private void ResetChannel(object sender, EventArgs e)
		{
      TeltaNexPot p = (TeltaNexPot)this.Control;
      double sp = p.StartPos;
      double ep = p.EndPos;
      // After the reset, both values are written through descriptors and then recorded as one
      // grouped undo action, so a single undo restores both.
      p.ResetKnobSE();
      PropertyDescriptor pd;
      pd = TypeDescriptor.GetProperties(p)["StartPos"];
      pd.SetValue(p, p.StartPos);

      pd = TypeDescriptor.GetProperties(p)["EndPos"];
      pd.SetValue(p, p.EndPos);

      IDesignerHost dh = (IDesignerHost)p.Container;
      IUndoControl undoControl = (IUndoControl)dh.GetService(typeof(IUndoControl));
      if (undoControl != null)
      {
        PropertyChangedItem[] pi = new PropertyChangedItem[2];
        pi[0] = new PropertyChangedItem("Start Position", sp, p.StartPos);
        pi[1] = new PropertyChangedItem("End Position", ep, p.EndPos);      	
        undoControl.CreatePropertiesChangedAction(p, pi);
      }
		}
		
		private void ResetImage(object sender, EventArgs e)
		{
      TeltaNexPot p = (TeltaNexPot)this.Control;
      // All three image settings are captured before the reset and recorded together as one undo
      // action.
      ImageInfoItem bi = p.BaseImageInfo;
      ImageInfoItem ri = p.KnobRingInfo;
      ImageInfoItem si = p.KnobShadingInfo;
      p.ResetKnobImage();

      IDesignerHost dh = (IDesignerHost)p.Container;
      IUndoControl undoControl = (IUndoControl)dh.GetService(typeof(IUndoControl));
      if (undoControl != null)
      {
        PropertyChangedItem[] pi = new PropertyChangedItem[3];
        pi[0] = new PropertyChangedItem("Base Image", bi, p.BaseImageInfo);
        pi[1] = new PropertyChangedItem("Ring Image", ri, p.KnobRingInfo);
        pi[2] = new PropertyChangedItem("Shading Image", si, p.KnobShadingInfo);
        undoControl.CreatePropertiesChangedAction(p, pi);
      }
		}
		#endregion
    
    /// <summary>
    /// Pairs a handle's hit rectangle with the handle it stands for.
    /// </summary>
    private class nubEnt
    {
      public Rectangle rec;
      public nubLoc loc;
    }
    /// <summary>
    /// Identifies each of the eight sizing handles and the two angle handles. None means no handle,
    /// and it is the default for dragMode.
    /// </summary>
    private enum nubLoc
    {
      None = 0,
      UL,
      UC,
      UR,
      L,
      R,
      LL,
      LC,
      LR,
      SP,
      EP
    }
  }
}
