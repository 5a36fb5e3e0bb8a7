namespace TELTANEX.VALRIBEX.Controls
{
    partial class TeltaNexPresetTriggerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private global::Utilities.TeltaNexBackground teltaNexBackground1;
        private System.Windows.Forms.Button DisableButton;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label RangeLabel;
        private System.Windows.Forms.Label UnitLabel;
        private System.Windows.Forms.RadioButton AutoResetRadio;
        private System.Windows.Forms.RadioButton ManualResetRadio;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox TriggerThresholdTextBox;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox ConditionComboBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button ModifyButton;
        private System.Windows.Forms.TextBox ParameterDescTextBox;
        private System.Windows.Forms.TextBox ObjectAddressDescTextBox;
        private System.Windows.Forms.TextBox VirtualDeviceDescTextBox;
        private System.Windows.Forms.TextBox DeviceAddressDescTextBox;
        private System.Windows.Forms.TextBox ParameterTextBox;
        private System.Windows.Forms.TextBox ObjectAddressTextBox;
        private System.Windows.Forms.TextBox VitrualDeviceTextBox;
        private System.Windows.Forms.TextBox DeviceAddressTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox triggerNameTextBox;
        private System.Windows.Forms.Button helpButton;
        private Gui.Wizard.Wizard wizardLogicRun;
        private Gui.Wizard.WizardPage wizardPageConditionSelection;
        private Gui.Wizard.WizardPage wizardPageNameAndParameterSelection;
        private Gui.Wizard.WizardPage wizardPageActionSelection;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox EnablePlayAudioCheckbox;
        private System.Windows.Forms.CheckBox EnableActActionCheckBox;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.ComboBox Action2ComboBox;
        private System.Windows.Forms.ComboBox ActActionComboBox;
        private System.Windows.Forms.ComboBox Action1ComboBox;
        private System.Windows.Forms.GroupBox DeactivationGroupBox;
        private System.Windows.Forms.CheckBox DisablePlayAudioCheckbox;
        private System.Windows.Forms.CheckBox EnableDeactActionCheckbox;
        private System.Windows.Forms.ComboBox Deact2ComboBox;
        private System.Windows.Forms.ComboBox DeactActionComboBox;
        private System.Windows.Forms.ComboBox Deact1ComboBox;
        private Gui.Wizard.WizardPage wizardPageRuleSummary;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox SummaryGroupBox;
        private System.Windows.Forms.RichTextBox SummaryActivationRichTextBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private TELTANEX.VALRIBEX.Controls.APSE.ParameterDataGrid parameterListView;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox LogMsgTextbox;
        private System.Windows.Forms.ComboBox LogMsgTypeCombobox;
        private System.Windows.Forms.ComboBox LogMsgPriorityCombobox;
        private System.Windows.Forms.CheckBox EnableLogCheckBox;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox ActAudioFileTextBox;
        private System.Windows.Forms.Label ParameterThresholdWarningLabel;
        private System.Windows.Forms.CheckBox MomentaryPresetCheckbox;
        private System.Windows.Forms.Label SupportsMomentaryPresetLabel;
        private System.Windows.Forms.Label deactTypeLabel;
        private System.Windows.Forms.Label deactPriorityLabel;
        private System.Windows.Forms.Label deactMessageLabel;
        private System.Windows.Forms.TextBox DeactLogMsgTextbox;
        private System.Windows.Forms.ComboBox DeactLogMsgTypeCombobox;
        private System.Windows.Forms.ComboBox DeactLogMsgPriorityCombobox;
        private System.Windows.Forms.CheckBox EnableDeactLogCheckBox;
        private System.Windows.Forms.Label label19;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                if (_enableWizardButton == null)
                {
                    this._enableWizardButton -= new WizardButtonEnableHandler(EnableWizardButton);
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TeltaNexPresetTriggerForm));
            this.teltaNexBackground1 = new global::Utilities.TeltaNexBackground();
            this.wizardLogicRun = new Gui.Wizard.Wizard();
            this.wizardPageActionSelection = new Gui.Wizard.WizardPage();
            this.label19 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.ActAudioFileTextBox = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.LogMsgTextbox = new System.Windows.Forms.TextBox();
            this.LogMsgTypeCombobox = new System.Windows.Forms.ComboBox();
            this.LogMsgPriorityCombobox = new System.Windows.Forms.ComboBox();
            this.EnableLogCheckBox = new System.Windows.Forms.CheckBox();
            this.EnablePlayAudioCheckbox = new System.Windows.Forms.CheckBox();
            this.EnableActActionCheckBox = new System.Windows.Forms.CheckBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.Action2ComboBox = new System.Windows.Forms.ComboBox();
            this.ActActionComboBox = new System.Windows.Forms.ComboBox();
            this.Action1ComboBox = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.DeactivationGroupBox = new System.Windows.Forms.GroupBox();
            this.deactTypeLabel = new System.Windows.Forms.Label();
            this.deactPriorityLabel = new System.Windows.Forms.Label();
            this.deactMessageLabel = new System.Windows.Forms.Label();
            this.DeactLogMsgTextbox = new System.Windows.Forms.TextBox();
            this.DeactLogMsgTypeCombobox = new System.Windows.Forms.ComboBox();
            this.DeactLogMsgPriorityCombobox = new System.Windows.Forms.ComboBox();
            this.EnableDeactLogCheckBox = new System.Windows.Forms.CheckBox();
            this.SupportsMomentaryPresetLabel = new System.Windows.Forms.Label();
            this.MomentaryPresetCheckbox = new System.Windows.Forms.CheckBox();
            this.DisablePlayAudioCheckbox = new System.Windows.Forms.CheckBox();
            this.EnableDeactActionCheckbox = new System.Windows.Forms.CheckBox();
            this.Deact2ComboBox = new System.Windows.Forms.ComboBox();
            this.DeactActionComboBox = new System.Windows.Forms.ComboBox();
            this.Deact1ComboBox = new System.Windows.Forms.ComboBox();
            this.wizardPageConditionSelection = new Gui.Wizard.WizardPage();
            this.ParameterThresholdWarningLabel = new System.Windows.Forms.Label();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.AutoResetRadio = new System.Windows.Forms.RadioButton();
            this.ManualResetRadio = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.TriggerThresholdTextBox = new System.Windows.Forms.TextBox();
            this.RangeLabel = new System.Windows.Forms.Label();
            this.UnitLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.ConditionComboBox = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.wizardPageNameAndParameterSelection = new Gui.Wizard.WizardPage();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.triggerNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.parameterListView = new TELTANEX.VALRIBEX.Controls.APSE.ParameterDataGrid();
            this.ModifyButton = new System.Windows.Forms.Button();
            this.wizardPageRuleSummary = new Gui.Wizard.WizardPage();
            this.SummaryGroupBox = new System.Windows.Forms.GroupBox();
            this.SummaryActivationRichTextBox = new System.Windows.Forms.RichTextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.helpButton = new System.Windows.Forms.Button();
            this.DisableButton = new System.Windows.Forms.Button();
            this.ParameterDescTextBox = new System.Windows.Forms.TextBox();
            this.ObjectAddressDescTextBox = new System.Windows.Forms.TextBox();
            this.VirtualDeviceDescTextBox = new System.Windows.Forms.TextBox();
            this.DeviceAddressDescTextBox = new System.Windows.Forms.TextBox();
            this.ParameterTextBox = new System.Windows.Forms.TextBox();
            this.ObjectAddressTextBox = new System.Windows.Forms.TextBox();
            this.VitrualDeviceTextBox = new System.Windows.Forms.TextBox();
            this.DeviceAddressTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.teltaNexBackground1.SuspendLayout();
            this.wizardLogicRun.SuspendLayout();
            this.wizardPageActionSelection.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.DeactivationGroupBox.SuspendLayout();
            this.wizardPageConditionSelection.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.wizardPageNameAndParameterSelection.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.wizardPageRuleSummary.SuspendLayout();
            this.SummaryGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // teltaNexBackground1
            // 
            this.teltaNexBackground1.Controls.Add(this.wizardLogicRun);
            this.teltaNexBackground1.Controls.Add(this.helpButton);
            this.teltaNexBackground1.Controls.Add(this.DisableButton);
            this.teltaNexBackground1.Location = new System.Drawing.Point(-1, 0);
            this.teltaNexBackground1.Name = "teltaNexBackground1";
            this.teltaNexBackground1.Size = new System.Drawing.Size(596, 445);
            this.teltaNexBackground1.TabIndex = 14;
            // 
            // wizardLogicRun
            // 
            this.wizardLogicRun.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.wizardLogicRun.Controls.Add(this.wizardPageRuleSummary);
            this.wizardLogicRun.Controls.Add(this.wizardPageActionSelection);
            this.wizardLogicRun.Controls.Add(this.wizardPageConditionSelection);
            this.wizardLogicRun.Controls.Add(this.wizardPageNameAndParameterSelection);
            this.wizardLogicRun.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wizardLogicRun.Location = new System.Drawing.Point(0, 12);
            this.wizardLogicRun.Name = "wizardLogicRun";
            this.wizardLogicRun.Pages.AddRange(new Gui.Wizard.WizardPage[] {
            this.wizardPageNameAndParameterSelection,
            this.wizardPageConditionSelection,
            this.wizardPageActionSelection,
            this.wizardPageRuleSummary});
            this.wizardLogicRun.Size = new System.Drawing.Size(596, 433);
            this.wizardLogicRun.TabIndex = 15;
            this.wizardLogicRun.CloseFromCancel += new System.ComponentModel.CancelEventHandler(this.wizard1_CloseFromCancel);
            this.wizardLogicRun.WizardHelp += new System.Windows.Forms.HelpEventHandler(this.wizard1_WizardHelp);
            this.wizardLogicRun.Load += new System.EventHandler(this.TeltaNexPresetTriggerForm_Load);
            // 
            // wizardPageActionSelection
            // 
            this.wizardPageActionSelection.Controls.Add(this.label19);
            this.wizardPageActionSelection.Controls.Add(this.groupBox5);
            this.wizardPageActionSelection.Controls.Add(this.label12);
            this.wizardPageActionSelection.Controls.Add(this.label13);
            this.wizardPageActionSelection.Controls.Add(this.DeactivationGroupBox);
            this.wizardPageActionSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageActionSelection.IsFinishPage = false;
            this.wizardPageActionSelection.Location = new System.Drawing.Point(0, 0);
            this.wizardPageActionSelection.Name = "wizardPageActionSelection";
            this.wizardPageActionSelection.Size = new System.Drawing.Size(596, 385);
            this.wizardPageActionSelection.TabIndex = 3;
            this.wizardPageActionSelection.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPage3_CloseFromNext);
            this.wizardPageActionSelection.ShowFromNext += new System.EventHandler(this.wizardPage3_ShowFromNext);
            // 
            // label19
            // 
            this.label19.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label19.Location = new System.Drawing.Point(51, 347);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(490, 40);
            this.label19.TabIndex = 24;
            this.label19.Text = "Attention: If \"Play Audio\" is selected above and Logic rules are running on server,then\"Play Audio\" settings will be ignored.";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.ActAudioFileTextBox);
            this.groupBox5.Controls.Add(this.label18);
            this.groupBox5.Controls.Add(this.label17);
            this.groupBox5.Controls.Add(this.label16);
            this.groupBox5.Controls.Add(this.LogMsgTextbox);
            this.groupBox5.Controls.Add(this.LogMsgTypeCombobox);
            this.groupBox5.Controls.Add(this.LogMsgPriorityCombobox);
            this.groupBox5.Controls.Add(this.EnableLogCheckBox);
            this.groupBox5.Controls.Add(this.EnablePlayAudioCheckbox);
            this.groupBox5.Controls.Add(this.EnableActActionCheckBox);
            this.groupBox5.Controls.Add(this.BrowseButton);
            this.groupBox5.Controls.Add(this.Action2ComboBox);
            this.groupBox5.Controls.Add(this.ActActionComboBox);
            this.groupBox5.Controls.Add(this.Action1ComboBox);
            this.groupBox5.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox5.Location = new System.Drawing.Point(34, 37);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(524, 139);
            this.groupBox5.TabIndex = 11;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "6. Activation Event";
            // 
            // ActAudioFileTextBox
            // 
            this.ActAudioFileTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ActAudioFileTextBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ActAudioFileTextBox.Location = new System.Drawing.Point(94, 46);
            this.ActAudioFileTextBox.Name = "ActAudioFileTextBox";
            this.ActAudioFileTextBox.ReadOnly = true;
            this.ActAudioFileTextBox.Size = new System.Drawing.Size(341, 21);
            this.ActAudioFileTextBox.TabIndex = 13;
            this.ActAudioFileTextBox.TextChanged += new System.EventHandler(this.ActionPageValidation);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label18.Location = new System.Drawing.Point(272, 75);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(35, 13);
            this.label18.TabIndex = 22;
            this.label18.Text = "Type:";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label17.Location = new System.Drawing.Point(91, 75);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(45, 13);
            this.label17.TabIndex = 21;
            this.label17.Text = "Priority:";
            this.label17.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label16.Location = new System.Drawing.Point(92, 105);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(53, 13);
            this.label16.TabIndex = 20;
            this.label16.Text = "Message:";
            // 
            // LogMsgTextbox
            // 
            this.LogMsgTextbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.LogMsgTextbox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LogMsgTextbox.Location = new System.Drawing.Point(151, 99);
            this.LogMsgTextbox.Multiline = true;
            this.LogMsgTextbox.Name = "LogMsgTextbox";
            this.LogMsgTextbox.Size = new System.Drawing.Size(365, 27);
            this.LogMsgTextbox.TabIndex = 19;
            this.LogMsgTextbox.TextChanged += new System.EventHandler(this.ActionPageValidation);
            this.LogMsgTextbox.Leave += new System.EventHandler(this.LogMsgTextbox_Leave);
            // 
            // LogMsgTypeCombobox
            // 
            this.LogMsgTypeCombobox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.LogMsgTypeCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LogMsgTypeCombobox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LogMsgTypeCombobox.FormattingEnabled = true;
            this.LogMsgTypeCombobox.Items.AddRange(new object[] {
            "Error",
            "Warning",
            "Info"});
            this.LogMsgTypeCombobox.Location = new System.Drawing.Point(313, 72);
            this.LogMsgTypeCombobox.Name = "LogMsgTypeCombobox";
            this.LogMsgTypeCombobox.Size = new System.Drawing.Size(148, 21);
            this.LogMsgTypeCombobox.TabIndex = 18;
            this.LogMsgTypeCombobox.SelectedIndexChanged += new System.EventHandler(this.LogMsgTypeCombobox_SelectedIndexChanged);
            this.LogMsgTypeCombobox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // LogMsgPriorityCombobox
            // 
            this.LogMsgPriorityCombobox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.LogMsgPriorityCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LogMsgPriorityCombobox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LogMsgPriorityCombobox.FormattingEnabled = true;
            this.LogMsgPriorityCombobox.Items.AddRange(new object[] {
            "High",
            "Medium",
            "Low"});
            this.LogMsgPriorityCombobox.Location = new System.Drawing.Point(136, 72);
            this.LogMsgPriorityCombobox.Name = "LogMsgPriorityCombobox";
            this.LogMsgPriorityCombobox.Size = new System.Drawing.Size(130, 21);
            this.LogMsgPriorityCombobox.TabIndex = 17;
            this.LogMsgPriorityCombobox.SelectedIndexChanged += new System.EventHandler(this.LogMsgPriorityCombobox_SelectedIndexChanged);
            this.LogMsgPriorityCombobox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // EnableLogCheckBox
            // 
            this.EnableLogCheckBox.AutoSize = true;
            this.EnableLogCheckBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.EnableLogCheckBox.Location = new System.Drawing.Point(10, 74);
            this.EnableLogCheckBox.Name = "EnableLogCheckBox";
            this.EnableLogCheckBox.Size = new System.Drawing.Size(74, 17);
            this.EnableLogCheckBox.TabIndex = 16;
            this.EnableLogCheckBox.Text = "Event Log";
            this.EnableLogCheckBox.UseVisualStyleBackColor = true;
            this.EnableLogCheckBox.CheckedChanged += new System.EventHandler(this.EnableLogCheckBox_CheckedChanged);
            // 
            // EnablePlayAudioCheckbox
            // 
            this.EnablePlayAudioCheckbox.AutoSize = true;
            this.EnablePlayAudioCheckbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.EnablePlayAudioCheckbox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.EnablePlayAudioCheckbox.Location = new System.Drawing.Point(10, 48);
            this.EnablePlayAudioCheckbox.Name = "EnablePlayAudioCheckbox";
            this.EnablePlayAudioCheckbox.Size = new System.Drawing.Size(76, 17);
            this.EnablePlayAudioCheckbox.TabIndex = 13;
            this.EnablePlayAudioCheckbox.Text = "Play Audio";
            this.EnablePlayAudioCheckbox.UseVisualStyleBackColor = false;
            this.EnablePlayAudioCheckbox.CheckedChanged += new System.EventHandler(this.EnablePlayAudioCheckbox_CheckedChanged);
            // 
            // EnableActActionCheckBox
            // 
            this.EnableActActionCheckBox.AutoSize = true;
            this.EnableActActionCheckBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.EnableActActionCheckBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.EnableActActionCheckBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.EnableActActionCheckBox.Location = new System.Drawing.Point(10, 21);
            this.EnableActActionCheckBox.Name = "EnableActActionCheckBox";
            this.EnableActActionCheckBox.Size = new System.Drawing.Size(57, 17);
            this.EnableActActionCheckBox.TabIndex = 9;
            this.EnableActActionCheckBox.Text = "Preset";
            this.EnableActActionCheckBox.UseVisualStyleBackColor = false;
            this.EnableActActionCheckBox.CheckedChanged += new System.EventHandler(this.EnableActActionCheckBox_CheckedChanged);
            // 
            // BrowseButton
            // 
            this.BrowseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
            this.BrowseButton.Enabled = false;
            this.BrowseButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.BrowseButton.Location = new System.Drawing.Point(441, 45);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(75, 23);
            this.BrowseButton.TabIndex = 14;
            this.BrowseButton.TabStop = false;
            this.BrowseButton.Text = "Browse";
            this.BrowseButton.UseVisualStyleBackColor = false;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // Action2ComboBox
            // 
            this.Action2ComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.Action2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Action2ComboBox.Enabled = false;
            this.Action2ComboBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.Action2ComboBox.FormattingEnabled = true;
            this.Action2ComboBox.Location = new System.Drawing.Point(386, 19);
            this.Action2ComboBox.Name = "Action2ComboBox";
            this.Action2ComboBox.Size = new System.Drawing.Size(130, 21);
            this.Action2ComboBox.TabIndex = 12;
            this.Action2ComboBox.Visible = false;
            this.Action2ComboBox.SelectedIndexChanged += new System.EventHandler(this.Action2ComboBox_SelectedIndexChanged);
            this.Action2ComboBox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // ActActionComboBox
            // 
            this.ActActionComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ActActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ActActionComboBox.Enabled = false;
            this.ActActionComboBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ActActionComboBox.FormattingEnabled = true;
            this.ActActionComboBox.Items.AddRange(new object[] {
            "Panel Preset",
            "Device Preset",
            "Venue Preset"});
            this.ActActionComboBox.Location = new System.Drawing.Point(94, 19);
            this.ActActionComboBox.Name = "ActActionComboBox";
            this.ActActionComboBox.Size = new System.Drawing.Size(130, 21);
            this.ActActionComboBox.TabIndex = 10;
            this.ActActionComboBox.SelectedIndexChanged += new System.EventHandler(this.ActActionComboBox_SelectedIndexChanged);
            this.ActActionComboBox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // Action1ComboBox
            // 
            this.Action1ComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.Action1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Action1ComboBox.Enabled = false;
            this.Action1ComboBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.Action1ComboBox.FormattingEnabled = true;
            this.Action1ComboBox.Location = new System.Drawing.Point(230, 19);
            this.Action1ComboBox.Name = "Action1ComboBox";
            this.Action1ComboBox.Size = new System.Drawing.Size(148, 21);
            this.Action1ComboBox.TabIndex = 11;
            this.Action1ComboBox.Visible = false;
            this.Action1ComboBox.SelectedIndexChanged += new System.EventHandler(this.Action1ComboBox_SelectedIndexChanged);
            this.Action1ComboBox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // label12
            // 
            this.label12.BackColor = System.Drawing.Color.Transparent;
            this.label12.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label12.Location = new System.Drawing.Point(14, 20);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(570, 21);
            this.label12.TabIndex = 23;
            this.label12.Text = "Finally, you now need to define what will happen when the condition has been met.";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.BackColor = System.Drawing.Color.Transparent;
            this.label13.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label13.Location = new System.Drawing.Point(14, 4);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(98, 13);
            this.label13.TabIndex = 22;
            this.label13.Text = "Action Selection";
            // 
            // DeactivationGroupBox
            // 
            this.DeactivationGroupBox.Controls.Add(this.deactTypeLabel);
            this.DeactivationGroupBox.Controls.Add(this.deactPriorityLabel);
            this.DeactivationGroupBox.Controls.Add(this.deactMessageLabel);
            this.DeactivationGroupBox.Controls.Add(this.DeactLogMsgTextbox);
            this.DeactivationGroupBox.Controls.Add(this.DeactLogMsgTypeCombobox);
            this.DeactivationGroupBox.Controls.Add(this.DeactLogMsgPriorityCombobox);
            this.DeactivationGroupBox.Controls.Add(this.EnableDeactLogCheckBox);
            this.DeactivationGroupBox.Controls.Add(this.SupportsMomentaryPresetLabel);
            this.DeactivationGroupBox.Controls.Add(this.MomentaryPresetCheckbox);
            this.DeactivationGroupBox.Controls.Add(this.DisablePlayAudioCheckbox);
            this.DeactivationGroupBox.Controls.Add(this.EnableDeactActionCheckbox);
            this.DeactivationGroupBox.Controls.Add(this.Deact2ComboBox);
            this.DeactivationGroupBox.Controls.Add(this.DeactActionComboBox);
            this.DeactivationGroupBox.Controls.Add(this.Deact1ComboBox);
            this.DeactivationGroupBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.DeactivationGroupBox.Location = new System.Drawing.Point(34, 182);
            this.DeactivationGroupBox.Name = "DeactivationGroupBox";
            this.DeactivationGroupBox.Size = new System.Drawing.Size(524, 161);
            this.DeactivationGroupBox.TabIndex = 12;
            this.DeactivationGroupBox.TabStop = false;
            this.DeactivationGroupBox.Text = "7. Automatic Reset Event";
            // 
            // deactTypeLabel
            // 
            this.deactTypeLabel.AutoSize = true;
            this.deactTypeLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.deactTypeLabel.Location = new System.Drawing.Point(272, 99);
            this.deactTypeLabel.Name = "deactTypeLabel";
            this.deactTypeLabel.Size = new System.Drawing.Size(35, 13);
            this.deactTypeLabel.TabIndex = 33;
            this.deactTypeLabel.Text = "Type:";
            // 
            // deactPriorityLabel
            // 
            this.deactPriorityLabel.AutoSize = true;
            this.deactPriorityLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.deactPriorityLabel.Location = new System.Drawing.Point(91, 99);
            this.deactPriorityLabel.Name = "deactPriorityLabel";
            this.deactPriorityLabel.Size = new System.Drawing.Size(45, 13);
            this.deactPriorityLabel.TabIndex = 32;
            this.deactPriorityLabel.Text = "Priority:";
            // 
            // deactMessageLabel
            // 
            this.deactMessageLabel.AutoSize = true;
            this.deactMessageLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.deactMessageLabel.Location = new System.Drawing.Point(92, 129);
            this.deactMessageLabel.Name = "deactMessageLabel";
            this.deactMessageLabel.Size = new System.Drawing.Size(53, 13);
            this.deactMessageLabel.TabIndex = 31;
            this.deactMessageLabel.Text = "Message:";
            // 
            // DeactLogMsgTextbox
            // 
            this.DeactLogMsgTextbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.DeactLogMsgTextbox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.DeactLogMsgTextbox.Location = new System.Drawing.Point(151, 123);
            this.DeactLogMsgTextbox.Multiline = true;
            this.DeactLogMsgTextbox.Name = "DeactLogMsgTextbox";
            this.DeactLogMsgTextbox.Size = new System.Drawing.Size(365, 27);
            this.DeactLogMsgTextbox.TabIndex = 30;
            this.DeactLogMsgTextbox.TextChanged += new System.EventHandler(this.LogMsgTextbox_Leave);
            this.DeactLogMsgTextbox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // DeactLogMsgTypeCombobox
            // 
            this.DeactLogMsgTypeCombobox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.DeactLogMsgTypeCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeactLogMsgTypeCombobox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.DeactLogMsgTypeCombobox.FormattingEnabled = true;
            this.DeactLogMsgTypeCombobox.Items.AddRange(new object[] {
            "Error",
            "Warning",
            "Info"});
            this.DeactLogMsgTypeCombobox.Location = new System.Drawing.Point(313, 96);
            this.DeactLogMsgTypeCombobox.Name = "DeactLogMsgTypeCombobox";
            this.DeactLogMsgTypeCombobox.Size = new System.Drawing.Size(148, 21);
            this.DeactLogMsgTypeCombobox.TabIndex = 29;
            this.DeactLogMsgTypeCombobox.SelectedIndexChanged += new System.EventHandler(this.LogMsgTypeCombobox_SelectedIndexChanged);
            this.DeactLogMsgTypeCombobox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // DeactLogMsgPriorityCombobox
            // 
            this.DeactLogMsgPriorityCombobox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.DeactLogMsgPriorityCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeactLogMsgPriorityCombobox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.DeactLogMsgPriorityCombobox.FormattingEnabled = true;
            this.DeactLogMsgPriorityCombobox.Items.AddRange(new object[] {
            "High",
            "Medium",
            "Low"});
            this.DeactLogMsgPriorityCombobox.Location = new System.Drawing.Point(136, 96);
            this.DeactLogMsgPriorityCombobox.Name = "DeactLogMsgPriorityCombobox";
            this.DeactLogMsgPriorityCombobox.Size = new System.Drawing.Size(130, 21);
            this.DeactLogMsgPriorityCombobox.TabIndex = 28;
            this.DeactLogMsgPriorityCombobox.SelectedIndexChanged += new System.EventHandler(this.LogMsgPriorityCombobox_SelectedIndexChanged);
            this.DeactLogMsgPriorityCombobox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // EnableDeactLogCheckBox
            // 
            this.EnableDeactLogCheckBox.AutoSize = true;
            this.EnableDeactLogCheckBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.EnableDeactLogCheckBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.EnableDeactLogCheckBox.Location = new System.Drawing.Point(10, 98);
            this.EnableDeactLogCheckBox.Name = "EnableDeactLogCheckBox";
            this.EnableDeactLogCheckBox.Size = new System.Drawing.Size(74, 17);
            this.EnableDeactLogCheckBox.TabIndex = 27;
            this.EnableDeactLogCheckBox.Text = "Event Log";
            this.EnableDeactLogCheckBox.UseVisualStyleBackColor = false;
            this.EnableDeactLogCheckBox.CheckedChanged += new System.EventHandler(this.EnableDeactLogCheckBox_CheckedChanged);
            // 
            // SupportsMomentaryPresetLabel
            // 
            this.SupportsMomentaryPresetLabel.AutoSize = true;
            this.SupportsMomentaryPresetLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.SupportsMomentaryPresetLabel.Location = new System.Drawing.Point(150, 74);
            this.SupportsMomentaryPresetLabel.Name = "SupportsMomentaryPresetLabel";
            this.SupportsMomentaryPresetLabel.Size = new System.Drawing.Size(342, 13);
            this.SupportsMomentaryPresetLabel.TabIndex = 26;
            this.SupportsMomentaryPresetLabel.Text = "(The device selected in the preset action does not support this ability)";
            // 
            // MomentaryPresetCheckbox
            // 
            this.MomentaryPresetCheckbox.AutoSize = true;
            this.MomentaryPresetCheckbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.MomentaryPresetCheckbox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.MomentaryPresetCheckbox.Location = new System.Drawing.Point(10, 73);
            this.MomentaryPresetCheckbox.Name = "MomentaryPresetCheckbox";
            this.MomentaryPresetCheckbox.Size = new System.Drawing.Size(142, 17);
            this.MomentaryPresetCheckbox.TabIndex = 25;
            this.MomentaryPresetCheckbox.Text = "Restore Previous Values";
            this.MomentaryPresetCheckbox.UseVisualStyleBackColor = false;
            this.MomentaryPresetCheckbox.CheckedChanged += new System.EventHandler(this.MomentaryPresetCheckbox_CheckedChanged);
            // 
            // DisablePlayAudioCheckbox
            // 
            this.DisablePlayAudioCheckbox.AutoSize = true;
            this.DisablePlayAudioCheckbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.DisablePlayAudioCheckbox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.DisablePlayAudioCheckbox.Location = new System.Drawing.Point(10, 50);
            this.DisablePlayAudioCheckbox.Name = "DisablePlayAudioCheckbox";
            this.DisablePlayAudioCheckbox.Size = new System.Drawing.Size(78, 17);
            this.DisablePlayAudioCheckbox.TabIndex = 24;
            this.DisablePlayAudioCheckbox.Text = "Stop Audio";
            this.DisablePlayAudioCheckbox.UseVisualStyleBackColor = false;
            this.DisablePlayAudioCheckbox.CheckedChanged += new System.EventHandler(this.DisablePlayAudioCheckbox_CheckedChanged);
            // 
            // EnableDeactActionCheckbox
            // 
            this.EnableDeactActionCheckbox.AutoSize = true;
            this.EnableDeactActionCheckbox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.EnableDeactActionCheckbox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.EnableDeactActionCheckbox.Location = new System.Drawing.Point(10, 25);
            this.EnableDeactActionCheckbox.Name = "EnableDeactActionCheckbox";
            this.EnableDeactActionCheckbox.Size = new System.Drawing.Size(57, 17);
            this.EnableDeactActionCheckbox.TabIndex = 20;
            this.EnableDeactActionCheckbox.Text = "Preset";
            this.EnableDeactActionCheckbox.UseVisualStyleBackColor = false;
            this.EnableDeactActionCheckbox.CheckedChanged += new System.EventHandler(this.EnableDeactActionCheckbox_CheckedChanged);
            // 
            // Deact2ComboBox
            // 
            this.Deact2ComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.Deact2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Deact2ComboBox.Enabled = false;
            this.Deact2ComboBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.Deact2ComboBox.FormattingEnabled = true;
            this.Deact2ComboBox.Location = new System.Drawing.Point(384, 23);
            this.Deact2ComboBox.Name = "Deact2ComboBox";
            this.Deact2ComboBox.Size = new System.Drawing.Size(132, 21);
            this.Deact2ComboBox.TabIndex = 23;
            this.Deact2ComboBox.Visible = false;
            this.Deact2ComboBox.SelectedIndexChanged += new System.EventHandler(this.Deact2ComboBox_SelectedIndexChanged);
            this.Deact2ComboBox.Leave += new System.EventHandler(this.ActionPageValidation);
            // 
            // DeactActionComboBox
            // 
            this.DeactActionComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.DeactActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeactActionComboBox.Enabled = false;
            this.DeactActionComboBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.DeactActionComboBox.FormattingEnabled = true;
            this.DeactActionComboBox.Items.AddRange(new object[] {
            "Panel Preset",
            "Device Preset",
            "Venue Preset"});
            this.DeactActionComboBox.Location = new System.Drawing.Point(94, 23);
            this.DeactActionComboBox.Name = "DeactActionComboBox";
            this.DeactActionComboBox.Size = new System.Drawing.Size(130, 21);
            this.DeactActionComboBox.TabIndex = 21;
            this.DeactActionComboBox.SelectedIndexChanged += new System.EventHandler(this.DeactActionComboBox_SelectedIndexChanged);
            // 
            // Deact1ComboBox
            // 
            this.Deact1ComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.Deact1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Deact1ComboBox.Enabled = false;
            this.Deact1ComboBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.Deact1ComboBox.FormattingEnabled = true;
            this.Deact1ComboBox.Location = new System.Drawing.Point(230, 23);
            this.Deact1ComboBox.Name = "Deact1ComboBox";
            this.Deact1ComboBox.Size = new System.Drawing.Size(148, 21);
            this.Deact1ComboBox.TabIndex = 22;
            this.Deact1ComboBox.Visible = false;
            this.Deact1ComboBox.SelectedIndexChanged += new System.EventHandler(this.Deact1ComboBox_SelectedIndexChanged);
            // 
            // wizardPageConditionSelection
            // 
            this.wizardPageConditionSelection.Controls.Add(this.ParameterThresholdWarningLabel);
            this.wizardPageConditionSelection.Controls.Add(this.groupBox9);
            this.wizardPageConditionSelection.Controls.Add(this.label8);
            this.wizardPageConditionSelection.Controls.Add(this.label9);
            this.wizardPageConditionSelection.Controls.Add(this.groupBox4);
            this.wizardPageConditionSelection.Controls.Add(this.groupBox3);
            this.wizardPageConditionSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageConditionSelection.IsFinishPage = false;
            this.wizardPageConditionSelection.Location = new System.Drawing.Point(0, 0);
            this.wizardPageConditionSelection.Name = "wizardPageConditionSelection";
            this.wizardPageConditionSelection.Size = new System.Drawing.Size(596, 385);
            this.wizardPageConditionSelection.TabIndex = 2;
            this.wizardPageConditionSelection.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPage2_CloseFromNext);
            this.wizardPageConditionSelection.ShowFromNext += new System.EventHandler(this.wizardPage2_ShowFromNext);
            // 
            // ParameterThresholdWarningLabel
            // 
            this.ParameterThresholdWarningLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ParameterThresholdWarningLabel.Location = new System.Drawing.Point(51, 216);
            this.ParameterThresholdWarningLabel.Name = "ParameterThresholdWarningLabel";
            this.ParameterThresholdWarningLabel.Size = new System.Drawing.Size(490, 80);
            this.ParameterThresholdWarningLabel.TabIndex = 15;
            this.ParameterThresholdWarningLabel.Text = resources.GetString("ParameterThresholdWarningLabel.Text");
            this.ParameterThresholdWarningLabel.Visible = false;
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.AutoResetRadio);
            this.groupBox9.Controls.Add(this.ManualResetRadio);
            this.groupBox9.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox9.Location = new System.Drawing.Point(34, 159);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(524, 49);
            this.groupBox9.TabIndex = 22;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "5. Condition Reset";
            // 
            // AutoResetRadio
            // 
            this.AutoResetRadio.AutoSize = true;
            this.AutoResetRadio.BackColor = System.Drawing.Color.Transparent;
            this.AutoResetRadio.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.AutoResetRadio.Location = new System.Drawing.Point(97, 20);
            this.AutoResetRadio.Name = "AutoResetRadio";
            this.AutoResetRadio.Size = new System.Drawing.Size(104, 17);
            this.AutoResetRadio.TabIndex = 8;
            this.AutoResetRadio.Text = "Automatic Reset";
            this.AutoResetRadio.UseVisualStyleBackColor = false;
            this.AutoResetRadio.CheckedChanged += new System.EventHandler(this.ContinuousRadio_CheckedChanged);
            // 
            // ManualResetRadio
            // 
            this.ManualResetRadio.AutoSize = true;
            this.ManualResetRadio.BackColor = System.Drawing.Color.Transparent;
            this.ManualResetRadio.Checked = true;
            this.ManualResetRadio.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ManualResetRadio.Location = new System.Drawing.Point(9, 20);
            this.ManualResetRadio.Name = "ManualResetRadio";
            this.ManualResetRadio.Size = new System.Drawing.Size(90, 17);
            this.ManualResetRadio.TabIndex = 7;
            this.ManualResetRadio.TabStop = true;
            this.ManualResetRadio.Text = "Manual Reset";
            this.ManualResetRadio.UseVisualStyleBackColor = false;
            this.ManualResetRadio.CheckedChanged += new System.EventHandler(this.SingleShotRadio_CheckedChanged);
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label8.Location = new System.Drawing.Point(14, 20);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(570, 21);
            this.label8.TabIndex = 21;
            this.label8.Text = "Next, you must set the condition for the rule. ";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label9.Location = new System.Drawing.Point(14, 4);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(115, 13);
            this.label9.TabIndex = 20;
            this.label9.Text = "Condition Selection";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.TriggerThresholdTextBox);
            this.groupBox4.Controls.Add(this.RangeLabel);
            this.groupBox4.Controls.Add(this.UnitLabel);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox4.Location = new System.Drawing.Point(34, 99);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(524, 53);
            this.groupBox4.TabIndex = 9;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "4. Condition Threshold";
            // 
            // TriggerThresholdTextBox
            // 
            this.TriggerThresholdTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.TriggerThresholdTextBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.TriggerThresholdTextBox.Location = new System.Drawing.Point(63, 20);
            this.TriggerThresholdTextBox.Name = "TriggerThresholdTextBox";
            this.TriggerThresholdTextBox.Size = new System.Drawing.Size(47, 21);
            this.TriggerThresholdTextBox.TabIndex = 6;
            this.TriggerThresholdTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TriggerThresholdTextBox.TextChanged += new System.EventHandler(this.TriggerThresholdTextBox_TextChanged);
            this.TriggerThresholdTextBox.Leave += new System.EventHandler(this.TriggerThresholdTextBox_Leave);
            // 
            // RangeLabel
            // 
            this.RangeLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.RangeLabel.Location = new System.Drawing.Point(172, 21);
            this.RangeLabel.Name = "RangeLabel";
            this.RangeLabel.Size = new System.Drawing.Size(187, 18);
            this.RangeLabel.TabIndex = 14;
            this.RangeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // UnitLabel
            // 
            this.UnitLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.UnitLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.UnitLabel.Location = new System.Drawing.Point(113, 21);
            this.UnitLabel.Name = "UnitLabel";
            this.UnitLabel.Size = new System.Drawing.Size(53, 18);
            this.UnitLabel.TabIndex = 13;
            this.UnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label7.Location = new System.Drawing.Point(6, 23);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(54, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Threshold";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.ConditionComboBox);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox3.Location = new System.Drawing.Point(34, 44);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(524, 53);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "3. Condition Operator";
            // 
            // ConditionComboBox
            // 
            this.ConditionComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ConditionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ConditionComboBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ConditionComboBox.FormattingEnabled = true;
            this.ConditionComboBox.Items.AddRange(new object[] {
            "Greater Than",
            "Less Than",
            "Equal To",
            "Not Equal to",
            "Greater Than or Equal To",
            "Less Than or Equal To"});
            this.ConditionComboBox.Location = new System.Drawing.Point(94, 21);
            this.ConditionComboBox.Name = "ConditionComboBox";
            this.ConditionComboBox.Size = new System.Drawing.Size(130, 21);
            this.ConditionComboBox.TabIndex = 5;
            this.ConditionComboBox.SelectedIndexChanged += new System.EventHandler(this.ConditionComboBox_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label6.Location = new System.Drawing.Point(6, 24);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(51, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Operator";
            // 
            // wizardPageNameAndParameterSelection
            // 
            this.wizardPageNameAndParameterSelection.Controls.Add(this.label10);
            this.wizardPageNameAndParameterSelection.Controls.Add(this.label11);
            this.wizardPageNameAndParameterSelection.Controls.Add(this.groupBox1);
            this.wizardPageNameAndParameterSelection.Controls.Add(this.groupBox2);
            this.wizardPageNameAndParameterSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageNameAndParameterSelection.IsFinishPage = false;
            this.wizardPageNameAndParameterSelection.Location = new System.Drawing.Point(0, 0);
            this.wizardPageNameAndParameterSelection.Name = "wizardPageNameAndParameterSelection";
            this.wizardPageNameAndParameterSelection.Size = new System.Drawing.Size(596, 385);
            this.wizardPageNameAndParameterSelection.TabIndex = 1;
            this.wizardPageNameAndParameterSelection.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPage1_CloseFromNext);
            // 
            // label10
            // 
            this.label10.BackColor = System.Drawing.Color.Transparent;
            this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label10.Location = new System.Drawing.Point(14, 20);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(570, 25);
            this.label10.TabIndex = 21;
            this.label10.Text = "To create a rule, you must first give it a name and then select a parameter for which the rule is based on.";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.BackColor = System.Drawing.Color.Transparent;
            this.label11.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label11.Location = new System.Drawing.Point(14, 4);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(182, 13);
            this.label11.TabIndex = 20;
            this.label11.Text = "Name and Parameter Selection";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.triggerNameTextBox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox1.Location = new System.Drawing.Point(34, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(524, 53);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "1. Rule Name";
            // 
            // triggerNameTextBox
            // 
            this.triggerNameTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.triggerNameTextBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.triggerNameTextBox.Location = new System.Drawing.Point(94, 21);
            this.triggerNameTextBox.Name = "triggerNameTextBox";
            this.triggerNameTextBox.Size = new System.Drawing.Size(230, 21);
            this.triggerNameTextBox.TabIndex = 1;
            this.triggerNameTextBox.Text = "New Rule";
            this.triggerNameTextBox.TextChanged += new System.EventHandler(this.triggerNameTextBox_TextChanged);
            this.triggerNameTextBox.Leave += new System.EventHandler(this.triggerNameTextBox_Leave);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(7, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.parameterListView);
            this.groupBox2.Controls.Add(this.ModifyButton);
            this.groupBox2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.groupBox2.Location = new System.Drawing.Point(34, 103);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(524, 160);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "2. Parameter Information";
            // 
            // parameterListView
            // 
            this.parameterListView.AddressMode = AddressMode.REGULAR_ADDRESS;
            this.parameterListView.AllowDrop = true;
            this.parameterListView.BackColor = System.Drawing.Color.Transparent;
            this.parameterListView.ControlType = eControlCompatibility.None;
            this.parameterListView.Editable = false;
            this.parameterListView.ForeColor = System.Drawing.Color.Transparent;
            this.parameterListView.Location = new System.Drawing.Point(8, 16);
            this.parameterListView.Name = "parameterListView";
            this.parameterListView.Size = new System.Drawing.Size(506, 116);
            this.parameterListView.StateVariableItems = new StateVariableItem[0];
            this.parameterListView.SvControlToEdit = null;
            this.parameterListView.TabIndex = 2;
            this.parameterListView.TabStop = false;
            this.parameterListView.UseSVBuddies = true;
            this.parameterListView.Load += new System.EventHandler(this.parameterListView_Load);
            // 
            // ModifyButton
            // 
            this.ModifyButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
            this.ModifyButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ModifyButton.Location = new System.Drawing.Point(434, 133);
            this.ModifyButton.Name = "ModifyButton";
            this.ModifyButton.Size = new System.Drawing.Size(75, 23);
            this.ModifyButton.TabIndex = 3;
            this.ModifyButton.Text = "Modify";
            this.ModifyButton.UseVisualStyleBackColor = false;
            this.ModifyButton.Click += new System.EventHandler(this.ModifyButton_Click);
            // 
            // wizardPageRuleSummary
            // 
            this.wizardPageRuleSummary.Controls.Add(this.SummaryGroupBox);
            this.wizardPageRuleSummary.Controls.Add(this.label14);
            this.wizardPageRuleSummary.Controls.Add(this.label15);
            this.wizardPageRuleSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageRuleSummary.IsFinishPage = true;
            this.wizardPageRuleSummary.Location = new System.Drawing.Point(0, 0);
            this.wizardPageRuleSummary.Name = "wizardPageRuleSummary";
            this.wizardPageRuleSummary.Size = new System.Drawing.Size(596, 385);
            this.wizardPageRuleSummary.TabIndex = 4;
            this.wizardPageRuleSummary.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPage4_CloseFromNext);
            this.wizardPageRuleSummary.ShowFromNext += new System.EventHandler(this.wizardPage4_ShowFromNext);
            // 
            // SummaryGroupBox
            // 
            this.SummaryGroupBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.SummaryGroupBox.Controls.Add(this.SummaryActivationRichTextBox);
            this.SummaryGroupBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.SummaryGroupBox.Location = new System.Drawing.Point(10, 66);
            this.SummaryGroupBox.Name = "SummaryGroupBox";
            this.SummaryGroupBox.Size = new System.Drawing.Size(579, 247);
            this.SummaryGroupBox.TabIndex = 26;
            this.SummaryGroupBox.TabStop = false;
            this.SummaryGroupBox.Text = "Final Rule Statement";
            // 
            // SummaryActivationRichTextBox
            // 
            this.SummaryActivationRichTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(69)))), ((int)(((byte)(69)))), ((int)(((byte)(69)))));
            this.SummaryActivationRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SummaryActivationRichTextBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.SummaryActivationRichTextBox.Location = new System.Drawing.Point(6, 17);
            this.SummaryActivationRichTextBox.Name = "SummaryActivationRichTextBox";
            this.SummaryActivationRichTextBox.ReadOnly = true;
            this.SummaryActivationRichTextBox.Size = new System.Drawing.Size(565, 224);
            this.SummaryActivationRichTextBox.TabIndex = 0;
            this.SummaryActivationRichTextBox.TabStop = false;
            this.SummaryActivationRichTextBox.Text = "";
            // 
            // label14
            // 
            this.label14.BackColor = System.Drawing.Color.Transparent;
            this.label14.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label14.Location = new System.Drawing.Point(14, 20);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(570, 32);
            this.label14.TabIndex = 25;
            this.label14.Text = "Review the rule below.  If this is correct press the finish button.  Otherwise, press the back button and modify the rule.";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.BackColor = System.Drawing.Color.Transparent;
            this.label15.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label15.Location = new System.Drawing.Point(14, 4);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(90, 13);
            this.label15.TabIndex = 24;
            this.label15.Text = "Rule Summary";
            // 
            // helpButton
            // 
            this.helpButton.BackColor = System.Drawing.Color.Gainsboro;
            this.helpButton.Location = new System.Drawing.Point(45, 584);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(75, 23);
            this.helpButton.TabIndex = 20;
            this.helpButton.TabStop = false;
            this.helpButton.Text = "Help";
            this.helpButton.UseVisualStyleBackColor = false;
            // 
            // DisableButton
            // 
            this.DisableButton.BackColor = System.Drawing.Color.Gainsboro;
            this.DisableButton.Location = new System.Drawing.Point(126, 584);
            this.DisableButton.Name = "DisableButton";
            this.DisableButton.Size = new System.Drawing.Size(75, 23);
            this.DisableButton.TabIndex = 19;
            this.DisableButton.TabStop = false;
            this.DisableButton.Text = "Disable";
            this.DisableButton.UseVisualStyleBackColor = false;
            // 
            // ParameterDescTextBox
            // 
            this.ParameterDescTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ParameterDescTextBox.Enabled = false;
            this.ParameterDescTextBox.Location = new System.Drawing.Point(247, 724);
            this.ParameterDescTextBox.Name = "ParameterDescTextBox";
            this.ParameterDescTextBox.ReadOnly = true;
            this.ParameterDescTextBox.Size = new System.Drawing.Size(300, 20);
            this.ParameterDescTextBox.TabIndex = 13;
            this.ParameterDescTextBox.TabStop = false;
            // 
            // ObjectAddressDescTextBox
            // 
            this.ObjectAddressDescTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ObjectAddressDescTextBox.Enabled = false;
            this.ObjectAddressDescTextBox.Location = new System.Drawing.Point(247, 695);
            this.ObjectAddressDescTextBox.Name = "ObjectAddressDescTextBox";
            this.ObjectAddressDescTextBox.ReadOnly = true;
            this.ObjectAddressDescTextBox.Size = new System.Drawing.Size(300, 20);
            this.ObjectAddressDescTextBox.TabIndex = 12;
            this.ObjectAddressDescTextBox.TabStop = false;
            // 
            // VirtualDeviceDescTextBox
            // 
            this.VirtualDeviceDescTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.VirtualDeviceDescTextBox.Enabled = false;
            this.VirtualDeviceDescTextBox.Location = new System.Drawing.Point(247, 666);
            this.VirtualDeviceDescTextBox.Name = "VirtualDeviceDescTextBox";
            this.VirtualDeviceDescTextBox.ReadOnly = true;
            this.VirtualDeviceDescTextBox.Size = new System.Drawing.Size(300, 20);
            this.VirtualDeviceDescTextBox.TabIndex = 11;
            this.VirtualDeviceDescTextBox.TabStop = false;
            // 
            // DeviceAddressDescTextBox
            // 
            this.DeviceAddressDescTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.DeviceAddressDescTextBox.Enabled = false;
            this.DeviceAddressDescTextBox.Location = new System.Drawing.Point(247, 637);
            this.DeviceAddressDescTextBox.Name = "DeviceAddressDescTextBox";
            this.DeviceAddressDescTextBox.ReadOnly = true;
            this.DeviceAddressDescTextBox.Size = new System.Drawing.Size(300, 20);
            this.DeviceAddressDescTextBox.TabIndex = 8;
            this.DeviceAddressDescTextBox.TabStop = false;
            // 
            // ParameterTextBox
            // 
            this.ParameterTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ParameterTextBox.Enabled = false;
            this.ParameterTextBox.Location = new System.Drawing.Point(125, 724);
            this.ParameterTextBox.Name = "ParameterTextBox";
            this.ParameterTextBox.ReadOnly = true;
            this.ParameterTextBox.Size = new System.Drawing.Size(116, 20);
            this.ParameterTextBox.TabIndex = 10;
            this.ParameterTextBox.TabStop = false;
            // 
            // ObjectAddressTextBox
            // 
            this.ObjectAddressTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ObjectAddressTextBox.Enabled = false;
            this.ObjectAddressTextBox.Location = new System.Drawing.Point(125, 695);
            this.ObjectAddressTextBox.Name = "ObjectAddressTextBox";
            this.ObjectAddressTextBox.ReadOnly = true;
            this.ObjectAddressTextBox.Size = new System.Drawing.Size(116, 20);
            this.ObjectAddressTextBox.TabIndex = 9;
            this.ObjectAddressTextBox.TabStop = false;
            // 
            // VitrualDeviceTextBox
            // 
            this.VitrualDeviceTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.VitrualDeviceTextBox.Enabled = false;
            this.VitrualDeviceTextBox.Location = new System.Drawing.Point(125, 666);
            this.VitrualDeviceTextBox.Name = "VitrualDeviceTextBox";
            this.VitrualDeviceTextBox.ReadOnly = true;
            this.VitrualDeviceTextBox.Size = new System.Drawing.Size(116, 20);
            this.VitrualDeviceTextBox.TabIndex = 8;
            this.VitrualDeviceTextBox.TabStop = false;
            // 
            // DeviceAddressTextBox
            // 
            this.DeviceAddressTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.DeviceAddressTextBox.Enabled = false;
            this.DeviceAddressTextBox.Location = new System.Drawing.Point(125, 637);
            this.DeviceAddressTextBox.Name = "DeviceAddressTextBox";
            this.DeviceAddressTextBox.ReadOnly = true;
            this.DeviceAddressTextBox.Size = new System.Drawing.Size(116, 20);
            this.DeviceAddressTextBox.TabIndex = 7;
            this.DeviceAddressTextBox.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(37, 724);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Parameter";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(37, 640);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Device ID";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(37, 695);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Object Address";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(37, 666);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Virtual Device";
            // 
            // TeltaNexPresetTriggerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 443);
            this.Controls.Add(this.teltaNexBackground1);
            this.Controls.Add(this.ParameterDescTextBox);
            this.Controls.Add(this.ObjectAddressDescTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.VirtualDeviceDescTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.DeviceAddressDescTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ParameterTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.ObjectAddressTextBox);
            this.Controls.Add(this.DeviceAddressTextBox);
            this.Controls.Add(this.VitrualDeviceTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TeltaNexPresetTriggerForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Rule Wizard";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.TeltaNexPresetTriggerForm_HelpRequested);
            this.teltaNexBackground1.ResumeLayout(false);
            this.wizardLogicRun.ResumeLayout(false);
            this.wizardPageActionSelection.ResumeLayout(false);
            this.wizardPageActionSelection.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.DeactivationGroupBox.ResumeLayout(false);
            this.DeactivationGroupBox.PerformLayout();
            this.wizardPageConditionSelection.ResumeLayout(false);
            this.wizardPageConditionSelection.PerformLayout();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.wizardPageNameAndParameterSelection.ResumeLayout(false);
            this.wizardPageNameAndParameterSelection.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.wizardPageRuleSummary.ResumeLayout(false);
            this.wizardPageRuleSummary.PerformLayout();
            this.SummaryGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
