/*
 * Edits a DeviceStateLogic model through a WPF dialog: which device conditions trigger a state,
 * whether all, any or a percentage of devices must match, optional activation and deactivation
 * presets, and an audio file to play or stop. Most properties read and write the model directly,
 * while the threshold choice is cached in a private enum and mirrored into Model.Logic as "all",
 * "one" or an "N%" string. The constructor parses Model.Logic and builds the condition list,
 * restoring checked items from Model.NodeEventList. UpdateDeviceConditionList can later add fault
 * names taken from the selected nodes. Checked conditions and the percentage go back to the model
 * only when UpdateStateIndicatonLogic runs, which the OK command does after setting the dialog
 * result.
 */
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using PanelPreset = TELTANEX.VALRIBEX.Storage.PanelPreset;

namespace Components.ViewModels
{
    public class StateIndicationViewModel : INotifyPropertyChanged
    {
        public string AudioFileName
        {
            // A null SoundFile is shown as an empty string, so bindings do not receive null from
            // this getter.
            get => Model.SoundFile ?? "";

            set
            {
                Model.SoundFile = value;
                OnPropertyChanged("AudioFileName");
            }
        }

        public ICommand BrowseButtonClickCommand { get; private set; }

        public ICommand HelpButtonClickCommand { get; private set; }

        public bool AllThresholdEnabled
        {
            // The three threshold booleans are views of the single _threshold value, so setting
            // one to true makes the other two read false; setting false changes nothing.
            get => _threshold == LogicThresholds.All;

            set
            {
                if (value)
                {
                    _threshold = LogicThresholds.All;
                    // Only the PercentageThresholdEnabled change is announced here, not a change
                    // for AllThresholdEnabled itself.
                    OnPropertyChanged("PercentageThresholdEnabled");
                }
            }
        }

        public bool AnyThresholdEnabled
        {
            get => _threshold == LogicThresholds.Any;

            set
            {
                if (value)
                {
                    _threshold = LogicThresholds.Any;
                    OnPropertyChanged("PercentageThresholdEnabled");
                }
            }
        }

        public bool AreActivationPresetsEnabled
        {
            get => Model.EnableActivePresets;

            set
            {
                Model.EnableActivePresets = value;

                // Turning activation presets off also clears the preset type to null, which raises
                // a change for ActivationPresetType; the enabled flag itself raises no
                // notification.
                if (!value)
                {
                    ActivationPresetType = null;
                }
            }
        }

        public bool AreDeactivationPresetsEnabled
        {
            get
            {
                return Model.EnableInactivePresets;
            }

            set
            {
                Model.EnableInactivePresets = value;

                // Same as for activation: disabling clears DeactivationPresetType and notifies
                // only that property.
                if (!value)
                {
                    DeactivationPresetType = null;
                }
            }
        }

        public string ActivationPresetGroupName
        {
            // These accessors reach into ActivePreset directly, so Model.ActivePreset must be
            // non-null while the view is bound.
            get => Model.ActivePreset.Qualifier;

            set => Model.ActivePreset.Qualifier = value;
        }

        public string ActivationPresetName
        {
            get => Model.ActivePreset.Event;

            set => Model.ActivePreset.Event = value;
        }

        public string ActivationPresetType
        {
            get
            {
                return Model.ActivePreset.Action;
            }

            set
            {
                Model.ActivePreset.Action = value;

                OnPropertyChanged("ActivationPresetType");
            }
        }

        public string DeactivationPresetGroupName
        {
            get => Model.InactivePreset.Qualifier;

            set => Model.InactivePreset.Qualifier = value;
        }

        public string DeactivationPresetName
        {
            get => Model.InactivePreset.Event;

            set => Model.InactivePreset.Event = value;
        }

        public string DeactivationPresetType
        {
            get
            {
                return Model.InactivePreset.Action;
            }

            set
            {
                Model.InactivePreset.Action = value;

                OnPropertyChanged("DeactivationPresetType");
            }
        }

        public ObservableCollection<DeviceCondition> DeviceConditions { get; private set; }

        /// <summary>
        /// Lists each root node that is not busy as "address : name : class", e.g. a node at 12
        /// named Amp of class X gives "12 : Amp : X".
        /// </summary>
        public static IEnumerable<string> DeviceNames
        {
            get
            {
                foreach (Node node in NodeCollectionManager.Instance.RootNodeCollection)
                {
                    if (!node.Busy)
                    {
                        yield return node.Address + " : " + node.Name + " : " + node.ClassName;
                    }
                }
            }
        }

