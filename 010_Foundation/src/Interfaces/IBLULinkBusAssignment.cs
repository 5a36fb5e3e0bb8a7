/*
 * Holds a selected object, its type and display name, and produces unique id strings for a given
 * number of channels.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IBLULinkBusAssignment 
    {
        uint PoType { get; set; }
        string DisplayName { get; set; }
        IWirableViewModel SelectedPo { get; set; }
        List<string> GetUniqueIds(IWirableObject poObject, int numberofChannels);
    }
}
