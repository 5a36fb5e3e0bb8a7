namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>
    /// Base of the controls that stand for a whole processing block (the graphs and their
    /// curves) rather than one parameter. A dropped parameter that belongs to a buddy set brings
    /// its set in (AttachSVBuddies); a dropped object or node brings in its parameters
    /// (AttachObjectOrNode). The subclass decides what channels and curves to build.
    /// </summary>
    public class TeltaNexComplexSVControl : TeltaNexSVControl
    {
        /// <summary>
        /// Whether a buddy set (its ids, less the excepted ones) is already in the list.
        /// </summary>
        protected static bool FindArrayInList(int[] numbers, List<int[]> list, List<int> exceptions)
        {
            var set = new List<int>(numbers);
            set.RemoveAll(exceptions.Contains);
            foreach (int[] other in list)
            {
                var otherSet = new List<int>(other);
                otherSet.RemoveAll(exceptions.Contains);
                if (otherSet.Count == set.Count && !set.Exists(id => !otherSet.Contains(id)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Attaches the buddy set of the first item's parameter; items without a buddy set are
        /// attached as plain parameters.
        /// </summary>
        public virtual void AttachSVBuddies(List<StateVariableItem> items)
        {
            StateVariable sv = (items != null && items.Count > 0) ? items[0].SV : null;
            if (sv != null && sv.HasValidBuddies())
                AttachSVBuddies(sv, (ISVBuddiesBase)sv);
            else if (items != null)
                Attach(items);
        }

        protected virtual void AttachSVBuddies(StateVariable selectedSV, ISVBuddiesBase svBuddies)
        {
        }

        protected virtual void AttachObjectOrNode(List<StateVariable> svList, bool isObject, bool isNode)
        {
        }

        protected virtual void AttachComplexDataModel(TeltaNexComplexDataModel model)
        {
        }

        /// <summary>Nodes dropped on the control: the subclass copies its parameters onto them.</summary>
        protected virtual void DropNodeList(List<Node> newNode)
        {
        }

        /// <summary>
        /// Builds from the given parameters the channels of the control: the parameters of one
        /// object make one block; parameters of several objects come from a node.
        /// </summary>
        public override void AddStateVariables(List<StateVariableItem> items)
        {
            var svList = new List<StateVariable>();
            string firstObject = null;
            bool oneObject = true;
            foreach (StateVariableItem svi in items)
            {
                if (svi == null || svi.SV == null)
                    continue;
                if (firstObject == null)
                    firstObject = svi.ObjectAddrStr;
                else if (firstObject != svi.ObjectAddrStr)
                    oneObject = false;
                svList.Add(svi.SV);
            }
            if (svList.Count > 0)
                AttachObjectOrNode(svList, oneObject, !oneObject);
        }

        /// <summary>
        /// The given items moved onto each of the nodes: same virtual device, object and
        /// parameter, the node's address.
        /// </summary>
        protected List<StateVariableItem> GenNewObjectSVList(List<Node> nodes, List<StateVariableItem> items)
        {
            var result = new List<StateVariableItem>();
            foreach (Node node in nodes)
            {
                foreach (StateVariableItem svi in items)
                {
                    if (svi == null || svi.iAddr == null)
                        continue;
                    var addr = new IQNetAddress(node.IQAddress.node, svi.iAddr.vd, svi.iAddr.Obj);
                    var item = new StateVariableItem(addr, svi.svID, svi.nubIdx);
                    item.OBJ = node.FindObjectByAddressLegacy(addr);
                    if (item.OBJ != null)
                        item.SV = item.OBJ.StateVariables[svi.svID];
                    result.Add(item);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The parameters of a smart device's processing block handed to a complex control as one
    /// model instead of as separate parameters.
    /// </summary>
    public abstract class TeltaNexComplexDataModel
    {
    }
}
