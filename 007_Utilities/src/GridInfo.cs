/*
 * Holds a grid size and the latest surface offset, and reports where grid lines fall relative to
 * that offset.
 */
using System.Windows;
using System.Windows.Forms;

namespace Utilities
{
    public class GridInfo : Foundation.Interfaces.IGridInfo
    {
        public const int DEFAULT_GRID_SIZE = 50;
        private Vector _surfaceOffset;

        public GridInfo()
        {
            Enabled = true;
            _surfaceOffset = new Vector();
            GridSize = DEFAULT_GRID_SIZE;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public int GridSize
        {
            get;
            set;
        }

        public Point GridOffset
        {
            get
            {
                // The per-axis remainder keeps the dividend's sign, so an offset of (130, -70)
                // with size 50 gives (30, -20); a GridSize of 0 gives NaN.
                return new Point(_surfaceOffset.X % GridSize, _surfaceOffset.Y % GridSize);
            }
        }

        public void ProvideWithSurfaceOffset(Vector offset)
        {
            _surfaceOffset = offset;
        }

    }
}
