namespace Foundation.Interfaces
{
    public interface IDeviceStateVariable
    {
    }
}
