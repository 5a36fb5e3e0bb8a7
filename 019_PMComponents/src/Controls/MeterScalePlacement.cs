namespace PMComponents.Controls
{
    public enum MeterScalePlacement
    {
        /// <summary>
        /// Tells where the scale sits relative to the meter.
        /// </summary>
        Left = 0,
        Right = 1,
        TopRight = 2,
        TopLeft = 3,
        BottomRight = 4,
        BottomLeft = 5,
    }
}
