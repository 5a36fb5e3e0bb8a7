/*
 * Restores panel selection checkboxes for undo and redo from two captured states. The caller
 * supplies initial and final name-to-selected maps for auto, custom and master panels. Unexecute
 * applies the initial maps and Execute the final ones to the live collections on the
 * associate-panels object. After that, the optional panel view model is asked to update.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace ControlPanels
{
    public class UndoPanelSelection : ICommand
    {
        private IAssociatePanels _associatePanels;
        /// <summary>
        /// May be null, in which case ModifySelection skips the refresh.
        /// </summary>
        IUpdatePanel _panelViewModel;

        private Dictionary<string, bool> _initialAutoPanels;
        private Dictionary<string, bool> _initialCustomPanels;
        private Dictionary<string, bool> _initialMasterPanels;
        private Dictionary<string, bool> _finalAutoPanels;
        private Dictionary<string, bool> _finalCustomPanels;
        private Dictionary<string, bool> _finalMasterPanels;

        public UndoPanelSelection(IAssociatePanels associatePanels, IUpdatePanel panelViewModel,
            Dictionary<string, bool> initialAutoPanels, Dictionary<string, bool> initialCustomPanels, Dictionary<string, bool> initialMasterPanels,
            Dictionary<string, bool> finalAutoPanels, Dictionary<string, bool> finalCustomPanels, Dictionary<string, bool> finalMasterPanels)
        {
            this._associatePanels = associatePanels;
            this._panelViewModel = panelViewModel;

            this._initialAutoPanels = initialAutoPanels;
            this._initialCustomPanels = initialCustomPanels;
            this._initialMasterPanels = initialMasterPanels;
            this._finalAutoPanels = finalAutoPanels;
            this._finalCustomPanels = finalCustomPanels;
            this._finalMasterPanels = finalMasterPanels;
        }

        public bool Execute()
        {
            return RedoSelection();
        }

        public bool Unexecute()
        {
            return UndoSelection();
        }

        private bool UndoSelection()
        {
            ModifySelection(_associatePanels.AutoPanels, _associatePanels.CustomPanels, _associatePanels.MasterPanels, _initialAutoPanels, _initialCustomPanels, _initialMasterPanels);
            return true;
        }

        private bool RedoSelection()
        {
            ModifySelection(_associatePanels.AutoPanels, _associatePanels.CustomPanels, _associatePanels.MasterPanels, _finalAutoPanels, _finalCustomPanels, _finalMasterPanels);
            return true;
        }

        /// <summary>
        /// The three live collections are read from _associatePanels on each call. Undo and redo
        /// therefore act on the current collections, not ones captured at construction.
        /// </summary>
        private void ModifySelection(
            BindableCollection<IPanelAssignmentModel> associateAutoPanels, BindableCollection<IPanelAssignmentModel> associateCustomPanels, BindableCollection<IPanelAssignmentModel> associateMasterPanels,
            Dictionary<string, bool> _autoPanels, Dictionary<string, bool> _customPanels, Dictionary<string, bool> _masterPanels)
        {
            UpdatePanelSelection(associateAutoPanels, _autoPanels);
            UpdatePanelSelection(associateCustomPanels, _customPanels);
            UpdatePanelSelection(associateMasterPanels, _masterPanels);
            if (_panelViewModel != null)
            {
                _panelViewModel.UpdatePanels();
            }
        }

        /// <summary>
        /// Panels missing from the map keep their state, and map entries with no matching panel are
        /// ignored. For example, a map of A true and C false, applied over panels A and B, selects
        /// A and leaves B as it was.
        /// </summary>
        private void UpdatePanelSelection(BindableCollection<IPanelAssignmentModel> panels, Dictionary<string, bool> panelCollection)
        {
            foreach (var panel in panels)
            {
                if (panelCollection.ContainsKey(panel.Name))
                {
                    panel.IsSelected = panelCollection[panel.Name];
                }
            }
        }
    }
}
