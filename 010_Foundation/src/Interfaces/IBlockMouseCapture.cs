/*
 * Has no members; a class that lists it gains only its type.
 */
namespace Foundation.Interfaces
{
    public interface IBlockMouseCapture
    {
    }
}
