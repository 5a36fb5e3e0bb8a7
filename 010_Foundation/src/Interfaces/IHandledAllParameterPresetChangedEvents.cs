namespace Foundation.Interfaces
{
    /// <summary>
    /// In some cases the client only cares about knowing that a change occurred for a preset or a group of presets.
    /// It does not need to know which stage the preset was operating in or what the old name was, etc.
    /// This object more clearly defines the need to only have access to general information about
    /// the change being handled.
    /// </summary>
    public interface IHandledAllParameterPresetChangedEvents
    {
        void HandlePresetNameChanged(IRalrarexPresetKey key);
        /// <summary>
        /// Group renames include both the new and the old name.
        /// </summary>
        void HandleGroupNameChanged(IRalrarexPresetKey groupKey, string newName, string oldName);
        void HandlePresetDeleted(IRalrarexPresetKey key);
    }
}
