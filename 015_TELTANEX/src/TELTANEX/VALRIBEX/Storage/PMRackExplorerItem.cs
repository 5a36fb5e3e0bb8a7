/*
 * Represents a rack or another node collection in the venue explorer. Its locate and match state
 * come from its children: it is locating if any child implementing IPMHaveDeviceLocate is
 * locating, and matched if any child is matched. Match-changed messages from the aggregator and
 * global device-state events are passed to the base helpers, which raise change notifications when
 * a child at that address is present. Expanding or collapsing publishes an expansion event that
 * carries this item. Dispose removes the device-state handler and clears the children.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class PMRackExplorerItem : PMModifyableExplorerItem<INodeCollection>, IHandle<ExplorerItemIsMatchChangedMessage>, IDisposable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly INodeEvents _nodeEvents;

        #region Constructors
        public PMRackExplorerItem(INodeCollection model, IVenueExplorerItem parent, object networkSynchronizationViewModel,
                                  IEventAggregator eventAggregator, INodeEvents nodeEvents)
            : base(model, parent, networkSynchronizationViewModel)
        {
            GuardClause.Confirm("PMRack ExplorerItem C'tor", eventAggregator);
            _eventAggregator = eventAggregator;
            _nodeEvents = nodeEvents;
            _eventAggregator.Subscribe(this);
            _nodeEvents.DeviceStateChanged += _nodeEvents_DeviceStateChanged;
        }
        #endregion

        #region Properties
        public override string DisplayName
        {
            get
            {
                var containerId = _model as INodeCollectionId;
                if (containerId != null)
                {
                    // A collection with an id gets it as a prefix. For example, id 3 and name
                    // Front give "3 : Front".
                    return containerId.ID + " : " + base.DisplayName;
                }

                return base.DisplayName;
            }
            set { base.DisplayName = value; }
        }

        public string OnlineName
        {
            // Reads and writes the base name, without the id prefix.
            get { return base.DisplayName; }
            set { base.DisplayName = value; }
        }

        public override bool IsLocating
        {
            get
            {
                // An empty rack never reports locating. Children that do not implement
                // IPMHaveDeviceLocate are ignored.
                if (Children == null || Children.Count == 0)
                {
                    return false;
                }

                foreach (ITreeViewItem tvi in Children)
                {
                    var deviceExplorerItemView = tvi as IPMHaveDeviceLocate;
                    if (deviceExplorerItemView != null && deviceExplorerItemView.IsLocating)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public override bool IsMatched
        {
            // The getter always recomputes from the children. The value stored by the setter is
            // never read here.
            get { return Children.Any(d => d.IsMatched); }
            set { base.IsMatched = value; }
        }

        public override bool IsExpanded
        {
            get { return base.IsExpanded; }
            set
            {
                base.IsExpanded = value;

                // Notify interested parties that a PMMatchedContainer has been expanded/collapsed
                var message = new PMMatchedContainerItemExpansionEvent
                {
                    ContainerItem = this,
                    IsExpanded = value
                };

                // Published on every set, even when the value is unchanged.
                _eventAggregator.Publish(message, null);
            }
        }

        public string ContainerInfo
        {
            get { return string.Empty; }
        }

        public override int IconIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is filtered.
        /// </summary>
        /// <param name="filter">The current filter.</param>
        /// <returns>True if this instance is of that type.</returns>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            return filter.HasFlag(ExplorerFilter.Racks);
        }

        protected override System.Drawing.Image GDIImageHook(System.Drawing.Image treeViewImage)
        {
            return treeViewImage;
        }
        #endregion //Properties

        #region Event Handlers

        public void Handle(ExplorerItemIsMatchChangedMessage message)
        {
            // The base helper raises a change for IsMatched when a child has the message node's
            // address.
            HandlesIsMatchedChangedForContainer(message);
        }

        public void Dispose()
        {
            if (_nodeEvents != null)
            {
                _nodeEvents.DeviceStateChanged -= _nodeEvents_DeviceStateChanged;
            }
            Children.Clear();
        }

        private void _nodeEvents_DeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            // The base helper raises a change for IsLocating when any child has this address.
            HandleDeviceStateChangedForContainer(nodeAddress, deviceState);
        }

        #endregion //Event Handlers
    }
}
