namespace ControlPanels.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Caliburn.Micro;
    using Controls;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;
    using Utilities;

    /// <summary>
    /// ViewModel for LinkDevicesUserControl.xaml UI 
    /// Auxiliary screen usercontrol for SoundWeb London nodes.
    /// </summary>
    public class LinkDevicesViewModel : AuxiliaryScreen 
    {
        /// <summary>
        /// Panel Name for this Auxiliary screen.
        /// </summary>
        private const string PanelName = "BLU Devices";

        #region Fields

        /// <summary>
        /// List of nodes passed in from parent objects.
        /// These nodes contain HiQnet links.
        /// </summary>
        private readonly List<ISoundwebLondonNode> _candidateSoundwebLondonNodes;

        #endregion

        /// <summary>
        /// Enum of supported explorer sort descriptors
        /// </summary>
        private readonly ExplorerSortDescriptions _explorerSortOn;

        #region Isolated from base

        /// <summary>
        /// Comparer to be used against node explorer items
        /// Order by is either on name or on ID.
        /// </summary>
        private IComparer _comparer;

        /// <summary>
        /// A dictionary contains pairs of name and soundweblondon node.
        /// </summary>
        private Dictionary<string, ISoundwebLondonNode> _dictionarySoundwebLondonNodes;

        /// <summary>
        /// Selected pair of name and soundweblondon node instance.
        /// Set by UI and consumed by parent object.
        /// </summary>
        private KeyValuePair<string, ISoundwebLondonNode>? _selectedItem;

        /// <summary>
        /// Selected soundweblondon node.
        /// Set by UI and consumed by parent object.
        /// </summary>
        private ISoundwebLondonNode _selectedNode;

        #endregion

        /// <summary>
        /// Instantiate a new instance of LinkDevicesViewModel class
        /// </summary>
        /// <param name="explorerSortOn">
        /// The explorer Sort On.
        /// </param>
        /// <param name="candidateSoundwebLondonNodes">
        /// The candidate soundweb london nodes.
        /// </param>
        public LinkDevicesViewModel(
            ExplorerSortDescriptions explorerSortOn,
            List<ISoundwebLondonNode> candidateSoundwebLondonNodes)
        {
            this._explorerSortOn = explorerSortOn;
            this._candidateSoundwebLondonNodes = candidateSoundwebLondonNodes;
            // Starts hidden; the screen is opened as a dialog by its owner.
            this.CanShow = false; // Control hide
            this.DisplayName = PanelName; // Isolated from base
            this._dictionarySoundwebLondonNodes = new Dictionary<string, ISoundwebLondonNode>();
        }

        /// <summary>
        /// Explicitly initialize the control and preparing the dictionary .
        /// </summary>
        /// <remarks>
        /// Should be mandatory called before ShowDialog. Otherwise, no items to show.
        /// </remarks>
        protected override void OnActivate() 
        {
 	         base.OnActivate();
            // State is rebuilt on every activation, so reopening reflects the current candidate
            // list and starts with no node chosen.
            this._dictionarySoundwebLondonNodes.Clear();
            this._selectedNode = null;

            // With no candidates a warning is shown and the list stays empty, so Ok stays enabled
            // with an empty default pair but yields no node.
            if (this._candidateSoundwebLondonNodes.Count() == 0)
            {
                var bullhorn = new Dialog<Answer>(
                    DialogType.WarningMessage,
                    PanelName,
                    "There are no BLU device on Venue to select.",
                    Answer.OK);
                return;
            }

            var nodes = new ArrayList();
            foreach (ISoundwebLondonNode node in this._candidateSoundwebLondonNodes)
            {
                // Only nodes that have a linking virtual device are offered.
                if (node != null
                    && node.GetLinkingVirtualDevice() != null)
                {
                    nodes.Add(node);
                }
            }

            switch (this._explorerSortOn)
            {
                // Meaningful for Device only
                case ExplorerSortDescriptions.Alphabetical:
                    this._comparer = new NodeCollectionManager.NameOrderClass();
                    break;

                case ExplorerSortDescriptions.Numeric:
                    this._comparer = new NodeCollectionManager.AddressOrderClass();
                    break;

                // Meaningful for Nodes only
                case ExplorerSortDescriptions.PriorityName:
                    this._comparer = new NodeCollectionManager.PrioritizedNameOrderClass();
                    break;
            }

            // An unlisted sort option leaves the comparer null (or the previous one), and
            // ArrayList.Sort with null uses each element's own IComparable.
            nodes.Sort(this._comparer);

            foreach (ISoundwebLondonNode node in nodes)
            {
                // Keys combine address and name, for example "10 : Amp"; two nodes with the same
                // address and name would make Add throw.
                this._dictionarySoundwebLondonNodes.Add(
                    HexOrDecimalAddressConverter.ConvertNodeAddress((uint)node.Address, false)
                        + " : "
                        + node.Name,
                    node);
            }

            // Select the first one as default
            this._selectedItem = this._dictionarySoundwebLondonNodes.FirstOrDefault();
        }

        /// <summary>
        /// Gets and sets the selected item pair of string vs. node instance.
        /// </summary>
        public KeyValuePair<string, ISoundwebLondonNode>? SelectedItem
        {
            get
            {
                return this._selectedItem;
            }

            set
            {
                this._selectedItem = value;
                this.NotifyOfPropertyChange(() => this.SelectedItem);
                this.NotifyOfPropertyChange(() => this.CanOnOkClicked);
            }
        }

        /// <summary>
        /// Gets a set of name vs. node pair.
        /// </summary>
        public Dictionary<string, ISoundwebLondonNode> DictionarySoundwebLondonNodes 
        {
            get
            {
                return this._dictionarySoundwebLondonNodes;
            }
        }

        /// <summary>
        /// Gets the node chosen by the user.
        /// </summary>
        public ISoundwebLondonNode SelectedNode
        {
            get 
            { 
                return this._selectedNode; 
            }
        }

        /// <summary>
        /// Method to handle the auxiliary keydown event.
        /// </summary>
        /// <param name="args"> the event args passed in from view.</param>
        public void OnKeyDown(KeyEventArgs args)
        {
            switch (args.Key)
            {
                case Key.Escape:
                    OnCancelClicked();
                    break;

                case Key.Return:
                    if (this.CanOnOkClicked)
                    {
                        OnOkClicked();
                    }

                    break;
            }
        }

        /// <summary>
        /// Update the model and caller with the user selection.
        /// </summary>
        public void OnOkClicked()
        {
            if (this.SelectedItem != null)
            {
                var item = this.SelectedItem.Value;
                this._selectedNode = item.Value;
            }

            // Ok only records the selection and then closes the same way as Cancel; the owner
            // reads SelectedNode afterwards, which stays null on Cancel.
            OnCancelClicked();
        }

        /// <summary>
        /// Method to determine if the Ok button can be enabled.
        /// </summary>
        /// <value>a boolean value.</value>
        public bool CanOnOkClicked
        {
            get
            {
                return this.SelectedItem != null;
            }
        }

        /// <summary>
        /// Method to cancel out the auxiliary screen. 
        /// </summary>
        public void OnCancelClicked()
        {
            base.TryClose();
        }
    }
}
