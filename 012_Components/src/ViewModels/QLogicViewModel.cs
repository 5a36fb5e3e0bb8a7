/*
 * LED-style view model that shows whether a set of devices meets a state rule evaluated by a
 * DeviceStateLogic. Whenever the logic reports a change, DeviceStateChanged evaluates it again,
 * announces DeviceState and sets Color to the on or off brush. Devices lists each root node that
 * is not busy, preselected where the logic already names it. The selection command pushes the
 * selected nodes to StateIndicationViewModel, and UpdateNodesList writes them back into the logic
 * as node strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections.ObjectModel;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls;
using Controls;
using Foundation.Interfaces;
using Foundation;
using Utilities;

namespace Components.ViewModels
{
    /// <summary>
    /// Q Logic View Model
    /// </summary>
    public class QLogicViewModel : QViewModel   
    {
        DeviceStateLogic _stateLogic;
        Brush _onColor = new SolidColorBrush(Colors.Green);
        Brush _offColor = new SolidColorBrush(Colors.DarkGray);
        /// <summary>
        /// Starts dark gray; the constructor's first DeviceStateChanged call replaces it with the
        /// brush for the evaluated state.
        /// </summary>
        Brush _currentColor = new SolidColorBrush(Colors.DarkGray);
        bool _currentState = false;
        ObservableCollection<DeviceInfo> _deviceInfo = new ObservableCollection<DeviceInfo>();

        [Browsable(false)]
        public StateIndicationViewModel StateIndicationViewModel { get; private set; }

        public QLogicViewModel()
            : this(new DeviceStateLogic())
        {
        }
       
        public QLogicViewModel(DeviceStateLogic stateLogic)
        {
            _stateLogic = stateLogic;
            _stateLogic.DeviceStateChanged += new DeviceStateChangedDelegate(DeviceStateChanged);
            StateIndicationViewModel = new StateIndicationViewModel(_stateLogic);

            DeviceSelectionChangedCommand = new RelayCommand(delegate(object param) { DeviceSelectionChanged();});

            // Evaluates once so Color matches the state. The device list is then built before the
            // selection is applied, because DeviceSelectionChanged reads _deviceInfo.
            DeviceStateChanged();
            PopulateDeviceSelectionInfo();
            DeviceSelectionChanged();
        }

        public override void Dispose()
        {            
            // Unsubscribes before disposing the logic; clearing the field makes a second Dispose
            // skip this block.
            if (_stateLogic != null)
            {
                _stateLogic.DeviceStateChanged -= new DeviceStateChangedDelegate(DeviceStateChanged);
                _stateLogic.Dispose();
                _stateLogic = null;
            }

            OnDispose();            
        }

        [Category("Appearance")]
        [ColorEditorType(ColorEditorTypeAttribute.EditorTypes.SolidColorBrush)]
        [DisplayName("On Color"),
        Description("The color of the system LED in the on state."),
        Editor(typeof(Foundation.ColorEditor), typeof(UITypeEditor))]
        public Brush OnColor
        {
            get
            {
                return _onColor;
            }
            set
            {
                _onColor = value;
                // The new brush is applied at once only if it matches the current state; otherwise
                // it is used at the next state change.
                if (_currentState)
                {
                    Color = _onColor;
                }
            }
        }

        [ColorEditorType(ColorEditorTypeAttribute.EditorTypes.SolidColorBrush)]
        [Category("Appearance")]
        [DisplayName("Off Color"),
        Description("The color of the system LED in the off state."),
        Editor(typeof(Foundation.ColorEditor), typeof(UITypeEditor))]
        public Brush OffColor
        {
            get
            {
                return _offColor;
            }
            set
            {
                _offColor = value;
                if (!_currentState)
                {
                    Color = _offColor;
                }
            }
        }

        [Category("State Indication")]
        [DisplayName("On State Logic")]
        [Editor(typeof(DeviceStateLogicEditor), typeof(UITypeEditor))]
        public DeviceStateLogic StateLogic
        {
            get { return _stateLogic; }
            set
            {
                // The old logic is unsubscribed and deactivated before the new one is activated,
                // subscribed and evaluated, so only the newest logic drives this LED.
                RemoveStateIndicationEvents(_stateLogic);

                _stateLogic = value;

                AddStateIndicationEvents(_stateLogic);
            }
        }


        private void AddStateIndicationEvents(DeviceStateLogic indication)
        {
            if (indication != null)
            {
                // The DeviceStateChanged call right after subscribing refreshes Color for the new
                // logic without waiting for an event.
                indication.GoActive();
                indication.DeviceStateChanged += new DeviceStateChangedDelegate(DeviceStateChanged);
                DeviceStateChanged();
            }
        }

        private void RemoveStateIndicationEvents(DeviceStateLogic indication)
        {
            if (indication != null)
            {
                indication.DeviceStateChanged -= new DeviceStateChangedDelegate(DeviceStateChanged);
                indication.Deactivate();
            }
        }

        void DeviceStateChanged()
        {
            // Requires a non-null _stateLogic.
            _currentState = _stateLogic.Evaluate();
            OnPropertyChanged("DeviceState");
            UpdateLEDStatus();
        }

        private void UpdateLEDStatus() {
            Color = _currentState ? _onColor : _offColor;
        }

        [Browsable(false)]
        public ICommand DeviceSelectionChangedCommand { get; private set; }

        private void DeviceSelectionChanged()
        {
            List<Node> nodes = new List<Node>();

            foreach (DeviceInfo item in _deviceInfo)
            {
                if (item.IsSelected)
                {
                    nodes.Add(item.Node);
                }
            }

            // State logic is enabled only while at least one device is selected; with none
            // selected, the condition list keeps its previous contents.
            StateIndicationViewModel.IsStateLogicEnabled = _deviceInfo.Any(item => item.IsSelected);
            if (nodes.Count > 0)
            {
                StateIndicationViewModel.UpdateDeviceConditionList(nodes);
            }
        }

        [Browsable(false)]
        public ObservableCollection<DeviceInfo> Devices
        {
            get { return _deviceInfo; }
            set
            {
                _deviceInfo = value;

                OnPropertyChanged("Devices");
            }
        }

        void PopulateDeviceSelectionInfo()
        {
            foreach (Node node in NodeCollectionManager.Instance.RootNodeCollection)
            {
                if (!node.Busy)
                {
                    // A node counts as selected when the logic's node list holds a string that
                    // CompareTo finds equal to GetNodeString(node).
                    bool isSelected = _stateLogic == null ? false : _stateLogic.Nodes.Any(item => item.CompareTo(DeviceStateLogic.GetNodeString(node)) == 0);
                    _deviceInfo.Add(new DeviceInfo() { IsSelected = isSelected, Node = node });
                }
            }
        }

        [Browsable(false)]
        public Brush Color
        {
            get
            {
                return _currentColor;
            }
            set
            {
                _currentColor = value;
                OnPropertyChanged("Color");
            }
        }

        [Browsable(false)]
        public string DeviceState
        {
            get
            {
                List<string> stateStrings = new List<string>();
                bool offline = false;

                // Collects each distinct known state once, as the state name plus a trailing
                // space, with a newline between entries. For example, two nodes in one state and a
                // third in another give two entries.
                foreach (string item in _stateLogic.Nodes)
                {
                    Node n = _stateLogic.GetNode(item);
                    Foundation.enDeviceState state = n.CurrentDeviceState;

                    if (state != Foundation.enDeviceState.DeviceStateUnknown)
                    {
                        string str = string.Format("{0} ", state.ToString());

                        if (!stateStrings.Contains(str))
                        {
                            if (stateStrings.Count > 0)
                            {
                                stateStrings.Add(Environment.NewLine);
                            }
                            stateStrings.Add(str);
                        }
                    }

                    // Offline is flagged only while no known state has been collected. At the end
                    // it takes effect only if no node had a known state and at least one was not
                    // online; otherwise the result is the state list, or Ok.
                    if ((stateStrings.Count == 0) && !n.Online)
                    {
                        offline = true;
                    }
                }

                if (stateStrings.Count == 0)
                {
                    if (offline)
                    {
                        stateStrings.Add("Offline");
                    }
                }

                return stateStrings.Count > 0 ? string.Concat(stateStrings.ToArray()) : "Ok";
            }
        }        
        
        public void UpdateNodesList()
        {
            // Rebuilds the logic's node list from scratch out of the selected devices, in Devices
            // order; requires StateLogic to be set.
            StateLogic.Nodes.Clear();
            _deviceInfo.Where(item=> item.IsSelected).ToList().ForEach(item=>StateLogic.Nodes.Add(DeviceStateLogic.GetNodeString(item.Node)));
        }
    }
}
