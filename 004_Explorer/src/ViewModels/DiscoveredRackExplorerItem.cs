/*
 * A tree node for a discovered rack collection, which registers itself as its model's container.
 * Its filtering, drag, firmware and locating logic matches the discovered array node. It adds
 * display strings built from the first child's venue data and the model name, and it can detach
 * every child's online node from the container through the node collection manager. Each
 * IsFiltered call raises change notifications for those strings, so bound views refresh whenever
 * the tree is filtered. Device state messages are resolved to node addresses through the discovery
 * manager.
 */
using System;
using System.Linq;
using System.Drawing;

using Foundation;
using Foundation.Interfaces;

using Caliburn.Micro;
using EventLog;
using Utilities;
using System.Linq.Expressions;

namespace Explorer.ViewModels
{
	public class DiscoveredRackExplorerItem :
		DiscoveredExplorerItem<IDiscoveredCollectionModel, Image>,
		IPMDiscoveredRackExplorerItem,
		IHandle<ExplorerItemDeviceStateChangedMessage>
	{
		private readonly IPMNodeCollectionManager _pmNCM;
        private readonly IDiscoveryManager _discoveryManager;

        public DiscoveredRackExplorerItem(IDiscoveredCollectionModel model, 
			IVenueExplorerItem parent, 
			IEventAggregator eventAggregator,
			IPMNodeCollectionManager pmNCM,
            IDiscoveryManager dm)
			: base(model, parent, eventAggregator)
		{
			// Both managers are checked before either is stored or used.
			GuardClause.Confirm("DiscoveredRack Explorer Item C'tor", pmNCM, dm);
			_pmNCM = pmNCM;
            _discoveryManager = dm;
			model.Container = this;
		}

		public string Address
		{
			get
            {
                // Only a first child of type RackTileMTR gives text. For example, three children
                // give "RackTileMTR-Full", two give "RackTileMTR-2 devices" and one gives
                // "RackTileMTR-1 device". Otherwise the result is empty.
                if (Children.Count >= 1)
                {
                    IDiscoveredDeviceModel model = Children[0].Model as IDiscoveredDeviceModel;
                    if (model != null && model.VenueData.ContainerType == DeviceContainerType.RackTileMTR)
                    {
                        if (Children.Count == 3)
                            return model.VenueData.ContainerType.ToString() + "-Full";

                        return string.Format("{0}-{1}{2}", 
                            model.VenueData.ContainerType,
                            Children.Count,
                            (Children.Count > 1) ? " devices" : " device");
                    }
                }

                return string.Empty;
			}
		}

		public string SortableAddress
		{
			// For example, "RRackTileMTR-Full", or just "R" when Address is empty.
			get { return "R" + Address; }
		}

		public string ClassName
		{
			get {
                return _model.Name;
			}
		}

		public string ContainerInfo
		{
			get
			{
                // The id comes from the first child's venue data. It stays 0 when there are no
                // children or the first child is not a device model, and then only the name is
                // shown. Id 4 with name "Rack" gives "4 Rack".
                ushort containerId = 0;
                if (Children.Count >= 1)
                {
                    IDiscoveredDeviceModel model = Children[0].Model as IDiscoveredDeviceModel;
                    if (model != null)
                    {
                        containerId = model.VenueData.ContainerId;
                    }
                }

                if (containerId == 0)
				    return _model.Name;
                else
                    return string.Format("{0} {1}", containerId, _model.Name);
			}
		}

		public override bool IsFiltered(ExplorerFilter filter)
		{
			// The notifications are raised before any filter check, so they fire even when the
			// Venue flag is missing.
			NotifyOfPropertyChange(() => Address);
			NotifyOfPropertyChange(() => ClassName);
            NotifyOfPropertyChange(() => ContainerInfo);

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
			get { return 1; }
		}

		public override bool IsDragSource
		{
			get { return this.CanAddNodes; }
		}

		/// <summary>
		/// For each child whose address has an online node, the manager removes that node from the
		/// container, passing true. Children without an online node are skipped. Every child must
		/// be an IDiscoveredDeviceExplorerItem.
		/// </summary>
		public void RemoveAllNodesFromContainer()
		{
			try
			{
				foreach (IDiscoveredDeviceExplorerItem child in Children)
				{
					if (child != null)
					{
						IDiscoveredDeviceModel model = child.Model as IDiscoveredDeviceModel;
						if (model != null)
						{
							var node = _discoveryManager.GetOnlineNode(model.Address);
							if (node != null) _pmNCM.PMRemoveOnlineNodeFromContainer(node, true);
						}
					}
				}

			}
			catch (Exception ex)
			{
				// Any exception ends the loop, so later children are not processed. The exception
				// is only logged, at high priority, and not rethrown.
				TeltaNexLog.Log(0, logType.Error, logCategory.Software, logPriority.High, DateTime.Now,
					"RemoveAllNodesFromContainer", ex.ToString());
			}
		}

		protected override Image GDIImageHook(Image treeViewImage)
		{
			return treeViewImage;
		}

		public bool IsFirmwareUpdateReq
		{
			get
			{
                // Returns true at the first child that needs a firmware update. Every child's
                // model must be an IDiscoveredDeviceModel, or the cast throws.
                foreach (var child in Children)
                    if (_pmNCM.IsFirmwareUpdateRequired(((IDiscoveredDeviceModel)child.Model).Address))
                        return true;

				return false;
			}
		}

        public bool IsLocating
        {
            get
            {
                if (Children == null || Children.Count == 0)
                    return false;

                foreach (ITreeViewItem item in Children)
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
            // An unknown key gives the default element, and the message is then ignored.
            var node = _discoveryManager.OnlineNodeList.Where(x => x.Key == message.Key).FirstOrDefault();
            if (node == null)
                return;
            // The base handling receives the node's address rather than the message key.
            HandleDeviceStateChangedForContainer(node.NodeAddress, message.DeviceState);
        }
	}
}
