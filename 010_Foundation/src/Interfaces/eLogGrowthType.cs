/*
 * ClearOld is 0 and the default, which LogPrefs also sets explicitly.
 */
namespace Foundation.Interfaces
{
    public enum eLogGrowthType
    {
        ClearOld,
        Continuous,
    }
}
