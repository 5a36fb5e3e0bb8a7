/*
 * Meter sub-modes 0 to 7. Each short alias, such as Output (1) or InputVsThermal (6), equals one
 * PM member; A_Meters (7) has no alias.
 */
namespace Foundation
{
  public enum PMRunShowMeterSubModeType
  {
    None,
    PMSystemMetersOutput,
    PMSystemMetersInput,
    PMCircuitMetersOutput,
    PMCircuitMetersInput,
    PMNonMetersOutput,
    PMNonMetersInput,
    A_Meters,
    Undefined = None,
    Output = PMSystemMetersOutput,
    Input = PMSystemMetersInput,
    OutMeters = PMCircuitMetersOutput,
    InMeters = PMCircuitMetersInput,
    OutVsThermal = PMNonMetersOutput,
    InputVsThermal = PMNonMetersInput,
  }
}
