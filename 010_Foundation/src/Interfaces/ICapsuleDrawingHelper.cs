/*
 * Draws capsule visuals into a WPF DrawingContext: the ID label (its GlyphRun can be computed
 * separately), the main body, child view models, rectangles with a given stroke and brush, and run
 * order within bounds.
 */
using System.Windows;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    public interface ICapsuleDrawingHelper
    {
        void DrawIdLabel(DrawingContext drawingContext, IWirableViewModel viewModel);
        GlyphRun CalculateIDLabelGlyphRun(IWirableViewModel viewModel);
        void DrawMainBody(DrawingContext drawingContext, IWirableViewModel viewModel);
        void RenderChildren(DrawingContext drawingContext, ICapsuleViewModelWithChildren viewModel);
        void RenderRectangle(DrawingContext drawingContext, Rect rectangle, double strokeThickness, Brush borderBrush);
        void DrawRunOrder(DrawingContext drawingContext, IDisplayRunOrder runOrderDisplay, Rect bounds);
    }
}
