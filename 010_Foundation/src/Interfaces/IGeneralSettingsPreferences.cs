using System.Collections.Generic;
using System.Drawing;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Auto-saved application-wide preferences covering the window, file handling, the quick access
    /// toolbar and reporting options.
    /// </summary>
    public interface IGeneralSettingsPreferences : IAutoSaveSettings
    {
        bool ConvertQtoBandwidth { get; set; }
        bool CompressedFileFormat { get; set; }
        Size WindowSize { get; set; }
        string DefaultStartDirectory { get; set; }
        bool WarnChangeResolution { get; set; }
        /// <summary>
        /// This getter-only flag and SupportHugePanels cannot be changed through this interface.
        /// </summary>
        bool EnableHiQExportParameterClipboards { get; }
        bool EnableSave { get; set; }
        List<string> QATItems { get; set; }
        // NOTE: The reason for the addition of QATItems for the Tour Manager and Tablet Optimized is so 
        // that the application can be launched in these modes without changes to the main view's QAT,
        List<string> TourMgrQATItems { get; set; }
        /// <summary>
        /// TabletModeQATItems is kept separate from QATItems so that tablet mode does not alter the
        /// main view's toolbar.
        /// </summary>
        List<string> TabletModeQATItems { get; set; }
        string LastOpenedVenueFile { get; set; }
        bool LoadVenueFileOnStartup { get; set; }
        bool ShowNavigatorWindow { get; set; }
        bool ShowChangeRackAddress { get; set; }
        bool DPDAGroundstacksUseColRowNumbering { get; set; }
        bool ApplyToAllDevices { get; set; }
        bool ShowHiQnetAppWarning { get; set; }
        bool SupportHugePanels { get; }
        bool DisplayAddressesInHex { get; set; }
        /// <summary>
        /// This octal display option sits alongside DisplayAddressesInHex; how the two combine is
        /// left to the implementation.
        /// </summary>
        bool DisplayObjectAddressInOctalForm { get; set; }
        bool ShowCrashReporterLegal { get; set; }
        /// <summary>
        /// Crash reporting consent is stored separately from whether the legal notice is shown.
        /// </summary>
        bool AllowCrashReporting { get; set; }
        bool AllowTelnet { get; set; }
        bool AllowDeviceExplorerVerbosity { get; set; }
        string DefaultMediaFolder { get; set; }
    }
}
