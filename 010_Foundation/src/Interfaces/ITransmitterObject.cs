namespace Foundation.Interfaces
{
    /// <summary>
    /// An object that transmits audio to receivers.
    /// </summary>
    public interface ITransmitterObject
    {
    }
}
