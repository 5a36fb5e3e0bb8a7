using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;

namespace Storage.Explorer
{
    /// <summary>
    /// A named folder of the explorer that stands for no model of its own; like the link groups,
    /// it sorts before the links beside it.
    /// </summary>
    public class StorageFolderExplorerItem : ExplorerItemViewModel<IVenueElementKey, string>, ILinkContainerExplorerItem
    {
        public StorageFolderExplorerItem(string name, ITreeViewItem parent)
            : base(name, parent)
        {
        }

        /// <summary>
        /// Not keyed: it is found as the top item of its tree.
        /// </summary>
        protected override IVenueElementKey CreateUniqueId()
        {
            return null;
        }

        public override string DisplayName
        {
            get { return _model; }
            set { }
        }

        /// <summary>
        /// Hidden with the links it holds.
        /// </summary>
        public override bool IsFiltered(ExplorerFilter filter) => (filter & ExplorerFilter.DeviceLink) != 0;
    }
}
