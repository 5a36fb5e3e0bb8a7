/*
 * Places a cell in a virtualized panel grid: its row, visual column and width in columns, plus its
 * pixel width, pixel height and left edge position.
 */
using Foundation.Interfaces.Panels;

namespace Foundation.Interfaces
{
    public interface IDataVirtualizedPanelCell
    {
        int Row { get; }
        int VisualColumn { get; }
        int WidthInColumns { get; }
        double WidthInPixels { get; }
        double HeightInPixels { get; }
        double LeftEdgePosition { get; }
    }
}
