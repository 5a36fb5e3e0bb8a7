/*
 * Hub device view model contract with association and selection flags.
 */
namespace Foundation.Interfaces
{
    public interface IAKGHubDeviceViewModel : IDeviceViewModel
    {
        bool IsHubAssociated { get; set; }

        bool IsHubSelected { get; set; }
    }
}
