/*
 * Defines an ordered lookup table that maps a device's situation to what the UI shows for it. Each
 * row pairs conditions with outputs. The conditions are the current workflow mode, the matched,
 * on-network, was-on-network, synchronized and LED-display flags, and optional NodeCheck
 * predicates over the node. The outputs are a DeviceStateType, display text, LED mode, enabled
 * mode and sometimes a color. Rows are grouped by mode (matched devices, sync devices, run venue,
 * route audio), followed by rows that name no mode: conflict, offline mode and synchronized. A
 * condition a row leaves unset keeps its null default, which the matcher shown for
 * SwitchStateTable treats as matching any value.
 */
using Foundation.Interfaces;
using System.Drawing;
using System.Collections.Generic;

namespace Venue
{
    /// <summary>
    /// Static holder for the device table and the flag test its predicates use. The table is a
    /// static readonly field, so it is built once when the class is first used and shared by every
    /// reader.
    /// </summary>
    public static class DeviceStateTable
    {
        /// <summary>
        /// Private helper for the NodeCheck lambdas below, so only code in this class can call it.
        /// The audio client error row calls it twice and ORs the results, so either of the two
        /// error flags is enough for that row.
        /// </summary>
        private static bool DeviceIsInState(INode device, Foundation.enDeviceState state)
        {
            // True only when every bit of state is also set in the device's value. For example,
            // with CurrentDeviceState holding bits 0b0101 and state 0b0100, the AND gives 0b0100,
            // which equals state, so the result is true. With state 0b0110 the AND still gives
            // 0b0100, so the result is false.
            return (device.CurrentDeviceState & state) == state;
        }
        /// <summary>
        /// Readonly fixes only the array reference: callers can still replace entries or change a
        /// row's properties, and any change is seen by every reader. The two matched-device rows in
        /// matched devices mode differ only in IsShowingMatchedLEDs, which chooses ShowMatched or
        /// Off. The route audio NodeCheck lambdas cast the node to IVenueDevice, so a node that
        /// does not implement it throws InvalidCastException when that predicate runs. The two BLU
        /// link rows differ only in IsOfflineMode and give the same outputs. The route audio row
        /// for all other devices sets only the mode.
        /// </summary>
        public static readonly DeviceStateMediatorRow[] StateTable = new[]
        { 
            // Matched Devices Mode
            // ------------------------------------------
            
             new DeviceStateMediatorRow
                {
                    // In matched devices mode an online unmatched device shows UNMATCHED with LEDs
                    // off; this row sets no DeviceStateEnabled, so that output keeps its default.
                    // The matched rows further down set no IsOnNetwork, so they apply whether or
                    // not the device is online. In sync devices mode an unmatched device still
                    // reports DeviceStateType.Matched with empty text. The RunVenue row for
                    // devices that were synchronized sets no IsMatched, so it covers matched and
                    // unmatched devices alike.
                    IsMatchedDevicesMode = true,
                    IsOnNetwork = true,
                    IsMatched = false,
                    DeviceState = DeviceStateType.UnMatched,
                    DeviceStateText ="UNMATCHED",
                    DeviceStateLED= DeviceStateLEDType.Off
                },            

            // Show unmatched LEDs for not connected devices in programming (debug) mode
             new DeviceStateMediatorRow
            {
                IsMatchedDevicesMode = true,
                IsOnNetwork = false,
                IsShowingUnmatchedLEDs =  true,
                DeviceState = DeviceStateType.UnMatched,
                DeviceStateText ="UNMATCHED",
                DeviceStateLED= DeviceStateLEDType.ShowUnMatched,
                DeviceStateEnabled = DeviceStateEnabledType.Enabled
            },

            // unmatched not showing LEDs for not connected devices not in debug mode
            new DeviceStateMediatorRow
            {
                IsMatchedDevicesMode = true,
                IsOnNetwork = false,
                IsShowingUnmatchedLEDs =  false,                
                DeviceState = DeviceStateType.UnMatched,
                DeviceStateText ="UNMATCHED",
                DeviceStateLED= DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.Enabled
            },

            // Show matched LEDs for matched devices
            new DeviceStateMediatorRow
            {
                IsMatchedDevicesMode = true,
                IsMatched = true,
                IsShowingMatchedLEDs = true,
                DeviceState = DeviceStateType.Matched,
                DeviceStateText ="MATCHED",
                DeviceStateLED = DeviceStateLEDType.ShowMatched,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },

            // Not showing match LEDs for matched devices not in debug mode
             new DeviceStateMediatorRow
            {
                IsMatchedDevicesMode = true,
                IsMatched = true,
                IsShowingMatchedLEDs = false,
                DeviceState = DeviceStateType.Matched,
                DeviceStateText ="MATCHED",
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },

            // Sync Devices Mode            
            // -------------------------------------

            // Not Matched
            new DeviceStateMediatorRow
            {
                IsSyncDevicesMode = true,
                IsMatched = false,
                DeviceState = DeviceStateType.Matched,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },

            // matched and not synced
            new DeviceStateMediatorRow
            {
                IsSyncDevicesMode = true,
                IsMatched = true,
                IsSynchronized = false,
                DeviceState = DeviceStateType.Matched,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },

                        
            // RunVenue Mode
            //-------------------------------------

            //matched online device, not synchronized, is connected
            new DeviceStateMediatorRow
            {
                IsRunVenueMode = true,
                IsOnNetwork = true,
                IsMatched = true,                               
                IsSynchronized = false,
                DeviceState = DeviceStateType.FlashOff,
                DeviceStateText = string.Empty,
                DeviceStateLED= DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },


            
            // unmatched device, never online and not synchronized (offline)
            new DeviceStateMediatorRow
            {
                IsRunVenueMode = true,
                IsMatched = false,
                WasOnNetwork = false,
                WasSynchronized = false,
                DeviceState = DeviceStateType.Offline,
                DeviceStateText = "OFFLINE",
                DeviceStateLED= DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },
                

            // matched device, was synced (now offline)
            new DeviceStateMediatorRow
            {
                IsRunVenueMode = true,
                WasSynchronized = true,
                DeviceState = DeviceStateType.Offline,
                DeviceStateText = "OFFLINE",
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.FlashingWasOnline,
                DeviceStateColor = Color.DarkRed
            },

            // matched device, was online and not synched
            new DeviceStateMediatorRow
            {
                IsRunVenueMode = true,
                WasOnNetwork = true,
                WasSynchronized = false,
                DeviceState = DeviceStateType.Offline,
                DeviceStateText = "OFFLINE",
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },  
            

            // running venue and device is synchronized and is in audio client error
            new DeviceStateMediatorRow
            {
                IsRunVenueMode = true,
                IsSynchronized = true,
                NodeCheck = new List<NodeCheckDelegate> { n => DeviceIsInState(n, Foundation.enDeviceState.AudioClientError) || DeviceIsInState(n, Foundation.enDeviceState.ctAudioClientError) },
                DeviceState = DeviceStateType.JobError,
                DeviceStateText = string.Empty,
                DeviceStateLED= DeviceStateLEDType.Off,
                DeviceStateColor =  Color.Yellow
            },

            // running venue and device is synchronized and is in device offline mode
            new DeviceStateMediatorRow
            {
                IsRunVenueMode = true,
                IsSynchronized = true,
                NodeCheck = new List<NodeCheckDelegate> { n => DeviceIsInState(n, Foundation.enDeviceState.leDeviceOffline) },
                DeviceState = DeviceStateType.JobError,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateColor = Color.DarkRed
            },

            // RouteAudio Mode
            // --------------------------------------
            
            // BLU link devices in offline mode
             new DeviceStateMediatorRow
            {
                IsRouteAudioMode = true,
                IsOfflineMode = true,
                NodeCheck = new List<NodeCheckDelegate>{ x => ((IVenueDevice)x).DimBluLinkDevice},
                DeviceState = DeviceStateType.FlashOff,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },

             // BLU link devices not in offline mode
             new DeviceStateMediatorRow
            {
                IsRouteAudioMode = true,
                IsOfflineMode = false,
                NodeCheck = new List<NodeCheckDelegate>{ x => ((IVenueDevice)x).DimBluLinkDevice},
                DeviceState = DeviceStateType.FlashOff,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
            },

            // all other devices
            new DeviceStateMediatorRow
            {
                IsRouteAudioMode = true,
                DeviceState = DeviceStateType.Matched,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.Enabled
            },


            // conflict
            new DeviceStateMediatorRow
            {
                IsConflict = true,
                DeviceState = DeviceStateType.Conflict,
                DeviceStateText = "CONFLICT",
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.Conflict
            },  


                        // matched device, in offline mode and matched
            new DeviceStateMediatorRow
            {
                IsOfflineMode = true,
                IsMatched = true,
                DeviceState = DeviceStateType.Matched,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.Enabled 
            },

            // device in offline mode and unmatched
            new DeviceStateMediatorRow
            {
                IsOfflineMode = true,
                IsMatched = false,
                DeviceState = DeviceStateType.UnMatched,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.Enabled                 
            },
            
            // for synchronized modes
            new DeviceStateMediatorRow
            {
                IsSynchronized = true,
                DeviceState = DeviceStateType.JobError,
                DeviceStateText = string.Empty,
                DeviceStateLED = DeviceStateLEDType.Off,
                DeviceStateEnabled = DeviceStateEnabledType.Enabled
            }            
        };
    }
}
