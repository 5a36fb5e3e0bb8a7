using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using Storage.Explorer;

namespace ControlPanels
{
    /// <summary>
    /// Makes a new parameter link of the selected parameters, hosted on the device given or, when
    /// none is, on the device the user picks.
    /// </summary>
    public static class LinkCreationHelper
    {
        private const string LinkNameRoot = "Link";

        /// <summary>
        /// Null when no host is picked or the link could not be made.
        /// </summary>
        public static IHiQnetLinkObject CreateNewLink(StateVariableLinkTypes linkType, IHiQnetLinkManager linkManager, ICanHostHiQnetLinks host, List<IDeviceStateVariable> stateVariables)
        {
            host = host ?? HiQnetThingType.StateVariable.GetHostDeviceForLink(true, null);
            if (host == null)
            {
                return null;
            }
            return linkManager.CreateNewHiQnetLink(NewLinkName(linkManager), linkType, stateVariables, host.GetLinkingVirtualDevice(), HiQnetThingType.StateVariable);
        }

        /// <summary>
        /// "Link 1", or the first numbered name that no link has.
        /// </summary>
        private static string NewLinkName(IHiQnetLinkManager linkManager)
        {
            var names = new HashSet<string>(linkManager.GetAllLinkObjects().Select(link => link.Name));
            int n = 1;
            while (names.Contains(string.Format("{0} {1}", LinkNameRoot, n)))
            {
                n++;
            }
            return string.Format("{0} {1}", LinkNameRoot, n);
        }
    }
}
