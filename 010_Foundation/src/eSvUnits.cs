/*
 * Members number from zero in declared order, so inserting one shifts later values.
 */
namespace Foundation
{
    public enum eSvUnits
    {
        Hertz,
        Gain,
        NAME,
        eBandwidthUnit,
        Filter,
        UnitNumber,
        eUnitString_0,
        Frequency_Hz,
        Gain_dB,
        NoUnits,
        UNITS,
    }
}
