/*
 * Takes device creation settings in Initialize and can test whether another settings object is the
 * same.
 */
namespace Foundation.Interfaces
{
    public interface INeedInitialConfiguration
    {
        void Initialize(IDeviceCreationSettings settings);
        bool SettingsAreTheSame(IDeviceCreationSettings settings);

    }
}
