namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container of speakers stacked or flown as one array.
    /// </summary>
    public interface ISpeakerArray
    {
    }
}
