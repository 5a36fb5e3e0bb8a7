/*
 * Run-show display modes numbered 0 to 22. The aliases after Rehearse reuse earlier values, with
 * Show, RootMode and Nothing all equal to None (0).
 */
namespace Foundation
{
  public enum PMRunShow
  {
    None,
    PMSystemMeters,
    PMCircuitMeters,
    PMLoad,
    /// <summary>
    /// PMSystemThermal (4) and PMSystemAC (6) have no short alias, unlike their circuit
    /// counterparts.
    /// </summary>
    PMSystemThermal,
    PMCircuitThermal,
    PMSystemAC,
    PMCircuitAC,
    PMSystemHealth,
    PMInputPriority,
    PMAESStatus,
    Frequency,
    Level,
    Limit,
    Mute,
    Delay,
    TimeDelay,
    Stack,
    AdjustLimits,
    AdjustDelayEco,
    AdjustDelayUi,
    Independent_View,
    Rehearse,
    Show = None,
    RootMode = None,
    Nothing = None,
    ShowMeters = PMSystemMeters,
    CircuitMeters = PMCircuitMeters,
    LoadMode = PMLoad,
    CircuitThermalMode = PMCircuitThermal,
    CircuitACMode = PMCircuitAC,
    SystemHealthMode = PMSystemHealth,
    PriorityInputMode = PMInputPriority,
    AESMode = PMAESStatus,
  }
}
