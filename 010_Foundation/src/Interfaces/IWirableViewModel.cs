using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Representation of a view model specifically for surfaces that support wiring <see cref="IConnector"/>s.
    /// </summary>
    public interface IWirableViewModel : IWiringObject
    {
        /// <summary>
        /// Gets the height of the name label area.
        /// </summary>
        double NameLabelHeight { get; }

        /// <summary>
        /// Height of the font used for the name label. NameLabelHeight is the height of the whole
        /// label area.
        /// </summary>
        double NameFontHeight { get; }

        /// <summary>
        /// Proposes a location during a group move, leaving out keysOfObjectsBeingMoved when
        /// checking the position, and returns the location that was actually accepted.
        /// </summary>
        Point DoLocationChange(Point location, IList<IVenueElementKey> keysOfObjectsBeingMoved);

        /// <summary>
        /// Function to pick a safe name, and displays a dialog to override if
        /// there is a conflict.
        /// </summary>
        void PickSafeName();

        ///<summary>
        /// Allows MouseDown events to be sent to a control DIRECTLY.
        /// </summary>
        void MouseDown(MouseButtonEventArgs e);

        #region Miniview properties

        /// <summary>
        /// Connector view models for the inputs, observable so that the miniview updates when ports
        /// are added or removed.
        /// </summary>
        ObservableCollection<IConnectorViewModel> Inputs { get; }
        /// <summary>
        /// Connector view models for the outputs, observable for the same reason.
        /// </summary>
        ObservableCollection<IConnectorViewModel> Outputs { get; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the Object is highlighted or not.
        /// </summary>
        bool IsObjectHighlighted { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not we are showing the object name or not.
        /// </summary>
        bool ShowingObjectName { get; }

        /// <summary>
        /// Gets the Name of the Object to use for display.
        /// </summary>
        string ObjectName { get; }

        /// <summary>
        /// Gets a value indicating whether or not we are showing the object type or not.
        /// </summary>
        bool ShowingObjectType { get; }

        /// <summary>
        /// Gets the Type of the Object to use for display.
        /// </summary>
        string ObjectType { get; }

        /// <summary>
        /// Gets the back color.
        /// </summary>
        Color BackColor { get; }

        /// <summary>
        /// gets offset used for drawing input connectors
        /// </summary>
        double InputOffset { get; }

        /// <summary>
        /// gets offset used for drawing input connectors
        /// </summary>
        double OutputOffset { get; }

        #endregion

        /// <summary>
        /// Handlers for the drag, drop and mouse events that the surface forwards to the view
        /// model.
        /// </summary>
        void HandleDragEnter(DragEventArgs e);
        void HandleDragOver(DragEventArgs e);
        void HandleMouseLeave(MouseEventArgs e);
        void HandleDoubleClick(MouseEventArgs e);
        void HandleDrop(DragEventArgs e);

        /// <summary>
        /// Optimizes name prints
        /// </summary>
        GlyphRun GlyphRun { get; }
    }
}
