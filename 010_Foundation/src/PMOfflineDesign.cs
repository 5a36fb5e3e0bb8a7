/*
 * Offline design tools and states numbered 0 to 29, followed by aliases that reuse six of those
 * values.
 */
namespace Foundation
{
  /// <summary>
  /// Offline main screen tools (offline)
  /// </summary>
  public enum PMOfflineDesign
  {
    PMAddArrayTemplates,
    PMAddSpeakers,
    PMAddAmplifiers,
    PMSetSpeakerTunings,
    PMAccessControlHidePanes,
    ResetArea,
    ResetTopology,
    LineArray,
    Panning,
    AudioMatrix,
    Idle,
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
    RootMode,
    OfflineDesignMode,
    OfflineDesignOLMode,
    OfflineDesignSSMode,
    OfflineDesignARMode,
    OfflineDesignSearchMode,
    DesignModeOff,
    ArrayTemplate = PMAddArrayTemplates,
    AddLoadDevice = PMAddArrayTemplates,
    /// <summary>
    /// None equals PMAddArrayTemplates (0), so default(PMOfflineDesign) is that tool, not a
    /// separate empty value.
    /// </summary>
    None = PMAddArrayTemplates,
    Speakers = PMAddSpeakers,
    AddPassiveDevices = PMAddSpeakers,
    ChangingArrayType = PMAddSpeakers,
    Amplifiers = PMAddAmplifiers,
    AddAmplifier = PMAddAmplifiers,
    UpdatingDesign = PMAddAmplifiers,
    SpeakerTunings = PMSetSpeakerTunings,
    TuneSpeakers = PMSetSpeakerTunings,
    /// <summary>
    /// DesignModeIdle maps to RootMode (23), not to Idle (10).
    /// </summary>
    DesignModeIdle = RootMode,
    DesignModeMovingDevices = OfflineDesignMode,
    /// <summary>
    /// DesignModeDrawingZone equals PMAddSpeakers (1), as do Speakers and two other aliases.
    /// </summary>
    DesignModeDrawingZone = PMAddSpeakers,
  }
}
