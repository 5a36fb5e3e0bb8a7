/*
 * Delegate that hands one IPresetConfigSelectable to its handlers.
 */
namespace Foundation
{
    public delegate void PresetConfigSelectionUpdateEvent(IPresetConfigSelectable selected);
}
