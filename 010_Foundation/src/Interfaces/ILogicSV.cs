namespace Foundation.Interfaces
{
    /// <summary>
    /// A state variable of the logic (simulation) kind; links treat it apart from device values.
    /// </summary>
    public interface ILogicSV : IDeviceStateVariable
    {
    }
}
