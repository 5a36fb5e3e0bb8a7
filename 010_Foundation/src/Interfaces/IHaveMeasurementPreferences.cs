/*
 * Settable flag controlling whether the measurement tab is enabled.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHaveMeasurementPreferences
    {
        bool IsMeasurementTabEnabled { get; set; }
    }
}
