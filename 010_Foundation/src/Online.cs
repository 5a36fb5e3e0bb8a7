namespace Foundation
{
	/// <summary>
	/// Steps of the online workflow.
	/// </summary>
	public enum Online
	{
        MatchDevices,
        SyncVenue,
        RunVenue,
        RouteAudio
	}
}
