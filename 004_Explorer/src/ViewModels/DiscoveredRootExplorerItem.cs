/*
 * Root tree item for discovered devices. Its caption reports the item count, and its icon is a
 * bitmap brush loaded once from the program's resources. It narrows the base filtering to filters
 * that carry IsNonVenueSoftware.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation;
using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public class DiscoveredRootExplorerItem : RootExplorerItem
    {
        private Brush _discoveredDeviceImage;

        public override string DisplayName
        {
            get
            {
                // With ItemCount 3 this reads "Discovered (3 devices)". The noun is not changed
                // for a count of one.
                return string.Format("Discovered ({0} devices)", ItemCount);
            }
            // Assignments are discarded, so the caption always comes from the count.
            set
            {
            }
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            return filter.HasFlag(ExplorerFilter.IsNonVenueSoftware) && base.IsFiltered(filter);
        }

        public override Brush IconBrush
        {
            get
            {
                // The brush is built on first read, and later reads return the same instance.
                if (_discoveredDeviceImage == null)
                {
                    string path = string.Format("pack://application:,,,/PMShell;component/Resources/{0}", "DiscoveredDevices.png");
                    BitmapImage archiveBitmapImage = new BitmapImage(new Uri(path, UriKind.Absolute));
                    _discoveredDeviceImage = new ImageBrush(archiveBitmapImage);
                    return _discoveredDeviceImage;
                }
                else
                {
                    return _discoveredDeviceImage;
                }
            }
        }

        public DiscoveredRootExplorerItem()
            : base()
        {

        }
    }
}
