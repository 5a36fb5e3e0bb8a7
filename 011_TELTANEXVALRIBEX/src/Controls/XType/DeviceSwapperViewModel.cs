using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls.XType
{
    /// <summary>
    /// The device chooser of a device frame. The frame's controls all show one device, the current
    /// one; the frame lists the devices of the same kind that they may be swapped to, the topmost
    /// first. Choosing another device in the combo box readdresses every control in the frame
    /// from the current device to the chosen one.
    /// </summary>
    public class DeviceSwapperViewModel : IDisposable
    {
        private readonly Func<List<IHProReaddressable>> _getReaddressables;
        private readonly Control _frame;
        private readonly List<INameAndAddress> _devices = new List<INameAndAddress>();
        private ComboBox _comboBox;
        private ushort _currentAddress;
        private bool _updatingView;

        public DeviceSwapperViewModel(Func<List<IHProReaddressable>> getReaddressables, Control frame)
        {
            _getReaddressables = getReaddressables;
            _frame = frame;
        }

        /// <summary>
        /// The devices in their order; setting a new order makes its topmost device the current one.
        /// </summary>
        public ReadOnlyCollection<INameAndAddress> DeviceOrder
        {
            get { return _devices.AsReadOnly(); }
            set
            {
                _devices.Clear();
                if (value != null)
                    _devices.AddRange(value);
                if (_devices.Count > 0)
                    SwapTo(_devices[0].Address);
                UpdateView();
            }
        }

        public Control SwapperView()
        {
            if (_comboBox == null)
            {
                _comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
                _comboBox.SelectedIndexChanged += OnSelectedIndexChanged;
                UpdateView();
            }
            return _comboBox;
        }

        /// <summary>
        /// A device may join when it is not listed yet and is of the same kind as the devices
        /// already listed.
        /// </summary>
        public GuardMethodResults CanAddDevice(Node newNode)
        {
            if (_devices.Any(d => d.Address == newNode.Address))
            {
                return new GuardMethodResults(ResultConclusion.NotOkay,
                    new SimpleExplanation(String.Format("{0} is already assigned to the device frame.", newNode.Name)));
            }
            if (_devices.Count > 0)
            {
                INode current = LookupNode(_devices[0].Address);
                if (current != null && current.ClassID != newNode.ClassID)
                {
                    return new GuardMethodResults(ResultConclusion.Error,
                        new SimpleExplanation(String.Format("{0} is not of the same type as the devices assigned to the device frame.", newNode.Name)));
                }
            }
            return new GuardMethodResults(ResultConclusion.Okay);
        }

        /// <summary>
        /// Appends the device to the list; the first device becomes the current one.
        /// </summary>
        public void AddDevice(Node newNode)
        {
            if (_devices.Any(d => d.Address == newNode.Address))
                return;
            _devices.Add(new NameAndAddress(newNode.Address, newNode.Name));
            if (_devices.Count == 1)
                _currentAddress = newNode.Address;
            UpdateView();
        }

        /// <summary>
        /// A control in the frame may show a device only when the frame has no device yet or the
        /// device is the current one.
        /// </summary>
        public GuardMethodResults CanAddNewDeviceReference(ushort nodeID)
        {
            if (_devices.Count == 0 || nodeID == _currentAddress)
                return new GuardMethodResults(ResultConclusion.Okay);

            INode current = LookupNode(_currentAddress);
            return new GuardMethodResults(ResultConclusion.Error,
                new SimpleExplanation(String.Format("Only parameters of the device selected in the device frame ({0}) can be added to it.",
                    current != null ? current.Name : _currentAddress.ToString(CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// A control in the frame now shows the device: a frame without devices takes it as its
        /// first, current device.
        /// </summary>
        public GuardMethodResults NotifyOfNewDeviceReferenceAdded(ushort nodeID)
        {
            GuardMethodResults result = CanAddNewDeviceReference(nodeID);
            if (result.Success && _devices.Count == 0)
            {
                INode node = LookupNode(nodeID);
                _devices.Add(new NameAndAddress(nodeID, node != null ? node.Name : String.Empty));
                _currentAddress = nodeID;
                UpdateView();
            }
            return result;
        }

        public GuardMethodResults CanAddStateVariable(StateVariableItem sv)
        {
            return CanAddNewDeviceReference(sv.NodeAddr);
        }

        public GuardMethodResults CanAddStateVariables(IEnumerable<StateVariableItem> stateVariableItemEnumeration)
        {
            GuardMethodResults results = new GuardMethodResults(ResultConclusion.Okay);
            foreach (StateVariableItem sv in stateVariableItemEnumeration)
            {
                results.AggregateWith(CanAddStateVariable(sv));
            }
            return results;
        }

        public void ToXml(XmlTextWriter w)
        {
            w.WriteAttributeString("Current", _currentAddress.ToString(CultureInfo.InvariantCulture));
            foreach (INameAndAddress device in _devices)
            {
                w.WriteStartElement("Device");
                w.WriteAttributeString("Name", device.Name ?? String.Empty);
                w.WriteAttributeString("Address", device.Address.ToString(CultureInfo.InvariantCulture));
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the list written by ToXml; the reader is on the ComplexProperties start and is
        /// left on its end.
        /// </summary>
        public void FromXml(XmlTextReader r)
        {
            _devices.Clear();
            _currentAddress = (ushort)Safe.ToInt(r.GetAttribute("Current"), 0);
            while (r.Read())
            {
                if (r.NodeType == XmlNodeType.Element && r.Name == "Device")
                {
                    _devices.Add(new NameAndAddress((ushort)Safe.ToInt(r.GetAttribute("Address"), 0), r.GetAttribute("Name") ?? String.Empty));
                }
                else if (r.NodeType == XmlNodeType.EndElement && r.Name == "ComplexProperties")
                {
                    break;
                }
            }
            UpdateView();
        }

        public void Dispose()
        {
            if (_comboBox != null)
            {
                _comboBox.SelectedIndexChanged -= OnSelectedIndexChanged;
                _comboBox.Dispose();
                _comboBox = null;
            }
        }

        /// <summary>
        /// Moves every control of the frame from the current device to the given one.
        /// </summary>
        private void SwapTo(ushort address)
        {
            if (address == _currentAddress)
                return;
            if (_currentAddress != 0)
            {
                var addressMap = new Dictionary<ushort, ushort> { { _currentAddress, address } };
                foreach (IHProReaddressable readdressable in _getReaddressables())
                {
                    readdressable.Readdress(addressMap);
                }
            }
            _currentAddress = address;
            _frame.Invalidate(true);
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_updatingView || _comboBox.SelectedIndex < 0)
                return;
            SwapTo(_devices[_comboBox.SelectedIndex].Address);
        }

        private void UpdateView()
        {
            if (_comboBox == null)
                return;
            _updatingView = true;
            _comboBox.Items.Clear();
            foreach (INameAndAddress device in _devices)
            {
                _comboBox.Items.Add(device.FormattedName);
            }
            _comboBox.SelectedIndex = _devices.FindIndex(d => d.Address == _currentAddress);
            _updatingView = false;
        }

        private static INode LookupNode(ushort address)
        {
            INodeAggregator aggregator = ServiceLocator.Instance.GetService<INodeAggregator>();
            return aggregator != null ? aggregator.GetByHiQnetAddress(address) : null;
        }
    }
}
