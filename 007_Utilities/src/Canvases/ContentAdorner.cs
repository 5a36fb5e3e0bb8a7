/*
 * Draws one content presenter, at 0.7 opacity, in the adorner layer over an element. WPF finds
 * that presenter through VisualChildrenCount and GetVisualChild. Setting Location moves it by
 * arranging again, without measuring again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Utilities.Canvases
{
    /// <summary>
    /// Shows content (e.g. what is being dragged) over an element, at a location on it.
    /// </summary>
    public class ContentAdorner : Adorner
    {
        private readonly ContentPresenter _presenter;
        private Point _location;

        public ContentAdorner(UIElement adornedElement, object content)
            : base(adornedElement)
        {
            _presenter = new ContentPresenter { Content = content, Opacity = 0.7 };
            AddVisualChild(_presenter);
            // The adorner takes no hits, so mouse events reach the elements beneath it.
            IsHitTestVisible = false;
        }

        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                // Only arrange is invalidated, because moving does not change the presenter's
                // size.
                InvalidateArrange();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is not checked, since there is only one child.
            return _presenter;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _presenter.Measure(constraint);
            return _presenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The presenter is placed at Location at its measured size, while the adorner takes
            // the whole size it is offered.
            _presenter.Arrange(new Rect(_location, _presenter.DesiredSize));
            return finalSize;
        }
    }
}
