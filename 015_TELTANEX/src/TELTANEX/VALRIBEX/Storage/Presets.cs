/*
 * Holds process-wide settable references to six preset and panel services through static
 * properties. Each one stays null until some code assigns it, and each later assignment replaces
 * it for every caller. For example, AddressSorter calls DevicePreset to parse addresses, so
 * DevicePreset must be set before any sort runs.
 */
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class Presets
    {
        private static IPanelPreset _panelPreset;
        private static IVenuePresetRecall _venuePresetRecall;
        private static IDevicePreset _devicePreset;
        private static IProvideCCPData _customPanelHelper;
        private static IProvideCCPData _roomPanelHelper;
        private static IMomentaryPreset _momentaryPreset;

        public static IPanelPreset PanelPreset
        {
            get { return Presets._panelPreset; }
            set { Presets._panelPreset = value; }
        }

        public static IVenuePresetRecall VenuePresetRecall
        {
            get { return Presets._venuePresetRecall; }
            set { Presets._venuePresetRecall = value; }
        }

        public static IDevicePreset DevicePreset
        {
            get { return Presets._devicePreset; }
            set { Presets._devicePreset = value; }
        }

        /// <summary>
        /// CustomPanels and RoomPanels share the IProvideCCPData type but keep separate fields, so
        /// each can be set without changing the other.
        /// </summary>
        public static IProvideCCPData CustomPanels
        {
            get { return Presets._customPanelHelper; }
            set { Presets._customPanelHelper = value; }
        }

        public static IProvideCCPData RoomPanels
        {
            get { return Presets._roomPanelHelper; }
            set { Presets._roomPanelHelper = value; }
        }

        public static IMomentaryPreset MomentaryPreset
        {
            get { return Presets._momentaryPreset; }
            set { Presets._momentaryPreset = value; }
        }

    }
}
