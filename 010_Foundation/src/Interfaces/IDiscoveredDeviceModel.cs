namespace Foundation.Interfaces
{
    public interface IDiscoveredDeviceModel
    {
    }
}
