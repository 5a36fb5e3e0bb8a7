/*
 * Tracks building canvas view models, which are added by instance, removed by multi-key, looked up
 * by multi-key or building key, and counted or enumerated.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IBuildingCanvasTracker : IHaveDefaultState, IDependency
    {
        void AddBuildingCanvas(IBuildingCanvasViewModel room);
        void RemoveBuildingCanvas(IBuildingMultiKey canvasKey);
        IBuildingCanvasViewModel FindBuildingCanvasOrDefault(IBuildingMultiKey canvasKey);
        IBuildingCanvasViewModel FindBuildingCanvasOrDefault(IVenueElementKey buildingKey);
        int BuildingCanvasCount { get; }
        IEnumerable<IBuildingCanvasViewModel> BuildingCanvases { get; }

    }
}
