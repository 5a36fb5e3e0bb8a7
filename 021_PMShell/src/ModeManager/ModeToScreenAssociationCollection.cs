/*
 * Activates and deactivates tool panels as modes change. Each mode maps to a set of items, either
 * screens or window remotes. Adding an item to an active mode activates it at once, and entering a
 * mode activates its items. Leaving a mode deactivates only the items that no other active mode
 * still holds. Items act through an IWindowRemote, taken directly or from an IWindowViewModel's
 * Remote; other items are stored but never activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace ModeManager
{
    /// <summary>
    /// The tool panels each mode shows: a panel is activated when one of its modes is entered and
    /// deactivated when the last of its active modes is left.
    /// </summary>
    public class ModeToScreenAssociationCollection : IModeToScreenAssociationCollection,
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>
    {
        private readonly IStateMachine _stateMachine;
        /// <summary>
        /// A mode gets an entry and a state machine subscription the first time an item is added
        /// for it. Entries stay even after their last item is removed.
        /// </summary>
        private readonly Dictionary<Enum, HashSet<object>> _associations = new Dictionary<Enum, HashSet<object>>();

        public ModeToScreenAssociationCollection(IStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
        }

        public void AddAssociation(Enum mode, IViewAware screen)
        {
            Add(new[] { mode }, screen);
        }

        public void AddAssociation(Enum[] mode, IViewAware screen)
        {
            Add(mode, screen);
        }

        public void AddAssociation(Enum[] mode, IWindowRemote remote)
        {
            Add(mode, remote);
        }

        public void AddAssociation(Enum[] mode, IViewAware[] screens)
        {
            foreach (var screen in screens)
                Add(mode, screen);
        }

        public HashSet<object> CurrentAssocations(Enum[] mode)
        {
            HashSet<object> items;
            // Merges the items of the given modes into a new set, so callers can iterate it while
            // the collection changes. Unknown modes add nothing.
            return new HashSet<object>(mode.SelectMany(m => _associations.TryGetValue(m, out items) ? items : Enumerable.Empty<object>()));
        }

        public void RemoveAssociation(Enum[] mode, IViewAware screen)
        {
            Remove(mode, screen);
        }

        public void RemoveAssociation(Enum[] mode, IWindowRemote remote)
        {
            Remove(mode, remote);
        }

        public void Handle(IModeEnteredMessage message)
        {
            foreach (var item in CurrentAssocations(new[] { message.CallingMode }))
                Activate(item);
        }

        public void Handle(IModeLeftMessage message)
        {
            // StateMachine updates ActiveModes before publishing the left message, so
            // IsShownByActiveMode here sees only the modes that remain active.
            foreach (var item in CurrentAssocations(new[] { message.CallingMode }).Where(i => !IsShownByActiveMode(i)))
                Deactivate(item);
        }

        /// <summary>
        /// Panels whose modes are no longer active are put away.
        /// </summary>
        public void RevertToDefault()
        {
            // Distinct keeps an item shared by several modes from being deactivated more than
            // once.
            foreach (var item in _associations.Values.SelectMany(i => i).Distinct().Where(i => !IsShownByActiveMode(i)).ToList())
                Deactivate(item);
        }

        private void Add(Enum[] modes, object item)
        {
            foreach (var mode in modes)
            {
                HashSet<object> items;
                if (!_associations.TryGetValue(mode, out items))
                {
                    _associations[mode] = items = new HashSet<object>();
                    _stateMachine.Subscribe(this, mode);
                }
                // HashSet.Add returns false for an item already present, so adding it again does
                // not activate it a second time.
                if (items.Add(item) && _stateMachine.IsInMode(mode))
                    Activate(item);
            }
        }

        private void Remove(Enum[] modes, object item)
        {
            foreach (var mode in modes)
            {
                HashSet<object> items;
                // Deactivates only when the item is removed from an active mode and no other
                // active mode still holds it.
                if (_associations.TryGetValue(mode, out items) && items.Remove(item) && _stateMachine.IsInMode(mode) && !IsShownByActiveMode(item))
                    Deactivate(item);
            }
        }

        private bool IsShownByActiveMode(object item)
        {
            return _associations.Any(a => a.Value.Contains(item) && _stateMachine.IsInMode(a.Key));
        }

        private static IWindowRemote RemoteOf(object item)
        {
            var windowViewModel = item as IWindowViewModel;
            // A direct IWindowRemote takes precedence over an IWindowViewModel's Remote; any other
            // item yields null and is skipped.
            return item as IWindowRemote ?? (windowViewModel != null ? windowViewModel.Remote : null);
        }

        private static void Activate(object item)
        {
            var remote = RemoteOf(item);
            if (remote != null) remote.Activate(false);
        }

        private static void Deactivate(object item)
        {
            var remote = RemoteOf(item);
            if (remote != null) remote.Deactivate(false);
        }
    }
}
