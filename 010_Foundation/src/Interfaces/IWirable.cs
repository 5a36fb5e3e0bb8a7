using System.Collections.ObjectModel;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface providing access the entities that are needed to connect one wirable object
    /// to another with the <see cref="IWireModel"/> infrastructure.
    /// </summary>
    public interface IWirable
    {
        /// <summary>
        /// Gets the <see cref="IWireDock"/> input descriptors for this <see cref="IWirable"/> instance.
        /// </summary>
        ReadOnlyCollection<IWireDock> Inputs { get; }

        /// <summary>
        /// Gets the <see cref="IWireDock"/> output descriptors for this <see cref="IWirable"/> instance.
        /// </summary>
        ReadOnlyCollection<IWireDock> Outputs { get; }

        /// <summary>
        /// Event called when our <see cref="Inputs"/> get updated.
        /// </summary>
        event InputsChangedEvent InputsChanged;

        /// <summary>
        /// Event called when our <see cref="Outputs"/> get updated.
        /// </summary>
        event OutputsChangedEvent OutputsChanged;

        /// <summary>
        /// Event called when the view model of our parent view updates the position
        /// of our corresponding <see cref="IHaveConnectors"/>.
        /// </summary>
        event LocationChangedEvent LocationChanged;

        /// <summary>
        /// Gets called when this <see cref="IWirableObject"/> goes in to or out of red highlighting.
        /// </summary>
        event RedHighlightChangedEventHandler RedHighlightChanged;

        /// <summary>
        /// Gets called when this <see cref="IWirableObject"/> needs to update its GridInfo because it went in or out of
        /// fit to grid.
        /// </summary>
        event FitToGridChangedDelegate FitToGridChanged;
    }
}
