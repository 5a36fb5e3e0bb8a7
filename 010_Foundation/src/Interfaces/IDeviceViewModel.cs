namespace Foundation.Interfaces
{
    public interface IDeviceViewModel
    {
    }
}
