/*
 * Keeps process-wide counters that mark named activities as suspended while a SuspendAction is
 * alive. Creating an instance raises the counters for its type and Dispose lowers them, so a using
 * block keeps the type suspended for its duration, and nested holds of the same type stack. Any
 * code can ask ActionIsSuspended whether every counter for a type is above zero. A subclass learns
 * through FinalDispose when a hold it owned is released. HoldCompile uses that hook to defer work:
 * devices queued with AddVD get ConfigHasChanged called on them when a hold ends.
 */
using System.Collections.Generic;


namespace Foundation
{
    public class SuspendAction : System.IDisposable
    {
        /// <summary>
        /// The members before Actions take consecutive values starting at INVALID = 0, all below
        /// 0x100, and each owns one counter. The members assigned 1L &lt;&lt; n each own one bit,
        /// so they can be combined with each other and with one numbered member.
        /// </summary>
        public enum SuspendActionType : long
        {
            INVALID,
            CIRCUIT_UPDATING,
            AUTO_FRONT_FILL_GROUPING,
            LOADING_FROM_XML,
            ZOOM_TO_FIT,
            USER_VERIFIED_CIRCUIT_CHANGES,
            LAC_EQ_SV_CLEARING,
            LONDON_COMPILE,
            ADD_UNDO_ACTION,
            PICK_LONDON_MARKER,
            LOGIC_SIMULATION,
            PRESETS_GENERATING_UNDO_XML,
            IDLE_METHOD_MANAGER,
            VE_REFRESH,
            DOCK_WIRES,
            COMPILER_REPORT ,
            BATCH_PROCESSING,
            LONDON_COMPILE_HOLD,
            PROPERTY_GRID_REFRESH,
            SELECTION_REFRESH,
            MAIN_WINDOW_METER_REFRESH,
            WIRING_UPDATES,
            COPY_PANEL_CHANGES_TO_SAVED_XML,
            ADD_DEVICE_MODE_RESTRICTIONS,
            RESET_GALLERY,
            UNNECESSARY_ACTION_FOR_FILE_NEW,
            UNNECESSARY_ACTION_FOR_RESUME,
            AUTO_SAVE,
            NOTIFY_PRESET_REMOVAL,
            NOTIFY_PRESET_NAME_CHANGE,
            PRESET_SELECTION,
            UPDATE_TPC_RIBBON,
            UNDO_NOTIFICATION,
            REMOVE_BUDDY_OBJECTS,
            UPDATE_LOGIC_PROPERTIES_ON_DOCKS_CHANGED,
            UPDATE_CAPSULE_POSITIONS,
            UPDATE_STREAMS,
            SUSPEND_DONT_SEND_DATA_TO_MODELS,
            NOTIFY_PRESET_GROUP_NAME_CHANGE,
            CREATE_UNDO_FOR_SELECTED_PRESET_GROUP,
            CREATE_UNDO_FOR_RECALL_PRESET,
            SYNC_IN_PROGRESS,
            LOADING_LINKS,
            TRY_CLOSE_APP,
            SV_ORGANIZER_SORT,
            LOADING_VENUE,
            SELECTING_WIRES,
            OPEN_WIRE_SURFACE,
            CLOSE_WIRE_SURFACE,
            CAN_MATCH_DEVICE_CHECK,
            RUN_ORDER_GUI_UPDATE,
            SORT_SURFACE_OBJECTS_BY_Z_ORDER,
            HiQNET_SERVER_MARKER_PICK,
            LOAD_STARTUP_FILE,
            SHOW_MAIN_WINDOW,
            SELFHEALING_SERVICE_START_STOP,
            FIRMWARE_UPDATE_DIALOG,
            SAVE_TO_DEVICE_NETWORK_WHILE_GO_ONLINE,
            ENABLE_MAIN_WINDOW,
            PASTE_ITEMS,
            DELETE_ITEMS,
            CLOSE_WIRABLE_OBJECT_PANEL,
            COMBINABLE_GROUP_REMOVAL,
            COMBINABLE_GROUP_UI_UPDATES,
            COMBINABLE_ROOM_REMOVAL,
            AUTO_ADD_DISCOVERED_DEVICES,
            CREATING_DUPLICATE_PANEL_ID,
            ZORDER_MODIFICATION,
            LOG_WARNING,
            FILE_LOAD_FAIL_DIALOG,
            LUA_CALLBACK_EXECUTION,
            SV_DATA_EQUALITY_COMPARE,
            APP_NODE_ADDRESS_CHANGE,
            UNDO_MODIFY_NODE,
            UPDATE_SIGNAL_NAME_OVERRIDES,
            REPLACE_WINDOW_TABS,
            HANDLE_DROP_ON_ZOOM_DRAG_CANVAS,
            DONT_PRUNE_BAD_WIRE_CONNECTIONS,
            DELAYED_SERIALIZATION,
            SOUNDWEB_HYPHEN_NAME_PICKING,
            UNNECESSARY_ACTION_FOR_APP_CLOSING,
            LOG_SESSION_USER_CHANGE,
            LOADING_FROM_DEVICE_XML,
            CLEAN_UP_VENUE,
            DOING_AMPLIFICATION,
            UPDATE_MUTE_MEDIATOR,
            UPDATE_CIRCUIT_METERS,
            All,
            AddPastedItems,
            AccessControl,
            AccessControlLogOff,
            AllClicks,
            AllDockingNotifications,
            AllEvents,
            AllExceptScreenRedraw,
            AllNodeMessageSends,
            AutoSaveOps,
            BatchProcessingSuspended,
            COLLECTION_ITEM_DELETE,
            CheckLicense,
            CircuitContainerRefresh,
            CircuitContainerSizeRefresh,
            Constructor,
            ContainerAddingControls,
            ControlPropertyChanged,
            CopyAndPaste,
            DELETION_OF_ELEMENTS,
            DeleteActionsSuspended,
            DeletingEverything,
            Deserialization,
            DeviceCountProcessing,
            DeviceRefresh,
            DirtyFlag,
            DuringBufferMerge,
            EQParametric,
            FileLoadBatchProcessing,
            FileLoading,
            FirmwareUpgrade,
            FolderClick,
            GENERATING_NEW_VENUE,
            InitSiteInProgress,
            LaunchValueEditPopupNoDrag,
            LinkStoreQuickClip,
            Loading,
            Muting,
            NameNormalization,
            PresetLoad,
            Processing,
            ProcessingOfHiQnetLinkEvents,
            PromptToSave,
            PropertyUpdates,
            RebuildingFile,
            Refresh,
            ResetAllSV,
            ResetGraphOnClear,
            RevertRecovery,
            RunBlockActionsSuspended,
            SKIP_CAN_MATCH_ON_ADD,
            START_STOP_NETWORK,
            SVLinking,
            Selection,
            SelectionSuspended,
            SerializeAll,
            SpeakerCollectionViewerRefresh,
            SubscriptionServices,
            SuspendFocusChange,
            SwapControlFromToHidden,
            Throw,
            UndoRedo,
            UndoSuspended,
            UpdateLinkActionsSuspended,
            VENUE_DEVICE_DELETION,
            VenueActiveItemChanged,
            VenueExplorerSaving,
            VenueModelLoading,
            VenuePerturbation,
            VenueViewDeviceFilling,
            VenueViewUpdateProcessing,
            ViewModelDeviceCountChanged,
            WindowControlManagerMessages,
            // Members that callers combine with | are single bits above the numbered ones.
            Actions = 1L << 8,
            AutoZoom = 1L << 9,
            BatchProcessingSuspend = 1L << 10,
            BeingSerialized = 1L << 11,
            Canvas = 1L << 12,
            CanvasSelection = 1L << 13,
            ChangingWorkspaceEvents = 1L << 14,
            CloseVenue = 1L << 15,
            CoalescedDimmingCurveCalculation = 1L << 16,
            ContentsChanged = 1L << 17,
            ContextRecalc = 1L << 18,
            CrossoverSlopePreferenceDropDownSaving = 1L << 19,
            CrossoverTypePreferenceDropDownSaving = 1L << 20,
            CtxMenu = 1L << 21,
            CursorAnimate = 1L << 22,
            DeviceSettingsRequest = 1L << 23,
            DimmingCurveCalculation = 1L << 24,
            /// <summary>
            /// Bit numbers do not follow member order: DuringDeserializationProcess, VALIDATION and
            /// GrabBar take bits 54, 55 and 56. Bits 57 to 63 are unassigned, although Indexes
            /// still maps them.
            /// </summary>
            DuringDeserializationProcess = 1L << 54,
            EditCommands = 1L << 25,
            EventPublication = 1L << 26,
            EventWiring = 1L << 27,
            ExceptionTracker = 1L << 28,
            GarbageCollectionSuspend = 1L << 29,
            GrabBar = 1L << 56,
            HighpassSlopePreferenceDropDownSaving = 1L << 30,
            HistoryRecord = 1L << 31,
            InteractivelyMoving = 1L << 32,
            Keyboard = 1L << 33,
            LowpassSlopePreferenceDropDownSaving = 1L << 34,
            MakeDirtyWarningDialog = 1L << 35,
            ModelUpdateRequests = 1L << 36,
            NodeInitialization = 1L << 37,
            PROPERTY_GRID = 1L << 38,
            PropertyChanged = 1L << 39,
            PropertyChanging = 1L << 40,
            ROUTING = 1L << 41,
            RedBack = 1L << 42,
            RibbonStateChanged = 1L << 43,
            SELECTION = 1L << 44,
            ScreenSelection = 1L << 45,
            SelectionEvents = 1L << 46,
            SelectionSynchronizationAndChangeIndication = 1L << 47,
            SettingLightingDuringModeChange = 1L << 48,
            SettingsChanged = 1L << 49,
            StateMachine = 1L << 50,
            SurfaceConfigurationWriteToFileExplorerBroadcast = 1L << 51,
            UNMATCHED = 1L << 52,
            VALIDATION = 1L << 55,
            WIRE_GROUP = 1L << 53,
            // Other spellings of the members above.
            CompileReport = COMPILER_REPORT,
        }

