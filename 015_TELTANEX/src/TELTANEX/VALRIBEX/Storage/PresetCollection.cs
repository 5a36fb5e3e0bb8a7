using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// Panel presets, of one panel or gathered from several, in the order they were added.
   /// </summary>
   public class PresetCollection : IEnumerable<PanelPreset>
   {
      private readonly List<PanelPreset> _presets = new List<PanelPreset>();

      public int Count
      {
         get { return _presets.Count; }
      }

      public void Add(PanelPreset preset)
      {
         _presets.Add(preset);
      }

      public void Remove(PanelPreset preset)
      {
         _presets.Remove(preset);
      }

      public void Clear()
      {
         _presets.Clear();
      }

      /// <summary>
      /// The preset with this panel id and number; null when there is none.
      /// </summary>
      public PanelPreset GetPreset(FormId panelId, int presetNumber)
      {
         return _presets.FirstOrDefault(p => Equals(p.PanelId, panelId) && p.Number == presetNumber);
      }

      /// <summary>
      /// One collection per panel id, in the order each id first appears.
      /// </summary>
      public List<PresetCollection> SeparateById()
      {
         var separated = new List<PresetCollection>();
         foreach (var group in _presets.GroupBy(p => p.PanelId))
         {
            var collection = new PresetCollection();
            foreach (var preset in group)
            {
               collection.Add(preset);
            }
            separated.Add(collection);
         }
         return separated;
      }

      public IEnumerator<PanelPreset> GetEnumerator()
      {
         return _presets.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }
   }
}
