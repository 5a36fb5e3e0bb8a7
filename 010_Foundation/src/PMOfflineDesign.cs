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
    PMAccessControlHidePanes
  }
}
