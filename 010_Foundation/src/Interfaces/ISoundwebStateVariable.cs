namespace Foundation.Interfaces
{
    /// <summary>
    /// A state variable of a Soundweb device; it may be linked only where its flags allow linking.
    /// </summary>
    public interface ISoundwebStateVariable : IDeviceStateVariable
    {
    }
}
