using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using Infragistics.Windows.Ribbon;

namespace ComposableRibbon
{
    /// <summary>
    /// Gallery tools show a view model's collection property: the collection is matched to the
    /// gallery by the property's name, and a file clear empties every gallery's items.
    /// </summary>
    public class GalleryManager
    {
        private readonly Dictionary<string, IEnumerable> _collections = new Dictionary<string, IEnumerable>();
        private readonly Dictionary<string, GalleryTool> _galleries = new Dictionary<string, GalleryTool>();

        /// <summary>
        /// A menu tool that drops down the gallery; each item is shown in its own view.
        /// </summary>
        public Tuple<MenuTool, GalleryTool> CreateGalleryTool(RibbonGroup group, RibbonItemModel item)
        {
            MenuTool menu = RibbonCreationHelper.CreateTool<MenuTool>(group, item);
            var itemView = new FrameworkElementFactory(typeof(ContentControl));
            itemView.SetBinding(View.ModelProperty, new Binding());
            var gallery = new GalleryTool { Name = item.Name, DataContext = item.DataContext, ItemTemplate = new DataTemplate { VisualTree = itemView } };
            menu.Items.Add(gallery);
            return Tuple.Create(menu, gallery);
        }

        public void PopulateGalleriesDictionary(GalleryTool gallery)
        {
            _galleries[gallery.Name] = gallery;

            IEnumerable items;
            if (_collections.TryGetValue(gallery.Name, out items))
                gallery.ItemsSource = items;
        }

        public void MatchGalleryAttributesToCollections(PropertyInfo property, object viewModel)
        {
            if (property == null)
                return;

            var items = property.GetValue(viewModel, null) as IEnumerable;
            _collections[property.Name] = items;

            GalleryTool gallery;
            if (_galleries.TryGetValue(property.Name, out gallery))
                gallery.ItemsSource = items;
        }

        public void ClearGalleryItemsList()
        {
            foreach (IEnumerable items in _collections.Values)
            {
                var list = items as IList;
                if (list != null && !list.IsReadOnly && !list.IsFixedSize)
                    list.Clear();
            }
        }
    }
}
