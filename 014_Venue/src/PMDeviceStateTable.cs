/*
 * Lists the rules that turn a device mediator's flags into a displayed state, text, enabled type
 * and colour. Each row holds optional conditions and the values to show. A condition left unset
 * matches any flag value, and NodeCheck predicates test the node's own device state.
 * PMDeviceStateMediator walks the array from the start and takes the first row whose conditions
 * all hold, so moving a row changes which rows can ever be chosen. When no row matches, the
 * mediator builds its own default row.
 */
using System;
using System.Collections.Generic;
using Foundation;
using System.Drawing;
using Foundation.Interfaces;

namespace Venue
{

    public static class PMDeviceStateTable
    {
        /// <summary>
        /// True only when every bit of state is set in the node's current device state, so for a
        /// combined value all of its flags must be present.
        /// </summary>
        static bool DeviceIsInState(INode device, enDeviceState state)
        {
            return (device.CurrentDeviceState & state) == state;
        }

        /// <summary>
        /// Order matters. Row 5 is tried before row 5.5, which has the same conditions except
        /// IsOfflineMode false, so 5.5 is chosen only when offline mode is true. The fault row
        /// comes before the warning row, so a node with both shows yellow. Both come before row 11,
        /// which has the same flags without NodeCheck and takes matched, synchronized nodes whose
        /// state flags are clear. Row 8 follows the NodeCheck rows, so a conflicting matched,
        /// synchronized node with a fault or warning shows the error row, not CONFLICT.
        /// </summary>
        public static readonly DeviceStateMediatorRow[] StateTable = new[]
        {
            //1
            new DeviceStateMediatorRow
            {
                // Example: outside every workflow mode, an unmatched device satisfies row 1
                // whatever its network, conflict or sync flags are, so rows 8 and later never see
                // it.
                IsOfflineMode = false,
                IsMatchedDevicesMode = false,
                IsSyncDevicesMode = false,

                IsMatched = false,

                DeviceState = DeviceStateType.Disabled,
                DeviceStateText = "OFFLINE",
                DeviceStateEnabled = DeviceStateEnabledType.Disabled
            },
            //2
            new DeviceStateMediatorRow
            {
                IsOfflineMode = false,
                IsMatchedDevicesMode = true,
                IsSyncDevicesMode = true,

                IsMatched = false,
                IsConflict = true,

                DeviceState = DeviceStateType.Disabled,
                DeviceStateText = "CONFLICT",
                DeviceStateEnabled = DeviceStateEnabledType.Disabled
            },
            //3
            new DeviceStateMediatorRow
            {
                IsOfflineMode = false,
                IsMatchedDevicesMode = true,
                IsSyncDevicesMode = true,

                IsMatched = false,
                IsConflict = false,

                DeviceState = DeviceStateType.Disabled,
                DeviceStateText = "OFFLINE",
                DeviceStateEnabled = DeviceStateEnabledType.Disabled
            },
            //4
            new DeviceStateMediatorRow
            {
                IsOfflineMode = false,
                IsMatchedDevicesMode = true,

                IsMatched = false,
                IsConflict = false,

                DeviceState = DeviceStateType.Disabled,
                DeviceStateText = "OFFLINE",
                DeviceStateEnabled = DeviceStateEnabledType.Disabled
            },
            //5
            new DeviceStateMediatorRow
            {
                IsOfflineMode = false,
                IsMatchedDevicesMode = true,
                IsSyncDevicesMode = true,

                IsMatched = true,
                IsSynchronized = false,

                DeviceState = DeviceStateType.Matching,
                DeviceStateText = "Matching..",
                DeviceStateEnabled = DeviceStateEnabledType.Disabled
            },
            //5.5
            new DeviceStateMediatorRow
            {
                IsMatchedDevicesMode = true,
                IsSyncDevicesMode = true,

                IsMatched = true,
                IsSynchronized = false,

                DeviceState = DeviceStateType.Synchronizing,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Enabled,
                DeviceStateEnabled = DeviceStateEnabledType.Disabled
            },
            //6
            new DeviceStateMediatorRow
            {
                IsMatchedDevicesMode = true,
                IsSyncDevicesMode = true,

                WasSynchronized = true,

                DeviceState = DeviceStateType.Previous_Sync,
                DeviceStateText = "OFFLINE",
                DeviceStateLED = DeviceStateLEDType.Enabled,
                DeviceStateEnabled = DeviceStateEnabledType.Disabled_Previous_Sync,
                DeviceStateColor = Color.DarkRed
            },
            //7s
            new DeviceStateMediatorRow
            {
                IsMatched = true,
                IsSynchronized = true,
                NodeCheck = new List<NodeCheckDelegate> { n => (DeviceIsInState(n, enDeviceState.ComponentFailureFlashing) || DeviceIsInState(n,enDeviceState.Fault )) },

                DeviceState = DeviceStateType.Error,
                DeviceStateText = string.Empty,
                DeviceStateColor = Color.Yellow
            },
            //7s
            new DeviceStateMediatorRow
            {
                IsMatched = true,
                IsSynchronized = true,
                NodeCheck = new List<NodeCheckDelegate> { n => DeviceIsInState(n,enDeviceState.Warning ) },

                DeviceState = DeviceStateType.Error,
                DeviceStateText = string.Empty,
                DeviceStateColor = Color.DarkRed
            },
            //8
            new DeviceStateMediatorRow
            {
                IsOfflineMode = false,
                IsConflict = true,

                DeviceState = DeviceStateType.Service_Conflict,
                DeviceStateText = "CONFLICT",
                DeviceStateEnabled = DeviceStateEnabledType.Sync
            },
            //9
            new DeviceStateMediatorRow
            {
                IsOfflineMode = true,
                IsMatched = true,

                DeviceState = DeviceStateType.Matching,
                DeviceStateText = String.Empty,
                DeviceStateEnabled = DeviceStateEnabledType.SyncNoToggle
            },
            //10
            new DeviceStateMediatorRow
            {
                IsOfflineMode = true,
                IsMatched = false,

                DeviceState = DeviceStateType.Previous_Sync,
                DeviceStateText = string.Empty,
                DeviceStateEnabled = DeviceStateEnabledType.SyncNoToggle
            },
            //11
            new DeviceStateMediatorRow
            {
                IsMatched = true,
                IsSynchronized = true,

                DeviceState = DeviceStateType.Error,
                DeviceStateText = string.Empty,
                DeviceStateEnabled = DeviceStateEnabledType.SyncNoToggle
            },
            //12 //Just for the "OPEN" mode
            new DeviceStateMediatorRow
            {
                IsMatched = true,
                IsMatchedDevicesMode = false,

                DeviceState = DeviceStateType.Error,
                DeviceStateText = string.Empty,
                DeviceStateEnabled = DeviceStateEnabledType.SyncNoToggle
            },
        };

    }
}
