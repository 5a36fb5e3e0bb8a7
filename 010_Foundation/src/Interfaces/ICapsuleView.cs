/*
 * View side of a capsule. It renders itself and its selection from a parent position, receives
 * mouse, double-click and drag events, and answers hit tests. Each of these calls takes a Point
 * together with the matching WPF event arguments.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    public interface ICapsuleView
    {
        void OnRender(Point parentPosition, DrawingContext drawingContext);

        void OnMouseEnter(Point mousePosition, MouseEventArgs e);
        void OnMouseLeave(Point mousePosition, MouseEventArgs e);
        void OnMouseUp(Point mousePosition, MouseButtonEventArgs e);
        void OnMouseDown(Point mousePosition, MouseButtonEventArgs e);
        void OnMouseMove(Point mousePosition, MouseEventArgs e);
        bool IsHitTestVisibleAtPoint(Point position);
        void OnMouseDoubleClick(Point position, MouseButtonEventArgs e);

        void OnDragEnter(Point position, DragEventArgs e);
        void OnDragOver(Point position, DragEventArgs e);
        void OnDrop(Point position, DragEventArgs e);
        void OnRenderSelection(Point parentPosition, DrawingContext drawingContext);
    }
}
