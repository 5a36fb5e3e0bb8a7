using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Extra data some kinds of object need when a virtual device makes them.
    /// </summary>
    public class OptionalObjectParameters
    {
    }

    /// <summary>
    /// A virtual device of a node: index 0 is the node manager, the others hold the device's
    /// objects. Its parent is the node.
    /// </summary>
    public class VirtualDevice : Object, IVirtualDevice
    {
        public VirtualDevice(ushort classID, byte index, Node node, IVenueElementKey key = null)
            : base(classID, 0, node, key)
        {
            Index = index;
        }

        public byte Index { get; private set; }

        internal Object CreateObject(ushort classID, uint address, Object parent)
        {
            return VirtualDeviceObjectFactory(classID, address, parent);
        }

        /// <summary>
        /// Makes an object of the given class for this device; null where the device has no such
        /// kind.
        /// </summary>
        protected virtual Object VirtualDeviceObjectFactory(ushort classID, uint address, Object parent, IVenueElementKey key = null, OptionalObjectParameters optionalParameters = null)
        {
            return new Object(classID, address, parent, key);
        }

        /// <summary>
        /// The device's item under its node's item: its objects and their state variables. A
        /// device with an explorer item of its own overrides it.
        /// </summary>
        public virtual IObjectExplorerItem MakeExplorerItem(IDeviceExplorerItem deviceExplorerItem, IExplorer explorer, INodeEvents nodeEvents, IWindowGovernor windowGovernor, IPreferences preferences, IStateMachine stateMachine, IDeviceWindowHelper deviceWindowHelper)
        {
            return new ObjectExplorerItem(new ObjectExplorerItemData(this), deviceExplorerItem, windowGovernor, preferences, stateMachine, deviceWindowHelper);
        }
    }

    /// <summary>
    /// The virtual devices of a node, one per index.
    /// </summary>
    public class VirtualDeviceCollection : IEnumerable<VirtualDevice>
    {
        private readonly SortedDictionary<byte, VirtualDevice> _byIndex = new SortedDictionary<byte, VirtualDevice>();

        public int Count
        {
            get { return _byIndex.Count; }
        }

        /// <summary>
        /// Null where the node has no virtual device at that index.
        /// </summary>
        public VirtualDevice this[byte index]
        {
            get
            {
                VirtualDevice vd;
                return _byIndex.TryGetValue(index, out vd) ? vd : null;
            }
        }

        public IEnumerable<VirtualDevice> Collection
        {
            get { return _byIndex.Values; }
        }

        public bool Contains(byte index)
        {
            return _byIndex.ContainsKey(index);
        }

        public void Add(VirtualDevice vd)
        {
            _byIndex.Add(vd.Index, vd);
            vd.Register();
        }

        public bool Remove(byte index)
        {
            VirtualDevice vd = this[index];
            if (vd != null) vd.Unregister();
            return _byIndex.Remove(index);
        }

        public IEnumerator<VirtualDevice> GetEnumerator()
        {
            return _byIndex.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
