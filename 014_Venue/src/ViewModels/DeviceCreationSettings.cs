using Foundation.Interfaces;

namespace Venue.ViewModels
{
    /// <summary>
    /// A discovered device that carries the settings a venue device is created with.
    /// </summary>
    public interface IDiscoveredDeviceWithCreationSettings
    {
        IDeviceCreationSettings MakeDeviceCreationSettings();
    }

    /// <summary>
    /// Creation settings that give the new device only a name; nothing in them can be invalid.
    /// </summary>
    public class SimpleDeviceCreationSettings : IDeviceCreationSettings
    {
        public string Name { get; set; }

        public bool Successful
        {
            get { return true; }
        }

        public bool LaunchDevice { get; set; }
    }
}
