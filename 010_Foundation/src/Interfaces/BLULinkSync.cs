/*
 * Default is 0 and BluLinkBus01 is 1; an unset value reads Default.
 */
namespace Foundation.Interfaces
{
    public enum BLULinkSync
    {
        Default,
        BluLinkBus01,
    }
}
