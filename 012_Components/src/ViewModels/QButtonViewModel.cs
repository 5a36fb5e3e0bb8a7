using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing.Design;

using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
using TELTANEX.VALRIBEX.Storage;

using Utilities;
using Foundation;
using Foundation.Interfaces;
using Components.Interfaces;
using Components.Views;


namespace Components.ViewModels
{   
    /// <summary>
    /// <c>IQViewModel</c> for a multi-state button <c>ViewModel</c>.
    /// </summary>
    public class QButtonViewModel : QDiscreteViewModel, ISystemFunctionCommand, ISystemFunctionSupport, IHaveMouseDownCallbackOnSelectionCanvas
    {
        /// <summary>
        /// Shows drop shadows below the text of the <c>QButtonView</c> if true.
        /// </summary>
        private bool _showDropShadow = true;

        /// <summary>
        /// Tells whether this QButtonViewModel is Checked (in a state other than 0, or index 0 in Items), otherwise tells whether this QButtonViewModel is not Checked (at position 0 in Items).
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// Displays whether the text-based label under the <c>QButtonView</c> is shown or not.
        /// </summary>
        private bool _showLabel;

        /// <summary>
        /// A private reference to the <c>DiscreteItem</c> corresponding to the model's current state.
        /// </summary>        
        private DiscreteItem _currentItem;

        /// <summary>
        /// Last value that matched an item, used to reselect after the items are edited.
        /// </summary>
        private double _currentValue;

        /// <summary>
        /// Holds a list of non-slugged labels
        /// </summary>
        private readonly List<string> _unsluggedLabels = new List<string>();
        /// <summary>
        /// Set while the editor replaces items so IsChecked reselects the current item instead of
        /// advancing.
        /// </summary>
        private bool _updateFromEditor;

        /// <summary>
        /// A list of <c>SystemFunction</c>s to be performed when this <c>QButtonViewModel</c> changes to a certain state.
        /// </summary>
        private List<SystemFunction> _systemFunctions = new List<SystemFunction>();

        /// <summary>
        /// <c>RelayCommand</c> exposed by ClickCommand
        /// </summary>
        private RelayCommand _clickCommand;

        private Action _clickAction;

        /// <summary>
        /// Constructor - Creates a new instance of the <c>QButtonViewModel</c>, which inherits and extends the <c>QDiscreteViewModel</c>.
        /// </summary>
        /// <param name="model">The back-end model object.</param>
        public QButtonViewModel(IQMultiParameterModel model)
            : base(model)
        {
            Foreground = Brushes.White;
        }

        public override DiscreteItem CreateEmptyItem()
        {
            return new ButtonItem();
        }


        protected override void LoadList()
        {
            // Runs only on an empty list so items set by the editor or storage are kept.
            if (_items.Count != 0)
                return;


            // Fallback two-state list; when a state variable is present its positions 0 and 1
            // supply the values and labels.
            var color1 = new ButtonItem(Colors.Gray, "OFF", "Control Label", 0);
            var color2 = new ButtonItem(Colors.Green, "ON", "Control Label", 1);

            if (Primary.SV != null)
            {
                var value = Convert.ToDouble(Primary.SV.UnitPosToVal(0));
                var label = Primary.SV.UnitPosToString(0, Primary.SV.UnitType, Primary.SV.UnitStringFormat, true);
                color1.Label = label;
                color1.Value = value;

                var value2 = Convert.ToDouble(Primary.SV.UnitPosToVal(1));
                var label2 = Primary.SV.UnitPosToString(1, Primary.SV.UnitType, Primary.SV.UnitStringFormat, true);
                color2.Label = label2;
                color2.Value = value2;
            }

            // ON is added before OFF, and _unsluggedLabels keeps the same order so ItemsClone can
            // pair them by index.
            _items.Add(color2);
            _items.Add(color1);

            _unsluggedLabels.Add(color2.Label);
            _unsluggedLabels.Add(color1.Label);
        }

        protected override DiscreteItem Select(Double value)
        {
            var selected = base.Select(value);

            if (selected != null && Primary != null && Primary.SV != null)
            {
                _currentItem = selected;
                // Any non-zero value counts as checked. Setting IsChecked during a storage update
                // only reselects _currentItem.
                IsChecked = Convert.ToBoolean(value);
                _currentValue = value;
            }
            else
            {
                // An unknown value keeps the previous item rather than clearing the selection.
                selected = _currentItem;
            }

            return selected;
        }

