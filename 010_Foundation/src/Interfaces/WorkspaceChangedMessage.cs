namespace Foundation.Interfaces
{
    /// <summary>
    /// Published when a workspace (a screen or a panel form) becomes the active one.
    /// </summary>
    public class WorkspaceChangedMessage
    {
        public WorkspaceChangedMessage(object workspace)
        {
            Workspace = workspace;
        }

        public object Workspace { get; private set; }
    }
}
