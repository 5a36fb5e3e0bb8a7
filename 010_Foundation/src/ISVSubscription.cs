/*
 * Holds a subscription's source and destination addresses, rate and ID, all settable.
 */
using Utilities;

namespace Foundation
{
    public interface ISVSubscription
    {
        IQNetAddress Src { get; set; }
        IQNetAddress Dest { get; set; }
        ushort Rate { get; set; }
        ushort ID { get; set; }
    }
}
