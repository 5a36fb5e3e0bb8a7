/*
 * Implements IVenueViewPresenter by storing the injected venue view model, factories, venue model
 * and surface. The launch, move and drop methods have empty bodies, GetDeviceViewModel returns
 * null, and the two properties are plain storage. FindElement is therefore the one member that
 * reads stored state, and of the stored fields it reads only the surface.
 */
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using System.Collections.Generic;
using PMComponents.Interfaces;

namespace PMComponents
{
    public class VenueViewPresenter : IVenueViewPresenter
    {
        private readonly IPMNodeCollectionFactory _nodeCollectionFactory;
        private readonly IPMVenueViewModel _venueViewModel;
        private readonly IPMVenueViewModelFactory _venueViewModelFactory;
        private readonly IVenueModel _venueModel;
        private readonly ISurface _surface;
        List<IVenueDevice> _aliasedDevices = new List<IVenueDevice>();

        public VenueViewPresenter(IPMVenueViewModel pmVenueViewModel, IPMVenueViewModelFactory pmVenueViewModelFactory, IPMNodeCollectionFactory nodeCollectionFactory, IVenueModel venueModel, ISurface surface)
        {
            GuardClause.Confirm(nameof(VenueViewPresenter), pmVenueViewModel, pmVenueViewModelFactory, nodeCollectionFactory, venueModel, surface);

            _venueViewModel = pmVenueViewModel;
            _venueViewModelFactory = pmVenueViewModelFactory;
            _nodeCollectionFactory = nodeCollectionFactory;
            _venueModel = venueModel;
            _surface = surface;
        }

        public bool CanExecuteLaunchLAC { get; set; }

        public void LaunchLacInConfigureMode(IConfigByLAC source)
        {
        }

        public void LaunchLacInArrayShadingMode(IConfigByLAC source)
        {
        }

        public IDeviceViewModel GetDeviceViewModel(IVenueElementKey key)
        {
            return null;
        }

        public CircuitIndications SpeakerCircuitTypeShown { get; set; }

        public void MoveElementsToCollection(List<IDeviceViewModel> viewModels, NodeCollection toCollection)
        {
        }
        public void AddDroppedItem(System.Windows.IDataObject dataObject, string path, VenueData venueData, IDeviceCollectionNextPosition nextPosition)
        {
        }

        /// <summary>
        /// Scans the surface objects in order for the first collection view model whose Model is
        /// the same object as item; with interface operands, == compares references. A match that
        /// is not a circuitable container returns null at once without searching further, as does
        /// no match at all.
        /// </summary>
        public ICircuitableContainerViewModel FindElement(IVenueItem item)
        {
            foreach (ISurfaceObject child in _surface.SurfaceObjects)
            {
                ICollectionViewModel collectionViewModel = child as ICollectionViewModel;
                if (collectionViewModel != null && collectionViewModel.Model == item)
                {
                    return collectionViewModel as ICircuitableContainerViewModel;
                }
            }

            return null;
        }
    }
}
