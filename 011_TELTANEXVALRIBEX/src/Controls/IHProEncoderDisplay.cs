namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A state variable that drives an encoder's segment ring itself: how many segments it has
    /// and the fraction lit of each.
    /// </summary>
    public interface IHProEncoderDisplay
    {
        int NumSegments { get; }
        void CalculateSegColors(ref float[] segmentFractions);
    }
}
