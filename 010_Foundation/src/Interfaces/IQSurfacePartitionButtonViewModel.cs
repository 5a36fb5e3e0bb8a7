using Caliburn.Micro;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Partition button on a surface; it takes part in room combine highlighting.
	/// </summary>
	public interface IQSurfacePartitionButtonViewModel: 
		IQSurfaceControlViewModel,
		IDoRoomCombineHighlight,
		IVenueObject
	{
      /// <summary>
      /// Sets the name even when another object already uses it.
      /// </summary>
      void SetNameEvenIfTaken(string name);
	}
}
