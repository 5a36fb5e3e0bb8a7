/*
 * A design-time designer for a region-shaped button lets the user edit the button's polygon
 * vertices directly on the design surface. Initialize casts the component, registers four menu
 * verbs and hooks the lock-change and selection-change events. Those events set _editMode, which
 * controls whether OnPaintAdornments draws 7x7 vertex handles and whether a mouse drag moves a
 * vertex instead of the whole control. A vertex drag runs through OnMouseDragBegin,
 * OnMouseDragMove and OnMouseDragEnd. They share _currentNub (the dragged index, -1 for none) and
 * _dragVert (its starting point), and a completed drag records an undo entry. The verbs either
 * open modal dialogs or fit the control's bounds and its vertices to each other.
 */
using Foundation.Interfaces;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Relies on the component implementing IHProRegionButton and its Control implementing
    /// IHiddenProperties; both casts throw InvalidCastException otherwise.
    /// </summary>
    public class TeltaNexRegionButtonDesigner : ControlDesigner
    {
        /// <summary>
        /// Set in Initialize. The handlers below use it without null checks, so Initialize must run
        /// before them.
        /// </summary>
        private IHProRegionButton _regionControl;
        /// <summary>
        /// True only while this component is selected and not locked, or after an unlock via
        /// LockChanged; it gates both handle painting and vertex dragging.
        /// </summary>
        private bool _editMode = false;
        /// <summary>
        /// Saved in OnMouseDragBegin, then used to restore the vertex on cancel or to rebuild the
        /// pre-drag array for undo.
        /// </summary>
        private Point _dragVert;
        /// <summary>
        /// Index into Vertices of the handle being dragged; -1 routes every drag event to the base
        /// designer's normal move behavior.
        /// </summary>
        private int _currentNub = -1;
        private DesignerVerb[] _verbs;
        /// <summary>
        /// Built once in Initialize, returned by Verbs and cleared in Dispose.
        /// </summary>
        private DesignerVerbCollection _verbCollection;


        public TeltaNexRegionButtonDesigner()
            : base()
        {
        }


        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            // The cast throws if the component does not implement IHProRegionButton.
            _regionControl = (IHProRegionButton)component;
            // Lock changes set edit mode directly, without consulting the selection.
            _regionControl.DesignerControl._LockChanged += new LockChangedEventHandler(LockChanged);

            _verbs = new DesignerVerb[4];
            _verbs[0] = new DesignerVerb("Region Wizard...", new EventHandler(RegionWizardHandler));
            _verbs[1] = new DesignerVerb("Transform Tool...", new EventHandler(TransformHandler));
            _verbs[2] = new DesignerVerb("Resize Bounding Box to Fit Region", new EventHandler(SizeToFitHandler));
            _verbs[3] = new DesignerVerb("Resize Region to Fit Bounding Box", new EventHandler(FitToSizeHandler));
            // Because the Verbs override returns this collection, these four verbs are the only
            // ones offered.
            _verbCollection = new DesignerVerbCollection(_verbs);


            // initiates OnDrag events.
            EnableDragDrop(true);

            // For detecting when we are "armed" for edit mode with a control
            ISelectionService selsvc = (ISelectionService)GetService(typeof(ISelectionService));
            // Without a selection service, only LockChanged ever sets edit mode.
            if (selsvc != null)
            {
                selsvc.SelectionChanged += new EventHandler(OnSelectionChanged);
            }
        }




        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _verbCollection.Clear();

                // Remove SelectionChanged event so we don't leak memory
                ISelectionService selsvc = (ISelectionService)GetService(typeof(ISelectionService));
                if (selsvc != null)
                {
                    // A freshly built delegate still unsubscribes the one added in Initialize,
                    // because delegate equality compares target and method.
                    selsvc.SelectionChanged -= new EventHandler(OnSelectionChanged);
                }
            }
            base.Dispose(disposing);
        }





        // Remove unwanted properties.
        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);

            // The control supplies two separate name lists, and only one of them is removed,
            // depending on the code-DOM flag; they are never combined.
            IHiddenProperties prop_hider = (IHiddenProperties) Control;

            if (!TeltaNexApplication.InCodeDom)
            {
                foreach (string pname in prop_hider.HiddenProperties)
                {
                    properties.Remove(pname);
                }
            }
            else
            {
                foreach (string fpname in prop_hider.FactoryHiddenProperties)
                {
                    properties.Remove(fpname);
                }
            }
        }


        public override SelectionRules SelectionRules
        {
            get
            {
                // Locking is read from the control's TeltaNexLocked flag. OnSelectionChanged and
                // OnMouseDragBegin test this property too, so a locked control never enters vertex
                // editing through them.
                if (_regionControl != null && this._regionControl.DesignerControl.TeltaNexLocked)
                {
                    return SelectionRules.Locked;
                }
                return base.SelectionRules;
            }
        }

        // Event indicates another control has been selected
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            bool open = false;

            ISelectionService selsvc = (ISelectionService)GetService(typeof(ISelectionService));
            if (selsvc != null)
            {
                // open becomes true only when this designer's own component is among the selected
                // components, regardless of what else is selected.
                ICollection iC = selsvc.GetSelectedComponents();

                foreach (object o in iC)
                {
                    if (o == Component)
                    {
                        open = true;
                        break;
                    }
                }
            }

            // Both conditions are required: selected but locked gives false, as does unlocked but
            // not selected.
            _editMode = open && (SelectionRules & SelectionRules.Locked) == 0;

            if (open)
            {
                // Repaints so the handles appear at once.
                _regionControl.DesignerControl.InvalidateEx();
            }
        }



        // Event indicates that the lock state of the control has changed
        private void LockChanged(bool locked)
        {
            // Sets edit mode purely from the lock state; an unlock turns editing on even if the
            // control is not selected.
            _editMode = !locked;
        }


        // Test if a point on the screen is actually over a change point indicator
        private int IsPointOverNubbin(Point pp)
        {
            int retval = -1;
            int cur = 0;

            // Unesseccary, catches drop of non region.
            if (_regionControl.Vertices == null)
            {
                return -1;
            }

            // One rectangle is reused; only its X and Y move per vertex, keeping the same geometry
            // as the drawn handles.
            Rectangle r = new Rectangle(0, 0, 7, 7);

            foreach (Point p in _regionControl.Vertices)
            {
                r.X = p.X - 3;
                r.Y = p.Y - 3;

                if (r.Contains(pp))
                {
                    retval = cur;
                    break;
                }

                cur++;
            }
            return retval;
        }


        // Mouse changes shape when over a change point
        protected override void OnSetCursor()
        {
            base.OnSetCursor();
            // Converts the screen cursor position to client coordinates, the space in which
            // vertices are hit-tested and drawn.
            Point pp = _regionControl.DesignerControl.PointToClient(Cursor.Position);

            if (IsPointOverNubbin(pp) != -1)
            {
                // Only over a handle is the cursor replaced; elsewhere the base designer's cursor
                // stays.
                Cursor.Current = Cursors.Cross;
            }
        }


        /// <summary>
        /// The x and y arguments are only forwarded to the base; the hit test uses Cursor.Position
        /// converted to client coordinates.
        /// </summary>
        protected override void OnMouseDragBegin(int x, int y)
        {
            // get client point
            Point pp = _regionControl.DesignerControl.PointToClient(Cursor.Position);

            // check if we're over a vertice
            _currentNub = (_editMode && (SelectionRules & SelectionRules.Locked) == 0) ? IsPointOverNubbin(pp) : -1;

            if (_currentNub == -1)
            {
                base.OnMouseDragBegin(x, y);
                return;
            }

            // store curent info
            Point p0 = _regionControl.Vertices[_currentNub];
            // A copy of the vertex's starting point, kept for cancel and undo.
            _dragVert = new Point(p0.X, p0.Y);

            _regionControl.DesignerControl.InvalidateEx();
        }

        protected override void OnMouseDragMove(int x, int y)
        {
            if (_currentNub == -1)
            {
                base.OnMouseDragMove(x, y);
                return;
            }

            Point pp = _regionControl.DesignerControl.PointToClient(Cursor.Position);
            // Stores the client-space cursor point into the array returned by Vertices, without
            // clamping it to the control's bounds.
            _regionControl.Vertices[_currentNub] = pp;
            _regionControl.DesignerControl.InvalidateEx();
        }


        protected override void OnMouseDragEnd(bool cancel)
        {
            if (_currentNub == -1)
            {
                base.OnMouseDragEnd(cancel);
                return;
            }

            if (cancel)
            {
                // On cancel the saved point goes back and no undo entry is made.
                _regionControl.Vertices[_currentNub] = _dragVert;
                _currentNub = -1;
                _regionControl.DesignerControl.InvalidateEx();
                return;
            }

            // newVerts is a copy holding the dragged position, while the dragged element of verts
            // is reset to _dragVert so that verts holds the pre-drag state. For example, with
            // [(0,0),(20,5)] and index 1 dragged to (30,8), newVerts is [(0,0),(30,8)] and verts
            // is [(0,0),(20,5)]. Each element is copied before it is reset.
            Point[] verts = _regionControl.Vertices;
            Point[] newVerts = new Point[verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                newVerts[i] = verts[i];
                if (i == _currentNub)
                {
                    verts[i] = _dragVert;
                }
            }

            _regionControl.Vertices = newVerts;
            _currentNub = -1;
            // Old and new arrays are passed to the undo entry after the new array has been
            // assigned through the setter.
            _regionControl.MakeVertexChangeUndo(verts, newVerts);
        }



        // Paint Handler; only applies if we're on edit mode
        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
            if (_editMode)
            {
                Graphics g = pe.Graphics;

                foreach (Point p in _regionControl.Vertices)
                {
                    // Uses the same 7x7 box as IsPointOverNubbin, so the drawn handle matches the
                    // clickable area.
                    Rectangle r = new Rectangle(p.X - 3, p.Y - 3, 7, 7);
                    g.FillRectangle(Brushes.LightBlue, r);
                    g.DrawRectangle(Pens.Black, r);
                }

                // The range check keeps a stale index from indexing past a shorter array; the
                // dragged handle is filled black over its light-blue box.
                if ((_currentNub >= 0) && (_currentNub < _regionControl.Vertices.Length))
                {
                    Point p = _regionControl.Vertices[_currentNub];
                    Rectangle r = new Rectangle(p.X - 3, p.Y - 3, 7, 7);
                    g.FillRectangle(Brushes.Black, r);
                }
            }
        }



        // Replace normal verbs with custom verbs
        public override DesignerVerbCollection Verbs
        {
            get
            {
                return _verbCollection;
            }
        }



        private void RegionWizardHandler(object sender, EventArgs e)
        {
            // Both dialogs are modal and receive the control itself; whatever they change is up to
            // them.
            RegionWizard wiz = new RegionWizard(_regionControl);
            wiz.ShowDialog();
        }


        private void TransformHandler(object sender, EventArgs e)
        {
            RegionTransformForm fourm = new RegionTransformForm(_regionControl);
            fourm.ShowDialog();
        }


        /// <summary>
        /// Moves and resizes the control to the vertices' bounding box and shifts the vertices so
        /// the box's upper-left corner is (0,0). For vertices (10,20),(50,20),(30,60): ul=(10,20)
        /// and lr=(50,60), the vertices become (0,0),(40,0),(20,40), the location moves by (10,20)
        /// and the size becomes 44x44. An empty vertex array throws at verts[0].
        /// </summary>
        private void SizeToFitHandler(object sender, EventArgs e)
        {
            Point[] verts = new Point[_regionControl.Vertices.Length];
            _regionControl.Vertices.CopyTo(verts, 0);

            Point ul = new Point(verts[0].X, verts[0].Y);
            Point lr = new Point(verts[0].X, verts[0].Y);

            foreach (Point pp in verts)
            {
                if (pp.X < ul.X) ul.X = pp.X;
                if (pp.Y < ul.Y) ul.Y = pp.Y;
                if (pp.X > lr.X) lr.X = pp.X;
                if (pp.Y > lr.Y) lr.Y = pp.Y;
            }

            for (int i = 0; i < verts.Length; i++)
            {
                verts[i].X -= ul.X;
                verts[i].Y -= ul.Y;
            }

            Point oldLoc = _regionControl.DesignerControl.Location;
            Point newLoc = new Point(_regionControl.DesignerControl.Location.X + ul.X, _regionControl.DesignerControl.Location.Y + ul.Y);
            Size oldSize = _regionControl.DesignerControl.Size;
            Size newSize = new Size((lr.X - ul.X) + 4, (lr.Y - ul.Y) + 4);

            // Location and Size are applied before the undo action is recorded.
            _regionControl.DesignerControl.Location = newLoc;
            _regionControl.DesignerControl.Size = newSize;

            IDesignerHost host = (IDesignerHost)_regionControl.DesignerControl.Container;
            IUndoControl undo = (IUndoControl)host.GetService(typeof(IUndoControl));

            PropertyChangedItem[] items = new PropertyChangedItem[3];
            items[0] = new PropertyChangedItem("Location", oldLoc, newLoc);
            items[1] = new PropertyChangedItem("Size", oldSize, newSize);
            // The undo item captures the current Vertices as the old value, so it must be built
            // before the assignment that follows it.
            items[2] = new PropertyChangedItem("Vertices", _regionControl.Vertices, verts);
            undo.CreatePropertiesChangedAction(_regionControl.DesignerControl, items);
            _regionControl.Vertices = verts;

            IComponentChangeService componentChangeSvc = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));

            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(_regionControl.DesignerControl.GetType());
            // Exact-case lookup. If a property is missing, its change notification is skipped, and
            // the property-grid refreshes below still run.
            PropertyDescriptor pd = pdc.Find("ControlSize", false);
            if (pd != null)
            {
                componentChangeSvc.OnComponentChanging(_regionControl.DesignerControl, pd);
                componentChangeSvc.OnComponentChanged(_regionControl.DesignerControl, pd, oldSize, newSize);
            }

            pd = pdc.Find("ControlLocation", false);
            if (pd != null)
            {
                componentChangeSvc.OnComponentChanging(_regionControl.DesignerControl, pd);
                componentChangeSvc.OnComponentChanged(_regionControl.DesignerControl, pd, oldLoc, newLoc);
            }

            RefreshPropertyGrid("Location");
            RefreshPropertyGrid("Size");
            RefreshPropertyGrid("Vertices");
            RefreshPropertyGrid("ControlSize");
            RefreshPropertyGrid("ControlLocation");
        }


        /// <summary>
        /// Refreshes a property row for the designed control rather than for this designer.
        /// </summary>
        void RefreshPropertyGrid(string pname)
        {
            RefreshPropertyGrid(pname, _regionControl.DesignerControl); 
        }


        protected void RefreshPropertyGrid(string pname, object component = null)
        {
            // A null component defaults to the designer itself; nothing happens when no property
            // grid is registered.
            if (component == null) component = this;
            if (global::Utilities.TeltaNexApplication.PropertyGrid != null)
            {
                global::Utilities.TeltaNexApplication.PropertyGrid.RefreshProperty(component, pname);
            }
        }



        /// <summary>
        /// Scales the vertices about their bounding-box center so the box matches the control's
        /// width and height, then shifts them inside the control and nudges any edge points. An
        /// empty vertex array throws inside MakeBoundingRect.
        /// </summary>
        private void FitToSizeHandler(object sender, EventArgs e)
        {
            Point[] verts = new Point[_regionControl.Vertices.Length];
            _regionControl.Vertices.CopyTo(verts, 0);

            // compute bounding box of button.
            RectangleF boundingBox = MakeBoundingRect(verts);

            // Clamping avoids dividing by zero when every vertex shares one X or one Y.
            if (boundingBox.Width < 1) boundingBox.Width = 1;
            if (boundingBox.Height < 1) boundingBox.Height = 1;


            PointF center = new PointF(boundingBox.X + boundingBox.Width / 2, boundingBox.Y + boundingBox.Height / 2);

            // make a matrix that preforms desired cahanges.
            float scaleX = _regionControl.DesignerControl.Width / boundingBox.Width;
            float scaleY = _regionControl.DesignerControl.Height / boundingBox.Height;

            Matrix mTrans = new Matrix();
            mTrans.Translate(-center.X, -center.Y);

            Matrix mScale = new Matrix();
            mScale.Scale(scaleX, scaleY);            
            
            // With Append the steps run in order: translate by minus the center, scale, then
            // translate back. For a box at (10,10) of size 20x10 and a 40x40 control, the center
            // is (20,15) and the scale is (2,4). The point (10,10) becomes (-10,-5), then
            // (-20,-20), then (0,-5).
            mTrans.Multiply(mScale, MatrixOrder.Append);

            Matrix reTrans = new Matrix();
            reTrans.Translate(center.X, center.Y);

            mTrans.Multiply(reTrans, MatrixOrder.Append);

            // Transforming a Point array gives integer results, so fractional coordinates are
            // lost.
            mTrans.TransformPoints(verts);

            // the matrix transforms maintianing relative orientation, now need to translate
            // back to place with upper left corner @ (0,0).
            float tx = 0;
            float ty = 0;
            FindTranslateCoords(verts, ref tx, ref ty);

            Matrix backMove = new Matrix();
            // Subtracts the measured overshoot; in the example, dy=-5 moves (0,-5) to (0,0).
            backMove.Translate(-tx, -ty);
            backMove.TransformPoints(verts);

            // sometimes points lie outside of bounds, so they need to be pushed in.
            PushInEdges(verts);

            // The current Vertices are taken as the old state before the setter replaces them.
            _regionControl.MakeVertexChangeUndo(_regionControl.Vertices, verts);
            _regionControl.Vertices = verts;
        }


        // Needed because the matrix reorientation may extend past the boundaries of the button,
        //  this method determines how far the transformation overshoots in both dimensions and
        //  retries the transformed points to be intirely inside the button.
        private void FindTranslateCoords(Point[] verts, ref float dx, ref float dy)
        {
            // All four start at 0, so leftMost and topMost record only negative coordinates, and
            // rightMost and bottomMost record only how far points pass Width or Height. A point at
            // exactly Width counts as 0. When both sides overshoot, the sums partly cancel: -3 on
            // the left and 2 on the right give dx=-1.
            int leftMost = 0, rightMost = 0, topMost = 0, bottomMost = 0;

            for (int i = 0; i < verts.Length; i++)
            {
                if (verts[i].X < leftMost) leftMost = verts[i].X;
                if (verts[i].Y < topMost) topMost = verts[i].Y;
                if (verts[i].X - _regionControl.DesignerControl.Width > rightMost) rightMost = verts[i].X - _regionControl.DesignerControl.Width;
                if (verts[i].Y - _regionControl.DesignerControl.Height > bottomMost) bottomMost = verts[i].Y - _regionControl.DesignerControl.Height;
            }

            dx = leftMost + rightMost;
            dy = topMost + bottomMost;
        }


        // Sometiems points are exactly on edge of design surface, don't want these, so 
        //  make them fit.
        private void PushInEdges(Point[] verts)
        {
            // Each coordinate moves by 2 pixels at most, once. With Width 40, x=40 becomes 38 and
            // x=-1 becomes 1, but x=-5 only reaches -3.
            for (int i = 0; i < verts.Length; i++)
            {
                if (verts[i].X >= _regionControl.DesignerControl.Width) verts[i].X -= 2;
                if (verts[i].X < 0) verts[i].X += 2;
                if (verts[i].Y >= _regionControl.DesignerControl.Height) verts[i].Y -= 2;
                if (verts[i].Y < 0) verts[i].Y += 2;
            }
        }



        // Given a group of points, find a rectangle that holds them all.
        private RectangleF MakeBoundingRect(Point[] verts)
        {
            // Starts both corners at the first vertex, so an empty array throws; collinear
            // vertices give a zero width or height, which FitToSizeHandler clamps to 1.
            PointF ulC, lrC;
            ulC = new PointF(verts[0].X, verts[0].Y);
            lrC = new PointF(verts[0].X, verts[0].Y);
            PointF pp;
            foreach (Point p in verts)
            {
                pp = (PointF)p;
                if (pp.X < ulC.X) ulC.X = pp.X;
                if (pp.Y < ulC.Y) ulC.Y = pp.Y;
                if (pp.X > lrC.X) lrC.X = pp.X;
                if (pp.Y > lrC.Y) lrC.Y = pp.Y;
            }

            float width = lrC.X - ulC.X;
            float height = lrC.Y - ulC.Y;
            return new RectangleF(ulC.X, ulC.Y, width, height);
        }


    }
}