        /// <summary>
        /// Exposes the private <c>_isChecked</c> field.
        /// A getter and setter method.
        /// If the change comes from storage or the editor, or there are no items, the current item is selected.
        /// Otherwise the index of the current item is incremented by 1 and wraps at the maximum count,
        /// and the item at that index is selected.
        /// Raises a property changed notification for <c>IsChecked</c>.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // Storage and editor updates keep the current item; a user toggle advances to the
                // next item instead, so the bool value itself does not choose the state.
                if (_updateFromStorage || _updateFromEditor || _items.Count <= 0)
                {
                    SelectedItem = _currentItem;
                }
                else
                {
                    // Wrapping Zeroth Index
                    int nextIndex = (_items.IndexOf(_currentItem) + 1);
                    // With three items the states cycle 0, 1, 2, 0; an item not in the list gives
                    // IndexOf -1 and so goes to index 0.
                    nextIndex = (nextIndex < _items.Count) ? nextIndex : 0; // wraps index if greater than count
                    SelectedItem = _items[nextIndex];
                    _currentItem = SelectedItem;

                }
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Exposes the private <c>_showLabel</c> field.
        /// The setter method assigns the new value to the private <c>_showLabel</c> field.
        /// The getter returns the current value of <c>_showLabel</c>.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DisplayName("Show Label")]
        [System.ComponentModel.Description("Whether or not to show a text-based label below this button.")]
        public bool ShowLabel
        {
            get { return _showLabel; }
            set
            {
                _showLabel = value;
                OnPropertyChanged("ShowLabel");
            }
        }