        /// <summary>
        /// Passes through the preset names the store returns for the given device string.
        /// </summary>
        public static IEnumerable<string> DevicePresets(string device)
        {
            foreach (string preset in Presets.DevicePreset.GetNodePresets(device))
            {
                yield return preset;
            }
        }

        public static IEnumerable<string> PanelNames
        {
            get
            {
                // Duplicates are removed, so a panel with several stored presets appears once in
                // the list.
                List<PanelPreset> panelPresets = TELTANEX.VALRIBEX.Storage.Presets.PanelPreset.GetAllPanelPresets().ToList();

                return panelPresets.ConvertAll(p => p.PanelName).Distinct();
            }
        }

        /// <summary>
        /// Yields "number : name" for each preset whose PanelName equals panelName exactly; an
        /// unknown name yields nothing.
        /// </summary>
        public static IEnumerable<string> PanelPresets(string panelName)
        {
            foreach (PanelPreset panel in TELTANEX.VALRIBEX.Storage.Presets.PanelPreset.GetAllPanelPresets())
            {
                if (panel.PanelName == panelName)
                {
                    var sb = new System.Text.StringBuilder();
                    sb.Append(panel.Number);
                    sb.Append(" : ");
                    sb.Append(panel.Name);
                    yield return sb.ToString();
                }
            }
        }

        public bool IsStateLogicEnabled
        {
            get => _isStateLogicEnabled;

            set
            {
                _isStateLogicEnabled = value;
                OnPropertyChanged("IsStateLogicEnabled");
            }
        }

        public ICommand OkButtonClickCommand { get; private set; }

        public bool PercentageThresholdEnabled
        {
            get => _threshold == LogicThresholds.Percentage;

            set
            {
                if (value)
                {
                    _threshold = LogicThresholds.Percentage;
                    OnPropertyChanged("PercentageThresholdEnabled");
                }
            }
        }

        public bool PlayAudioEnabled
        {
            get => Model.EnableSound;

            set => Model.EnableSound = value;
        }

        /// <summary>
        /// Fixed labels for the three preset kinds; a new list is built on every read.
        /// </summary>
        public static IEnumerable<string> PresetsStrings
        {
            get
            {
                return new List<string> { "Panel Preset", "Device Preset", "Venue Preset" };
            }
        }

        public ICommand SelectLogicThresholdCommand { get; private set; }

        public bool StopAudioEnabled
        {
            get => Model.DisableSound;

            set => Model.DisableSound = value;
        }

        /// <summary>
        /// Used when the percentage threshold is chosen; the constructor defaults it to 50 and
        /// overwrites it with the number parsed from Model.Logic.
        /// </summary>
        public int ThresholdPercentage { get; set; }

        public static IEnumerable<string> VenueRecalls
        {
            get
            {
                foreach (string preset in Presets.VenuePresetRecall.GetVenuePresets())
                {
                    yield return preset;
                }
            }
        }

        /// <summary>
        /// Every bound property reads or writes this model directly, so most edits reach it before
        /// OK; the checked conditions and the percentage are written only by
        /// UpdateStateIndicatonLogic.
        /// </summary>
        private DeviceStateLogic Model { get; set; }

        /// <summary>
        /// Private record of which threshold radio button is active; the bool threshold properties
        /// compare against it.
        /// </summary>
        private enum LogicThresholds
        {
            All,
            Any,
            None,
            Percentage
        }

        public StateIndicationViewModel(DeviceStateLogic deviceStateLogic)
        {
            Model = deviceStateLogic;

            BrowseButtonClickCommand = new RelayCommand(
                param =>
                BrowseButtonClicked()
                );

            HelpButtonClickCommand = new RelayCommand(
                param =>
                HelpButtonClicked()
                );

            OkButtonClickCommand = new RelayCommand(
            param =>
            OkButtonClicked(param as Window)
            );

            SelectLogicThresholdCommand = new RelayCommand(param =>
            LogicThresholdChanged(param as RadioButton));

            // Set before the switch so a Logic value that fails to parse, such as "abc%", leaves
            // 50.
            ThresholdPercentage = 50;
            switch (Model.Logic)
            {
                case "all":
                    AllThresholdEnabled = true;
                    break;

                case "one":
                    AnyThresholdEnabled = true;
                    break;

                // Any other string is treated as a percentage: "75%" is trimmed of '%' to "75" and
                // parsed to 75.
                default:
                    PercentageThresholdEnabled = true;
                    int result;
                    if (int.TryParse(Model.Logic.Trim('%'), out result))
                    {
                        ThresholdPercentage = result;
                    }
                    break;
            }

            // Conditions are built fresh, then their checked state is restored from the names
            // already stored in Model.NodeEventList.
            DeviceConditions = new ObservableCollection<DeviceCondition>();

            InitializeDeviceConditionList();

            UpdateConditionSelection();
        }
        /// <summary>
        /// Resets the list to the six fixed conditions; fault-specific entries are appended
        /// afterwards by UpdateDeviceConditionList.
        /// </summary>
        private void InitializeDeviceConditionList()
        {
            DeviceConditions.Clear();
            DeviceConditions.Add(new DeviceCondition(DeviceStateLogic.OFFLINE_STR));
            DeviceConditions.Add(new DeviceCondition(DeviceStateLogic.ONLINE_STR));
            DeviceConditions.Add(new DeviceCondition(DeviceStateLogic.FAULT_STR));
            DeviceConditions.Add(new DeviceCondition(DeviceStateLogic.WARNING_STR));
            DeviceConditions.Add(new DeviceCondition(DeviceStateLogic.CLIP_STR));
            DeviceConditions.Add(new DeviceCondition(DeviceStateLogic.LOCATE_STR));
        }

