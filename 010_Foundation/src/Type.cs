/*
 * Declares the shared enumerations, flag sets and one delegate used across the program: ribbon
 * groups and tabs, roles, room and venue layout choices, measurement settings and command and
 * error codes, state-variable flags, sample rates, sync requests and log categories. None of it
 * holds state or runs code; other code reads these as plain values. Many members carry a
 * Description attribute from System.ComponentModel, whose text can be read back by reflection.
 * Many enums also declare alias members that reuse an earlier value, so two names compare equal
 * and ToString may show either one. Members without an explicit value count on from the previous
 * member, so inserting one shifts every later unaliased value.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;

namespace Foundation
{
    /// <summary>
    /// Members take 0 to 4 in order, so an uninitialised field reads as Normal, not Default.
    /// </summary>
    public enum ResourceMeterState
    {
        Normal,
        Warning,
        Error,
        Progress,
        Default,
    }
    /// <summary>
    /// Numbered from 0 in declaration order, so OfflineWorkflow is 0, OnlineWorkflow 1 and Define
    /// 2. Description texts repeat: both workflow groups share one text, and LiveViewTools,
    /// WiringTools and PMTools share another. Several groups have an empty or single-space text, so
    /// looking up a member from its text cannot give a unique answer. Members with no attribute,
    /// such as Define or Tools, have no Description to read.
    /// </summary>
    public enum RibbonGroups
    {
        [Description("Workflow")]
        OfflineWorkflow,
        [Description("Workflow")]
        OnlineWorkflow,
        Define,
        [Description("Networking")]
        NetworkTools,
        Tools,
        View,
        Navigate,
        Events,
        [Description("Create")]
        ParameterConfigCreate,
        [Description("")]
        ParameterConfigValues,
        [Description("Preset")]
        ParameterConfigActions,
        [Description("Modes")]
        ThirdPartyModes,
        [Description("")]
        WallControllerModes,
        Modes,
        [Description("Clipboard")]
        WiringClipboard,
        [Description("Room Modeling")]
        RoomModeling,
        AVB,
        Match,
        [Description("User Access")]
        UserAccess,
        [Description("Device Access")]
        DeviceAccess,
        Users,
        [Description("BLU Link")]
        BLULink,
        [Description("")]
        RemoveAssociation,
        Monitoring,
        [Description(" ")]
        Control,
        [Description("Wireless Modes")]
        WirelessModes,
        [Description("Environment Scan Operations")]
        VELROVELFrequencyMode,
        [Description("Frequency Calculation")]
        OneClickSetup,
        [Description("Tools")]
        LiveViewTools,
        [Description("Channel Operations")]
        VELROVELLiveMode,
        [Description("Live RF Operations")]
        VELROVELTimeMode,
        ThirdPartyMessageTest,
        [Description("Frequency Calculation Wizard")]
        FrequencyCalculationWizard,
        [Description("")]
        VELROVELEmpty,
        [Description("Campus")]
        HierarchicalRooms,
        [Description("Room Combine")]
        RoomCombine,
        Controls,
        Clipboard,
        Editing,
        [Description("")]
        Locate,
        [Description("Panels")]
        ControlPanels,
        Transform,
        Show,
        [Description("Venue Presets")]
        VenueRecalls,
        Recall,
        Layout,
        Parameters,
        Format,
        [Description("")]
        Data,
        Wiring,
        Audio,
        Logic,
        [Description("Tools")]
        WiringTools,
        [Description("Muting")]
        Muting,
        [Description("Device Presets")]
        DevicePresets,
        [Description("Measurement Mode")]
        MeasurementMode,
        [Description("Parameter Presets")]
        SoundwebLondonPresets,
        [Description("Linking")]
        Linking,
        [Description("Operate")]
        Operate,
        [Description("Address")]
        Address,
        [Description("Group")]
        Group,
        [Description("")]
        BlankGroup,
        [Description("Utilities")]
        Utilities,
        [Description("")]
        Assignment,
        [Description(" ")]
        Exit,
        [Description("Status")]
        AcStatus,
        [Description("Users")]
        AcUsers,
        [Description("Offline Design")]
        PMOfflineDesign,
        [Description("")]
        PMGoOnline,
        [Description("Online Control")]
        PMOnlineControl,
        [Description("Run Show")]
        PMRunShow,
        [Description("Mode Functions")]
        PMModeFunctions,
        [Description("Mode Functions")]
        PMModeFunctionsInputs,
        [Description("Device View")]
        PMDeviceView,
        [Description("Monitor")]
        PMMonitor,
        [Description("Tools")]
        PMTools,
        [Description("Operate")]
        PMOperate,
        [Description("Readdress")]
        PMReaddress,
        [Description("Editing")]
        PMEditing,
        [Description("Layout")]
        PMLayout,
        [Description("Utilities")]
        PMUtilities,
        [Description("Measurement")]
        PMMeasurement,
        [Description("Connection Settings")]
        PMMeasurementConnectionSettings,
        [Description("")]
        PMMeasurementNone,
        NewLink,
        Window,
        Run,
        VenueDelete,
        Devices,
        /// <summary>
        /// The last three members are aliases and add no new numbers. MeasureChannels takes the
        /// value of PMMeasurementConnectionSettings, MuteProtection that of Muting, and
        /// PMRunShowMonitor that of PMRunShow, so each pair compares equal. Devices remains the
        /// highest value.
        /// </summary>
        MeasureChannels = PMMeasurementConnectionSettings,
        MuteProtection = Muting,
        PMRunShowMonitor = PMRunShow,
    }
    /// <summary>
    /// Each tab pairs a display text with ModeBindingTab arguments, and the order of attributes on
    /// a member does not matter to C#. Values run from OfflineDesign at 0 to Setup at 35. Some tabs
    /// share one Description text, such as the three tabs from SoundWebLondonAudioWiring to
    /// SoundWebLondonControlPorts, the two route-audio tabs, and ClosedAudioWiring with
    /// LexiconAutoEQ, so the text alone cannot tell them apart.
    /// </summary>
    public enum RibbonTabs
    {
        [Description("Offline Design")]
        [ModeBindingTab(MainWorkflow.Offline)]
        OfflineDesign,

        [Description("Full Screen")]
        [ModeBindingTab(FunctionalityModes.FullScreenOnly)]
        Fullscreen,

        [Description("Online Operate")]
        [ModeBindingTab(MainWorkflow.Online)]
        OnlineOperate,

        /// <summary>
        /// From DefineVenue through MatchDevices, ModeBindingTab takes two arguments, a venue
        /// display value and a workflow step, while the three tabs above pass one.
        /// </summary>
        [Description("Define Venue")]
        [ContextualTab]
        [ModeBindingTab(AuxiliaryDisplay.Venue , Offline.DefineVenue)]
        DefineVenue,

        [ContextualTab]
        [Description("Add Amps and DSP")]
        [ModeBindingTab(AuxiliaryDisplay.Venue , Offline.AddDevices)]
        AddDevices,

        [ContextualTab]
        [ModeBindingTab(AuxiliaryDisplay.Venue, Offline.AssociateAmplifiers)]
        [Description("Associate Amplifiers")]
        AssociateAmplifiers,

        [Description("Route Audio")]
        [ContextualTab]
        [ModeBindingTab(AuxiliaryDisplay.Venue, Offline.RouteAudio)]
        OfflineRouteAudio,

        [ContextualTab]
        [Description("Route Audio")]
        [ModeBindingTab(AuxiliaryDisplay.Venue, Online.RouteAudio)]
        OnlineRouteAudio,

        [ContextualTab]
        [ModeBindingTab(AuxiliaryDisplay.Venue, Online.RunVenue)]
        [Description("Run Venue")]
        OnlineRunVenue,

        [ModeBindingTab(AuxiliaryDisplay.Venue, Offline.ConfigurationMonitor)]
        [Description("Configure Monitoring")]
        [ContextualTab]
        ConfigureMonitoring,

        [ContextualTab]
        [ModeBindingTab(AuxiliaryDisplay.Venue, Online.MatchDevices)]
        [Description("Match Devices")]
        MatchDevices,

        /// <summary>
        /// These three tabs share one Description text and differ only in the value passed to
        /// ModeBindingTab.
        /// </summary>
        [Description("Soundweb London")]
        [ModeBindingTab(ConfigureAudio.Wiring)]
        [ContextualTab]
        SoundWebLondonAudioWiring,

        [Description("Soundweb London")]
        [ModeBindingTab(SoundwebLondon.ConfigureLogic)]
        [ContextualTab]
        SoundWebLondonLogic,

        [Description("Soundweb London")]
        [ModeBindingTab(SoundwebLondon.ConfigureControlPorts)]
        [ContextualTab]
        SoundWebLondonControlPorts,

        [ModeBindingTab(CrownModes.ConfigureControlPorts)]
        [Description("Crown")]
        [ContextualTab]
        CrownControlPorts,

        [Description("Parameter Presets")]
        [ModeBindingTab(AuxiliaryDisplay.PresetConfiguration)]
        [ContextualTab]
        ParameterPresets,

        [Description("Matrix Mixer")]
        [ContextualTab]
        [ModeBindingTab(ConfigureAudio.MatrixMixer)]
        MatrixMixer,

        [Description("Matrix Router")]
        [ContextualTab]
        [ModeBindingTab(ConfigureAudio.MatrixRouter)]
        MatrixRouter,

        [ContextualTab]
        [ModeBindingTab(ConfigureAudio.MediaEngine)]
        [Description("Media Engine")]

        MediaEngine,

        [ModeBindingTab(DeviceModes.ThirdPartyController)]
        [Description("Third-party Controller")]
        [ContextualTab]
        ThirdPartyController,

        [ModeBindingTab(DeviceModes.WallController)]
        [ContextualTab]
        [Description("Wall Controller")]
        WallController,

        [ModeBindingTab(AuxiliaryDisplay.CustomPanelDesigner)]
        [Description("Custom Panel Designer")]
        [ContextualTab]
        CustomPanelDesigner,

        /// <summary>
        /// Device has ContextualTab but no ModeBindingTab, unlike its neighbours.
        /// </summary>
        [Description("Device")]
        [ContextualTab]
        Device,

        /// <summary>
        /// DebugTools is the only member with DebugVisibleTab, and it has no ModeBindingTab.
        /// </summary>
        [ContextualTab]
        [DebugVisibleTab]
        [Description("Debug Tools")]
        DebugTools,

        [ContextualTab]
        [ModeBindingTab(AuxiliaryDisplay.AccessControl)]
        [Description("Access Control")]
        AccessControl,

        [ContextualTab]
        [ModeBindingTab(DeviceModes.VELROVEL)]
        [Description("VELROVEL Wireless")]
        Wireless,
        [ModeBindingTab(LexiconModes.Wiring)]
        [Description("Lexicon Transcend")]
        [ContextualTab]
        ClosedAudioWiring,

        [ContextualTab]
        [ModeBindingTab(LexiconModes.AutoEQ)]
        [Description("Lexicon Transcend")]
        LexiconAutoEQ,

        /// <summary>
        /// PMMode and PMTools bind to the same PMMainWorkflow value. Like PMRunShow and
        /// PMMeasurementShow, neither carries ContextualTab.
        /// </summary>
        [ModeBindingTab(PMMainWorkflow.PMPreShow)]
        [Description("Mode")]
        PMMode,

        [ModeBindingTab(PMMainWorkflow.PMPreShow)]
        [Description("Tools")]
        PMTools,

        [ModeBindingTab(PMMainWorkflow.PMRunShow)]
        [Description("Run Show")]
        PMRunShow,

        [Description("Mesurement")]
        [ModeBindingTab(PMMainWorkflow.PMMeasurementShow)]
        PMMeasurementShow,
        /// <summary>
        /// Design, OnlineControl, Production and Setup carry no attributes and take the values 32
        /// to 35.
        /// </summary>
        Design,
        OnlineControl,
        Production,
        Setup,
        /// <summary>
        /// MeasurementSetup and Measurement both equal PMMeasurementShow (31), and RunShow equals
        /// PMRunShow (30). Welcome, PMHome and Venue all equal PMTools (29), so any two of these
        /// names compare equal.
        /// </summary>
        MeasurementSetup = PMMeasurementShow,
        RunShow = PMRunShow,
        Measurement = PMMeasurementShow,
        Welcome = PMTools,
        PMHome = PMTools,
        Venue = PMTools,
    }
    public enum RingType
    {
        Silent,
        Classic
    }
    /// <summary>
    /// Each numbered role is a single bit in one byte: Role1 (alias RoleA) is 0x08, down to Role4
    /// (RoleD) at 0x01. RoleAdmin is 0xFF with every bit set, and RoleInvalid is 0x00 with none.
    /// The type has no Flags attribute, but the values can still be masked: RoleAdmin &amp; Role3
    /// is 0x02, which is non-zero, while RoleInvalid &amp; any role is 0. Role1 | Role2 gives 0x0C,
    /// which has no name, so ToString prints 12.
    /// </summary>
    public enum RoleIndex : byte
    {
        RoleInvalid = 0x00,
        RoleAdmin = 0xFF,
        Role1 = 0x08,
        Role2 = 0x04,
        Role3 = 0x02,
        Role4 = 0x01,
        Invalid = RoleInvalid,
        RoleD = Role4,
        RoleC = Role3,
        RoleB = Role2,
        RoleA = Role1,
    }
    /// <summary>
    /// Each value equals the number in the member name, so casting to int gives 72, 128 or 256
    /// directly. 0, the default, has no member.
    /// </summary>
    public enum RoomButtonSize
    {
        [Description("Small")]
        Icon72x72 = 72,
        [Description("Medium")]
        Icon128x128 = 128,
        [Description("Large")]
        Icon256x256 = 256,
    }
    /// <summary>
    /// Numbered from Room at 0 to DesignableRoom at 3, so Room is the default.
    /// </summary>
    public enum RoomContainerType
    {
        Room,
        Floor,
        Building,
        DesignableRoom,
    }

    /// <summary>
    /// The seven capitalised shape names take 0 to 6, and MainBlock, User and Regular follow at 7
    /// to 9.
    /// </summary>
    public enum RoomTypes
    {
        SQUARE,
        S_SHAPE,
        Z_SHAPE,
        L_SHAPE,
        L_BACKWARD_SHAPE,
        T_SHAPE,
        PIE_SHAPE,
        MainBlock,
        User,
        Regular,
    }

    /// <summary>
    /// Each of these root enums has Root as its only value 0, except RootMainWorkflow, which adds
    /// EditVenueSetup at 1.
    /// </summary>
    public enum RootAuxiliaryDisplay
    {
        Root,
    }
    public enum RootFunctionalityModes
    {
        Root,
    }
    public enum RootMainWorkflow
    {
        Root,
        EditVenueSetup,
    }
    public enum RouteAudio
    {
        RouteAvb,
        RouteBluA,
    }
    /// <summary>
    /// Five modes numbered from 0, with Monitor as the default.
    /// </summary>
    public enum RunVenueModes
    {
        Monitor,
        RoomCombine,
        Setup,
        Play,
        RunVenue,
    }
    /// <summary>
    /// Values run from 0 to 17 in declaration order: sapiAvgNone is 0, the four FIFO members are 1
    /// to 4, sapiAvgVar1 to sapiAvgVar10 are 5 to 14, then Fast is 15, Slow 16 and Inf 17. The
    /// Description gives display text, such as 4 for sapiAvgFIFO4.
    /// </summary>
    public enum SAPI_AVERAGE
    {
        [Description("None")]
        sapiAvgNone,
        [Description("2")]
        sapiAvgFIFO2,
        [Description("4")]
        sapiAvgFIFO4,
        [Description("8")]
        sapiAvgFIFO8,
        [Description("16")]
        sapiAvgFIFO16,
        [Description("1 second")]
        sapiAvgVar1,
        [Description("2 second")]
        sapiAvgVar2,
        [Description("3 second")]
        sapiAvgVar3,
        [Description("4 second")]
        sapiAvgVar4,
        [Description("5 second")]
        sapiAvgVar5,
        [Description("6 second")]
        sapiAvgVar6,
        [Description("7 second")]
        sapiAvgVar7,
        [Description("8 second")]
        sapiAvgVar8,
        [Description("9 second")]
        sapiAvgVar9,
        [Description("10 second")]
        sapiAvgVar10,
        [Description("Fast")]
        sapiAvgFast,
        [Description("Slow")]
        sapiAvgSlow,
        [Description("Inf")]
        sapiAvgInf,
        /// <summary>
        /// Each alias takes exactly the value of the member it names, in order. For example, TEN is
        /// sapiAvgFIFO4 (2), PEAK_5 is sapiAvgVar3 (7), and INFINITE is sapiAvgFast (15), not
        /// sapiAvgInf (17).
        /// </summary>
        NONE = sapiAvgNone,
        FIVE = sapiAvgFIFO2,
        TEN = sapiAvgFIFO4,
        TWENTY = sapiAvgFIFO8,
        FIFTY = sapiAvgFIFO16,
        HUNDRED = sapiAvgVar1,
        FIVE_HUNDRED = sapiAvgVar2,
        PEAK_5 = sapiAvgVar3,
        PEAK_10 = sapiAvgVar4,
        PEAK_20 = sapiAvgVar5,
        PEAK_50 = sapiAvgVar6,
        PEAK_100 = sapiAvgVar7,
        PEAK_500 = sapiAvgVar8,
        ROLL_5 = sapiAvgVar9,
        ROLL_10 = sapiAvgVar10,
        INFINITE = sapiAvgFast,
        HUNDRED_24 = sapiAvgSlow,
        FIVE_HUNDRED_24 = sapiAvgInf,
    }
    /// <summary>
    /// Numbering starts at 1, so 0, the default, has no member and ToString prints it as 0.
    /// </summary>
    public enum SAPI_AVGFORM
    {
        sapiAvgFormDB = 1,
        sapiAvgFormPower = 2,
        sapiAvgFormPolar = 3,
        sapiAvgFormComplex = 4
    }
    /// <summary>
    /// sapiBandNone to sapiBand48th are 0 to 6, the same numbers as sapiResolutionNB to
    /// sapiResolution48th and sapiSmoothNone to sapiSmooth48th, so the three types line up through
    /// an int cast. The capitalised members after them are not aliases and continue the count, from
    /// THIRD at 7 to STAPI_BAND_48TH_OCT at 19. So STAPI_BAND_OCTAVE (14) does not equal
    /// sapiBandOct (1).
    /// </summary>
    public enum SAPI_BAND
    {
        [Description("None")]
        sapiBandNone,
        [Description("Oct")]
        sapiBandOct,
        [Description("1/3")]
        sapiBand3rd,
        [Description("1/6")]
        sapiBand6th,
        [Description("1/12")]
        sapiBand12th,
        [Description("1/24")]
        sapiBand24th,
        [Description("1/48")]
        sapiBand48th,
        THIRD,
        HALF,
        FULL,
        THIRD_LIBRARY,
        WELLNESS_LIBRARY,
        CUSTOM_LIBRARY,
        OneOverFraction,
        STAPI_BAND_OCTAVE,
        STAPI_BAND_THIRD_OCT,
        STAPI_BAND_SIXTH_OCT,
        STAPI_BAND_12TH_OCT,
        STAPI_BAND_24TH_OCT,
        STAPI_BAND_48TH_OCT,
    }
    /// <summary>
    /// Codes are grouped by hundreds: 0 to 2 first, then the group commands in the 100s,
    /// measurement in the 200s, averaging in the 300s, delay in the 400s, generator in the 500s and
    /// trace capture at 600. Numbers in the gaps, such as 104 to 119, have no member, so casting
    /// one gives an unnamed value.
    /// </summary>
    public enum SAPI_CMDS
    {
        sapiCmdEcho                 = 0,
        sapiCmdGetAPIVersions       = 1,
        sapiCmdGetSmaartVersion     = 2,
        
        sapiCmdGroupGetNames        = 100,
        sapiCmdGroupGetStatus       = 101,
        sapiCmdGroupSetCurrent      = 102,
        sapiCmdGroupGetCurrent      = 103,
        sapiCmdGroupStopAll         = 120,
        sapiCmdGroupStartAll        = 121,
        sapiCmdGroupTrackAllOn      = 122,
        sapiCmdGroupTrackAllOff     = 123,
        
        sapiCmdMeasStop             = 200,
        sapiCmdMeasStart            = 201,
        sapiCmdMeasGetStatus        = 202,
        sapiCmdMeasGetData          = 203,
        
        sapiCmdAvgSet               = 300,
        sapiCmdAvgReset             = 301,
        
        sapiCmdDelaySet             = 400,
        sapiCmdDelayFind            = 401,
        sapiCmdDelayTrack           = 402,
        
        sapiCmdGeneratorStop        = 500,
        sapiCmdGeneratorStart       = 501,
        sapiCmdGeneratorSetLevel    = 502,
        sapiCmdGeneratorGetStatus   = 503,
        sapiCmdTraceCapture         = 600,

        /// <summary>
        /// The names below reuse existing codes and add none. For example, MeasStart is 201 and
        /// GeneratorSetLevel is 502.
        /// </summary>
        EchoService = sapiCmdEcho,
        GetGroupNames = sapiCmdGroupGetNames,
        GetGroupStatus = sapiCmdGroupGetStatus,
        GetCurrentGroup = sapiCmdGroupGetCurrent,
        MeasStop = sapiCmdMeasStop,
        MeasStart = sapiCmdMeasStart,
        MeasGetStatus = sapiCmdMeasGetStatus,
        MeasGetData = sapiCmdMeasGetData,
        MeasSetAverage = sapiCmdAvgSet,
        MeasSetDelay = sapiCmdDelaySet,
        MeasFindDelay = sapiCmdDelayFind,
        GeneratorStop = sapiCmdGeneratorStop,
        GeneratorStart = sapiCmdGeneratorStart,
        GeneratorSetLevel = sapiCmdGeneratorSetLevel,
        GeneratorGetStatus = sapiCmdGeneratorGetStatus
    }
    /// <summary>
    /// Each base value is a distinct power of two (1, 2, 4, 8, 16, 32, 64), so values can be OR-ed
    /// into a mask even without Flags: sapiDataFreq | sapiDataMag | sapiDataCoh is 11. Several
    /// aliases share a bit. FrequencyArray and XValue are both 1, Independent equals sapiDataMag
    /// (2), and Dependent equals sapiDataPhase (4), so testing a mask for Independent is the same
    /// test as for sapiDataMag.
    /// </summary>
    public enum SAPI_DATA_TYPE
    {
        sapiDataFreq  = 1,
        sapiDataMag   = 2,
        sapiDataPhase = 4,
        sapiDataCoh   = 8,
        FrequencyArray = sapiDataFreq,
        XValue = sapiDataFreq,
        XferMagnitude = sapiDataMag,
        XferPhase = sapiDataPhase,
        XferCoherence = sapiDataCoh,
        Coherence = sapiDataCoh,
        RealTimeIlogarithmic = 16,
        RealTimeLinear = 32,
        MeasurementError = 64,
        Independent = sapiDataMag,
        Dependent = sapiDataPhase,
    }
    /// <summary>
    /// No_Error is 0, which is also the default, and SAPI_ERROR_NO_ERROR is another name for it.
    /// The other codes run contiguously from 100 to 105, with Internal_Error set apart at 1.
    /// </summary>
    public enum SAPI_ERROR
    {
        No_Error                    = 0,
        Internal_Error              = 1,
        
        Malformed_Request           = 100,
        Unsupported_API_Version     = 101,
        Invalid_Command             = 102,
        Invalid_Missing_Parameters  = 103,
        
        Failed_To_Start_Measurement = 104,
        
        Measurement_Not_Running     = 105,
        SAPI_ERROR_NO_ERROR = No_Error,
    }
    /// <summary>
    /// Apart from sapiFFTMTW at 1, each value equals the size in its name, a power of two from 128
    /// (2^7) to 524288 (2^19). The Description shortens it in units of 1024, so sapiFFT16k is 16384
    /// = 16 × 1024. 0 has no member.
    /// </summary>
    public enum SAPI_FFT
    {
        [Description("MTW")]
        sapiFFTMTW = 1,
        [Description("128")]
        sapiFFT128 = 128,
        [Description("256")]
        sapiFFT256 = 256,
        [Description("512")]
        sapiFFT512 = 512,
        [Description("1k")]
        sapiFFT1k = 1024,
        [Description("2k")]
        sapiFFT2k = 2048,
        [Description("4k")]
        sapiFFT4k = 4096,
        [Description("8k")]
        sapiFFT8k = 8192,
        [Description("16k")]
        sapiFFT16k = 16384,
        [Description("32k")]
        sapiFFT32k = 32768,
        [Description("64k")]
        sapiFFT64k = 65536,
        [Description("128k")]
        sapiFFT128k = 131072,
        [Description("256k")]
        sapiFFT256k = 262144,
        [Description("512k")]
        sapiFFT512k = 524288
    }
    /// <summary>
    /// sapiGroupSpec is 0 and sapiGroupXfer is 1. MEASUREMENT and E_LIVE_SPEC continue at 2 and 3,
    /// and every later name is an alias of one of the first two, so XFER_FUNCTION, XFer and Xfer
    /// all equal 1. XFer and Xfer differ only in case, so a case-insensitive Enum.Parse of either
    /// text gives 1.
    /// </summary>
    public enum SAPI_GROUP_TYPE
    {
        [Description("Spectrum")]
        sapiGroupSpec,
        [Description("Transfer")]
        sapiGroupXfer,
        MEASUREMENT,
        E_LIVE_SPEC,
        XFER_FUNCTION = sapiGroupXfer,
        XFer = sapiGroupXfer,
        Xfer = sapiGroupXfer,
        SPEC_ANALYSIS = sapiGroupSpec,
        Spec = sapiGroupSpec,
    }
    /// <summary>
    /// Explicit values leave gaps: 1, 3, 4 and 12, then 13 to 19. In binary, each averaged member
    /// includes the bit of its plain partner, since 3 = 1 | 2 and 12 = 4 | 8. E_LIVE_SPEC here is
    /// 14, which does not relate to SAPI_GROUP_TYPE.E_LIVE_SPEC at 3.
    /// </summary>
    public enum SAPI_MEAS_TYPE
    {
        sapiMeasSpec        = 1,
        sapiMeasSpecAvg     = 3,
        sapiMeasXfer        = 4,
        sapiMeasXferAvg     = 12,
        DUET = 13,
        E_LIVE_SPEC = 14,
        E_LIVE_XFER = 15,
        E_AVG_SPEC = 16,
        E_AVG_XFER = 17,
        NULL = 18,
        FFT = 19,
    }
    /// <summary>
    /// Values run from sapiResolutionNB at 0 to sapiResolution48th at 6, in the same order as the
    /// first seven members of SAPI_BAND and SAPI_SMOOTH.
    /// </summary>
    public enum SAPI_Resolution
    {
       sapiResolutionNB     = 0,
       sapiResolutionOct    = 1,
       sapiResolution3rd    = 2,
       sapiResolution6th    = 3,
       sapiResolution12th   = 4,
       sapiResolution24th   = 5,
       sapiResolution48th   = 6,
    }
    /// <summary>
    /// sapiSmoothNone to sapiSmooth48th are 0 to 6, and TWO_BY_ONE and FIVE_BY_ONE add 7 and 8. The
    /// remaining names are aliases of the first group: ONE_THIRD and oneDivThird both equal
    /// sapiSmooth3rd (2), and ONE_BY_ONE equals sapiSmoothOct (1).
    /// </summary>
    public enum SAPI_SMOOTH
    {
        [Description("None")]
        sapiSmoothNone,
        [Description("Octave")]
        sapiSmoothOct,
        [Description("3rd Octave")]
        sapiSmooth3rd,
        [Description("6th Octave")]
        sapiSmooth6th,
        [Description("12th Octave")]
        sapiSmooth12th,
        [Description("24th Octave")]
        sapiSmooth24th,
        [Description("48th Octave")]
        sapiSmooth48th,
        TWO_BY_ONE,
        FIVE_BY_ONE,
        NONE = sapiSmoothNone,
        ONE_TWELFTH = sapiSmooth12th,
        ONE_SIXTH = sapiSmooth6th,
        ONE_THIRD = sapiSmooth3rd,
        ONE_BY_ONE = sapiSmoothOct,
        oneDivThird = sapiSmooth3rd,
    }
    /// <summary>
    /// Auto is 0 and therefore the value of an unset field.
    /// </summary>
    public enum SIPTransport
    {
        Auto,
        TCP,
        TLS
    }
    /// <summary>
    /// Values rise from Disabled at 0 to Required at 3, so a comparison such as &gt;= Preferred
    /// selects Preferred and Required.
    /// </summary>
    public enum SRTPPreference
    {
        Disabled,
        Allowed,
        Preferred,
        Required
    }
    /// <summary>
    /// Flags in a 16-bit field. The named bits run from 0x0001 to 0x0100, leaving 0x0200 to 0x8000
    /// unused. A variable marked both Sensor and ReadOnly holds 0x0022, and HasFlag(ReadOnly) tests
    /// only the 0x0020 bit.
    /// </summary>
    [Flags]
    public enum SVFLAGS : ushort
    {
        None                = 0x0000,   //No Flags Set
        DeveloperOnly       = 0x0001,   //State Variable is exposed to Developers only and not available for Soundweb Users
        Sensor              = 0x0002,   //State Variable is sensor type
        ProtectedTuning     = 0x0004,   //State Variable is used for a loudspeaker protection purpose
        Modified            = 0x0008,   //State Variable is created by the user
        EventType           = 0x0010,   //State Variable is event type
        ReadOnly            = 0x0020,    //State Variable is read only (cannot be written)
        /// <summary>
        /// These three continue the bit sequence after ReadOnly at 0x40, 0x80 and 0x100.
        /// </summary>
        svNoReadAccess = 0x40,
        svNotifyOnly = 0x80,
        MANUALLY_SET = 0x100,
    }
    /// <summary>
    /// All sixteen bits of the ushort are named, from 0x0001 up to 0x8000, so no further distinct
    /// flag fits in this type. The aliases at the end reuse bits: LinkingEnabled is Linkable,
    /// SNAPSHOT is SoundwebPresetCompatible, and SNAPSHOT_NOT_ALLOWED is Hidden. Setting
    /// SNAPSHOT_NOT_ALLOWED and testing for Hidden therefore touch the same 0x0010 bit, and
    /// Linkable | Hidden is 0x0011.
    /// </summary>
    [Flags]
    public enum SVFLAGS2 : ushort
    {
        None                                            = 0x0000,   //No Flags Set
        Linkable                                        = 0x0001,   //State Variable can be linked
        SoundwebExternalControl                         = 0x0002,   //State Variable to be linked to appear in Soundweb as exernal control (enterprise)
        SoundwebPresetCompatible                        = 0x0004,   //State Variable to be linked to the preset. In LSC soft device Designer this should be linked to the Snapshot (Notification) Module
        InParameterSync                                 = 0x0008,   //State Variable that is in a Parameter Sync for Crown CTS amplifiers only. This has been deprecated in favour of a master omitted parameter sync. It is still here incase if needed.
        Hidden                                          = 0x0010,   //State Variable to be hidden in preset tables
        AllowSensorLink                                 = 0x0020,   //State Variable type is a sensor and can be linked to another on the cinfig bus
        CrownControlPort                                = 0x0040,   //State Variable is a control port for a Crown device. Only replicated in the soft device when its connected to a Crown Device. Can be linked with in software.
        ProcessEachChange                               = 0x0080,
        Function                                        = 0x0100,   //State Variable is a function type state variable only used in conjunction with Variable Logic Simulation
        AffectsSignalNaming                             = 0x0200,
        Internal                                        = 0x0400,
        DisallowValueCopy                               = 0x0800,
        AllowSoundwebLondonControlPortLEDAssign         = 0x1000,
        MediaEngineInternal                             = 0x2000,
        HQClear = 0x4000,
        SEND_ONLY = 0x8000,
        LinkingEnabled = Linkable,
        NONE = None,
        SNAPSHOT_NOT_ALLOWED = Hidden,
        SNAPSHOT = SoundwebPresetCompatible,
    }
    /// <summary>
    /// A plain list numbered 0 to 7, with HUB as the default.
    /// </summary>
    public enum SVType
    {
        HUB,
        DSR700,
        SR4000,
        SR4500,
        SST4,
        SST4500,
        CROWN_SELECTION_BUTTON,
        CROWN_RECALL_PRESET_BUTTON,
    }

    /// <summary>
    /// Each supported rate uses its kHz figure as its value, 48 or 96, so casting to int gives the
    /// number in the Description. 0 is SampleRate_Not_Supported, which is also what an
    /// uninitialised field holds. NONE, SR_48 and SR_96 are aliases.
    /// </summary>
    public enum SampleRate
    {
        SampleRate_Not_Supported = 0,
        [Description("48 kHz")]
        SampleRate_48 = 48,
        [Description("96 kHz")]
        SampleRate_96 = 96,
        NONE = SampleRate_Not_Supported,
        SR_48 = SampleRate_48,
        SR_96 = SampleRate_96,
    }
    /// <summary>
    /// SR_95904 is another name for Pulldown (1), not a separate member, and NONE equals None (0).
    /// </summary>
    public enum SampleRatePulldown
    {
        None,
        Pulldown,
        NONE = None,
        SR_95904 = Pulldown,
    }
    public enum ScreenMode
    {
        Home,
        Live,
        Frequency,
        Time,
        Base,
        FCalcWizard,
        HubSlot,
        Control,
    }
    /// <summary>
    /// Uses the same numbers as the matching SampleRate members, so a cast through int moves
    /// between the two types. Unlike SampleRate, it has no member for 0, so the default value has
    /// no name and ToString prints 0.
    /// </summary>
    public enum SelectableSampleRate
    {
        [Description("48 kHz")]
        SampleRate_48 = 48,
        [Description("96 kHz")]
        SampleRate_96 = 96,
        SR_96 = SampleRate_96,
        SR_48 = SampleRate_48,
    }
    /// <summary>
    /// Unknown is 0, so an unset field is neither Yes nor No.
    /// </summary>
    public enum SetDirtyFlag
    {
        Unknown,
        Yes,
        No
    }
    /// <summary>
    /// Ten distinct settings numbered 0 to 9. The five names after SelfHealing are aliases of
    /// earlier ones: GeneralSettings equals General (0), and LogMessaging equals EventLogMessaging
    /// (8).
    /// </summary>
    public enum SettingsType
    {
        General,
        Window,
        CustomPanelDesign,
        Network,
        NetworkConnectivity,
        SaveToNetwork,
        ProxiesStaticRoutes,
        EventLog,
        EventLogMessaging,
        SelfHealing,
        Log = EventLog,
        LogMessaging = EventLogMessaging,
        GeneralSettings = General,
        WindowSettings = Window,
        NetworkSettings = Network,
    }
    /// <summary>
    /// The four values share one list, so a value holds exactly one of Simulating, NotSimulating,
    /// Online and Offline, never a simulate and online pair.
    /// </summary>
    public enum Simulate
    {
        Simulating,
        NotSimulating,
        Online,
        Offline,
    }

    public enum SimulateRoot
    {
        Root,
    }
    /// <summary>
    /// None comes last at 4, so the default value 0 is ConfigureAudio, not None.
    /// </summary>
    public enum SoundwebLondon
    {
        ConfigureAudio,
        ConfigureLogic,
        ConfigureControlPorts,
        KioskOrVenueRemote,
        None,
    }
    /// <summary>
    /// None is 0, and Invalid and Undefined are further names for it, so a default value equals all
    /// three. GroundstackSideBySide and GroundStackSideBySide differ only in case and share one
    /// value, as do Groundstack and GroundStack. Only six kinds, Array to Monitors, carry a
    /// Description.
    /// </summary>
    public enum SpeakerContainers
    {
        None,
        [Description("Suspended Array")]
        Array,
        [Description("Ground Stack")]
        Groundstack,
        [Description("Ground Stack On-End")]
        GroundstackOnEnd,
        [Description("Ground Stack Side-by-Side")]
        GroundStackSideBySide,
        [Description("Fill")]
        DistributedFill,
        [Description("Monitor Mix")]
        Monitors,
        Stand,
        AdHoc,
        Left,
        Right,
        Reverse,
        Line,
        Top,
        Grid,
        StackableSpeakerContainer,
        StackableEndStackedSpeakerContainer,
        PowerSpeakers,
        Sidefill,
        Speaker,
        Ground,
        HorizontalOnly,
        VerticalOrHorizontal,
        ArraySpeakerWall,
        ArraySpeakerWallSideBySide,
        ArraySpeakerWallSideBySideStacked,
        RoomSpeakerGrid,
        RoomSpeakerRow,
        RoomMonitorRow,
        GroundstackSideBySide = GroundStackSideBySide,
        GroundStack = Groundstack,
        Monitor = Monitors,
        Fill = DistributedFill,
        Invalid = None,
        Undefined = None,
    }
    /// <summary>
    /// The number is an index, and the Description carries the display text. So StopBits_1 is 0 but
    /// displays 1, and StopBits_1Point5 is 1.
    /// </summary>
    public enum StopBits
    {
        [Description("1")]
        StopBits_1 = 0,
        [Description("1.5")]
        StopBits_1Point5 = 1,
        [Description("2")]
        StopBits_2 = 2,
    }
    /// <summary>
    /// Manual is an alias of UserDefined (0), and UseDevice is an alias of
    /// NominatedDiscoveredDevice (2). ProductSpecific (3) has no Description.
    /// </summary>
    public enum StreamIDPrefixScheme
    {
        [Description("User Defined")]
        UserDefined,
        [Description("Random")]
        Random,
        [Description("Device MAC")]
        NominatedDiscoveredDevice,
        ProductSpecific,
        Manual = UserDefined,
        UseDevice = NominatedDiscoveredDevice,
    }
    /// <summary>
    /// Handlers receive the sender and both the previous and the new AvbStreamMode, so they can act
    /// on the specific change without keeping the earlier value themselves.
    /// </summary>
    public delegate void StreamModeChanged(object sender, AvbStreamMode oldValue, AvbStreamMode newValue);
    /// <summary>
    /// DuplicateName is 0 and so the default. Valid and NameValidated equal ValidName (1), and
    /// NameIsEmpty equals NoValidationAvailable (4).
    /// </summary>
    public enum StringValidationStatus
    {
        DuplicateName,
        ValidName,
        UpdateName,
        Exit,
        NoValidationAvailable,
        Valid = ValidName,
        NameValidated = ValidName,
        NameIsEmpty = NoValidationAvailable,
    }
    public enum SurfaceAction
    {
        Add,
        Remove,
        Delete,
        Create,
    }
    /// <summary>
    /// Seven distinct values, 0 to 6. FileLoadReason, FromFile and FileLoad are separate members,
    /// not aliases, so they never compare equal.
    /// </summary>
    public enum SyncReasonType
    {
        None,
        FileLoadReason,
        DeviceDiscoveredReason,
        ConnectionAdded,
        NotSpecified,
        FromFile,
        FileLoad,
    }
    /// <summary>
    /// Seventeen distinct values, from AskUser at 0 to FIRMWARE_CHECK at 16, with no aliases. ALL
    /// is an ordinary value (14), not a mask of the others.
    /// </summary>
    public enum SyncRequestType
    {
        AskUser,
        ForceSend,
        ForceSendWithPresets,
        ForceReceive,
        Ask_SendOnly,
        Ask_NoAll_Cancel_Send,
        Ask_NoAll_Cancel_Receive,
        Ask_NoAll_NoPresets_Cancel_Send,
        Ask_NoAll_NoPresets_Cancel_Send_Receive,
        Ask_NoAll_NoCancel_Send,
        Ask_NoAll_NoCancel_Receive,
        Ask_NoAll_NoPresets_NoCancel_Send,
        Ask_NoAll_NoPresets_NoCancel_Send_Receive,
        ClearBusy,
        ALL,
        UPDATE_NODE_OPTIONS,
        FIRMWARE_CHECK,
    }
    /// <summary>
    /// A 64-bit mask with one bit per category. Bits 0 to 17 hold the regular categories:
    /// ProductFactory (0x10000) and R_STATIC_SERVICE (0x20000) are declared after All but still
    /// take their own bits. Bits 61 and 62 hold the two testing categories. Enabling FileSaveLoad
    /// and Compile gives 0x11, and (mask &amp; Linking) != 0 checks a single category, with LINKING
    /// naming the same bit.
    /// </summary>
    [Flags]
    public enum TelnetLogCategory : UInt64
    {
        None                         = 0x0000000000000000,
        FileSaveLoad                 = 0x0000000000000001,
        IdleMethodManager            = 0x0000000000000002,
        LogicSimulation              = 0x0000000000000004,
        ModeManagement               = 0x0000000000000008,
        Compile                      = 0x0000000000000010,
        EventLog                     = 0x0000000000000020,
        NodeManager                  = 0x0000000000000040,
        HiQnetCommunication          = 0x0000000000000080,
        RALRAREXDevice                    = 0x0000000000000100,
        SelfHealing                  = 0x0000000000000200,
        HiQnetServer                 = 0x0000000000000400,
        Linking                      = 0x0000000000000800,
        RALRAREXSubscribe                 = 0x0000000000001000,
        PropertyGrid                 = 0x0000000000002000,
        NetworkSynchronization       = 0x0000000000004000,
        AssemblyLoader               = 0x0000000000008000,
        TestingException             = 0x2000000000000000,
        TestingAssert                = 0x4000000000000000,
        /// <summary>
        /// All has every bit set, so mask &amp; All returns the mask unchanged, and All includes
        /// every category above along with any unnamed bit.
        /// </summary>
        All                          = 0xFFFFFFFFFFFFFFFF,
        ProductFactory               = 0x0000000000010000,
        R_STATIC_SERVICE             = 0x0000000000020000,
        LINKING = Linking,
    }
    public enum ThirdPartyControllerModes
    {
        StateVariables,
        VenuePresets,
        DevicePresets,
        SoundwebLondonPresets,
        BMB,
        Off,
        Active,
    }
    /// <summary>
    /// None is 0. TopLeft and BottomRight each name two sides in their Description, while Left (4)
    /// and Right (5) are separate single-side values.
    /// </summary>
    public enum TickPlacementEnhanced
    {
        None,
        [Description("Top or Left")]
        TopLeft,
        [Description("Bottom or Right")]
        BottomRight,
        Both,
        Left,
        Right,
    }
    /// <summary>
    /// CheckBox is an alias of Checkbox (7). The two names differ only in case, so a
    /// case-insensitive parse of either gives 7.
    /// </summary>
    public enum ToolType
    {
        Button,
        ToggleButton,
        RadioButton,
        RadioButtonSelector,
        Menu,
        SegmentedMenu,
        ComboBox,
        Checkbox,
        Gallery,
        TextBox,
        Separator,
        PropertyButton,
        PropertyButtonReplacement,
        OverflowMenu,
        TexButtonSeparator,
        CheckBox = Checkbox,
    }
    public enum TriggerSVPathDepth
    {
        Device,
        Container,
        Room,
    }
    /// <summary>
    /// DirectAction is 0 and so the default; the Description texts are the display names.
    /// </summary>
    public enum TwoStateParameterModes
    {
        [Description("Direct Action")]
        DirectAction,
        [Description("Direct Action (Inverted)")]
        DirectActionInverted,
        [Description("Toggle Action")]
        ToggleAction
    }
    /// <summary>
    /// none to Or are 0 to 6 and carry display texts; Default to DIV_BY continue from 7 to 13
    /// without them. Several alias pairs differ only in case, such as none/None and max/Max, so
    /// Enum.Parse with ignoreCase finds a member with the right value for any of those spellings.
    /// </summary>
    public enum VEQSelect
    {
        [Description("None")]
        none,
        [Description("Maximum")]
        Maximum,
        [Description("Minimum")]
        Minimum,
        [Description("Average")]
        Average,
        [Description("Maximum Absolute Value")]
        MaxAbsValue,
        [Description("All On")]
        And,
        [Description("Any On")]
        Or,
        Default,
        MaximumPositive,
        Sum,
        Single,
        Direct,
        BitSelect,
        DIV_BY,
        // Other spellings of the members above.
        None = none,
        average = Average,
        max = Maximum,
        Max = Maximum,
        min = Minimum,
        Min = Minimum,
        maxAbsolute = MaxAbsValue,
        MaxAbs = MaxAbsValue,
        LogicAnd = And,
        LogicOr = Or,
    }
    /// <summary>
    /// Ten distinct values, 0 to 9. BuildingVenue and Building (1 and 4) are separate values, as
    /// are CampusVenue and Campus (2 and 5), so they never compare equal.
    /// </summary>
    public enum VenueModes
    {
        LayeredVenue,
        BuildingVenue,
        CampusVenue,
        Normal,
        Building,
        Campus,
        RoomLayer,
        BuildingLayer,
        General,
        ZonePaint,
    }
    /// <summary>
    /// Seven settings numbered 0 to 6. Audio and AudioOptions are distinct values.
    /// </summary>
    public enum VenueOptionsPage
    {
        General,
        TimeZone,
        FileVersion,
        SelfHealing,
        RoomColor,
        Audio,
        AudioOptions,
    }
    /// <summary>
    /// A single member at 0 with a Description, so the type has exactly one named value, which is
    /// also its default.
    /// </summary>
    public enum VenueRecallList
    {
        [Description("Venue Preset List")]
        VenueRecallList
    }

}
