/*
 * Disposable measurement channel that carries a timestamp.
 */
namespace Foundation.Interfaces
{
    public interface ITrace : IMeasurementChannelBase, System.IDisposable
    {
        System.DateTime Timestamp { get; }
    }
}
