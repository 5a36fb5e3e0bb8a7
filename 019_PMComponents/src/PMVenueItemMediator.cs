using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using PMComponents.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents
{
    /// <summary>
    /// Answers questions about the items on the venue surface (its circuitable containers, their
    /// bandpasses, the selected amplifier racks) for the panels that do not hold the venue view
    /// model themselves. Until InitializeMediator is called the venue holds nothing.
    /// </summary>
    public class PMVenueItemMediator : IPMVenueItemMediator
    {
        private IPMVenueViewModel _venue;

        public void InitializeMediator(IPMVenueViewModel pmVenueViewModel)
        {
            _venue = pmVenueViewModel;
        }

        public List<ICircuitableContainerViewModel> CircuitableContainers
        {
            get
            {
                return _venue == null
                    ? new List<ICircuitableContainerViewModel>()
                    : _venue.AllVenueItems.OfType<ICircuitableContainerViewModel>().ToList();
            }
        }

        public IEnumerable<IBandpass> GetAllBandpasses()
        {
            return CircuitableContainers.Where(vm => vm.CircuitGridModel != null)
                                        .SelectMany(vm => vm.CircuitGridModel.AllBandpasses);
        }

        public List<IBandpass> GetSpeakerBandpasses()
        {
            return GetAllBandpasses().Where(bp => bp is SpeakerBandpass).ToList();
        }

        public IBandpass GetSpeakerBandpass(Guid guidid)
        {
            return GetSpeakerBandpasses().FirstOrDefault(bp => ((SpeakerBandpass)bp).GuidId == guidid);
        }

        /// <summary>
        /// The rack containers selected on the venue surface.
        /// </summary>
        public List<IContainerViewModel> SelectedAmps
        {
            get
            {
                return _venue == null
                    ? new List<IContainerViewModel>()
                    : _venue.GetSelection().OfType<IContainerViewModel>()
                            .Where(c => c.ContainerType == DeviceContainerType.ContainerRack).ToList();
            }
        }

        public bool HasAmplifiedContainers
        {
            get { return CircuitableContainers.Any(vm => vm.CircuitGridModel != null && vm.CircuitGridModel.HasAssociatedBandpass); }
        }

        public bool AllContainersHaveLegalCircuits
        {
            get { return CircuitableContainers.All(vm => !vm.HasIllegalCircuitingConfiguration); }
        }

        public void GoOnlineAutoMatchRunShow(bool receive)
        {
            if (_venue != null)
            {
                _venue.GoOnlineAutoMatchRunShow(receive);
            }
        }

        /// <summary>
        /// The containers whose speakers are amplified, so that hold speaker tunings on their
        /// amplifiers.
        /// </summary>
        public List<ICircuitableContainerViewModel> SpeakerTuningContainers
        {
            get { return CircuitableContainers.Where(vm => vm.CircuitGridModel != null && vm.CircuitGridModel.HasAssociatedBandpass).ToList(); }
        }

        public CircuitableGriddedNodeCollection GetModelWithKey(IVenueElementKey key)
        {
            return CircuitableContainers.Where(vm => vm.Model != null && Equals(vm.Model.Key, key))
                                        .Select(vm => vm.CircuitGridModel)
                                        .FirstOrDefault();
        }

        public IVenueObject Find(IVenueElementKey key)
        {
            return _venue == null ? null : _venue.Find(key);
        }
    }
}
