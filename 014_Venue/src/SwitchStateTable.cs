/*
 * Ordered lookup table from which NetworkSwitchStateMediator picks the switch's display state,
 * taking the first row whose set conditions fit its mode, network, matched and LED flags. Rows
 * cover matched devices mode, RunVenue mode and offline mode. No row names RouteAudio or sync
 * devices mode, so in online RouteAudio mode none fits and the mediator uses its default row with
 * state None.
 */
using Foundation.Interfaces;
using System.Drawing;

namespace Venue
{
    // state table used to resolve the device state for the switch
        public static class SwitchStateTable
        {
            /// <summary>
            /// Order decides the result, since the mediator stops at the first fit. For example, in
            /// RunVenue mode a switch that dropped off the network is unmatched with _wasOnNetwork
            /// true. It fails the matched devices rows on mode, the online RunVenue row on
            /// IsOnNetwork and the next row on WasOnNetwork. It lands on the row giving Conflict
            /// with text OFFLINE, FlashingWasOnline and DarkRed; after ClearFlashingState it lands
            /// on the plain OFFLINE row instead. In matched devices mode any offline switch stops
            /// at the second row, which sets no IsMatched or LED condition. The LED values listed
            /// here are replaced by the mediator's DeviceStateLED getter and written back into the
            /// matched row.
            /// </summary>
            public static readonly DeviceStateMediatorRow[] StateTable = new DeviceStateMediatorRow[]
            {

                 new DeviceStateMediatorRow()
                {
                    // This row applies only while on the network and unmatched. When off the
                    // network, it falls through to the rows below. Its enabled state is left at
                    // the type's default.
                    IsMatchedDevicesMode = true,
                    IsOnNetwork = true,
                    IsMatched = false,
                    DeviceState = DeviceStateType.UnMatched,
                    DeviceStateText ="UNMATCHED",
                    DeviceStateLED= DeviceStateLEDType.Off,
                    DeviceStateColor =Color.Transparent
                },

                 new DeviceStateMediatorRow()
                {
                    IsMatchedDevicesMode = true,
                    IsOnNetwork = false,
                    DeviceState = DeviceStateType.UnMatched,
                    DeviceStateText ="UNMATCHED",
                    DeviceStateLED= DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.Enabled
                },     
                                                                                                        

                  new DeviceStateMediatorRow()
                {
                    IsMatchedDevicesMode = true,
                    IsOnNetwork = false,
                    IsMatched = false,
                    IsShowingUnmatchedLEDs =  true,
                    DeviceState = DeviceStateType.UnMatched,
                    DeviceStateText ="UNMATCHED",
                    DeviceStateLED= DeviceStateLEDType.ShowUnMatched,
                    DeviceStateEnabled = DeviceStateEnabledType.Enabled
                },

                new DeviceStateMediatorRow()
                {
                    IsMatchedDevicesMode = true,
                    IsOnNetwork = false,
                    IsMatched = false,
                    IsShowingUnmatchedLEDs =  false,
                    WasOnNetwork = false,
                    DeviceState = DeviceStateType.UnMatched,
                    DeviceStateText ="UNMATCHED",
                    DeviceStateLED= DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.Enabled
                },                                                                                 
                    
                    
                new DeviceStateMediatorRow()
                {
                    IsMatchedDevicesMode = true,
                    IsMatched = true,
                    IsShowingMatchedLEDs = true,
                    DeviceState = DeviceStateType.Matched,
                    DeviceStateText ="MATCHED",
                    DeviceStateLED = DeviceStateLEDType.ShowMatched,
                    DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
                },

                new DeviceStateMediatorRow()
                {
                    IsMatchedDevicesMode = true,
                    IsMatched = true,
                    IsShowingMatchedLEDs = false,
                    DeviceState = DeviceStateType.Matched,
                    DeviceStateText ="MATCHED",
                    DeviceStateLED = DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
                },
                                                                                                                                  
                     
                    new DeviceStateMediatorRow()
                {
                    IsRunVenueMode = true,
                    IsOnNetwork = true,
                    IsMatched = true,
                    DeviceState = DeviceStateType.Matched,
                    DeviceStateText ="",
                    DeviceStateLED = DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.Enabled
                },

                    new DeviceStateMediatorRow()
                {
                    IsRunVenueMode = true,
                    IsMatched = false,
                    WasOnNetwork = false,
                    IsOnNetwork = false,
                    DeviceState = DeviceStateType.Offline,
                    DeviceStateText ="OFFLINE",
                    DeviceStateLED = DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.MatchedOnly
                },

                   new DeviceStateMediatorRow()
                {
                    IsRunVenueMode = true,
                    IsMatched = false,
                    WasOnNetwork = true,
                    IsOnNetwork = false,
                    DeviceState = DeviceStateType.Conflict,
                    DeviceStateText ="OFFLINE",
                    DeviceStateLED = DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.FlashingWasOnline,
                    DeviceStateColor = Color.DarkRed
                },

                    new DeviceStateMediatorRow()
                {
                    IsOfflineMode = true,
                    IsMatched = true,
                    DeviceState = DeviceStateType.Matched,
                    DeviceStateText ="",
                    DeviceStateLED = DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.Enabled
                },

                     new DeviceStateMediatorRow()
                {
                    IsOfflineMode = true,
                    IsMatched = false,
                    DeviceState = DeviceStateType.UnMatched,
                    DeviceStateText ="",
                    DeviceStateLED = DeviceStateLEDType.Off,
                    DeviceStateEnabled = DeviceStateEnabledType.Enabled 
                },                                                                                                                                                                                                                                            

            };
        }    
}
