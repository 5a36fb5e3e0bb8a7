/*
 * Empty marker interface; implementing it tags the type.
 */
namespace Foundation.Interfaces
{
    public interface ISVManager
    {
    }
}
