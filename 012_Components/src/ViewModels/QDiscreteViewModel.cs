using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Media;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Components.Interfaces;

namespace Components.ViewModels
{
    /// <summary>
    /// Abstract <c>IQViewModel</c> for discrete <c>ViewModel</c>s.
    /// </summary>
    public abstract class QDiscreteViewModel : QMultiParameterViewModel, IDiscreteItemCollection
    {
        // A private reference to the selected <c>DiscreteItem</c> in the drop-down list.
        protected DiscreteItem _selectedItem;

        /// <summary>
        /// Display value to select when the current item is hidden by a filter; null means no
        /// filter is active.
        /// </summary>
        protected object _filteredListDefaultItem;

        protected abstract void LoadList();

        // A private reference to the drop-down list.
        protected ObservableCollection<DiscreteItem> _items = new ObservableCollection<DiscreteItem>();

        protected QDiscreteViewModel(IQMultiParameterModel model)
          : base(model)
        {            
        }

        // Exposes the private <c>_items</c> field.
        [System.ComponentModel.Category("Parameters")]
        [System.ComponentModel.Description("Use this editor to set the ranges and their corresponding display values.")]
        [System.ComponentModel.DisplayName("Items")]
        [System.ComponentModel.Editor("TELTANEX.VALRIBEX.WPFControls.DiscreteItemsEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public virtual ObservableCollection<DiscreteItem> Items
        {
            get
            {
                return _items;
            }
            protected set
            {
            }
        }

        // Exposes the private <c>_selectedItem</c> field.
        // Upon setting a new value, this setter method compares the new value against the field's existing value.  If the values are equal, 
        // the setter method ends.  If the values are unequal, the private <c>_selectedItem</c> field is assigned the new value. 
        // Raises a property changed notification for <c>SelectedItem</c>.
        // Iterates through and updates each <c>StateVariableItem</c> given the new <c>SelectedItem's</c> value.
        [System.ComponentModel.Browsable(false)]
        public DiscreteItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (_selectedItem == value)
                    return;

                _selectedItem = value;
                OnPropertyChanged("SelectedItem");

                // Storage-driven updates must not write back to the state variables, or they would
                // echo the change they came from.
                if (!_updateFromStorage && StateVariableItems != null && StateVariableItems.Count > 0 && _selectedItem != null)
                {
                    var val = _selectedItem.Value;
                    foreach (var svi in StateVariableItems.Where(svi => svi.SV != null))
                    {
                        if (CanSVIChange(svi))
                        {
                            // Every attached variable gets the same value; subclasses can exclude
                            // some via CanSVIChange.
                            svi.SV.UnitValue = val;
                            svi.SV.FireChangeNotification(this, eSvChangeType.All);
                        }
                    }
                }
            }
        }
        protected virtual bool CanSVIChange(IStateVariableItem svi)
        {
            return true;
        }


        public virtual DiscreteItem CreateEmptyItem()
        {
            return new DiscreteItem();
        }



        protected override void StateVariableItemsChanged()
        {
            // The list is rebuilt before the base reacts to the new variables, so selection can
            // find matching items.
            LoadList();
            base.StateVariableItemsChanged();
        }
        protected virtual DiscreteItem Select(double value)
        {
            // Matches by exact double equality, so values must equal the stored item values
            // exactly; no match gives null.
            return _items.FirstOrDefault(item => item.Value == value);
        }

        public virtual void Filters(List<object> filters, object defaultItem)
        {

        }


        /// Overwritten to handle discrete attribute specific actions
        protected override void StateVariableChanged(object sender, IDeviceStateVariable sv, eSvChangeType type)
        {

            base.StateVariableChanged(sender, sv, type);
            AssessMixedState();

            // If change came from outside this viewmodel
            if (type == eSvChangeType.All)
            {
                // Marks the selection change as coming from storage so SelectedItem does not write
                // back.
                _updateFromStorage = true;
                // Skipped if any variable lacks an SV, so partially bound controls keep their
                // current selection.
                if (!StateVariableItems.Any(svi => svi.SV == null))
                {
                    var val = CalculateValue(StateVariableItems.Select(svi => svi.SV.UnitValue));
                    SetSelectedItem(val);
                }
                _updateFromStorage = false;
            }
        }
        private void SetSelectedItem(double unitValue)
        {
            if (_filteredListDefaultItem != null)
            {
                // If Filtered list, try and move the view back to item currently in storage
                ICollectionView view = CollectionViewSource.GetDefaultView(_items);
                // With a filter, the stored value is ignored; the view keeps the current item if
                // it is visible, otherwise the default item is chosen.
                if (view != null && !view.MoveCurrentTo(SelectedItem))
                {
                    // If its not in the filtered list, select whatever _filteredListDefaultItem was defined
                    var defaultItem = _items.FirstOrDefault(item => object.Equals(item.Display, _filteredListDefaultItem));


                    if (defaultItem != null && view.MoveCurrentTo(defaultItem))
                    {
                        // Cleared so this fallback selection is written to the state variables,
                        // moving storage onto a visible item.
                        _updateFromStorage = false;
                        SelectedItem = (DiscreteItem)view.CurrentItem;
                    }
                }
            }
            else
            {
                SelectedItem = Select(unitValue);
            }
        }



        [System.ComponentModel.Browsable(false)]
        public virtual ObservableCollection<DiscreteItem> ItemsClone
        {
            get
            {
                var itemsClone = new ObservableCollection<DiscreteItem>();
                foreach (var item in Items)
                {
                    // Copies only Display and Value, so an editor can change the copy without
                    // touching live items.
                    itemsClone.Add(new DiscreteItem(item.Display, item.Value));
                }

                return itemsClone;
            }
        }
        public virtual void UpdateItems(ICollection<DiscreteItem> list)
        {
            _items.Clear();
            foreach (var item in list)
            {
                // Items are copied, so later edits to the passed list do not reach this control.
                _items.Add(new DiscreteItem(item.Display, item.Value));
            }
        }

    }
}