        static SuspendAction()
        {
            // One counter per numbered member (values below 0x100) and one per single-bit member.
            _actionIndex = new int[0x100 + 64];
        }

        /// <summary>
        /// The counters a type stands for: its numbered member, and one for each bit member that
        /// a combination (A | B) holds.
        /// </summary>
        protected static IEnumerable<int> Indexes(SuspendActionType type)
        {
            // Example: CIRCUIT_UPDATING is 1 and yields index 1 alone. Actions | AutoZoom is
            // 0x300, which has no low byte, and yields 0x108 and 0x109, that is, 264 and 265.
            long value = (long)type;
            if (value < 0x100)
            {
                yield return (int)value;
                yield break;
            }
            // The low byte carries one numbered member, so Actions | CIRCUIT_UPDATING is 0x101 and
            // yields 1 and then 264. Two numbered members cannot be combined, because OR-ing them
            // gives a third value, such as 1 | 2 = 3.
            if ((value & 0xFF) != 0)
            {
                yield return (int)(value & 0xFF);
            }
            for (int bit = 8; bit < 64; bit++)
            {
                if ((value & (1L << bit)) != 0)
                {
                    yield return 0x100 + bit;
                }
            }
        }

        /// <summary>
        /// Each counter the type stands for goes up by one. A combination therefore suspends every
        /// member it holds, and each of them asked about alone reads as suspended.
        /// </summary>
        public SuspendAction(SuspendAction.SuspendActionType actionToSuspend)
        {
            foreach (int index in Indexes(actionToSuspend))
            {
                _actionIndex[index]++;
            }
            // The type is kept so that Dispose lowers the same counters this constructor raised.
            _actionType = actionToSuspend;
        }

