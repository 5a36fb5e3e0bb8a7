namespace Venue.ViewModels
{
    /// <summary>
    /// Modes of the venue surface: Offline and Online (design and live), and Setup and Start, in
    /// which device files may be opened.
    /// </summary>
    public enum Venue
    {
        Offline,
        Online,
        Setup,
        Start,
    }
}
