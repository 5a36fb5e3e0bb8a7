/*
 * Gathers, looks up, recalls and synchronizes panel presets across two sources: custom panels held
 * by CustomPanelModel and room panels held by RoomPanelPresenter. Lookups try the custom panel
 * model first and fall back to the room panel presenter. Preset recall resolves the form, recalls
 * the preset on it, and refreshes the preset bar of an active mobile pane.
 * UpdatePanelPresetsFromDevice compares a device's presets with the model, records each one in
 * StoredPanelPresetTable, and collects those that fit no existing panel. Those are offered to the
 * user as new panels.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace ControlPanels
{
    public class PanelPresetManager : IPanelPreset, IUpdatePanelPresets
    {
        const int RoomPanelVirtualDevice = 4;

        #region Constructor
        public PanelPresetManager()
        {
            // Constructing an instance installs it as Presets.PanelPreset, so the most recently
            // built manager is the one reachable there.
            Presets.PanelPreset = this;
        }
        #endregion //Constructor

        #region Preset Functions
        public PresetCollection GetAllPanelPresets()
        {
            // Shortcut for when neither source has panels; the else branch would also give an
            // empty collection.
            if (CustomPanelModel.Instance.PanelIds.Count == 0 && RoomPanelPresenter.Instance.PanelIds.Count == 0)
            {
                return new PresetCollection();
            }
            else
            {
                PresetCollection allPanelPresets = new PresetCollection();

                // Custom panel presets are added before room panel presets, which sets their order
                // in the result.
                GetPanelPresets(CustomPanelModel.Instance.PanelIds, allPanelPresets);
                GetPanelPresets(RoomPanelPresenter.Instance.PanelIds, allPanelPresets);

                return allPanelPresets;
            }
        }

        /// <summary>
        /// Appends the presets of every listed panel to masterPresetCollection, skipping Soundweb
        /// custom panels; ids with no custom panel are resolved through RoomPanelPresenter.
        /// </summary>
        void GetPanelPresets(List<FormId> panelIds, PresetCollection masterPresetCollection)
        {
            PresetCollection presetCollection;
            foreach (FormId panelId in panelIds)
            {
                // Reset on every pass so a collection from the previous id is not appended again
                // when this id yields nothing.
                presetCollection = null;
                var ccp = CustomPanelModel.Instance.GetCustomPanel(panelId);
                 var ccp2 = ccp as ICustomControlPanel;

                // ccp2 is null both when no custom panel exists and when the panel does not
                // implement ICustomControlPanel; both cases go on to collect presets.
                if (ccp2 == null || !ccp2.IsSoundwebPanel)
                {
                    if (ccp == null)
                    {
                        presetCollection = RoomPanelPresenter.Instance.GetPresetCollection(panelId);
                    }
                    else
                    {
                        presetCollection = ccp.PanelPresets;
                    }
                    if (presetCollection != null)
                    {
                        foreach (PanelPreset preset in presetCollection)
                        {
                            masterPresetCollection.Add(preset);
                        }
                    }
                }
            }
        }

        public PanelPreset GetPanelPreset(FormId panelId, int presetNumber)
        {
            // Preset numbers start at 1; a null id or a number below 1 gives null.
            if (panelId == null || presetNumber < 1)
            {
                return null;
            }

            CustomControlPanel customPanel = CustomPanelModel.Instance.GetCustomPanel(panelId);
            if (customPanel != null && customPanel.PanelPresets != null)
            {
                // A custom panel whose PanelPresets is null falls through to the room panel
                // presenter.
                return customPanel.PanelPresets.GetPreset(customPanel.FormId, presetNumber);
            }
            else
            {
                return RoomPanelPresenter.Instance.GetPanelPreset(panelId, presetNumber);
            }
        }

        /// <summary>
        /// Gives the distinct addresses of the nodes touched by a preset: null for bad arguments,
        /// an empty list when the preset is not found.
        /// </summary>
        public List<UInt16> GetPanelPresetNodeList(FormId panelId, int presetNumber)
        {
            if (panelId == null || presetNumber < 1)
            {
                return null;
            }

            PanelPreset panelPreset = GetPanelPreset(panelId, presetNumber);

            List<UInt16> nodeList = new List<UInt16>();

            if (panelPreset == null)
            {
                return nodeList;
            }

            foreach (PanelPreset.PresetItem presetItem in panelPreset)
            {
                // Preset items whose node address matches no known node are skipped.
                Node presetNode = NodeCollectionManager.Instance.GetNodeByAddress(presetItem.Address.node);

                if(presetNode != null)
                {
                    if (presetNode.Busy)
                    {
                        EventLog.TeltaNexLog.Log(presetNode.Address, EventLog.logType.Warning, EventLog.logCategory.System, EventLog.logPriority.LOW, DateTime.Now, "Node is busy", "An event was not executed because the node was busy");
                        // Busy nodes are logged as a warning and left out of the list.
                        continue;
                    }
                    // List.Find returns the default 0 when nothing matches, so an address already
                    // in the list is not added again.
                    if (nodeList.Find(address => address == presetNode.Address) == 0)
                    {
                        nodeList.Add(presetNode.Address);
                    }
                }
            }

            return nodeList;
        }

        public void RecallPanelPresetByName(FormId customPanelId, int presetNumber)
        {
            if (customPanelId == null || presetNumber < 1)
            {
                return;
            }
            
            // Resolves custom panels first, then room panels; if neither has the id, nothing is
            // recalled.
            var teltanexFormBase = GetFormBasePanel(customPanelId);

            if (teltanexFormBase != null)
            {
                PanelPreset preset = teltanexFormBase.PanelPresets.GetPreset(customPanelId, presetNumber);
                teltanexFormBase.RecallPanelPreset(preset);

                // The preset bar is refreshed only when the panel is open in an active mobile pane
                // whose view model is a TeltaNexFormBase.
                var mobilePane = PaneFinder.GetPaneIfActive(customPanelId);

                if (mobilePane != null)
                {
                    var sourceFormBase = mobilePane.ViewModel as TeltaNexFormBase;

                    if(sourceFormBase != null)
                    {
                        sourceFormBase.UpdatePresetBar(preset);
                    }
                }
            }
        }

        TeltaNexFormBase GetFormBasePanel(FormId customPanelId) 
        { 
            var customPanel = CustomPanelModel.Instance.GetCustomPanel(customPanelId);
            if(customPanel != null)
            {
                return customPanel;
            }
            var roomPanel = RoomPanelPresenter.Instance.GetPanel(customPanelId);

            return roomPanel;
        }

        /// <summary>
        /// Same precedence as GetPanelPreset: a custom panel's collection is returned even when it
        /// is null.
        /// </summary>
        public PresetCollection GetPanelPresetCollection(FormId customPanelId)
        {
            CustomControlPanel customControlPanel = CustomPanelModel.Instance.GetCustomPanel(customPanelId);
            if (customControlPanel != null)
            {
                return customControlPanel.PanelPresets;
            }
            return RoomPanelPresenter.Instance.GetPanelPresetCollection(customPanelId);
        }
        #endregion //Preset Functions

        public string[] GetPresetCustomPanelNames()
        {
            // Room panel names come first, followed by custom panel names.
            var names = RoomPanelPresenter.Instance.GetNamesOfPanelsWithPresets();
            names.AddRange(CustomPanelModel.Instance.GetPresetCustomPanelNames());

            return names.ToArray();
        }

        /// <summary>
        /// Synchronizes the local panel presets with presets recalled from the device
        /// </summary>
        /// <param name="address">The address of the device that the presets came from</param>
        public void UpdatePanelPresetsFromDevice(UInt16 address)
        {
            // Unknown device addresses and devices reporting no presets leave the model untouched.
            Node node = NodeCollectionManager.Instance.GetNodeByAddress(address);
            if (node == null)
            {
                return;
            }

            PresetCollection deviceCollection = node.GetPanelPresets();
            if (deviceCollection.Count == 0)
            {
                return;
            }

            PresetCollection unmatchedPresets = new PresetCollection();

            foreach (PanelPreset preset in deviceCollection)
            {
                PanelPreset tempPreset = preset;
                // Presets on the room panel virtual device update the room panel model only; they
                // are never added to unmatchedPresets, and one with no matching panel is just
                // logged.
                if (((IQNetAddress)preset.PanelId).vd == RoomPanelVirtualDevice)
                {
                    PanelPreset presetInModel = RoomPanelPresenter.Instance.GetPanelPreset(preset.PanelId, preset.Number);
                    if (presetInModel != null)
                    {
                        if(!presetInModel.Equals(preset))
                        {
                            RoomPanelPresenter.Instance.UpdatePanelPreset(preset);
                        }
                    }
                    else
                    {
                        EventLog.TeltaNexLog.Log(0, EventLog.logType.Exception, EventLog.logCategory.System, EventLog.logPriority.MEDIUM, DateTime.Now, "Receiving Panel Preset From Device",
                            "Unable to find panel '" + preset.Name + "'. ");
                    }
                }
                else
                {
                    // For a custom panel id already in the model, a preset that is new or differs
                    // is copied under a freshly created form id, so the existing panel's presets
                    // are not overwritten. Presets whose panel id is unknown are queued unchanged.
                    if (CustomPanelModel.Instance.ContainsCustomPanel(preset.PanelId))
                    {
                        //a panel with the same ID exists in the model.  Now we just check to see if the presets
                        //are the same.
                        var modelPanelPreset = PanelPreset.GetPreset(preset.PanelId, preset.Number);

                        if (modelPanelPreset == null || (modelPanelPreset != null && !modelPanelPreset.Equals(preset)))
                        {
                            //it's either new, or the values differ.  We make a new custom panel using this preset
                            var newPreset = new PanelPreset(preset);
                            newPreset.PanelId = CustomPanelModel.Instance.CreateNewCustomPanelFormId();
                            unmatchedPresets.Add(newPreset);
                            tempPreset = newPreset;
                        }
                    }
                    else
                    {
                        unmatchedPresets.Add(preset);
                    }
                }
                // Every device preset is recorded against the node; tempPreset makes sure a
                // re-identified copy is stored rather than the original. For example, a device
                // with one room preset, one matching custom preset and one preset for an unknown
                // panel stores all three, queues one, and shows the dialog.
                StoredPanelPresetTable.Instance.AddExistingPreset(tempPreset, node);
            }

            if (unmatchedPresets.Count > 0)
            {
                AddMissingPanelPresets(node, unmatchedPresets);
            }
        }
    
        /// <summary>
        /// Asks the user with a Yes/No dialog; on No nothing is created, though the presets were
        /// already recorded in StoredPanelPresetTable.
        /// </summary>
        void AddMissingPanelPresets(Node node, PresetCollection missingPresets)
        {
            DialogType dt = DialogType.YesNo;
            string msg = "The device " + node.Name + " contains panel presets that were not found or did not match those in " + TeltaNexStrings.APP_NAME + "." + Environment.NewLine +
                "One or more default panels will be created to contain these presets.";
            var dialog = new Dialog<Answer>(dt, msg, TeltaNexStrings.APP_NAME, Answer.Yes , Answer.No);
            if (dialog.GivenResponse == Answer.Yes)
            {
                // Presets are grouped by panel id so each group becomes one new panel; each
                // creator is disposed right after its panel is built.
                var separatedCollections = missingPresets.SeparateById();
                foreach(var preset in separatedCollections)
                {
                    var panelFromPreset = new CreatePanelFromPreset(preset);
                    panelFromPreset.CreatePanel(node);
                    panelFromPreset.Dispose();
                }
            }
        }
    }
}
