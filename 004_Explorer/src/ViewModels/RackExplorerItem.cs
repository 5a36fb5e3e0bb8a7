/*
 * Tree item for a rack node collection. It shows the rack icon and returns its tree image
 * unchanged. It chooses its filter rule by whether any child reports itself filtered for
 * FilterOnConnectedStatus.
 */
using System.Linq;
using System.Drawing;
using Foundation.Interfaces;

namespace Explorer.ViewModels
{
	public class RackExplorerItem : ModifyableExplorerItem<INodeCollection>
	{
        public RackExplorerItem(INodeCollection model, IVenueExplorerItem parent, object networkSynchronizationViewModel)
            : base(model, parent, networkSynchronizationViewModel)
        {
        }

        public override int IconIndex
        {
            get { return (int)VenueExplorerIcon.RACK_ICON_IDX; }
        }


        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Every child must be an IVenueExplorerItem, or Cast throws. If a child matches
            // connected status, the filter needs IsOnlineAndOffline; otherwise it needs IsOffline.
            // In both cases a filtered child container is also required.
            if (this.Children.Cast<IVenueExplorerItem>().Any(item => item.IsFiltered(ExplorerFilter.FilterOnConnectedStatus)))
            {
                return filter.HasFlag(ExplorerFilter.IsOnlineAndOffline) && AnyChildrenFilteredContainer(filter);
            }
            else
            {
                return filter.HasFlag(ExplorerFilter.IsOffline) && AnyChildrenFilteredContainer(filter);
            }
        }

        protected override Image GDIImageHook(Image treeViewImage)
        {
            return treeViewImage;
        }
    }
}
