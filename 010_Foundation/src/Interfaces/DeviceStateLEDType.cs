/*
 * Off is 0, so an unset LED type reads Off.
 */
namespace Foundation.Interfaces
{
    public enum DeviceStateLEDType
    {
        Off,
        ShowMatched,
        ShowUnMatched,
        BlinkingGreen,
        Green,
        Red,
        Enabled,
    }
}
