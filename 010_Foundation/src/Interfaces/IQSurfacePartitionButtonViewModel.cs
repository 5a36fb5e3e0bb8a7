/*
 * Surface partition button that re-declares Model and RectangleBounds with new and adds
 * SetNameEvenIfTaken.
 */
using Caliburn.Micro;

namespace Foundation.Interfaces
{
	public interface IQSurfacePartitionButtonViewModel: 
		IQSurfaceControlViewModel,
		IDoRoomCombineHighlight,
		IVenueObject
	{
      new IResizableModel Model { get; }

      new System.Windows.Rect RectangleBounds { get; }

      void SetNameEvenIfTaken(string name);
	}
}
