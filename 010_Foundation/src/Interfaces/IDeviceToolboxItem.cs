namespace Foundation.Interfaces
{
    public interface IDeviceToolboxItem
    {
    }
}
