namespace Foundation
{
  /// <summary>
  /// The modes of operation for the 'pre-show' aka design or build mode
  /// </summary>
  public enum PMPreShowWorkflow
  {
    /// <summary>
    /// Pre-show modes.
    /// </summary>
    PMOfflineDesign,
    PMGoOnline,
    PMOnlineControl
  }
}
