namespace Foundation.Interfaces
{
    /// <summary>
    /// Screen that edits a wall controller. It is hosted in a docking pane and disposable, so
    /// whoever closes it should dispose it to release its handlers.
    /// </summary>
    public interface IWallControllerScreen : IWindowViewModel, IHaveDockingPrecedence, System.IDisposable
    {
        /// <summary>
        /// Handles UI events for when the user changes their selection.
        /// </summary>
        /// <param name="zoneNumber">1-based zone number determined by which zone tab the user has selected.</param>
        /// <param name="gridName">Name of the grid to which the selected control belongs.</param>
        /// <param name="assignmentNumber">1-based assignment number determined by which button the users has selected.</param>
        void SelectionChanged(ushort zoneNumber, System.Enum gridName, ushort assignmentNumber);
    }
}
