/*
 * Event data that carries a curve and the index of the filter it belongs to.
 */
namespace EQGraphControl
{
    using System;
    using filter = EQCurve;

    public class CurveUpdateEventArgs : EventArgs
    {
        public filter   curve;
        public int      index;

        public CurveUpdateEventArgs()
        {
        }

        public CurveUpdateEventArgs(int selectedFilter, filter cv)
        {
            index = selectedFilter;
            curve = cv;
        }
    }
}
