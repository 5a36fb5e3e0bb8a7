/*
 * Eight named slot colors numbered zero through seven.
 */
namespace PMComponents.ViewModels
{
    public enum SlotColor
    {
        Blue = 0,
        DarkGray = 1,
        Red = 2,
        Green = 3,
        Violet = 4,
        Gold = 5,
        Aqua = 6,
        Orange = 7,
    }
}
