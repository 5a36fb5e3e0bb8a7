/*
 * Root tree item for the venue. It takes a venue key, a layer conductor and an untyped
 * synchronization object. It shows a count-based caption and a lazily loaded icon brush, and it
 * opens the venue in the layer conductor on double-click. It matches a filter only when the base
 * check passes and the filter carries IsVenueRootItem.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.ComponentModel;

using Foundation;
using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public class VenueRootExplorerItem : RootExplorerItem, IVenueRootExplorerItem, IDoubleClickAction
    {
        #region Fields

        protected readonly ILayerConductor _layerConductor;

        private Brush _venueImage;
        private object _synchronizationViewModel;

        #endregion Fields

        public VenueRootExplorerItem(IVenueElementKey key, ILayerConductor layerConductor, object synchronizationViewModel)
        {
            // The key goes into the inherited _id field. The other two arguments are kept here
            // without null checks.
            _id = key;
            _layerConductor = layerConductor;
            _synchronizationViewModel = synchronizationViewModel;
        }


        public override string DisplayName
        {
            get
            {
                // Singular only for exactly one: 1 gives "Venue (1 device)", while 0 or 2 give
                // "devices".
                string text = ItemCount == 1 ? "device" : "devices";
                return string.Format("Venue ({0} {1})", ItemCount, text);
            }
            set
            {
            }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            _layerConductor.ActivateItem(ID);
        }

        public override object ExplorerSyncronizationViewModel
        {
            get { return _synchronizationViewModel; }
        }

        public override bool HasSynchronization
        {
            get { return true; }
        }

        public override Brush IconBrush
        {
            get
            {
                if (_venueImage == null)
                {
                    string path = string.Format("pack://application:,,,/PMShell;component/Resources/{0}", "VenueRoot.png");
                    BitmapImage archiveBitmapImage = new BitmapImage(new Uri(path, UriKind.Absolute));
                    _venueImage = new ImageBrush(archiveBitmapImage);
                    return _venueImage;
                }
                else
                {
                    return _venueImage;
                }
            }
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
            // Here the base check runs before the flag test, the reverse of the other roots. Both
            // must still be true.
            return base.IsFiltered(filter) && filter.HasFlag(ExplorerFilter.IsVenueRootItem);
        }
    }
}
