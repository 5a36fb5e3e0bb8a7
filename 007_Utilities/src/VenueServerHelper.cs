using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Counts the server devices among the venue's nodes and applies the rule that a venue
    /// holds at most one Contrio server.
    /// </summary>
    public class VenueServerHelper
    {
        private static VenueServerHelper _instance;

        public static VenueServerHelper Instance
        {
            get { return _instance ?? (_instance = new VenueServerHelper()); }
        }

        private IEnumerable<IHiQnetServerDevice> Servers
        {
            get
            {
                var aggregator = ServiceLocator.Instance.GetService<INodeAggregator>();
                return aggregator == null || aggregator.VenueNodes == null
                    ? Enumerable.Empty<IHiQnetServerDevice>()
                    : aggregator.VenueNodes.OfType<IHiQnetServerDevice>();
            }
        }

        public int GetVenueServerCount()
        {
            return Servers.Count();
        }

        public bool AtLeastOneServerExists()
        {
            return Servers.Any();
        }

        public void PickNewMarkerForServers(string reason)
        {
            foreach (var server in Servers.ToList())
            {
                ((IHaveConfigurationMarker)server).PickNewMarker(reason);
            }
        }

        /// <summary>
        /// False when a device of the given class may not be added because it is a Contrio server
        /// and the venue already has a server; the warning is shown then if asked for.
        /// </summary>
        public bool ValidateAndShowServerAddWarning(ushort classId, bool showWarning = true)
        {
            if (!RALRAREXNodeIDHelpers.IsContrioServer(classId) || !AtLeastOneServerExists())
            {
                return true;
            }
            if (showWarning)
            {
                TeltaNexCommon.ShowContrioServerAddRestrictionDialog();
            }
            return false;
        }
    }

    public static partial class TeltaNexCommon
    {
        public static void ShowContrioServerAddRestrictionDialog()
        {
            WPFMessageBox.Show("Add Server", "A venue can hold only one server; the Contrio server was not added.",
                WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
        }
    }
}
