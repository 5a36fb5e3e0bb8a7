/*
 * Exposes an adapted panel as an untyped object and whether a user made it.
 */
namespace Foundation.Interfaces
{
    public interface ICustomPanelAdapter
    {
        bool IsUserMadeCustomPanel { get; }
        object AdaptedPanel { get; }
    }
}
