namespace Foundation.Interfaces
{
    /// <summary>
    /// The state variable that switches a HiQnet link on or off.
    /// </summary>
    public interface IHiQnetLinkOnOffSV
    {
    }
}
