/*
 * Device view model contract adding hub association and selection flags, plus slot index and
 * selected hub as property items.
 */
using Foundation.Interfaces.VELROVEL;

namespace Foundation.Interfaces
{
    public interface IAKG4DeviceViewModel : IDeviceViewModel
    {
        bool IsHubAssociated { get; set; }
        bool IsHubSelected { get; set; }
        IAKGPropertyItem SlotIndex { get; set; }
        IAKGPropertyItem SelectedHUB { get; set; }

    }
}
