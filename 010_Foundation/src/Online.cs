/*
 * Online-side states numbered 0 to 22. Its members Online (8) and Offline (9) are plain values,
 * unrelated to the Offline enum type or to MainWorkflow's values.
 */
namespace Foundation
{
	public enum Online
	{
        MatchDevices,
        SyncVenue,
        RunVenue,
        RouteAudio,
        PLAY,
        MAINTENANCE,
        REHEARSAL,
        Connected,
        Online,
        Offline,
        OfflineConfigurationMode,
        OnlineConfigurationMode,
        RunVenueMode,
        RouteAudioMode,
        Browse,
        Merge,
        Started,
        Void,
        Wait,
        On,
        Attend,
        OnlineIdle,
        ActivateDevices,
	}
}
