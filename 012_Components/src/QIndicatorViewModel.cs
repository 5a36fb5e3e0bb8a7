/*
 * Indicator view model that maps a value to a colored item by range. Its list holds RangedItem
 * entries, and Select returns the first entry whose inclusive range contains the value, or a
 * transparent item when none does. LoadList seeds a gray range and a green range when the list is
 * empty. UpdateItems replaces the list with copies and selects again against the last value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media;

using Foundation;
using Foundation.Interfaces;
using Components.ViewModels;

namespace Components
{
    public class QIndicatorViewModel : QDiscreteViewModel
    {
        public QIndicatorViewModel(IQMultiParameterModel model) : base(model) {
        }
        public override DiscreteItem CreateEmptyItem()
        {
            return new RangedItem();
        }

        // set a default list
        protected override void LoadList() {
            if(_items.Count == 0) {
                // Both default ranges include 0, and Select returns the first match, so a value of
                // 0 shows gray.
                RangedItem off = new RangedItem(Colors.Gray, -255, 0);
                RangedItem on  = new RangedItem(Colors.Green, 0, 255);
                _items.Add(off);
                _items.Add(on);
            }
        }

        // used to store last current value when updating the list of ranges
        double _currentValue;

        // returns the discrete item whose range contains the given value        
        protected override DiscreteItem Select(double value)
        {
            // Remembered so UpdateItems can select again after the ranges change.
            _currentValue = value;
            
            foreach (RangedItem item in _items)
            {
                if(item.IsValueInRange(value)) {
                    return item;
                }
            }

            // Returns a new transparent item, not one taken from the list.
            return new DiscreteItem(Colors.Transparent, 0);
        }

        [Browsable(false)]
        public override ObservableCollection<DiscreteItem> ItemsClone {
            get {
                ObservableCollection<DiscreteItem> col = new ObservableCollection<DiscreteItem>();
                foreach(RangedItem item in _items) {
                    col.Add(new RangedItem( item.Display, item.Minimum, item.Maximum));
                }
                return col;
            }
        }

        public  override void UpdateItems(ICollection<DiscreteItem> list)
        {
            _items.Clear();
            // Every entry must be a RangedItem; any other DiscreteItem makes the foreach cast
            // throw.
            foreach(RangedItem item in list) {
                _items.Add(new RangedItem(item.Display, item.Minimum, item.Maximum));
            }
            _selectedItem = Select(_currentValue);
            OnPropertyChanged("SelectedItem");
        }


    }

}
