/*
 * Callbacks through which the venue recall collection tells subscribers that recalls were added,
 * removed or renamed, or that its preset group state variable was set.
 */
namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    using Foundation;
    using Foundation.Interfaces;

    using System.Collections.Generic;

    public interface IObserveVenueRecallCollection
    {
        void AppriseOfAdditions(List<MasterVenueRecall> List);

        void AppriseOfRemovals(List<IVenueElementKey> List);

        void AppriseOfNameOrNumberChange(MasterVenueRecall p);

        void AppriseOfPresetGroupSVInitialized();    
    }
}
