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
    Active = PMOn,
    On = PMOn,
    Default = PMOn,
    PreventSound = PMOn,
    PreventSoundAcrossApplication = PMOn,
    Inactive = PMOff,
    Off = PMOff,
    MuteAlerts = PMOff,
  }
}
