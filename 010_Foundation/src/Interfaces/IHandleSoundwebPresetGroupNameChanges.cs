/*
 * Receives only the new name when a preset group is renamed.
 */
namespace Foundation.Interfaces
{
    public interface IHandleSoundwebPresetGroupNameChanges
    {
        void HandlePresetGroupNameChanged(string newName);
    }
}
