using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Read-only queries over the mode trees held by the state machine.
    /// </summary>
    public interface IStateMachineNavigator
    {
        IMode GetActiveModeInSameTree(Enum modeLabel);
        ITree GetTreeOfMode(Enum modeLabel);
        /// <summary>
        /// An orphaned mode has no path to its tree; GetActivationLine returns null for such a
        /// mode.
        /// </summary>
        bool IsModeOrphaned(Enum modeLabel);
        HashSet<Enum> GetEnumParentSet(IMode mode);
        HashSet<IMode> GetParentSet(IMode mode);
        /// <summary>
        /// return activation line to given mode
        /// </summary>
        /// <returns>null if no such mode or mode orphaned</returns>
        List<Enum> GetActivationLine(Enum label);
        /// <summary>
        /// Picks the mode that lies deepest in its tree among the given modes.
        /// </summary>
        Enum FindMostSpecific(IEnumerable<Enum> modes);
        /// <summary>
        /// Pass includeSelf true to put modeLabel itself in the returned set.
        /// </summary>
        HashSet<Enum> GetChildrenSet(Enum modeLabel, bool includeSelf);
        HashSet<Enum> GetDirectChildrenSet(Enum modeLabel, bool includeSelf);
        HashSet<Enum> GetAllModesInTree(ITree tree);
    }
}
