using Foundation.Events;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Holds the wirable objects, wires and simple models of one surface, and raises batched add
    /// and remove events when they change.
    /// </summary>
    public interface IWirableVirtualDevice : IVirtualDevice, ISupportSimpleModels
    {
        /// <summary>
        /// Raised once for each batch of removals. BatchRemove relies on this so that a large
        /// delete produces a single notification.
        /// </summary>
        event WirableObjectsRemovedHandler WirableObjectsRemoved;

        event WirableObjectsAddedHandler WirableObjectsAdded;

        /// <summary>
        /// Raises WirableObjectsRemoved for the given change set.
        /// </summary>
        void OnWirableObjectsRemoved(ListChangedEventArgs<IWirableModel> e);

        /// <summary>
        /// Raises WirableObjectsAdded for the given change set.
        /// </summary>
        void OnWirableObjectsAdded(ListChangedEventArgs<IWirableModel> e);

        /// <summary>
        /// Gets an IEnumerable of <see cref="IWirableModel"/>.
        /// </summary>
        IEnumerable<IWirableModel> WirableObjects { get; }

        /// <summary>
        /// Gets an enumeration of all of the <see cref="IWireModel"/>s currently
        /// managed by this <see cref="IWirableVirtualDevice"/>.
        /// </summary>
        IEnumerable<IWireModel> Wires { get; }

        /// <summary>
        /// Gets an IEnumerable of simple models.
        /// </summary>
        IEnumerable<IResizableModel> SimpleModels { get; }

        #region Wiring Creation Methods

        /// <summary>
        /// Creates an instance of a <see cref="IWireTagTransmitter"/> that will belong to
        /// this <see cref="IWirableVirtualDevice"/>.
        /// </summary>
        /// <param name="location">Location in which the <see cref="IResizableModel"/> will
        /// appear.</param>
        /// <param name="gridInfo">The <see cref="IGridInfo"/> that defines the dimensional
        /// characteristics of the grid in which the <see cref="IResizableModel"/> will appear.</param>
        /// <param name="surfaceKey">The <see cref="IWireSurfaceScreenKey"/> that defines the surface
        /// on which this <see cref="IWireTagTransmitter"/> will live.</param>
        /// <param name="key">The <see cref="IVenueElementKey"/> for the <see cref="IWireTagTransmitter"/>.</param>
        /// <param name="receiverKeys">The set of keys that we will associate with the <see cref="IWireTagTransmitter"/> to become
        /// the basis of the pot of <see cref="IWireTagReceiver"/> assocaited with the <see cref="IWireTagTransmitter"/>.</param>
        /// <returns>An instance of a <see cref="IWireTagTransmitter"/>.</returns>
        IWireTagTransmitter CreateTransmitter(Point location,
            IGridInfo gridInfo,
            IWireSurfaceScreenKey surfaceKey,
            IVenueElementKey key,
            HashSet<IVenueElementKey> receiverKeys);

        /// <summary>
        /// Creates an instance of a <see cref="IWireTagReceiver"/> that will belong to
        /// this <see cref="IWirableVirtualDevice"/>.
        /// </summary>
        /// <param name="location">Location in which the <see cref="IResizableModel"/> will
        /// appear.</param>
        /// <param name="gridInfo">The <see cref="IGridInfo"/> that defines the dimensional
        /// characteristics of the grid in which the <see cref="IResizableModel"/> will appear.</param>
        /// <param name="surfaceKey">The <see cref="IWireSurfaceScreenKey"/> that defines the surface
        /// on which this <see cref="IWireTagTransmitter"/> will live.</param>
        /// <param name="key">The <see cref="IVenueElementKey"/> for the <see cref="IWireTagReceiver"/>.</param>
        /// <param name="transmitterKey">The <see cref="IVenueElementKey"/> of the <see cref="IWireTagTransmitter"/> to
        /// which this <see cref="IWireTagReceiver"/> will be associated.</param>
        /// <param name="initialColor">The initial color of the <see cref="IWireTagReceiver"/>.</param>
        /// <returns>An instance of a <see cref="IWireTagTransmitter"/>.</returns>
        IWireTagReceiver CreateReceiver(Point location,
            IGridInfo gridInfo,
            IWireSurfaceScreenKey surfaceKey,
            IVenueElementKey key,
            IVenueElementKey transmitterKey,
            Color initialColor,
            int numberOfOutputs);

        #endregion
        /// <summary>
        /// Add wirable object to the data store.
        /// </summary>
        /// <param name="model">Simple node</param>
        void Add(IWirableModel model);

        /// <summary>
        /// Remove wirable object from datastore.
        /// </summary>
        /// <param name="model">Model object.</param>
        void Remove(IWirableModel model);

        /// <summary>
        /// Removes contents of a list all at once and causes only one update event to fire for the whole batch.
        /// </summary>
        /// <param name="models">Contents to be removed.</param>
        void BatchRemove(IEnumerable<IWirableModel> models);

        /// <summary>
        /// Add wire to the data store.
        /// </summary>
        /// <param name="wire">Wire that has been assembled.</param>
        void AddWire(IWireModel wire);

        /// <summary>
        /// Remove wire from the data store.
        /// </summary>
        /// <param name="wire">Wire that has been assembled.</param>
        void RemoveWire(IWireModel wire);

        /// <summary>
        /// Removes the wire data object from a data store.
        /// </summary>
        /// <remarks>Used for staged removal because each remove annoyingly fires a notification.</remarks>
        /// <param name="key">Key of the object being removed.</param>
        void RemoveWireByKey(IVenueElementKey key);

        /// <summary>
        /// Finds an <see cref="IWireModel"/> by its key.
        /// </summary>
        /// <param name="key">The key to use in fetching the desired <see cref="IWireModel"/>.</param>
        /// <returns>A <see cref="IWireModel"/> instance or null if one cannot be found with the given <paramref name="key"/>.</returns>
        IWireModel FindWireByKey(IVenueElementKey key);

        /// <summary>
        /// Favors the use of this method because it might be expanded to include other types of objects in the future.
        /// </summary>
        /// <param name="Id">Id we are checking for.</param>
        /// <returns>If id already used true; otherwise false.</returns>
        bool ContainsChildWithAddress(uint Id);

        /// <summary>
        /// Favors the use of this method because it might be expanded to include other types of objects in the future.
        /// </summary>
        /// <param name="startingAddress">The address at which we will start searching for an available address.</param>
        /// <param name="maximumAddress">The maximum address to allow when trying to find a new address.</param>
        /// <returns>
        /// The next available <see cref="IAddressableDevice"/> order.
        /// </returns>
        uint GetNextObjectAddress(uint startingAddress = 1, uint maximumAddress = 65535);
    }
}
