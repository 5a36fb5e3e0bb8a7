using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// The custom control panels of the venue, each found by its FormId, with the name sync that
    /// keeps a panel's name and its views' names the same. A panel's coming and going is told to
    /// the launch functions of the panels' buttons (ICustomPanelNotification).
    /// </summary>
    public class CustomPanelModel : IHaveDefaultState, IProvideCCPData, ICustomPanelNamesAndIDs
    {
        private static CustomPanelModel _instance;

        private readonly Dictionary<FormId, CustomControlPanel> _panels = new Dictionary<FormId, CustomControlPanel>();
        private readonly Dictionary<FormId, UnitSync<string>> _namingSyncs = new Dictionary<FormId, UnitSync<string>>();

        private CustomPanelModel()
        {
            Presets.CustomPanels = this;
            TeltaNexApplication.CustomPanelNotification = this;
        }

        public event CustomPanelChanged PanelAdded;
        public event CustomPanelChanged PanelRemoved;
        public event CustomPanelChanged PanelChanged;
        public event PanelNameChanged PanelNameChanged;

        public static CustomPanelModel Instance
        {
            get { return _instance ?? (_instance = new CustomPanelModel()); }
        }

        /// <summary>
        /// While set, a name arriving through this panel's naming sync is its first one: it is
        /// taken as the panel's name without a rename.
        /// </summary>
        public FormId FormBeingSyncedForTheFirstTime { get; set; }

        public List<FormId> PanelIds
        {
            get { return new List<FormId>(_panels.Keys); }
        }

        public bool ContainsCustomPanel(FormId formId)
        {
            return formId != null && _panels.ContainsKey(formId);
        }

        public CustomControlPanel GetCustomPanel(FormId formId)
        {
            CustomControlPanel panel = null;
            if (formId != null)
            {
                _panels.TryGetValue(formId, out panel);
            }
            return panel;
        }

        public FormId GetCustomPanelFormId(string panelName)
        {
            return _panels.Where(kvp => kvp.Value.Name == panelName).Select(kvp => kvp.Key).FirstOrDefault();
        }

        public string GetCustomPanelName(FormId formId)
        {
            CustomControlPanel panel = GetCustomPanel(formId);
            return panel != null ? panel.Name : string.Empty;
        }

        public FormId PanelIdFromName(string panelName)
        {
            return GetCustomPanelFormId(panelName);
        }

        public string PanelNameFromId(FormId panelId)
        {
            return GetCustomPanelName(panelId);
        }

        public string[] GetCustomPanelNames()
        {
            return _panels.Values.Select(p => p.Name).ToArray();
        }

        public List<string> GetPresetCustomPanelNames()
        {
            return _panels.Values.Where(p => p.PanelPresets != null && p.PanelPresets.Count > 0).Select(p => p.Name).ToList();
        }

        /// <summary>
        /// A FormId that no custom panel uses.
        /// </summary>
        public FormId CreateNewCustomPanelFormId()
        {
            uint obj = 1;
            while (_panels.ContainsKey(new FormId(0, 0, obj)))
            {
                obj++;
            }
            return new FormId(0, 0, obj);
        }

        /// <summary>
        /// Keeps the panel itself under its FormId (an open designer's panel, so that the panel's
        /// designer is found from it).
        /// </summary>
        public void AddCustomPanel(CustomControlPanel panel)
        {
            if (panel != null && panel.FormId != null)
            {
                bool added = !_panels.ContainsKey(panel.FormId);
                _panels[panel.FormId] = panel;
                if (added && PanelAdded != null)
                {
                    PanelAdded(panel.FormId);
                }
            }
        }

        /// <summary>
        /// A closing designer hands its panel back: the model keeps a copy of it under the panel's
        /// FormId, as the designer destroys its own panel's widgets when it closes.
        /// </summary>
        public void UpdateCustomPanelFormOnClose(CustomControlPanel panel)
        {
            if (panel == null || panel.FormId == null)
            {
                return;
            }
            var text = new StringWriter();
            var writer = new XmlTextWriter(text);
            panel.ToXml(writer);
            writer.Flush();
            var copy = new CustomControlPanel();
            copy.FromXml(new XmlTextReader(new StringReader(text.ToString())));
            AddCustomPanel(copy);
        }

        /// <summary>
        /// Drops a panel; hands it back, or null when the model had none. Its name sync stays, so
        /// a panel put back keeps its listeners.
        /// </summary>
        public CustomControlPanel RemoveCustomPanel(FormId formId)
        {
            CustomControlPanel panel = GetCustomPanel(formId);
            if (panel != null)
            {
                _panels.Remove(formId);
                if (PanelRemoved != null)
                {
                    PanelRemoved(formId);
                }
            }
            return panel;
        }

        public ICustomPanelAdapter GetPanelAdapter(FormId formId)
        {
            CustomControlPanel panel = GetCustomPanel(formId);
            return panel == null ? null : new CustomPanelAdapter(panel);
        }

        /// <summary>
        /// Moves the panel to the new id: it is no longer found by the old one.
        /// </summary>
        public void ChangePanelId(FormId oldPanelId, FormId newPanelId)
        {
            CustomControlPanel panel = RemoveCustomPanel(oldPanelId);
            if (panel != null)
            {
                panel.FormId = newPanelId;
                AddCustomPanel(panel);
            }
        }

        /// <summary>
        /// Renames a panel (its name, panel name and caption); a name that another panel already has
        /// is refused with an exception.
        /// </summary>
        public void RenamePanel(string oldName, string newName)
        {
            FormId formId = GetCustomPanelFormId(oldName);
            if (formId == null || oldName == newName)
            {
                return;
            }
            if (GetCustomPanelFormId(newName) != null)
            {
                throw new ArgumentException(string.Format("A panel named {0} already exists.", newName));
            }
            _panels[formId].PanelNameWithUpdate = newName;
            UnitSync<string> sync;
            if (_namingSyncs.TryGetValue(formId, out sync))
            {
                sync.SettableValue = newName;
            }
        }

        public bool CanRenamePanel(string oldName, string newName)
        {
            return GetCustomPanelFormId(oldName) != null && (oldName == newName || GetCustomPanelFormId(newName) == null);
        }

        bool ICustomPanelNotification.RenamePanel(string oldName, string newName)
        {
            if (!CanRenamePanel(oldName, newName))
            {
                return false;
            }
            RenamePanel(oldName, newName);
            return true;
        }

        /// <summary>
        /// The name sync of a panel the model holds; null for any other id. It starts empty, so the
        /// name set on it when the first view model registers reaches that view model.
        /// </summary>
        public IListeningUnitSync<string> GetPanelNamingSync(FormId formId)
        {
            if (!ContainsCustomPanel(formId))
            {
                return null;
            }
            UnitSync<string> sync;
            if (!_namingSyncs.TryGetValue(formId, out sync))
            {
                sync = new UnitSync<string>(new SyncSettings<string>
                {
                    Tag = formId,
                    ValueChanged = OnPanelNameSynced
                });
                _namingSyncs.Add(formId, sync);
            }
            return sync;
        }

        private void OnPanelNameSynced(string oldName, string newName, object tag)
        {
            var formId = (FormId)tag;
            CustomControlPanel panel = GetCustomPanel(formId);
            if (panel == null || panel.Name == newName)
            {
                return;
            }
            if (formId.Equals(FormBeingSyncedForTheFirstTime))
            {
                panel.Name = newName;
            }
            else
            {
                RenamePanel(panel.Name, newName);
            }
        }

        /// <summary>
        /// Writes the given panels, one after the other, to the stream and hands the stream back.
        /// </summary>
        public Stream SavePanels(Stream stream, List<FormId> panelIds, bool flush)
        {
            var writer = new XmlTextWriter(stream, null)
            {
                Formatting = Formatting.Indented,
                IndentChar = '\t',
                Indentation = 1
            };
            foreach (FormId formId in panelIds)
            {
                CustomControlPanel panel = GetCustomPanel(formId);
                if (panel != null)
                {
                    panel.ToXml(writer);
                }
            }
            if (flush)
            {
                writer.Flush();
            }
            return stream;
        }

        public void RevertToDefault()
        {
            _panels.Clear();
            _namingSyncs.Clear();
            FormBeingSyncedForTheFirstTime = null;
        }
    }
}
