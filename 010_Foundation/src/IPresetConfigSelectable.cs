/*
 * Declares no members, so implementing it adds only the type.
 */
namespace Foundation
{
    public interface IPresetConfigSelectable
    {
    }
}
