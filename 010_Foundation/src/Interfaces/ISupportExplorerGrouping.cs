/*
 * Holds a settable group name used for explorer grouping.
 */
namespace Foundation.Interfaces
{
    public interface ISupportExplorerGrouping
    {
        string Group { get; set; }
    }
}
