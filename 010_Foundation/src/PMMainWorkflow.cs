namespace Foundation
{
  /// <summary>
  /// The main operation modes of performance manager
  /// </summary>
  public enum PMMainWorkflow
  {
    /// <summary>
    /// Top-level modes.
    /// </summary>
    PMPreShow,
    PMRunShow,
    PMMeasurementShow
  }
}
