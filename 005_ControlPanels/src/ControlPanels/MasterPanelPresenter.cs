/*
 * Keeps track of which master panels have an open window and shows, closes, relaunches and renames
 * them. Panel data lives in MasterControlPanelManager, and most methods pass straight through to
 * it. The class itself holds only a map from panel name to the FormProxy of the open window.
 * ActivatePanel adds an entry to that map. The entry leaves again through ClosePanels,
 * RemovePanel, or the window's FormClosed event. RenamePanel moves the entry under the new name,
 * so later lookups by name still find the window.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// Opens, relaunches and closes the master panels that MasterControlPanelManager holds. A
    /// panel is shown through TeltaNexApplication.IDisplayPanel and counts as activated until
    /// its window closes.
    /// </summary>
    public class MasterPanelPresenter : IMasterPanelPresenter
    {
        /// <summary>
        /// Created lazily on first read of Instance and shared by every caller afterwards.
        /// </summary>
        private static MasterPanelPresenter _instance;

        /// <summary>
        /// Keyed by panel name. A name is present from ActivatePanel until its window is closed,
        /// either here or by the user.
        /// </summary>
        private readonly Dictionary<string, FormProxy> _activePanels = new Dictionary<string, FormProxy>();

        public static MasterPanelPresenter Instance => _instance ?? (_instance = new MasterPanelPresenter());

        public MasterControlPanelManager PanelModel => MasterControlPanelManager.Instance;

        public bool Contains(string name)
        {
            return PanelModel.Contains(name);
        }

        public MasterControlPanelItem GetPanel(string name)
        {
            return PanelModel.GetPanel(name);
        }

        public FormId GetFormId(string name)
        {
            return PanelModel.GetFormId(name);
        }

        public string GetPanelName(FormId formId)
        {
            return PanelModel.GetPanelName(formId);
        }

        public FormId AddPanel(MasterControlPanelItem item, FormId formId = null)
        {
            return PanelModel.AddPanel(item, formId);
        }

        /// <summary>
        /// The panel type whose window is the given panel class ("Dll.Class").
        /// </summary>
        public IMasterControlPanelType GetTypeFromPanelClass(string className)
        {
            // Worked example: "Panels.Mixer.Main" gives DllName "Panels" and Name "Main". With no
            // dot, IndexOf returns -1, so Max makes DllName empty, and LastIndexOf + 1 is 0, so
            // Name is the whole string.
            return new MasterControlPanelType
            {
                AssemblyClassName = className,
                DllName = className.Substring(0, System.Math.Max(0, className.IndexOf('.'))),
                Name = className.Substring(className.LastIndexOf('.') + 1),
                PanelGenus = PanelGenus.CONTROL
            };
        }

        public bool IsPanelActivated(string panelName)
        {
            // The null check comes first because Dictionary keys cannot be null.
            return panelName != null && _activePanels.ContainsKey(panelName);
        }

        /// <summary>
        /// Shows the panel, or brings its open window forward. False when the panel has no window.
        /// </summary>
        public bool ActivatePanel(string panelName)
        {
            FormProxy proxy;
            // panelName must not be null here, because it is used directly as a dictionary key.
            if (!_activePanels.TryGetValue(panelName, out proxy))
            {
                proxy = PanelModel.GetFormProxy(panelName);
                if (proxy == null)
                {
                    return false;
                }
                _activePanels[panelName] = proxy;
                // The handler captures the proxy rather than the name, so a later RenamePanel does
                // not stop the entry being forgotten when the window closes.
                proxy.Form.FormClosed += (s, e) => ForgetPanel(proxy);
            }
            // Runs both for a window opened just now and for one already open. An open window is
            // shown again, not rebuilt.
            TeltaNexApplication.IDisplayPanel.DisplayPanel(proxy);
            return true;
        }

        public void ClosePanels(string panelName)
        {
            FormProxy proxy;
            if (_activePanels.TryGetValue(panelName, out proxy))
            {
                // The entry is removed before Close, so the FormClosed handler finds nothing left
                // to remove.
                _activePanels.Remove(panelName);
                proxy.Form.Close();
            }
        }

        /// <summary>
        /// Rebuilds an open panel's window so it shows the panel's current devices; a panel
        /// that has no window any more is closed.
        /// </summary>
        public void QueryThenRelaunchPanel(string panelName)
        {
            if (!IsPanelActivated(panelName))
            {
                return;
            }
            ClosePanels(panelName);
            // After the close, ActivatePanel asks the manager for a new proxy. If the manager
            // returns null, the panel stays closed.
            ActivatePanel(panelName);
        }

        /// <summary>
        /// Adds or removes the devices on each of the named panels that were open, then opens
        /// them again.
        /// </summary>
        public void UpdateAndLaunchActivePanelsByName(List<IVenueElementKey> keys, bool isAdded, List<string> panelNames)
        {
            // Names the manager does not hold are skipped. Each remaining panel is displayed
            // afterwards, whether or not it was open before.
            foreach (var panelName in panelNames.Where(Contains))
            {
                if (isAdded)
                {
                    AddDevices(panelName, keys);
                }
                else
                {
                    RemoveDevices(panelName, keys);
                }
                ActivatePanel(panelName);
            }
        }

        public void RemovePanel(string panelName)
        {
            ClosePanels(panelName);
            // The window is closed while the manager still holds the panel.
            PanelModel.RemovePanel(panelName);
        }

        public void RenamePanel(string oldName, string newName)
        {
            PanelModel.RenamePanel(oldName, newName);
            FormProxy proxy;
            if (_activePanels.TryGetValue(oldName, out proxy))
            {
                _activePanels.Remove(oldName);
                // Keeps the same open window under the new name, so IsPanelActivated and
                // ClosePanels find it.
                _activePanels[newName] = proxy;
            }
        }

        public void RenamePanel(FormId formid, string newName)
        {
            RenamePanel(GetPanelName(formid), newName);
        }

        public void RenamePanel(FormId formid, string oldName, string newName)
        {
            // Falls back to oldName when the form id maps to no panel name.
            RenamePanel(GetPanelName(formid) ?? oldName, newName);
        }

        public void AddDevices(string panelId, List<IVenueElementKey> nodesToAdd)
        {
            PanelModel.AddDevices(panelId, nodesToAdd);
        }

        public void RemoveDevices(string panelId, List<IVenueElementKey> nodesToRemove)
        {
            PanelModel.RemoveDevices(panelId, nodesToRemove);
        }

        public bool CanRemoveDevices(string panelName, List<IVenueElementKey> nodesToRemove)
        {
            return PanelModel.CanRemoveDevices(panelName, nodesToRemove);
        }

        private void ForgetPanel(FormProxy proxy)
        {
            // The matching keys are copied with ToList first, so the dictionary is not changed
            // while it is being enumerated.
            foreach (var name in _activePanels.Where(p => p.Value == proxy).Select(p => p.Key).ToList())
            {
                _activePanels.Remove(name);
            }
        }
    }
}
