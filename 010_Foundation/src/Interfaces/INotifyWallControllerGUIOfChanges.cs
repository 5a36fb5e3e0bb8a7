/*
 * Notifies the GUI of a wall controller change; zone number, grid and assignment index are
 * optional and default to null.
 */
using System;

namespace Foundation.Interfaces
{
    public interface INotifyWallControllerGUIOfChanges
    {
        void NotifyGUIOfChange(IWallControllerDevice device, UInt16? zoneNumber = null, Enum grid = null, UInt16? assignmentIndex = null);
    }
}
