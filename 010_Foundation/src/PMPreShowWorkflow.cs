/*
 * Pre-show workflow states numbered 0 to 42, with aliases on PMOfflineDesign (0) and
 * PMOnlineControl (2). Inside this enum, PMOfflineDesign names the member, not the enum type of
 * that name.
 */
namespace Foundation
{
  /// <summary>
  /// The modes of operation for the 'pre-show' aka design or build mode
  /// </summary>
  public enum PMPreShowWorkflow
  {
    PMOfflineDesign,
    PMGoOnline,
    PMOnlineControl,
    Modify,
    Create,
    Load,
    EnterPMAutomaticallyRouting,
    EnterPMManuallyRouting,
    EnterPMOffline,
    Start,
    Setup,
    Matching,
    DesignDownload,
    OfflineDevices,
    MatchAndSyncDevices,
    CheckDeviceState,
    Design,
    AutoMatch,
    PreShowLoadingFile,
    PreShowLoadedFile,
    PreShowSavingFile,
    NetworkSync,
    CommissioningSync,
    /// <summary>
    /// Default is 23; default(PMPreShowWorkflow) is PMOfflineDesign (0), not this member.
    /// </summary>
    Default,
    DeviceSyncWorkflow,
    MuteProtection,
    SoloMode,
    Normal,
    Device_Setup,
    ProgramOptionsSetting,
    ScreenDesignActive,
    Calibration,
    PreShow,
    RuntimeDevices,
    Inventory,
    SystemScan,
    WorkspaceEditing,
    PreAnalyzing,
    Mode,
    Synchronize,
    Preconfiguring,
    NetworkIdle,
    SystemIdentification,
    RootMode = PMOfflineDesign,
    Offline = PMOfflineDesign,
    Offline_Design = PMOfflineDesign,
    OnlineControl = PMOnlineControl,
    /// <summary>
    /// Online equals PMOnlineControl (2), not PMGoOnline (1).
    /// </summary>
    Online = PMOnlineControl,
    /// <summary>
    /// Idle is 0, unrelated to NetworkIdle (41).
    /// </summary>
    Idle = PMOfflineDesign,
  }
}
