namespace Venue
{
    /// <summary>
    /// Operating modes of the venue: offline, online, and the two changes between them.
    /// </summary>
    public enum OperatingMode
    {
        Offline,
        Online,
        OfflineOnline,
        OnlineOffline,
    }
}
