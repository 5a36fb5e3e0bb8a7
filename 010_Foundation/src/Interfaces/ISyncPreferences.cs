/*
 * Holds SyncChoices for file load and for discovered devices.
 */
namespace Foundation.Interfaces
{
    public interface ISyncPreferences
    {
        SyncChoices FileLoad { get; set; }
        SyncChoices DiscoveredDevice { get; set; }
        void Copy(ISyncPreferences pref);
    }
}
