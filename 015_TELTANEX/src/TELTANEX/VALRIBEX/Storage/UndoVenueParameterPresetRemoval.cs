using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Undo record for a parameter preset chosen in a venue preset whose column is removed: the
    /// removal leaves the choice as "None" with no key; undo puts the preset back, redo clears it
    /// again.
    /// </summary>
    public class UndoVenueParameterPresetRemoval : ICommand
    {
        private const string NO_PRESET = "None";

        private readonly string _groupName;
        private readonly IRalrarexPresetKey _presetKey;
        private readonly string _presetName;
        private readonly ushort _presetNumber;

        public UndoVenueParameterPresetRemoval(string groupName, IRalrarexPresetKey presetKey, string presetName, ushort presetNumber)
        {
            _groupName = groupName;
            _presetKey = presetKey;
            _presetName = presetName;
            _presetNumber = presetNumber;
        }

        public bool Execute()
        {
            return SetChoice(NO_PRESET, null);
        }

        public bool Unexecute()
        {
            return SetChoice(_presetName, _presetKey);
        }

        private bool SetChoice(string presetName, IRalrarexPresetKey key)
        {
            if (Presets.VenuePresetRecall == null)
            {
                return false;
            }
            Presets.VenuePresetRecall.GetVenuePresetCollection().SetSelectedParameterPreset(_presetNumber, _groupName, presetName, key);
            return true;
        }

        public override string ToString()
        {
            return "Remove parameter preset " + _presetName + " from venue preset " + _presetNumber;
        }
    }
}
