using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Foundation.Interfaces;
using PMShell;

namespace ModeManager
{
    /// <summary>
    /// Keeps the trees of modes and the active mode of each. A change of mode in one tree leaves
    /// the modes below the common ancestor and enters the new mode with its default descendants;
    /// restrictions may refuse it. The handlers of each mode hear of it before (entering, leaving)
    /// and after (entered, left); modes that stay active above the change hear of the sub-mode
    /// change.
    /// </summary>
    public class StateMachine : IStateMachine
    {
        private readonly IModeChangedEventAggregator _events;
        private readonly IStateRestrictionKeeper _restrictions;
        private readonly IEnumToModeTranslator _modes;
        private readonly List<Tree> _trees = new List<Tree>();
        private readonly List<Mode> _all = new List<Mode>();

        public StateMachine(IModeChangedEventAggregator events, IStateRestrictionKeeper restrictions, IEnumToModeTranslator modes)
        {
            _events = events;
            _restrictions = restrictions;
            _modes = modes;
            ActiveModes = new ObservableCollection<Enum>();
        }

        public ObservableCollection<Enum> ActiveModes { get; private set; }

        internal IEnumerable<Tree> Trees { get { return _trees; } }

        internal IEnumerable<Mode> AllModes { get { return _all; } }

        internal Mode Find(Enum label)
        {
            return label == null ? null : _modes.Translate(label) as Mode;
        }

        /// <summary>
        /// The active modes of a tree, from its root down to its lowest active mode.
        /// </summary>
        internal static List<Mode> ActiveLine(Tree tree)
        {
            return ActiveLineFrom(tree.Active);
        }

        /// <summary>
        /// The mode and its ancestors, root first.
        /// </summary>
        internal static List<Mode> Line(IMode mode)
        {
            var line = new List<Mode>();
            for (var m = mode; m != null; m = m.Parent)
                line.Insert(0, (Mode)m);
            return line;
        }

        public void StartNewTree(Enum defaultMode, bool alwaysCreateUndoOnModeChange)
        {
            var root = new Mode(defaultMode, null, null, alwaysCreateUndoOnModeChange);
            var tree = new Tree(root);
            root.MyTree = tree;
            Register(root);
            _trees.Add(tree);
        }

        /// <summary>
        /// Every value of the default mode's enum becomes a child of the parent; the default mode
        /// is the one the parent enters by default.
        /// </summary>
        public void AppendToTree(Enum defaultMode, Enum parent)
        {
            var parentMode = Find(parent);
            if (parentMode == null)
                throw new ArgumentException(string.Format("Mode {0} is not in the state machine.", parent));

            var undo = ((Tree)parentMode.MyTree).Root.UndoShouldBeCreatedWhenIChange;
            foreach (Enum value in Enum.GetValues(defaultMode.GetType()))
            {
                if (Find(value) == null)
                    Register(new Mode(value, parentMode, parentMode.MyTree, undo));
            }

            var defaultChild = Find(defaultMode);
            parentMode.DefaultChild = defaultChild;
            parentMode.OriginalDefault = defaultChild;
        }

        private void Register(Mode mode)
        {
            _all.Add(mode);
            _modes.Register(mode);
        }

        public void ChangeMode(Enum toMode)
        {
            var mode = Find(toMode);
            if (mode == null)
                throw new ArgumentException(string.Format("Mode {0} is not in the state machine.", toMode));

            Apply(new Dictionary<Tree, Mode> { { (Tree)mode.MyTree, mode } }, true);
        }

        public void ManuallyNotifyOfActiveModesChange()
        {
            Apply(new Dictionary<Tree, Mode>(), false);
        }

        /// <summary>
        /// Every tree goes back to its root with its original defaults.
        /// </summary>
        public void RevertToDefault()
        {
            _modes.RevertToDefault();
            Apply(_trees.ToDictionary(t => t, t => t.Root), false);
        }

        private void Apply(Dictionary<Tree, Mode> changes, bool checkRestrictions)
        {
            var before = new HashSet<Enum>(ActiveModes);
            var lines = _trees.ToDictionary(t => t, t => changes.ContainsKey(t) ? ActiveLineFrom(changes[t]) : ActiveLine(t));
            var after = new HashSet<Enum>(lines.Values.SelectMany(l => l).Select(m => m.Label));

            var left = new HashSet<Enum>(before.Where(m => !after.Contains(m)));
            var entered = new HashSet<Enum>(after.Where(m => !before.Contains(m)));

            if (checkRestrictions)
            {
                if (entered.Any(e => !_restrictions.IsTransitionAllowed(e))) return;
                if (left.Any(l => entered.Any(e => !_restrictions.IsTransitionAllowed(l, e)))) return;
                if (left.Any(l => !_restrictions.IsTransitionAllowed(l, null))) return;
            }

            foreach (var mode in left) _events.Publish(new ModeLeavingMessage(mode, entered));
            foreach (var mode in entered) _events.Publish(new ModeEnteringMessage(mode, left));

            foreach (var change in changes) change.Key.Active = change.Value;
            ActiveModes.Clear();
            foreach (var line in lines.Values)
                foreach (var mode in line)
                    ActiveModes.Add(mode.Label);

            foreach (var mode in left) _events.Publish(new ModeLeftMessage(mode, entered));
            foreach (var mode in entered) _events.Publish(new ModeEnteredMessage(mode, left));

            var changed = left.Concat(entered).ToList();
            foreach (var stays in lines.Values.SelectMany(l => l).Where(m => before.Contains(m.Label)))
                if (changed.Any(c => IsModeASubmode(c, stays.Label)))
                    _events.Publish(new SubModeChangedMessage(stays.Label, left, entered));
        }

        /// <summary>
        /// The mode's line with its default descendants below it.
        /// </summary>
        private static List<Mode> ActiveLineFrom(Mode mode)
        {
            var line = Line(mode);
            for (var child = (Mode)mode.DefaultChild; child != null; child = (Mode)child.DefaultChild)
                line.Add(child);
            return line;
        }

        public bool IsInMode(Enum mode)
        {
            return ActiveModes.Contains(mode);
        }

        /// <summary>
        /// The lowest active mode of the tree of <paramref name="modeFromTree"/>, when that mode is
        /// active; else null.
        /// </summary>
        public Enum LowestActiveModeInTree(Enum modeFromTree)
        {
            var mode = Find(modeFromTree);
            if (mode == null) return null;
            var line = ActiveLine((Tree)mode.MyTree);
            return line.Contains(mode) ? line.Last().Label : null;
        }

        public bool IsModeASubmode(Enum submodeCandidate, Enum parentMode)
        {
            var candidate = Find(submodeCandidate);
            var parent = Find(parentMode);
            if (candidate == null || parent == null) return false;
            for (var m = candidate.Parent; m != null; m = m.Parent)
                if (m == parent) return true;
            return false;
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
