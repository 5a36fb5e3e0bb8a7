namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// An element that the designer's align and spacing commands move: its place, its size, and
    /// its order against another element along an axis.
    /// </summary>
    public interface IAlignable<T> : ILocation<T>
    {
        int Width { get; }
        int Height { get; }

        /// <summary>
        /// Negative when this element comes before other in the given order along the axis. With
        /// useAnchorPoints an element may put the designer's primary selection first.
        /// </summary>
        int Compare(IAlignable<T> other, LayoutAxis axis, LayoutOrder order, bool useAnchorPoints);
    }
}
