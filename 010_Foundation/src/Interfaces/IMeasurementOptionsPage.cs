/*
 * Options page with one settable IsControlsEnabled flag.
 */
namespace Foundation.Interfaces
{
    public interface IMeasurementOptionsPage
    {
        bool IsControlsEnabled { get; set; }
    }
}
