/*
 * RegularCustomPanel is 0 and the default; Basic, Windows and Standard follow as 1 to 3.
 */
namespace Foundation.Interfaces
{
    public enum CustomPanelTypes
    {
        RegularCustomPanel,
        Basic,
        Windows,
        Standard,
    }
}
