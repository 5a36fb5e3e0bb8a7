/*
 * Application workflow states numbered 0 to 16 in declaration order, plus four aliases that share
 * values: ONLINE and OnlineMode equal Online (1), OFFLINE and OfflineMode equal Offline (0).
 */
namespace Foundation
{
	public enum MainWorkflow
	{
        Offline,
        Online,
        Normal,
        Design,
        OperateAndMonitor,
        GatherServicePackets,
        Venue,
        ConverstationSwitch,
        LaunchSelected,
        OperateSelected,
        Loading,
        Simulate,
        SimulatorMode,
        ProjectMode,
        VisualBuilder,
        Designer,
        LoadSilverlightData,
        ONLINE = Online,
        OFFLINE = Offline,
        OnlineMode = Online,
        OfflineMode = Offline,
	}
}
