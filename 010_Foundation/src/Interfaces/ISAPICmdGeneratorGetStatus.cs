/*
 * Read-only output status: an on flag, a float gain and a noise name.
 */
namespace Foundation.Interfaces
{
    public interface ISAPICmdGeneratorGetStatus
    {
        bool IsOnOutput { get; }
        float GainOutput { get; }
        string NoiseNameOutput { get; }
    }
}
