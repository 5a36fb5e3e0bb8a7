namespace Foundation
{
  /// <summary>
  /// Can a user select multiple inputs or just one
  /// </summary>
  public enum PMSoloMode
  {
    /// <summary>
    /// Multiple or solo input selection.
    /// </summary>
    PMMultiple,
    PMSolo,
    Deselect,
    ReadOnly,
    SoloSelection,
    DynamicSolo,
    Inactive,
    Active,
    Off,
    On,
  }
}
