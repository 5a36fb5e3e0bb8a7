namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;

    /// <summary>A designer surface that moves its elements by the layout commands' deltas.</summary>
    public interface ISupportLayout<T>
    {
        void Move(Dictionary<IAlignable<T>, Vector2D> elementDeltas);
    }
}