        private void UpdateConditionSelection()
        {
            foreach (DeviceCondition item in DeviceConditions)
            {
                // Matching is by exact name; a stored name missing from the current list is not
                // shown, and UpdateStateIndicatonLogic rebuilds NodeEventList from this list
                // alone.
                item.IsSelected = Model.NodeEventList.Contains(item.Name);
            }
        }

        /// <summary>
        /// Rebuilds the conditions for the current node selection: one node adds all its fault
        /// names, several nodes add only names shared between them, and selection is restored from
        /// the model at the end so earlier choices survive the rebuild.
        /// </summary>
        public void UpdateDeviceConditionList(List<Node> selectedNodes)
        {
            InitializeDeviceConditionList();

            if (selectedNodes.Count == 1)
            {
                if (selectedNodes[0].Faults != null)
                {
                    List<NodeFaultAttribute> faultList = selectedNodes[0].Faults.ToList();

                    faultList.ForEach(item =>
                    {
                        DeviceConditions.Add(new DeviceCondition(item.Name));
                    });
                }
            }
            else
            {
                // The shared-fault list is refilled for each multi-node pass; without clearing,
                // names from an earlier selection would carry over.
                _currentListOfFaultEvents.Clear();
                DeviceFaultsCommonAcrossNodes(selectedNodes);
            }

            UpdateConditionSelection();
        }

        /// <summary>
        /// Adds nothing if any node lacks faults or the list is empty. Otherwise each node is
        /// compared with every other one, and a fault name is added once it appears on at least two
        /// nodes, not necessarily on all: with A {F1, F2}, B {F2} and C {F3}, only F2 is added.
        /// </summary>
        private void DeviceFaultsCommonAcrossNodes(List<Node> Nodes)
        {
            int matchCount = 0;

            // Search of nodes to make sure their are faults for each node
            foreach (Node node in Nodes)
            {
                if (node.Faults == null || node.Faults.Length == 0)
                {
                    return;
                }
            }

            for (int i = 0; i < Nodes.Count; i++)
            {
                List<NodeFaultAttribute> faultList = new List<NodeFaultAttribute>(Nodes[i].Faults);

                // A single fault match should count for all faults for the node
                if (Nodes.Count == 1)
                {
                    matchCount++;

                    foreach(NodeFaultAttribute name in faultList)
                    {
                        if(!_currentListOfFaultEvents.Contains(name.Name))
                        {
                            _currentListOfFaultEvents.Add(name.Name);
                        }
                    }
                    continue;
                }

                for (int x = 0; x < Nodes.Count; x++)
                {
                    // Skip current node to eliminate comparing to itself
                    if (x != i)
                    {
                        List<NodeFaultAttribute> compareFaultList = new List<NodeFaultAttribute>(Nodes[x].Faults);

                        // Each ordered pair is compared, so a name shared by A and B is counted
                        // once from A's side and again from B's side; only whether the total
                        // exceeds zero matters.
                        matchCount += CompareFaults(faultList, compareFaultList);
                    }
                }
            }

            // matchCount stays zero when no pair shares a name, so nothing is appended then.
            if (matchCount > 0)
            {
                _currentListOfFaultEvents.ForEach(item =>
                {
                    DeviceConditions.Add(new DeviceCondition(item));
                });
            }
        }

