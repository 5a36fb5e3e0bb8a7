using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;
using Storage.Explorer;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Makes a new link of the parameters selected by the user.
    /// </summary>
    public static class LinkCreationHelper
    {
        /// <summary>
        /// Without a hosting device the user picks one of the devices that take parameter links;
        /// null when none is picked. The link keeps its default name.
        /// </summary>
        public static IHiQnetLinkObject CreateNewLink(Enum linkType, IHiQnetLinkManager hqLinkManager, IHiQnetLinkVirtualDevice hostingVirtualDevice, IEnumerable<IDeviceStateVariable> stateVariables)
        {
            if (hostingVirtualDevice == null)
            {
                ICanHostHiQnetLinks host = HiQnetThingType.STATE_VARIABLE.GetHostDeviceForLink(true, null);
                if (host == null)
                {
                    return null;
                }
                hostingVirtualDevice = host.GetLinkingVirtualDevice();
            }

            return hqLinkManager.CreateNewHiQnetLink(null, linkType, stateVariables.Cast<IHiQnetThing>().ToList(), hostingVirtualDevice, HiQnetThingType.STATE_VARIABLE);
        }
    }
}
