using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Base of the view models for wire pieces. They belong to a parent wire view model and are
    /// disposable, so removing a piece should dispose its view model.
    /// </summary>
    public interface IWirePieceViewModel : IVectorMovable, IBlockMouseCapture, Caliburn.Micro.INotifyPropertyChangedEx, System.IDisposable, IHaveReadOnlyMode
    {
        /// <summary>
        /// Gets the view model that serves as the parent to our collection of <see cref="IWayPointViewModel"/>s.
        /// </summary>
        IWireViewModel Parent { get; }

        /// <summary>
        /// Gets the size of this <see cref="IWirePieceViewModel"/>.
        /// </summary>
        Size Size { get; }
    }
}
