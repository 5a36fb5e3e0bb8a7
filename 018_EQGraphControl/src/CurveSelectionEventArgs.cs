namespace EQGraphControl
{
    using System;

    /// <summary>Carries the curve a graph has selected.</summary>
    public class CurveSelectionEventArgs : EventArgs
    {
        public readonly EQCurve _curve;

        public CurveSelectionEventArgs(object graph, EQCurve curve)
        {
            _curve = curve;
        }
    }
}
