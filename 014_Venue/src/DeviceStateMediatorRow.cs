/*
 * One entry of the lookup table that DeviceStateMediator scans. The nullable conditions and node
 * predicates select a row, and the remaining fields supply what is displayed.
 */
using System;
using System.Collections.Generic;
using Foundation.Interfaces;

namespace Venue
{
    public class DeviceStateMediatorRow
    {
        /// <summary>
        /// Null means "any value"; a set value must equal the mediator's current flag.
        /// </summary>
        public Boolean? IsOfflineMode { get; set; }
        public Boolean? IsMatchedDevicesMode { get; set; }
        public Boolean? IsSyncDevicesMode { get; set; }
        public Boolean? IsRunVenueMode { get; set; }
        public Boolean? IsOnNetwork { get; set; }
        public Boolean? IsSynchronized { get; set; }
        public Boolean? WasSynchronized { get; set; }
        public Boolean? WasOnNetwork { get; set; }
        public Boolean? IsMatched { get; set; }
        public Boolean? IsShowingMatchedLEDs { get; set; }
        public Boolean? IsShowingUnmatchedLEDs { get; set; }
        public Boolean? IsConflict { get; set; }
        public Boolean? IsRouteAudioMode { get; set; }
        /// <summary>
        /// Every predicate must return true for the bound node; null skips this check.
        /// </summary>
        public List<NodeCheckDelegate> NodeCheck { get; set; }
        /// <summary>
        /// Output fields. DeviceStateLED may be overwritten by the mediator when read.
        /// </summary>
        public DeviceStateType DeviceState { get; set; }
        public String DeviceStateText { get; set; }
        public DeviceStateLEDType DeviceStateLED { get; set; }
        public DeviceStateEnabledType DeviceStateEnabled { get; set; }
        public System.Drawing.Color DeviceStateColor { get; set; }

    }
}
