/*
 * Declares a store of mode transition restrictions. Restrictions are added, removed and
 * re-notified, and IsTransitionAllowed queries them.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IStateRestrictionKeeper
    {
        /// <summary>
        /// The four overloads cover from-to, from-condition-to, condition-to and from-condition.
        /// Each returns the IRestriction that RemoveRestriction and NotifyRestrictionChanged take.
        /// </summary>
        IRestriction AddRestriction(Enum from, Enum to);
        IRestriction AddRestriction(Enum from, RestrictionCondition condition, Enum to);
        IRestriction AddRestriction(RestrictionCondition condition, Enum to);
        IRestriction AddRestriction(Enum from, RestrictionCondition condition);
        void RemoveRestriction(IRestriction restriction);
        void NotifyRestrictionChanged(IRestriction restriction);
        bool IsTransitionAllowed(Enum fromMode, Enum toMode);
        bool IsTransitionAllowed(Enum toMode);
        void RefreshRestrictionOrphans();
        void Subscribe(object handler, Enum mode);
        void Unsubscribe(object handler, Enum mode);
    }
}
