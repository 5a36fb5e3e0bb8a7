/*
 * Receives a preset's key when that preset is deleted or renamed.
 */
namespace Foundation.Interfaces
{
    public interface IHandlePresetUpdates
    {
        void HandlePresetDeletion(IRalrarexPresetKey deletedPresetKey);

        void HandlePresetNameChanged(IRalrarexPresetKey changedPresetKey);
    }
}
