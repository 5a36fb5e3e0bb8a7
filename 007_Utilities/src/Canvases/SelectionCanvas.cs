/*
 * Handles selection on a canvas whose DataContext is the surface and whose children each carry an
 * item view model. A left press on blank area first goes to the surface's blank-area listeners. If
 * none takes it, it starts a lasso that is drawn while the mouse is captured. On release, items
 * whose bounds meet the lasso are added to the selection. A press on an item first goes to that
 * item's own mouse-down callback, then selects the item alone or, with Ctrl, toggles it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Foundation.Interfaces;
using PMComponents;

namespace Utilities.Canvases
{
    /// <summary>
    /// The canvas of a design surface: a click selects the item under the pointer (Ctrl adds or
    /// takes it away), a drag on blank area draws a lasso that selects what it touches. Selection
    /// goes through the surface that is the canvas's DataContext.
    /// </summary>
    public class SelectionCanvas : Canvas
    {
        public static readonly Color SelectionColor = Color.FromRgb(0x33, 0x99, 0xFF);
        public static readonly Brush SelectionBrush = CreateFrozenBrush(SelectionColor, 255);
        /// <summary>
        /// The lasso fill is the selection colour at alpha 48 of 255, about a fifth opaque.
        /// </summary>
        private static readonly Brush LassoFill = CreateFrozenBrush(SelectionColor, 48);
        private static readonly Pen LassoPen = new Pen(SelectionBrush, 1);

        private Point _lassoStart;
        private Rect _lasso;

        static SelectionCanvas()
        {
            // The pen is frozen here, after the field initializers have frozen its brush; frozen
            // brushes and pens cannot change and can be shared.
            LassoPen.Freeze();
        }

        public SelectionCanvas()
        {
            // A transparent background makes blank area take mouse clicks.
            Background = Brushes.Transparent;
        }

        private static Brush CreateFrozenBrush(Color color, byte alpha)
        {
            var brush = new SolidColorBrush(Color.FromArgb(alpha, color.R, color.G, color.B));
            brush.Freeze();
            return brush;
        }

        public bool IsLassoSelection { get; private set; }

        protected ISurface Surface
        {
            get { return DataContext as ISurface; }
        }

        /// <summary>
        /// The view models of the selected items on the canvas.
        /// </summary>
        public IEnumerable<object> SelectedItems
        {
            // The list is built at once, so it does not follow later changes to the selection.
            get { return ItemsOnCanvas.Select(c => c.DataContext).OfType<ISelectable>().Where(s => s.IsSelected).Cast<object>().ToList(); }
        }

        private IEnumerable<FrameworkElement> ItemsOnCanvas
        {
            // A child whose DataContext is null, or the same as the canvas's surface, is not an
            // item.
            get { return Children.OfType<FrameworkElement>().Where(c => c.DataContext != null && c.DataContext != DataContext); }
        }

        public void DeselectItemByKey(IVenueElementKey key)
        {
            foreach (var item in ItemsOnCanvas.Select(c => c.DataContext).OfType<IHaveKey<IVenueElementKey>>())
            {
                var selectable = item as ISelectable;
                // Only items that are both keyed and selectable are deselected, and every item
                // with an equal key is.
                if (selectable != null && key.Equals(item.Key))
                    selectable.Unselect();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The clicked element is walked up to the canvas child that holds it.
            FrameworkElement element = ItemAt(e.OriginalSource as DependencyObject);
            bool toggle = (Keyboard.Modifiers & ModifierKeys.Control) != 0;

            if (element == null)
            {
                // A listener that handles the click stops both the deselection and the lasso.
                if (Surface != null && Surface.ClickOnBlankAreaListeners.Any(l => l.HandleClickOnEmptyArea(e)))
                    return;
                // Without Ctrl, the selection is cleared first, so the lasso selects only what it
                // touches; with Ctrl, the lasso adds to the current selection.
                if (!toggle && Surface != null)
                    Surface.UnselectAll();
                _lassoStart = e.GetPosition(this);
                // The lasso starts as an empty rectangle at the press point.
                _lasso = new Rect(_lassoStart, _lassoStart);
                IsLassoSelection = true;
                // Capturing the mouse keeps move and release events coming even when the pointer
                // leaves the canvas.
                CaptureMouse();
                e.Handled = true;
                return;
            }

            var callback = element.DataContext as IHaveMouseDownCallbackOnSelectionCanvas;
            // If the item's callback handles the press, the selection is left alone.
            if (callback != null && callback.HandleSelectionCanvasMouseDown(e))
                return;

            var selectable = element.DataContext as ISelectable;
            if (selectable == null || Surface == null)
                return;
            // Ctrl takes a selected item out; otherwise the selection becomes the current items
            // plus this one.
            if (toggle)
            {
                if (selectable.IsSelected)
                    Surface.UnselectOnly(selectable);
                else
                    Surface.SelectOnly(SelectedItems.OfType<ISelectable>().Concat(new[] { selectable }));
            }
            else if (!selectable.IsSelected)
            {
                // A plain press on an item that is already selected leaves the selection
                // unchanged.
                Surface.SelectOnly(selectable);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsLassoSelection)
            {
                // A Rect built from two points has no negative size, so dragging up or left works
                // too.
                _lasso = new Rect(_lassoStart, e.GetPosition(this));
                InvalidateVisual();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsLassoSelection)
                return;
            IsLassoSelection = false;
            ReleaseMouseCapture();
            var selection = SelectedItems.OfType<ISelectable>().ToList();
            foreach (var element in ItemsOnCanvas)
            {
                // Item bounds come from Canvas.Left and Canvas.Top with the rendered size, in the
                // same canvas coordinates as the lasso.
                var bounds = new Rect(GetLeft(element), GetTop(element), element.ActualWidth, element.ActualHeight);
                var selectable = element.DataContext as ISelectable;
                // Items already in the selection are not added twice.
                if (selectable != null && _lasso.IntersectsWith(bounds) && !selection.Contains(selectable))
                    selection.Add(selectable);
            }
            if (Surface != null)
                Surface.SelectOnly(selection);
            // Redrawing after the flag is cleared removes the lasso.
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (IsLassoSelection)
                dc.DrawRectangle(LassoFill, LassoPen, _lasso);
        }

        /// <summary>
        /// The child of the canvas that holds the element, or null for the canvas itself.
        /// </summary>
        private FrameworkElement ItemAt(DependencyObject source)
        {
            // A source outside the canvas's visual tree also ends at null.
            while (source != null && source != this)
            {
                var parent = VisualTreeHelper.GetParent(source);
                if (parent == this)
                    return source as FrameworkElement;
                source = parent;
            }
            return null;
        }
    }
}
