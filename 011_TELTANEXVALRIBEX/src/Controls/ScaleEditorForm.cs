/*
 * Edits a scale's mode and its ticks in a three-column grid holding the value or position, the
 * label and the major flag. The caller sets the parameter, unit, format, range and default ticks,
 * may preset WorkingValues, shows the form, and reads WorkingValues back after OK. Reading turns
 * each valid row into a TickData, and in RealValues mode it converts unit values to positions
 * through the parameter. Fill does the reverse conversion. If the grid holds no tick rows when the
 * form loads, the default ticks are filled in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Foundation;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Edits a widget's custom scale: its mode and a table of ticks. In RealValues mode a tick is
    /// given by its value in the parameter's units (its label shows the value when left empty); in
    /// Arbitrary mode by its position (0 to 1) and a free label.
    /// </summary>
    public class ScaleEditorForm : Form
    {
        private readonly ComboBox _mode = new ComboBox();
        private readonly DataGridView _grid = new DataGridView();
        private readonly Label _range = new Label();

        public ScaleEditorForm()
        {
            Text = "Custom Scale";
            ClientSize = new Size(360, 320);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            _mode.DropDownStyle = ComboBoxStyle.DropDownList;
            _mode.Items.AddRange(new object[] { CustomScaleMode.Default, CustomScaleMode.RealValues, CustomScaleMode.Arbitrary });
            _mode.SetBounds(8, 8, 150, 24);
            _range.SetBounds(166, 12, 186, 20);
            _grid.SetBounds(8, 40, 344, 240);
            _grid.Columns.Add("Value", "Value / Position");
            _grid.Columns.Add("Label", "Label");
            _grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Major", HeaderText = "Major" });
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(196, 288, 75, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(277, 288, 75, 26) };
            Controls.AddRange(new Control[] { _mode, _range, _grid, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public CustomScaleMode ScaleMode
        {
            // With nothing selected in the combo, the mode reads as Default.
            get { return _mode.SelectedItem == null ? CustomScaleMode.Default : (CustomScaleMode)_mode.SelectedItem; }
            // None is not one of the combo's items, so it is shown as Default.
            set { _mode.SelectedItem = value == CustomScaleMode.None ? CustomScaleMode.Default : value; }
        }

        /// <summary>The parameter whose units turn values into positions.</summary>
        public StateVariable DefaultSV { get; set; }

        public eSvUnits DefaultUnit { get; set; }

        public string DefaultFormat { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        /// <summary>The ticks the table starts with when no custom ones are given.</summary>
        public TickData[] DefaultValues { get; set; }

        /// <summary>The ticks of the table.</summary>
        public TickData[] WorkingValues
        {
            get
            {
                var ticks = new List<TickData>();
                foreach (DataGridViewRow row in _grid.Rows)
                {
                    double number;
                    // A row is skipped when it is the blank new-entry row or when its first cell
                    // does not parse as a number in the current culture; for example, an empty
                    // cell or "abc" yields no tick.
                    if (row.IsNewRow || !double.TryParse(Convert.ToString(row.Cells[0].Value), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                        continue;
                    // An unset Major cell counts as false.
                    var tick = new TickData { label = Convert.ToString(row.Cells[1].Value), major = Convert.ToBoolean(row.Cells[2].Value ?? false) };
                    if (ScaleMode == CustomScaleMode.RealValues && DefaultSV != null)
                    {
                        // In RealValues mode the typed number is a unit value, and the parameter
                        // converts it to a position. An empty label is then filled with that
                        // value, formatted in DefaultUnit and DefaultFormat.
                        tick.position = DefaultSV.UnitValToPos(number);
                        if (string.IsNullOrEmpty(tick.label))
                            tick.label = DefaultSV.UnitValueToUnitStringAttributed(number, DefaultUnit, DefaultFormat, false);
                    }
                    else
                    {
                        // In the other modes, or when no parameter is set, the typed number is
                        // already the position.
                        tick.position = number;
                    }
                    ticks.Add(tick);
                }
                return ticks.ToArray();
            }
            set { Fill(value); }
        }

        private void Fill(TickData[] ticks)
        {
            _grid.Rows.Clear();
            // A null tick array leaves the grid empty.
            foreach (TickData tick in ticks ?? new TickData[0])
            {
                // ScaleMode is read at the moment of filling, so the mode should be set before
                // WorkingValues. Otherwise RealValues ticks would show raw positions instead of
                // unit values.
                double shown = ScaleMode == CustomScaleMode.RealValues && DefaultSV != null ? DefaultSV.UnitPosToUnitVal(tick.position) : tick.position;
                _grid.Rows.Add(shown.ToString(CultureInfo.CurrentCulture), tick.label, tick.major);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Shows the allowed range, e.g. "0 to 10".
            _range.Text = MinValue.ToString(CultureInfo.CurrentCulture) + " to " + MaxValue.ToString(CultureInfo.CurrentCulture);
            // A count of one or less means no tick rows were given before the form loaded, since
            // the grid may hold only its new-entry row. In that case the default ticks are used.
            if (_grid.Rows.Count <= 1)
                Fill(DefaultValues);
        }
    }
}
