namespace Foundation
{
	/// <summary>
	/// Top-level workflow mode.
	/// </summary>
	public enum MainWorkflow
	{
        Offline,
        Online,
        ONLINE = Online,
        OFFLINE = Offline,
        OnlineMode,
        OfflineMode,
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
	}
}
