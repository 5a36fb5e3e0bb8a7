namespace Foundation.Interfaces
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Caliburn.Micro;

    public interface IWireViewModel : IWiringObject, IVectorMovable, IRelativeLocation, IHaveDataModel<IWireModel>
    {
        /************************************************************************/
        /* Properties                                                           */
        /************************************************************************/
        IObservableCollection<IWayPointViewModel> WayPoints { get; }
        /// <summary>
        /// Segments join consecutive waypoints, so this collection follows changes to WayPoints.
        /// </summary>
        IObservableCollection<IWireSegmentViewModel> Segments { get; }

        IEnumerable<IWayPoint> EndPoints { get; }
        /// <summary>
        /// DockedPoints are the ends attached to connectors; a complete wire has both ends docked.
        /// </summary>
        IEnumerable<IWireDock> DockedPoints { get; }

        /// <summary>
        /// Waypoints listed here are skipped by operations that would otherwise treat them as part
        /// of the wire.
        /// </summary>
        List<IWayPoint> WayPointsToIgnore { get; set; }

        IGridInfo GridInfo { get; }
        Pen Pen { get; }

        /// <summary>
        /// A wire is connected if it is docked on both sides.
        /// </summary>
        bool IsWireComplete { get; }

        /// <summary>
        /// Whether or not the wire is polygonal.
        /// </summary>
        bool IsPolygonal { get; }

        /// <summary>
        /// Occurs when the <see cref="IsWireComplete"/> property value recomputes.
        /// </summary>
        event WireCompletionChangedEvent WireCompletionChanged;

        /*********************************************************************/
        /* Methods                                                           */
        /*********************************************************************/
        void HandleMouseDown(MouseButtonEventArgs e);

        /// <summary>
        /// Identifies the surface this wire is drawn on; it matches the key the wire model was
        /// created with.
        /// </summary>
        IWireSurfaceScreenKey SurfaceKey { get; }
    }
}
