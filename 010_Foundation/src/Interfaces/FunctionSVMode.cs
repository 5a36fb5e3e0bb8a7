/*
 * Four modes numbered 0 to 3 in order; Calculated is the default.
 */
namespace Foundation.Interfaces
{
    public enum FunctionSVMode
    {
        Calculated,
        Controlling,
        Normal,
        RedundancyEnforced,
    }
}
