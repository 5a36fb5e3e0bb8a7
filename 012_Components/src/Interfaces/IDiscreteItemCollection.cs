using System.Collections.Generic;
using System.Collections.ObjectModel;
using Components.ViewModels;

namespace Components.Interfaces
{
    /// <summary>
    /// A control whose discrete items the discrete-items editor edits on a copy and writes back.
    /// </summary>
    public interface IDiscreteItemCollection
    {
        ObservableCollection<DiscreteItem> ItemsClone { get; }

        DiscreteItem CreateEmptyItem();

        void UpdateItems(ICollection<DiscreteItem> list);
    }
}
