namespace Foundation.Interfaces
{
	/// <summary>
	/// Represents an object capable of storing a Venue Elements Selector's real-time lasso setting.
	/// </summary>
	public interface IRealTimeLassoPreferences
	{
		/// <summary>
		/// Gets or sets a value indicating whether the selector should use the real-time lasso.
		/// </summary>
		bool RealTimeLassoSelection { get; set; }
	}
}
