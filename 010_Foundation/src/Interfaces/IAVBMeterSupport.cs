/*
 * Whether an AVB meter is visible, and the percentage value it shows.
 */
namespace Foundation.Interfaces
{
    public interface IAVBMeterSupport
    {
        bool IsAVBMeterVisible { get; }
        double AVBPercentageValue { get; }
    }
}
