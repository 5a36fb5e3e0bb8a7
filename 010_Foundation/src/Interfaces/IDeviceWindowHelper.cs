namespace Foundation.Interfaces
{
    public interface IDeviceWindowHelper
    {
    }
}
