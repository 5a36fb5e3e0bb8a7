using System.Collections.Generic;
using Foundation.Interfaces;

namespace PMComponents.Models
{
    /// <summary>
    /// The circuit container a delay spinner belongs to, and the state variables of its MASTER
    /// (coarse delay) and CIRCUITS (fine delay) bypass buttons.
    /// </summary>
    public sealed class MasterDelayModel
    {
        public MasterDelayModel(CircuitContainerControl parent)
        {
            Parent = parent;
            CoarseDelayBypassSVs = new List<IStateVariableItem>();
            FineDelayBypassSVs = new List<IStateVariableItem>();
        }

        public CircuitContainerControl Parent { get; private set; }
        public List<IStateVariableItem> CoarseDelayBypassSVs { get; set; }
        public List<IStateVariableItem> FineDelayBypassSVs { get; set; }
        public bool HasEnable { get; set; }
    }
}
