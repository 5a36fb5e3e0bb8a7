/*
 * Holds a single settable trace name.
 */
namespace Foundation.Interfaces
{
    public interface IMeasurementCaptureTraceViewModel
    {
        string TraceName { get; set; }
    }
}
