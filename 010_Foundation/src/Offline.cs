/*
 * Offline-side states numbered 0 to 21. Several names also appear in Online with other values,
 * e.g. PLAY is 5 here and 4 there, so a numeric cast between the two changes meaning.
 */
namespace Foundation
{
	public enum Offline
	{
        DefineVenue,
        AddDevices,
        RouteAudio,
        ConfigurationMonitor,
        AssociateAmplifiers,
        PLAY,
        SETUP,
        REHEARSAL,
        SERVICE,
        MAINTENANCE,
        Instance,
        Normal,
        Browse,
        RouteAudioMode,
        False,
        Layer,
        Room,
        Partition,
        On,
        NeverOffline,
        Locked,
        MonitorDiscovery,
	}
}
