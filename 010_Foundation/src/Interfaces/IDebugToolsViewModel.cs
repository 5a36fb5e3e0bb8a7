/*
 * Handles workspace-changed messages and keeps a flag for the logic surface showing bitmaps.
 */
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IDebugToolsViewModel : IApplicationDependency, IHandle<WorkspaceChangedMessage>
	{
        bool IsLogicSurfaceShowingBitmaps { get; set; }
	}
}
