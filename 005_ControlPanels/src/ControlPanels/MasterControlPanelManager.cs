/*
 * Keeps the venue's master control panels in a list in the order they were added, with a
 * dictionary from each panel item to its form id; lookups go by name or by form id and return the
 * first match. A panel added without a form id gets node 0, virtual device 1 and an object number
 * one above the highest in use. Adding, removing, renaming and changing devices raise the matching
 * events, and removal raises one event before and one after. Each constructor stores itself as the
 * static instance and as the application's master panel notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// The master control panels of the venue, by name, each with its form id (node 0, virtual
    /// device 1). Adding, removing, renaming and changing the devices of a panel are announced
    /// through the IMasterPanelNotification events.
    /// </summary>
    public class MasterControlPanelManager : ISupportPanelsModel, IMasterPanelNamesAndIDs, IHaveDefaultState
    {
        private const byte MasterPanelVd = 1;

        /// <summary>
        /// Instance builds a manager only when none exists yet, and that constructor stores it
        /// here, so later calls return the same one.
        /// </summary>
        private static MasterControlPanelManager _instance;

        private readonly List<MasterControlPanelItem> _panels = new List<MasterControlPanelItem>();
        /// <summary>
        /// Keyed by the item object and not by its name, so renaming a panel keeps its form id;
        /// AddPanel and RemovePanel change this map together with the list.
        /// </summary>
        private readonly Dictionary<MasterControlPanelItem, FormId> _formIds = new Dictionary<MasterControlPanelItem, FormId>();

        public MasterControlPanelManager()
        {
            _instance = this;
            TeltaNexApplication.MasterPanelNotification = this;
        }

        public static MasterControlPanelManager Instance => _instance ?? new MasterControlPanelManager();

        public event MasterPanelChanged PanelAdded;
        public event MasterPanelChanged PanelRemoving;
        public event MasterPanelChanged PanelRemoved;
        public event MasterPanelRenamed PanelRenamed;
        public event MasterPanelChanged PanelChanged;

        public List<string> MasterPanelIds => GetMasterPanelNames();

        public List<string> PanelIds => GetMasterPanelNames();

        /// <summary>
        /// Every listed panel has an entry here, and the result follows the list's order.
        /// </summary>
        public List<FormId> FormIds => _panels.Select(p => _formIds[p]).ToList();

        public List<string> GetMasterPanelNames()
        {
            return _panels.Select(p => p.Name).ToList();
        }

        public bool Contains(string name)
        {
            return GetPanel(name) != null;
        }

        public MasterControlPanelItem GetPanel(string name)
        {
            // Names are not checked for uniqueness here; with duplicates, the panel added first
            // wins.
            return _panels.FirstOrDefault(p => p.Name == name);
        }

        public MasterControlPanelItem GetPanel(FormId formId)
        {
            return _panels.FirstOrDefault(p => _formIds[p].Equals(formId));
        }

        public FormId GetFormId(string name)
        {
            var panel = GetPanel(name);
            return panel == null ? null : _formIds[panel];
        }

        public FormId GetMasterPanelFormId(string text)
        {
            return GetFormId(text);
        }

        public string GetPanelName(FormId formId)
        {
            return GetPanel(formId)?.Name;
        }

        public IMasterPanelAdapter GetPanelAdapter(FormId formId)
        {
            var panel = GetPanel(formId);
            // A new adapter is made on each call.
            return panel == null ? null : new MasterPanelAdapter(panel);
        }

        public void AddMasterPanel(IMasterControlPanelType panelType)
        {
            // Passes no form id, so AddPanel numbers the panel.
            AddPanel(new MasterControlPanelItem(panelType.AssemblyClassName, panelType.DllName, panelType.Name, null, panelType.PanelGenus));
        }

        /// <summary>
        /// Adds the panel under the given form id, or under a new one when none is given.
        /// </summary>
        public FormId AddPanel(MasterControlPanelItem item, FormId formId = null)
        {
            if (formId == null || formId.IsEmpty)
            {
                // If the form ids in use have Obj 1, 2 and 5, the next is 6; with none,
                // DefaultIfEmpty gives 0 and the first panel gets 1. Numbers freed by removed
                // panels are not reused.
                uint next = _formIds.Values.Select(f => f.Obj).DefaultIfEmpty(0u).Max() + 1;
                formId = new FormId(0, MasterPanelVd, next);
            }
            _panels.Add(item);
            _formIds[item] = formId;
            PanelAdded?.Invoke(item.Name);
            return formId;
        }

        public void RemovePanel(string name)
        {
            var panel = GetPanel(name);
            if (panel == null)
            {
                return;
            }
            // Raised while the panel is still listed, so handlers can still look it up by name.
            PanelRemoving?.Invoke(name);
            _panels.Remove(panel);
            _formIds.Remove(panel);
            PanelRemoved?.Invoke(name);
        }

        public void RenamePanel(string oldName, string newName)
        {
            var panel = GetPanel(oldName);
            // Renaming to the same name raises no event.
            if (panel == null || oldName == newName)
            {
                return;
            }
            panel.Name = newName;
            PanelRenamed?.Invoke(oldName, newName);
        }

        public void AddDevices(string name, List<IVenueElementKey> nodes)
        {
            var panel = GetPanel(name);
            if (panel == null)
            {
                return;
            }
            // Where runs lazily, so each key is checked against the node list as it grows, and a
            // key repeated in the input is added once. PanelChanged is raised even when nothing
            // was added.
            foreach (var key in nodes.Where(k => !panel.Nodes.Any(n => n.Key.Equals(k))))
            {
                panel.Nodes.Add(new PanelNode(key));
            }
            PanelChanged?.Invoke(name);
        }

        public void RemoveDevices(string name, List<IVenueElementKey> nodes)
        {
            var panel = GetPanel(name);
            if (panel == null)
            {
                return;
            }
            // Keys are matched with Equals; PanelChanged is raised even when nothing was removed.
            panel.Nodes.RemoveAll(n => nodes.Contains(n.Key));
            PanelChanged?.Invoke(name);
        }

        /// <summary>
        /// True when the panel shows any of the given devices.
        /// </summary>
        public bool CanRemoveDevices(string name, List<IVenueElementKey> nodes)
        {
            var panel = GetPanel(name);
            return panel != null && panel.Nodes.Any(n => nodes.Contains(n.Key));
        }

        public FormProxy GetFormProxy(string name)
        {
            var panel = GetPanel(name);
            return panel == null ? null : GetFormProxy(_formIds[panel]);
        }

        /// <summary>
        /// Builds the panel's window: its panel class, which stands in this program, made for the
        /// panel. Null when the panel is unknown, shows no device, or its class is not here.
        /// </summary>
        public FormProxy GetFormProxy(FormId formId)
        {
            var panel = GetPanel(formId);
            if (panel == null || panel.Nodes.Count == 0 || string.IsNullOrEmpty(panel.ClassName))
            {
                return null;
            }
            // The class name is resolved only within this assembly, and the class needs a public
            // constructor that takes one MasterControlPanelItem.
            var constructor = typeof(MasterControlPanelManager).Assembly.GetType(panel.ClassName)?.GetConstructor(new[] { typeof(MasterControlPanelItem) });
            var form = constructor?.Invoke(new object[] { panel }) as Form;
            // A constructed object that is not a Form also gives null.
            return form == null ? null : new FormProxy(form, formId, new FormsAvailable(1), FormTypes.StdForm);
        }

        public void RemoveReferences(object o)
        {
            // Drops every handler whose target is o; static handlers have a null target and stay.
            PanelAdded = Without(PanelAdded, o);
            PanelRemoving = Without(PanelRemoving, o);
            PanelRemoved = Without(PanelRemoved, o);
            PanelChanged = Without(PanelChanged, o);
            PanelRenamed = Without(PanelRenamed, o);
        }

        private static T Without<T>(T handlers, object target) where T : class
        {
            // A null event field fails the cast and is returned unchanged.
            var list = handlers as Delegate;
            if (list == null)
            {
                return handlers;
            }
            foreach (var handler in list.GetInvocationList().Where(d => d.Target == target))
            {
                // Removing the last handler makes Delegate.Remove return null, so the event field
                // ends up null.
                list = Delegate.Remove(list, handler);
            }
            return list as T;
        }

        public void RevertToDefault()
        {
            // GetMasterPanelNames returns a copy, so removing panels while looping is allowed;
            // each removal raises both removal events.
            foreach (var name in GetMasterPanelNames())
            {
                RemovePanel(name);
            }
        }
    }
}
