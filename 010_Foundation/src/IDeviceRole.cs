namespace Foundation
{
    public interface IDeviceRole
    {
    }
}
