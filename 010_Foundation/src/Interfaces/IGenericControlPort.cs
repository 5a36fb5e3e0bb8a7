/*
 * An interface with an empty body that requires no members.
 */
namespace Foundation.Interfaces
{
    public interface IGenericControlPort
    {
    }
}
