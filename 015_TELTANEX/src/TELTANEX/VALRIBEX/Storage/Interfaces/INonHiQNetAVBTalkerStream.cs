namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A talker stream of a device outside the HiQnet network, named by its device (domain).
    /// </summary>
    public interface INonHiQNetAVBTalkerStream : IAVBTalkerStream
    {
        string DeviceName { get; }
    }
}
