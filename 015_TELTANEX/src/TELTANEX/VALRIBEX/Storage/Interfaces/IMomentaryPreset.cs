namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// Momentary presets: the state of a device is stored and later recalled, for controls that
   /// change a device only while they are held.
   /// </summary>
   public interface IMomentaryPreset
   {
      void Store(ushort nodeAddress);
      void Recall(ushort nodeAddress);
   }
}
