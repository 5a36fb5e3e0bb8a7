/*
 * Contract exposing one read-only boolean, IsRotatedAsMonitor, for implementers to report.
 */
namespace Foundation.Interfaces
{
    public interface IIsRotatedAsMonitor
    {
        bool IsRotatedAsMonitor { get; }
    }
}
