/*
 * Tree item for a room node collection. On double-click it opens the room in the layer conductor,
 * and it bases its filtering on the state machine's mode. Offline, it matches on
 * FilterOfflineConfigurationFiles or a filtered child container. Online, it checks grandchildren
 * for connected status.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Input;

using Foundation;
using Foundation.Interfaces;



namespace Explorer.ViewModels
{
    /*************************************************************************/
    public class RoomExplorerItem : ModifyableExplorerItem<INodeCollection>, IDoubleClickAction
    {
        private readonly ILayerConductor _layerConductor;
        private readonly IStateMachine _stateMachine;

        public RoomExplorerItem(INodeCollection model, IVenueExplorerItem parent, ILayerConductor layerConductor, object networkSynchronizationViewModel, IStateMachine stateMachine)
            : base(model, parent, networkSynchronizationViewModel)
        {
            // Both dependencies are required because double-click and filtering use them without
            // checks. The base constructor has already run when this throws.
            if ((layerConductor == null) || (stateMachine == null))
            {
                throw new ArgumentException("RoomExplorerItem constructor");
            }
            _layerConductor = layerConductor;
            _stateMachine = stateMachine;
        }

        public override int IconIndex
        {
            get { return (int)VenueExplorerIcon.ROOM_ICON_IDX; }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            // The mouse arguments are not used; activation is by this item's ID.
            _layerConductor.ActivateItem(this.ID);
        }

        [System.ComponentModel.Browsable(false)]
        public bool CanDoubleClickNonSelectable
        {
            get
            {
                return false;
            }
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            bool stateIsOffline = _stateMachine.IsInMode(Offline.Instance);

            if (stateIsOffline)
            {
                // This uses ||, so FilterOfflineConfigurationFiles alone is enough and the
                // children are not checked.
                return filter.HasFlag(ExplorerFilter.FilterOfflineConfigurationFiles) || AnyChildrenFilteredContainer(filter);
            }
            else
            {
                // Looks two levels down: each child's children are asked about connected status,
                // and the first match decides the result.
                foreach (ITreeViewItem item in this.Children)
                {
                    if (item.Children.Cast<ITreeViewItem>().Any(subItem => subItem.IsFiltered(ExplorerFilter.FilterOnConnectedStatus)))
                    {
                        // return true for FilterOnConnectedStatus" unless any other children return FilterOnConnectedStatus==false
                        return filter.HasFlag(ExplorerFilter.IsOnlineAndOffline) && AnyChildrenFilteredContainer(filter);
                    }
                }

                // catch possibly empty groups
                return filter.HasFlag(ExplorerFilter.FilterOfflineConfigurationFiles) ? AnyChildrenFilteredContainer(filter) : false;
            }
        }

        protected override Image GDIImageHook(Image treeViewImage)
        {
            return treeViewImage;
        }
    }
}
