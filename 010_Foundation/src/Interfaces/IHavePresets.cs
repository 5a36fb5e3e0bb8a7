/*
 * Exposes the implementer's presets as an IPresetCollection.
 */
namespace Foundation.Interfaces
{
    public interface IHavePresets
    {
        IPresetCollection Presets { get; }
    }
}
