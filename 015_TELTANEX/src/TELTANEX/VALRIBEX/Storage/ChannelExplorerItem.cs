/*
 * Wraps a Channel model as a node in the explorer tree, under a device item. The item appears only
 * when the filter includes wirable elements, and it can always be dragged. When the parent's model
 * is a Node, a drag carries a ChannelData holding that node's key and the channel; otherwise it
 * carries nothing. Renames reach the channel only when CanEditName allows them, and the channel
 * number is used as the item's id.
 */
using System.Windows;
using System.Windows.Input;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class ChannelExplorerItem : ExplorerItemViewModel<int, Channel>
    {
        public ChannelExplorerItem(Channel model, DeviceExplorerItem parent)
            : base(model, parent)
        {
        }

        #region IExplorerItem
        public override bool IsFiltered(ExplorerFilter filter)
        {
            return filter.HasFlag(ExplorerFilter.WirableElements);
        }

        #endregion

        #region IDragSource
        public override bool IsDragSource
        {
            get { return true; }
        }

        public override object ProvideDataObject()
        {
            var node = _parent.Model as Node;
            // A parent whose model is not a Node gives null here, so the drag carries no data.
            if (node != null)
            {
                var channelData = new ChannelData(node.Key, _model);
                return channelData;
            }

            return null;
        }
        #endregion


        #region Properties
        public override string DisplayName
        {
            get { return _model.Name; }
            set
            {
                // When CanEditName is false the new value is dropped silently and no change
                // notification is raised.
                if (CanEditName)
                {
                    _model.Name = value;
                    NotifyOfPropertyChange(() => DisplayName);
                }
            }
        }
        #endregion

        /// <summary>
        /// The id is the channel's Number, so two channels with the same number would get the same
        /// id.
        /// </summary>
        protected override int CreateUniqueId()
        {
            return _model.Number;
        }
    }
}
