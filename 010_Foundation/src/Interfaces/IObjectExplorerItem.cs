/*
 * An explorer item keyed by venue element and holding an ISVParent, with device access, an object
 * address and Populate.
 */
using Utilities;


namespace Foundation.Interfaces
{
    public interface IObjectExplorerItem : IExplorerItemViewModel<IVenueElementKey, ISVParent>
    {
        bool HasDeviceAccess { get; }
        IQNetAddress ObjectAddress { get; }

        void Populate();
    }
}
