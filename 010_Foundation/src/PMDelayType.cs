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
    Time,
    Seconds,
    Feet,
    Meters,
  }
}
