/*
 * Pairs an integer slot number with an IAKG4Node device, both settable.
 */
using Foundation.Interfaces;
using Foundation.Interfaces.VELROVEL;

namespace Foundation
{
    public interface ISlotInformation
    {
        int Slot { get; set; }
        IAKG4Node Device { get; set; }
    }
}
