/*
 * Receives commands to set values to their defaults or to current values.
 */
namespace Foundation.Interfaces
{
    public interface IAcceptSetToDefaultAndCurrentCommands
    {
        void SetToCurrent();
        void SetToDefault();
    }
}
