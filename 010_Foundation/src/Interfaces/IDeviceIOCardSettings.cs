/*
 * Declares device creation settings that also carry an IO card configuration.
 */
namespace Foundation.Interfaces
{
    public interface IDeviceIOCardSettings : IDeviceCreationSettings
    {
        IIOCardConfiguration CardConfiguration { get; }
    }
}
