/*
 * Draws a resize decorator's selection frame and eight thumbs into a capsule canvas. It turns a
 * press, moves and a release over a thumb into the view model's drag-started, drag-delta and
 * drag-completed calls. Thumb positions come from the view model as offsets from the object's top
 * left, and every thumb is a square as wide as the negated X of the northwest thumb. During a
 * drag, the thumb's name, the grab offset and the start point are kept between mouse events.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Controls.ViewModels;
using Foundation.Interfaces;

namespace Utilities.Canvases
{
    /// <summary>
    /// Draws a resize decorator on a capsule canvas: the selection rectangle around the object and,
    /// while it can be resized, the eight thumbs; dragging a thumb resizes the object through the
    /// decorator the way a WPF thumb would. Mouse positions are surface positions.
    /// </summary>
    public class ResizeDecoratorCapsuleView<K> : ICapsuleView
        where K : IEquatable<K>
    {
        /// <summary>
        /// Hit-testing goes through the thumbs in this order, so where thumbs overlap the first one
        /// listed wins.
        /// </summary>
        private static readonly string[] ThumbNames =
            { "Northwest", "North", "Northeast", "East", "Southeast", "South", "Southwest", "West" };

        private static readonly Pen SelectionPen = new Pen(SelectionCanvas.SelectionBrush, 1);

        private readonly ResizeDecoratorViewModel<K> _viewModel;
        private string _draggedThumb;
        private Vector _grabOffset;
        private Point _dragStart;

        public ResizeDecoratorCapsuleView(ResizeDecoratorViewModel<K> viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// The northwest thumb's X is taken as minus the thumb size: a thumb at (-4, -4) gives
        /// squares 4 wide and 4 high.
        /// </summary>
        private double Thickness
        {
            get { return -_viewModel.NorthwestThumb.X; }
        }

        /// <summary>
        /// The thumb's corner relative to the object's top left.
        /// </summary>
        private Point ThumbPoint(string name)
        {
            switch (name)
            {
                case "Northwest": return _viewModel.NorthwestThumb;
                case "North": return _viewModel.NorthThumb;
                case "Northeast": return _viewModel.NortheastThumb;
                case "East": return _viewModel.EastThumb;
                case "Southeast": return _viewModel.SoutheastThumb;
                case "South": return _viewModel.SouthThumb;
                case "Southwest": return _viewModel.SouthwestThumb;
                // Any name not listed above falls through to the west thumb.
                default: return _viewModel.WestThumb;
            }
        }

        private Rect ThumbOnSurface(string name)
        {
            // A thumb's place on the surface is the parent's location plus the thumb's offset.
            return new Rect(_viewModel.Parent.Location + (Vector)ThumbPoint(name), new Size(Thickness, Thickness));
        }

        private string ThumbAt(Point position)
        {
            // A hidden decorator, or one that cannot resize, has no thumbs to hit.
            if (!_viewModel.IsVisible || !_viewModel.CanResize)
                return null;
            foreach (var name in ThumbNames)
            {
                if (ThumbOnSurface(name).Contains(position))
                    return name;
            }
            return null;
        }

        /// <summary>
        /// Nothing is drawn in the normal pass; the decorator appears only in the selection pass.
        /// </summary>
        public void OnRender(Point parentPosition, DrawingContext drawingContext)
        {
        }

        public void OnRenderSelection(Point parentPosition, DrawingContext drawingContext)
        {
            if (!_viewModel.IsVisible)
                return;

            var size = _viewModel.SelectionRectangle.Size;
            // The frame starts one thumb size up and left of the parent position and takes the
            // view model's selection rectangle size.
            drawingContext.DrawRectangle(null, SelectionPen,
                new Rect(parentPosition.X - Thickness, parentPosition.Y - Thickness, size.Width, size.Height));

            // Without resizing, only the frame is drawn.
            if (!_viewModel.CanResize)
                return;

            foreach (var name in ThumbNames)
            {
                drawingContext.DrawRectangle(SelectionCanvas.SelectionBrush, null,
                    new Rect(parentPosition + (Vector)ThumbPoint(name), new Size(Thickness, Thickness)));
            }
        }

        public bool IsHitTestVisibleAtPoint(Point position)
        {
            // The decorator keeps taking the mouse for the whole drag, even after the pointer
            // leaves every thumb.
            return _draggedThumb != null || ThumbAt(position) != null;
        }

        public void OnMouseDown(Point mousePosition, MouseButtonEventArgs e)
        {
            var name = ThumbAt(mousePosition);
            // Only a left press on a thumb starts a drag; other presses are left unhandled for the
            // canvas.
            if (name == null || e.ChangedButton != MouseButton.Left)
                return;

            _draggedThumb = name;
            // The grab offset is where inside the thumb the press landed: a press at (105, 52) on
            // a thumb at (100, 50) gives (5, 2).
            _grabOffset = mousePosition - ThumbOnSurface(name).TopLeft;
            _dragStart = mousePosition;
            _viewModel.OnThumbDragStarted(this, EventArgs.Empty);
            e.Handled = true;
        }

        /// <summary>
        /// Like a thumb's drag delta, the change is measured from where the thumb stands now, so a
        /// change the grid snapping did not take is offered again on the next move.
        /// </summary>
        public void OnMouseMove(Point mousePosition, MouseEventArgs e)
        {
            if (_draggedThumb == null)
                return;

            // Continuing the example, if the thumb now stands at (100, 50) and the mouse is at
            // (112, 52), the change is (112, 52) − (105, 52) = (7, 0).
            var change = mousePosition - (ThumbOnSurface(_draggedThumb).TopLeft + _grabOffset);
            // A zero change sends no delta, but the move is still marked handled.
            if (change.X != 0 || change.Y != 0)
                _viewModel.OnThumbDragged(this, new DragDeltaEventArgsWithThumbName(change.X, change.Y, _draggedThumb));
            e.Handled = true;
        }

        public void OnMouseUp(Point mousePosition, MouseButtonEventArgs e)
        {
            if (_draggedThumb == null)
                return;

            _draggedThumb = null;
            // The completed change is measured from the press point, not from the thumb, and the
            // drag is reported as not cancelled.
            var change = mousePosition - _dragStart;
            _viewModel.OnThumbDragCompleted(this, new DragCompletedEventArgs(change.X, change.Y, false));
            e.Handled = true;
        }

        /// <summary>
        /// Enter, leave, double click and drag-and-drop events have no effect on the decorator.
        /// </summary>
        public void OnMouseEnter(Point mousePosition, MouseEventArgs e)
        {
        }

        public void OnMouseLeave(Point mousePosition, MouseEventArgs e)
        {
        }

        public void OnMouseDoubleClick(Point position, MouseButtonEventArgs e)
        {
        }

        public void OnDragEnter(Point position, DragEventArgs e)
        {
        }

        public void OnDragOver(Point position, DragEventArgs e)
        {
        }

        public void OnDrop(Point position, DragEventArgs e)
        {
        }
    }
}
