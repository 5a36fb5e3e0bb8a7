using Foundation;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// The data behind an object's explorer item: the HiQnet object it shows.
   /// </summary>
   public interface IObjectExplorerItemData
   {
      IHiQnetObject Model { get; }
   }
}
