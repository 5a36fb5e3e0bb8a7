namespace Foundation.Interfaces
{
	/// <summary>
	/// Color model for room container
	/// </summary>
	public interface IRoomContainerColorModel : IRoomColorModel
	{
		/// <summary>
		/// Called when a child room's state changes, so the container can update its colour.
		/// </summary>
		void ChildsStateHasChanged();
	}
}
