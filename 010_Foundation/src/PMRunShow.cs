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
    PMAESStatus,
    Show,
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
    RootMode,
    ShowMeters,
    CircuitMeters,
    LoadMode,
    CircuitThermalMode,
    CircuitACMode,
    SystemHealthMode,
    PriorityInputMode,
    AESMode,
    Nothing,
  }
}
