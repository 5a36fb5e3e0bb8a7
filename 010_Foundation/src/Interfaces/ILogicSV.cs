namespace Foundation.Interfaces
{
    /// <summary>
    /// A state variable of the logic that runs between devices rather than of a device's own
    /// processing; links treat it apart from the others.
    /// </summary>
    public interface ILogicSV : IDeviceStateVariable
    {
    }
}
