/*
 * Holds the SpecifyHiQnetAddOnAutoAmp preference as a settable boolean flag.
 */
namespace Foundation.Interfaces
{
    public interface IHaveAutoAmplifyPreferences
    {
        bool SpecifyHiQnetAddOnAutoAmp { get; set; }
    }
}
