using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;

namespace Storage.Explorer
{
    /// <summary>
    /// A named folder of the explorer that stands for no model of its own: the top of the link
    /// folder tree, which holds the link groups and the links in none. A null parent key of the
    /// link folder manager means this folder.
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
