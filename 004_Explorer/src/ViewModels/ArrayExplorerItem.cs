/*
 * Tree item for an array node collection. It shows the array icon and returns its tree image
 * unchanged. It hands the model, parent and synchronization object to the modifiable base class,
 * and it counts as filtered only through its children.
 */
using System.Drawing;

using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public class ArrayExplorerItem : ModifyableExplorerItem<INodeCollection>
	{
        public ArrayExplorerItem(INodeCollection model, IVenueExplorerItem parent, object networkSynchronizationViewModel)
            : base(model, parent, networkSynchronizationViewModel)
        {
        }

        public override int IconIndex
        {
            get { return (int)VenueExplorerIcon.ARRAY_ICON_IDX; }
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Any filter without IsOffline gives false without asking the children. With
            // IsOffline, the result is whatever the base check on child containers returns.
            return filter.HasFlag(ExplorerFilter.IsOffline) && AnyChildrenFilteredContainer(filter);
        }

        protected override Image GDIImageHook(Image treeViewImage)
        {
            return treeViewImage;
        }
    }
}
