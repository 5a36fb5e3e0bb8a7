namespace Foundation
{
  /// <summary>
  /// Open or blanking out some of the device control buttons
  /// </summary>
  public enum PMShowSoloMode
  {
    /// <summary>
    /// Show or hide buttons.
    /// </summary>
    PMShow,
    PMHide,
    Isolated,
    PMShowSolo = PMShow,
    Idle = PMHide,
  }
}
