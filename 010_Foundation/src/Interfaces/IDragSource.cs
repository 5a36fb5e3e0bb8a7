/*
 * Reports whether the item can be dragged, and supplies the data object for a drag.
 */
namespace Foundation.Interfaces
{
    public interface IDragSource
    {
        bool IsDragSource { get; }

        object ProvideDataObject();
    }
}
