namespace TELTANEX.VALRIBEX.Storage
{
    using Caliburn.Micro;
    using Explorer.ViewModels;
    using Foundation;
    using Foundation.Interfaces;
    using global::Utilities;

    /// <summary>
    /// An explorer item class that is only allowed to be shown in certain circumstances.
    /// </summary>
    public class DiscoveredInfoExplorerItem :
        DeviceInfoExplorerItem,
        IHaveSortPriority
    {
        /// <summary>
        /// Holds the position in the tree to sort the node.
        /// </summary>
        private int _order;

        /// <summary>
        /// Holds the filter assessment aid.
        /// </summary>
        private IVenueElementKey _elementKey;

        /// <summary>
        /// Holds the filter assessment helper token.
        /// </summary>
        private INodeAggregator _nodeAggregator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveredInfoExplorerItem"/> class.
        /// </summary>
        /// <param name="nodeAggregator">
        /// The helper object that this explorer item uses to assist in the filtering decision.
        /// </param>
        /// <param name="elementKey">
        /// The venue key for the object this explorer item represents.
        /// </param>
        /// <param name="label">
        /// The name that should be displayed.
        /// </param>
        /// <param name="model">
        /// The model to use with the icon selection.
        /// </param>
        /// <param name="orderPriority">
        /// The node order priority.  Lower numbers come first.
        /// </param>
        /// <param name="parent">
        /// The parent in the tree.
        /// </param>
        public DiscoveredInfoExplorerItem(INodeAggregator nodeAggregator, IVenueElementKey elementKey, string label, string model, int orderPriority, ITreeViewItem parent)
            : base(label, model, parent)
        {
            // The aggregator and key are only read in IsFiltered; a null aggregator there throws
            // once the DeviceDiscovered flag is set.
            _nodeAggregator = nodeAggregator;
            _elementKey = elementKey;
            _order = orderPriority;
        }

        /// <summary>
        /// Determines whether this item passes the given filter.
        /// </summary>
        /// <param name="filter">The filter values we're applying.</param>
        /// <returns>True if the item passes the filter.</returns>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Resolved on every call rather than stored, so the check always follows the current
            // container registration.
            var stateMachine = IoC.Get<IStateMachine>();
            // A null Preferences skips the mode gate entirely, so the item falls through to the
            // flag and aggregator check.
            if (TeltaNexApplication.Preferences != null &&
        !TeltaNexApplication.Preferences.AllowDeviceExplorerVerbosity)
            {
                // Outside monitor discovery and loading, the gate never hides the item and only
                // the filter decides.
                if (stateMachine.IsInMode(Offline.MonitorDiscovery) || stateMachine.IsInMode(MainWorkflow.Loading))
                {
                    // Any one of these auxiliary displays keeps the item eligible even during
                    // discovery or loading.
                    if (!stateMachine.IsInMode(AuxiliaryDisplay.ResourceMonitor) &&
                        !stateMachine.IsInMode(AuxiliaryDisplay.AtmosphereDdp) &&
                        !stateMachine.IsInMode(AuxiliaryDisplay.Snapshot))
                    {
                        // Hidden regardless of the filter flags, because verbosity is off and no
                        // auxiliary display needs it.
                        return false;
                    }
                }
            }

            // Both the DeviceDiscovered flag and an aggregator match are required; the flag is
            // tested first, so the aggregator is not consulted when it is absent.
            return filter.HasFlag(ExplorerFilter.DeviceDiscovered) && _nodeAggregator.IsMatched(_elementKey);
        }

        /// <summary>
        /// Gets the order for sorting in a view collection.
        /// </summary>
        /// <value>The integer priority.</value>
        public int SortPriority
        {
            get
            {
                // Fixed at construction; lower values sort first as the constructor documents.
                return _order;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has darker text.
        /// It provides a hint that this node may need to have its font drawn differently from most of the 
        /// other nodes depending on the theme that is used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has darker text; otherwise, <c>false</c>.
        /// </value>
        public override bool HasDarkerText
        {
            get
            {
                // Always true for this node type, so themes may draw it with the darker font.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has icon.
        /// </summary>
        /// <value><c>true</c> if this instance has icon; otherwise, <c>false</c>.</value>
        /// <example>The multiple card explorer item returns false</example>
        public override bool HasIcon
        {
            get
            {
                // Discovered info nodes never show an icon, only their label.
                return false;
            }
        }
    }
}