        /// <summary>
        /// Exposes the private <c>_showDropShadow</c> field.
        /// The setter method assigns the new value to the private <c>_showDropShadow</c> field.
        /// The getter returns the value of <c>_showDropShadow</c>.
        /// </summary>
        [System.ComponentModel.DisplayName("Show Drop Shadows")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Whether or not to show drop shadows below the text of the button.")]
        public bool ShowDropShadow
        {
            get { return _showDropShadow; }
            set
            {
                _showDropShadow = value;
                OnPropertyChanged("ShowDropShadow");
            }
        }


        /// <summary>
        /// Determines which function list to call when the state variables have changed.
        /// </summary>
        /// <param name="isOnFunction">Set to true if the state variable are on, otherwise false.</param>
        private void ExecuteSystemFunction(bool isOnFunction)
        {
            // Selected first so the list is not enumerated while a function runs.
            List<SystemFunction> sysFuncs = new List<SystemFunction>();
            foreach (SystemFunction func in _systemFunctions)
            {
                if (func.IsOnFunction == isOnFunction)
                {
                    sysFuncs.Add(func);
                }
            }
            foreach (SystemFunction func in sysFuncs)
            {
                func.Execute();
            }
        }

        /// <summary>
        /// Gets a list of turn on SystemFunctions.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<SystemFunction> OnSystemFunctions
        {
            get
            {
                List<SystemFunction> list = new List<SystemFunction>();
                // The setter never stores null, so this check only guards against it.
                if (_systemFunctions != null)
                {
                    foreach (SystemFunction func in _systemFunctions)
                    {
                        if (func != null && func.IsOnFunction)
                        {
                            list.Add(func);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Gets a list of turn off SystemFunctions.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<SystemFunction> OffSystemFunctions
        {
            get
            {
                List<SystemFunction> list = new List<SystemFunction>();
                foreach (SystemFunction func in _systemFunctions)
                {
                    if (!func.IsOnFunction)
                    {
                        list.Add(func);
                    }
                }
                return list;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override ObservableCollection<DiscreteItem> ItemsClone
        {
            get
            {
                var itemsClone = new ObservableCollection<DiscreteItem>();
                int i = -1;
                foreach (ButtonItem item in _items)
                {

                    // Assumes _unsluggedLabels has one entry per item in the same order; the label
                    // copy is the unparsed form so the editor shows the slugs.
                    itemsClone.Add(new ButtonItem(item.Display, item.Caption, _unsluggedLabels[++i], item.Value));
                }

                return itemsClone;
            }
        }

        public override void UpdateItems(ICollection<DiscreteItem> list)
        {
            _items.Clear();
            _unsluggedLabels.Clear();

            foreach (ButtonItem item in list)
            {
                // The live item gets the parsed label while the raw text is kept for editing.
                var label = _sviService.SlugParse(item.Label, Primary);
                _unsluggedLabels.Add(item.Label);
                _items.Add(new ButtonItem(item.Display, item.Caption, label, item.Value));
            }

            // Reselects by the last known value without advancing the button state or writing to
            // the state variables.
            _updateFromEditor = true;
            _selectedItem = Select(_currentValue);
            OnPropertyChanged("SelectedItem");
            _updateFromEditor = false;
        }




        /// <summary>
        /// Gets or sets the list of <c>SystemFunction</c>s.
        /// </summary>
        [TypeConverter(typeof(SystemFunctionConverter))]
        [DefaultValue(null)]
        [Description("Assigns specific system operations to be performed when the button is pressed.")]
        [Category("System Functions")]
        [DisplayName("System Functions")]
        [Editor("TELTANEX.VALRIBEX.WPFControls.SystemFunctionEditor", typeof(UITypeEditor))]
        public List<SystemFunction> SystemFunctions
        {
            set
            {
                // Old functions are unhooked before replacement, and those not kept in the new
                // list are disposed.
                foreach (SystemFunction func in _systemFunctions)
                {
                    func.ConnectionChanged -= SystemFunction_ConnectionChanged;
                    if (value == null || !value.Contains(func))
                        func.Dispose();
                }

                if (value == null)
                {
                    _systemFunctions = new List<SystemFunction>();
                }
                else
                {
                    _systemFunctions = value;
                }
                // Attach mode is assessed before the new handlers are hooked, from each function's
                // current IsConnected.
                AssessControlAttachMode();
                foreach (SystemFunction func in _systemFunctions)
                {
                    // Functions of type None are never watched, as they do not affect attach mode.
                    if (func.Type != SystemFunctionType.None)
                    {
                        func.ConnectionChanged += SystemFunction_ConnectionChanged;
                    }
                }



            }
            get
            {
                return _systemFunctions;
            }
        }

        protected override void OnDispose()
        {
            foreach (SystemFunction func in _systemFunctions)
            {
                func.Dispose();
            }

            if (_clickCommand != null)
            {
                _clickCommand.Dispose();
                _clickCommand = null;
            }

            _clickAction = null;

            base.OnDispose();
        }

        public void UpdatePanelSystemFunctions()
        {
            foreach (SystemFunction func in _systemFunctions)
            {
                if ((func.Type == SystemFunctionType.PanelAlarm ||
                        func.Type == SystemFunctionType.FootswitchAlarm) &&
                        !string.IsNullOrEmpty(func.PanelName))
                {
                    // A panel name is turned into an id once and then cleared, so later calls skip
                    // that function.
                    func.PanelId = PanelPreset.PanelIdFromName(func.PanelName);
                    func.PanelName = "";
                }
            }
        }

        protected override void AssessControlAttachMode()
        {
            base.AssessControlAttachMode();

            var hasNone = false;
            var hasAttach = false;

            if (_systemFunctions != null && _systemFunctions.Count > 0)
            {
                foreach (var sf in _systemFunctions)
                {
                    if (sf.Type != SystemFunctionType.None)
                    {
                        if (sf.IsConnected)
                        {
                            hasAttach = true;
                        }
                        else
                        {
                            // One disconnected function makes the control Partial regardless of
                            // the others.
                            hasNone = true;
                            break;
                        }
                    }
                }
            }

            if (hasNone)
            {
                AttachMode = ControlAttachMode.Partial;
            }
            else if (hasAttach || AttachMode == ControlAttachMode.Permanent)
            {
                AttachMode = ControlAttachMode.Permanent;
            }
            else
            {
                AttachMode = ControlAttachMode.None;
            }
        }

        private void SystemFunction_ConnectionChanged(bool connected)
        {
            AssessControlAttachMode();
        }

        #region ISystemFunctionCommand interface implementation

        [Browsable(false)]
        public System.Windows.Input.ICommand ClickCommand
        {
            get
            {
                if (_clickCommand == null)
                    _clickCommand = new RelayCommand(param => Click());

                return _clickCommand;
            }
        }

        private void Click()
        {
            // This has to execute first, because ExecuteSystemFunction(...) checks the
            // isChecked state of buttons inside the SystemFunctions list- and when the
            // execute of ClickAction is performed, it changes the IsChecked property.
            if (ClickAction != null)
                ClickAction();

            // Runs the on or off list by the checked state left after ClickAction.
            ExecuteSystemFunction(_isChecked);
        }

        [Browsable(false)]
        public Action ClickAction
        {
            get { return _clickAction; }
            set { _clickAction = value; }
        }
        #endregion

        public virtual bool HandleSelectionCanvasMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggled before Click so the functions that run match the new state.
            IsChecked = !IsChecked;
            Click();
            // Returning false stops further handling of the mouse down.
            return false; // Kills the current pipeline
        }
    }
    #region Editors
    public class SystemFunctionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var _value = value as List<SystemFunction>;
            if (_value == null)
                return value;

            bool supportsPress = false;
            var buttonModel = context.Instance as QButtonViewModel;
            if (buttonModel != null)
            {
                // Press support is offered only for two-state buttons.
                if (buttonModel.Items.Count == 2)
                    supportsPress = true;
            }

            SystemFunctionForm _editor = new SystemFunctionForm(_value, supportsPress, null);
            System.Windows.Forms.DialogResult _result = _editor.ShowDialog();

            // Cancel returns the original list unchanged.
            if (_result == System.Windows.Forms.DialogResult.OK)
                value = _editor.FunctionList;

            return value;
        }
    }
    #endregion
}
