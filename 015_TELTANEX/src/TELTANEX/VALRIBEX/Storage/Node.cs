using System;
using System.ComponentModel;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public delegate void NodeEventDelegate(Node node);

    /// <summary>
    /// A device (HiQnet node) of the venue: its network address and its tree of virtual devices,
    /// objects and state variables. Device kinds derive from it and make their own virtual
    /// devices, objects and state variables through the factory methods.
    /// </summary>
    public partial class Node : BaseModel, INode
    {
        protected string _ClassName;
        private readonly VirtualDeviceCollection _virtualDevices = new VirtualDeviceCollection();

        [Browsable(false)]
        protected new static IVenueElementKeyFactory KeyFactory
        {
            get { return ServiceLocator.Instance.GetService<IVenueElementKeyFactory>() ?? VenueElementKeyFactory.Instance; }
        }

        public Node(ushort address, bool online, IQMessaging msg, IVenueElementKey key = null)
        {
            Address = address;
            Online = online;
            Messaging = msg;
            Key = key;
            Busy = true;
            if (msg != null) msg.ReceiveGetAttributesInfo += ReceivedValues;
        }

        public ushort Address { get; set; }

        /// <summary>
        /// A change raises the online status events, as a change of IsMatched does.
        /// </summary>
        public bool Online
        {
            get { return _online; }
            set
            {
                if (_online == value) return;
                _online = value;
                RaiseOnlineStatusChanged();
            }
        }

        private bool _online;

        /// <summary>
        /// The device's AVB interface; null for a device without AVB. Device kinds with AVB set it.
        /// </summary>
        public TELTANEX.VALRIBEX.Storage.Interfaces.IEthernetAVB EthernetAVB { get; protected set; }

        [Browsable(false)]
        public IQMessaging Messaging { get; private set; }

        public IVenueElementKey Key { get; protected set; }

        public string Name { get; set; }

        public string ClassName
        {
            get { return _ClassName; }
        }

        /// <summary>
        /// Set while the node's data is being built or exchanged with the device; a change raises
        /// NodeBusyStatusChanged.
        /// </summary>
        public bool Busy
        {
            get { return _busy; }
            set
            {
                if (_busy == value) return;
                _busy = value;
                var handler = NodeBusyStatusChanged;
                if (handler != null) handler(this);
            }
        }

        private bool _busy;

        public event NodeEventDelegate NodeBusyStatusChanged;

        public bool IsDisposed { get; private set; }

        [Browsable(false)]
        public VirtualDeviceCollection VirtualDevices
        {
            get { return _virtualDevices; }
        }

        /// <summary>
        /// The node manager is virtual device 0.
        /// </summary>
        [Browsable(false)]
        public NodeManager NodeManager
        {
            get { return _virtualDevices[0] as NodeManager; }
        }

        /// <summary>
        /// The faults the device kind can report, as its NodeFault attributes declare them.
        /// </summary>
        [Browsable(false)]
        public NodeFaultAttribute[] Faults
        {
            get { return (NodeFaultAttribute[])GetType().GetCustomAttributes(typeof(NodeFaultAttribute), true); }
        }

        public IQNetAddress IQAddress
        {
            get { return new IQNetAddress(Address); }
        }

        protected void BusyClear()
        {
            Busy = false;
        }

        public virtual VirtualDevice VirtualDeviceFactory(byte vdIndex = 0)
        {
            return vdIndex == 0 ? new NodeManager(0, this) : new VirtualDevice(0, vdIndex, this);
        }

        public virtual StateVariable StateVariableFactory(ushort classID, ushort index, Object o, IVenueElementKey key = null)
        {
            return new StateVariable(classID, index, o, key);
        }

        /// <summary>
        /// The device's own panel for the form id, shown the way formType asks; null for a device
        /// kind that has none, whose callers fall back to a default editor.
        /// </summary>
        public virtual FormProxy FormFactory(FormId formId, FormTypes formType)
        {
            return null;
        }

        /// <summary>
        /// The virtual device (object address 0) or object at the address; null when this node
        /// has none there. The node address of Addr is not compared.
        /// </summary>
        public virtual Object FindObjectByAddressLegacy(IQNetAddress Addr, bool searchAppNode = false)
        {
            VirtualDevice vd = _virtualDevices[Addr.vd];
            if (vd == null || Addr.Obj == 0)
            {
                return vd;
            }
            return vd.FindObjectByAddress(Addr.Obj);
        }

        public ISVParent FindObjectByAddress(IQNetAddress addr)
        {
            return FindObjectByAddressLegacy(addr);
        }

        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            foreach (VirtualDevice vd in _virtualDevices)
            {
                vd.Dispose();
            }
            if (Messaging != null) Messaging.ReceiveGetAttributesInfo -= ReceivedValues;
            IsDisposed = true;
        }

        public override string ToString()
        {
            return Name ?? Address.ToString();
        }

        /// <summary>
        /// A product's images, loaded once per product and shared by its devices.
        /// </summary>
        public class ImageCacher
        {
            public System.Drawing.Image system;
            public System.Drawing.Image wire;
            public System.Drawing.Image tree;
            public System.Drawing.Image alternate;
            public System.Windows.Media.ImageSource systemBitmapSource;
            public System.Windows.Media.ImageSource alternateBitmapSource;
            public System.Windows.Media.ImageSource rotatedBitmapSource;
        }
    }
}
