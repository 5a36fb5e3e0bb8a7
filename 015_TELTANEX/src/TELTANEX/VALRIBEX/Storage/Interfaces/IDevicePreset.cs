namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// Device presets: recalls a preset stored on a device, and reads a device address from the
   /// text that names it.
   /// </summary>
   public interface IDevicePreset
   {
      void RecallNodePreset(ushort nodeAddress, ushort presetIndex);
      void GetNodeAddressFromString(string text, out ushort nodeAddress);
      /// <summary>
      /// The names of the presets stored on the device named by the text (its address first).
      /// </summary>
      string[] GetNodePresets(string device);
   }
}
