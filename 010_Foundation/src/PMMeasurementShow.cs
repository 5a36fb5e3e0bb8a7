namespace Foundation
{
  /// <summary>
  /// Main measurement show operation modes
  /// </summary>
  public enum PMMeasurementShow
  {
    /// <summary>
    /// None means no measurement.
    /// </summary>
    None,
    MsrmtSpecRTA,
    MsrmtXferMagnitude,
    MsrmtXferDelay
  }
}
