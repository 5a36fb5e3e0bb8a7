namespace Foundation
{
  public enum PMRunShow
  {
    /// <summary>
    /// Run-show views; None is 0.
    /// </summary>
    None,
    PMSystemMeters,
    PMCircuitMeters,
    PMLoad,
    PMSystemThermal,
    PMCircuitThermal,
    PMSystemAC,
    PMCircuitAC,
    PMSystemHealth,
    PMInputPriority,
    PMAESStatus
  }
}