        public virtual void Dispose()
        {
            // A second Dispose finds INVALID and returns, so each instance decrements its counters
            // at most once.
            if (SuspendAction.SuspendActionType.INVALID == _actionType)
            {
                return;
            }

            // FinalDispose runs when a counter of this instance comes back to zero. For example,
            // two nested holds take the count to 1 and then 2. The inner Dispose leaves 1, and the
            // outer one reaches 0 and runs FinalDispose.
            bool released = false;
            // For a combination, FinalDispose runs if any one of its counters reaches zero. If
            // Actions is also held elsewhere, disposing Actions | AutoZoom takes AutoZoom to 0 and
            // Actions to 1, and FinalDispose still runs.
            foreach (int index in Indexes(_actionType))
            {
                if (0 == --_actionIndex[index])
                {
                    released = true;
                }
            }
            if (released)
            {
                FinalDispose();
            }

            // This is reset after FinalDispose, so an override can still read _actionType.
            _actionType = SuspendAction.SuspendActionType.INVALID;
        }

        /// <summary>
        /// The result is true only when every counter for the type is above zero. Asking about
        /// Actions | AutoZoom while only Actions is held returns false. Asking about Actions while
        /// Actions | AutoZoom is held returns true.
        /// </summary>
        public static bool ActionIsSuspended(SuspendActionType actionType)
        {
            foreach (int index in Indexes(actionType))
            {
                if (_actionIndex[index] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static void DebugSuspend()
        {
            for (int tmpIndex = 0; tmpIndex < _actionIndex.Length; tmpIndex++)
            {
                int stateOfSuspend = _actionIndex[tmpIndex];
            }
        }

        /// <summary>
        /// An empty hook that Dispose calls when a counter of this instance returns to zero.
        /// Overrides run the work that waited for the suspension to end.
        /// </summary>
        public virtual void FinalDispose()
        {

        }

        /// <summary>
        /// Set by the constructor and reset to INVALID by Dispose.
        /// </summary>
        protected SuspendActionType _actionType;
        /// <summary>
        /// Shared by every instance and subclass, indexed as Indexes describes: 0 to 0xFF for
        /// numbered members and 0x100 plus the bit number for bit members.
        /// </summary>
        protected static int[] _actionIndex;
    }

    /// <summary>
    /// While any HoldCompile is undisposed, LONDON_COMPILE_HOLD reads as suspended.
    /// </summary>
    public class HoldCompile : SuspendAction
    {
        public HoldCompile()
            : base(SuspendAction.SuspendActionType.LONDON_COMPILE_HOLD)
        {
        }

        /// <summary>
        /// This runs only when the outermost nested HoldCompile is disposed, because all of them
        /// share the one LONDON_COMPILE_HOLD counter.
        /// </summary>
        public override void FinalDispose()
        {
            base.FinalDispose();

            foreach (var vd in _NeedsCompiling)
            {
                vd.ConfigHasChanged();
            }

            // The queue is emptied so that each device is notified once and the next hold starts
            // empty.
            _NeedsCompiling.Clear();
        }

        /// <summary>
        /// True while the LONDON_COMPILE_HOLD counter is above zero, whether a HoldCompile or a
        /// plain SuspendAction of that type raised it.
        /// </summary>
        public static bool IsSuspended()
        {
            return (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.LONDON_COMPILE_HOLD));
        }

        /// <summary>
        /// Queues a device at most once, compared by reference. It does not check IsSuspended, so a
        /// device added while no hold is alive waits for the next hold to be released.
        /// </summary>
        public static void AddVD(Foundation.Interfaces.IAudioVirtualDevice vd)
        {
            foreach (var otherVD in _NeedsCompiling)
            {
                if (otherVD == vd)
                {
                    return;
                }
            }

            _NeedsCompiling.Add(vd);
        }

        /// <summary>
        /// Static, so devices queued under any instance are notified by whichever HoldCompile
        /// releases the hold.
        /// </summary>
        private static List<Foundation.Interfaces.IAudioVirtualDevice> _NeedsCompiling = new List<Foundation.Interfaces.IAudioVirtualDevice>();
    }
}
