using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// How a loaded file and a discovered device are brought in line with each other; saved with
    /// the program's preferences.
    /// </summary>
    [Serializable]
    public class SyncPreferences : ISyncPreferences
    {
        public SyncChoices FileLoad { get; set; }
        public SyncChoices DiscoveredDevice { get; set; }

        public void Copy(ISyncPreferences pref)
        {
            FileLoad = pref.FileLoad;
            DiscoveredDevice = pref.DiscoveredDevice;
        }
    }
}
