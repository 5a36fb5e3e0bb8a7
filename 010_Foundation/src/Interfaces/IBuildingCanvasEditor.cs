/*
 * Receives notice that the building grid has changed.
 */
namespace Foundation.Interfaces
{
    public interface IBuildingCanvasEditor
    {
        void NotifyOfGridChanged();
    }
}
