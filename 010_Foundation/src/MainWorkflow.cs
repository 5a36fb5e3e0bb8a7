namespace Foundation
{
	/// <summary>
	/// Top-level workflow mode.
	/// </summary>
	public enum MainWorkflow
	{
        Offline,
        Online
	}
}
