/*
 * Lays a rectangle over an adorned element. While the adorner is hit-test visible, it paints
 * translucent black and marks mouse presses handled, which blocks the element beneath.
 * EnableWindow and DisableWindow flip that state and ask for a redraw.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;

namespace PMShell
{
    public class PMWindowDisabledAdorner : Adorner
    {
        private Brush _transparentBrush;
        private Brush _darkBrush;
        /// <summary>
        /// Adds itself to the layer, so constructing it is enough to show it. IsHitTestVisible
        /// starts true, so it begins darkened.
        /// </summary>
        public PMWindowDisabledAdorner(UIElement adornedElement, AdornerLayer layer)
            : base(adornedElement)
        {
            this._transparentBrush = new SolidColorBrush(Colors.Transparent);
            this._transparentBrush.Freeze();
            // Alpha 100 of 255 gives black at about 39% opacity.
            this._darkBrush = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            this._darkBrush.Freeze();

            layer.Add(this);
        }
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush theBrush;
            if (this.IsHitTestVisible)
                theBrush = this._darkBrush;
            else
                theBrush = this._transparentBrush;

            drawingContext.DrawRectangle(theBrush, null,
                new Rect(0, 0, this.AdornedElement.RenderSize.Width, this.AdornedElement.RenderSize.Height));
        }

        public void EnableWindow()
        {
            this.IsHitTestVisible = false;
            this.InvalidateVisual();
        }

        public void DisableWindow()
        {
            this.IsHitTestVisible = true;
            this.InvalidateVisual();
        }
    }
}
