/*
 * Discrete dropdown model whose items come from the primary state variable's own list, each label
 * paired with the value parsed from its unit string. UpdateItems replaces the items with editor
 * copies and reselects by value. Filters narrows the default collection view to items whose
 * displays match the given strings. It also stores a default item that the base class's selection
 * logic falls back to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls;
using Foundation;
using Foundation.Interfaces;
using Components.Interfaces;
using Utilities;

namespace Components.ViewModels
{
    public class QListViewModel : QDiscreteViewModel, IBlockMouseCapture
    {
        public QListViewModel(IQMultiParameterModel model)
          : base(model)
        {
        }

        protected override void LoadList()
        {
            // Without a primary SV the current items are kept.
            if (Primary == null || Primary.SV == null)
                return;

            // Cleared first so that a reload does not duplicate entries.
            _items.Clear();
            var list = Primary.SV.GetList();
            foreach (var item in list)
            {
                var value = Primary.SV.DeprecatedUnitStringToValue(item.UnitString);
                _items.Add(new DiscreteItem(item.Label, value));
            }
        }

        public override void UpdateItems(ICollection<DiscreteItem> list)
        {
            _items.Clear();
            foreach (var item in list)
            {
                _items.Add(new DiscreteItem(item.Display, item.Value));
            }
            // Keeps no selection if nothing is selected yet; otherwise reselects by value among the new items.
            if (_selectedItem != null)
                _selectedItem = Select(_selectedItem.Value);
            OnPropertyChanged("SelectedItem");
        }
        public override void Filters(List<object> filters, object defaultItem)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(_items);
            // Keeps items with an empty display, and items whose display equals any filter string,
            // ignoring case. Any other object is hidden.
            view.Filter = obj =>
            {
                var item = obj as DiscreteItem;
                if (item != null)
                {
                    // Filter will not select this item - it will select the next item
                    if (string.IsNullOrEmpty((string)item.Display))
                        return true;

                    // Only list the items in the filtered list
                    foreach (string filter in filters)
                    {
                        if ((item.Display as string).Equals(filter, StringComparison.InvariantCultureIgnoreCase))
                            return true;
                    }
                }
                return false;
            };
            view.Refresh();

            // When this is not null, the base SetSelectedItem tries to show the current selection
            // in the view. If that item is filtered out, it selects the item whose Display equals
            // this value.
            _filteredListDefaultItem = defaultItem;
        }
    }
}
