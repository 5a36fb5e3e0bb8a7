/*
 * LED colours with explicit codes 0 to 3; each Description text matches its member name.
 */
using System.ComponentModel;

namespace Foundation
{
    public enum LedColour
    {
        [Description("Off")] Off = 0x00,
        [Description("Red")] Red = 0x01,
        [Description("Green")] Green = 0x02,
        [Description("Amber")] Amber = 0x03
    }
}
