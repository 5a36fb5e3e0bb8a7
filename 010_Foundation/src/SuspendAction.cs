using System.Collections.Generic;


namespace Foundation
{
    /// <summary>
    /// Counts nested suspensions for each action type in one static array shared across the
    /// process. An action stays suspended until every instance of its type has been disposed.
    /// </summary>
    public class SuspendAction : System.IDisposable
    {
        public enum SuspendActionType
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
            Actions,
            AllClicks,
            AllDockingNotifications,
            AllEvents,
            AllExceptScreenRedraw,
            AllNodeMessageSends,
            AutoSaveOps,
            AutoZoom,
            BatchProcessingSuspend,
            BatchProcessingSuspended,
            BeingSerialized,
            COLLECTION_ITEM_DELETE,
            Canvas,
            CanvasSelection,
            ChangingWorkspaceEvents,
            CheckLicense,
            CircuitContainerRefresh,
            CircuitContainerSizeRefresh,
            CloseVenue,
            CoalescedDimmingCurveCalculation,
            Constructor,
            ContainerAddingControls,
            ContentsChanged,
            ContextRecalc,
            ControlPropertyChanged,
            CopyAndPaste,
            CrossoverSlopePreferenceDropDownSaving,
            CrossoverTypePreferenceDropDownSaving,
            CtxMenu,
            CursorAnimate,
            DELETION_OF_ELEMENTS,
            DeleteActionsSuspended,
            DeletingEverything,
            Deserialization,
            DeviceCountProcessing,
            DeviceRefresh,
            DeviceSettingsRequest,
            DimmingCurveCalculation,
            DirtyFlag,
            DuringBufferMerge,
            DuringDeserializationProcess,
            EQParametric,
            EditCommands,
            EventPublication,
            EventWiring,
            ExceptionTracker,
            FileLoadBatchProcessing,
            FileLoading,
            FirmwareUpgrade,
            FolderClick,
            GENERATING_NEW_VENUE,
            GarbageCollectionSuspend,
            GrabBar,
            HighpassSlopePreferenceDropDownSaving,
            HistoryRecord,
            InitSiteInProgress,
            InteractivelyMoving,
            Keyboard,
            LaunchValueEditPopupNoDrag,
            LinkStoreQuickClip,
            Loading,
            LowpassSlopePreferenceDropDownSaving,
            MakeDirtyWarningDialog,
            ModelUpdateRequests,
            Muting,
            NameNormalization,
            NodeInitialization,
            PROPERTY_GRID,
            PresetLoad,
            Processing,
            ProcessingOfHiQnetLinkEvents,
            PromptToSave,
            PropertyChanged,
            PropertyChanging,
            PropertyUpdates,
            ROUTING,
            RebuildingFile,
            RedBack,
            Refresh,
            ResetAllSV,
            ResetGraphOnClear,
            RevertRecovery,
            RibbonStateChanged,
            RunBlockActionsSuspended,
            SELECTION,
            SKIP_CAN_MATCH_ON_ADD,
            START_STOP_NETWORK,
            SVLinking,
            ScreenSelection,
            Selection,
            SelectionEvents,
            SelectionSuspended,
            SelectionSynchronizationAndChangeIndication,
            SerializeAll,
            SettingLightingDuringModeChange,
            SettingsChanged,
            SpeakerCollectionViewerRefresh,
            StateMachine,
            SubscriptionServices,
            SurfaceConfigurationWriteToFileExplorerBroadcast,
            SuspendFocusChange,
            SwapControlFromToHidden,
            Throw,
            UNMATCHED,
            UndoRedo,
            UndoSuspended,
            UpdateLinkActionsSuspended,
            VALIDATION,
            VENUE_DEVICE_DELETION,
            VenueActiveItemChanged,
            VenueExplorerSaving,
            VenueModelLoading,
            VenuePerturbation,
            VenueViewDeviceFilling,
            VenueViewUpdateProcessing,
            ViewModelDeviceCountChanged,
            WIRE_GROUP,
            WindowControlManagerMessages,
            // Other spellings of the members above; placed last so the counters stay numbered 0 to N-1.
            CompileReport = COMPILER_REPORT,
        }

        static SuspendAction()
        {
            // There is one counter per enum member, indexed by the member's value. Members must
            // therefore stay numbered 0 to N-1, without explicit values.
            _actionIndex = new int[System.Enum.GetValues(typeof(SuspendAction.SuspendActionType)).Length];
        }
        
        public SuspendAction(SuspendAction.SuspendActionType actionToSuspend)
        {
            _actionIndex[(int)actionToSuspend]++;
            _actionType = actionToSuspend;
        }

        public virtual void Dispose()
        {
            // A second Dispose finds INVALID and returns, so each instance decrements its counter
            // at most once.
            if (SuspendAction.SuspendActionType.INVALID == _actionType)
            {
                return;
            }

            _actionIndex[(int)_actionType]--;

            // Only the instance that brings its count to zero triggers FinalDispose. For example,
            // two nested holds take the count to 1 and then 2. The inner Dispose leaves 1, and the
            // outer one reaches 0 and runs FinalDispose.
            if (0 == _actionIndex[(int)_actionType])
            {
                FinalDispose();
            }

            _actionType = SuspendAction.SuspendActionType.INVALID;
        }

        public static bool ActionIsSuspended(SuspendActionType actionType)
        {
            return (_actionIndex[(int)actionType] != 0);
        }

        public static void DebugSuspend()
        {
            for (int tmpIndex = 0; tmpIndex < _actionIndex.Length; tmpIndex++)
            {
                int stateOfSuspend = _actionIndex[tmpIndex];
            }
        }

        /// <summary>
        /// Hook for subclasses. It runs on the last instance of a type to be disposed, once per
        /// suspension period.
        /// </summary>
        public virtual void FinalDispose()
        {

        }

        protected SuspendActionType _actionType;
        protected static int[] _actionIndex;
    }

    /// <summary>
    /// Holds back compiling. Devices registered with AddVD get ConfigHasChanged once the last hold
    /// is released.
    /// </summary>
    public class HoldCompile : SuspendAction
    {
        public HoldCompile()
            : base(SuspendAction.SuspendActionType.LONDON_COMPILE_HOLD)
        {
        }

        public override void FinalDispose()
        {
            base.FinalDispose();

            foreach (var vd in _NeedsCompiling)
            {
                vd.ConfigHasChanged();
            }

            // The list is cleared after the loop, so each device is notified once per release.
            _NeedsCompiling.Clear();
        }

        public static bool IsSuspended()
        {
            return (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.LONDON_COMPILE_HOLD));
        }

        public static void AddVD(Foundation.Interfaces.IAudioVirtualDevice vd)
        {
            // Duplicates are detected by reference, so a device is notified once however often it
            // is added.
            foreach (var otherVD in _NeedsCompiling)
            {
                if (otherVD == vd)
                {
                    return;
                }
            }

            _NeedsCompiling.Add(vd);
        }

        private static List<Foundation.Interfaces.IAudioVirtualDevice> _NeedsCompiling = new List<Foundation.Interfaces.IAudioVirtualDevice>();
    }
}
