/*
 * Names the application features that access can be granted for, each with a display label held in
 * a Description attribute. The first thirty-seven members get implicit values 0 through 36 in
 * declaration order. Every later member is an alias set equal to one of them, so several names
 * share a value and compare equal. Reading a label by reflection on the member field gives the
 * same text for an alias as for its target. Converting a number back to a name can return any of
 * the names that share it.
 */
using System.ComponentModel;

namespace PMAccessControl
{
    public enum PMAccessFunctions
    {
        /// <summary>
        /// All has value 0, so a default or zero-initialized PMAccessFunctions reads as All.
        /// </summary>
        [Description("All")]
        All,
        /// <summary>
        /// The Description text, not the identifier, is the label shown for this value.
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
        /// GroupArrayTapering (28) carries the same label as CalibrateArrays (19), so a label alone
        /// does not tell these two values apart; RMArrayControl below aliases 28.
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
        /// <summary>
        /// ArrayLevelAndShading is 36, the last implicit value. Inserting a member above it shifts
        /// every later value by one, while the aliases follow because they name their target.
        /// </summary>
        [Description("Array Level & Shading")]
        ArrayLevelAndShading,
        /// <summary>
        /// The names below are other spellings used by callers; each takes the value and label of
        /// the permission it is checked against, so IsPermissionAllowed finds it in the tree.
        /// </summary>
        [Description("New")]
        FileItemNew = New,
        [Description("Open File")]
        FileItemODF = OpenFile,
        [Description("Open for Control/Receive")]
        FileItemOSR = OpenControlReceive,
        [Description("Open for Control/Send")]
        FileItemOSS = OpenControlSend,
        [Description("Save File")]
        FileItemSave = SaveFile,
        [Description("Exit")]
        FileItemExit = Exit,
        [Description("Options")]
        ToolItemOptions = Options,
        [Description("Offline Modes")]
        ModeItemOfflineDesign = OfflineModes,
        /// <summary>
        /// OfflineModes (9) is shared by five names here, so ToString or Enum.GetName on 9 returns
        /// just one of them, and which one is not specified.
        /// </summary>
        [Description("Offline Modes")]
        ModeItemOFLFDesign = OfflineModes,
        [Description("Offline Modes")]
        ModeItemOFSSDesign = OfflineModes,
        [Description("Offline Modes")]
        ModeItemOFARDesign = OfflineModes,
        [Description("Add Array Templates")]
        AddRackTemplate = AddArrayTemplates,
        [Description("Add Speakers")]
        AddSpeaker = AddSpeakers,
        [Description("Add Amps and DSP")]
        AddAmplifier = AddAmplifiers,
        [Description("Set Speaker Presets")]
        SpeakerTunings = SetSpeakerTunings,
        [Description("Go Online")]
        OnlineSwitch = GoOnline,
        [Description("Go Online")]
        WorkflowOLGoOnline = GoOnline,
        [Description("Go Online")]
        ModeItemPreShow = GoOnline,
        [Description("Online Modes")]
        ModeItemOnlineControl = OnlineModes,
        [Description("Online Modes")]
        ModeItemOnlineDataEntry = OnlineModes,
        [Description("Online Modes")]
        ModeItemAdvancedEdit = OnlineModes,
        [Description("Online Modes")]
        ModeItemExitShowMode = OnlineModes,
        [Description("Select Input Sources")]
        EditInputSource = SelectInputSources,
        [Description("Tune System")]
        SpeakerTestTuning = TuneSystem,
        [Description("Run Show Modes")]
        RunShow = RunShowModes,
        [Description("Run Show Modes")]
        WorkflowOLRunMode = RunShowModes,
        [Description("Run Show Modes")]
        RMMenus = RunShowModes,
        [Description("Run Show Modes")]
        RMAdvanced = RunShowModes,
        [Description("Run Show Modes")]
        RMRouting = RunShowModes,
        [Description("Group EQ")]
        RMEQ = GroupEQ,
        [Description("Group EQ")]
        EQTuning = GroupEQ,
        [Description("Calibrate Arrays")]
        RMArrayControl = GroupArrayTapering,
        [Description("Array Level & Shading")]
        RMArrayLevel = ArrayLevelAndShading,
        [Description("Array Level & Shading")]
        CrossAmpGainControl = ArrayLevelAndShading,
        [Description("Mute Matrix")]
        RMMuting = MuteMatrix,
        [Description("Mute Matrix")]
        MutingAndSoloTab = MuteMatrix,
        [Description("Mute Matrix")]
        MutingAndSoloToggle = MuteMatrix,
        [Description("Mute Protection")]
        MuteProtectionToggle = MuteProtection,
        [Description("Mute Protection")]
        UnmuteAllForLaunch = MuteProtection,
        [Description("Delay")]
        GroupDelay = Delay,
        [Description("Test System Mode Meters")]
        MetersTab = TestSystemModeMeters,
        /// <summary>
        /// VIEW_DEVICE_CONTROLS takes ShowDeviceView's value, 23.
        /// </summary>
        [Description("Device View")]
        VIEW_DEVICE_CONTROLS = ShowDeviceView,
        [Description("Tools Ribbon Tab")]
        BandpassesModesTab = ToolsTab,
        [Description("Tools Ribbon Tab")]
        UpdateFirmware = ToolsTab,
        [Description("Device Access")]
        EditAccessPointProperty = DeviceAccess,
        [Description("Device Access")]
        MappingTuning = DeviceAccess,
        /// <summary>
        /// A member added after this line without an initializer would get DeviceAccess + 1 = 35,
        /// the same value as ArrayVolume, so new base permissions need to go above the alias block.
        /// </summary>
        [Description("Device Access")]
        SessionOpenPanelsLikeCurrent = DeviceAccess,
    }
}
