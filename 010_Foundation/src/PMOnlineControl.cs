namespace Foundation
{
  /// <summary>
  /// Main screen options for online operations
  /// </summary>
  public enum PMOnlineControl
  {
    /// <summary>
    /// Online control tools.
    /// </summary>
    PMEditGroups,
    PMSelectInputSources,
    PMTestSystem,
    PMCalibrateArrays,
    PMTuneSystem,
    PMMatchAndSyncMode
  }
}
