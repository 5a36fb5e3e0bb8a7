namespace Foundation
{
  /// <summary>
  /// Sets whether pink noise is heard before running
  /// </summary>
  public enum PMPrefMsrmt
  {
    /// <summary>
    /// OFF is 0 and ON is 1.
    /// </summary>
    OFF,
    ON,
    Interval,
    Visible = ON,
    Enabled = ON,
    NotVisible = OFF,
    Disabled = OFF,
  }
}
