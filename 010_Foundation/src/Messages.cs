/*
 * Declares two message classes for the event aggregator; only DeviceDetailsMessage carries data.
 */
using Caliburn.Micro;
using Foundation.Interfaces.Venue;

namespace Foundation
{
    public class DeviceDetailsMessage
    {
        public IScreen DeviceDetailsViewModel;
    }

    public class NodeAddressChangedMessage
    {
    }
}
