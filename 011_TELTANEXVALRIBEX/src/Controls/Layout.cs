namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>The axis along which selected elements are aligned or spaced.</summary>
    public enum LayoutAxis
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The order in which selected elements are taken along an axis: from the start (left or
    /// top) or from the end (right or bottom).
    /// </summary>
    public enum LayoutOrder
    {
        BeginToEnd,
        EndToBegin,
        Forward = BeginToEnd,
        LeftToRight = BeginToEnd,
        TopDown = BeginToEnd,
        Alternate = EndToBegin
    }
}
