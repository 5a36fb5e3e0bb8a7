/*
 * Common base for editable venue tree items whose models carry a venue key and a name. It fixes
 * the image type to a GDI image. It keeps an untyped synchronization object given at construction
 * and always reports that synchronization is available.
 */
using System.Drawing;

using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public abstract class ModifyableExplorerItem<T> : VenueExplorerItem<T, Image>
        where T : IHaveKey<IVenueElementKey>, INameable
    {
        /// <summary>
        /// Returned exactly as passed in, including null if the caller passed null.
        /// </summary>
        private readonly object _networkSynchronizationViewModel;

        public ModifyableExplorerItem(T model, IVenueExplorerItem parent, object networkSynchronizationViewModel)
            : base(model, parent)
        {
            _networkSynchronizationViewModel = networkSynchronizationViewModel;
        }

        public override object ExplorerSyncronizationViewModel
        {
            get { return _networkSynchronizationViewModel; }
        }

        public override bool HasSynchronization
        {
            get { return true; }
        }
    }
}
