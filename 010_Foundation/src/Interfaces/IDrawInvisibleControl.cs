/*
 * An interface that declares nothing for its implementers to provide.
 */
namespace Foundation.Interfaces
{
    public interface IDrawInvisibleControl
    {
    }
}
