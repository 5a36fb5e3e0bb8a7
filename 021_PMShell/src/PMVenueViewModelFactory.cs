using Foundation.Interfaces;

using Explorer.ViewModels;

using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls.Models;

using PMComponents.Interfaces;

namespace PMShell
{
    public class PMVenueViewModelFactory : IPMVenueViewModelFactory
    {
        /// <summary>
        /// Venue objects and collection view models go back to the composition root that resolved
        /// them.
        /// </summary>
        public void Release(IVenueObject instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }

        public void Release(Foundation.Interfaces.ICollectionViewModel instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }
    }
}
