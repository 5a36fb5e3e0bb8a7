using Foundation;
using Foundation.Interfaces;
using Utilities.Canvases;

namespace Venue
{
    /// <summary>
    /// Text search over the items of a venue surface: a container matches when one of its own
    /// items matches, a device by its address or name.
    /// </summary>
    public class SearchSupportProvider
    {
        /// <summary>
        /// Made for the surface whose canvas, scale and view model are given; matching needs only
        /// the items themselves.
        /// </summary>
        public SearchSupportProvider(ZoomDragCanvas canvas, double scale, ISurface surface)
        {
        }

        public bool ItemMatch(ISurfaceObject item, string searchTerm, bool matchCase)
        {
            var collection = item as ISupportCollectionSearch;
            if (collection != null)
                return collection.ItemMatch(searchTerm, matchCase) != null;

            return item.SearchDeviceWithText(searchTerm, matchCase);
        }
    }
}
