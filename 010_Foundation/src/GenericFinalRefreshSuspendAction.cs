/*
 * Keeps a set of callbacks for each suspend action type, to run when that type's FinalDispose
 * executes. DoThisActionOnceSuspendIsDone registers callbacks under a lock. Its HashSet ignores an
 * action equal to one already registered for that type. FinalDispose takes and removes the set for
 * its own type under the lock, then runs the callbacks outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    /// <summary>
    /// Base class for all final refresh reactions via the suspend actions utility
    /// </summary>
    [Serializable]
    public class GenericFinalRefreshSuspendAction : SuspendAction
    {
        private static Dictionary<SuspendActionType, HashSet<Action>> _actionsToDoOnFinalDispose 
            = new Dictionary<SuspendActionType, HashSet<Action>>();
        private static object _lock = new object();

        public GenericFinalRefreshSuspendAction(SuspendActionType type) : base(type) { }

        public override void FinalDispose()
        {
            List<Action> actions = null;
            lock (_lock)
            {
                if(_actionsToDoOnFinalDispose.ContainsKey(_actionType))
                {
                    // Copying and removing inside the lock lets a callback register new actions
                    // without touching the set being run; those land in a fresh set for a later
                    // FinalDispose.
                    actions = _actionsToDoOnFinalDispose[_actionType].ToList();
                    _actionsToDoOnFinalDispose.Remove(_actionType);
                }
            }
            if (actions != null)
            {
                foreach (var action in actions)
                {
                    action();
                }
            }
        }

        public static void DoThisActionOnceSuspendIsDone(SuspendActionType type, Action action)
        {
            lock (_lock)
            {
                if (!_actionsToDoOnFinalDispose.ContainsKey(type))
                {
                    _actionsToDoOnFinalDispose.Add(type, new HashSet<Action>());
                }
                _actionsToDoOnFinalDispose[type].Add(action);
            }
        }
    }
}
