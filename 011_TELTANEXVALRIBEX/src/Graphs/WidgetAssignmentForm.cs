/*
 * Runs a dialog where the user binds each widget assignment to a parameter index. On load it
 * builds the candidate parameters in two stages. First come the members of an enum type picked by
 * CollaborationType, each labelled by its Description attribute. Then come entries from
 * CollaborationInfo whose node class IDs match a widget and whose group type suits that
 * collaboration type. The combo box items and _paramIndicies are kept position for position in
 * step, and _labelTable maps each index to its label for the list rows. Assignments and
 * CollaborationType must be set before the form loads, and the edited Assignments are read back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Graphs
{
	public class WidgetAssignmentForm : Form
	{
		private TextBox nameBox;
		private TextBox typeBox;
		private Label label1;
		private Button OK;
		private Button CANCEL;
		private ListBox itemsListBox;
		private ComboBox assignmentComboBox;
		/// <summary>
		/// Candidate groups supplied from outside, matched against widget node class IDs in
		/// GenDevCollabInfo.
		/// </summary>
		private List<CollaborationInfo> _collaborationInfo = new List<CollaborationInfo>();

		private System.ComponentModel.Container components;

		/// <summary>
		/// Built fresh by the Assignments setter; combo selections write parameter indexes into its
		/// elements.
		/// </summary>
		private WidgetAssignment[] _widgetAssignments;
		/// <summary>
		/// Position i holds the parameter index for combo entry i; it is recreated on load by
		/// GenDefaultCollabInfo(Type) and extended by AddCollabInfoToForm.
		/// </summary>
		private List<uint> _paramIndicies;
		/// <summary>
		/// Maps parameter index to display label; it is created on load, and a later entry with the
		/// same index overwrites the earlier label.
		/// </summary>
		private Dictionary<uint, string> _labelTable;
		/// <summary>
		/// True while the list handler forces the combo selection, so the combo handler does not
		/// write that selection back.
		/// </summary>
		private bool _updateLock;
		private WidgetCollaborationType _collaborationType;

		/// <summary>
		/// Shared buffer reused by ItemLabel on every call.
		/// </summary>
		private StringBuilder sb = new StringBuilder(64);
		private global::Utilities.TeltaNexBackground teltaNexBackground1;

	
		public WidgetAssignmentForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit dispose releases the designer container.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public List<CollaborationInfo> CollaborationInfo
		{
			get { return this._collaborationInfo; }
			set { this._collaborationInfo = value; }
		}

		public WidgetCollaborationType CollaborationType
		{
			get { return _collaborationType; }
			set { _collaborationType = value; }
		}

		public WidgetAssignment[] Assignments
		{
			get { return _widgetAssignments; }
			set {
				// A null value yields an empty array, which makes the load handler return without
				// filling anything.
				int len = (value == null) ? 0 : value.Length;
				_widgetAssignments = new WidgetAssignment[len];
				for (int i = 0; i < len; i++)
					_widgetAssignments[i] = new WidgetAssignment(value[i]);
			}
		}
	

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WidgetAssignmentForm));
            this.itemsListBox = new System.Windows.Forms.ListBox();
            this.nameBox = new System.Windows.Forms.TextBox();
            this.typeBox = new System.Windows.Forms.TextBox();
            this.assignmentComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.OK = new System.Windows.Forms.Button();
            this.CANCEL = new System.Windows.Forms.Button();
            this.teltaNexBackground1 = new global::Utilities.TeltaNexBackground();
            this.teltaNexBackground1.SuspendLayout();
            this.SuspendLayout();
            // 
            // itemsListBox
            // 
            this.itemsListBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.itemsListBox.Location = new System.Drawing.Point(24, 22);
            this.itemsListBox.Name = "itemsListBox";
            this.itemsListBox.Size = new System.Drawing.Size(273, 264);
            this.itemsListBox.TabIndex = 0;
            this.itemsListBox.SelectedIndexChanged += new System.EventHandler(this.itemsListBox_SelectedIndexChanged);
            // 
            // nameBox
            // 
            this.nameBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.nameBox.Location = new System.Drawing.Point(320, 40);
            this.nameBox.Name = "nameBox";
            this.nameBox.ReadOnly = true;
            this.nameBox.Size = new System.Drawing.Size(184, 20);
            this.nameBox.TabIndex = 1;
            this.nameBox.Text = "textBox1";
            // 
            // typeBox
            // 
            this.typeBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.typeBox.Location = new System.Drawing.Point(320, 80);
            this.typeBox.Name = "typeBox";
            this.typeBox.ReadOnly = true;
            this.typeBox.Size = new System.Drawing.Size(184, 20);
            this.typeBox.TabIndex = 2;
            this.typeBox.Text = "textBox1";
            // 
            // assignmentComboBox
            // 
            this.assignmentComboBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.assignmentComboBox.Location = new System.Drawing.Point(320, 160);
            this.assignmentComboBox.Name = "assignmentComboBox";
            this.assignmentComboBox.Size = new System.Drawing.Size(184, 21);
            this.assignmentComboBox.TabIndex = 4;
            this.assignmentComboBox.Text = "assignmentComboBox";
            this.assignmentComboBox.SelectedIndexChanged += new System.EventHandler(this.assignmentComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(320, 128);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Select Control Binding:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // OK
            // 
            this.OK.BackColor = System.Drawing.Color.Gainsboro;
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.OK.Location = new System.Drawing.Point(344, 264);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(75, 23);
            this.OK.TabIndex = 5;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = false;
            // 
            // CANCEL
            // 
            this.CANCEL.BackColor = System.Drawing.Color.Gainsboro;
            this.CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CANCEL.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.CANCEL.Location = new System.Drawing.Point(432, 264);
            this.CANCEL.Name = "CANCEL";
            this.CANCEL.Size = new System.Drawing.Size(75, 23);
            this.CANCEL.TabIndex = 6;
            this.CANCEL.Text = "Cancel";
            this.CANCEL.UseVisualStyleBackColor = false;
            // 
            // teltaNexBackground1
            // 
            this.teltaNexBackground1.Controls.Add(this.itemsListBox);
            this.teltaNexBackground1.Controls.Add(this.CANCEL);
            this.teltaNexBackground1.Controls.Add(this.nameBox);
            this.teltaNexBackground1.Controls.Add(this.OK);
            this.teltaNexBackground1.Controls.Add(this.typeBox);
            this.teltaNexBackground1.Controls.Add(this.label1);
            this.teltaNexBackground1.Controls.Add(this.assignmentComboBox);
            this.teltaNexBackground1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.teltaNexBackground1.Location = new System.Drawing.Point(0, 0);
            this.teltaNexBackground1.Name = "teltaNexBackground1";
            this.teltaNexBackground1.Size = new System.Drawing.Size(531, 309);
            this.teltaNexBackground1.TabIndex = 7;
            // 
            // WidgetAssignmentForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(531, 309);
            this.ControlBox = false;
            this.Controls.Add(this.teltaNexBackground1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WidgetAssignmentForm";
            this.Text = "Widget Assignment Form";
            this.Load += new System.EventHandler(this.WidgetAssignmentForm_Load);
            this.teltaNexBackground1.ResumeLayout(false);
            this.teltaNexBackground1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Builds "controlName&lt;TAB&gt;label" for a list row; the assignment's index must already
		/// be in _labelTable, since the dictionary indexer throws on a missing key.
		/// </summary>
		private string ItemLabel(WidgetAssignment wa)
		{
			sb.Remove(0,sb.Length);
			sb.Append(wa._controlName); sb.Append("\t"); sb.Append(_labelTable[wa._paramNubIdx]);
			return sb.ToString();
		}

		/// <summary>
		/// The order matters: the label table must exist before either generator writes to it, and
		/// the enum pass must run first because it creates _paramIndicies, which the second pass
		/// appends to.
		/// </summary>
		private void WidgetAssignmentForm_Load(object sender, System.EventArgs e)
		{
			if (_widgetAssignments == null || _widgetAssignments.Length == 0)
				return;

			_labelTable = new Dictionary<uint, string>();
			GenDefaultCollabInfo();
			GenDevCollabInfo();
			foreach (WidgetAssignment wa in _widgetAssignments)
				itemsListBox.Items.Add(ItemLabel(wa));

			// Selecting the first row raises the list handler, which fills the name and type boxes
			// and the combo selection.
			itemsListBox.SelectedIndex = 0;
		}

		/// <summary>
		/// Picks the enum type for the current collaboration type; a type outside these five adds
		/// no enum entries.
		/// </summary>
		private void GenDefaultCollabInfo()
		{
            if (_collaborationType == WidgetCollaborationType.PARAMETRIC)
            {
                GenDefaultCollabInfo(typeof(ParameterIndex));
                return;
            }

			if (_collaborationType == WidgetCollaborationType.BANDPASS)
			{
				GenDefaultCollabInfo (typeof (CrossoverIndex));
				return;
			}

			if (_collaborationType == WidgetCollaborationType.DYNAMIC)
			{
				GenDefaultCollabInfo (typeof (DynParameterIndex));
				return;
			}

			if (_collaborationType == WidgetCollaborationType.DE_ESSER)
			{
				GenDefaultCollabInfo (typeof (DeEsserIndex));
				return;
			}
			if (_collaborationType == WidgetCollaborationType.FIR)
			{
				GenDefaultCollabInfo (typeof (FIRIIRIndex));
				return;
			}
			
		}

		/// <summary>
		/// Walks the public fields of the enum; only the named constants have the enum's own type,
		/// so the backing value field is skipped.
		/// </summary>
		private void GenDefaultCollabInfo(System.Type tt)
		{
			System.Reflection.FieldInfo[] fi = tt.GetFields();
			_paramIndicies = new List<uint>();
			int i = 0;
			foreach (System.Reflection.FieldInfo f in fi)
			{
				if (f.FieldType == tt)
				{
					// The raw constant is unboxed as int, so the enum's underlying type must be
					// int.
					uint parmIndex = (uint)((int)f.GetRawConstantValue());
					System.ComponentModel.DescriptionAttribute[] dar =
						(System.ComponentModel.DescriptionAttribute[])f.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

					// Every constant needs a Description attribute, since the first one is read
					// without a check.
					string label = dar[0].Description;
					// Appending to both lists in the same step keeps them aligned: a constant with
					// value 3 and description "Gain" lands at the same position in both, and
					// _labelTable[3] becomes "Gain".
					_paramIndicies.Add(parmIndex);
					_labelTable[parmIndex] = label;
					i++;
					this.assignmentComboBox.Items.Add(label);
				}
			}
		}
		
		/// <summary>
		/// Each info is checked against every node class ID and every assignment, so the same info
		/// can reach AddCollabInfoToForm many times; that method drops repeats.
		/// </summary>
		private void GenDevCollabInfo()
        {
            foreach (CollaborationInfo info in _collaborationInfo)
            {
                if (_collaborationType == WidgetCollaborationType.PARAMETRIC)
                {
                    // big switch statement here to determine which classis are to be grouped
                    foreach (ushort className in info.NodeClassIDList)
                    {
                        foreach (WidgetAssignment wa in _widgetAssignments)
                        {
                            if (className == wa.NodeClassID)
                            {
                                // Only these three group types are kept; continue moves on to the
                                // next assignment.
                                switch (info.Type)
                                {
                                    case BuddyProcessingGroups.PARAMETRIC_EQ:
                                    case BuddyProcessingGroups.LOW_COMPRESSOR:
                                    case BuddyProcessingGroups.HIGH_COMPRESSOR:
                                        break;
                                    default:
                                        continue;
                                }
                                AddCollabInfoToForm(info);
                            }
                        }
                    }
                }

                if (_collaborationType == WidgetCollaborationType.BANDPASS)
                {
                    foreach (ushort className in info.NodeClassIDList)
                    {
                        foreach (WidgetAssignment wa in _widgetAssignments)
                        {
                            if (className == wa.NodeClassID)
                            {
                                if (info.Type == BuddyProcessingGroups.CROSSOVER)
                                {
                                    AddCollabInfoToForm(info);
                                }
                            }
                        }
                    }
                }

			    if (_collaborationType == WidgetCollaborationType.DYNAMIC)
			    {
				    foreach (ushort className in info.NodeClassIDList)
				    {
					    foreach (WidgetAssignment wa in _widgetAssignments)
					    {
						    if (className == wa.NodeClassID)
						    {
							    // For dynamics, only gain, compressor and limiter groups are kept.
							    switch (info.Type)
							    {
								    case BuddyProcessingGroups.INPUT_GAIN:
								    case BuddyProcessingGroups.COMPRESSOR:
								    case BuddyProcessingGroups.LIMITER:
								    case BuddyProcessingGroups.OUTPUT_GAIN:
									    break;
								    default:
									    continue;
							    }
							    AddCollabInfoToForm(info);
						    }
					    }
				    }
			    }

			    if (_collaborationType == WidgetCollaborationType.DE_ESSER)
			    {
				    foreach (ushort className in info.NodeClassIDList)
				    {
					    foreach (WidgetAssignment wa in _widgetAssignments)
					    {
						    if (className == wa.NodeClassID)
						    {
							    if (info.Type == BuddyProcessingGroups.DE_ESSER)
							    {
								    AddCollabInfoToForm(info);
							    }
						    }
					    }
				    }
			    }

			    if (_collaborationType == WidgetCollaborationType.FIR)
			    {
				    foreach (ushort className in info.NodeClassIDList)
				    {
					    foreach (WidgetAssignment wa in _widgetAssignments)
					    {
						    if (className == wa.NodeClassID)
						    {
							    if (info.Type == BuddyProcessingGroups.FIR_IIR)
							    {
								    AddCollabInfoToForm(info);
							    }
						    }
					    }
				    }
			    }
			}
		}

		/// <summary>
		/// Adds an info's parameters only if none of its names is already a combo entry, so an info
		/// reached several times is added once.
		/// </summary>
		private void AddCollabInfoToForm(CollaborationInfo info)
		{
			bool parmExists = false;
			foreach(string s in info.ParameterList)
			{
				if (assignmentComboBox.FindStringExact(s) != -1)
				{
                    parmExists = true;
					break;
				}
			}

		    if (!parmExists)
			{
				// Names and nub IDs are appended in the same order. For example, names ["A","B"]
				// with IDs [10,11] become the last two combo entries, and _labelTable maps 10 to
				// "A".
				assignmentComboBox.Items.AddRange(info.ParameterList.ToArray());
				_paramIndicies.AddRange(info.NubIDList);
				for (int i = 0; i < info.ParameterList.Count; i++)
					_labelTable[info.NubIDList[i]] = info.ParameterList[i].ToString();
			}
		}

		/// <summary>
		/// Shows the selected assignment and moves the combo to the first position whose index
		/// equals its ParamNubIndex; if none matches, the combo keeps its current selection.
		/// </summary>
		private void itemsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int idx = this.itemsListBox.SelectedIndex;
			int len = this._widgetAssignments.Length;
			if (idx != -1 && idx < len)
			{
				WidgetAssignment wa = this._widgetAssignments[idx];
				this.nameBox.Text = wa._controlName;
				if (wa._control != null)
					this.typeBox.Text = wa._control.CtrlType;
				else
					this.typeBox.Text = "<unknown>";

				for (int i = 0; i < _paramIndicies.Count; i++)
				{
					if (_paramIndicies[i] == wa.ParamNubIndex)
					{
						// Setting the selection raises the combo handler, which writes this same
						// index back.
						this.assignmentComboBox.SelectedIndex = i;
						break;
					}
				}
			}
			else
			{
				// When no valid row is selected, the boxes are cleared and the combo is reset to
				// its first entry under the lock, so no assignment changes.
				nameBox.Text = null;
				typeBox.Text = null;
				_updateLock = true;
				this.assignmentComboBox.SelectedIndex = 0;
				_updateLock = false;
			}
		}

		private void assignmentComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignores selection changes that the list handler forces while the lock is set.
			if (_updateLock) return;

			int idx = this.itemsListBox.SelectedIndex;
			if (this._widgetAssignments == null || this._widgetAssignments.Length < idx)
				return;

			WidgetAssignment wa = _widgetAssignments[idx];
			// Because combo positions and _paramIndicies line up, the combo position maps straight
			// to a parameter index.
			wa._paramNubIdx = _paramIndicies[assignmentComboBox.SelectedIndex];
			// Replacing the row text shows the new label. The list handler is then called again to
			// refresh the detail boxes.
			this.itemsListBox.Items[idx] = ItemLabel(wa);
			itemsListBox_SelectedIndexChanged(null, null);
		}


	}
}
