namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A talker stream of a HiQnet device, kept in the device's state variables.
    /// </summary>
    public interface IHiQNetAVBTalkerStream : IAVBTalkerStream
    {
        bool IsConfigured { get; }
        IAvbStreamState State { get; }
    }
}
