using System.Collections.Generic;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// Panel presets of the custom and room panels: listing them, finding one, the devices one
   /// touches, and recalling one.
   /// </summary>
   public interface IPanelPreset
   {
      PresetCollection GetAllPanelPresets();
      PanelPreset GetPanelPreset(FormId panelId, int presetNumber);
      List<ushort> GetPanelPresetNodeList(FormId panelId, int presetNumber);
      void RecallPanelPresetByName(FormId customPanelId, int presetNumber);
   }
}
