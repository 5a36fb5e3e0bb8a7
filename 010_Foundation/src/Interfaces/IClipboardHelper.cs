/*
 * Saves venue objects to the clipboard and loads them into a bindable collection.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IClipboardHelper
    {
        void SaveToClipboard(IEnumerable<IVenueObject> elementModels);
        void LoadFromClipboard(BindableCollection<IVenueObject> items);
    }
}
