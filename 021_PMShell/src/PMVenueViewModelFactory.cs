using System;
using Foundation.Interfaces;

using Explorer.ViewModels;

using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls.Models;

using PMComponents.Interfaces;
using Venue.ViewModels;

namespace PMShell
{
    public class PMVenueViewModelFactory : IPMVenueViewModelFactory
    {
        /// <summary>
        /// The virtual rack that shows a rack's devices, built on the same model and surface.
        /// </summary>
        public ICollectionViewModel CreateAdler(INodeCollection model, ISurface parent)
        {
            return PMCompositionRoot.Instance.Resolve(typeof(VRackViewModel),
                new Tuple<string, object>("model", model), new Tuple<string, object>("parent", parent)) as ICollectionViewModel;
        }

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
