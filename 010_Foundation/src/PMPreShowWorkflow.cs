namespace Foundation
{
  /// <summary>
  /// The modes of operation for the 'pre-show' aka design or build mode
  /// </summary>
  public enum PMPreShowWorkflow
  {
    /// <summary>
    /// Pre-show modes.
    /// </summary>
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
    Idle,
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
    Default,
    DeviceSyncWorkflow,
    MuteProtection,
    SoloMode,
    Normal,
    Offline_Design,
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
    RootMode,
    OnlineControl,
    Mode,
    Offline,
    Synchronize,
    Online,
    Preconfiguring,
    NetworkIdle,
    SystemIdentification,
  }
}
