/*
 * Accepts a new value for the meter at a given index.
 */
namespace Foundation.Interfaces
{
    public interface IAcceptManualMeterUpdates
    {
        void UpdateMeter(int index, float newValue);
    }
}
