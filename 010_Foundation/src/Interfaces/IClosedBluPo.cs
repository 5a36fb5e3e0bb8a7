/*
 * Updates routing from a list of routed channel names.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IClosedBluPo
    {
        void UpdateRouting(List<string> routedChannels);
    }
}
