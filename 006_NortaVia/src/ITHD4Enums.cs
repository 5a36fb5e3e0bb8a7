/*
 * Defines the numeric codes for ITHD4 amplifier settings: crossover operations, form types,
 * front-panel lockout modes, object types, panels and the 32-bit instance identifiers that tie
 * these together. Each ITHD4Instances value is built from an ITHD4Panels value in bits 16–23, an
 * ITHD4Objects value in bits 8–15 and a channel or engine index in bits 0–7, with bits 24–31 zero
 * in every member, so those three enums must stay in step. ITHD4PanelsEx numbers its panels from
 * 99, above every ITHD4Panels value. The enums hold no state and need no call order.
 */
namespace NortaVia
{
    /// <summary>
    /// Enumerates possible firmware crossover operations.
    /// </summary>
    /// <remarks>
    /// <list type="bullet">
    /// <item><description><see cref="None"/> = 0</description></item>
    /// <item><description><see cref="LP1"/> = 1 (LPFx, x = 1)</description></item>
    /// <item><description><see cref="HP1"/> = 2 (HPFx, x = 1)</description></item>
    /// <item><description><see cref="BP21"/> = 3 (BP[x + 1]x, x = 1)</description></item>
    /// <item><description><see cref="LP2"/> = 4 (LPFx, x = 2)</description></item>
    /// <item><description><see cref="HP2"/> = 5 (HPFx, x = 2)</description></item>
    /// <item><description><see cref="BP32"/> = 6 (BP[x + 1]x, x = 2)</description></item>
    /// <item><description><see cref="LP3"/> = 7 (LPFx, x = 3)</description></item>
    /// <item><description><see cref="HP3"/> = 8 (HPFx, x = 3)</description></item>
    /// <item><description><see cref="BP43"/> = 9 (BP[x + 1]x, x = 3)</description></item>
    /// <item><description><see cref="LP4"/> = 10 (LPFx, x = 4)</description></item>
    /// <item><description><see cref="HP4"/> = 11 (HPFx, x = 4)</description></item>
    /// </list>
    /// </remarks>
    [System.ComponentModel.Browsable(false)]
    public enum FirXoverOp : ushort
    {
        /// <summary>
        /// None is the enum's default value. The other members come in groups of three per stage x:
        /// LPx = 3x − 2, HPx = 3x − 1 and the band-pass between x and x + 1 = 3x. For example, x =
        /// 2 gives LP2 = 4, HP2 = 5 and BP32 = 6. The last group stops at HP4 = 11 with no
        /// band-pass, so no member has a value of 12 or above.
        /// </summary>
        None = 0,
        LP1 = 1, HP1 = 2, BP21 = 3,
        LP2 = 4, HP2 = 5, BP32 = 6,
        LP3 = 7, HP3 = 8, BP43 = 9,
        LP4 = 10, HP4 = 11,
    }
    /// <summary>
    /// Enumerates post-processing form types.
    /// </summary>
    public enum FormTypesEx : byte
    {
        /// <summary>
        /// Every member has bit 7 (0x80) set. The low bits pick the form, so masking with 0x7F
        /// yields 0 for TypeStandard, 1 for TypeMonitor and 2 for TypeTabs.
        /// </summary>
        TypeStandard = 0x80, // = 1<<7
        TypeMonitor = 0x81, // = 0x81
        TypeTabs = 0x82, // = 1<<7, 1<<1
    }
    /// <summary>
    /// Enumerates the ITH4 <code>frontPanelLockout</code> parameter.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public enum FrontPanelLockout : ushort
    {
        Off = 0,
        Software = 1,
        /// <summary>
        /// Display takes the next implicit value, 2, so the three modes run from 0 to 2 in the
        /// ushort.
        /// </summary>
        Display
    }
    /// <summary>
    /// Enumerates the instance values.
    /// </summary>
    public enum ITHD4Instances : uint
    {
        /// <summary>
        /// AnalogInputs = 0x00010800 reads as panel 1 (AnalogInputs), object 8 (AnalogInputs) and
        /// index 0. Changing a value here without the matching ITHD4Panels or ITHD4Objects member,
        /// or the other way round, breaks that correspondence.
        /// </summary>
        AnalogInputs = 0x00010800,
        AESInputs = 0x00020900,
        CobraNetInputs = 0x00030A00,
        CobraNetOutputs = 0x00040B00,
        CobraNetReceive = 0x00050600,
        CobraNetTransmit = 0x00050700,
        /// <summary>
        /// Per-channel members use the channel number, 1 to 4, as the index byte. Shared,
        /// non-channel instances use 0.
        /// </summary>
        Ch1InputRouter = 0x00060D01,
        Ch2InputRouter = 0x00060D02,
        Ch3InputRouter = 0x00060D03,
        Ch4InputRouter = 0x00060D04,
        Ch1InputCompressor = 0x00070E01,
        Ch2InputCompressor = 0x00070E02,
        Ch3InputCompressor = 0x00070E03,
        Ch4InputCompressor = 0x00070E04,
        Ch1TLCCompressor = 0x00080F01,
        Ch2TLCCompressor = 0x00080F02,
        Ch3TLCCompressor = 0x00080F03,
        Ch4TLCCompressor = 0x00080F04,
        VccDroopLimiter = 0x00092F00,
        /// <summary>
        /// Ch3InputDelay = 0x000A1503 traces to panel 10 (InputDelay), object 21 (SignalDelay) and
        /// index 3. The speaker delays below reuse object 21 and differ only in the panel byte
        /// (15), so the object byte alone cannot tell input delay from speaker delay.
        /// </summary>
        Ch1InputDelay = 0x000A1501,
        Ch2InputDelay = 0x000A1502,
        Ch3InputDelay = 0x000A1503,
        Ch4InputDelay = 0x000A1504,
        /// <summary>
        /// EQ instances use different object types by filter count. Input EQ uses 0x24
        /// (EqFilters16), speaker EQ uses 0x23 (EqFilters12) and the signal-generator EQ uses 0x22
        /// (EqFilters4).
        /// </summary>
        Ch1InputEQFilters = 0x000B2401,
        Ch2InputEQFilters = 0x000B2402,
        Ch3InputEQFilters = 0x000B2403,
        Ch4InputEQFilters = 0x000B2404,
        Ch1IIRCrossoverFilters = 0x000C2501,
        Ch2IIRCrossoverFilters = 0x000C2502,
        Ch3IIRCrossoverFilters = 0x000C2503,
        Ch4IIRCrossoverFilters = 0x000C2504,
        Ch1FIRFilter = 0x000D2601,
        Ch2FIRFilter = 0x000D2602,
        Ch3FIRFilter = 0x000D2603,
        Ch4FIRFilter = 0x000D2604,
        Ch1SpeakerEQFilters = 0x000E2301,
        Ch2SpeakerEQFilters = 0x000E2302,
        Ch3SpeakerEQFilters = 0x000E2303,
        Ch4SpeakerEQFilters = 0x000E2304,
        Ch1SpeakerDelay = 0x000F1501,
        Ch2SpeakerDelay = 0x000F1502,
        Ch3SpeakerDelay = 0x000F1503,
        Ch4SpeakerDelay = 0x000F1504,
        Ch1IOCLimiter = 0x00101001,
        Ch2IOCLimiter = 0x00101002,
        Ch3IOCLimiter = 0x00101003,
        Ch4IOCLimiter = 0x00101004,
        Ch1LimiterSuite = 0x00111101,
        Ch2LimiterSuite = 0x00111102,
        Ch3LimiterSuite = 0x00111103,
        Ch4LimiterSuite = 0x00111104,
        Ch1PeakLimiter = 0x00121201,
        Ch2PeakLimiter = 0x00121202,
        Ch3PeakLimiter = 0x00121203,
        Ch4PeakLimiter = 0x00121204,
        Ch1RMSLimiter = 0x00131301,
        Ch2RMSLimiter = 0x00131302,
        Ch3RMSLimiter = 0x00131303,
        Ch4RMSLimiter = 0x00131304,
        Ch1SpeakerThermalLimiter = 0x00141401,
        Ch2SpeakerThermalLimiter = 0x00141402,
        Ch3SpeakerThermalLimiter = 0x00141403,
        Ch4SpeakerThermalLimiter = 0x00141404,
        Ch1ThermalLimiter = 0x00151E01,
        Ch2ThermalLimiter = 0x00151E02,
        Ch3ThermalLimiter = 0x00151E03,
        Ch4ThermalLimiter = 0x00151E04,
        Ch1ProcessingOutput = 0x00161601,
        Ch2ProcessingOutput = 0x00161602,
        Ch3ProcessingOutput = 0x00161603,
        Ch4ProcessingOutput = 0x00161604,
        Ch1AnalogOutput = 0x00172801,
        Ch2AnalogOutput = 0x00172802,
        Ch3AnalogOutput = 0x00172803,
        Ch4AnalogOutput = 0x00172804,
        Ch1AmpOutput = 0x00181701,
        Ch2AmpOutput = 0x00181702,
        Ch3AmpOutput = 0x00181703,
        Ch4AmpOutput = 0x00181704,
        Ch1LoadSupervision = 0x00191901,
        Ch2LoadSupervision = 0x00191902,
        Ch3LoadSupervision = 0x00191903,
        Ch4LoadSupervision = 0x00191904,
        Ch1SweepLoadMonitoring = 0x001A1A01,
        Ch2SweepLoadMonitoring = 0x001A1A02,
        Ch3SweepLoadMonitoring = 0x001A1A03,
        Ch4SweepLoadMonitoring = 0x001A1A04,
        /// <summary>
        /// The common sweep-load and ambient-leveler instances share the panel byte of their
        /// per-channel counterparts (0x1A and 0x1B). They use the separate CommonSlm (27) and
        /// CommonAmbientLeveler (39) objects with index 0.
        /// </summary>
        CommonSweepLoadMonitoring = 0x001A1B00,
        CommonAmbientLeveler = 0x001B2700,
        Ch1AmbientLeveler = 0x001B1C01,
        Ch2AmbientLeveler = 0x001B1C02,
        Ch3AmbientLeveler = 0x001B1C03,
        Ch4AmbientLeveler = 0x001B1C04,
        Ch1PilotToneDetection = 0x001C1D01,
        Ch2PilotToneDetection = 0x001C1D02,
        Ch3PilotToneDetection = 0x001C1D03,
        Ch4PilotToneDetection = 0x001C1D04,
        SignalGenerator = 0x001D0C00,
        SignalGeneratorEQFilters = 0x001E2200,
        ErrorReporting = 0x001F1F00,
        /// <summary>
        /// The engine entries use indices 1 and 3, not 1 and 2, in both the EEPROM and Ruby groups.
        /// Engine EEPROMs use object 48 (AmpEepromCommon), while channel EEPROMs use object 49
        /// (AmpEeprom).
        /// </summary>
        Engine1Eeprom = 0x00203001,
        Engine2Eeprom = 0x00203003,
        Ch1Eeprom = 0x00203101,
        Ch2Eeprom = 0x00203102,
        Ch3Eeprom = 0x00203103,
        Ch4Eeprom = 0x00203104,
        /// <summary>
        /// These instances share panel 33 (General) and differ only in the object byte: 0
        /// AmpGlobal, 1 AmpInfo, 2 DeveloperMisc (named Miscellaneous here), 3 CobraNetGeneral, 4
        /// Presets, 5 Scenes and 24 PowerSupply.
        /// </summary>
        AmpGlobal = 0x00210000,
        AmpInfo = 0x00210100,
        CobraNetGeneral = 0x00210300,
        Presets = 0x00210400,
        Scenes = 0x00210500,
        Miscellaneous = 0x00210200,
        PowerSupply = 0x00211800,
        FanControl = 0x00222E00,
        Display = 0x00232900,
        RubyCommon = 0x00242A00,
        Engine1Ruby = 0x00242B01,
        Engine2Ruby = 0x00242B03,
        Ch1Ruby = 0x00242C01,
        Ch2Ruby = 0x00242C02,
        Ch3Ruby = 0x00242C03,
        Ch4Ruby = 0x00242C04,
        /// <summary>
        /// The short-circuit protection instances sit on panel 36 (Ruby) alongside the Ruby entries
        /// but use object 50 (ShortCktProtect).
        /// </summary>
        Ch1ShortCktProtect = 0x00243201,
        Ch2ShortCktProtect = 0x00243202,
        Ch3ShortCktProtect = 0x00243203,
        Ch4ShortCktProtect = 0x00243204,
        RubyDiagnostic = 0x00252D00,
        MfgTest = 0x00262100,
        Ch1MeqFilter = 0x00273301,
        Ch2MeqFilter = 0x00273302,
        Ch3MeqFilter = 0x00273303,
        Ch4MeqFilter = 0x00273304,
    }
    /// <summary>
    /// <para>Enumerates the objects comprising a module.</para>
    /// </summary>
    public enum ITHD4Objects : byte
    {
        /// <summary>
        /// Values are implicit and run from 0 to 51 in declaration order. Each value is the object
        /// byte (bits 8–15) of ITHD4Instances, so inserting, removing or reordering a member shifts
        /// every later number and breaks those instance values.
        /// </summary>
        AmpGlobal = 0,
        AmpInfo,
        DeveloperMisc,
        CobraNetGeneral,
        Presets,
        Scenes,
        CobraNetReceive,
        CobraNetTransmit,
        AnalogInputs,
        AesInputs,
        CobraNetInputs,
        CobraNetOutputs,
        SignalGenerator,
        InputRouter,
        InputCompressor,
        TlcCompressor,
        IocLimiter,
        LimiterSuite,
        PeakLimiter,
        RmsLimiter,
        SpeakerThermalLimiter,
        SignalDelay, // input and output delay
        ProcessingOutput,
        AmpOutput,
        PowerSupply,
        LoadSupervision,
        Slm,
        CommonSlm,
        AmbientLeveler,
        PilotToneDetection,
        ThermalLimiter,
        ErrorReporting,
        AuxPort,
        MfgTest,
        EqFilters4,
        EqFilters12,
        EqFilters16,
        IirCrossoverFilters,
        FirFilter,
        CommonAmbientLeveler,
        AnalogOutput,
        Display,
        RubyCommon,
        RubyEngine,
        Ruby,
        RubyDiagnostic,
        FanControl,
        VccDroopLimiter,
        AmpEepromCommon,
        AmpEeprom,
        ShortCktProtect,
        MeqFilter
    }
    /// <summary>
    /// Enumerates the panels.
    /// </summary>
    public enum ITHD4Panels : byte
    {
        /// <summary>
        /// Numbering starts at 1 with no member for 0, so default(ITHD4Panels) has no name. Each
        /// value is the panel byte (bits 16–23) of ITHD4Instances, so these explicit numbers must
        /// not be changed on their own.
        /// </summary>
        AnalogInputs = 1,
        AesInputs = 2,
        CobraNetInputs = 3,
        CobraNetOutputs = 4,
        CobraNet = 5,
        InputRouter = 6,
        InputCompressor = 7,
        TlcCompressor = 8,
        VccDroopLimiter = 9,
        InputDelay = 10,
        InputEqFilters = 11,
        IirCrossoverFilters = 12,
        FirFilter = 13,
        SpeakerEqFilters = 14,
        SpeakerDelay = 15,
        IocLimiter = 16,
        LimiterSuite = 17,
        PeakLimiter = 18,
        RmsLimiter = 19,
        SpeakerThermalLimiter = 20,
        ThermalLimiter = 21,
        ProcessingOutput = 22,
        AnalogOutput = 23,
        AmpOutput = 24,
        LoadSupervision = 25,
        Slm = 26,
        AmbientLeveler = 27,
        PilotToneDetection = 28,
        SignalGenerator = 29,
        SignalGeneratorEqFilters = 30,
        ErrorReporting = 31,
        AmpEeprom = 32,
        General = 33,
        FanControl = 34,
        Display = 35,
        Ruby = 36,
        RubyDiagnostic = 37,
        MfgTest = 38,
        MeqFilter = 39,
    }
    /// <summary>
    /// <para>Enumerates extended panels.</para>
    /// </summary>
    public enum ITHD4PanelsEx : uint
    {
        /// <summary>
        /// These values run from 99 to 105, above the highest ITHD4Panels value (39), so an
        /// extended panel number never equals a standard one. Unlike the byte-based ITHD4Panels,
        /// this enum is stored as a uint.
        /// </summary>
        AmpInfo = 99,
        AmpMode = 100,
        BasicProductForm = 101,
        NormalProductForm = 102,
        MonitorProductForm = 103,
        PresetManager = 104,
        ApplyToOthers = 105,
    }
}
