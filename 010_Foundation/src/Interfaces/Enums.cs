/*
 * Defines the enumerations and constant holders shared across the Foundation interfaces: message
 * formats and serial command codes, sync and log states, wiring-surface kinds, link and folder
 * change kinds, key kinds, processing-object type numbers and flag sets. These types hold no
 * logic. What matters to callers is the number each name compiles to, which member is the default
 * 0, and which names are aliases of others. Several enums give one value more than one name.
 * Several attach a Description whose text differs from the member name, so code that shows or
 * parses these values must choose between the name and that text.
 */
namespace Foundation.Interfaces
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Define a format for communicating with the VD-WMC2.
    /// </summary>
    public enum SerialMessageFormat
    {
        /// <summary>
        /// Serial is 0, so an unset SerialMessageFormat field reads as Serial.
        /// </summary>
        Serial,
        Ethernet
    }

    public enum SelectionFocus
    {
        Container,
        Children,
        Last,
    }

    public enum ReleaseNoteType
    {
        /// <summary>
        /// Enum.Parse without ignoreCase matches only the lowercase names text, rtf and file.
        /// </summary>
        text,
        rtf,
        file
    }

    /// <summary>
    /// Fifteen values numbered 0 to 14 in order; the default 0 is NotRejected, while Unknown is 14.
    /// </summary>
    public enum ResultConclusion
    {
        NotRejected,
        Allowed,
        AllowedWithWarning,
        Rejected,
        RejectedWithExplanation,
        ErrorWithExplanation,
        Success,
        Error,
        Failure,
        Okay,
        NotApplicable,
        Warning,
        NotOkay,
        Fatal,
        Unknown,
    }

    public enum NetworkSynchronizationType
    {
        Venue,
        Explorer,
        EthernetControlFull,
        /// <summary>
        /// None is 3, not 0, so an unset field of this type reads as Venue.
        /// </summary>
        None,
    }

    public enum NetworkFileOperation
    {
        Load,
        Delete,
        Open,
    }

    public enum WaitOnSyncDialogResult
    {
        SyncRequestWasAdded,
        ClosedOK,
        ClosedCancel,
    }

    /// <summary>
    /// Values are 1, 2, 4 and 5 without a Flags attribute, and GroundStack's 5 has the same bits as
    /// Room (1) and Array (4), so compare these values for equality instead of testing bits; 3 has
    /// no name.
    /// </summary>
    public enum PanelContainerType : uint
    {
        /// <summary>
        /// Note: This value must be zero so that it is the default.
        /// </summary>
        None = 0, 

        Room = 1,
        Rack = 2,
        Array = 4,
        GroundStack = 5
    }

    public enum eFunctionSVIDs
    {
        /// <summary>
        /// Four consecutive values, 0xB24D through 0xB250; with no base type given, the underlying
        /// type is int.
        /// </summary>
        FUNCTION_OBJECT_CLASS_ID = 0xB24D,
        CROWN_PRESET_CLASS_ID = 0xB24E,
        CROWN_PRESET_GROUP_CLASS_ID = 0xB24F,
        VENUE_RECALL = 0xB250,
    }

    /// <summary>
    /// Mac address list type
    /// </summary>
    public enum MACListType
    {
        CurrentMACAddress,
        OldMACAddress
    }

    public static class ThirdPartySoundwebPresetConstants
    {
        /// <summary>
        /// A const string is copied into every assembly that reads it, so changing it takes effect
        /// in another assembly only after that assembly is rebuilt.
        /// </summary>
        public const string XML_NAME = "ThirdPartySoundwebPresetsGridModel";
    }

    public enum WireSurfaceType
    {
        Audio,
        Logic,
        SoundwebLondonControlPorts,
        LEDControlPorts,
        CrownControlPorts,
        ParameterPresets,
        EditingRoom,
        /// <summary>
        /// AudioSubConfiguration and LogicSubConfiguration show the texts Audio and Logic, the same
        /// as the names of members 0 and 1, so these values cannot be told apart by their
        /// Description text.
        /// </summary>
        [Description("Audio")]
        AudioSubConfiguration,
        [Description("Logic")]
        LogicSubConfiguration,
        Closed,
        LexiconClosed,
        LexiconAutoEQ,
        IOContacts,
        ControlPortsSelect,
        LogicParent,
        /// <summary>
        /// AUDIO and LOGIC are aliases for 0 and 1, so a new member added after LOGIC without an
        /// initializer would get 2, the value of SoundwebLondonControlPorts.
        /// </summary>
        AUDIO = Audio,
        LOGIC = Logic,
    }

    /// <summary>
    /// Controls what happens to a screen that goes away
    /// </summary>
    public enum WaysToDisappear
    {
        Collapse, // the item collapses to make way for the screen, and does not disappear per se
        Close,     // the item's window is 'Close()'d and then deleted
        Closed = Close,
        /// <summary>
        /// Closed shares Close's value 1, so Hidden, having no initializer, takes the next value 2,
        /// and the rest run on to RelyOnClose at 12.
        /// </summary>
        Hidden,
        X,
        DoNothing,
        NEVER,
        NONE,
        Impossible,
        ApplicationClose,
        Both,
        HideWindowOnClose,
        CloseButton,
        RelyOnClose,
    }

    public enum PositionInList
    {
        First,
        Middle,
        Last
    }

    public static class RoomCombineConsts
    {
        /// <summary>
        /// These ushort constants are copied into each assembly that uses them, the same as for
        /// ThirdPartySoundwebPresetConstants.
        /// </summary>
        public const ushort MAX_NUM_OF_ROOMS = 49;
        public const ushort MAX_PARTITIONS = 112;

        /// <summary>
        /// The average number of SV's per room.
        /// </summary>
        public const ushort RC_SV_SPACE_PER_ROOM = 50;

        /// <summary>
        /// Typed UInt32 while the other constants here are ushort; its 327 is the same number as
        /// KnownProcessingObjectTypes.RoomCombine.
        /// </summary>
        public const UInt32 ROOM_COMBINE_CLASS_ID = 327;

        /// <summary>
        /// Group-ID for rooms that are routed and un-routed to other ones when
        /// a partition button is pressed.
        /// </summary>
        public const ushort RC_ACTIVE_GROUP_ID = 249;

        /// <summary>
        /// Offset for the source-selector belonging to a BGM in 
        /// a room.
        /// </summary>
        public const ushort RC_BGM_SOURCESEL_OFFSET = 9;

        /// <summary>
        /// Group-ID for rooms that can only hear other rooms based on if they are
        /// combined or not.
        /// </summary>
        public const ushort RC_GROUP_ID = 250;
    }

    public enum LastOperation
    {
        Offset,
        Invert,
        IsInverted,
    }

    public enum LinkChangeType
    {
        /// <summary>
        /// Only the first six names are distinct values, 0 to 5; every name after them is an alias,
        /// so a switch cannot list both LinkChangedHost and HostChanged as cases, and ToString on 4
        /// may return any of that value's names.
        /// </summary>
        LinkTypeChanged,
        LinkNameChanged,
        LinkDeleted,
        LinkAdded,
        LinkChangedHost,
        LinkChangedFolder,
        NameChanged = LinkNameChanged,
        TypeChanged = LinkTypeChanged,
        HostChanged = LinkChangedHost,
        FolderChanged = LinkChangedFolder,
        LinkHostChanged = LinkChangedHost,
        Added = LinkAdded,
        Deleted = LinkDeleted,
        ChangedHost = LinkChangedHost,
        ChangedFolder = LinkChangedFolder,
        VDChanged = LinkChangedHost,
        DELETED = Deleted,
        CREATED = LinkAdded,
        Rebuild = LinkTypeChanged,
        NAME_CHANGED = NameChanged,
        UniversalLinkChangeType = LinkChangedFolder,
    }

    public enum LinkFolderChangeType
    {
        FolderAdded,
        FolderDeleted,
        FolderChangedFolder,
        FolderNameChanged,
        /// <summary>
        /// The aliases end on FolderMoved, which is 2, so a new member appended without an
        /// initializer would get 3 and collide with FolderNameChanged.
        /// </summary>
        FolderChanged = FolderChangedFolder,
        NameChanged = FolderNameChanged,
        Added = FolderAdded,
        Deleted = FolderDeleted,
        ChangedFolder = FolderChangedFolder,
        DELETED = Deleted,
        CREATED = FolderAdded,
        FolderChildRenamed = FolderNameChanged,
        FolderMoved = FolderChangedFolder,
    }

    public enum LinkHiQnetThingChangeType
    {
        /// <summary>
        /// Only two distinct values, 0 and 1, exist; the six later names are aliases, and a member
        /// appended without an initializer would get 1 after Added and collide with
        /// HiQnetThingsDetached.
        /// </summary>
        HiQnetThingsAttached,
        HiQnetThingsDetached,
        HiQnetThingAttached = HiQnetThingsAttached,
        HiQnetThingDetached = HiQnetThingsDetached,
        Attached = HiQnetThingsAttached,
        Detached = HiQnetThingsDetached,
        Removed = HiQnetThingsDetached,
        Added = HiQnetThingsAttached,
    }

    public enum LinkVirtualDeviceChangeType
    {
        /// <summary>
        /// Every name here stands for the one value 0, so default of this type already equals
        /// Deleted.
        /// </summary>
        Deleted,
        VirtualDeviceDeleted = Deleted,
        Remove = Deleted,
    }

    public enum VenueElementKeyType
    {
        /// <summary>
        /// NULL_KEY is 0 and therefore the default value; Device at the end is an alias for
        /// DeviceKey, 1, so a member appended without an initializer would get 2 and collide with
        /// CollectionKey.
        /// </summary>
        NULL_KEY,
        DeviceKey,
        CollectionKey,
        NonStorageKey,
        PassiveDeviceKey,
        WiringObjectKey,
        ObjectKey,
        StateVariableKey,
        RootDesignation,
        UniqueDirectedIndexGenerator,
        SoundWebLondonObject,
        Explorer,
        VenueDataKey,
        HiQnetLink,
        Node,
        HiQnetLinkFolder,
        Array,
        RootListFilterSystemsItem,
        CompoundObjectCollection,
        Device = DeviceKey,
    }

    public enum SimpleObjects
    {
        Frame,
        Note,
        Text,
        QSurfaceMeter,
        QSurfacePartitionButton,
        Building,
        Images,
    }


    /// <summary>
    /// Using these Prefixes define IndexString data in the UDPControlData xml of an IControlNode.
    /// </summary>
    public enum Prefixes
    {
        /// <summary>
        /// none is 0, so an unset prefix reads as none; the Description text, not the member name,
        /// holds the characters each prefix stands for.
        /// </summary>
        [Description("<none>")]
        none,
        [Description("$")]
        dollarSign,
        [Description("\\")]
        backslash,
        [Description("\\x")]
        backSlashX,
        [Description("/")]
        forwardslash
    }

    /// <summary>
    /// Using these Separators define IndexString data in the UDPControlData xml of an IControlNode.
    /// </summary>
    public enum Separators
    {
        /// <summary>
        /// None is 0 and the default; the texts in angle brackets describe the choice and are not
        /// characters taken literally.
        /// </summary>
        [Description("<none>")]
        None,
        [Description("<space>")]
        Space,
        [Description(",")]
        Comma
    }

    public enum IndexToStringConversionMode
    {
        Simple
    }

    /// <summary>
    /// Using this ValueBase defines IndexString data in the UDPControlData xml of an IControlNode.
    /// The state is set with the VD-WMC2.
    /// </summary>
    public enum ValueBase
    {
        /// <summary>
        /// Decimal is 0 and therefore the default.
        /// </summary>
        [Description("Decimal")]
        Decimal,
        [Description("Hex")]
        Hexadecimal
    }

    public enum ProcessingObjectSurfaceType
    {
        MatrixMixer,
        MatrixRouter,
        MediaEngine
    }

    public enum KnownProcessingObjectTypes
    {
        /// <summary>
        /// Every member set to -1 shares that one value, so a -1 read back cannot tell which
        /// processing object was meant, and ToString on it may return any of those names; only the
        /// members with their own numbers can be told apart.
        /// </summary>
        [Description("Crossover Mono")]
        CrossoverMono = -1,
        [Description("Crossover Stereo")]
        CrossoverStereo = -1,
        [Description("High Pass Filter")]
        HighPassFilter = -1,
        [Description("Low Pass Filter")]
        LowPassFilter = -1,
        [Description("Phase Filter")]
        PhaseFilter = -1,
        [Description("Input Card")]
        InputCard = -1,
        [Description("Output Card")]
        OutputCard = -1,
        [Description("Ambient Noise Compensator Gap")]
        AmbientNoiseCompensatorGap = -1,
        [Description("Ambient Noise Compensator Non-Gap")]
        AmbientNoiseCompensatorNonGap = -1,
        [Description("Compressor Mono")]
        CompressorMono = -1,
        [Description("Compressor Stereo")]
        CompressorStereo = -1,
        [Description("Ducker Mono")]
        DuckerMono = -1,
        [Description("Ducker Stereo")]
        DuckerStereo = -1,
        [Description("Expander Mono")]
        ExpanderMono = -1,
        [Description("Expander Stereo")]
        ExpanderStereo = -1,
        [Description("Gate Mono")]
        GateMono = -1,
        [Description("Gate Stereo")]
        GateStereo = -1,
        /// <summary>
        /// Leveler and Limiter, and Mixer below, carry no Description, so a lookup of that
        /// attribute finds nothing for them.
        /// </summary>
        Leveler = -1,
        Limiter = -1,
        [Description("Graphic EQ Mono")]
        GraphicEQMono = -1,
        [Description("Graphic EQ N-Input")]
        GraphicEQNInput = -1,
        [Description("Paramentric EQ Mono")]
        ParametricEQMono = -1,
        [Description("Parametric EQ N-Input")]
        ParametricEQNInput = -1,
        [Description("Automixer Gain Sharing")]
        AutomixerGainSharing = -1,
        [Description("Automixer Gated")]
        AutomixerGated = -1,
        [Description("Gain Mono")]
        GainMono = -1,
        [Description("Gain N-Input")]
        GainNInput = -1,
        [Description("Gain Timed")]
        GainTimed = -1,
        Mixer = -1,
        /// <summary>
        /// 327 matches RoomCombineConsts.ROOM_COMBINE_CLASS_ID, but the two must be kept equal by
        /// hand.
        /// </summary>
        [Description("Room Combine")]
        RoomCombine = 327,
        [Description("Audio Coupler")]
        AudioCoupler = -1,
        [Description("Analog Input")]
        AnalogInput = 16,
        [Description("Analog Output")]
        AnalogOutput = 17,
        [Description("Input Bundle")]
        InputBundle = 18,
        [Description("Output Bundle")]
        OutputBundle = 19,
        [Description("Digital Input")]
        DigitalInput = 20,
        [Description("Digital Output")]
        DigitalOutput = 21,
        [Description("AEC Input")]
        AECInput = 22,
        [Description("Telephone Input")]
        TelephoneInput = 27,
        [Description("VoIP Card")]
        VoipCard = 29,
        [Description("Source Matrix")]
        SourceMatrix = 310,
        [Description("Source Selector")]
        SourceSelector = 311,
        [Description("BLU Link Output/Tx")]
        BLULinkOutput = 26,
        [Description("AVB Input/Rx")]
        AvbInput = 578,
        [Description("AVB Output/Tx")]
        AvbOutput = 579,
        [Description("Dante Output/Tx")]
        DanteOutput = 581,
        VoIP = 582,
        PassThroughTransmitter = 583,
        PassThroughPairedDevice = 584,
        PassThroughVipDevice = 585,
        Input = 586,
        Output = 587,
        SwitcherOutput = 588,
        InformationInput = 589,
        VoSInput = 590,
        AtmInput = 591,
        SwitcherInput = 592,
    }

    /// <summary>
    /// Byte-based with explicit values 0 to 7, so it converts to and from a single byte; a byte
    /// outside that range still casts but has no name.
    /// </summary>
    public enum NETWORK_ID : byte
    {
        NO_NETWORK_INFO = 0,
        TCPIP           = 1,
        RS485           = 2,
        USBOLD          = 3,         // the USBOLD is the USB version of Original Vision /SE and Momentum that has clear all channels.
        RS232           = 4,
        USB             = 5,
        FIREWIRE        = 6,
        ETHERNET_AVB    = 7,         // For Ethernet AVB i.e. GraphLab
    }

    public enum LogCategory
    {
        FromDevice = 0,
        Protocol,
        Application,
        /// <summary>
        /// Device is an alias for Application, 2, and Server, with no initializer, takes the value
        /// after it, 3, so the later members run to Internal at 6.
        /// </summary>
        Device = Application,
        Server,
        technical,
        general,
        Internal,
    }

    public enum LogType
    {
        Error,
        Warning,
        Info,
        /// <summary>
        /// ArchiveMaker is set to 255 explicitly, and Information is an alias for Info, 2.
        /// </summary>
        ArchiveMaker = 255,
        Information = Info,
    }

    public enum LogPriority
    {
        High,
        Medium,
        Low,
        /// <summary>
        /// Critical is 3, after Low at 2, so ordering by numeric value puts Critical last.
        /// </summary>
        Critical,
    }

    [Flags]
    public enum SourceTypes
    {
        /// <summary>
        /// Flag values combine bitwise, so Audio | Logic is 3; with no member for 0, an empty
        /// combination has no name and ToString returns "0".
        /// </summary>
        Audio = 1,
        Logic = 2,
        Control = 4,
    }

    [Flags]
    public enum OrganizedLineRepresentingType
    {
        /// <summary>
        /// Single-bit values listed from highest to lowest; for example Room | Device is 256 + 64 =
        /// 320.
        /// </summary>
        Venue = 512,
        Room = 256,
        Container = 128,
        Device = 64,
        VirtualDevice = 32,
        StorageObject = 16,
        ProcessingObject = 8,
        SVGroup = 4,
        SV = 2,
        ThirdPartyCommand = 1,
        /// <summary>
        /// Undefined is 0, and HasFlag(Undefined) is true for every value, so test for it with
        /// equality.
        /// </summary>
        Undefined = 0,
    }

    public enum PoConfigStatus
    {
        /// <summary>
        /// NoError is 0, so an unset status reads as NoError.
        /// </summary>
        NoError,
        SampleRate_Not_Supported,
        HybridNoCountryCode,
    }

    public enum PresetChangedState
    {
        PresetSV,
        Name,
        CurrentPreset,
        PresetStatus,
        Value,
    }

    public enum MediaChannelType
    {
        Left,
        Right
    }

    public enum RecentSelectionType
    {
        Channel,
        Trace,
        Measurement,
        IQNetDevice,
        CapturedTrace,
    }

    public enum SyncType : int
    {
        /// <summary>
        /// Values are fixed explicitly at 0 to 4, so reordering the members does not change their
        /// numbers.
        /// </summary>
        None = 0,
        Send = 1,
        SendWithPresets = 2,
        Receive = 3,
        ClearBusy = 4
    }

    public enum SynchronizationState
    {
        /// <summary>
        /// The default value 0 is CriticalErrorOccured, while Uninitialized is 8, so an unset field
        /// reads as the error state.
        /// </summary>
        CriticalErrorOccured,
        LoadingErrorOccured,
        NeedsLoading,
        Loading,
        NeedsSynchronizing,
        Sending,
        Recieving,
        Synchronized,
        Uninitialized,
        Missing,
    }

    public enum SignalType
    {
        AnalogAudio,
        Control,
        BluLink,
        Rj45Ethernet,
        Cobranet,
        Avb,
        FiberPort,
    }

    /// <summary>
    /// These are the message types available in the Sparrow serial driver.
    /// </summary>
    public enum SerialType : byte
    {   
        /// <summary>
        /// Byte-based with explicit values 0x88 to 0x90 in order.
        /// </summary>
        [Description("Set")]
        SetSV = 0x88,            // Single message to set an sv value
        [Description("Subscribe")]
        Subscribe = 0x89,
        [Description("Unsubscribe")]
        Unsubscribe = 0x8a,
        [Description("Recall")]
        DevicePresetRecall = 0x8b,
        /// <summary>
        /// DevicePresetRecall and ParamPresetRecall share the Description Recall, so that text
        /// alone does not say which of the two was chosen.
        /// </summary>
        [Description("Recall")]
        ParamPresetRecall = 0x8c,
        [Description("Set %")]
        SetSVPercent = 0x8d,
        [Description("Subscribe %")]
        SubscribePercent = 0x8e,
        [Description("Unsubscribe %")]
        UnsubscribePercent = 0x8f,
        [Description("Bump %")]
        BumpPercent = 0x90,
    }

    public enum ServerCustomAttibutes : ushort
    {
        /// <summary>
        /// Only the first member has an initializer, so the others count up from 0xA001 and
        /// ServerInRunVenueMode is 0xA012; inserting a member in the middle renumbers every member
        /// after it.
        /// </summary>
        EventLogRequest = 0xA001,
        EventLogResponse,
        EventLogDownloaded,
        RoutedEventLog,
        MatchDevicesRequest,
        MatchDeviceResponse,
        ServerPresetsReceive,
        ServerPresetsSend,
        ServerConfigUpdate,
        SelfHealingStarted,
        SelfHealingFinished,
        SelfHealingUpdate,
        UpdateHiQnetAdapter,
        GetHiQnetAdapter,
        PresetSyncKey,
        SelfHealedNodes,
        UnloadedDeviceList,
        ServerInRunVenueMode,
    }

    public enum TreeItemType
    {
        Venue,
        Discovered,
        Link,
        Preset,
        AppNode,
        RoomCombine,
        Product,
        Folder,
        Device,
    }

    [Flags]
    public enum ZoneItemProperties
    {
        /// <summary>
        /// Sixteen single-bit flags from 1 to 32768, so every property combined is 65535; there is
        /// no member for 0.
        /// </summary>
        [Description("BEHAVIOR")]
        Behavior = 1,
        [Description("")]
        EncoderBehavior = 2,
        [Description("MIN VALUE (%)")]
        MinValuePercentage = 4,
        [Description("MAX VALUE (%)")]
        MaxValuePercentage = 8,
        [Description("INVERSE")]
        Inverse = 16,
        [Description("MOMENTARY")]
        Momentary = 32,
        [Description("NOTE")]
        Note = 64,
        [Description("ENABLE")]
        Enable = 128,
        [Description("METER / TIMEOUT")]
        MeterTimeout = 256,
        [Description("ON COLOR")]
        OnColor = 512,
        [Description("OFF COLOR")]
        OffColor = 1024,
        [Description("LABEL")]
        Label = 2048,
        [Description("LABEL COLOR")]
        LabelColor = 4096,
        [Description("ON TIMEOUT")]
        OnTimeout = 8192,
        [Description("OFF TIMEOUT")]
        OffTimeout = 16384,
        [Description("INPUT VALUE")]
        InputValue = 32768,
    }

    public enum SubConfigurationIOType
    {
        Input,
        Output
    }

    public enum SvFieldType
    {
        TextBox,
        ComboBox,
        /// <summary>
        /// Unknown is 2, so an unset field reads as TextBox rather than Unknown.
        /// </summary>
        Unknown
    }
}
