using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// One numbered preset of a panel: the state-variable values it recalls, each with the address
   /// it is sent to.
   /// </summary>
   public class PanelPreset : IEnumerable<PanelPreset.PresetItem>, IPanelPresetRecord
   {
      /// <summary>
      /// One stored value and the state-variable address it belongs to.
      /// </summary>
      public class PresetItem
      {
         public PresetItem(IQNetAddress address, string value, ushort svID = 0)
         {
            Address = address;
            Value = value;
            SvID = svID;
         }

         /// <summary>The address of the object that holds the state variable.</summary>
         public IQNetAddress Address { get; private set; }

         /// <summary>The state variable's id in its object.</summary>
         public ushort SvID { get; private set; }

         public string Value { get; private set; }

         public override bool Equals(object obj)
         {
            var other = obj as PresetItem;
            return other != null && Equals(Address, other.Address) && SvID == other.SvID && Value == other.Value;
         }

         public override int GetHashCode()
         {
            return (Address == null ? 0 : Address.GetHashCode()) ^ (Value == null ? 0 : Value.GetHashCode());
         }
      }

      private readonly List<PresetItem> _items;

      public PanelPreset(FormId panelId, int number, string name, string panelName, IEnumerable<PresetItem> items)
      {
         PanelId = panelId;
         Number = number;
         Name = name;
         PanelName = panelName;
         _items = new List<PresetItem>(items);
      }

      /// <summary>
      /// A copy with its own list of items, so the copy can be given another panel id.
      /// </summary>
      public PanelPreset(PanelPreset other)
         : this(other.PanelId, other.Number, other.Name, other.PanelName, other._items)
      {
      }

      public FormId PanelId { get; set; }

      public int Number { get; private set; }

      public string Name { get; set; }

      public string PanelName { get; set; }

      /// <summary>
      /// The preset the registered panel-preset service holds for this panel and number; null
      /// when there is none.
      /// </summary>
      public static PanelPreset GetPreset(FormId panelId, int presetNumber)
      {
         return Presets.PanelPreset == null ? null : Presets.PanelPreset.GetPanelPreset(panelId, presetNumber);
      }

      /// <summary>
      /// The id of the custom panel, or else the room panel, that has this name; null when neither
      /// knows it.
      /// </summary>
      public static FormId PanelIdFromName(string panelName)
      {
         FormId id = Presets.CustomPanels == null ? null : Presets.CustomPanels.PanelIdFromName(panelName);
         if (id == null && Presets.RoomPanels != null)
         {
            id = Presets.RoomPanels.PanelIdFromName(panelName);
         }
         return id;
      }

      /// <summary>
      /// Equal when panel, number, name and every stored value (in order) are the same.
      /// </summary>
      public override bool Equals(object obj)
      {
         var other = obj as PanelPreset;
         return other != null && Equals(PanelId, other.PanelId) && Number == other.Number && Name == other.Name
            && _items.SequenceEqual(other._items);
      }

      public override int GetHashCode()
      {
         return (PanelId == null ? 0 : PanelId.GetHashCode()) ^ Number;
      }

      public IEnumerator<PresetItem> GetEnumerator()
      {
         return _items.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }
   }
}
