namespace Foundation
{
  /// <summary>
  /// Identifies the type of delay measurement being used.
  /// </summary>
  public enum PMDelayType
  {
    /// <summary>
    /// Units for delay.
    /// </summary>
    PMSeconds,
    PMFeet,
    PMMeters,
    Alignment,
    PerBand,
    Time = PMSeconds,
    Seconds = PMSeconds,
    Feet = PMFeet,
    Meters = PMMeters,
  }
}
