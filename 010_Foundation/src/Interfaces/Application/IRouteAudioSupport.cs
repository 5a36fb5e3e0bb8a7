/*
 * Exposes a single read-only audio device helper to its users.
 */
namespace Foundation.Interfaces.Application
{
    public interface IRouteAudioSupport
    {
        IRouteAudioDeviceHelper AudioDeviceHelper { get; }
    }
}
