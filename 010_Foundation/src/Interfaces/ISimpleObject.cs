/*
 * Resizable object whose resizable model is available through Model.
 */
namespace Foundation.Interfaces
{
    public interface ISimpleObject : IResizableObject
    {
        IResizableModel Model { get; }
    }
}
