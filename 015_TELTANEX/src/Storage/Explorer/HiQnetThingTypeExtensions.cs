using System.Linq;
using Caliburn.Micro;
using ControlPanels.ViewModels;
using Foundation;
using Foundation.Interfaces;

namespace Storage.Explorer
{
    public static class HiQnetThingTypeExtensions
    {
        /// <summary>
        /// Asks the user for the venue device that is to host a link of this thing type, among the
        /// devices that take such links (the present host, keyed by currentHostKey, only where
        /// includeCurrentHost is set); null when none is chosen.
        /// </summary>
        public static ICanHostHiQnetLinks GetHostDeviceForLink(this HiQnetThingType thingType, bool includeCurrentHost, IVenueElementKey currentHostKey)
        {
            var candidates = IoC.Get<INodeAggregator>().VenueNodes
                .OfType<ISoundwebLondonNode>()
                .Where(node => node.CanAcceptLinkForHiQnetThingType(thingType)
                               && (includeCurrentHost || !node.Key.Equals(currentHostKey)))
                .ToList();

            var viewModel = new LinkDevicesViewModel(ExplorerSortDescriptions.Alphabetical, candidates);
            IoC.Get<IWindowGovernor>().ShowDialog(viewModel);
            return viewModel.SelectedNode;
        }
    }
}
