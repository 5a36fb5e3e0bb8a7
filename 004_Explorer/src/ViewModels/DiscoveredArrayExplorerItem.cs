/*
 * A tree node for a discovered array collection, which registers itself as its model's container.
 * Its filtering, drag and status properties are computed from the device models of its child
 * nodes. It handles device state messages by resolving the message key to an online node through
 * the discovery manager. It then passes that node's address to the container handling it inherits.
 */
using System.Linq;
using System.Drawing;

using Foundation;
using Foundation.Interfaces;

using Caliburn.Micro;
using Utilities;
namespace Explorer.ViewModels
{
	public class DiscoveredArrayExplorerItem :
		DiscoveredExplorerItem<IDiscoveredCollectionModel, Image>,
        IHandle<ExplorerItemDeviceStateChangedMessage>
	{
		private readonly IPMNodeCollectionManager _pmNCM;
        private readonly IDiscoveryManager _discoveryManager;

        public DiscoveredArrayExplorerItem(IDiscoveredCollectionModel model, IVenueExplorerItem parent, IEventAggregator eventAggregator,
			IPMNodeCollectionManager pmNCM, IDiscoveryManager discoveryManager)
            : base(model, parent, eventAggregator)
		{
			// The model is linked back to this node as its container before the managers are
			// stored.
			model.Container = this;
			_pmNCM = pmNCM;
            _discoveryManager = discoveryManager;
		}

		/// <summary>
		/// If the Venue flag is missing, the node is hidden. Without the ChildItems flag, the
		/// result comes from AnyChildrenFilteredContainer only when some child is itself filtered,
		/// and is false otherwise. With the flag, that method decides directly. Every child must
		/// implement ICollectionViewSupport.
		/// </summary>
		public override bool IsFiltered(ExplorerFilter filter)
		{
			if (filter.HasFlag(ExplorerFilter.Venue) == false)
				return false;

			if (filter.HasFlag(ExplorerFilter.ChildItems) == false)
			{
                foreach (ITreeViewItem item in Children)
				{
					if (((ICollectionViewSupport)item).IsFiltered(filter))
						return AnyChildrenFilteredContainer(filter);
				}

				return false;
			}

			return AnyChildrenFilteredContainer(filter);
		}

		public override int IconIndex
		{
			get { return 3; }
		}

		public override bool IsDragSource
		{
			get { return this.CanAddNodes; }
		}

		/// <summary>
		/// The tree image is passed through unchanged.
		/// </summary>
		protected override Image GDIImageHook(Image treeViewImage)
		{
			return treeViewImage;
		}

		/// <summary>
		/// Returns true at the first child whose address needs a firmware update. Every child's
		/// model must be an IDiscoveredDeviceModel, or the cast throws.
		/// </summary>
		public bool IsFirmwareUpdateReq
		{
			get
			{
                foreach (var child in Children)
					if (_pmNCM.IsFirmwareUpdateRequired(((IDiscoveredDeviceModel)child.Model).Address))
                        return true;

				return false;
			}
		}

        /// <summary>
        /// Children whose model is not a discovered device model are skipped, not treated as
        /// errors.
        /// </summary>
        public bool IsLocating
        {
            get
            {
                if (Children == null || Children.Count == 0)
                    return false;

                foreach(ITreeViewItem item in Children)
                {
                    IDiscoveredDeviceModel device = item.Model as IDiscoveredDeviceModel;
                    if (device != null && device.IsLocating)
                        return true;
                }

                return false;
            }
        }


        public void Handle(ExplorerItemDeviceStateChangedMessage message)
        {
            // FirstOrDefault with no matching key yields the default element, in which case the
            // message is ignored.
            var node = _discoveryManager.OnlineNodeList.Where(x => x.Key == message.Key).FirstOrDefault();
            if (node == null)
                return;
            // The base handling receives the node's address rather than the message key.
            HandleDeviceStateChangedForContainer(node.NodeAddress, message.DeviceState);
        }

    }
}
