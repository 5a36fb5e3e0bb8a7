/*
 * Presenter that handles most panel operations by name and offers FormId overloads for lookup and
 * renaming. It adds and removes venue element keys on a panel and can check first whether a
 * removal is allowed.
 */
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// objects implementing this interface can relaunch panels, either all of them, or one in particular
    /// </summary>
    public interface IMasterPanelPresenter : IDisplayMasterPanel
    {
        bool IsPanelActivated(string panelName);
        void RemovePanel(string panelName);
        void ClosePanels(string panelName);
        /// <summary>
        /// RenamePanel is overloaded: this one takes the old name, and the one below takes a
        /// FormId.
        /// </summary>
        void RenamePanel(string oldName, string newName);
        /// <summary>
        /// AddDevices and RemoveDevices take a panelId string, while CanRemoveDevices takes a
        /// panelName string.
        /// </summary>
        void AddDevices(string panelId, System.Collections.Generic.List<IVenueElementKey> nodesToAdd);
        void RemoveDevices(string panelId, System.Collections.Generic.List<IVenueElementKey> nodesToRemove);
        bool CanRemoveDevices(string panelName, System.Collections.Generic.List<IVenueElementKey> nodesToRemove);
        bool Contains(string name);
        FormId GetFormId(string name);
        void RenamePanel(FormId formid, string newName);
        void QueryThenRelaunchPanel(string panelName);
    }
}
