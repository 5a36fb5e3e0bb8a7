/*
 * Swaps the explorer's filter as modes change. Each associated mode is subscribed on the state
 * machine, and entering it applies its filter. Leaving any mode reapplies the filter of a
 * still-active associated mode; if there is none, it restores the filter saved before the first
 * swap. The saved filter is cleared once restored, so the next swap saves the explorer's filter
 * afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;

namespace ModeManager
{
    /// <summary>
    /// The explorer filter each mode shows: the explorer takes a mode's filter when the mode is
    /// entered, and gets its own filter back when the last of the active associated modes is left.
    /// </summary>
    public class ModeToFilterAssociationCollection : IModeToFilterAssociationCollection,
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>
    {
        private readonly IStateMachine _stateMachine;
        private readonly IExplorer _explorer;
        private readonly Dictionary<Enum, ExplorerFilter> _associations = new Dictionary<Enum, ExplorerFilter>();
        /// <summary>
        /// Null while the explorer shows its own filter. The first Show sets it, and later swaps
        /// leave it unchanged until it is restored.
        /// </summary>
        private ExplorerFilter? _ownFilter;

        public ModeToFilterAssociationCollection(IStateMachine stateMachine, IExplorer explorer)
        {
            _stateMachine = stateMachine;
            _explorer = explorer;
        }

        public void AddAssociation(Enum[] modes, ExplorerFilter filter, bool isMultiSelectAllowed)
        {
            foreach (var mode in modes)
            {
                // Subscribes once per mode; giving a mode a new filter keeps the existing
                // subscription.
                if (!_associations.ContainsKey(mode))
                    _stateMachine.Subscribe(this, mode);
                _associations[mode] = filter;
                if (_stateMachine.IsInMode(mode))
                    Show(filter);
            }
        }

        public void AddAssociation(Enum mode, ExplorerFilter filter, bool isMultiSelectAllowed)
        {
            AddAssociation(new[] { mode }, filter, isMultiSelectAllowed);
        }

        public void RemoveAssociation(Enum[] modes)
        {
            foreach (var mode in modes)
                _associations.Remove(mode);
            ShowActiveOrOwn();
        }

        public void Handle(IModeEnteredMessage message)
        {
            ExplorerFilter filter;
            if (_associations.TryGetValue(message.CallingMode, out filter))
                Show(filter);
        }

        public void Handle(IModeLeftMessage message)
        {
            ShowActiveOrOwn();
        }

        private void Show(ExplorerFilter filter)
        {
            if (_ownFilter == null)
                _ownFilter = _explorer.Filter;
            _explorer.Filter = filter;
        }

        /// <summary>
        /// The filter of a mode still active, else the explorer's own filter.
        /// </summary>
        private void ShowActiveOrOwn()
        {
            // When several associated modes are active, dictionary order picks the filter. The
            // nullable cast lets FirstOrDefault yield null when no associated mode is active.
            var active = _associations.Where(a => _stateMachine.IsInMode(a.Key)).Select(a => (ExplorerFilter?)a.Value).FirstOrDefault();
            if (active != null)
                Show(active.Value);
            else if (_ownFilter != null)
            {
                var own = _ownFilter.Value;
                _ownFilter = null;
                _explorer.Filter = own;
            }
        }
    }
}
