/*
 * Draws a drop-position marker over a UI element in a translucent copy of the selection colour:
 * either the whole element as a filled rectangle, or a horizontal bar with an inward-pointing
 * triangle at each end along the top or bottom edge. The adorner adds itself to the given layer
 * when built and removes itself in Destroy. UpdateAdorner swaps the shape when the requested kind
 * changes. The outline is prebuilt as a Geometry, so OnRender only paints it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Collections.Generic;

using Foundation;
using Utilities;


/*
 * This adorner will fill the UIElement, or just a portion of the top or bottom, depends on the constructor
 */
namespace Venue.Adorners
{
    public class RackInsertAdorner : Adorner
    {
        /// <summary>
        /// Used both as the triangle width and height and as the pen thickness, so the edge bar is
        /// stroked 10 units thick.
        /// </summary>
        const double ADORNER_TRIANGLE_SIZE = 10.0;
        AdornerLayer _layer;
        UIElement _element;

        Pen _pen;
        Brush _brush;
        Geometry _insertGeometry;

        TypeOfAdorner _typeOfAdorner;

        public RackInsertAdorner(UIElement element, AdornerLayer layer, TypeOfAdorner typeOfAdorner)
            : base(element)
        {
            _layer = layer;
            _element = element;
            _layer.Add(this);

            // Alpha 160 of 255 keeps the selection colour about 63% opaque, so the element stays
            // visible beneath it.
            Color colorRHS = Color.FromArgb(/*transparency*/160, Utilities.Canvases.SelectionCanvas.SelectionColor.R,
                                                                 Utilities.Canvases.SelectionCanvas.SelectionColor.G,
                                                                 Utilities.Canvases.SelectionCanvas.SelectionColor.B);

            _brush = new SolidColorBrush(colorRHS);
            _brush.Freeze();
            
            _pen = new Pen(_brush, ADORNER_TRIANGLE_SIZE);
            _pen.Freeze();

            // Ignoring hit tests lets mouse and drag input pass through to the element under the
            // marker.
            this.IsHitTestVisible = false;
            _typeOfAdorner = typeOfAdorner;
            _insertGeometry = CreateInsertShape(_typeOfAdorner);
        }

        public void UpdateAdorner(TypeOfAdorner typeOfAdorner)
        {
            // Only a change of kind rebuilds the shape. RenderSize is read only when the shape is
            // built, so a call with the same kind keeps the old dimensions.
            if (typeOfAdorner != _typeOfAdorner)
            {
                _typeOfAdorner = typeOfAdorner;
                _insertGeometry = CreateInsertShape(_typeOfAdorner);
                this.InvalidateVisual();

            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(_brush, _pen, _insertGeometry);
        }

        /// <summary>
        /// Expects exactly three points. It starts at the first point and draws lines to the
        /// second, the third and back to the first, closing the figure.
        /// </summary>
        PathFigure CreateTriangle(List<Point> path)
        {
            TelnetLog.Assert(path.Count == 3, "Incorrect number of points for a triangle");

            PathSegment figure  = new LineSegment(path[1], true);
            PathSegment figure2 = new LineSegment(path[2], true);
            PathSegment figure3 = new LineSegment(path[0], true);
            var collection = new List<PathSegment> { figure, figure2, figure3 }; 
            PathFigure rc = new PathFigure(path[0], collection, /*closed*/true);
            return rc;
        }

        Geometry CreateInsertShape(TypeOfAdorner typeOfAdorner)
        {
            if (typeOfAdorner == TypeOfAdorner.Full)
            {
                var geometry = new RectangleGeometry(new Rect(_element.RenderSize));
                return geometry;
            }

            // Any kind other than Full or Bottom draws on the top edge (y = 0). Example for Bottom
            // on a 200 by 40 element: y is 40, the left triangle is (0,35),(10,40),(0,45), the
            // right one is (200,35),(190,40),(200,45), and the bar runs from (0,40) to (200,40).
            double y = 0;
            if (typeOfAdorner == TypeOfAdorner.Bottom)
                y = _element.RenderSize.Height;

            var leftPointPath = new List<Point>
            {
                new Point(0, y - ADORNER_TRIANGLE_SIZE / 2),
                new Point(ADORNER_TRIANGLE_SIZE, y),
                new Point(0, y + ADORNER_TRIANGLE_SIZE / 2),
            };

            var rightPointPath = new List<Point>
            {
                new Point(_element.RenderSize.Width, y - ADORNER_TRIANGLE_SIZE / 2),
                new Point(_element.RenderSize.Width - ADORNER_TRIANGLE_SIZE, y),
                new Point(_element.RenderSize.Width, y + ADORNER_TRIANGLE_SIZE / 2),
            };

            PathFigure leftTriangle = CreateTriangle(leftPointPath);
            PathFigure rightTriangle = CreateTriangle(rightPointPath);

            var aBar = new PathFigure();
            aBar.StartPoint = new Point(0, y);
            aBar.Segments.Add(new LineSegment(new Point(_element.RenderSize.Width, y), true));

            var myPathGeometry = new PathGeometry(new List<PathFigure> { leftTriangle, aBar, rightTriangle });

            return myPathGeometry;
        }

        /// <summary>
        /// Takes the adorner off the layer that the constructor added it to.
        /// </summary>
        public void Destroy()
        {
            _layer.Remove(this);
        }
    }
}
