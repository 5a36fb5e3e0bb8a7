namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The part of an array that its suggested rack offset is measured from.
    /// </summary>
    public enum OffsetOrientation
    {
        Bottom,
        MiddleUpper,
        BOTTOM = Bottom,
    }
}
