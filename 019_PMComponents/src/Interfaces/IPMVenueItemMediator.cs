/*
 * Mediator contract between the venue view model and its items. InitializeMediator receives the
 * IPMVenueViewModel. The other members query circuitable, speaker tuning and selected amplifier
 * containers, and return bandpasses overall or for speakers, including lookup by Guid. They also
 * report container amplification and circuit legality and find models or venue objects by key.
 * GoOnlineAutoMatchRunShow takes a receive flag.
 */
using System;
using System.Collections.Generic;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.Interfaces
{
    public interface IPMVenueItemMediator
    {
        void InitializeMediator(IPMVenueViewModel pmVenueViewModel);
        List<ICircuitableContainerViewModel> CircuitableContainers { get; }
        IEnumerable<IBandpass> GetAllBandpasses();
        List<IBandpass> GetSpeakerBandpasses();
        IBandpass GetSpeakerBandpass(Guid guidid);
        List<IContainerViewModel> SelectedAmps { get; }
        bool HasAmplifiedContainers { get; }
        bool AllContainersHaveLegalCircuits { get; }
        void GoOnlineAutoMatchRunShow(bool receive);
        List<ICircuitableContainerViewModel> SpeakerTuningContainers { get; }
        CircuitableGriddedNodeCollection GetModelWithKey(IVenueElementKey key);
        IVenueObject Find(IVenueElementKey key);
    }
}
