/*
 * Provides one launcher object for the AVB health panel, the scheduler and the event log, and
 * installs itself as the application-wide LaunchPanelFunctions when constructed. The scheduler and
 * event log go through the injected services. The health panel instead resolves its window
 * governor, panel and node aggregator from the IoC container on each call.
 */
namespace ControlPanels.ViewModels
{
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using System.Linq;
    using Utilities;

    /// <summary>
    /// Launch panel functions viewmodel class
    /// </summary>
    public class LaunchPanelFunctionViewModel : ILaunchPanelFunctions
    {
        /// <summary>
        /// The tools view model
        /// </summary>
        private readonly IToolsViewModel _toolsViewModel;

        /// <summary>
        /// The Display Event Log from console
        /// </summary>
        private readonly IDisplayEventLog _displayEventLog;

        private readonly IWindowGovernor _windowGovernor;

        /// <summary>
        /// Initializes a new instance of <see cref="LaunchPanelFunctionViewModel" /> class
        /// </summary>
        /// <param name="toolsViewModel">The tools view model</param>
        public LaunchPanelFunctionViewModel(IToolsViewModel toolsViewModel, IDisplayEventLog displayEventLog, IWindowGovernor windowGovernor)
        {
            // All three dependencies are required. A null throws ArgumentException before the
            // assignment below, so a failed construction never becomes the registered launcher.
            if (toolsViewModel == null || displayEventLog == null || windowGovernor == null)
            {
                throw new System.ArgumentException("LaunchPanelFunction Contructor");
            }

            this._toolsViewModel = toolsViewModel;
            this._displayEventLog = displayEventLog;
            this._windowGovernor = windowGovernor;
            // Assigning the static property replaces any previously registered launcher with this
            // instance.
            TeltaNexApplication.LaunchPanelFunctions = this;
        }

        /// <summary>
        /// Launch AVB Health Panel
        /// </summary>
        public void LaunchAVBHealthPanel()
        {
            // If any of these three lookups yields null, an ArgumentException is thrown instead of
            // showing the panel.
            var windowGovernor = IoC.Get<IWindowGovernor>();
            var ethernetAVBHealthPanel = IoC.Get<IEthernetAVBHealthPanel>();
            var aggregator = IoC.Get<INodeAggregator>();
            if (aggregator != null && windowGovernor != null && ethernetAVBHealthPanel != null)
            {
                // The panel is shown only when the venue has devices and at least one IVenueDevice
                // under the root has either link instance set. Otherwise the call returns without
                // showing anything.
                if (aggregator.Root.AllVenueDevices.Count > 0)
                {
                    if (aggregator.Root.OfType<IVenueDevice>().Any(venueDevice => ((Node)venueDevice).EthernetAVB != null) || aggregator.Root.OfType<IVenueDevice>().Any(venueDevice => ((Node)venueDevice).BluLinkInstance != null))
                    {
                        windowGovernor.Show(ethernetAVBHealthPanel);
                    }
                }
            }
            else
            {
                throw new System.ArgumentException("Error in lauching panel");
            }
        }

        /// <summary>
        /// Launch Scheduler
        /// </summary>
        public void LaunchScheduler()
        {
            this._toolsViewModel.ShowScheduler();
        }

        /// <summary>
        /// Launch Event Log
        /// </summary>
        public void LaunchEventLog()
        {
            // The event log is shown through the injected window governor, not one resolved from
            // IoC.
            this._displayEventLog.Display(this._windowGovernor);
        }
    }
}
