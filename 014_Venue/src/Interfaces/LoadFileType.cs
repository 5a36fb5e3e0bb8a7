namespace Venue
{
    /// <summary>
    /// The kind of file named on the command line at start-up.
    /// </summary>
    public enum LoadFileType
    {
        Unknown,
        AudioArchitect,
        Panel,
        Device,
        PerformanceManager
    }
}
