namespace Foundation
{
  /// <summary>
  /// The where hide theartrical tuning is active
  /// </summary>
  public enum PMMuteProtection
  {
    /// <summary>
    /// Mute protection on or off.
    /// </summary>
    PMOn,
    PMOff,
    PreventSoundAcrossApplication,
    PreventSound,
    Default,
    MuteAlerts,
    Active,
    Inactive,
    On,
    Off,
  }
}
