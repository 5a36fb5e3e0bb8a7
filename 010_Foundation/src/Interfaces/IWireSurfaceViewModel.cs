using Caliburn.Micro;
using Foundation.Events;
using Foundation.Undo;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface defining a view model that supports our wiring subsystem.
    /// </summary>
    public interface IWireSurfaceViewModel : ISurface,
        IEdit,
        IDelete,
        IOrder,
        ISupportImportExport,
        IImport,
        IExport,
        IZoomSupport,
        IHaveSelectedItems,
        IClipboardCommands,
        IGuardClipboardCommands,
        ICanClipboard<ISerializable>,
        IHaveClipboardReadyItems,
        IControlNavigationVisibility,
        IHandle<SelectionEvent>,
        IHandleModeChanged<IModeChangedMessage>,
        IHaveCustomMenu,
        System.IDisposable,
        IWindowViewModel,
        IReapOnlyOnApplicationClose,
        ISurfaceSupport<IWireModel, IWireViewModel>,
        ISurfaceSupport<IWirableModel, IWirableViewModel>,
        IResourceMeterSupport,
        IHaveReadOnlyMode,
        IHaveKey<IWireSurfaceScreenKey>,
        ISearch,
        IHandleDrop,
        IHandle<MovedMessage>,
        IHandle<ISessionChangedMessage>,
        ICanCloseDuringActivation
    {
        /// <summary>
        /// Method used by the <see cref="MergeManager"/> when it starts the process of
        /// actually changing the structure of wires.
        /// </summary>
        /// <param name="wires">The set of wires involved in the merge operation.</param>
        /// <param name="startingNewWires">Whether we are editing an ending wire or beginning a new wire.</param>
        void StartWireProgress(IList<IWireModel> wires, bool startingNewWires);

        /// <summary>
        /// Method used by the <see cref="MergeManager"/> when it finishes its
        /// operation to wrap up building a wire.
        /// </summary>
        void EndWireProgress();

        /// <summary>
        /// Makes sure the new waypoint is in order.
        /// </summary>
        void ReverseYSplit(IWireModel existingWire, IWireModel newWire, IWayPoint commonPoint);

        /// <summary>
        /// Remove the no longer needed wire.
        /// </summary>
        /// <param name="model">Wire to remove.</param>
        void Remove(IWireModel model);

        /// <summary>
        /// Gets the <see cref="IWiringFactory"/> for this surfce.
        /// </summary>
        IWiringFactory WireFactory { get; }

        /// <summary>
        /// Gets the <see cref="WireSurfaceType"/> that delineates the primary purpose of this surface.
        /// </summary>
        WireSurfaceType SurfaceType { get; }

        /// <summary>
        /// Gets an IEnumerable of <see cref="IHaveConnectors"/>.
        /// </summary>
        IEnumerable<IHaveConnectors> ConnectorObjects { get; }

        /// <summary>
        /// Gets an IEnumerable of <see cref="IWireViewModel"/>.
        /// </summary>
        IEnumerable<IWireViewModel> Wires { get; }

        /// <summary>
        /// When true, wiring on this surface avoids diagonal segments.
        /// </summary>
        bool NoDiagonals { get; set; }

        /// <summary>
        /// Virtual device that stores the models shown on this surface.
        /// </summary>
        IWirableVirtualDevice VirtualDevice { get; }

        /// <summary>
        /// Gets the connector at the specified point.
        /// </summary>
        /// <param name="location">Location to be used in finding the connector.</param>
        /// <returns>Connector at the specified location.</returns>
        IConnectorViewModel GetConnectorAtLocation(Point location);

        /// <summary>
        /// Gets the wire segment at the specified point.
        /// </summary>
        /// <param name="location">Point to query.</param>
        /// <returns>Wire segment at the specified point.</returns>
        IWireSegmentViewModel GetWireSegmentAtLocation(Point location);

        /// <summary>
        /// Checks to see whether our wayPoints can dock into our connector.
        /// </summary>
        /// <param name="wayPoint">WayPoint to examine.</param>
        /// <param name="gridInfo">Current gridInfo to use.</param>
        /// <param name="type">Type of dock.</param>
        /// <returns>True if dockable, false if not.</returns>
        bool CheckForWayPointDock(IWayPoint wayPoint, IGridInfo gridInfo, DockTypes type = DockTypes.Undocked);
        
        /// <summary>
        /// Updates the resource meter.
        /// </summary>
        void UpdateResourceMeter();

        /// <summary>
        /// Gets a bool telling us whether or not we are currently in the middle of wiring by editing.
        /// </summary>
        bool IsWireInProgress { get; }

        /// <summary>
        /// Indicates whether BLU link wiring is allowed on this surface.
        /// </summary>
        bool WireSurfaceSupportsBLULink { get; }

        /// <summary>
        /// Builds an undo action that can replace the given wire.
        /// </summary>
        IUndoReplaceWire GetReplaceWireAction(IWireModel wire);
    }
}
