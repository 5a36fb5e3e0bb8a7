/*
 * Root tree item for the links group, exposed both as a links root and as a link container. It
 * shows a fixed caption and an icon brush loaded lazily from the program's resources. It passes
 * filtering to the base class only for filters carrying IsLinkRootItem.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation;
using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public class LinksRootExplorerItem : RootExplorerItem, ILinksRootExplorerItem, Storage.Explorer.ILinkContainerExplorerItem
    {
        /// <summary>
        /// Null until IconBrush first runs. Because it is protected, a subclass that sets it
        /// beforehand makes the getter skip the resource load.
        /// </summary>
        protected Brush _rootImage;

        public LinksRootExplorerItem()
            : base()
        {
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // A filter lacking IsLinkRootItem returns false without consulting the base class.
            return filter.HasFlag(ExplorerFilter.IsLinkRootItem) && base.IsFiltered(filter);
        }

        public override string DisplayName
        {
            get
            {
                return "Soundweb London Links";
            }
            // Assignments are ignored; the caption is fixed.
            set
            {
            }
        }

        public override Brush IconBrush
        {
            get
            {
                if (_rootImage == null)
                {
                    // A pack URI into the program assembly; if the resource is absent, loading
                    // the bitmap fails.
                    string path = string.Format("pack://application:,,,/PMShell;component/Resources/{0}", "Soundweb London.png");
                    BitmapImage archiveBitmapImage = new BitmapImage(new Uri(path, UriKind.Absolute));
                    _rootImage = new ImageBrush(archiveBitmapImage);
                    return _rootImage;
                }
                else
                {
                    return _rootImage;
                }
            }
        }
    }
}
