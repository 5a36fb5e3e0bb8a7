using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;
using Foundation.Interfaces.Events.Messages.Base;

namespace ModeManager
{
    /// <summary>
    /// A node of a mode tree: one enum value. The values of an enum appended under a parent are
    /// siblings, of which one is active at a time; the appended value is their default.
    /// </summary>
    public class Mode : IMode
    {
        public Mode(Enum label, IMode parent, ITree tree, bool undoWhenChanged)
        {
            Label = label;
            Parent = parent;
            MyTree = tree;
            UndoShouldBeCreatedWhenIChange = undoWhenChanged;
        }

        public IMode OriginalDefault { get; set; }
        public IMode DefaultChild { get; set; }
        public IMode Parent { get; set; }
        public Enum Label { get; private set; }
        public ITree MyTree { get; set; }

        /// <summary>
        /// True when this mode is its parent's default child (a root is its tree's default).
        /// </summary>
        public bool IsDefault { get { return Parent == null || Parent.DefaultChild == this; } }

        public bool UndoShouldBeCreatedWhenIChange { get; private set; }

        public override string ToString() { return Label.GetType().Name + "." + Label; }
    }

    /// <summary>
    /// One tree of modes and its active mode, the lowest active node.
    /// </summary>
    public class Tree : ITree
    {
        public Tree(Mode root) { Root = root; Active = root; }

        public Mode Root { get; private set; }
        public Mode Active { get; set; }
    }

    public abstract class ModeMessage : IModeChangedMessage
    {
        protected ModeMessage(Enum callingMode) { CallingMode = callingMode; }

        public Enum CallingMode { get; private set; }
    }

    public class ModeEnteringMessage : ModeMessage, IModeEnteringMessage
    {
        public ModeEnteringMessage(Enum mode, HashSet<Enum> leaving) : base(mode) { ModesLeaving = leaving; }
        public HashSet<Enum> ModesLeaving { get; private set; }
    }

    public class ModeLeavingMessage : ModeMessage, IModeLeavingMessage
    {
        public ModeLeavingMessage(Enum mode, HashSet<Enum> entering) : base(mode) { ModesEntering = entering; }
        public HashSet<Enum> ModesEntering { get; private set; }
    }

    public class ModeEnteredMessage : ModeMessage, IModeEnteredMessage
    {
        public ModeEnteredMessage(Enum mode, HashSet<Enum> left) : base(mode) { ModesLeft = left; }
        public HashSet<Enum> ModesLeft { get; private set; }
    }

    public class ModeLeftMessage : ModeMessage, IModeLeftMessage
    {
        public ModeLeftMessage(Enum mode, HashSet<Enum> entered) : base(mode) { ModesEntered = entered; }
        public HashSet<Enum> ModesEntered { get; private set; }
    }

    /// <summary>
    /// Sent to the handlers of a mode that stays active while modes below it change.
    /// </summary>
    public class SubModeChangedMessage : ModeMessage, ISubModeChangedMessage
    {
        public SubModeChangedMessage(Enum mode, HashSet<Enum> left, HashSet<Enum> entered) : base(mode)
        {
            ModesLeft = left;
            ModesEntered = entered;
        }

        public HashSet<Enum> ModesLeft { get; private set; }
        public HashSet<Enum> ModesEntered { get; private set; }
    }

    public class RestrictionChangedMessage : ICanEnterChangedMessage
    {
        public RestrictionChangedMessage(Enum affectedMode, bool canEnter)
        {
            AffectedMode = affectedMode;
            CanEnter = canEnter;
        }

        public Enum AffectedMode { get; private set; }
        public bool CanEnter { get; private set; }
    }

    /// <summary>
    /// Handlers registered per mode label; a message goes to the handlers of its mode.
    /// </summary>
    public abstract class ModeEventAggregator : IModeEventAggregator
    {
        private readonly Dictionary<Enum, List<WeakReference>> _handlers = new Dictionary<Enum, List<WeakReference>>();

        public void Subscribe(object handler, Enum mode)
        {
            List<WeakReference> list;
            if (!_handlers.TryGetValue(mode, out list))
                _handlers[mode] = list = new List<WeakReference>();
            if (!list.Any(w => w.Target == handler))
                list.Add(new WeakReference(handler));
        }

        public void Unsubscribe(object handler, Enum mode)
        {
            List<WeakReference> list;
            if (_handlers.TryGetValue(mode, out list))
                list.RemoveAll(w => w.Target == null || w.Target == handler);
        }

        protected IList<object> HandlersOf(Enum mode)
        {
            List<WeakReference> list;
            if (mode == null || !_handlers.TryGetValue(mode, out list))
                return new object[0];
            list.RemoveAll(w => !w.IsAlive);
            return list.Select(w => w.Target).Where(t => t != null).ToList();
        }
    }

    public class ModeChangedEventAggregator : ModeEventAggregator, IModeChangedEventAggregator
    {
        /// <summary>
        /// Each handler of the message's mode gets it through every IHandleModeChanged&lt;T&gt; it
        /// implements for a message interface the message carries; the general
        /// IModeChangedMessage handlers hear of every message and tell them apart by kind.
        /// </summary>
        public void Publish(IModeChangedMessage message)
        {
            var kinds = message.GetType().GetInterfaces().Where(i => typeof(IModeChangedMessage).IsAssignableFrom(i)).ToList();
            foreach (var handler in HandlersOf(message.CallingMode))
            {
                foreach (var kind in kinds)
                {
                    var handlerType = typeof(IHandleModeChanged<>).MakeGenericType(kind);
                    if (handlerType.IsInstanceOfType(handler))
                        handlerType.GetMethod("Handle").Invoke(handler, new object[] { message });
                }
            }
        }
    }

    public class RestrictionChangedEventAggregator : ModeEventAggregator, IRestrictionChangedEventAggregator
    {
        public void Publish(IRestrictionChangedMessage message)
        {
            var kinds = message.GetType().GetInterfaces().Where(i => typeof(IRestrictionChangedMessage).IsAssignableFrom(i)).ToList();
            foreach (var handler in HandlersOf(message.AffectedMode))
            {
                foreach (var kind in kinds)
                {
                    var handlerType = typeof(IHandleRestrictionChanged<>).MakeGenericType(kind);
                    if (handlerType.IsInstanceOfType(handler))
                        handlerType.GetMethod("Handle").Invoke(handler, new object[] { message });
                }
            }
        }
    }
}
