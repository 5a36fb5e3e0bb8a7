namespace Foundation.Interfaces
{
    public interface ITrace : IMeasurementChannelBase
    {
        System.DateTime Timestamp { get; }
    }
}
