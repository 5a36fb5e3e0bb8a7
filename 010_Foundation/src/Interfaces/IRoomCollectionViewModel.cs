/*
 * Room collection view model in which rooms are added and removed by IVenueElementKey.
 * FloorGeometry gives the floor shape. FloorSelected passes the selected floor's key, and
 * FloorGeometryChanged reports shape updates.
 */
using System.Windows.Media;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
   public delegate void FloorSelectedDelegate(IVenueElementKey floorKey);

   public interface IRoomCollectionViewModel :
      IRoomViewModel, 
      ICollectionViewModel,
      ISupportCollectionSearch,
      IHaveVenueObjectChildren,
      IModePropertyCategory,
      IHaveMouseDownCallbackOnSelectionCanvas
   {
      void AddRoom(IVenueElementKey key);

      void RemoveRoom(IVenueElementKey key);

		Geometry FloorGeometry { get; }

		event FloorSelectedDelegate FloorSelected;

	  event System.Action FloorGeometryChanged;
	}
}
