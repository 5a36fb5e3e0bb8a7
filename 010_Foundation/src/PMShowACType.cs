namespace Foundation
{
  /// <summary>
  /// Show AC power held either peak or frozen
  /// </summary>
  public enum PMShowACType
  {
    /// <summary>
    /// Max or min AC display.
    /// </summary>
    PMMaxAC,
    PMMinAC,
    VoltmeterAC,
    MaxAC = PMMaxAC,
    MinAC = PMMinAC,
  }
}
