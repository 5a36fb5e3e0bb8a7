namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container that may hold rear-firing (cardioid) speakers.
    /// </summary>
    public interface ISupportRearFiringVenueItems
    {
    }
}
