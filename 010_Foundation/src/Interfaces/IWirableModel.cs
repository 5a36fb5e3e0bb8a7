using System.Runtime.Serialization;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Model of an object that can be placed on a wiring surface and connected by wires. It is also
    /// serialized, moved, and addressed as a HiQnet object, so changes must stay consistent with
    /// all of these roles.
    /// </summary>
    public interface IWirableModel : IWirable, IHaveDelayedSerialization, IMovable, IHiQnetObject, ISerializable, IHaveAssociatedSurface
    {
        /// <summary>
        /// Gets or sets the width of the item.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the item, NOT including the label.
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Gets the back color to be used.
        /// </summary>
        Color BackColor { get; }

        /// <summary>
        /// Get or sets a <see cref="bool"/> representing whether or not this <see cref="IWirableModel"/> 
        /// is currently selected.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Event that gets signaled when a connection has been made.
        /// </summary>
        event ConnectionEvent ConnectionMade;

        /// <summary>
        /// Handles all of the events whenever a IWirableModel changes its color.
        /// </summary>
        event ColorChangedDelegate ColorChanged;

        /// <summary>
        /// Method used to Make all events fired from connection changing.
        /// </summary>
        void FireConnectionChangedEvent();

        /// <summary>
        /// Whenever a object does a safe name change, this function should be called.
        /// </summary>
        void DoSafeNameChange();

        /// <summary>
        /// Removes corrupt data from saved devices so
        /// that we can load without being bonked.
        /// </summary>
        void PruneBadConnections();
    }
}
