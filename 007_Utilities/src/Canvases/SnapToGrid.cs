using System;
using System.Windows;
using Foundation.Interfaces;

namespace Utilities.Canvases
{
    /// <summary>
    /// What a snapped point is: a distance moved (a whole number of grid steps) or a place on the
    /// surface (on a grid line, which the surface's scroll offset shifts).
    /// </summary>
    public enum SnapType
    {
        Offset,
        Coordinate,
    }

    /// <summary>
    /// What a snapped value is: an X or Y place on the surface (shifted by that axis' grid offset),
    /// or a distance along either axis.
    /// </summary>
    public enum VisualOffsetAxis
    {
        X,
        Y,
        XY,
    }

    /// <summary>
    /// Snaps places and distances to the grid. With no grid, or the grid turned off, values stay
    /// as they are.
    /// </summary>
    public static class SnapToGrid
    {
        public static Point SnapPointToGrid(Point point, IGridInfo grid, SnapType type = SnapType.Offset)
        {
            if (type == SnapType.Coordinate)
            {
                return new Point(Snap(point.X, grid, VisualOffsetAxis.X), Snap(point.Y, grid, VisualOffsetAxis.Y));
            }
            return new Point(Snap(point.X, grid, VisualOffsetAxis.XY), Snap(point.Y, grid, VisualOffsetAxis.XY));
        }

        public static double Snap(double value, IGridInfo grid, VisualOffsetAxis axis)
        {
            if (grid == null || !grid.Enabled || grid.GridSize <= 0)
            {
                return value;
            }
            double offset = axis == VisualOffsetAxis.X ? grid.GridOffset.X : axis == VisualOffsetAxis.Y ? grid.GridOffset.Y : 0.0;
            return Math.Round((value - offset) / grid.GridSize) * grid.GridSize + offset;
        }
    }
}
