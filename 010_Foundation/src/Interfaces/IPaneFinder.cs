namespace Foundation.Interfaces
{
    /// <summary>
    /// Finds the open pane that shows a panel form; bound at start-up so the static lookups can reach the window governor.
    /// </summary>
    public interface IPaneFinder : IDependency
    {
    }
}
