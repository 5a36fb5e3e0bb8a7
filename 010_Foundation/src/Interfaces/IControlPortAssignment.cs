/*
 * An interface with an empty body; it asks no members of implementers.
 */
namespace Foundation.Interfaces
{
    public interface IControlPortAssignment
    {
    }
}
