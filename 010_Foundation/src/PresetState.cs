namespace Foundation
{

	/// <summary>
	/// The current overall state of a preset.
	/// </summary>
	public enum PresetState
	{
		/// <summary>
		/// The device is reporting a good - normal state.
		/// </summary>
		Normal,
		
		/// <summary>
		/// The device is reporting something that is NOT normal but it isn't a serious thing.
		/// </summary>
		Warning,
		
		/// <summary>
		/// The device is reporting a condition that is degrading it's performance.
		/// </summary>
		Error
	}
}
