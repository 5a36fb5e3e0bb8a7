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
        /// <summary>
        /// Scales of a container stood on end: Relative90 and Relative180 sit on the left,
        /// Relative0 and Relative270 on the right; the labels of Relative180 and Relative270 turn
        /// by -90 degrees, the others by 90, as the container's own labels do.
        /// </summary>
        Relative0 = 6,
        Relative90 = 7,
        Relative180 = 8,
        Relative270 = 9,
    }
}
