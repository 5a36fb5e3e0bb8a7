/*
 * Keeps a registry from device-object addresses to the panel widgets that show them, and finds
 * objects and state variables by address through the node aggregator. Widgets register and
 * unregister through AddControl and RemoveControl. The added, disposed, online and offline node
 * events all lead to OnNodeChanged, which re-attaches the state variable items of each registered
 * widget on that node and tells the widgets the node changed. Every access to the map is under a
 * lock on it, but the loops work on copies from GetControls and run the widget callbacks outside
 * the lock. Instance stays null until CreateInstance has run.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>A widget told when the device object it shows is added, removed or rebuilt.</summary>
    public interface IObjectChangedControl
    {
        void ObjectChanged(object Sender, TELTANEX.VALRIBEX.Storage.Object obj, ulong type);
    }

    /// <summary>
    /// Finds the device objects and state variables that panel controls name by address, and
    /// keeps which controls show which object, so that they are attached again when a device
    /// comes, goes or is rebuilt, and attached when a state variable they wait for appears.
    /// </summary>
    public class ControlLinkManager : IControlLinkManager, IHaveDefaultState
    {
        /// <summary>ObjectChanged type: the object at the address was rebuilt.</summary>
        public const ulong ObjectRebuilt = 701ul;

        /// <summary>ObjectChanged type: the device of the address came or went.</summary>
        public const ulong NodeChanged = 703ul;

        /// <summary>
        /// Null until CreateInstance runs; each later call replaces it.
        /// </summary>
        private static ControlLinkManager s_instance;

        private readonly INodeEvents _nodeEvents;
        /// <summary>
        /// Lookups rely on IQNetAddress equality. Each list holds a control at most once, and a key
        /// is dropped as soon as its list becomes empty.
        /// </summary>
        private readonly Dictionary<IQNetAddress, List<object>> _controls = new Dictionary<IQNetAddress, List<object>>();

        private ControlLinkManager(INodeEvents nodeEvents)
        {
            _nodeEvents = nodeEvents;
            if (_nodeEvents != null)
            {
                _nodeEvents.ElementAdded += OnElementAdded;
                _nodeEvents.NodeDisposed += OnNodeChanged;
                _nodeEvents.NodeOnline += OnNodeOnlineOffline;
                _nodeEvents.NodeOffline += OnNodeOnlineOffline;
            }
        }

        public static ControlLinkManager Instance
        {
            get { return s_instance; }
        }

        /// <summary>Starts the manager on the node events of the venue; a former one stops listening.</summary>
        public static void CreateInstance(INodeEvents nodeEvents)
        {
            // The old manager unsubscribes first; otherwise both managers would react to every
            // node event and re-attach each widget twice.
            if (s_instance != null && s_instance._nodeEvents != null)
            {
                s_instance._nodeEvents.ElementAdded -= s_instance.OnElementAdded;
                s_instance._nodeEvents.NodeDisposed -= s_instance.OnNodeChanged;
                s_instance._nodeEvents.NodeOnline -= s_instance.OnNodeOnlineOffline;
                s_instance._nodeEvents.NodeOffline -= s_instance.OnNodeOnlineOffline;
            }
            s_instance = new ControlLinkManager(nodeEvents);
        }

        private INodeAggregator Nodes
        {
            // The event source is used as the aggregator when it is one; otherwise the aggregator
            // comes from the service locator.
            get { return _nodeEvents as INodeAggregator ?? ServiceLocator.Instance.GetService<INodeAggregator>(); }
        }

        /// <summary>The virtual device or object at the address; null when the venue has none.</summary>
        public TELTANEX.VALRIBEX.Storage.Object Object(IQNetAddress iAddr)
        {
            INodeAggregator nodes = Nodes;
            if (iAddr == null || nodes == null)
                return null;
            // The node is found by the address's node part, and the object is then looked up
            // within that node.
            INode node = nodes.GetByHiQnetAddress(iAddr.node);
            return node == null ? null : node.FindObjectByAddress(iAddr) as TELTANEX.VALRIBEX.Storage.Object;
        }

        public TELTANEX.VALRIBEX.Storage.StateVariable StateVariable(IQNetAddress iAddr, ushort svId)
        {
            TELTANEX.VALRIBEX.Storage.Object obj = Object(iAddr);
            return obj == null ? null : obj.GetStateVariable(svId) as TELTANEX.VALRIBEX.Storage.StateVariable;
        }

        public IDeviceStateVariable GetStateVariable(IQNetAddress iAddr, ushort svId)
        {
            return StateVariable(iAddr, svId);
        }

        public void AddControl(IQNetAddress iAddr, IHProControl ctrl)
        {
            Add(iAddr, ctrl);
        }

        public void AddControl(IQNetAddress iAddr, TeltaNexControl ctrl)
        {
            Add(iAddr, ctrl);
        }

        public void RemoveControl(IQNetAddress iAddr, IHProControl ctrl)
        {
            Remove(iAddr, ctrl);
        }

        public void RemoveControl(IQNetAddress iAddr, TeltaNexControl ctrl)
        {
            Remove(iAddr, ctrl);
        }

        /// <summary>Forgets the control at every address.</summary>
        public void RemoveControl(TeltaNexControl ctrl)
        {
            lock (_controls)
            {
                // The keys are copied because Remove can delete a key while the loop runs. The
                // nested lock in Remove is allowed because Monitor locks are reentrant.
                foreach (IQNetAddress addr in _controls.Keys.ToList())
                    Remove(addr, ctrl);
            }
        }

        /// <summary>The controls that show the object at the address.</summary>
        public List<object> GetControls(IQNetAddress iAddr)
        {
            lock (_controls)
            {
                List<object> list;
                // Returns a copy, so callers can loop over it while controls are added or removed.
                // A null or unknown address gives an empty list.
                return iAddr != null && _controls.TryGetValue(iAddr, out list) ? new List<object>(list) : new List<object>();
            }
        }

        private void Add(IQNetAddress iAddr, object ctrl)
        {
            if (iAddr == null || ctrl == null)
                return;
            lock (_controls)
            {
                List<object> list;
                if (!_controls.TryGetValue(iAddr, out list))
                    _controls[new IQNetAddress(iAddr)] = list = new List<object>();
                if (!list.Contains(ctrl))
                    list.Add(ctrl);
            }
        }

        private void Remove(IQNetAddress iAddr, object ctrl)
        {
            if (iAddr == null)
                return;
            lock (_controls)
            {
                List<object> list;
                // List.Remove returns false when ctrl is not in the list, and then nothing else
                // changes.
                if (_controls.TryGetValue(iAddr, out list) && list.Remove(ctrl) && list.Count == 0)
                    _controls.Remove(iAddr);
            }
        }

        /// <summary>Attaches the controls at the variable's object that wait for it.</summary>
        public void AttachStateVariableToYearningControls(IDeviceStateVariable sv)
        {
            // A variable without a parent has no address, so no widget can be found for it.
            if (sv == null || sv.Parent == null)
                return;
            IQNetAddress addr = sv.Parent.IQAddress;
            foreach (object ctrl in GetControls(addr))
            {
                var svControl = ctrl as IHProSVControl;
                if (svControl != null)
                {
                    bool attached = false;
                    foreach (StateVariableItem svi in svControl.StateVariableItems)
                    {
                        // Only items that are still unattached and whose id and address match are
                        // attached. For example, if a widget has items with svID 3 and 5 at this
                        // address and sv.ID is 5, only the second item is attached.
                        if (svi != null && !svi.isAttached && svi.svID == sv.ID && addr.Equals(svi.iAddr))
                        {
                            svi.Attach(sv);
                            attached = true;
                        }
                    }
                    // Attached is called once per widget, and only when at least one of its items
                    // was attached.
                    if (attached && svControl is TeltaNexSVControl)
                        ((TeltaNexSVControl)svControl).Attached();
                    // A state variable widget never gets ObjectChanged here, even if it also
                    // implements IObjectControl.
                    continue;
                }
                var objectControl = ctrl as IObjectControl;
                if (objectControl != null)
                    objectControl.ObjectChanged(this, sv.Parent as ISVParent, ObjectRebuilt);
            }
        }

        /// <summary>Attaches the controls at the object to its variable of the id again.</summary>
        public void UpdateAttachmentOfControlsForSVID(IQNetAddress objectAddr, ushort svid)
        {
            foreach (object ctrl in GetControls(objectAddr))
            {
                var svControl = ctrl as IHProSVControl;
                if (svControl != null)
                {
                    // Matching items are detached and attached again, whether or not they were
                    // attached before.
                    Reattach(svControl, svi => svi.svID == svid && objectAddr.Equals(svi.iAddr));
                    continue;
                }
                var objectControl = ctrl as IObjectControl;
                if (objectControl != null)
                    objectControl.ObjectChanged(this, Object(objectAddr), ObjectRebuilt);
            }
        }

        private void OnElementAdded(IVenueItem item)
        {
            var node = item as IAddressableDevice;
            // Venue items that are not addressable devices are ignored.
            if (node != null)
                OnNodeChanged(node.Address);
        }

        private void OnNodeOnlineOffline(IDetectedNode node)
        {
            if (node != null)
                OnNodeChanged(node.NodeAddress);
        }

        /// <summary>Attaches every control on the device again and tells it the device changed.</summary>
        private void OnNodeChanged(ushort nodeAddress)
        {
            List<IQNetAddress> addresses;
            // The addresses are taken under the lock. Object lookups and widget callbacks then run
            // without holding it.
            lock (_controls)
                addresses = _controls.Keys.Where(a => a.node == nodeAddress).ToList();
            foreach (IQNetAddress addr in addresses)
            {
                // Null when the device or object is no longer in the venue; the widgets are then
                // told the change with a null object.
                TELTANEX.VALRIBEX.Storage.Object obj = Object(addr);
                foreach (object ctrl in GetControls(addr))
                {
                    var svControl = ctrl as IHProSVControl;
                    // There is no continue here, unlike the two methods above. A widget can be
                    // re-attached and also get both notifications. Items are matched by node only,
                    // so items that point at other objects on the same node are re-attached too.
                    if (svControl != null)
                        Reattach(svControl, svi => svi.iAddr != null && svi.iAddr.node == nodeAddress);
                    var changed = ctrl as IObjectChangedControl;
                    if (changed != null)
                        changed.ObjectChanged(this, obj, NodeChanged);
                    var objectControl = ctrl as IObjectControl;
                    if (objectControl != null)
                        objectControl.ObjectChanged(this, obj, NodeChanged);
                }
            }
        }

        private static void Reattach(IHProSVControl svControl, System.Func<StateVariableItem, bool> which)
        {
            foreach (StateVariableItem svi in svControl.StateVariableItems)
            {
                if (svi != null && which(svi))
                {
                    // This uses the Attach without an argument, unlike the Attach(sv) call in
                    // AttachStateVariableToYearningControls.
                    svi.Detach();
                    svi.Attach();
                }
            }
            // Attached is called even when no item matched.
            var control = svControl as TeltaNexSVControl;
            if (control != null)
                control.Attached();
        }

        public void RevertToDefault()
        {
            // Only the registrations are cleared; the node event subscriptions stay in place.
            lock (_controls)
                _controls.Clear();
        }
    }
}
