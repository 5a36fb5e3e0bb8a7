namespace Foundation
{
  /// <summary>
  /// Designate the type of meter being displayed - input or output meter
  /// (plutus has no input/output metering, only peak)
  /// </summary>
  public enum PMMeterType
  {
    /// <summary>
    /// Input or output meter.
    /// </summary>
    PMInput,
    PMOutput,
    GainReduction,
    Forensic,
    Input = PMInput,
    Output = PMOutput,
  }
}
