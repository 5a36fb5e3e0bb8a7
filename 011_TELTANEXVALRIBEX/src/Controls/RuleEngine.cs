/*
 * Holds a set of logic statements that compare state-variable unit values with a threshold and,
 * when a statement becomes true or falls back, recall panel, device or venue presets, play or stop
 * a sound and write a log entry. SetRuleStatements installs the list and attaches a control to
 * each enabled statement. Evaluate then tests every statement, and the per-statement Evaluate
 * sends firing and clearing through EvaluateLogicStatement and SetMomentaryPreset. Node add and
 * remove events from NodeCollectionManager switch each statement's Ready flag, which Evaluate
 * requires. _activeCounter is shared by these paths, and Dispose drops the event subscriptions
 * made in the constructor.
 */
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Foundation;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using EventLog;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A class that wraps the methods and properties needed to create a Logic Rule to be queued in the Logic Event Manager
    /// </summary>
    public class RuleEngine : IRuleEngine, IDisposable, IHaveDefaultState, IDependency
    {
        #region Members

        /// <summary>
        /// Supplies the comparison methods that the six Operator delegates below wrap.
        /// </summary>
        private Comparisions _comparisons = new Comparisions();
        /// <summary>
        /// The Operator delegates are static, so all instances share them and every constructor
        /// call rebuilds them from that instance's Comparisions object; Evaluate picks one per
        /// statement by its Condition.
        /// </summary>
        private static Operator _greaterThan;
        private static Operator _lessThan;
        private static Operator _greaterThanOrEqualTo;
        private static Operator _lessThanOrEqualTo;
        private static Operator _equalTo;
        private static Operator _notEqualTo;
        /// <summary>
        /// Incremented when a statement fires and decremented when a repeating statement clears or
        /// ResetEvent rearms a fired one; both Evaluate overloads report whether it is above zero.
        /// </summary>
        private int _activeCounter;
        /// <summary>
        /// SetRuleStatements rebuilds this list in place under lock(this), while Clear swaps in a
        /// new list.
        /// </summary>
        private List<LogicStatement> _ruleStatements;
        private SoundLibrarian _SLI = SoundLibrarian.Instance;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public RuleEngine()
        {
            _ruleStatements = new List<LogicStatement>();

            // Build all comparisions
            _greaterThan = new Operator(_comparisons.GreaterThan);
            _lessThan = new Operator(_comparisons.LessThan);
            _greaterThanOrEqualTo = new Operator(_comparisons.GreaterThanOrEqualTo);
            _lessThanOrEqualTo = new Operator(_comparisons.LessThanOrEqualTo);
            _equalTo = new Operator(_comparisons.EqualTo);
            _notEqualTo = new Operator(_comparisons.NotEqualTo);
            this.Shutdown = false;
            // The engine stays subscribed to the singleton's node events until Dispose runs, so an
            // engine that is never disposed keeps receiving them and stays reachable through the
            // singleton.
            NodeCollectionManager.Instance.NodeAdded += NCM_NodeAdded;
            NodeCollectionManager.Instance.NodeRemoved += NCM_NodeRemoved;
        }

        #endregion
        /// <summary>
        ///  Dispose all the logicalStatements in _ruleStatements list
        /// </summary>
        public void Dispose()
        {
            // Undoes the subscriptions made in the constructor, then detaches and drops each
            // statement's attached control, as SetRuleStatements does before it replaces the list.
            NodeCollectionManager.Instance.NodeAdded -= NCM_NodeAdded;
            NodeCollectionManager.Instance.NodeRemoved -= NCM_NodeRemoved;
            foreach (LogicStatement lg in _ruleStatements)
            {
                if (lg.BogusControl != null)
                {
                    lg.BogusControl.Detach();
                    lg.BogusControl = null;
                }
            }
        }
        #region Public

        /// <summary>
        /// Returns true if the Rule Engine instance has statements
        /// </summary>
        public bool HasRuleStatements
        {
            get
            {
                if (_ruleStatements != null && _ruleStatements.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns a collection of logic statements that are currently active
        /// </summary>
        public List<LogicStatement> RuleStatements
        {
            get
            {
                List<LogicStatement> output = null;

                // The copy is taken under the same lock that SetRuleStatements and Evaluate() use,
                // so callers iterate a snapshot, and adding to or removing from the returned list
                // does not change the engine.
                lock (this)
                {
                    output = new List<LogicStatement>(_ruleStatements);
                }

                return output;
            }
        }

        /// <summary>
        /// Set the rule statements of the Rule Engine instance instance
        /// </summary>
        public void SetRuleStatements(List<LogicStatement> logicStatements)
        {
            // A null argument is treated as an empty list, which leaves the engine with no
            // statements once the old ones are detached.
            if (logicStatements == null) logicStatements = new List<LogicStatement>();
            lock (this)
            {
                // Controls attached by an earlier call are detached before the list is cleared; a
                // statement that is also in the new list gets a fresh control further down.
                foreach (LogicStatement lg in _ruleStatements)
                {
                    if (lg.BogusControl != null)
                    {
                        lg.BogusControl.Detach();
                        lg.BogusControl = null;
                    }
                }
                if (_ruleStatements != null)
                    _ruleStatements.Clear();
                else
                    _ruleStatements = new List<LogicStatement>();

                // Duplicates are dropped by List.Contains, which uses the statement's Equals; for
                // example, passing [A, B, A] stores [A, B].
                foreach (LogicStatement ruleStatement in logicStatements)
                    if (!_ruleStatements.Contains(ruleStatement))
                        _ruleStatements.Add(ruleStatement);
                // Only enabled statements get a control, and each control receives an array copy
                // of its statement's state-variable items.
                foreach (LogicStatement ruleStatement in _ruleStatements)
                {
                    if (ruleStatement.IsEnabled)
                    {
                        ruleStatement.BogusControl = new TeltaNexSVControl();
                        ruleStatement.BogusControl.StateVariableItems = ruleStatement.StateVariableItems.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// When true, the node add and remove handlers return without touching any statement's
        /// Ready flag; Clear sets it back to false.
        /// </summary>
        public bool Shutdown { get; set; }

        /// <summary>
        /// Clear all rule statements of the Rule Engine instance instance
        /// </summary>
        public void Clear()
        {
            // Statements are disabled before the list is replaced, so any reference still held to
            // them fails the IsEnabled check in Evaluate; the counter is zeroed because no
            // statement remains.
            foreach (LogicStatement ruleStatement in _ruleStatements)
                ruleStatement.IsEnabled = false;
            _ruleStatements = new List<LogicStatement>();
            _activeCounter = 0;
            this.Shutdown = false;
        }

		/// <summary>
        /// Reset all events of the Rule Engine instance instance so they can repeat
        /// </summary>
		public void ResetEvents()
		{
			lock (this)
			{
				// Rearms every statement: Fired false and Active true return each one to its state
				// before its first activation, and the count is zeroed to match.
				foreach (LogicStatement ruleStatement in _ruleStatements)
				{
					ruleStatement.Fired = false;
                    ruleStatement.Active = true;
				}
                _activeCounter = 0;
			}
		}

        /// <summary>
        /// Reset a single statements of the Rule Engine instance instance so they can repeat
        /// </summary>
        public void ResetEvent(LogicStatement statement)
        {
            lock (statement)
            {
			    // A statement that has fired and not cleared is removed from the engine-wide count.
			    if (statement.Fired && !statement.Active)
			        _activeCounter--;
				// With Fired false, the next true evaluation fires again, even for a single-shot
				// statement, which never clears on its own in Evaluate.
				statement.Fired = false;
                statement.Active = true;
            }
        }

        /// <summary>
        /// Evaluate the condition of a logic statement
        /// Each state variable must satisfy the condition to fire an event
        /// </summary>
        /// <param name="statement"></param>
        public bool Evaluate(LogicStatement statement)
        {
            // Counts the state-variable items whose unit value passes the comparison with
            // Threshold; null items and items without an SV never count.
            int valid = 0;
            bool result = false;

            // A statement with no items, one that is not Ready (a referenced node was removed) or
            // one that is disabled is skipped, and the method only reports the current counter.
            if (statement.StateVariableItems != null && statement.StateVariableItems.Count > 0 && statement.Ready && statement.IsEnabled)
            {
                foreach (StateVariableItem itemSV in statement.StateVariableItems)
                {
                    if (itemSV != null && itemSV.SV != null)
                    {
                        double value = Convert.ToDouble(itemSV.SV.UnitValue);
                        Operator oppCheck = null;
                        if (statement.Condition == LogicStatement.PresetCondition.GREATER_THAN_OR_EQUAL_TO)
                            oppCheck = _greaterThanOrEqualTo;
                        else if (statement.Condition == LogicStatement.PresetCondition.LESS_THAN_OR_EQUAL_TO)
                            oppCheck = _lessThanOrEqualTo;
                        else if (statement.Condition == LogicStatement.PresetCondition.EQUAL_TO)
                            oppCheck = _equalTo;
                        else if (statement.Condition == LogicStatement.PresetCondition.NOT_EQUAL_TO)
                            oppCheck = _notEqualTo;
                        else if(statement.Condition == LogicStatement.PresetCondition.GREATER_THAN)
                            oppCheck = _greaterThan;
                        else if (statement.Condition == LogicStatement.PresetCondition.LESS_THAN)
                            oppCheck = _lessThan;
                        if (Compare(value, statement.Threshold, oppCheck))
                        {
                            valid++;
                        }
                    }
                }
                // Because valid never exceeds the item count, this holds only when every item
                // passed: with 3 items, 2 passing gives 2 % 3 = 2 (false), while 3 passing gives 3
                // % 3 = 0 (true).
                if (valid > 0 && (valid % statement.StateVariableItems.Count) == 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                // Rising edge: a statement fires once per transition, because Fired stays true
                // until the condition drops (repeating statements only) or a reset rearms it.
                if (result && !statement.Fired) // ' Became true
                {
                    statement.Active = false;
                    statement.Fired = true;

					// With a momentary preset, Store snapshots the affected nodes before the
					// activation preset is recalled, so the clearing path can restore them later.
					LogicStatement.MomentaryStates momentaryState = LogicStatement.MomentaryStates.None;
					if (statement.MomentaryPresetEnabled)
					{
						momentaryState = LogicStatement.MomentaryStates.Store;
					}
                    EvaluateLogicStatement(statement.ActivationEvent, statement.ActivationQualifier, statement.ActivationAction, statement.ActivationPlayAudio, momentaryState, statement.IsSingleShot, statement.SoundItem, statement.ActivationLogPriority, statement.ActivationLogType, statement.ActivationLogMessage);
					_activeCounter++;
                }
                else if (!result && !statement.IsSingleShot && !statement.Active)
                {
                    statement.Active = true;
                    statement.Fired = false;
					LogicStatement.MomentaryStates momentaryState = LogicStatement.MomentaryStates.None;
					string qualifier = statement.DeactivationQualifier;
					string action = statement.DeactivationAction;
					string actionEvent = statement.DeactivationEvent;
					// Momentary mode ignores the deactivation settings and reuses the activation
					// event, qualifier and action, so Recall restores the same nodes that Store
					// captured.
					if (statement.MomentaryPresetEnabled)
					{
						qualifier = statement.ActivationQualifier;
						momentaryState = LogicStatement.MomentaryStates.Recall;
						action = statement.ActivationAction;
						actionEvent = statement.ActivationEvent;
					}
                    EvaluateLogicStatement(actionEvent, qualifier, action, !statement.DeactivationPlayAudio, momentaryState, statement.IsSingleShot, statement.SoundItem, statement.DeactivationLogPriority, statement.DeactivationLogType, statement.DeactivationLogMessage);
					_activeCounter--;
                }
            }

            // Reports whether any statement in the engine is fired, not this statement's own
            // result.
            return _activeCounter > 0;
        }

        /// <summary>
        /// Evaluate the rule statements of the object instance
        /// </summary>
        public bool Evaluate()
        {
            // Holding lock(this) keeps SetRuleStatements from replacing statements during a pass;
            // statements are evaluated in list order.
            lock (this)
            {
                foreach (LogicStatement ruleStatement in _ruleStatements)
                    Evaluate(ruleStatement);
            }
            return _activeCounter > 0;
        }
        #endregion

		#region Private

		private bool Compare(double value1, double value2, Operator opp)
		{
			return opp(value1, value2);
		}

        private void EvaluateLogicStatement(string actionEvent, string qualifier, string action, bool playAudio, LogicStatement.MomentaryStates momentaryState, bool isSingleShot, SoundItem soundItem, string newLogPriority, string newLogType, string newLogMessage)
        {
            // Store runs before the preset recall below, so the snapshot holds the node state from
            // before the rule acted.
            if (momentaryState == LogicStatement.MomentaryStates.Store)
            {
                SetMomentaryPreset(actionEvent, qualifier, action, MomentaryMode.Store);
            }
            // Under Recall, the preset handling is skipped and the else branch restores the stored
            // snapshot instead.
            if (!string.IsNullOrEmpty(actionEvent) && momentaryState != LogicStatement.MomentaryStates.Recall)
            {
                //Handle Panel Presets
                if (IsEqualToEnum(actionEvent, ActionEvents.PanelPreset))
                {
                    // The preset number is the first space-separated token of action; for example,
                    // "3 Stage" gives 3, and a non-numeric token recalls nothing.
                    string actionPrefix = action.Split(' ')[0];
                    int presetIndex;
                    if (int.TryParse(actionPrefix, out presetIndex))
                    {
                        // The qualifier names a panel, which is looked up first among custom
                        // panels and then among room panels; if neither finds it, a log entry is
                        // written and the method returns before the audio and logging steps below.
                        FormId id = Presets.CustomPanels.PanelIdFromName(qualifier);
                        if (id == null) id = Presets.RoomPanels.PanelIdFromName(qualifier);
                        if (id == null)
                        {
                            var num=SystemFunction.ParseUShortFromString(qualifier);
                            TeltaNexLog.Log(num, logType.Application_Event, logCategory.User_Action_Required, logPriority.Low, DateTime.Now, "Invalid form ID", "Unable to locate the form:" + qualifier);
                            return;
                        }
                        Presets.PanelPreset.RecallPanelPresetByName(id, presetIndex);
                    }
                }

                //Handle Device Presets
                if (IsEqualToEnum(actionEvent, ActionEvents.DevicePreset))
                {
                    // Device presets read the node address from qualifier and the preset index
                    // from action, both parsed as ushort.
                    ushort addr = SystemFunction.ParseUShortFromString(qualifier);
                    ushort presetIndex = SystemFunction.ParseUShortFromString(action);
                    Presets.DevicePreset.RecallNodePreset(addr, presetIndex);
                }

                //Handle Venue Presets
                if (IsEqualToEnum(actionEvent, ActionEvents.VenuePreset))
                {
                    ushort presetIndex = SystemFunction.ParseUShortFromString(action);
                    Presets.VenuePresetRecall.RecallVenuePreset(presetIndex);
                }
            }
            else if( momentaryState != LogicStatement.MomentaryStates.None )
            {
                SetMomentaryPreset(actionEvent, qualifier, action, MomentaryMode.Recall);
            }

            //Handle Audio playback
            if (soundItem != null && playAudio != false)
            {
                if (isSingleShot)
                    soundItem.Play();
                else
                {
                    soundItem.Stop();
                    soundItem.Play(true);
                }
            }
            else if (!playAudio && soundItem != null)
                soundItem.Stop();

            //Handle System Logging
            if (newLogPriority != null && newLogPriority.Length > 0
                && newLogType != null && newLogType.Length > 0
                && newLogMessage != null && newLogMessage.Length > 0)
            {
                logPriority logPrio = (logPriority)Enum.Parse(typeof(logPriority), newLogPriority);
                logType logTypeEnum = (logType)Enum.Parse(typeof(logType), newLogType);
                ushort logAddress = ApplicationState.IsServer ? ((INetworkPreferences)(TeltaNexApplication.Preferences)).AppIQNetAddrInfo : (ushort)0;
                TeltaNexLog.Log(logAddress, logTypeEnum, logCategory.User_Action_Required, logPrio, DateTime.Now, TeltaNexStrings.APP_NAME + " Event", newLogMessage);
            }

        }


		
		/// <summary>
		/// Applies Store or Recall of momentary presets to the nodes an action touches: the node
		/// list of the panel's preset, every root node for a venue preset, or the single node at
		/// the qualifier address for a device preset. Busy nodes are logged and skipped in the
		/// venue and device cases.
		/// </summary>
		private static void SetMomentaryPreset(string actionEvent, string qualifier, string action, MomentaryMode mode)
		{
			// Act on panel presets
			if (IsEqualToEnum(actionEvent, ActionEvents.PanelPreset))
			{
				FormId id = Presets.CustomPanels.PanelIdFromName(qualifier);

				if (id == null)
				{
					id = Presets.RoomPanels.PanelIdFromName(qualifier);
				}

				string[] parse = action.Split(' ');
				int presetIndex;
				if (int.TryParse(parse[0], out presetIndex))
				{
					// An unknown panel name or a non-numeric preset token does nothing and writes
					// no log.
					if (id != null)
					{
						// Get a list of node addresses for the this preset
						List<ushort> nodeAddresses = new List<ushort>();
						nodeAddresses = Presets.PanelPreset.GetPanelPresetNodeList(id, presetIndex);

						// Iterate through the node addresses and fire off the setters
						foreach (ushort id2 in nodeAddresses)
						{
							if (mode == MomentaryMode.Recall)
							{
								Presets.MomentaryPreset.Recall(id2);
							}
							else
							{
								Presets.MomentaryPreset.Store(id2);
							}
						}
					}
				}
			}

			//
			// Act on Venue Presets
			//
			else if (IsEqualToEnum(actionEvent, ActionEvents.VenuePreset))
			{
				foreach (Node n in NodeCollectionManager.Instance.RootNodeCollection)
				{
                    if (n == null) continue;
                    if (n.Busy)
                    {
                        TeltaNexLog.Log(n.Address, logType.Problem_Report, logCategory.User_Action_Required, logPriority.Low, DateTime.Now,
                           "Node is busy",
                           "An event was not executed because the node was busy");
                        continue;
                    }
					if (mode == MomentaryMode.Recall)
					{
						Presets.MomentaryPreset.Recall(n.Address);
					}
					else
					{
						Presets.MomentaryPreset.Store(n.Address);
					}
				}
			}

			//
			// Act on Device Presets
			//
			else if (IsEqualToEnum(actionEvent, ActionEvents.DevicePreset))
			{
				ushort nodeAddress = SystemFunction.ParseUShortFromString(qualifier);

                var node = NodeCollectionManager.Instance.GetNodeByAddress(nodeAddress);
                // An address with no matching node is still passed to Store or Recall; only a node
                // that is found and busy is skipped.
                if (node != null && node.Busy)
                {
                    TeltaNexLog.Log(node.Address, logType.Problem_Report, logCategory.User_Action_Required, logPriority.Low, DateTime.Now,
                        "Node is busy",
                        "An event was not executed because the node was busy");
                    return;
                }
				if (mode == MomentaryMode.Recall)
				{
					Presets.MomentaryPreset.Recall(nodeAddress);
				}
				else
				{
					Presets.MomentaryPreset.Store(nodeAddress);
				}
			}
		}


		/// <summary>
		/// Spaces are removed before parsing, so "Panel Preset" matches PanelPreset; a name that
		/// matches no member makes Enum.Parse throw.
		/// </summary>
		private static bool IsEqualToEnum(string actionEvent, ActionEvents eventEnum)
		{
			var val = (ActionEvents)Enum.Parse(typeof(ActionEvents), actionEvent.Replace(" ", ""));
			return val == eventEnum;
		}

        private void NCM_NodeAdded(Node n)
        {
            // Marks a statement Ready as soon as any one of its items references the added node's
            // address; the nodes behind its other items are not checked.
            if (this.Shutdown) return;
            // Check to see if this is needed for one of our rules, enable the rule if so
            foreach (LogicStatement ruleStatement in _ruleStatements)
            {
                foreach (StateVariableItem item in ruleStatement.StateVariableItems)
                {
                    if (item.NodeAddr == n.Address)
                    {
                        ruleStatement.Ready = true;
                        break;
                    }
                }
            }
        }

        private void NCM_NodeRemoved(Node n)
        {
            if (this.Shutdown) return;
            // Check to see if this is needed for one of our rules, disable the rule if so
            bool needsAlert = false;
            foreach (LogicStatement ruleStatement in _ruleStatements)
            {
                foreach (StateVariableItem item in ruleStatement.StateVariableItems)
                {
                    if (item.NodeAddr == n.Address)
                    {
                        ruleStatement.Ready = false;
                        needsAlert = true;
                        break;
                    }
                }
            }
            if (needsAlert)
            {
                new Dialog<Answer>(DialogType.Warning, "Logic Rules", "You have removed a device that is referenced by one or more Logic Rules.\nAny affected rules have been disabled.", new Answer[] { Answer.OK });
            }
        }
        public void RevertToDefault()
        {
            this.Clear();
            this.RuleStatements.Clear();
        }
        #endregion

        /// <summary>
        /// Selects whether SetMomentaryPreset snapshots node state (Store) or restores it (Recall).
        /// </summary>
        private enum MomentaryMode
		{
			Store,
			Recall,
		}
    }
}
