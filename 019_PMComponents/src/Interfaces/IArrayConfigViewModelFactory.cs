/*
 * Factory contract building an array configuration view model for an owner window and a speaker
 * collection.
 */
using System.Windows;
using PMComponents.ViewModels;

namespace PMComponents.Interfaces
{
    public interface IArrayConfigViewModelFactory
    {
        ArrayConfigurationViewModel CreateArrayConfig(Window owner, ISpeakerCollectionBaseViewModel collectionVM);
    }
}
