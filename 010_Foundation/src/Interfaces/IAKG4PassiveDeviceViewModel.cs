/*
 * Passive device view model contract exposing a band name, and slot and hub as property items.
 */
using Foundation.Interfaces.VELROVEL;

namespace Foundation.Interfaces
{
    public interface IAKG4PassiveDeviceViewModel : IPassiveDeviceViewModel
    {
        string Band { get; set; }
        IAKGPropertyItem Slot { get; set; }
        IAKGPropertyItem MyHub { get; set; }
    }
}
