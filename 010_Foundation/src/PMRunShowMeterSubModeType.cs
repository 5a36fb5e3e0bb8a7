namespace Foundation
{
  public enum PMRunShowMeterSubModeType
  {
    /// <summary>
    /// Meter sub-modes; None is 0.
    /// </summary>
    None,
    PMSystemMetersOutput,
    PMSystemMetersInput,
    PMCircuitMetersOutput,
    PMCircuitMetersInput,
    PMNonMetersOutput,
    PMNonMetersInput,
    A_Meters,
    Output,
    OutMeters,
    Input,
    InMeters,
    Undefined,
    OutVsThermal,
    InputVsThermal,
  }
}
