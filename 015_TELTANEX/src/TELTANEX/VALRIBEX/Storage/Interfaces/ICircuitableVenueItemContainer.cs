namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A venue container whose speakers are wired in circuits to amplifier channels.
    /// </summary>
    public interface ICircuitableVenueItemContainer
    {
    }
}
