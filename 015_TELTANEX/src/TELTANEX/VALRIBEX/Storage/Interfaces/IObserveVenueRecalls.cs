namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// The venue recall collection as its recalls and observers see it: observers subscribe for
   /// additions, removals and renames; a recall reports its own name or number change.
   /// </summary>
   public interface IObserveVenueRecalls
   {
      void SubscribeForCollectionChanges(IObserveVenueRecallCollection observer);
      void UnSubscribeForCollectionChanges(IObserveVenueRecallCollection observer);
      void AppriseOfNameOrNumberChange(MasterVenueRecall venueRecall);
   }
}
