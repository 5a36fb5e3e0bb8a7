namespace Foundation.Interfaces
{
    public interface IRouteAudioDeviceHelper
    {
    }
}
