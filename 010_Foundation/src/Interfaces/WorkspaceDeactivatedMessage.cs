using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Published when a workspace is deactivated; Close is true when it is closed as well.
    /// </summary>
    public class WorkspaceDeactivatedMessage
    {
        public WorkspaceDeactivatedMessage(IScreen workspace, bool close)
        {
            Workspace = workspace;
            Close = close;
        }

        public IScreen Workspace { get; private set; }

        public bool Close { get; private set; }
    }
}
