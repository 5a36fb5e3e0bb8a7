/*
 * Runs a four-page wizard that builds or edits one LogicStatement rule: a name and parameter
 * items, a condition operator and threshold, a reset mode, the actions taken on activation and on
 * automatic reset (preset, audio, event log), and a summary page. The Statement setter loads a
 * statement and calls FillOutForm, whose Set* methods push each field into the controls; from then
 * on the control handlers write each choice straight back into _statement. The Next button is
 * switched only by raising the private _enableWizardButton event, and ActionPageValidation does
 * its checks only while the action page is current. Load snapshots the statement and name for the
 * cancel handler, and the last page stores the summary text, marks the statement Ready and closes
 * with DialogResult.OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls.ViewModels;
using TELTANEX.VALRIBEX.Storage;
using static TELTANEX.VALRIBEX.Storage.Presets;
using Foundation.Interfaces;
using Utilities;
using System.Linq;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// The TeltaNexPresetTriggerForm class creates a wizard that allows a user to define a rule to execute
    /// when a certain condition has been met.
    /// </summary>
    public partial class TeltaNexPresetTriggerForm : Form
    {
        #region Delegates
        /// <summary>
        /// Signature for turning the wizard's Next button on or off; enable is the state wanted and
        /// source is whoever asks.
        /// </summary>
        private delegate void WizardButtonEnableHandler(object source, bool enable);
        #endregion

        #region EventListeners
        /// <summary>
        /// Every raise in this class calls the event directly with no null check, so
        /// EnableWizardButton must be subscribed before Load or any control handler runs; the
        /// constructor does this.
        /// </summary>
        private event WizardButtonEnableHandler _enableWizardButton;
        #endregion

        #region Constants and Statics
        /// <summary>
        /// OpenFileDialog filter used by BrowseButton_Click: each entry is a "description|patterns"
        /// pair, entries are joined by '|', and patterns within one entry are joined by ';', giving
        /// four choices in the file-type list.
        /// </summary>
        private static readonly string MediaFileExtensions =
                "MP3 File (*.mp3)|*.mp3|" +
                "MIDI File (*.mid, *.rmi, *.midi)|*.mid;*.rmi;.midi|" +
                "Windows Audio (*.wav, *.snd, *.au, *.aiff, *.m3u)|*.wav;*.snd;*.au;*.aiff;*.m3u|" +
                "Windows Media (*.wma)|*.wma";
        #endregion

        #region Fields
        /// <summary>
        /// The statement being edited. Handlers change it in place; it is replaced as a whole only
        /// by the Statement setter and by the cancel handler.
        /// </summary>
        LogicStatement _statement = new LogicStatement();
        /// <summary>
        /// Taken in Load and handed back by wizard1_CloseFromCancel so a cancelled session leaves
        /// the original values; if Load never ran, the cancel handler substitutes an empty
        /// statement.
        /// </summary>
        LogicStatement _cancelStatement;
        /// <summary>
        /// Existing rules, used only to detect name clashes. With the one-argument constructor it
        /// stays empty, so no name is ever treated as a duplicate.
        /// </summary>
        List<LogicStatement> _allStatements = new List<LogicStatement>();
        /// <summary>
        /// Parameter items for the rule. Null means none assigned yet; an empty array means the
        /// editor returned none. The first element alone sets the threshold range and unit.
        /// </summary>
        StateVariableItem[] _stateVariableItems;
        /// <summary>
        /// Upper threshold bound in unit values, set by SetStateVariable;
        /// TriggerThresholdTextBox_Leave clamps typed values to it.
        /// </summary>
        float _threshMax;                                         //used for threshhold input limitation
        /// <summary>
        /// Lower bound, set with _threshMax. Both stay 0 until SetStateVariable succeeds, so before
        /// that any parsed threshold other than 0 is clamped to "0.00".
        /// </summary>
        float _threshMin;                                         //used for threshold input limitation
        bool _triggerEnabled = true;
        /// <summary>
        /// Name box text captured in Load together with _cancelStatement and written back to the
        /// box on cancel.
        /// </summary>
        private string _cancelTriggerName;
        /// <summary>
        /// Whether the device named by the activation qualifier can restore previous values.
        /// UpdateMomentaryPreset sets it; the deactivation checkbox handler and
        /// ActionPageValidation read it to show the note and to re-offer the checkbox. It starts
        /// true, so the option is offered until a device rules it out.
        /// </summary>
        private bool _supportsMomentaryPreset = true;
        /// <summary>
        /// The type and message handlers are attached to both the activation and deactivation
        /// controls and tell them apart by comparing the sender's designer Name with these strings;
        /// renaming the activation controls sends everything down the deactivation branch.
        /// </summary>
        private readonly string LOG_MSG_TYPE_COMBOXBOX_NAME = "LogMsgTypeCombobox";
        /// <summary>
        /// Compared with the sender's Name in LogMsgTextbox_Leave; any other text box, including
        /// DeactLogMsgTextbox, is treated as the deactivation message.
        /// </summary>
        private readonly string LOG_MSG_TEXTBOX_NAME = "LogMsgTextbox";
        // do we need to validate the StateVariableItems on entry. The assumption is if the
        // parameter is set this validation should be enabled
        private bool _enableInitialSVValidation;
        #endregion
        /// <summary>
        /// Unit of the first item's state variable, recorded by SetStateVariable; only the UNITS
        /// member leaves UnitLabel blank.
        /// </summary>
        private Foundation.eSvUnits _svUnit;

        #region Constructors
        /// <summary>
        /// Creates an instance of an TeltaNexPresetTriggerForm.
        /// </summary>
        public TeltaNexPresetTriggerForm(bool enableInitialSVValidation)
        {
            // Must come first: it creates the controls and attaches the handlers that everything
            // below relies on.
            InitializeComponent();
            // When true, Load treats a missing parameter as an error, disabling the form and
            // showing a message.
            _enableInitialSVValidation = enableInitialSVValidation;

            // The event is private and starts null on a new instance, so this guard always passes
            // here and EnableWizardButton is attached exactly once.
            if (_enableWizardButton == null)
            {
                this._enableWizardButton += new WizardButtonEnableHandler(EnableWizardButton); 
            }
        }

        /// <summary>
        /// Used when the caller can supply the existing rules; chains to the first constructor so
        /// the event wiring is done before the list is stored.
        /// </summary>
        public TeltaNexPresetTriggerForm(bool enableInitialSVValidation, List<LogicStatement> allStatements)
            : this(enableInitialSVValidation)
        {
            // Keeps the caller's list object itself, so rules the caller adds to it later are also
            // checked for name clashes.
            _allStatements = allStatements;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets and sets the logic statement that the user is currently editing.
        /// </summary>
        public LogicStatement Statement
        {
            // Returns the live object the handlers change, so a caller reading it after the dialog
            // sees every edit, or the restored snapshot after a cancel.
            get { return _statement; }
            set
            {
                // Builds a new LogicStatement from value instead of keeping value itself, so edits
                // go to the new object.
                _statement = new LogicStatement(value);
                // If the incoming statement carries items, they win: its name replaces the box
                // text unless it is empty, its items become the array, their state variables are
                // resolved, and the grid is reloaded.
                if (_statement.StateVariableItems != null)
                {
                    if (_statement.Name.Length != 0)
                        triggerNameTextBox.Text = _statement.Name;
                    // Must precede AssociateSVI, which walks _stateVariableItems.
                    _stateVariableItems = _statement.StateVariableItems.ToArray();
                    // Resolves each item's SV before FillOutForm reads the first item's range and
                    // unit.
                    AssociateSVI();
                    parameterListView.Clear();
                    parameterListView.AddParameters(_stateVariableItems);
                }
                else if (_stateVariableItems != null)
                {
                    // Otherwise, items given earlier through the StateVariableItems property are
                    // put into the statement together with the current name text. If neither
                    // source has items, the statement keeps null items and FillOutForm only sets
                    // the button caption.
                    _statement.Name = triggerNameTextBox.Text;
                    _statement.StateVariableItems = new List<StateVariableItem>(_stateVariableItems);
                    parameterListView.Clear();
                    parameterListView.AddParameters(_stateVariableItems);
                }

                // Runs whichever branch was taken, so the controls always match the statement just
                // assigned.
                FillOutForm();
            }
        }

        /// <summary>
        /// Gets and sets the StateVariableItems array that is associated with this form.
        /// </summary>
        public StateVariableItem[] StateVariableItems
        {
            // Returns the array itself, not a copy.
            get { return _stateVariableItems; }
            // Setting this updates neither the grid nor the statement; it has effect only when it
            // is set before the Statement setter or before Load.
            set { _stateVariableItems = value; }
        }

        /// <summary>
        /// Get and sets the trigger name.
        /// </summary>
        public string TriggerName
        {
            get
            {
                // Reads the box directly, so it includes text still being typed that has not yet
                // passed the Leave checks.
                return this.triggerNameTextBox.Text;
            }
            set
            {
                // Assigning raises triggerNameTextBox_TextChanged, which re-evaluates the Next
                // button.
                this.triggerNameTextBox.Text = value;
            }
        }
        #endregion

        #region Wizard Methods
        /// <summary>
        /// Handles the TeltaNexPresetTriggerForm_Load event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">An EventArgs that contains no event data.</param>
        private void TeltaNexPresetTriggerForm_Load(object sender, EventArgs e)
        {
            // Next starts off; it is turned on below only when the items pass AreItemsValid.
            _enableWizardButton(this, false);
            
            // With validation requested and no items at all, the rule cannot be edited here:
            // Disable is turned off, the inputs are disabled and an error is shown, which also
            // clears _statement.Ready.
            if (_enableInitialSVValidation)
            {
                if (_stateVariableItems == null)
                {
                    // disable the disable functionality so the user cannot delete a rule from this form
                    // they can only make it active or inactive if the svi is null
                    DisableButton.Enabled = false;
                    SetFormEnabled(false);
                    ErrorMessage("The Parameter assigned to this event is no longer valid which will cause the event not to function.  Please fix assignment or reassign event to a new State Variable");
                }
            }

            // Same caption rule as FillOutForm and ModifyButton_Click: "Add" while there are no
            // parameters, "Modify" once some exist.
            if (_stateVariableItems == null || _stateVariableItems.Length == 0)
            {
                ModifyButton.Text = "Add";
            }
            else
            {
                ModifyButton.Text = "Modify";
            }

            // Taken after any Statement assignment and before the default name is numbered below,
            // so a cancel restores the statement and name exactly as they were when the form
            // opened.
            _cancelStatement = new LogicStatement(_statement);
            _cancelTriggerName = TriggerName;

            // AreItemsValid shows its own warning on failure, so opening with an empty array or a
            // detached device also warns here.
            if (_stateVariableItems != null)
            {
                if (AreItemsValid(_stateVariableItems))
                    _enableWizardButton(this, true);
                else
                    _enableWizardButton(this, false);
            }

            // Only the default name is numbered; a loaded rule's name or one the caller gave stays.
            if (TriggerName == "New Rule")
                SetTriggerNameTextBox();
        }

        /// <summary>
        /// Associates the State Variable with the correct State Variable Items.
        /// </summary>
        private void AssociateSVI()
        {
            // Looks up each item's state variable by its iAddr and svID and stores it on the item.
            // The items are objects, so the same items inside _statement.StateVariableItems get
            // the SV too.
            foreach (StateVariableItem item in _stateVariableItems)
            {
                // A failed lookup that leaves the first item's SV null makes SetStateVariable
                // return false, and FillOutForm then fills in nothing else.
                StateVariable amLevel = ControlLinkManager.Instance.StateVariable(item.iAddr, item.svID);
                item.SV = amLevel;
            }
        }

        /// <summary>
        /// Enables or Disables the wizard Page's Next Button.
        /// </summary>
        /// <param name="source">Object that sent the event.</param>
        /// <param name="enable">True to enable the button false to disable</param>
        private void EnableWizardButton(object source, bool enable)
        {
            // The only place that changes NextEnabled; every check in this class reaches it by
            // raising _enableWizardButton.
            wizardLogicRun.NextEnabled = enable;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the state variable information.
        /// </summary>
        private bool SetStateVariable()
        {
            // The statement receives a new list of the items even when the method then returns
            // false.
            _statement.StateVariableItems = new List<StateVariableItem>(_stateVariableItems);
            // No items, or an unresolved first state variable, leaves the range, unit and Disable
            // button as they were.
            if (_stateVariableItems.Length == 0 || _stateVariableItems[0].SV == null)
                return false;

            // Both bounds go through ValueToUnitValue so they are in the same units the user types
            // into the threshold box.
            _threshMin = (float)_stateVariableItems[0].SV.ValueToUnitValue(_stateVariableItems[0].SV.Min);
            _threshMax = (float)_stateVariableItems[0].SV.ValueToUnitValue(_stateVariableItems[0].SV.Max);

            StringBuilder packedRange = new StringBuilder();
            // For example, bounds of -10 and 10 give "Range: (-10 - 10)"; the numbers use float's
            // default formatting.
            packedRange.Append("Range: (" + _threshMin.ToString() + " - " + _threshMax.ToString() + ")");
            RangeLabel.Text = packedRange.ToString();

            // The label shows the enum member's own name; UNITS is the one member shown as blank.
            _svUnit = _stateVariableItems[0].SV.UnitType;
            if (_svUnit != Foundation.eSvUnits.UNITS)
                UnitLabel.Text = Enum.GetName(typeof(Foundation.eSvUnits), _stateVariableItems[0].SV.UnitType);            
            else
                UnitLabel.Text = string.Empty;            
            
            // Disable is offered only once a usable parameter exists.
            DisableButton.Enabled = true;

            return true;
        }

        /// <summary>
        /// Sets the wizard page's Enable State.
        /// </summary>
        /// <param name="enabled">True to enable the wizard page otherwise false to disable.</param>
        private void SetFormEnabled(bool enabled)
        {
            // Controls that depend on a checkbox follow the enabled argument only while their
            // checkbox is checked; otherwise they are forced off whatever the argument is.
            ConditionComboBox.Enabled = enabled;
            TriggerThresholdTextBox.Enabled = enabled;
            AutoResetRadio.Enabled = enabled;
            ManualResetRadio.Enabled = enabled;

            EnableActActionCheckBox.Enabled = enabled;
            if (EnableActActionCheckBox.Checked)
                ActActionComboBox.Enabled = enabled;
            else
                ActActionComboBox.Enabled = false;

            // The two action combo boxes follow the argument directly, even when the preset
            // checkbox is unchecked.
            Action1ComboBox.Enabled = enabled;
            Action2ComboBox.Enabled = enabled;

            // The browse button and file box are enabled only when Play Audio is checked and the
            // form is being enabled.
            EnablePlayAudioCheckbox.Enabled = enabled;
            if (EnablePlayAudioCheckbox.Checked)
            {
                this.BrowseButton.Enabled = enabled;
                this.ActAudioFileTextBox.Enabled = enabled;
            }
            else
            {
                this.BrowseButton.Enabled = false;
                this.ActAudioFileTextBox.Enabled = false;
            }

            // Same pattern for the activation log: its priority, type and message inputs follow
            // the argument only while Event Log is checked.
            EnableLogCheckBox.Enabled = enabled;
            if (EnableLogCheckBox.Checked)
            {
                this.LogMsgPriorityCombobox.Enabled = enabled;
                this.LogMsgTypeCombobox.Enabled = enabled;
                this.LogMsgTextbox.Enabled = enabled;
            }
            else
            {
                this.LogMsgPriorityCombobox.Enabled = false;
                this.LogMsgTypeCombobox.Enabled = false;
                this.LogMsgTextbox.Enabled = false;
            }

            // Under automatic reset, Stop Audio is offered only when the activation plays audio,
            // since it stops that same sound.
            if (AutoResetRadio.Checked)
            {
                if (EnablePlayAudioCheckbox.Checked)
                    this.DisablePlayAudioCheckbox.Enabled = enabled;
                else
                    this.DisablePlayAudioCheckbox.Enabled = false;

                Deact1ComboBox.Enabled = enabled;
                Deact2ComboBox.Enabled = enabled;
            }
            else
            {
                // Under manual reset the whole reset section is disabled and its log inputs are
                // emptied.
                this.EnableDeactActionCheckbox.Enabled = false;
                this.DeactActionComboBox.Enabled = false;
                this.Deact1ComboBox.Enabled = false;
                this.Deact2ComboBox.Enabled = false;
                this.DisablePlayAudioCheckbox.Enabled = false;

                this.DeactLogMsgPriorityCombobox.Enabled = false;
                this.DeactLogMsgTextbox.Text = null;
                this.DeactLogMsgTextbox.Enabled = false;
                this.DeactLogMsgTypeCombobox.Text = null;
                this.DeactLogMsgTypeCombobox.Enabled = false;
                // Unchecking raises EnableDeactLogCheckBox_CheckedChanged when the box was
                // checked, which also clears the statement's deactivation log fields.
                this.EnableDeactLogCheckBox.Checked = false;
                this.EnableDeactLogCheckBox.Enabled = false;
                this.deactTypeLabel.Enabled = false;
                this.deactPriorityLabel.Enabled = false;
                this.deactMessageLabel.Enabled = false;
            }

            // An unchecked restore-previous option is greyed out and its note hidden; a checked
            // one keeps its current state.
            if (!MomentaryPresetCheckbox.Checked)
            {
                MomentaryPresetCheckbox.Enabled = false;
                SupportsMomentaryPresetLabel.Visible = false;
            }

            // ACM-95
            // managing the state of the SupportsMomentaryPresetLabel.Visible value based on 
            // parameters input from the 1st page of the wizard
            var nodeAddr = _statement.ActivationQualifier;
            // Decides whether the device named by the activation qualifier supports restoring
            // previous values.
            if (nodeAddr != null)
            {
                // The qualifier text is turned into a node address, and the node is looked up by
                // that address.
                ushort address = DeviceStateLogic.GetAddressFromNodeString(nodeAddr);

                Node ownerNode = NodeCollectionManager.Instance.GetNodeByAddress(address);
                
                // A known node that is not a PresetSelector cannot restore values, so the option
                // is disabled, the note shown, and the method returns. Unlike
                // UpdateMomentaryPreset, this neither unchecks the box nor changes
                // _supportsMomentaryPreset.
                if (ownerNode != null && ownerNode.Category != DeviceCategory.PresetSelector)
                {
                    MomentaryPresetCheckbox.Enabled = false;
                    SupportsMomentaryPresetLabel.Visible = true;
                    return;
                }

                // Reached for a PresetSelector node or an address with no known node.
                SupportsMomentaryPresetLabel.Visible = false;
            }
        }

        /// <summary>
        /// Fills in the wizard page presets.
        /// </summary>
        private void FillOutForm()
        {
            // Caption kept in step with the items, as in Load.
            if (_stateVariableItems == null || _stateVariableItems.Length == 0)
            {
                ModifyButton.Text = "Add";
            }
            else
            {
                ModifyButton.Text = "Modify";
            }

            // The controls are filled only when the statement has items and the first one resolved
            // to a state variable.
            if (_statement.StateVariableItems != null)
            {
                if (SetStateVariable())
                {
                    // Condition and threshold are set first because the action combo handlers
                    // refuse to run, and show an error instead, unless both are present.
                    SetCondition();
                    SetTrigger();
                    SetActivationEvent();
                    SetActivationQualifier();
                    // Each step depends on the one before: SetActivationEvent picks the action
                    // type, whose handler fills Action1; SetActivationQualifier then finds its
                    // text in Action1, whose handler fills Action2; only then can
                    // SetActivationAction find its entry.
                    SetActivationAction();
                    SetActivationAudio();
                    SetActivationLog();
                    // The reset steps follow the same chain through DeactActionComboBox,
                    // Deact1ComboBox and Deact2ComboBox.
                    SetDeactivationEvent();
                    SetDeactivationQualifier();
                    SetDeactivationAction();
                    SetDeactivationAudio();
                    SetDeactivationLog();
                    // Comes after the reset preset steps, so a stored restore-previous setting
                    // disables the reset preset controls last.
                    SetMomentaryPreset();
                    // Run last so each control's enabled state matches the checkboxes just loaded.
                    SetFormEnabled(true);
                }
            }
        }

        /// <summary>
        /// Sets the condition on the form.
        /// </summary>
        private void SetCondition()
        {
            // The combo index and the PresetCondition value are turned into each other by plain
            // casts here and in ConditionComboBox_SelectedIndexChanged, so the designer's item
            // order is what links each text to its condition. The assignment raises that handler,
            // which writes the same value back.
            ConditionComboBox.SelectedIndex = (int)_statement.Condition;
            // ManualResetRadio starts checked in the designer, so for a single-shot statement this
            // assignment usually raises no event.
            if (_statement.IsSingleShot) 
            {
                ManualResetRadio.Checked = true;
                EnableDeactActionCheckbox.Enabled = false;
                DisablePlayAudioCheckbox.Enabled = false;
            }
            else
            {
                // Checking AutoResetRadio raises ContinuousRadio_CheckedChanged, which sets
                // IsSingleShot to false and enables the reset options.
                AutoResetRadio.Checked = true;
                EnableDeactActionCheckbox.Enabled = true;
                DisablePlayAudioCheckbox.Enabled = true;
            }

        }

        /// <summary>
        /// Sets the trigger on the wizard page.
        /// </summary>
        private void SetTrigger()
        {
            // The threshold is shown with two decimals, for example 3.14159 becomes "3.14".
            TriggerThresholdTextBox.Text = _statement.Threshold.ToString("F2");
            // The Leave handler is called directly to parse, clamp and store the shown text, so
            // after loading, 3.14159 is stored as 3.14.
            TriggerThresholdTextBox_Leave(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the activation action on the wizard page.
        /// </summary>
        private void SetActivationAction()
        {
            // Selecting the matching Action2 entry raises Action2ComboBox_SelectedIndexChanged,
            // which writes the item's full text back as ActivationAction.
            if (!String.IsNullOrEmpty(_statement.ActivationAction))
            {
                // FindString returns the first item that starts with the text, ignoring case, or
                // -1 when none does; on -1 the selection and the field are left as they are.
                int i = Action2ComboBox.FindString(_statement.ActivationAction);

                if (i >= 0)
                {
                    Action2ComboBox.SelectedIndex = i;
                }
            }
        }

        private void SetActivationEvent()
        {
            if (!String.IsNullOrEmpty(_statement.ActivationEvent))
            {
                // Spaces are removed so stored text such as "Device Preset" parses as the
                // ActionEvents member DevicePreset; Enum.Parse throws ArgumentException for a name
                // it does not know. The parsed value is then used directly as the combo index.
                int i = (int)Enum.Parse(typeof(ActionEvents), _statement.ActivationEvent.Replace(" ", ""));
                // The activation combo lists only the three presets, so a stored Stop Audio event
                // has no entry and is dropped instead.
                if (i != (int)ActionEvents.StopAudio)
                {
                    ActActionComboBox.SelectedIndex = i;
                    EnableActActionCheckBox.Checked = true;
                }
                else
                {
                    // Clearing all three activation fields keeps the statement in line with the
                    // unchecked preset box.
                    _statement.ActivationEvent = null;
                    _statement.ActivationQualifier = null;
                    _statement.ActivationAction = null;
                    EnableActActionCheckBox.Checked = false;
                }
            }
            else
            {
                EnableActActionCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Sets the activation qualifier on the wizard page.
        /// </summary>
        private void SetActivationQualifier()
        {
            
            // The lookup succeeds only because SetActivationEvent has already filled Action1 for
            // the stored event type. A match raises Action1ComboBox_SelectedIndexChanged, which
            // fills Action2 and calls UpdateMomentaryPreset.
            if (!String.IsNullOrEmpty(_statement.ActivationQualifier))
            {
                int i = -1;
                if (_statement.ActivationQualifier != String.Empty)
                {
                    // Same prefix, case-insensitive search as SetActivationAction.
                    i = Action1ComboBox.FindString(_statement.ActivationQualifier);
                }
                else
                {
                    i = Action1ComboBox.FindString(_statement.ActivationAction);
                }

                if (i >= 0)
                {
                    Action1ComboBox.SelectedIndex = i;
                }
            }            
        }

        /// <summary>
        /// Sets the activation audio on the wizard page.
        /// </summary>
        private void SetActivationAudio()
        {
            // Audio is restored only when there is both a file and the play flag. Checking the box
            // raises its handler, which also enables the browse button.
            if (!String.IsNullOrEmpty(_statement.ActivationAudioFile) && _statement.ActivationPlayAudio)
            {
                ActAudioFileTextBox.Text = _statement.ActivationAudioFile;
                ActAudioFileTextBox.Enabled = true;
                EnablePlayAudioCheckbox.Checked = true;
            }
        }

        /// <summary>
        /// Sets the activation log on the wizard page.
        /// </summary>
        private void SetActivationLog()
        {
            // The log section is restored only when priority, type and message are all present;
            // otherwise its checkbox is cleared.
            if (!String.IsNullOrEmpty(_statement.ActivationLogPriority) && 
                !String.IsNullOrEmpty(_statement.ActivationLogType) && 
                !String.IsNullOrEmpty(_statement.ActivationLogMessage))
            {
                EnableLogCheckBox.Checked = true;
                
                // A match raises LogMsgPriorityCombobox_SelectedIndexChanged, which stores the
                // item text back into the statement.
                int i = this.LogMsgPriorityCombobox.FindString(_statement.ActivationLogPriority);
                if (i >= 0)
                {
                    LogMsgPriorityCombobox.SelectedIndex = i;
                }
                else
                {
                    // A stored value that matches no item is reported but left in the statement,
                    // and AreLogValuesValid accepts a non-empty stored value even with no item
                    // selected.
                    new Dialog<Answer>(DialogType.WARNING, "Rule Wizard", "The Activation Log Priority is not valid.",
                    Answer.OK);
                }

                i = this.LogMsgTypeCombobox.FindString(_statement.ActivationLogType);
                if (i >= 0)
                {
                    this.LogMsgTypeCombobox.SelectedIndex = i;
                }
                else
                {
                    new Dialog<Answer>(DialogType.WARNING, "Rule Wizard", "The Activation Log Type is not valid.",
                    Answer.OK);
                }

                // Setting Text does not raise Leave, so ActivationLogMessage is not rewritten
                // here; it already holds this text.
                this.LogMsgTextbox.Text = _statement.ActivationLogMessage;
            }
            else
            {
                EnableLogCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Mirrors SetActivationLog for the reset log inputs, but also clears and disables them
        /// when nothing is stored.
        /// </summary>
        private void SetDeactivationLog()
        {
            if (!String.IsNullOrEmpty(_statement.DeactivationLogPriority) &&
                !String.IsNullOrEmpty(_statement.DeactivationLogType) &&
                !String.IsNullOrEmpty(_statement.DeactivationLogMessage))
            {
                EnableDeactLogCheckBox.Checked = true;

                int i = this.DeactLogMsgPriorityCombobox.FindString(_statement.DeactivationLogPriority);
                if (i >= 0)
                {
                    DeactLogMsgPriorityCombobox.SelectedIndex = i;
                }
                else
                {
                    new Dialog<Answer>(DialogType.WARNING, "Rule Wizard", "The Deactivation Log Priority is not valid.",
                    Answer.OK);
                }

                i = this.DeactLogMsgTypeCombobox.FindString(_statement.DeactivationLogType);
                if (i >= 0)
                {
                    this.DeactLogMsgTypeCombobox.SelectedIndex = i;
                }
                else
                {
                    new Dialog<Answer>(DialogType.WARNING, "Rule Wizard", "The Deactivation Log Type is not valid.",
                    Answer.OK);
                }

                // DeactLogMsgTextbox has LogMsgTextbox_Leave attached to TextChanged, so this
                // assignment immediately stores the text as DeactivationLogMessage.
                this.DeactLogMsgTextbox.Text = _statement.DeactivationLogMessage;
            }
            else
            {
                // Unchecking raises EnableDeactLogCheckBox_CheckedChanged when the box was
                // checked, which nulls the three deactivation log fields.
                EnableDeactLogCheckBox.Checked = false;
                this.DeactLogMsgPriorityCombobox.Text = null;
                this.DeactLogMsgPriorityCombobox.Enabled = false;

                this.DeactLogMsgTextbox.Text = null;
                this.DeactLogMsgTextbox.Enabled = false;

                this.DeactLogMsgTypeCombobox.Text = null;
                this.DeactLogMsgTypeCombobox.Enabled = false;
            }
        }

        /// <summary>
        /// Sets the deactivation event on the wizard page.
        /// </summary>
        private void SetDeactivationEvent()
        {
            // The checkbox is checked before the index is set, so the combo boxes are already
            // enabled when DeactActionComboBox_SelectedIndexChanged fills Deact1.
            if (!String.IsNullOrEmpty(_statement.DeactivationEvent))
            {
                // Its handler also disables the restore-previous option, because the two kinds of
                // reset action exclude each other.
                EnableDeactActionCheckbox.Checked = true;
                // As in SetActivationEvent, the name with its spaces removed is parsed into
                // ActionEvents and used as the index.
                DeactActionComboBox.SelectedIndex = (int)Enum.Parse(typeof(ActionEvents), _statement.DeactivationEvent.Replace(" ", ""));
            }
            else
            {
                EnableDeactActionCheckbox.Checked = false;
            }
        }

        /// <summary>
        /// Sets the deactivation qualifier on the wizard page.
        /// </summary>
        private void SetDeactivationQualifier()
        {
            // The search works only because SetDeactivationEvent has just filled Deact1 for the
            // stored event type.
            if (!String.IsNullOrEmpty(_statement.DeactivationQualifier))
            {
                int i = 0;

                if (_statement.DeactivationQualifier != String.Empty)
                {
                    i = Deact1ComboBox.FindString(_statement.DeactivationQualifier);
                }
                else
                {
                    i = Deact1ComboBox.FindString(_statement.DeactivationAction);
                }

                // For a Stop Audio reset event the assignment runs even with no match, in which
                // case i is -1 and the selection is cleared.
                if (i >= 0 || _statement.DeactivationEvent == "Stop Audio")
                {
                    Deact1ComboBox.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// Sets the deactivation action on the wizard page
        /// </summary>
        private void SetDeactivationAction()
        {
             // Depends on Deact1's handler having filled Deact2 from the selected qualifier.
             if (!String.IsNullOrEmpty(_statement.DeactivationAction))
            {
                int i = Deact2ComboBox.FindString(_statement.DeactivationAction);
                
                // Same Stop Audio rule as SetDeactivationQualifier: with no match the selection is
                // set to -1.
                if (i >= 0 || _statement.DeactivationEvent == "Stop Audio")
                {
                    Deact2ComboBox.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// Sets the momentary preset check box on the wizard page.
        /// </summary>
        private void SetMomentaryPreset()
        {
            // Only ever checks the box; checking raises MomentaryPresetCheckbox_CheckedChanged,
            // which disables and hides the reset preset controls.
            if (_statement.MomentaryPresetEnabled)
            {
                MomentaryPresetCheckbox.Checked = true;
            }
        }

        private void SetDeactivationAudio()
        {
            // Checking raises DisablePlayAudioCheckbox_CheckedChanged, which stores the flag and
            // revalidates.
            if (_statement.DeactivationPlayAudio)
            {
                DisablePlayAudioCheckbox.Checked = true;
            }
        }

        // the next 8 methods check to see if the values selected in the wizard are valid
        private bool ValidateStateVariableFormValue()
        {
            // A null array passes; only an empty array counts as an unset parameter.
            if (_stateVariableItems != null)
            {
                if (_stateVariableItems.Length == 0)
                {
                    ErrorMessage("The event Parameter has not been set.");
                    return false;
                }
            }

            return true;
        }

        private bool ValidateConditionFormValue()
        {
            // -1 means no operator has been chosen yet.
            if (ConditionComboBox.SelectedIndex == -1)
            {
                ErrorMessage("The event Condition has not been set.");
                return false;
            }

            return true;
        }

        private bool ValidateThresholdFormValue()
        {
            // Empty text resets the stored threshold to 0 and fails without a message.
            if (TriggerThresholdTextBox.Text.Length == 0)
            {
                _statement.Threshold = 0;
                return false;
            }

            // Compares the stored threshold, not the text. For example, text "abc" with a stored 5
            // in a 0 to 10 range passes this test and fails the parse test below.
            if (_statement.Threshold < _threshMin || _statement.Threshold > _threshMax)
            {
                ErrorMessage("The event Threshold does not have a value that is within the Min and Max range.");
                return false;
            }

            float val = 0;
            // Called from TriggerThresholdTextBox_Leave only after its own parse failed; a false
            // result there leads to ResetThreshold.
            if (!float.TryParse(TriggerThresholdTextBox.Text, out val))
            {
                ErrorMessage("The event Threshold has been given an invalid value.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts missing selections; any count above zero means invalid.
        /// </summary>
        private bool AreActivePresetValuesValid()
        {
            int temp = 0;

            if (EnableActActionCheckBox.Checked)
            {
                if (ActActionComboBox.SelectedIndex == -1)
                    temp++;

                if (Action1ComboBox.SelectedIndex == -1)
                    temp++;

                // A venue preset has no second list, since Action2 is hidden for it, so an empty
                // Action2 is accepted when the event is "Venue Preset".
                if (Action2ComboBox.SelectedIndex == -1 && _statement.ActivationEvent != "Venue Preset")
                    temp++;
            }
            else
            {
                // An unchecked section counts as a failure; ActionPageValidation calls this only
                // when the box is checked.
                temp++;
            }

            if (temp > 0)
                return false;

            return true;
        }

        /// <summary>
        /// With Play Audio checked, an empty file path is the only failure.
        /// </summary>
        private bool AreAudioValuesValid()
        {
            int temp = 0;

            if (EnablePlayAudioCheckbox.Checked)
            {
                if (ActAudioFileTextBox.Text.Length == 0)
                    temp++;
            }
            else
            {
                temp++;
            }

            if (temp > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Requires priority, type and message for the activation log.
        /// </summary>
        private bool AreLogValuesValid()
        {
            int temp = 0;

            if (EnableLogCheckBox.Checked)
            {
                // A missing selection is accepted when the statement already holds a value, which
                // covers values loaded from a stored rule.
                if (LogMsgPriorityCombobox.SelectedIndex == -1 && String.IsNullOrEmpty(_statement.ActivationLogPriority))
                    temp++;

                if (LogMsgTypeCombobox.SelectedIndex == -1 && String.IsNullOrEmpty(_statement.ActivationLogType))
                    temp++;

                if (String.IsNullOrEmpty(LogMsgTextbox.Text))
                    temp++;
            }
            else
            {
                temp++;
            }

            if (temp > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Same rules as AreLogValuesValid, applied to the reset log inputs and the statement's
        /// deactivation log fields.
        /// </summary>
        private bool AreDeactLogValuesValid()
        {
            int temp = 0;

            if (EnableDeactLogCheckBox.Checked)
            {
                if (DeactLogMsgPriorityCombobox.SelectedIndex == -1 && String.IsNullOrEmpty(_statement.DeactivationLogPriority))
                    temp++;

                if (DeactLogMsgTypeCombobox.SelectedIndex == -1 && String.IsNullOrEmpty(_statement.DeactivationLogType))
                    temp++;

                if (String.IsNullOrEmpty(DeactLogMsgTextbox.Text))
                    temp++;
            }
            else
            {
                temp++;
            }

            if (temp > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Requires a reset action type and a stored DeactivationAction.
        /// </summary>
        private bool AreDeactivePresetValuesValid()
        {
            int temp = 0;

            if (EnableDeactActionCheckbox.Checked)
            {
                if (DeactActionComboBox.SelectedIndex == -1)
                    temp++;

                // Filled by Deact2's handler, or by Deact1's handler for a venue preset.
                if (String.IsNullOrEmpty(_statement.DeactivationAction))
                    temp++;
            }
            else
            {
                temp++;
            }

            if (temp > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Generates and error message if data validation fails, when the user is trying to complete the wizard.
        /// </summary>
        /// <param name="str">String that contains message to be displayed to user</param>
        private void ErrorMessage(string str)
        {
            // Creates an error Dialog with the fixed title and the given text; no result is kept.
            new Dialog<Answer>(DialogType.ERROR, "Event Configuration", str, Answer.OK);

            // Every reported error clears Ready, which lets wizardPage1_CloseFromNext clear a
            // half-set condition and threshold.
            if (_statement != null)
                _statement.Ready = false;
        }
        #endregion

        #region richTextBox Helper Methods
        /// <summary>
        /// Adds text to a RichTextBox with particular color and font.
        /// </summary>
        /// <param name="line">Line of text to be added to rich textbox.</param>
        /// <param name="richTextBox">Rich Textbox to add line of text to.</param>
        /// <param name="color">Color line of text is to be in.</param>
        /// <param name="style">Font Style</param>
        private void AddString(string line, RichTextBox richTextBox, Color color, FontStyle style)
        {
            // Empty strings are skipped; line must not be null, since its Length is read
            // unchecked.
            if (line.Length > 0)
            {
                richTextBox.ReadOnly = false;
                richTextBox.SelectionAlignment = HorizontalAlignment.Center;
                richTextBox.SelectionColor = color;
                // Alignment, colour and font are set on the current selection before appending, so
                // they apply to the new text.
                richTextBox.SelectionFont = new Font("Trebuchet MS", 9, style);
                // A space is added after each piece, so consecutive calls build a sentence without
                // adding spaces themselves.
                richTextBox.AppendText(line + " ");
                richTextBox.ReadOnly = true;
            }
        }

        /// <summary>
        /// Inserts text to a RichTextBox with particular color and font.
        /// </summary>
        /// <param name="newString">Line of text to be added to rich textbox.</param>
        /// <param name="location">Location where the new string is to be inserted in old string.</param>
        /// <param name="oldRichTextBox">Old RichTextbox for which the new string is to be inserted in.</param>
        /// <param name="color">Color line of text is to be in.</param>
        /// <param name="style">Font Style</param>
        private void InsertString(string newString, int location, RichTextBox oldRichTextBox, Color color, FontStyle style)
        {
            // ReadOnly is lifted only for the edit and restored at the end.
            oldRichTextBox.ReadOnly = false;
            oldRichTextBox.SelectionAlignment = HorizontalAlignment.Center;
            // The new text goes in at location; the same range is then selected so only the
            // inserted text gets the colour and font.
            oldRichTextBox.SelectionStart = location;
            oldRichTextBox.SelectedText = newString;
            // For example, inserting "ABC" at 4 colours characters 4 to 6.
            oldRichTextBox.SelectionStart = location;
            oldRichTextBox.SelectionLength = newString.Length;
            oldRichTextBox.SelectionColor = color;
            oldRichTextBox.SelectionFont = new Font("Trebuchet MS", 9, style);
            // Moves the caret to the end so later appends are not formatted as part of the
            // inserted range.
            oldRichTextBox.SelectionStart = oldRichTextBox.Text.Length;
            oldRichTextBox.ReadOnly = true;
        }

        /// <summary>
        /// Removes a single string from a RichTextBox.
        /// </summary>
        /// <param name="word">String to be removed from rich text box.</param>
        /// <param name="richTextBox">Rich Textbox for which string is to be removed.</param>
        private void RemoveString(string word, RichTextBox richTextBox)
        {
            // Null or empty words are ignored.
            if (word != null && word.Length != 0)
            {
                // Find selects the first match, if any, so only that first occurrence is removed.
                int i = richTextBox.Find(word);
                if (i > -1)
                {
                    richTextBox.ReadOnly = false;
                    // Replaces the selected match with an empty string.
                    richTextBox.SelectedText = richTextBox.SelectedText.Remove(0, richTextBox.SelectedText.Length);
                    richTextBox.ReadOnly = true;
                }
            }
        }
        #endregion

        #region Event Handler Methods
        /// <summary>
        /// Handles the ConditionComboBox SelectedIndexChanged Event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">EventArgs that contains event data.</param>
        private void ConditionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Casts the index back to PresetCondition, so the item order must stay in step with
            // the enum, as in SetCondition.
            if (ConditionComboBox.SelectedItem != null)
                _statement.Condition = (LogicStatement.PresetCondition)ConditionComboBox.SelectedIndex;

            // Next here depends only on whether threshold text exists, since choosing an operator
            // has just supplied the other half.
            if (TriggerThresholdTextBox.Text.Length == 0)
                _enableWizardButton(this, false);
            else
                _enableWizardButton(this, true);
        }

        /// <summary>
        /// Handles the Trigger Threshold Textbox leave event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">EventArgs that contains event data.</param>
        private void TriggerThresholdTextBox_Leave(object sender, EventArgs e)
        {
            // A parsed value outside the range is replaced by the nearer bound; for example, with
            // a range of 0 to 10, typing 12.5 shows "10.00", which is parsed again and stored as
            // 10.
            float val = 0;
            if (float.TryParse(TriggerThresholdTextBox.Text, out val))
            {
                // The replacement text raises TextChanged, which re-evaluates Next before this
                // method does.
                if (val < _threshMin || val > _threshMax)
                {
                    if (val < _threshMin)
                        TriggerThresholdTextBox.Text = _threshMin.ToString("F2");
                    else if (val > _threshMax)
                        TriggerThresholdTextBox.Text = _threshMax.ToString("F2");

                    // Reparsing makes the stored number equal to the two-decimal text the user now
                    // sees.
                    float.TryParse(TriggerThresholdTextBox.Text, out val);
                }

                if (TriggerThresholdTextBox.Text.Length > 0)
                    _statement.Threshold = val;

                // After a good value, Next still requires an operator.
                if (ConditionComboBox.SelectedIndex == -1)
                    _enableWizardButton(this, false);
                else
                    _enableWizardButton(this, true);
            }
			else
			{
				// Unparsable text is checked once more and, on failure, cleared without raising
				// these handlers again.
				if (!ValidateThresholdFormValue())
					ResetThreshold();
			}
        }

        /// <summary>
        /// Handles the TriggerThresholdTextBox TextChanged event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void TriggerThresholdTextBox_TextChanged(object sender, EventArgs e)
        {
            // Both a threshold and an operator are needed before Next is offered.
            if (TriggerThresholdTextBox.Text.Length > 0 && ConditionComboBox.SelectedIndex != -1)
                _enableWizardButton(this, true);
            else
                _enableWizardButton(this, false);
        }

		/// <summary>
		/// Resets the Threshold back to its starting text. Avoids causing a loop of failed validation.
		/// </summary>
		private void ResetThreshold()
        {
			// store the threshold leave and threshold text change event handlers
			EventHandler textChangedEvent = new EventHandler(TriggerThresholdTextBox_TextChanged);
			// New delegates built from the same instance and methods compare equal to the ones the
			// designer attached, so the -= lines below remove those.
			EventHandler leaveEvent = new EventHandler(TriggerThresholdTextBox_Leave);

			// remove the handlers - this should stop the validation loop
			TriggerThresholdTextBox.TextChanged -= textChangedEvent;
            TriggerThresholdTextBox.Leave -= leaveEvent;

			// set the threshold text
			TriggerThresholdTextBox.Text = "";
            // The stored threshold goes back to 0 so it matches the empty box.
            _statement.Threshold = 0;
            _enableWizardButton(this, false);

			// add the threshold leave and threshold text change event handlers
			TriggerThresholdTextBox.TextChanged += textChangedEvent;
            // Reattached afterwards so later edits are checked as usual.
            TriggerThresholdTextBox.Leave += leaveEvent;
        }

        /// <summary>
        /// Handles the ActActionComboBox SelectedIndexChanged Event.
        /// Allows the user to select what action they would like to have activated.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">EventArgs that contains event data.</param>
        private void ActActionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An action type cannot be chosen before the operator and threshold; the combo keeps
            // the new selection, but the statement is not changed.
            if (ConditionComboBox.SelectedIndex == -1 || TriggerThresholdTextBox.Text.Length == 0)
            {
                new Dialog<Answer>(DialogType.ERROR, "Preset Trigger Configuration", "You must select the Condition and/or Trigger before you can set the Action Event.", Answer.OK);
                return;
            }

            // Both dependent lists are emptied before being refilled for the new type.
            Action1ComboBox.Text = null;
            Action1ComboBox.Items.Clear();
            Action2ComboBox.Text = null;
            Action2ComboBox.Items.Clear();

            // Stores the display text, for example "Device Preset"; SetActivationEvent later
            // parses it back with spaces removed.
            if (ActActionComboBox.Text.Length > 0)
                _statement.ActivationEvent = ActActionComboBox.Text;

            if (ActActionComboBox.SelectedIndex == (int)ActionEvents.PanelPreset)
            {
                // Panel presets use both lists: a panel name first, then a preset of that panel.
                Action1ComboBox.Visible = true;
                Action2ComboBox.Visible = true;


                PresetCollection panelPresets = TELTANEX.VALRIBEX.Storage.Presets.PanelPreset.GetAllPanelPresets();
                foreach (TELTANEX.VALRIBEX.Storage.PanelPreset preset in panelPresets)
                {
                    // Several presets can share one panel, so each panel name is added only once.
                    if (!Action1ComboBox.Items.Contains(preset.PanelName))
                        Action1ComboBox.Items.Add(preset.PanelName);
                }
            }
            else if (ActActionComboBox.SelectedIndex == (int)ActionEvents.DevicePreset)
            {
                // Device presets list the current nodes first, then that node's presets in
                // Action2.
                Action1ComboBox.Visible = true;
                Action2ComboBox.Visible = true;

                Action1ComboBox.Items.Clear();

                // populate combobox with node data.
                ArrayList nodes = GetNodeList();
                foreach (string nodeStr in nodes)
                {
                    Action1ComboBox.Items.Add(nodeStr);
                }
            }
            else if (ActActionComboBox.SelectedIndex == (int)ActionEvents.VenuePreset)
            {
                // Venue presets use one list only, so Action2 is hidden.
                Action1ComboBox.Visible = true;
                Action2ComboBox.Visible = false;

                string[] searchList = VenuePresetRecall.GetVenuePresets();
                foreach (string temp in searchList)
                {
                    Action1ComboBox.Items.Add(temp);
                }
            }

            // Revalidates because the dependent lists have just been emptied.
            this.ActionPageValidation(this, EventArgs.Empty);
        }

        private void LogMsgPriorityCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shared by both priority combo boxes; anything other than a ComboBox sender is
            // ignored.
            ComboBox combobox = sender as ComboBox;
            if (combobox == null) return;

            // Same operator and threshold precondition as the action type combo.
            if (ConditionComboBox.SelectedIndex == -1 || TriggerThresholdTextBox.Text.Length == 0)
            {
                new Dialog<Answer>(DialogType.ERROR, "Preset Trigger Configuration", "You must select the Condition and/or Trigger before you can set the Action Event.", Answer.OK);
                return;
            }

            // Compares the sender's name with a literal here rather than a field; any other name
            // is treated as the deactivation box.
            if (combobox.Name == "LogMsgPriorityCombobox")
            {
                if (LogMsgPriorityCombobox.Text.Length > 0)
                    _statement.ActivationLogPriority = LogMsgPriorityCombobox.Text;
            }
            else
            {
                if (DeactLogMsgPriorityCombobox.Text.Length > 0)
                    _statement.DeactivationLogPriority = DeactLogMsgPriorityCombobox.Text;
            }

            this.ActionPageValidation(this, EventArgs.Empty);
        }

        private void LogMsgTypeCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null) return;

            if (ConditionComboBox.SelectedIndex == -1 || TriggerThresholdTextBox.Text.Length == 0)
            {
                new Dialog<Answer>(DialogType.ERROR, "Preset Trigger Configuration", "You must select the Condition and/or Trigger before you can set the Action Event.", Answer.OK);
                return;
            }

            // Routes on the sender's designer name: the activation type box stores
            // ActivationLogType, any other box stores DeactivationLogType.
            if (combobox.Name == this.LOG_MSG_TYPE_COMBOXBOX_NAME)
            {
                if (LogMsgTypeCombobox.Text.Length > 0)
                    _statement.ActivationLogType = LogMsgTypeCombobox.Text;
            }
            else
            {
                if (DeactLogMsgTypeCombobox.Text.Length > 0)
                    _statement.DeactivationLogType = DeactLogMsgTypeCombobox.Text;
            }

            this.ActionPageValidation(this, EventArgs.Empty);
        }

        private void LogMsgTextbox_Leave(object sender, EventArgs e)
        {
            // Attached to Leave on the activation message box and to TextChanged on the reset
            // message box.
            TextBox textbox = sender as TextBox;
            if (textbox == null) return;

            // Routes on the sender's designer name: the activation box stores
            // ActivationLogMessage, any other stores DeactivationLogMessage.
            if (textbox.Name == this.LOG_MSG_TEXTBOX_NAME)
            {
                _statement.ActivationLogMessage = LogMsgTextbox.Text;
            }
            else
            {
                _statement.DeactivationLogMessage = DeactLogMsgTextbox.Text;
            }
            
            this.ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Retrieves the list of active nodes.
        /// </summary>
        /// <returns>List of active nodes</returns>
        public static ArrayList GetNodeList()
        {
            // Builds one display string per node from the root collection.
            ArrayList list = new ArrayList();
            String name;

            // populate combobox with node data.
            foreach (Node node in NodeCollectionManager.Instance.RootNodeCollection)
            {
                // Busy nodes are left out of the list.
                if (!node.Busy)
                {
                    // Format "Address : Name : ClassName", for example "12 : Amp1 : X". The action
                    // combo handlers take the text before the first ':' as the address, here "12 "
                    // with its trailing space.
                    name = node.Address + " : " + node.Name + " : " + node.ClassName;
                    list.Add(name);
                }
            }
            return list;
        }

        /// <summary>
        /// Handles the checked changed event of the Auto Reset radio button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void ContinuousRadio_CheckedChanged(object sender, EventArgs e)
        {
            // Raised both when this radio is checked and when it is unchecked; the test makes it
            // act only when automatic reset has just become selected.
            if (AutoResetRadio.Checked && !ManualResetRadio.Checked)
            {
                EnableDeactActionCheckbox.Enabled = true;
                if (EnablePlayAudioCheckbox.Checked)
                    DisablePlayAudioCheckbox.Enabled = true;
                else
                    DisablePlayAudioCheckbox.Enabled = false;

                // Restore-previous is offered only when an activation preset exists to be undone.
                if (EnableActActionCheckBox.Checked)
                {
                    this.MomentaryPresetCheckbox.Enabled = true;
                    this.SupportsMomentaryPresetLabel.Visible = false;
                }

                // Reset log inputs become available, but the reset action combo stays off until
                // its own checkbox is checked.
                this.EnableDeactLogCheckBox.Enabled = true;
                this.deactTypeLabel.Enabled = true;
                this.deactPriorityLabel.Enabled = true;
                this.deactMessageLabel.Enabled = true;
                DeactActionComboBox.Enabled = false;

                // Keeps the statement's reset mode in step with the radios.
                _statement.IsSingleShot = false;
            }
        }

        /// <summary>
        /// Handles the checked changed event of the Single Shot radio button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void SingleShotRadio_CheckedChanged(object sender, EventArgs e)
        {
            // Acts only when manual reset has just become selected; it then removes every reset
            // action from both the controls and the statement.
            if (ManualResetRadio.Checked && !AutoResetRadio.Checked)
            {
                DeactActionComboBox.Enabled = false;
                EnableDeactActionCheckbox.Enabled = false;
                // Unchecking raises EnableDeactActionCheckbox_CheckedChanged when the box was
                // checked, which sets the three reset fields to empty strings and may re-enable
                // restore-previous; the lines below then set those fields to null and turn
                // restore-previous off, so their order matters.
                EnableDeactActionCheckbox.Checked = false;
                Deact2ComboBox.Visible = false;
                Deact1ComboBox.Visible = false;
                DeactActionComboBox.Text = null;

                DisablePlayAudioCheckbox.Enabled = false;

                Deact1ComboBox.Text = null;
                Deact2ComboBox.Text = null;
                // Manual reset stores null here, while unchecking the reset preset stores
                // string.Empty, so code reading these fields must accept both.
                _statement.DeactivationAction = null;
                _statement.DeactivationEvent = null;
                _statement.DeactivationQualifier = null;
                _statement.IsSingleShot = true;

                this.DeactLogMsgPriorityCombobox.Text = null;
                this.DeactLogMsgPriorityCombobox.Enabled = false;
                this.DeactLogMsgTextbox.Text = null;
                this.DeactLogMsgTextbox.Enabled = false;
                this.DeactLogMsgTypeCombobox.Text = null;
                this.DeactLogMsgTypeCombobox.Enabled = false;
                this.EnableDeactLogCheckBox.Checked = false;
                this.EnableDeactLogCheckBox.Enabled = false;
                this.deactTypeLabel.Enabled = false;
                this.deactPriorityLabel.Enabled = false;
                this.deactMessageLabel.Enabled = false;

                // Restore-previous belongs to automatic reset only, so it is cleared and locked.
                MomentaryPresetCheckbox.Checked = false;
                MomentaryPresetCheckbox.Enabled = false;
                SupportsMomentaryPresetLabel.Visible = false;
            }

         
        }

        /// <summary>
        /// Handles the selected index changed event for the Action 1 combobox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void Action1ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The second list always depends on the first, so it is emptied before each refill.
            Action2ComboBox.Items.Clear();
            Action2ComboBox.Text = null;

            if (ActActionComboBox.SelectedIndex == (int)ActionEvents.PanelPreset)
            {
                // Offers only presets whose PanelName matches the chosen panel.
                PresetCollection panelPresets = TELTANEX.VALRIBEX.Storage.Presets.PanelPreset.GetAllPanelPresets();
                foreach (TELTANEX.VALRIBEX.Storage.PanelPreset preset in panelPresets)
                {
                    if (Action1ComboBox.SelectedItem != null && Action1ComboBox.SelectedItem.ToString() == preset.PanelName)
                    {
                        StringBuilder qualifier = new StringBuilder();
                        // Entries read "number name", for example "3 Evening".
                        qualifier.Append(preset.Number.ToString() + " " + preset.Name);
                        Action2ComboBox.Items.Add(qualifier.ToString());
                    }
                }

                // For panel presets the qualifier is the panel name.
                if (Action1ComboBox.SelectedItem != null)
                    _statement.ActivationQualifier = Action1ComboBox.SelectedItem.ToString();

            }
            else if (ActActionComboBox.SelectedIndex == (int)ActionEvents.DevicePreset)
            {
                // The address is the text before the first ':' of the node string, which
                // GetNodeList always includes.
                if (Action1ComboBox.SelectedItem != null)
                {
                    // get device address
                    int index = Action1ComboBox.SelectedItem.ToString().IndexOf(":");
                    // For "12 : Amp1 : X" this gives "12 ", passed as it is to GetNodePresets.
                    String address = Action1ComboBox.SelectedItem.ToString().Substring(0, index);

                    // populate preset data
                    string[] deviceNodePresets = DevicePreset.GetNodePresets(address);

                    foreach (string devicePreset in deviceNodePresets)
                    {
                        Action2ComboBox.Items.Add(devicePreset);
                    }

                    if (Action1ComboBox.SelectedItem != null)
                        _statement.ActivationQualifier = Action1ComboBox.SelectedItem.ToString();
                }
            }
            else if (ActActionComboBox.SelectedIndex == (int)ActionEvents.VenuePreset)
            {
                // A venue preset has no second list, so the one name is stored as both action and
                // qualifier.
                if (Action1ComboBox.Text.Length > 0)
                {
                    _statement.ActivationAction = Action1ComboBox.Text;
                    _statement.ActivationQualifier = Action1ComboBox.SelectedItem.ToString();
                }
            }
            else if (ActActionComboBox.SelectedIndex == (int)ActionEvents.StopAudio)
            {
                // A Stop Audio event has no preset to name, so both fields are cleared.
                _statement.ActivationAction = null;
                _statement.ActivationQualifier = null;
            }

            // ACM-95
            // support the installation of momentary preset to appear or disappear based on the device to 
            // to which we're applying the rule.
            UpdateMomentaryPreset();

            // validate for record to proceed to next screen of the wizard
            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// - ACM-95
        /// - get the node address from the qualifier (e.g. Device)
        /// - get the node information (address, name, category)
        /// - show/hide the momentary checkbox and disable it if needed
        /// - it will depend on the selected node
        /// </summary>
        private void UpdateMomentaryPreset()
        {
            // Unlike the device check in SetFormEnabled, this one also unchecks the box and
            // records the result in _supportsMomentaryPreset for later checks.
            var nodeAddr = _statement.ActivationQualifier;
            if (nodeAddr != null)
            {
                ushort address = DeviceStateLogic.GetAddressFromNodeString(nodeAddr);

                Node ownerNode = NodeCollectionManager.Instance.GetNodeByAddress(address);

                // A known node that is not a PresetSelector cannot restore values.
                if (ownerNode != null && ownerNode.Category != DeviceCategory.PresetSelector)
                {
                    MomentaryPresetCheckbox.Enabled = false;
                    MomentaryPresetCheckbox.Checked = false;
                    SupportsMomentaryPresetLabel.Visible = true;
                    _supportsMomentaryPreset = false;
                }
                else
                {
                    // Reached for a PresetSelector or an address with no known node; the box goes
                    // back to the statement's stored choice.
                    SupportsMomentaryPresetLabel.Visible = false;
                    MomentaryPresetCheckbox.Checked = _statement.MomentaryPresetEnabled;
                    _supportsMomentaryPreset = true;
                }
            }
        }

        /// <summary>
        /// Handles the selecteds index change event for the Action 2 combobox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void Action2ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the full item text, for example "3 Evening" for a panel preset.
            if (Action2ComboBox.Text.Length > 0)
                _statement.ActivationAction = Action2ComboBox.Text;
            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the selected index changed event for the deactivated action combobox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void DeactActionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same operator and threshold precondition as the activation type combo.
            if (ConditionComboBox.SelectedIndex == -1 || TriggerThresholdTextBox.Text.Length == 0)
            {
                new Dialog<Answer>(DialogType.ERROR, "Preset Trigger Configuration", "You must select the Condition and/or Trigger before you can set the Action Event.", Answer.OK);
                return;
            }

            StringBuilder sb = new StringBuilder();
            if (_statement.DeactivationEvent != string.Empty)
            {
                sb.Append(_statement.DeactivationEvent);

                if (_statement.DeactivationQualifier != string.Empty)
                {
                    sb = sb.Append(" (" + _statement.DeactivationQualifier + ") = ");

                    if (_statement.DeactivationQualifier != string.Empty)
                        sb = sb.Append(_statement.DeactivationAction);
                }
            }

            // Set the new statement value.
            if (DeactActionComboBox.Text.Length > 0)
                _statement.DeactivationEvent = DeactActionComboBox.Text;

            // Both reset lists are emptied before being refilled for the new type.
            Deact1ComboBox.Text = null;
            Deact1ComboBox.Items.Clear();
            Deact2ComboBox.Text = null;
            Deact2ComboBox.Items.Clear();

            // Choosing a type makes both reset lists usable and visible; the venue branch then
            // hides the second one again.
            DeactActionComboBox.Enabled = true;
            Deact1ComboBox.Enabled = true;
            Deact2ComboBox.Enabled = true;
            Deact1ComboBox.Visible = true;
            Deact2ComboBox.Visible = true;

            // The three branches match ActActionComboBox_SelectedIndexChanged, but fill the reset
            // lists.
            if (DeactActionComboBox.SelectedIndex == (int)ActionEvents.PanelPreset)
            {
                PresetCollection panelPresets = TELTANEX.VALRIBEX.Storage.Presets.PanelPreset.GetAllPanelPresets();
                foreach (TELTANEX.VALRIBEX.Storage.PanelPreset preset in panelPresets)
                {
                    if (!Deact1ComboBox.Items.Contains(preset.PanelName))
                        Deact1ComboBox.Items.Add(preset.PanelName);
                }
            }

            else if (DeactActionComboBox.SelectedIndex == (int)ActionEvents.DevicePreset)
            {
                Deact1ComboBox.Items.Clear();
                // populate combobox with node data.
                ArrayList nodes = GetNodeList();
                foreach (string nodeStr in nodes)
                {
                    Deact1ComboBox.Items.Add(nodeStr);
                }
            }

            else if (DeactActionComboBox.SelectedIndex == (int)ActionEvents.VenuePreset)
            {
                // Venue presets need only the first list.
                this.Deact2ComboBox.Visible = false;
                this.Deact2ComboBox.Enabled = false;
                string[] searchList = VenuePresetRecall.GetVenuePresets();
                foreach (string temp in searchList)
                {
                    Deact1ComboBox.Items.Add(temp);
                }
            }

            // Called here directly; in the designer this combo box has no Leave validation.
            this.ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the selected index changed event for the deact 1 combobox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void Deact1ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Mirrors Action1ComboBox_SelectedIndexChanged for the reset lists, without the
            // restore-previous check.
            Deact2ComboBox.Items.Clear();
            Deact2ComboBox.Text = null;

            if (DeactActionComboBox.SelectedIndex == (int)ActionEvents.PanelPreset)
            {
                PresetCollection panelPresets = TELTANEX.VALRIBEX.Storage.Presets.PanelPreset.GetAllPanelPresets();
                foreach (TELTANEX.VALRIBEX.Storage.PanelPreset preset in panelPresets)
                {
                    if (Deact1ComboBox.SelectedItem != null && Deact1ComboBox.SelectedItem.ToString() == preset.PanelName)
                    {
                        StringBuilder qualifier = new StringBuilder();
                        qualifier.Append(preset.Number.ToString() + " " + preset.Name);
                        Deact2ComboBox.Items.Add(qualifier.ToString());
                    }
                }

                if (Deact1ComboBox.SelectedItem != null)
                    _statement.DeactivationQualifier = Deact1ComboBox.SelectedItem.ToString();
            }

            else if (DeactActionComboBox.SelectedIndex == (int)ActionEvents.DevicePreset)
            {
                // Split(':')[0] gives the same text before the first colon as the activation
                // handler's Substring.
                if (Deact1ComboBox.SelectedItem != null)
                {
                    // get device address
                    String address = Deact1ComboBox.SelectedItem.ToString().Split(':')[0];

                    // populate preset data
                    string[] deviceNodePresets = DevicePreset.GetNodePresets(address);
                    foreach (string devicePreset in deviceNodePresets)
                    {
                        Deact2ComboBox.Items.Add(devicePreset);
                    }
                }

                if (Deact1ComboBox.SelectedItem != null)
                    _statement.DeactivationQualifier = Deact1ComboBox.SelectedItem.ToString();
            }

            else if (DeactActionComboBox.SelectedIndex == (int)ActionEvents.VenuePreset)
            {
                // As for activation, a venue preset name is stored as both action and qualifier.
                if (Deact1ComboBox.Text.Length > 0)
                {
                    _statement.DeactivationAction = Deact1ComboBox.Text;
                    _statement.DeactivationQualifier = Deact1ComboBox.SelectedItem.ToString();
                }
            }
            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the selected index changed event for the deact 2 combobox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void Deact2ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the chosen reset preset text, for example "3 Evening".
            if (Deact2ComboBox.Text.Length > 0)
                _statement.DeactivationAction = Deact2ComboBox.Text;
            this.ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the checked change event for the Enable Activation Action Checkbox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void EnableActActionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Checking enables the three activation combo boxes.
            if (EnableActActionCheckBox.Checked)
            {
                ActActionComboBox.Enabled = true;
                Action1ComboBox.Enabled = true;
                Action2ComboBox.Enabled = true;

                // Restore-previous and a reset preset exclude each other, so it is offered only
                // under automatic reset with no reset preset chosen.
                if (AutoResetRadio.Checked && EnableActActionCheckBox.Checked && !EnableDeactActionCheckbox.Checked)
                {
                    this.MomentaryPresetCheckbox.Enabled = true;
                }
                else
                {
                    MomentaryPresetCheckbox.Enabled = false;
                }
            }
            else
            {
                // Unchecking clears the activation preset from both the controls and the
                // statement.
                ActActionComboBox.Enabled = false;
                ActActionComboBox.Text = null;

                Action1ComboBox.Enabled = false;
                Action1ComboBox.Visible = false;
                Action1ComboBox.Text = null;

                Action2ComboBox.Enabled = false;
                Action2ComboBox.Visible = false;
                Action2ComboBox.Text = null;

                _statement.ActivationAction = null;
                _statement.ActivationEvent = null;
                _statement.ActivationQualifier = null;

                // In this branch the preset box is unchecked, so this test is false and
                // restore-previous is always turned off and unchecked.
                if (AutoResetRadio.Checked && EnableActActionCheckBox.Checked)
                {
                    this.MomentaryPresetCheckbox.Enabled = true;
                }
                else
                {
                    this.MomentaryPresetCheckbox.Enabled = false;
                    this.MomentaryPresetCheckbox.Checked = false;
                }

                SupportsMomentaryPresetLabel.Visible = false;
            }

            // Re-runs the audio handler with its box still checked, which re-enables the browse
            // controls and keeps the chosen file.
            if (EnablePlayAudioCheckbox.Checked)
                ResetPlayAudioText();

            // Likewise re-runs the log handler, which re-enables the log inputs without clearing
            // them.
            if (EnableLogCheckBox.Checked)
                ResetLogText();

            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the checked change event for the Enable Activation Audio Checkbox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void EnablePlayAudioCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Stop Audio is offered only under automatic reset.
            if (EnablePlayAudioCheckbox.Checked)
            {
                if (AutoResetRadio.Checked)
                    DisablePlayAudioCheckbox.Enabled = true;
                ActAudioFileTextBox.Enabled = true;
                BrowseButton.Enabled = true;
                _statement.ActivationPlayAudio = true;
            }
            else
            {
                // Turning audio off also withdraws Stop Audio under automatic reset, since there
                // is no sound left to stop.
                if (AutoResetRadio.Checked)
                {
                    DisablePlayAudioCheckbox.Enabled = false;
                    DisablePlayAudioCheckbox.Checked = false;
                }
                // The file path is cleared from both the box and the statement.
                ActAudioFileTextBox.Enabled = false;
                ActAudioFileTextBox.Text = null;
                BrowseButton.Enabled = false;
                _statement.ActivationPlayAudio = false;
                _statement.ActivationAudioFile = null;
            }

            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the checked change event of the enable log checkbox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void EnableLogCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Checking only enables the inputs; the statement fields are set when the user picks
            // or types values.
            if (EnableLogCheckBox.Checked)
            {
                LogMsgPriorityCombobox.Enabled = true;
                LogMsgTypeCombobox.Enabled = true;
                LogMsgTextbox.Enabled = true;
            }
            else
            {
                // Unchecking empties the three inputs and nulls the matching statement fields.
                LogMsgPriorityCombobox.Enabled = false;
                LogMsgPriorityCombobox.Text = null;

                LogMsgTypeCombobox.Enabled = false;
                LogMsgTypeCombobox.Text = null;

                LogMsgTextbox.Enabled = false;
                LogMsgTextbox.Text = null;

                _statement.ActivationLogPriority = null;
                _statement.ActivationLogType = null;
                _statement.ActivationLogMessage = null;
            }

            ActionPageValidation(this, EventArgs.Empty);
        }

        private void EnableDeactLogCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Same behaviour as EnableLogCheckBox_CheckedChanged, applied to the reset log inputs
            // and the deactivation log fields.
            if (EnableDeactLogCheckBox.Checked)
            {
                DeactLogMsgPriorityCombobox.Enabled = true;
                DeactLogMsgTypeCombobox.Enabled = true;
                DeactLogMsgTextbox.Enabled = true;
            }
            else
            {
                DeactLogMsgPriorityCombobox.Enabled = false;
                DeactLogMsgPriorityCombobox.Text = null;
                DeactLogMsgTypeCombobox.Enabled = false;
                DeactLogMsgTypeCombobox.Text = null;
                DeactLogMsgTextbox.Enabled = false;
                DeactLogMsgTextbox.Text = null;

                _statement.DeactivationLogPriority = null;
                _statement.DeactivationLogType = null;
                _statement.DeactivationLogMessage = null;
            }

            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets the Play Audio Check box and internal data structures if something is changed in step 6
        /// that invalidates the current play audio check box.
        /// </summary>
        private void ResetPlayAudioText()
        {
            // Calls the handler directly, so nothing is cleared while the box stays checked.
            EnablePlayAudioCheckbox_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets the Log Text back to its starting text. Avoids causing a loop of failed validation.
        /// </summary>
        private void ResetLogText()
        {
            // Calls the handler directly with the box's current state.
            EnableLogCheckBox_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets the Deactivation Log Text back to its starting text. Avoids causing a loop of failed validation.
        /// </summary>
        private void ResetDeactLogText()
        {
            // Re-runs EnableLogCheckBox_CheckedChanged, the activation log handler, with its
            // current state.
            EnableLogCheckBox_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the checked changed event for the enable deactivation action checkbox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void EnableDeactActionCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Checking enables the reset action combo boxes.
            if (EnableDeactActionCheckbox.Checked)
            {
                DeactActionComboBox.Enabled = true;
                Deact1ComboBox.Enabled = true;
                Deact2ComboBox.Enabled = true;
                // A reset preset and restore-previous exclude each other.
                this.MomentaryPresetCheckbox.Enabled = false;
            }
            else
            {
                // Clears the type text only when some is shown.
                if (!String.IsNullOrEmpty(DeactActionComboBox.Text))
                    DeactActionComboBox.Text = null;

                DeactActionComboBox.Enabled = false;
                Deact1ComboBox.Enabled = false;
                Deact1ComboBox.Visible = false;
                Deact1ComboBox.Text = null;
                Deact2ComboBox.Enabled = false;
                Deact2ComboBox.Text = null;
                Deact2ComboBox.Visible = false;

                // With no reset preset, restore-previous becomes available again whenever an
                // activation preset exists.
                if (EnableActActionCheckBox.Checked)
                {
                    this.MomentaryPresetCheckbox.Enabled = true;
                }
                else
                {
                    this.MomentaryPresetCheckbox.Enabled = false;
                }

                // Unchecking stores empty strings, which AreDeactivePresetValuesValid and the
                // summary treat as nothing chosen.
                _statement.DeactivationAction = string.Empty;
                _statement.DeactivationEvent = string.Empty;
                _statement.DeactivationQualifier = string.Empty;
            }

            // Runs only when the activation log is checked.
            if (EnableLogCheckBox.Checked)
                ResetDeactLogText();

            // The note stays visible while the chosen device is known not to support restoring
            // values.
            if (this._supportsMomentaryPreset)
            {
                this.SupportsMomentaryPresetLabel.Visible = false;
            }
            else
            {
                this.SupportsMomentaryPresetLabel.Visible = true;
            }

            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the checked changed event for the DisablePlayAudioCheckbox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void DisablePlayAudioCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the box state as DeactivationPlayAudio.
            if (DisablePlayAudioCheckbox.Checked)
                _statement.DeactivationPlayAudio = true;
            else
                _statement.DeactivationPlayAudio = false;
            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the checked changed event of the restore previous values checkbox.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data</param>
        private void MomentaryPresetCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Checking restore-previous hides and disables the reset preset controls, since the
            // two exclude each other.
            if (MomentaryPresetCheckbox.Checked)
            {
                this.EnableDeactActionCheckbox.Enabled = false;
                this.DeactActionComboBox.Enabled = false;
                this.Deact1ComboBox.Enabled = false;
                this.Deact1ComboBox.Visible = false;
                this.Deact1ComboBox.Text = null;
                this.Deact2ComboBox.Enabled = false;
                this.Deact2ComboBox.Text = null;
                this.Deact2ComboBox.Visible = false;
                _statement.MomentaryPresetEnabled = true;
            }
            else if (AutoResetRadio.Checked)
            {
                // Under automatic reset, unchecking makes the reset preset available again.
                this.EnableDeactActionCheckbox.Enabled = true;
                _statement.MomentaryPresetEnabled = false;
            }

            ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles browse button clicked event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            // Opens a file picker limited by MediaFileExtensions.
            OpenFileDialog ofd = new OpenFileDialog();
            if (ofd != null)
            {
                // Uses the four-entry filter defined at the top of the class.
                ofd.Filter = MediaFileExtensions;
                ofd.Title = "Select Sound File";

                // Cancel, or an empty file name, leaves the path and sound item unchanged.
                if (ofd.ShowDialog() == DialogResult.OK && ofd.FileName != "")
                {
                    ActAudioFileTextBox.Text = ofd.FileName;
                    _statement.ActivationAudioFile = ActAudioFileTextBox.Text;
                    // Looks up the chosen path as a FILE resource and stores the result on the
                    // statement; the path was also put in the text box above, whose TextChanged
                    // revalidates the action page.
                    _statement.SoundItem = SoundLibrarian.Instance.LookupResource(ActAudioFileTextBox.Text,ResType.FILE);
                }
            }
        }

        /// <summary>
        /// Handles the modify and add event for state variable item.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">EventArgs that contains no event data.</param>
        private void ModifyButton_Click(object sender, EventArgs e)
        {
            // The editor starts from the statement's current items.
            StateVariableItem[] old = null;
            if (_statement.StateVariableItems != null)
            {
                old = _statement.StateVariableItems.ToArray();
            }
            else
            {
                // With no items, the editor starts from a one-element array whose only entry is
                // null.
                old = new StateVariableItem[1];
            }

            // The second argument is passed as null.
            var viewModel = new ParameterAddressEditorViewModel(old, null);

            // The editor is shown modally through the window service from ServiceLocator.
            IWindowGovernor windowGovernor = ServiceLocator.Instance.GetService<IWindowGovernor>();
            windowGovernor.ShowDialog(viewModel, null, ParameterAddressEditorViewModel.DialogOptions());
            
            // On cancel, nothing on the form changes.
            if (!viewModel.WasCancelled)
            {
                // The editor's result replaces the items.
                _stateVariableItems = viewModel.Result;

                if (_stateVariableItems == null || _stateVariableItems.Length == 0)
                {
                    ModifyButton.Text = "Add";
                }
                else
                {
                    ModifyButton.Text = "Modify";
                }

                // Reloads the grid so it shows the new items.
                parameterListView.Clear();
                parameterListView.AddParameters(_stateVariableItems);

                if (_stateVariableItems.Length > 0)
                    SetFormEnabled(true);

                // A new parameter can have a different range, so the operator and threshold are
                // cleared; the emptied text box turns Next off through its TextChanged handler.
                this.ConditionComboBox.SelectedIndex = -1;
                this.TriggerThresholdTextBox.Text = "";

                // Copies the new items into the statement and recomputes the range and unit.
                SetStateVariable();

                // AreItemsValid warns on failure, so an empty result or a detached device is
                // reported right away.
                if (this.AreItemsValid(_stateVariableItems))
                    _enableWizardButton(this, true);
                else
                    _enableWizardButton(this, false);

                if (_stateVariableItems == null)
                    _statement.StateVariableItems = new List<StateVariableItem>(_stateVariableItems);
            }
        }

        /// <summary>
        /// Handles the WizardHelp event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="hlpevent">HelpEventArgs that contains no event data.</param>
        private void wizard1_WizardHelp(object sender, HelpEventArgs hlpevent)
        {
            // Shows the same help topic as the form's HelpRequested handler.
            ShowHelpHelper();
        }

        /// <summary>
        /// Handles the HelpRequested event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="hlpevent">HelpEventArgs that contains no event data.</param>
        private void TeltaNexPresetTriggerForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelpHelper();
        }

        /// <summary>
        /// Shows the help helper.
        /// </summary>
        private void ShowHelpHelper()
        {
            // Opens the rules wizard topic within the application's help namespace.
            Help.ShowHelp(this, TeltaNexApplication.HelpNameSpace, "/Tools/Logic_Rules_Wizard.htm");
        }
        #endregion
        /// <summary>
        /// Gets or sets the trigger enabled value.
        /// </summary>
        public bool TriggerEnabled
        {
            get
            {
                // Reports the edited statement's IsEnabled flag.
                return _statement.IsEnabled;
            }
            set
            {
                _triggerEnabled = value;
            }
        }

        /// <summary>
        /// Handles the wizard's CloseFromCancel Event.
        /// </summary>
        /// <param name="sender">The event object.</param>
        /// <param name="e">A CancelEventArgs that contains the event data.</param>
        private void wizard1_CloseFromCancel(object sender, CancelEventArgs e)
        {
            // An empty statement stands in when Load never took a snapshot.
            if (_cancelStatement == null)
            {
                _cancelStatement = new LogicStatement();
            }

            // The snapshot itself becomes the edited statement, so Statement returns the values as
            // they were at open time.
            _statement = _cancelStatement;
            // Restoring the name raises its TextChanged handler, which re-evaluates Next.
            TriggerName = _cancelTriggerName;
        }

        /// <summary>
        /// Handles the wizard page 1 CloseFromNext Event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">PageEventArgs that contains event data.</param>
        private void wizardPage1_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            // If the rule is not yet Ready and only one of operator or threshold is set, both are
            // cleared so the next page starts consistent.
            if (!this._statement.Ready)
            {
                //The following code cleans up the event if the user selected the event
                //but did not finish it.
                if (TriggerThresholdTextBox.Text.Length == 0 || ConditionComboBox.SelectedIndex == -1)
                {
                    // Each assignment raises its control's handler, which updates Next.
                    TriggerThresholdTextBox.Text = string.Empty;
                    ConditionComboBox.SelectedIndex = -1;
                }
            }

            // Reads Length without a null check, so items must exist before leaving the first
            // page.
            if (_stateVariableItems.Length > 1)
            {
                int i = 0;
                bool threshold = false;
                bool max = false;
                // Compares every item's Min with the first item's, stopping at the first
                // difference.
                for (int count = 1; count < _stateVariableItems.Length; count++)
                {
                    if (_stateVariableItems[0].SV.Min.Equals(_stateVariableItems[count].SV.Min))
                        continue;
                    {
                        i++;
                        threshold = true;
                        break;
                    }
                }
                // Same comparison for Max; the range shown on the next page comes from the first
                // item only.
                for (int count = 1; count < _stateVariableItems.Length; count++)
                {
                    if (_stateVariableItems[0].SV.Max.Equals(_stateVariableItems[count].SV.Max))
                        continue;
                    {
                        max = true;
                        i++;
                        break;
                    }
                }
                // For example, items ranging 0 to 10 and 0 to 20 differ in Max, so the warning is
                // shown on the next page.
                if (max || threshold)
                {
                    this.ParameterThresholdWarningLabel.Visible = true;
                }
                else
                {
                    this.ParameterThresholdWarningLabel.Visible = false;
                }
            }
            else
            {
                // A single parameter cannot disagree with itself, so the warning stays hidden.
                this.ParameterThresholdWarningLabel.Visible = false;
            }
        }

        /// <summary>
        /// Handles the wizard page 2 CloseFromNext Event.
        /// </summary>
        /// <param name="sender">The event object.</param>
        /// <param name="e">PageEventArgs that contains the event data.</param>
        private void wizardPage2_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            // Acts only when parameter items exist.
            if (_stateVariableItems != null)
            {
                if (_stateVariableItems.Length > 0)
                {
                    // Under manual reset the reset preset and Stop Audio are cleared before the
                    // action page is shown.
                    if (!AutoResetRadio.Checked)
                    {
                        EnableDeactActionCheckbox.Checked = false;
                        DisablePlayAudioCheckbox.Checked = false;
                    }

                    // Rechecks restore-previous support against the current activation qualifier.
                    UpdateMomentaryPreset();
                }
            }
        }

        /// <summary>
        /// Builds threshold text with two decimals and the unit when there is one.
        /// </summary>
        private string FrameString(double thresholdValue)
        {
            string str;

            // With a blank unit label, 2.5 gives "2.50 then execute ".
            if (String.IsNullOrEmpty(UnitLabel.Text))
                str = thresholdValue.ToString("F2") + " then execute ";
            else
                str = thresholdValue.ToString("F2") + " " + UnitLabel.Text + " then execute ";

            return str;
        }

        /// <summary>
        /// Handles the wizard page 2 Show From Next event.
        /// </summary>
        /// <param name="sender">The event object.</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        private void wizardPage2_ShowFromNext(object sender, EventArgs e)
        {
            // Entering the condition page requires both a threshold and an operator before Next is
            // offered.
            if (TriggerThresholdTextBox.Text.Length > 0 && ConditionComboBox.SelectedIndex != -1)
                _enableWizardButton(this, true);
            else
                _enableWizardButton(this, false);
        }

        /// <summary>
        /// Handles the wizard page 3 CloseFromNext Event.
        /// </summary>
        /// <param name="sender">The event object.</param>
        /// <param name="e">PageEventArgs that contains the event data.</param>
        private void wizardPage3_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            // The summary is cleared and rebuilt each time the action page is left, so going back
            // and forth never duplicates it.
            SummaryActivationRichTextBox.Clear();
            GenerateActionSummary(SummaryActivationRichTextBox);
            GenerateDeactivationSummary(SummaryActivationRichTextBox);
        }

        /// <summary>
        /// Generates the activation action summary.
        /// </summary>
        /// <param name="richTextBox">RichTextbox to append activation summary to.</param>
        private void GenerateActionSummary(RichTextBox richTextBox)
        {
            // The rule is described by the first parameter's InfoLabel only.
            string param = _stateVariableItems[0].InfoLabel;
            string condition = ConvertConditional(_statement.Condition);
            // Rounds to four decimals before display; for example 1.5 shows as "1.5".
            string threshold = Math.Round(_statement.Threshold, 4).ToString();

            // Each piece gets a trailing space from AddString.
            AddString("If", richTextBox, Color.WhiteSmoke, FontStyle.Italic);
            AddString("the value from", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
            AddString(param, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
            AddString(" is ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
            AddString(condition + " " + threshold, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
            AddString(" then ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);

            // A typical result reads "If the value from P is Greater Than 5 then execute Device
            // Preset X for Q and play the sound file: F".
            if (EnableActActionCheckBox.Checked)
            {
                AddString("execute ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                AddString(_statement.ActivationEvent + " " + _statement.ActivationAction, richTextBox, Color.WhiteSmoke, FontStyle.Underline);

                // Reads Length unchecked, so the qualifier must be set whenever the preset box is
                // checked.
                if (_statement.ActivationQualifier.Length != 0)
                {
                    AddString("for", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    AddString(_statement.ActivationQualifier, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                }

                // An " and " is added only when another activation part follows.
                if (EnablePlayAudioCheckbox.Checked || EnableLogCheckBox.Checked)
                    AddString(" and ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
            }

            // Names the chosen sound file.
            if (EnablePlayAudioCheckbox.Checked)
            {
                AddString("play the sound file: ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                AddString(_statement.ActivationAudioFile, richTextBox, Color.WhiteSmoke, FontStyle.Underline);

                if (EnableLogCheckBox.Checked)
                    AddString(" and ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
            }

            // Writes the log message in quotes, followed by its priority and type.
            if (EnableLogCheckBox.Checked)
            {
                AddString("log \"" + _statement.ActivationLogMessage, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                AddString("\" as a ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                AddString(_statement.ActivationLogPriority, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                AddString(" priority ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                AddString(_statement.ActivationLogType, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                AddString(" message.", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Generates the deactivation action summary.
        /// </summary>
        /// <param name="richTextBox">RichTextbox to append activation summary to.</param>
        private void GenerateDeactivationSummary(RichTextBox richTextBox)
        {
            // Only automatic reset has actions for when the condition stops being met.
            if (AutoResetRadio.Checked)
            {
                // Starts on a new line with "Otherwise".
                AddString("\nOtherwise", richTextBox, Color.WhiteSmoke, FontStyle.Italic);

                if (EnableDeactActionCheckbox.Checked)
                {
                    AddString("execute ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    AddString(_statement.DeactivationEvent + " " + _statement.DeactivationAction, richTextBox, Color.WhiteSmoke, FontStyle.Underline);

                    if (_statement.DeactivationQualifier.Length != 0)
                    {
                        AddString("for", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                        AddString(_statement.DeactivationQualifier, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                    }
                    if (DisablePlayAudioCheckbox.Checked)
                    {
                        AddString(" and ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    }
                }
                // Names the activation sound file, since Stop Audio stops that same sound.
                if (DisablePlayAudioCheckbox.Checked)
                {
                    AddString("stop playing the sound file ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    // Uses ActivationAudioFile here, not a separate reset file.
                    AddString(_statement.ActivationAudioFile, richTextBox, Color.WhiteSmoke, FontStyle.Underline);

                    if (MomentaryPresetCheckbox.Checked || EnableDeactLogCheckBox.Checked)
                    {
                        AddString(" and ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    }
                }
                // Restore-previous appears as its own clause.
                if (MomentaryPresetCheckbox.Checked)
                {
                    AddString("restore previous values", richTextBox, Color.WhiteSmoke, FontStyle.Underline);

                    if (EnableDeactLogCheckBox.Checked)
                    {
                        AddString(" and ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    }
                }
                // The reset log clause has the same shape as the activation one.
                if (EnableDeactLogCheckBox.Checked)
                {
                    AddString("log \"" + _statement.DeactivationLogMessage, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                    AddString("\" as a ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    AddString(_statement.DeactivationLogPriority, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                    AddString(" priority ", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                    AddString(_statement.DeactivationLogType, richTextBox, Color.WhiteSmoke, FontStyle.Underline);
                    AddString(" message.", richTextBox, Color.WhiteSmoke, FontStyle.Regular);
                }
            }
        }

        /// <summary>
        /// Converts enums to a string.
        /// </summary>
        /// <param name="enumeration">Enumeration to be converted.</param>
        /// <returns>Converted string value of enumeration.</returns>
        private string ConvertConditional(LogicStatement.PresetCondition enumeration)
        {
            // A value with no case returns the empty string, leaving only the threshold after
            // "is".
            string temp = String.Empty;
            switch (enumeration)
            {
                case LogicStatement.PresetCondition.EQUAL_TO:
                    temp = "Equal to";
                    break;
                case LogicStatement.PresetCondition.GREATER_THAN:
                    temp = "Greater Than";
                    break;
                case LogicStatement.PresetCondition.GREATER_THAN_OR_EQUAL_TO:
                    temp = "Greater Than or Equal to";
                    break;
                case LogicStatement.PresetCondition.LESS_THAN:
                    temp = "Less Than";
                    break;
                case LogicStatement.PresetCondition.LESS_THAN_OR_EQUAL_TO:
                    temp = "Less Thank or Equal to";
                    break;
                case LogicStatement.PresetCondition.NOT_EQUAL_TO:
                    temp = "Not Equal to";
                    break;
            }
            // Returns the text chosen above.
            return temp;
        }

        private void wizardPage3_ShowFromNext(object sender, EventArgs e)
        {
            // Runs the action-page checks when this page is shown from the previous one.
            this.ActionPageValidation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the wizard page 4 CloseFromNext Event.
        /// </summary>
        /// <param name="sender">The event object.</param>
        /// <param name="e">PageEventArgs that contains the event data.</param>
        private void wizardPage4_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            // DialogResult is set before Close so the caller's ShowDialog returns OK.
            DialogResult = DialogResult.OK;
            // The plain text of the summary becomes the statement's Text.
            _statement.Text = SummaryActivationRichTextBox.Text;
            // Ready marks the statement as complete.
            _statement.Ready = true;
            Close();
        }

        /// <summary>
        /// Handles the wizard page 4 ShowFromNext Event.
        /// </summary>
        /// <param name="sender">The event object.</param>
        /// <param name="e">EventArgs that contains the event data.</param>
        private void wizardPage4_ShowFromNext(object sender, EventArgs e)
        {
            // Copies the name when the summary page opens, so later name edits on the first page
            // are picked up.
            _statement.Name = TriggerName;
        }

        /// <summary>
        /// Handles the triggerNameTextBox TextChanged Event.
        /// </summary>
        /// <param name="sender">The event object.</param>
        /// <param name="e">EventArgs that contains the event data.</param>
        private void triggerNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Next requires a non-empty name and at least one parameter.
            if (triggerNameTextBox.Text.Length > 0 && _stateVariableItems != null && _stateVariableItems.Length > 0)
                _enableWizardButton(this, true);
            else
                _enableWizardButton(this, false);
        }

        private void ActionPageValidation(object sender, EventArgs e)
        {
            // validation only occurs on the last wizard page
            if (!object.ReferenceEquals(this.wizardLogicRun.Page, this.wizardPageActionSelection))
                return;

            // Counts failing sections; Next is offered only when the count is zero.
            int temp = 0;
            // Each activation and log section is checked only when its box is ticked.
            if (EnableActActionCheckBox.Checked)
            {
                if (!AreActivePresetValuesValid())
                    temp += 1;
            }

            if (EnablePlayAudioCheckbox.Checked)
            {
                if (!AreAudioValuesValid())
                    temp += 1;
            }

            if (EnableLogCheckBox.Checked)
            {
                if (!AreLogValuesValid())
                    temp += 1;
            }

            if (EnableDeactLogCheckBox.Checked)
            {
                if (!AreDeactLogValuesValid())
                    temp += 1;
            }

            // Under automatic reset, a reset preset must be complete, and at least one of preset,
            // Stop Audio, restore-previous or log must be chosen.
            if (AutoResetRadio.Checked)
            {
                if (EnableDeactActionCheckbox.Checked)
                {
                    if (!AreDeactivePresetValuesValid())
                        temp += 1;
                }

                // For example, automatic reset with nothing chosen adds 1 and keeps Next off.
                if (!EnableDeactActionCheckbox.Checked && !DisablePlayAudioCheckbox.Checked && !MomentaryPresetCheckbox.Checked && !EnableDeactLogCheckBox.Checked)
                {
                    temp += 1;
                }
            }

            // At least one activation outcome is always required; for example, manual reset with
            // only Play Audio and a chosen file gives a count of 0 and turns Next on.
            if (!EnableActActionCheckBox.Checked && !EnablePlayAudioCheckbox.Checked && !EnableLogCheckBox.Checked)
            {
                temp += 1;
            }

            // Raised on every pass, so Next always reflects the latest settings.
            if (temp == 0)
                _enableWizardButton(this, true);
            else
                _enableWizardButton(this, false);

            // Only ever re-enables restore-previous, when the device supports it, an activation
            // preset exists, no reset preset is chosen and automatic reset is selected; it never
            // disables it here.
            if (_supportsMomentaryPreset)
            {
                if (EnableActActionCheckBox.Checked)
                {
                    if (!EnableDeactActionCheckbox.Checked && AutoResetRadio.Checked)
                    {
                        this.MomentaryPresetCheckbox.Enabled = true;
                    }
                }
            }
        }

        // chech the validity of the rule name.
        private void triggerNameTextBox_Leave(object sender, EventArgs e)
        {
            // Trimmed for the character test; the duplicate test below uses the untrimmed text.
            var name = triggerNameTextBox.Text.Trim();
            
            {
                bool valid = true;
                // Letters, digits and whitespace are allowed; for example "Rule-1" fails on '-',
                // and an empty or all-space name fails outright.
                if (name.Length != 0)
                {
                    foreach (char c in name)
                    {
                        // Stops at the first disallowed character.
                        if ((!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)))
                        {
                            valid = false;
                            break;
                        }
                    }
                }
                else
                {
                    valid = false;
                }

                string errorMessage = "You must select a rule name that contains only Alpha or Numeric characters. Your rule will be automatically renamed";

                // If the caller's list includes the rule being edited, keeping that rule's own
                // name counts as a duplicate.
                foreach (LogicStatement ls in _allStatements)
                {
                    // The duplicate message replaces the character message when both apply.
                    if (triggerNameTextBox.Text == ls.Name)
                    {
                        errorMessage = "Your new rule has the same name as an existing rule.  It will be automatically named";
                        valid = false;
                        break;
                    }
                }
                // An invalid name is replaced with the next free default before the error is
                // shown; ErrorMessage also clears Ready.
                if (!valid)
                {
                    string backupName = "New Rule";
                    // Starts from "New Rule" and numbers it until it clashes with no existing
                    // name.
                    this.ValidateRuleName(ref backupName);
                    this.triggerNameTextBox.Text = backupName;
                    this.ErrorMessage(errorMessage);
                }
            }
        }

        // assigning a default rule name
        private string SetTriggerNameTextBox()
        {
            // The name box already holds this default from the designer.
            string defaultRuleName = "New Rule";

            // Only when "New Rule" is taken is the box renamed.
            foreach (LogicStatement ls in _allStatements)
            {
                if (defaultRuleName == ls.Name)
                {
                    // Numbering starts at 1; ValidateRuleName raises it further if needed.
                    string backupName = "New Rule1";
                    this.ValidateRuleName(ref backupName);
                    this.triggerNameTextBox.Text = backupName;
                    return backupName;
                }
            }

            // Returned when the default is free; the box is then left untouched.
            return defaultRuleName;
        }

        // validating the rule name
        private void ValidateRuleName(ref string name)
        {
            // Recursive: after each change the whole list is scanned again, and the result is
            // final once a full pass finds no clash.
            foreach (LogicStatement ls in _allStatements)
            {
                // A clash on the bare default gets "1" appended, giving "New Rule1".
                if (name == ls.Name && name == "New Rule")
                {
                    name = name + "1";
                    this.ValidateRuleName(ref name);
                    break;
                }
                else if (name == ls.Name)
                {
                    // Other clashes have their last character replaced by that digit plus one, and
                    // a non-digit counts as 0.
                    int i = name.Length;
                    int temp = 0;
                    // With "New Rule1" and "New Rule2" taken, "New Rule1" becomes "New Rule2" and
                    // then "New Rule3". "New Rule9" becomes "New Rule10", but a clash on "New
                    // Rule10" gives "New Rule11", since only the final '0' is replaced.
                    int.TryParse(name[i - 1].ToString(), out temp);
                    name = name.Remove(i - 1);
                    // ++temp raises the parsed digit before it is appended.
                    name += (++temp).ToString();
                    this.ValidateRuleName(ref name);
                    break;
                }
            }
        }

        // checking to make sure there is at least one parameter selected prior to completing the wizard page
        private bool AreItemsValid(StateVariableItem[] items)
        {           
            // The emptiness test reads _stateVariableItems and the name box, while the loop below
            // walks items; every caller in this class passes _stateVariableItems, so both are the
            // same array.
            if(_stateVariableItems == null || _stateVariableItems.Length == 0 || triggerNameTextBox.Text.Length == 0)
            {
                new Dialog<Answer>(DialogType.WARNING, "Rules Wizard",
                    "In order to create a rule, you must assign a parameter. Please make a parameter assignment and then try again.", 
                    Answer.OK);
                return false;
            }

            // Each item must still be attached to a device.
            foreach (StateVariableItem item in items)
            {
                // One detached item is enough to fail, and a warning names the removed device as
                // the cause.
                if (!item.isAttached)
                {
                    StringBuilder message = new StringBuilder("A device has been removed from the venue causing the selected rule to become invalid.\nTo restore this rule, please");
                    message.Append(" select a new parameter.");
                    new Dialog<Answer>(DialogType.WARNING, "Rules Wizard", message.ToString(), Answer.OK);
                    return false;
                }
            }
            return true;
        }

        private void parameterListView_Load(object sender, EventArgs e)
        {

        }
    }
}
