/*
 * Empty marker interface, used only to tag implementing types.
 */
namespace Foundation.Interfaces
{
    public interface IThirdPartySVCommand
    {
    }
}
