/*
 * Device tool actions numbered 0 to 12. The first nine carry a Description, and three of those
 * also carry an Icon attribute with two string arguments. The four refresh members carry no
 * attributes. Five trailing aliases reuse earlier values, and alias fields have no attributes of
 * their own.
 */
using System.ComponentModel;

namespace Foundation
{
    public enum PMDeviceTools
    {
        [Icon("PerformanceManager", "\\Resources\\LargeIcons\\Store To Presets.png")]
        [Description("Store device settings to preset")] PMStorePreset,
        [Description("Lock Front Panel")]
        [Icon("PerformanceManager", "\\Resources\\LargeIcons\\Lock Front Panel.png")]
        PMLockFrontPanels,
        [Icon("PerformanceManager", "\\Resources\\LargeIcons\\Unlock Front Panel.png")]
        [Description("Unlock Front Panel")]  PMUnlockFrontPanels,
        [Description("Normal")] PMNormal,
        [Description("Blackout")] PMBlackout,
        [Description("Screen Saver")] PMScreenSaver,
        [Description("Channel Labels")] PMChannelLabels,
        [Description("Enable")] PMSleepEnable,
        [Description("Disable")] PMSleepDisable,
        OutputConfigurationRefresh,
        RefreshNumberAndTypeOfAmplifiersBridgesAndDSPutput,
        OutputRefresh,
        SpeakerTuningRefresh,
        StoreToPreset = PMStorePreset,
        LockFrontPanels = PMLockFrontPanels,
        UnlockFrontPanels = PMUnlockFrontPanels,
        /// <summary>
        /// AmpWake shares PMSleepDisable's value 8 and AmpSleep shares PMSleepEnable's value 7, so
        /// waking maps to the "Disable" entry.
        /// </summary>
        AmpWake = PMSleepDisable,
        AmpSleep = PMSleepEnable,
    }
}
