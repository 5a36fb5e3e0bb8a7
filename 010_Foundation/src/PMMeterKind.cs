namespace Foundation
{
  /// <summary>
  /// Designates which value to display for meter readout
  /// </summary>
  public enum PMMeterKind
  {
    /// <summary>
    /// Meter readout value.
    /// </summary>
    PMPeak,
    PMRMS,
    PMGainReduction,
    VRMS,
    Device,
    Peak = PMPeak,
    RMS = PMRMS,
  }
}
