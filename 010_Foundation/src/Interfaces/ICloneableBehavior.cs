/*
 * Clones a behavior and returns it as a plain object.
 */
namespace Foundation.Interfaces
{
    public interface ICloneableBehavior
    {
        object CloneBehavior();
    }
}
