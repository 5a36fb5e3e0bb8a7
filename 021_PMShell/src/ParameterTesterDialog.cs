/*
 * A Windows Forms dialog for testing one state variable. Read parses the typed object address,
 * looks up the object through the control link manager and keeps the state variable with the
 * chosen id in _sv. Set writes the typed value into that kept state variable and shows the value
 * it then reports. Set therefore works only after a Read has found a parameter.
 */
using System;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace PMShell
{
    /// <summary>
    /// The debug ribbon's parameter tester: finds a parameter by its object address and SV id,
    /// shows its value and sets a new one.
    /// </summary>
    public class ParameterTesterDialog : Form
    {
        private readonly TextBox _address = new TextBox { Left = 90, Top = 10, Width = 160 };
        /// <summary>
        /// The chosen id is cast to ushort when reading, so this maximum keeps every selectable
        /// value in range.
        /// </summary>
        private readonly NumericUpDown _svId = new NumericUpDown { Left = 90, Top = 40, Width = 160, Maximum = ushort.MaxValue };
        private readonly TextBox _value = new TextBox { Left = 90, Top = 70, Width = 160 };
        private readonly Label _status = new Label { Left = 10, Top = 130, Width = 330 };
        private StateVariable _sv;

        public ParameterTesterDialog()
        {
            Text = "Parameter Tester";
            Width = 370;
            Height = 200;
            var read = new Button { Text = "Read", Left = 90, Top = 100 };
            var set = new Button { Text = "Set", Left = 175, Top = 100 };
            read.Click += (s, e) => Read();
            set.Click += (s, e) => Set();
            Controls.AddRange(new Control[] { new Label { Text = "Object", Left = 10, Top = 13 }, _address,
                new Label { Text = "SV id", Left = 10, Top = 43 }, _svId, new Label { Text = "Value", Left = 10, Top = 73 }, _value, read, set, _status });
        }

        private void Read()
        {
            IQNetAddress address;
            try
            {
                address = new IQNetAddress(_address.Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                _status.Text = "The object address is node.vd.object.";
                return;
            }
            ControlLinkManager clm = ControlLinkManager.Instance;
            // A missing manager or a missing object leads to "no parameter" instead of an
            // exception.
            var obj = clm == null ? null : clm.Object(address);
            // Every Read replaces _sv, so a failed Read also makes a later Set refuse.
            _sv = obj == null ? null : obj.StateVariables[(ushort)_svId.Value];
            _value.Text = _sv == null ? string.Empty : _sv.ParameterValue;
            _status.Text = _sv == null ? "No such parameter." : _sv.Name;
        }

        private void Set()
        {
            if (_sv == null)
            {
                _status.Text = "Read a parameter first.";
                return;
            }
            // The value is set in the state variable's own unit type. The box is then refilled
            // from ParameterValue, so it shows what the variable holds after the set.
            _sv.SetUnitString(_sv.UnitType, _value.Text);
            _value.Text = _sv.ParameterValue;
        }
    }
}
