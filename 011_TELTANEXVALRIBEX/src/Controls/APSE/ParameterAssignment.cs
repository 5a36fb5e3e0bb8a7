using System.ComponentModel;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls.APSE
{
    /// <summary>
    /// Key of an assigned parameter: its object address (node, virtual device, object) and its
    /// id in one 64-bit number.
    /// </summary>
    public class SVAddress
    {
        public SVAddress(ulong address)
        {
            Address = address;
        }

        public SVAddress(IQNetAddress objectAddress, ushort svID)
            : this(((ulong)objectAddress.node << 48) | ((ulong)objectAddress.vd << 40) | ((ulong)(objectAddress.Obj & 0xFFFFFF) << 16) | svID)
        {
        }

        public ulong Address { get; private set; }
    }

    /// <summary>
    /// One row of the parameter grid: an assigned parameter with its key, shown by device,
    /// object and parameter.
    /// </summary>
    public class ParameterAssignment : INotifyPropertyChanged
    {
        public ParameterAssignment(StateVariableItem svi, SVAddress key)
        {
            SVI = svi;
            SVKey = key;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public StateVariableItem SVI { get; private set; }

        public SVAddress SVKey { get; private set; }

        public IQNetAddress IQAddress
        {
            get { return SVI.iAddr; }
        }

        /// <summary>The device's address.</summary>
        public ushort Address
        {
            get { return SVI.NodeAddr; }
        }

        /// <summary>The device's kind.</summary>
        public string Type
        {
            get { return Device == null ? "" : Device.ClassName; }
        }

        /// <summary>The device's name.</summary>
        public string Name
        {
            get { return Device == null ? "" : Device.Name; }
        }

        public string ObjectAddress
        {
            get { return SVI.iAddr.ToString(); }
        }

        /// <summary>The object's name.</summary>
        public string Object
        {
            get { return SVI.OBJ == null ? "" : SVI.OBJ.Name; }
        }

        public ushort ParameterId
        {
            get { return SVI.svID; }
        }

        public string ParameterName
        {
            get { return SVI.SV == null ? "" : SVI.SV.Name; }
        }

        private Node Device
        {
            get { return SVI.OBJ == null ? null : SVI.OBJ.Node; }
        }

        /// <summary>Points the row at another parameter.</summary>
        public void SetAssignment(StateVariableItem svi, SVAddress key)
        {
            SVI = svi;
            SVKey = key;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// An item for the parameter of the given device, virtual device, object and id; null
        /// when the venue has no such parameter.
        /// </summary>
        public StateVariableItem GetSVIFromAddresses(ushort node, byte vd, uint obj, ushort paramId)
        {
            StateVariable sv = ControlLinkManager.Instance.StateVariable(new IQNetAddress(node, vd, obj), paramId);
            return sv == null ? null : new StateVariableItem(sv);
        }
    }
}
