namespace Foundation
{
	/// <summary>
	/// Steps of the offline workflow.
	/// </summary>
	public enum Offline
	{
        DefineVenue,
        AddDevices,
        RouteAudio,
        ConfigurationMonitor,
        AssociateAmplifiers
	}
}
