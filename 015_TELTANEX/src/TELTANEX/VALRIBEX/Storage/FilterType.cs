namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A filter's response type, as a filter-type state variable takes it (cast to byte).
    /// </summary>
    public enum FilterType
    {
        Butterworth = 0
    }
}
