using System;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Components
{
	/// <summary>
	/// The "Duplicate Special" dialog of the panel designer: how many copies of the selected
	/// controls to make, laid out in a row, a column or a table at the given offsets, and whether
	/// the copies are readdressed by stepping their node, object or parameter.
	/// A row of N copies is N rows, a column of N copies is N columns, a table is rows times columns.
	/// </summary>
	public class CopyRepeatForm : Form
	{
		public enum DuplicateLayout
		{
			Row,
			Column,
			TableRowFirst,
			TableColumnFirst
		}

		private const string NoIncrement = "None";
		private const string NodeIncrement = "Node";
		private const string ObjectIncrement = "Object";
		private const string ParameterIncrement = "Parameter";

		private readonly ComboBox _layout = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly NumericUpDown _rows = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 1 };
		private readonly NumericUpDown _columns = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 1 };
		private readonly NumericUpDown _xDirection = new NumericUpDown { Minimum = -10000, Maximum = 10000 };
		private readonly NumericUpDown _yDirection = new NumericUpDown { Minimum = -10000, Maximum = 10000 };
		private readonly ComboBox _assignment = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly NumericUpDown _incrementValue = new NumericUpDown { Minimum = -1000, Maximum = 1000, Value = 1 };
		private readonly CheckBox _detach = new CheckBox { Text = "Detach copies for reassignment", AutoSize = true };
		private readonly CheckBox _copyParameter = new CheckBox { Text = "Copy parameter values", AutoSize = true, Checked = true };

		public CopyRepeatForm()
		{
			Text = "Duplicate Special";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			_layout.Items.AddRange(new object[] { "Row", "Column", "Table, rows first", "Table, columns first" });
			_layout.SelectedIndex = 0;
			_layout.SelectedIndexChanged += (sender, e) => UpdateCountFields();
			SetAssignmentOptions(NoIncrement);

			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;

			var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
			AddRow(table, "Layout", _layout);
			AddRow(table, "Rows", _rows);
			AddRow(table, "Columns", _columns);
			AddRow(table, "X offset", _xDirection);
			AddRow(table, "Y offset", _yDirection);
			AddRow(table, "Increment", _assignment);
			AddRow(table, "Increment by", _incrementValue);
			AddRow(table, string.Empty, _detach);
			AddRow(table, string.Empty, _copyParameter);
			var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			table.Controls.Add(buttons);
			table.SetColumnSpan(buttons, 2);
			Controls.Add(table);
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			UpdateCountFields();
		}

		private static void AddRow(TableLayoutPanel table, string label, Control field)
		{
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
			table.Controls.Add(field);
		}

		private void UpdateCountFields()
		{
			_rows.Enabled = LayoutType != DuplicateLayout.Column;
			_columns.Enabled = LayoutType != DuplicateLayout.Row;
		}

		public DuplicateLayout LayoutType => (DuplicateLayout)Math.Max(0, _layout.SelectedIndex);

		public int Rows => (int)_rows.Value;

		public int Columns => (int)_columns.Value;

		/// <summary>
		/// The number of copies the layout makes; setting it sets both the rows and the columns.
		/// </summary>
		public int NumberCopies
		{
			get
			{
				switch (LayoutType)
				{
					case DuplicateLayout.Row:
						return Rows;
					case DuplicateLayout.Column:
						return Columns;
					default:
						return Rows * Columns;
				}
			}
			set
			{
				_rows.Value = _columns.Value = Math.Max(_rows.Minimum, Math.Min(_rows.Maximum, value));
			}
		}

		/// <summary>
		/// The step of the X offset: the designer's grid width.
		/// </summary>
		public int XGridSize
		{
			get { return (int)_xDirection.Increment; }
			set { _xDirection.Increment = Math.Max(1, value); }
		}

		/// <summary>
		/// The step of the Y offset: the designer's grid height.
		/// </summary>
		public int YGridSize
		{
			get { return (int)_yDirection.Increment; }
			set { _yDirection.Increment = Math.Max(1, value); }
		}

		public int XDirection
		{
			get { return (int)_xDirection.Value; }
			set { _xDirection.Value = Math.Max(_xDirection.Minimum, Math.Min(_xDirection.Maximum, value)); }
		}

		public int YDirection
		{
			get { return (int)_yDirection.Value; }
			set { _yDirection.Value = Math.Max(_yDirection.Minimum, Math.Min(_yDirection.Maximum, value)); }
		}

		public bool EnableNodeAssignmentOptions
		{
			set { if (value) SetAssignmentOptions(NoIncrement, NodeIncrement); }
		}

		public bool EnableNodeAndObjectAssignmentOptions
		{
			set { if (value) SetAssignmentOptions(NoIncrement, NodeIncrement, ObjectIncrement); }
		}

		public bool EnableAllAssignmentOptions
		{
			set { if (value) SetAssignmentOptions(NoIncrement, NodeIncrement, ObjectIncrement, ParameterIncrement); }
		}

		/// <summary>
		/// Controls with system functions but no device address can only step their parameter.
		/// </summary>
		public bool EnableSystemFuncAssignmentOptions
		{
			set { if (value) SetAssignmentOptions(NoIncrement, ParameterIncrement); }
		}

		public void EnableAssignmentSelectionCombo(bool enable)
		{
			_assignment.Enabled = enable;
			_incrementValue.Enabled = enable;
		}

		private void SetAssignmentOptions(params string[] options)
		{
			_assignment.Items.Clear();
			_assignment.Items.AddRange(options);
			_assignment.SelectedIndex = 0;
			EnableAssignmentSelectionCombo(options.Length > 1);
		}

		private bool IsIncrementChosen(string kind) => _assignment.Enabled && Equals(_assignment.SelectedItem, kind);

		public bool IncrementNode => IsIncrementChosen(NodeIncrement);

		public bool IncrementObject => IsIncrementChosen(ObjectIncrement);

		public bool IncrementParameter => IsIncrementChosen(ParameterIncrement);

		public int IncrementNodeValue => IncrementNode ? (int)_incrementValue.Value : 0;

		public int IncrementObjectValue => IncrementObject ? (int)_incrementValue.Value : 0;

		public int IncrementParameterValue => IncrementParameter ? (int)_incrementValue.Value : 0;

		public bool DetatchForReassignment => _detach.Checked;

		public bool CopyParameter => _copyParameter.Checked;
	}
}
