using System.Drawing;
using Caliburn.Micro;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Storage.Explorer
{
    /// <summary>
    /// Abstract base class for Hi-Q.Net link explorer items
    /// </summary>
    /// <typeparam name="ModelType">The type desired for the model.</typeparam>
    public abstract class HiQnetLinkBaseExplorerItem<ModelType> : 
        VenueExplorerItem<ModelType, System.Drawing.Image>,
        IDontKeyOffMyModelExplorerItem
        where ModelType : IHaveKey<IVenueElementKey>, INameable
    {
        /// <summary>
        /// Gets the Gdi image hook.
        /// </summary>
        /// <param name="treeViewImage">The Gdi image for the explorer item.</param>
        /// <returns>A Gdi image that has been adjusted for state.</returns>
        protected abstract override Image GDIImageHook(Image treeViewImage);

        /// <summary>
        /// Determines whether this item passes the given filter.
        /// </summary>
        /// <param name="filter">The filter values we're applying.</param>
        /// <returns>True if the item passes the filter.</returns>
        public abstract override bool IsFiltered(ExplorerFilter filter);

        /// <summary>
        /// Initializes a new instance of the <see cref="HiQnetLinkBaseExplorerItem{ModelType}"/> class.
        /// </summary>
        /// <param name="model">The model that this view represents.</param>
        /// <param name="parent">The parent that this object lives under in venue hierarchy.</param>
        /// <param name="explorerItemKey">The key to use for the explorer item in the venue hierarchy.</param>
        public HiQnetLinkBaseExplorerItem(ModelType model, IVenueExplorerItem parent, IVenueElementKey explorerItemKey)
            : base(model, parent)
        {
            // The key is passed in rather than taken from the model; ModelKey below gives the
            // model's own key.
            _id = explorerItemKey;
        }

        /// <summary>
        /// Creates the unique identifier for this ViewModel object.
        /// </summary>
        /// <returns>
        /// A key object.
        /// </returns>
        protected sealed override IVenueElementKey CreateUniqueId()
        {
            // This object does not hinges on unique identifiers, therefore this override always returns null
            // so that reference checks are always utilized.
            return null;
        }

        /// <summary>
        /// Gets the venue key for the attached object that this explorer item represents in the venue hierarchy.
        /// </summary>
        public IVenueElementKey ModelKey
        {
            get
            {
                // This is the model's own key, which can differ from the explorer item key held in
                // _id.
                return _model.Key;
            }
        }
    }
}
