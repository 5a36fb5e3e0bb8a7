/*
 * Shared helpers for editing a polygon region by mouse: they build a starting rectangle of
 * vertices, test whether a point lies inside the polygon, and decide whether a click deletes a
 * vertex or adds one on an edge. They also record a vertex change for undo and raise designer
 * change notifications. The polygon is a plain Point array passed in by the caller, and no state
 * is kept here except the nub size constants, which the preview control also uses for drawing.
 */
using System;
using System.Drawing;
using System.ComponentModel.Design;
using System.Reflection;

namespace TELTANEX.VALRIBEX.Controls
{
    public static class RegionControl
    {
        /// <summary>
        /// Half-width of the square handle ("nub") drawn and hit-tested around each vertex, so
        /// NUB_SIZE is 7 pixels centred on the vertex.
        /// </summary>
        public const int NUB_OFF = 3;
        public const int NUB_SIZE = NUB_OFF * 2 + 1;
        public const int MARGIN = 0;

        /// <summary>
        /// Replaces the array with four corners in clockwise screen order; width-1 and height-1 are
        /// the last pixel indices, so a 100x50 area gives (0,0),(99,0),(99,49),(0,49).
        /// </summary>
        public static void CreateInitialVertices(ref Point[] vertices, int width, int height)
        {
            vertices = new Point[4];

            int left = MARGIN;
            int right = width - 1 - MARGIN;
            int top = MARGIN;
            int bottom = height - 1 - MARGIN;

            vertices[0] = new Point(left, top);
            vertices[1] = new Point(right, top);
            vertices[2] = new Point(right, bottom);
            vertices[3] = new Point(left, bottom);
        }

        /// <summary>
        /// Winding-angle test: it sums the signed angle each edge sweeps as seen from (x,y), which
        /// totals about ±2π inside and about 0 outside, so π is the cut-off; null vertices leave
        /// the sum at 0 and return false.
        /// </summary>
        public static bool IsPointWithinRegion(int x, int y, Point[] vertices)
        {
            double sum = 0.0;
            if (vertices != null)
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    Point p1 = vertices[i];
                    Point p2 = vertices[(i + 1) % vertices.Length];

                    Point p1s = new Point(p1.X - x, p1.Y - y);
                    Point p2s = new Point(p2.X - x, p2.Y - y);

                    // get angle between
                    double angle1 = Math.Atan2(p1s.Y, p1s.X);
                    double angle2 = Math.Atan2(p2s.Y, p2s.X);

                    double diff = angle2 - angle1;
                    // Wrap each step into (-π, π] so an edge crossing the Atan2 branch cut counts
                    // as the short turn, not a near full circle.
                    while (diff > Math.PI)
                        diff -= Math.PI * 2;
                    while (diff < -Math.PI)
                        diff += Math.PI * 2;

                    sum += diff;
                }
            }

            return Math.Abs(sum) > Math.PI;
        }

        public static VertexOperation GetVertexOperation(Point pnt, Point[] vertices, ref int vertOpIdx, ref Point vertOpPnt)
        {
            VertexOperation vertOp = VertexOperation.NONE;

            vertOpIdx = -1;

            // Deletion is only offered while more than three vertices remain, so the polygon never
            // drops below a triangle.
            if (vertices.Length > 3)
            {
                Rectangle nubRect = new Rectangle(0, 0, NUB_SIZE, NUB_SIZE);
                for (int i = 0; i < vertices.Length; i++)
                {
                    Point vpnt = vertices[i];

                    nubRect.X = vpnt.X - NUB_OFF;
                    nubRect.Y = vpnt.Y - NUB_OFF;

                    // Rectangle.Contains covers pixels vpnt-3 through vpnt+3, the same square
                    // drawn as the nub.
                    if (nubRect.Contains(pnt))
                    {
                        vertOp = VertexOperation.DELETE;
                        vertOpIdx = i;

                        return vertOp;
                    }
                }
            }
            // Only edges whose perpendicular distance is under NUB_SIZE count, and the closest one
            // wins; vertOpPnt is written only when an edge is picked.
            float minDist = NUB_SIZE;
            for (int i = 0; i < vertices.Length; i++)
            {
                Point p1 = vertices[i];
                Point p2 = vertices[(i + 1) % vertices.Length];

                PointF c = new Point(p2.X - p1.X, p2.Y - p1.Y);
                float magn = (float)Math.Sqrt(c.X * c.X + c.Y * c.Y);

                c.X /= magn;
                c.Y /= magn;

                PointF cp1 = new Point(pnt.X - p1.X, pnt.Y - p1.Y);

                float proj = c.X * cp1.X + c.Y * cp1.Y;

                // Skip points whose foot of the perpendicular falls outside the segment.
                if (proj < 0.0f || proj > magn)
                    continue;

                float magn2 = (float)Math.Sqrt(cp1.X * cp1.X + cp1.Y * cp1.Y);
                // Pythagoras gives the perpendicular distance: for edge (0,0)-(10,0) and point
                // (4,3), proj is 4, magn2 is 5, dist is 3, so vertOpPnt becomes (4,0) and
                // vertOpIdx is the edge's start index.
                float dist = (float)Math.Sqrt(magn2 * magn2 - proj * proj);

                if (dist < minDist)
                {
                    minDist = dist;
                    vertOpPnt = new Point((int)(p1.X + c.X * proj + 0.5f), (int)(p1.Y + c.Y * proj + 0.5f));
                    vertOpIdx = i;
                }
            }

            if (vertOpIdx != -1)
            {
                vertOp = VertexOperation.ADD;

                return vertOp;
            }

            vertOp = VertexOperation.NONE;

            return vertOp;
        }

        /// <summary>
        /// Looks up the undo service through the control's IDesignerHost container and logs the old
        /// and new arrays as a "Vertices" property change.
        /// </summary>
        public static void MakeVertexChangeUndo(System.Windows.Forms.Control ctrl, Point[] origVerts, Point[] newVerts)
        {
            // Now, make undo item for changing set of vertices
            IDesignerHost ctrlHost = (IDesignerHost)ctrl.Container;
            IUndoControl undoCtrl = (IUndoControl)ctrlHost.GetService(typeof(IUndoControl));
            undoCtrl.CreatePropertyChangedAction(ctrl, "Vertices", origVerts, newVerts);

            // And let anyone else know that the vertices have changed
            IComponentChangeService changService = (IComponentChangeService)ctrlHost.GetService(typeof(IComponentChangeService));

            Type ctrlType = ctrl.GetType();
            System.ComponentModel.PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(ctrlType);

            System.ComponentModel.PropertyDescriptor changedProp = props.Find("Vertices", false);

            if (changedProp != null)
            {
                // Changing must be raised before Changed, as IComponentChangeService listeners
                // expect that pair; it is skipped if the type has no "Vertices" property.
                changService.OnComponentChanging(ctrl, changedProp);
                changService.OnComponentChanged(ctrl, changedProp, origVerts, newVerts);
            }

            Storage.TeltaNexStorage.IsDirty = true;
        }
    }
}
