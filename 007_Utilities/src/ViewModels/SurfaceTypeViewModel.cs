using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Utilities.ViewModels
{
    /// <summary>
    /// A kind of object that can be put on a design surface, shown by name; Type is what the
    /// surface makes the object from.
    /// </summary>
    public abstract class SurfaceTypeViewModel : PropertyChangedBase
    {
        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyOfPropertyChange(() => DisplayName);
            }
        }

        public abstract object Type { get; }
    }

    /// <summary>
    /// A named group of surface object kinds, e.g. the products of one brand.
    /// </summary>
    public class SurfaceCategoryItem
    {
        public string DisplayName { get; set; }

        public List<SurfaceTypeViewModel> Children { get; set; }
    }

    /// <summary>
    /// A headed group of items, e.g. the products of one brand, with the brand's small and large
    /// images: each image format names the file with {0} for the header.
    /// </summary>
    public class HeaderedItemsViewModel<T>
    {
        public HeaderedItemsViewModel(string header, IEnumerable<T> items, string smallImageFormat, string largeImageFormat)
        {
            Header = header;
            Items = items.Select(i => new QuantityItem<T>(i)).ToList();
            SmallImageUri = string.Format(smallImageFormat, header);
            LargeImageUri = string.Format(largeImageFormat, header);
        }

        public string Header { get; private set; }

        public List<QuantityItem<T>> Items { get; private set; }

        public string SmallImageUri { get; private set; }

        public string LargeImageUri { get; private set; }
    }
}
