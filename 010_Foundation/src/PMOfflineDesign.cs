namespace Foundation
{
  /// <summary>
  /// Offline main screen tools (offline)
  /// </summary>
  public enum PMOfflineDesign
  {
    /// <summary>
    /// Offline design tools.
    /// </summary>
    PMAddArrayTemplates,
    PMAddSpeakers,
    PMAddAmplifiers,
    PMSetSpeakerTunings,
    PMAccessControlHidePanes,
    ResetArea,
    ResetTopology,
    AddLoadDevice,
    AddAmplifier,
    TuneSpeakers,
    AddPassiveDevices,
    None,
    LineArray,
    Panning,
    AudioMatrix,
    Idle,
    ArrayTemplate,
    Speakers,
    Amplifiers,
    SpeakerTunings,
    Drop,
    Presets,
    Conceptual_Design,
    Circuiting,
    Muting,
    TRAPS,
    Configure,
    Amplify,
    ShowMode,
    DefiningCircuits,
    Entered,
    Exited,
    ChangingArrayType,
    UpdatingDesign,
    RootMode,
    OfflineDesignMode,
    OfflineDesignOLMode,
    OfflineDesignSSMode,
    OfflineDesignARMode,
    OfflineDesignSearchMode,
    DesignModeOff,
    DesignModeIdle,
    DesignModeMovingDevices,
    DesignModeDrawingZone,
  }
}
