using System.ComponentModel;

namespace PMAccessControl
{
    /// <summary>
    /// Named features that access can be granted for per role. The Description text is the readable
    /// label, and values have no explicit numbers, so inserting or reordering members renumbers
    /// every member after it.
    /// </summary>
    public enum PMAccessFunctions
    {
        [Description("All")]
        All,
        /// <summary>
        /// The member name is spelled Aplication while its label reads "Application". Code that
        /// looks it up by name must use this spelling.
        /// </summary>
        [Description("Application")]
        Aplication,
        [Description("New")]
        New,
        [Description("Open File")]
        OpenFile,
        [Description("Open for Control/Receive")]
        OpenControlReceive,
        [Description("Open for Control/Send")]
        OpenControlSend,
        [Description("Save File")]
        SaveFile,
        [Description("Exit")]
        Exit,
        [Description("Options")]
        Options,
        [Description("Offline Modes")]
        OfflineModes,
        [Description("Add Array Templates")]
        AddArrayTemplates,
        [Description("Add Speakers")]
        AddSpeakers,
        [Description("Add Amps and DSP")]
        AddAmplifiers,
        [Description("Set Speaker Presets")]
        SetSpeakerTunings,
        [Description("Go Online")]
        GoOnline,
        [Description("Online Modes")]
        OnlineModes,
        [Description("Edit Groups")]
        EditGroups,
        [Description("Select Input Sources")]
        SelectInputSources,
        [Description("Test System")]
        TestSystem,
        [Description("Calibrate Arrays")]
        CalibrateArrays,
        [Description("Tune System")]
        TuneSystem,
        [Description("Run Show Modes")]
        RunShowModes,
        [Description("Mode Functions")]
        SubModes,
        [Description("Device View")]
        ShowDeviceView,
        [Description("Amplify Selection")]
        AmplifySelection,
        [Description("Test System Mode Meters")]
        TestSystemModeMeters,
        [Description("Select Bandpass Multiple / Solo")]
        SelectBandpassMultipleSolo,
        [Description("Mute Protection")]
        MuteProtection,
        /// <summary>
        /// This label is the same as CalibrateArrays above it. A lookup from label back to member
        /// cannot tell the two apart, so resolve by member name.
        /// </summary>
        [Description("Calibrate Arrays")]
        GroupArrayTapering,
        [Description("Array Shading")]
        ArrayShading,
        [Description("Mute Matrix")]
        MuteMatrix,
        [Description("Delay")]
        Delay,
        [Description("Group EQ")]
        GroupEQ,
        [Description("Tools Ribbon Tab")]
        ToolsTab,
        [Description("Device Access")]
        DeviceAccess,
        [Description("Array Volume")]
        ArrayVolume,
        [Description("Array Level & Shading")]
        ArrayLevelAndShading,
    }
}
