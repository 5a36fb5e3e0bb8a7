namespace Foundation.Interfaces
{
    public interface IPassiveDeviceViewModel
    {
    }
}
