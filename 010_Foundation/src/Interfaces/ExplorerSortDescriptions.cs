/*
 * Six sort choices numbered 0 to 5; VenueExplorerName is zero and is the default.
 */
namespace Foundation.Interfaces
{
    public enum ExplorerSortDescriptions
    {
        VenueExplorerName,
        PerformanceManagerPriority,
        VenueKey,
        Alphabetical,
        Numeric,
        PriorityName,
    }
}
