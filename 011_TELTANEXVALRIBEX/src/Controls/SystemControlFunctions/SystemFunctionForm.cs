/*
 * A modal dialog that edits a copy of a button's system-function list. Picking a type in the first
 * combo box refills the panel combo box, with custom panel names from the service locator or with
 * master panel names. Add builds a function for the chosen panel and Remove drops the selected
 * row. Both then rebuild the list box from FunctionList, so each row index matches a list index.
 * The OK and Cancel buttons only set the dialog result, and FunctionList keeps every edit either
 * way.
 */
namespace TELTANEX.VALRIBEX.Controls.SystemControlFunctions
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Foundation.Interfaces;
    using global::Utilities;

    /// <summary>
    /// Edits the system functions of a button: opening a custom or master panel. A button with
    /// two states (supportsPress) runs each function when it turns on or when it turns off.
    /// FunctionList holds the edited list; the given list is left as it is.
    /// </summary>
    public class SystemFunctionForm : Form
    {
        /// <summary>
        /// The function types offered, in combo-box order. Index 0 (custom panel) is the one
        /// selected when the dialog opens.
        /// </summary>
        private static readonly SystemFunctionType[] Types = { SystemFunctionType.LaunchCustomPanel, SystemFunctionType.LaunchMasterPanel };

        /// <summary>
        /// Each function that AddFunction builds is passed this control through CheckAccessControl.
        /// </summary>
        private readonly Control _control;
        private readonly ListBox _list = new ListBox { Location = new Point(12, 12), Size = new Size(360, 120) };
        private readonly ComboBox _type = new ComboBox { Location = new Point(12, 142), Width = 170, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox _panel = new ComboBox { Location = new Point(192, 142), Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox _onPress = new CheckBox { Location = new Point(12, 172), AutoSize = true, Text = "Run when turned on", Checked = true };
        private readonly Button _add = new Button { Location = new Point(216, 170), Text = "Add" };
        private readonly Button _remove = new Button { Location = new Point(297, 170), Text = "Remove" };

        public SystemFunctionForm(List<SystemFunction> functions, bool supportsPress, Control control)
        {
            _control = control;
            // A null list in gives an empty working list, so the rest of the form never checks for
            // null.
            FunctionList = new List<SystemFunction>(functions ?? new List<SystemFunction>());

            Text = "System Functions";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(384, 240);
            var ok = new Button { Location = new Point(216, 206), Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Location = new Point(297, 206), Text = "Cancel", DialogResult = DialogResult.Cancel };
            AcceptButton = ok;
            CancelButton = cancel;
            // Hiding the check box also makes FillList leave off the on/off suffix and makes
            // AddFunction mark every new function as an on function.
            _onPress.Visible = supportsPress;
            Controls.AddRange(new Control[] { _list, _type, _panel, _onPress, _add, _remove, ok, cancel });

            foreach (SystemFunctionType type in Types)
                _type.Items.Add(type);
            // The handlers are wired before SelectedIndex is set to 0 below, so that assignment
            // fires FillPanels and the panel box is filled when the dialog opens.
            _type.SelectedIndexChanged += (s, e) => FillPanels();
            _list.SelectedIndexChanged += (s, e) => _remove.Enabled = _list.SelectedIndex >= 0;
            _add.Click += (s, e) => AddFunction();
            _remove.Click += (s, e) => RemoveFunction();
            _type.SelectedIndex = 0;
            FillList();
        }

        public List<SystemFunction> FunctionList { get; private set; }

        private void FillPanels()
        {
            _panel.Items.Clear();
            // SelectedItem holds one of the enum values added in the constructor, so this cast
            // matches what the box contains.
            if ((SystemFunctionType)_type.SelectedItem == SystemFunctionType.LaunchCustomPanel)
            {
                var panels = ServiceLocator.Instance.GetService<ICustomPanelNamesAndIDs>();
                // With no custom-panel service registered, the panel box stays empty and Add is
                // disabled below.
                if (panels != null)
                    _panel.Items.AddRange(panels.GetCustomPanelNames());
            }
            else
            {
                _panel.Items.AddRange(SystemFunctionMediator.GetMasterPanelNames());
            }
            if (_panel.Items.Count > 0)
                _panel.SelectedIndex = 0;
            // Add is only enabled while a panel can be chosen, which keeps AddFunction from
            // running without a panel name.
            _add.Enabled = _panel.Items.Count > 0;
        }

        private void FillList()
        {
            _list.Items.Clear();
            foreach (SystemFunction function in FunctionList)
                _list.Items.Add(_onPress.Visible ? function + (function.IsOnFunction ? " (on)" : " (off)") : function.ToString());
            // Clearing the items drops the selection, so Remove is disabled to match until a row
            // is picked again.
            _remove.Enabled = false;
        }

        private void AddFunction()
        {
            string name = _panel.SelectedItem as string;
            // If no panel is selected, nothing is added.
            if (name == null)
                return;
            SystemFunction function;
            if ((SystemFunctionType)_type.SelectedItem == SystemFunctionType.LaunchCustomPanel)
            {
                var panels = ServiceLocator.Instance.GetService<ICustomPanelNamesAndIDs>();
                // The custom panel's form id is looked up by its name. Without the service, the
                // function is built with a null id but still keeps the name.
                function = new LaunchCustomPanelFunction(panels == null ? null : panels.GetCustomPanelFormId(name), name);
            }
            else
            {
                function = new LaunchMasterPanelFunction(name);
            }
            // A single-state button always gets on functions; a two-state button takes the check
            // box's value.
            function.IsOnFunction = !_onPress.Visible || _onPress.Checked;
            function.CheckAccessControl(_control);
            FunctionList.Add(function);
            FillList();
        }

        private void RemoveFunction()
        {
            if (_list.SelectedIndex < 0)
                return;
            // The rows are built one per function in FunctionList order, so the selected row index
            // addresses the same function in the list.
            FunctionList.RemoveAt(_list.SelectedIndex);
            FillList();
        }
    }
}
