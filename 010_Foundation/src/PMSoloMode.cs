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
    ReadOnly,
    Active = PMSolo,
    On = PMSolo,
    SoloSelection = PMSolo,
    Inactive = PMMultiple,
    Off = PMMultiple,
    DynamicSolo = PMMultiple,
    Deselect = PMMultiple,
  }
}
