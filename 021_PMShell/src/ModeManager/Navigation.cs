/*
 * Supplies the parts around StateMachine. A label-to-mode registry is what StateMachine.Find
 * consults and what reverting defaults walks. A builder forwards tree building. A navigator
 * answers tree-shape questions by walking parent links and the machine's full mode list. A
 * restriction keeper stores fixed and conditional restrictions, answers the transition checks
 * StateMachine makes before a change, and publishes a restriction-changed message whenever a
 * restriction is added, removed or refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;
using PMShell;

namespace ModeManager
{
    /// <summary>
    /// Registry of the state machine's modes by label. Reverting puts back every mode's original
    /// default child.
    /// </summary>
    public class EnumToModeTranslator : IEnumToModeTranslator
    {
        /// <summary>
        /// Labels are the keys, so registering a mode whose label equals an existing one replaces
        /// that mode.
        /// </summary>
        private readonly Dictionary<Enum, IMode> _modes = new Dictionary<Enum, IMode>();

        public void Register(IMode mode)
        {
            _modes[mode.Label] = mode;
        }

        public IMode Translate(Enum label)
        {
            IMode mode;
            return _modes.TryGetValue(label, out mode) ? mode : null;
        }

        public void RevertToDefault()
        {
            // Restores each DefaultChild to the value recorded when the mode's children were
            // appended. Modes that never had children appended get null back.
            foreach (var mode in _modes.Values)
                mode.DefaultChild = mode.OriginalDefault;
        }
    }

    public class StateMachineBuilder : IStateMachineBuilder
    {
        private readonly IStateMachine _stateMachine;

        public StateMachineBuilder(IStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
        }

        public void StartNewTree(Enum defaultMode, bool alwaysCreateUndoOnModeChange)
        {
            _stateMachine.StartNewTree(defaultMode, alwaysCreateUndoOnModeChange);
        }

        public void AppendToTree(Enum defaultMode, Enum parent)
        {
            _stateMachine.AppendToTree(defaultMode, parent);
        }
    }

    /// <summary>
    /// Answers questions about the shape of the state machine's trees.
    /// </summary>
    public class StateMachineNavigator : IStateMachineNavigator
    {
        private readonly StateMachine _stateMachine;

        public StateMachineNavigator(IStateMachine stateMachine)
        {
            // Casts to the concrete StateMachine to reach its internal Find and AllModes; any
            // other IStateMachine throws InvalidCastException here.
            _stateMachine = (StateMachine)stateMachine;
        }

        public IMode GetActiveModeInSameTree(Enum modeLabel)
        {
            var tree = GetTreeOfMode(modeLabel) as Tree;
            // ActiveLine follows default children below the tree's Active mode, so its last entry
            // is the lowest active mode.
            return tree == null ? null : StateMachine.ActiveLine(tree).Last();
        }

        public ITree GetTreeOfMode(Enum modeLabel)
        {
            var mode = _stateMachine.Find(modeLabel);
            return mode == null ? null : mode.MyTree;
        }

        public bool IsModeOrphaned(Enum modeLabel)
        {
            return _stateMachine.Find(modeLabel) == null;
        }

        public HashSet<Enum> GetEnumParentSet(IMode mode)
        {
            return new HashSet<Enum>(GetParentSet(mode).Select(m => m.Label));
        }

        public HashSet<IMode> GetParentSet(IMode mode)
        {
            var parents = new HashSet<IMode>();
            // Starts at the parent, so the mode itself is excluded; a root yields an empty set.
            for (var m = mode.Parent; m != null; m = m.Parent)
                parents.Add(m);
            return parents;
        }

        /// <summary>
        /// The labels from the tree's root down to the given mode.
        /// </summary>
        public List<Enum> GetActivationLine(Enum label)
        {
            var mode = _stateMachine.Find(label);
            return mode == null ? new List<Enum>() : StateMachine.Line(mode).Select(m => m.Label).ToList();
        }

        /// <summary>
        /// The deepest of the given modes.
        /// </summary>
        public Enum FindMostSpecific(IEnumerable<Enum> modes)
        {
            // Depth is the length of the root-to-mode line, and unknown labels score 0.
            // OrderByDescending is stable, so ties keep the earlier mode. Example: with root R,
            // child A and grandchild B, B's line has 3 entries and beats A's 2.
            return modes.OrderByDescending(m => GetActivationLine(m).Count).FirstOrDefault();
        }

        public HashSet<Enum> GetChildrenSet(Enum modeLabel, bool includeSelf)
        {
            var mode = _stateMachine.Find(modeLabel);
            // Finds descendants at any depth by scanning all modes for those whose ancestor set
            // contains this one. An unknown label finds null, which no ancestor set contains, so
            // only includeSelf can add anything.
            var set = new HashSet<Enum>(AllModes().Where(m => GetParentSet(m).Contains(mode)).Select(m => m.Label));
            if (includeSelf) set.Add(modeLabel);
            return set;
        }

        public HashSet<Enum> GetDirectChildrenSet(Enum modeLabel, bool includeSelf)
        {
            var mode = _stateMachine.Find(modeLabel);
            // The mode != null check stops an unknown label from matching every root, since a
            // root's Parent is also null.
            var set = new HashSet<Enum>(AllModes().Where(m => m.Parent == mode && mode != null).Select(m => m.Label));
            if (includeSelf) set.Add(modeLabel);
            return set;
        }

        public HashSet<Enum> GetAllModesInTree(ITree tree)
        {
            return new HashSet<Enum>(AllModes().Where(m => m.MyTree == tree).Select(m => m.Label));
        }

        private IEnumerable<IMode> AllModes()
        {
            return _stateMachine.AllModes;
        }
    }

    /// <summary>
    /// A transition that is never allowed.
    /// </summary>
    public class BasicRestriction : IRestriction
    {
        public BasicRestriction(Enum from, Enum to)
        {
            RestrictionID = Guid.NewGuid();
            FromMode = from;
            ToMode = to;
        }

        public Guid RestrictionID { get; private set; }
        public Enum FromMode { get; private set; }
        public Enum ToMode { get; private set; }
        public virtual bool IsTransitionAllowed { get { return false; } }
    }

    /// <summary>
    /// A transition allowed while its condition holds.
    /// </summary>
    public class AdvancedRestriction : BasicRestriction
    {
        private readonly RestrictionCondition _condition;

        public AdvancedRestriction(Enum from, RestrictionCondition condition, Enum to)
            : base(from, to)
        {
            _condition = condition;
        }

        /// <summary>
        /// The condition is evaluated on every read, so the answer can change while the restriction
        /// object stays the same; RefreshRestrictionOrphans re-announces every restriction.
        /// </summary>
        public override bool IsTransitionAllowed { get { return _condition(); } }
    }

    /// <summary>
    /// Holds the restrictions on mode changes. A restriction without a from-mode applies from any
    /// mode; one without a to-mode applies to leaving its from-mode for any mode.
    /// </summary>
    public class RestrictionKeeper : IStateRestrictionKeeper
    {
        private readonly IRestrictionChangedEventAggregator _events;
        private readonly List<IRestriction> _restrictions = new List<IRestriction>();

        public RestrictionKeeper(IRestrictionChangedEventAggregator events)
        {
            _events = events;
        }

        public IRestriction AddRestriction(Enum from, Enum to)
        {
            return Add(new BasicRestriction(from, to));
        }

        public IRestriction AddRestriction(Enum from, RestrictionCondition condition, Enum to)
        {
            return Add(new AdvancedRestriction(from, condition, to));
        }

        public IRestriction AddRestriction(RestrictionCondition condition, Enum to)
        {
            return Add(new AdvancedRestriction(null, condition, to));
        }

        public IRestriction AddRestriction(Enum from, RestrictionCondition condition)
        {
            return Add(new AdvancedRestriction(from, condition, null));
        }

        private IRestriction Add(IRestriction restriction)
        {
            _restrictions.Add(restriction);
            NotifyRestrictionChanged(restriction);
            return restriction;
        }

        public void RemoveRestriction(IRestriction restriction)
        {
            if (_restrictions.Remove(restriction))
                NotifyRestrictionChanged(restriction);
        }

        public void NotifyRestrictionChanged(IRestriction restriction)
        {
            // The message names the to-mode when there is one, else the from-mode. CanEnter is
            // true for restrictions without a to-mode. Otherwise it reflects only the
            // from-anywhere restrictions on that to-mode.
            var affected = restriction.ToMode ?? restriction.FromMode;
            _events.Publish(new RestrictionChangedMessage(affected, restriction.ToMode == null || IsTransitionAllowed(restriction.ToMode)));
        }

        public bool IsTransitionAllowed(Enum fromMode, Enum toMode)
        {
            // Every matching restriction must allow the transition, and no match means allowed,
            // because All is true on an empty sequence. A null slot in a restriction matches any
            // mode. A null toMode argument matches only restrictions whose to-mode is null.
            // Example: a restriction (A, condition) whose condition is false blocks
            // IsTransitionAllowed(A, X) for every X, including X null.
            return _restrictions.Where(r => (r.FromMode == null || r.FromMode.Equals(fromMode)) && (r.ToMode == null || r.ToMode.Equals(toMode)))
                                .All(r => r.IsTransitionAllowed);
        }

        public bool IsTransitionAllowed(Enum toMode)
        {
            // Only restrictions with no from-mode count here; one tied to a specific from-mode
            // does not block entry in this check.
            return _restrictions.Where(r => r.FromMode == null && r.ToMode != null && r.ToMode.Equals(toMode))
                                .All(r => r.IsTransitionAllowed);
        }

        /// <summary>
        /// Conditions may have changed without notice: every restriction is announced again.
        /// </summary>
        public void RefreshRestrictionOrphans()
        {
            foreach (var restriction in _restrictions.ToList())
                NotifyRestrictionChanged(restriction);
        }

        public void Subscribe(object handler, Enum mode)
        {
            _events.Subscribe(handler, mode);
        }

        public void Unsubscribe(object handler, Enum mode)
        {
            _events.Unsubscribe(handler, mode);
        }
    }
}
