using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Abstraction for a collection of objects describing a related set of connections between wirable objects that
    /// take the form of one <see cref="IWireDock"/> serving as the <see cref="Output"/> and multiple <see cref="IWireDock"/>
    /// serving as the <see cref="Inputs"/> to a point-to-multipoint network topology.
    /// </summary>
    public interface IWireConnectionSet : ILinqXml
    {
        /// <summary>
        /// Gets the <see cref="IWireDock"/> that serves as the source of this <see cref="IWireConnectionSet"/>.
        /// </summary>
        IWireDock Output { get; }

        /// <summary>
        /// Gets the collection of <see cref="IVenueElementKey"/>s to uniquely identify the <see cref="IWireDock"/> instances
        /// that make up the connection destinations for this <see cref="IWireConnectionSet"/>.
        /// </summary>
        Dictionary<IVenueElementKey, IConnection> InputKeys { get; }

        /// <summary>
        /// Gets set of inputs collection.
        /// </summary>
        HashSet<IWireDock> Inputs { get; }

        /// <summary>
        /// Method to disconnect remove all input connections.
        /// </summary>
        void RemoveAllConnections();

        /// <summary>
        /// Removes a specific input from this wireconnection set.
        /// </summary>
        /// <param name="input">The input dock to remove.</param>
        void RemoveConnectionToInputDock(IWireDock input);

        /// <summary>
        /// Factory method that creates an valid <see cref="IConnection"/> from two <see cref="IWireDock"/>s.
        /// </summary>
        /// <param name="dock">The input dock from which we will create the connection.</param>
        /// <returns>The newly created <see cref="IConnection"/> -or- null if no such connection can be made.</returns>
        IConnection CreateConnectionFromWireDock(IWireDock dock);

        /// <summary>
        /// Adds an input to an existing wire connection set. This is specifically
        /// used for completing a wire.
        /// </summary>
        /// <param name="input">The input dock to be added.</param>
        void AddInputToExistingCompletedWire(IWireDock input);

        /// <summary>
        /// Gets the hashset of objects that are associated with this wire connection set.
        /// </summary>
        HashSet<IWirableModel> AttachedObjects { get; }

        /// <summary>
        /// Goes through the wire connections and removes/adds as needed to ensure
        /// the proper data is being assigned.
        /// </summary>
        bool CheckForConsistency();
    }
}
