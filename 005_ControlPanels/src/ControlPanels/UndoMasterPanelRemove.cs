/*
 * Removes devices from several master panels at once as an undoable command. The dictionary is
 * keyed by panel name, with the node keys to take off each. Execute removes and Unexecute adds
 * back the same lists, one panel at a time in dictionary order.
 */
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;

namespace ControlPanels
{
    public class UndoMasterPanelRemove : ICommand
    {
        Dictionary<string, List<IVenueElementKey>> _removalDictionary;
        MasterPanelPresenter _masterPanelPresenter;

        public UndoMasterPanelRemove(Dictionary<string, List<IVenueElementKey>> removalDictionary)
        {
            _removalDictionary = removalDictionary;
            _masterPanelPresenter = MasterPanelPresenter.Instance;
        }

        public bool Execute()
        {
            foreach (var item in _removalDictionary)
            {
                MasterControlPanelManager.Instance.RemoveDevices(item.Key, item.Value);
                ClosePanelIfActive(item.Key);
            }
            return true;
        }

        public bool Unexecute()
        {
            foreach (var item in _removalDictionary)
            {
                MasterControlPanelManager.Instance.AddDevices(item.Key, item.Value);
                ClosePanelIfActive(item.Key);
            }
            return true;
        }

        /// <summary>
        /// Only activated panels are touched. If the manager still has a form proxy for the panel,
        /// the panel is relaunched; otherwise it is closed.
        /// </summary>
        private void ClosePanelIfActive(string panelName)
        {
            var masterPanelManager = MasterControlPanelManager.Instance;

            if (_masterPanelPresenter.IsPanelActivated(panelName))
            {
                if (masterPanelManager.GetFormProxy(panelName) != null)
                {
                    _masterPanelPresenter.QueryThenRelaunchPanel(panelName);
                }
                else
                {
                    _masterPanelPresenter.ClosePanels(panelName);
                }
            }
        }
    }
}
