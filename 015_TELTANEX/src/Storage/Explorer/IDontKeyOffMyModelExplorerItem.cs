using Foundation.Interfaces;

namespace Storage.Explorer
{
   /// <summary>
   /// An explorer item whose own key is not its model's key (one model can show under several
   /// items); ModelKey gives the model's key.
   /// </summary>
   public interface IDontKeyOffMyModelExplorerItem
   {
      IVenueElementKey ModelKey { get; }
   }
}
