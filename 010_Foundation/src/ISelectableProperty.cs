/*
 * A property wrapper that raises change notifications and offers a choice: an item source, a
 * settable selected item, an enabled flag and its component.
 */
using Foundation.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;

namespace Foundation
{
    public interface ISelectableProperty : INotifyPropertyChanged, IPropertyWrapper
    {
        bool IsEnabled { get; set; }
        IEnumerable<object> ItemsSource { get; }
        object SelectedItem { get; set; }
        object Component { get; }
    }
}
