namespace Foundation.Interfaces
{
    /// <summary>
    /// Base of the pieces of a wire, that is, way points and segments. It lets callers raise
    /// property change notifications through the interface.
    /// </summary>
    public interface IWirePieceBase : IWiringObjectBase, IVectorMovable
    {
        /// <summary>
        /// Used for interface based PropertyChanged events.
        /// </summary>
        /// <param name="propertyName"></param>
        void NotifyOfPropertyChange(string propertyName);
    }
}
