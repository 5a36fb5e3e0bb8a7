/*
 * Creates an ArrayConfigurationViewModel by asking the composition root to resolve it, passing the
 * owner window and speaker collection as the named values "owner" and "collectionVM". The result
 * is null if the resolved object is not that type.
 */
using System;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Storage;
using System.Windows;

namespace PMShell
{
    public class ArrayConfigViewModelFactory : IArrayConfigViewModelFactory
    {
        public ArrayConfigurationViewModel CreateArrayConfig(Window owner, ISpeakerCollectionBaseViewModel collectionVM)
        {
            return PMCompositionRoot.Instance.Resolve(typeof (ArrayConfigurationViewModel), new Tuple<string, object>("owner", owner), new Tuple<string, object>("collectionVM", collectionVM)) as ArrayConfigurationViewModel;
        }
    }
}
