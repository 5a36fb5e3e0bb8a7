/*
 * Draws the live feedback while a wire is being laid out on a canvas: a faint crosshair spanning
 * the canvas at the cursor, a brighter guideline from the last placed waypoint to the cursor, and
 * a small square at the cursor. The caller creates it with the first waypoint, updates
 * CrossHairPoint as the pointer moves and LastWayPoint as waypoints are placed, and calls Detach
 * when done. Both points are snapped to the grid on assignment and stored in surface coordinates.
 * OnRender shifts them by the surface's OffsetFromOrigin to draw them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Foundation;
using Utilities.Canvases;
using Foundation.Interfaces;
using Utilities.ViewModels;

namespace Utilities.Adorners
{
    public class WireCreationAdorner : Adorner
    {
        #region Fields

        protected Point _crossHairPoint;
        protected Point _lastWayPoint;
        protected AdornerLayer _adornerLayer;
        protected IGridInfo _grid;
        protected Surface<ISurfaceObject> _adornerContext;
        protected static readonly Brush CROSSHAIR_BRUSH;
        protected static readonly Brush GUIDELINE_BRUSH;
        protected static readonly Pen CROSSHAIR_PEN;
        protected static readonly Pen GUIDELINE_PEN;

        #endregion

        #region Private Fields

        private static readonly Size WAYPOINT_SIZE = new Size(6, 6);

        #endregion Private Fields

        #region Static Constructor

        /// <summary>
        /// Brushes and pens are created once and frozen so every instance can share them; an alpha
        /// of 96 versus 200 makes the crosshair fainter than the guideline.
        /// </summary>
        static WireCreationAdorner()
        {
            CROSSHAIR_BRUSH = new SolidColorBrush(Color.FromArgb(96, 255, 255, 255));
            CROSSHAIR_BRUSH.Freeze();
            GUIDELINE_BRUSH = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
            GUIDELINE_BRUSH.Freeze();

            CROSSHAIR_PEN = new Pen(CROSSHAIR_BRUSH, 1);
            CROSSHAIR_PEN.Freeze();
            GUIDELINE_PEN = new Pen(GUIDELINE_BRUSH, 1);
            GUIDELINE_PEN.Freeze();
        }
        #endregion Static Constructor
        #region Constructors

        public WireCreationAdorner(Point firstWayPoint, AdornerLayer adornerLayer, UIElement adornedElement, IGridInfo grid)
            : base(adornedElement)
        {
            // _grid must be set before LastWayPoint, because its setter snaps through the grid.
            // OnRender relies on the layer's DataContext being a Surface<ISurfaceObject>, because
            // it reads the offset and canvas size from it.
            _grid = grid;
            _adornerLayer = adornerLayer;
            _adornerLayer.Add(this);
            _adornerContext = _adornerLayer.DataContext as Surface<ISurfaceObject>;

            // Lets mouse input pass through the adorner to the canvas underneath.
            IsHitTestVisible = false;

            LastWayPoint = firstWayPoint;
        }

        #endregion
        #region Properties
        public Point CrossHairPoint
        {
            get { return _crossHairPoint; }
            set
            {
                _crossHairPoint = SnapToGrid.SnapPointToGrid(value, _grid, SnapType.Coordinate);
                InvalidateVisual();
            }
        }
        public Point LastWayPoint
        {
            get { return _lastWayPoint; }

            set
            {
                _lastWayPoint = SnapToGrid.SnapPointToGrid(value, _grid, SnapType.Coordinate);
                InvalidateVisual();
            }
        }
        #endregion
        /// <summary>
        /// Removes itself from the adorner layer.  Should always be called after finishing wire creation.
        /// </summary>
        public void Detach()
        {
            _adornerLayer.Remove(this);
        }

        #region Methods
        protected override void OnRender(DrawingContext dc)
        {
            Point actualPoint = _crossHairPoint - _adornerContext.OffsetFromOrigin;
            // Width of drawing area is the width of the canvas -- draw line through entire area
            dc.DrawLine(CROSSHAIR_PEN, new Point(0, actualPoint.Y), new Point(_adornerContext.CanvasWidth, actualPoint.Y));
            // Height of drawing area is the height of the canvas -- draw line through entire area
            dc.DrawLine(CROSSHAIR_PEN, new Point(actualPoint.X, 0), new Point(actualPoint.X, _adornerContext.CanvasHeight));


            Point actualLastWayPoint = _lastWayPoint - _adornerContext.OffsetFromOrigin;
            //Draw the guideline from the last way point
            dc.DrawLine(GUIDELINE_PEN, actualLastWayPoint, actualPoint);

            // Centers the 6x6 square on the crosshair: a crosshair at (100, 50) gives a square
            // from (97, 47) to (103, 53).
            Point topLeftWayPoint = new Point(actualPoint.X - WAYPOINT_SIZE.Width / 2, actualPoint.Y - WAYPOINT_SIZE.Height / 2);
            Rect rectLastWayPoint = new Rect(topLeftWayPoint, WAYPOINT_SIZE);
            dc.DrawRectangle(GUIDELINE_BRUSH, null, rectLastWayPoint);
        }
        #endregion Methods

    }
}
