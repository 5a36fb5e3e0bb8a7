namespace Foundation.Interfaces
{
    /// <summary>
    /// Shows the function objects of a function node in the explorer.
    /// </summary>
    public interface IFSVExplorerService
    {
        void AddFunctionObject(IHiQnetObject functionObject);
        /// <summary>
        /// Drops the explorer's application node when its function node goes away.
        /// </summary>
        void ResetAppNode();
    }
}
