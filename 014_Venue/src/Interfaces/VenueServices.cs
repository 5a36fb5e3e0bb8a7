namespace Venue
{
    /// <summary>
    /// Imports and exports venue content; the venue view models are handed it.
    /// </summary>
    public interface IImportExport
    {
    }

    /// <summary>
    /// Keeps track of the room view models of the open venue; the venue view models are handed it.
    /// </summary>
    public interface IRoomViewModelTracker
    {
    }
}
