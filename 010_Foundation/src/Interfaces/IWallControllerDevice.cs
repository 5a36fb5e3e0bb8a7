using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface for wall controller devices like UPCs and TSCs.
    /// </summary>
    public interface IWallControllerDevice : ISoundwebLondonNode, IHaveControlPorts
    {
        /// <summary>
        /// Gets a listing of all of the assignments from the WallController internal data store.
        /// </summary>
        /// <returns>IEnumerble of Object which contains all of the unique IDeviceStateVariabls that are assigned to the UPC's buttons.</returns>
        IEnumerable<object> GetAllAssignments();

        /// <summary>
        /// Raised when the controller's state changes, so that screens showing its zones and
        /// assignments can refresh.
        /// </summary>
        event WallControllerUpdateEventHandler WallControllerStateChanged;

        /// <summary>
        /// Gets an image representing the current configuration of the TSC.
        /// </summary>
        /// <returns>BitmapImage object representing the tsc's current configuration.</returns>
        BitmapImage GetImage();

        /// <summary>
        /// Gets the current configuration option.
        /// </summary>
        /// <returns>Current configuration option.</returns>
        Enum GetCurrentConfiguration();

        /// <summary>
        /// Selects one of the device's configurations.
        /// </summary>
        /// <param name="configuration">Desired configuration to select.</param>
        /// <returns>True if successful.</returns>
        bool SelectConfiguration(Enum configuration);

        /// <summary>
        /// Gets the number of zones supported by the controller.
        /// </summary>
        /// <returns>Number of supported zones.</returns>
        ushort GetNumberOfZones();

        /// <summary>
        /// Gets the name of the specified zone.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <returns>Name of the specified zone.</returns>
        string GetZoneName(ushort zoneNumber);

        /// <summary>
        /// Sets the name of the specified zone.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="newName">Desired zone name.</param>
        /// <returns>True if successful.</returns>
        bool SetZoneName(ushort zoneNumber, string newName);

        /// <summary>
        /// Gets the color of the specified zone.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <returns>Color of the specified zone.</returns>
        Enum GetZoneColor(ushort zoneNumber);

        /// <summary>
        /// Sets the color of the specified zone.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="newColor">Desired zone color.</param>
        /// <returns>True if successful.</returns>
        bool SetZoneColor(ushort zoneNumber, Enum newColor);

        /// <summary>
        /// Gets information about the controller's control grids.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <returns>Grid information for each grid supported by the device.</returns>
        IEnumerable<IWallControllerGridInfo> GetZoneInfo(ushort zoneNumber);

        /// <summary>
        /// Gets the region assigned to the specified control grid.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <returns>Region assigned to the specified control grid.</returns>
        Tuple<Point, Point> GetControlRegion(ushort zoneNumber, Enum gridName, ushort assignmentNumber);

        /// <summary>
        /// Gets the assignment for the specified control.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <returns>Assignment for control.</returns>
        object GetAssignment(ushort zoneNumber, Enum gridName, ushort assignmentNumber);

        /// <summary>
        /// Gets the display text for the specified control.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <returns>Display text for the specified control.</returns>
        string GetAssignmentDisplayText(ushort zoneNumber, Enum gridName, ushort assignmentNumber);

        /// <summary>
        /// Indicates whether the specified assignment can be applied to a specified control.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <param name="assignment">New assignment.</param>
        /// <returns>True if acceptable.</returns>
        bool NewAssignmentIsAcceptable(ushort zoneNumber, Enum gridName, ushort assignmentNumber, IDeviceStateVariable assignment);

        /// <summary>
        /// Indicates whether the specified assignment can be applied to a specified control.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <param name="assignment">New assignment.</param>
        /// <returns>True if acceptable.</returns>
        bool NewAssignmentIsAcceptable(ushort zoneNumber, Enum gridName, ushort assignmentNumber, IExplorerPresetModel assignment);

        /// <summary>
        /// Sets the assignment for the specified control.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <param name="assignment">New assignment.</param>
        /// <returns>True if successful.</returns>
        bool SetAssignment(ushort zoneNumber, Enum gridName, ushort assignmentNumber, IDeviceStateVariable assignment);

        /// <summary>
        /// Sets the assignment for the specified control.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <param name="assignment">New assignment.</param>
        /// <returns>True if successful.</returns>
        bool SetAssignment(ushort zoneNumber, Enum gridName, ushort assignmentNumber, IExplorerPresetModel assignment);

        /// <summary>
        /// Removes the assignment for the specified control.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <returns>True if successful.</returns>
        bool RemoveAssignment(ushort zoneNumber, Enum gridName, ushort assignmentNumber);

        
        /// <summary>
        /// Gets the specified property value for the given assignment.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <param name="property">Property whose value is request.</param>
        /// <returns>Property value for given assignment.</returns>
        object GetPropertyValue(ushort zoneNumber, Enum gridName, ushort assignmentNumber, ZoneItemProperties property);

        /// <summary>
        /// Sets the specified property value for the given assignment.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <param name="property">Property whose value is to be set.</param>
        /// <param name="newValue">New value of specified property.</param>
        /// <returns>True if successful.</returns>
        bool SetPropertyValue(ushort zoneNumber, Enum gridName, ushort assignmentNumber, ZoneItemProperties property, object newValue);

        /// <summary>
        /// Indicates whether the specified property is considered visible or not.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Name of control grid.</param>
        /// <param name="assignmentNumber">One-based assignment number.</param>
        /// <param name="property">Property whose visibility we seek.</param>
        /// <returns>True if the specified property should be displayed to the user.</returns>
        bool PropertyIsVisible(ushort zoneNumber, Enum gridName, ushort assignmentNumber, ZoneItemProperties property);

        /// <summary>
        /// Returns the current Lockout PIN.
        /// </summary>
        /// <returns>Current PIN within the range of 0 - 65535 or 0 if PIN is not required.</returns>
        int GetLockoutPIN();

        /// <summary>
        /// Sets the Lockout PIN.
        /// </summary>
        /// <param name="newPIN">New PIN code within the range of 0 - 65535 or 0 to disable the security PIN.</param>
        /// <returns>True if successful.</returns>
        bool SetLockoutPIN(int newPIN);

        /// <summary>
        /// Gets the specified sub-zone's name.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Sub-zone grid name.</param>
        /// <returns>Sub-zone name.</returns>
        string GetSubZoneName(ushort zoneNumber, Enum gridName);

        /// <summary>
        /// Sets the specified sub-zone's name.
        /// </summary>
        /// <param name="zoneNumber">One-based zone number.</param>
        /// <param name="gridName">Sub-zone grid name.</param>
        /// <param name="newName">New name.</param>
        /// <returns>True if successful.</returns>
        bool SetSubZoneName(ushort zoneNumber, Enum gridName, string newName);
    }
}
