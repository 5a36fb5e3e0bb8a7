/*
 * Gives two access states, one for enabled and one for disabled.
 */
namespace Foundation.Interfaces
{
    public interface IChangeAccessOnEnableDisable
    {
        bool StateOnEnabled { get; }
        bool StateOnDisabled { get; }
    }
}
