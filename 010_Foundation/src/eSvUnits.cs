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
    }
}