        /// <summary>
        /// Counts every pair of equal names between the two lists and records each matched name
        /// once in _currentListOfFaultEvents; a name repeated within a list raises the count more
        /// than once. E.g. {F1, F2} against {F2, F3} returns 1 and records F2.
        /// </summary>
        private int CompareFaults(List<NodeFaultAttribute> faultList, List<NodeFaultAttribute> compareFaultList)
        {
            int faultCount = 0;

            foreach (NodeFaultAttribute compareNode in compareFaultList)
            {
                foreach (NodeFaultAttribute node in faultList)
                {
                    if (node.Name == compareNode.Name)
                    {
                        faultCount++;

                        if (!_currentListOfFaultEvents.Contains(compareNode.Name))
                        {
                            _currentListOfFaultEvents.Add(compareNode.Name);
                        }
                    }
                }
            }

            return faultCount;
        }

        private void BrowseButtonClicked()
        {
            // Uses the Windows Forms file dialog, with the media extension filter taken from a
            // shared strings constant.
            System.Windows.Forms.OpenFileDialog dlgOpenFile = new System.Windows.Forms.OpenFileDialog();

            if (dlgOpenFile != null)
            {
                dlgOpenFile.Filter = Foundation.TeltaNexStrings.MEDIA_FILE_EXTENSIONS;
                dlgOpenFile.Title = "Select Audio File";

                // Only an OK result with a non-empty path replaces the audio file; cancelling
                // keeps the previous one. Setting AudioFileName writes the model and notifies the
                // view.
                if ((dlgOpenFile.ShowDialog() == System.Windows.Forms.DialogResult.OK) && dlgOpenFile.FileName != "")
                {
                    AudioFileName = dlgOpenFile.FileName;
                }
            }
        }

        private void HelpButtonClicked()
        {
            // Opens this dialog's help topic within the application's help namespace, with no
            // owner control.
            System.Windows.Forms.Help.ShowHelp(null, Utilities.TeltaNexApplication.HelpNameSpace, "/State_Indication_Settings.htm");
        }

        /// <summary>
        /// Closes the dialog and updates the state indication logic in response to clicking the OK button.
        /// </summary>
        private void OkButtonClicked(Window viewWindow)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it; the model update
            // follows in the same handler.
            viewWindow.DialogResult = true;

            UpdateStateIndicatonLogic();
        }

        /// <summary>
        /// Replaces Model.NodeEventList with the names of the checked conditions, in list order.
        /// </summary>
        public void UpdateStateIndicatonLogic()
        {
            Model.NodeEventList.Clear();

            foreach (DeviceCondition item in DeviceConditions)
            {
                if (item.IsSelected)
                {
                    Model.NodeEventList.Add(item.Name);
                }
            }

            // All and Any are written into Model.Logic at once by LogicThresholdChanged; here only
            // the percentage form is rewritten, so a value edited after the radio click is kept,
            // e.g. 30 becomes "30%".
            if (PercentageThresholdEnabled)
            {
                Model.Logic = ThresholdPercentage + "%";
            }
        }

        /// <summary>
        /// Mirrors a radio button click into Model.Logic using the button's Tag: "All" stores
        /// "all", "Any" stores "one", and any other tag stores the current percentage such as
        /// "50%".
        /// </summary>
        private void LogicThresholdChanged(RadioButton radioButton)
        {
            // An unchecked button returns early; a null IsChecked is handled as if checked.
            if (radioButton.IsChecked.HasValue && !radioButton.IsChecked.Value)
            {
                return;
            }

            switch (radioButton.Tag.ToString())
            {
                case "All":
                    Model.Logic = "all";
                    return;

                case "Any":
                    Model.Logic = "one";
                    return;
            }

            Model.Logic = ThresholdPercentage.ToString() + "%";
        }

        /// <summary>
        /// One row of the condition list: a condition name and whether it is checked, both raising
        /// change notifications for binding.
        /// </summary>
        public class DeviceCondition : INotifyPropertyChanged
        {
            private bool _isSelected;
            private string _name;

            public DeviceCondition(string name)
            {
                Name = name;
                IsSelected = false;
            }

            public bool IsSelected
            {
                get => _isSelected;
                set 
                { 
                    _isSelected = value; 
                    OnPropertyChanged("IsSelected"); 
                }
            }

            public string Name
            {
                get => _name;
                set 
                { 
                    _name = value; 
                    OnPropertyChanged("Name"); 
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// State logic starts enabled; in this code the flag lives only in the view model and is
        /// never written to the model.
        /// </summary>
        private bool _isStateLogicEnabled = true;

        private LogicThresholds _threshold;
        /// <summary>
        /// Scratch list of fault names shared between selected nodes, filled by CompareFaults and
        /// cleared before each multi-node rebuild.
        /// </summary>
        private List<string> _currentListOfFaultEvents = new List<string>();
    }
}
