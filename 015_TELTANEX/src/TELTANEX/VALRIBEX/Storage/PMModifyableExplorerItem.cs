/*
 * Base for venue explorer items whose model has a venue key and a name. It declares an abstract
 * IsLocating and adds two helpers that container subclasses call from their event handlers. Each
 * helper scans the children for a model at the reported address. On the first match it raises a
 * change notification for IsMatched or IsLocating, so the container's aggregate value is read
 * again.
 */
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public abstract class PMModifyableExplorerItem<T> : ModifyableExplorerItem<T> where T : IHaveKey<IVenueElementKey>, INameable
    {
        public abstract bool IsLocating { get; }

        public PMModifyableExplorerItem(T model, IVenueExplorerItem parent, object networkSynchronizationViewModel)
            : base(model, parent, networkSynchronizationViewModel)
        { }

        protected void HandlesIsMatchedChangedForContainer(ExplorerItemIsMatchChangedMessage message)
        {
            // Null children or a message without a node make this a no-op.
            if (Children == null || message.Node == null)
            {
                return;
            }

            foreach (ITreeViewItem tvi in this.Children)
            {
                var node = tvi?.Model as INode;

                if (node != null)
                {
                    // Children whose model is not an INode are skipped. The loop stops at the
                    // first address match, so one notification is raised.
                    if (((IAddressableDevice)node).Address.Equals(message.Node.Address))
                    {
                        NotifyOfPropertyChange(() => IsMatched);
                        break;
                    }
                }
            }
        }

        protected void HandleDeviceStateChangedForContainer(ushort nodeAddress, enDeviceState deviceState)
        {
            // Null children or address 0 make this a no-op. Children whose model is not an
            // IAddressableDevice are skipped.
            if (Children == null || nodeAddress == 0)
            {
                return;
            }

            foreach (ITreeViewItem tvi in this.Children)
            {
                var node = tvi?.Model as IAddressableDevice;
                if (node != null && node.Address == nodeAddress)
                {
                    NotifyOfPropertyChange(() => IsLocating);
                    break;
                }
            }
        }
    }
}
