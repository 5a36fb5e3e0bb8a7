

/*
 * Device view model with a flag for whether the mode allows readdressing the node ID.
 */
namespace Foundation.Interfaces
{
    public interface IActiveDeviceViewModel : IDeviceViewModel
    {
         bool IsModeOKToReaddressNodeID { get; set; }
    }
}
