/*
 * A tree node for one device found by discovery. The constructor requires a locate helper, sets
 * the icon from the product info when there is any, and builds a fixed set of read-only detail
 * rows under the device. Selecting or deselecting the node asks the locate helper to start or stop
 * locating the device at the model's address. While the node is selected, a locate-state message
 * repeats that request. Preference events refresh the display name. The base class subscribes the
 * node to the event aggregator, so both Handle methods receive messages from the moment it is
 * built.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Explorer.ViewModels
{
    public class DiscoveredDeviceExplorerItem : DiscoveredExplorerItem<IDiscoveredDeviceModel, string>,
                                                IDiscoveredDeviceExplorerItem,
                                                IHandle<ApplicationPreferencesEvent>,
                                                IHandle<LocateStateChangedMessage>

    {
        /// <summary>
        /// Used only by Locate; it is set in the constructor once the null check has passed.
        /// </summary>
        private ILocateDiscoveredDevices _locateHelper;


        public DiscoveredDeviceExplorerItem(IDiscoveredDeviceModel model, IVenueExplorerItem parent, IEventAggregator eventAggregator, ILocateDiscoveredDevices locateHelper)
            : base(model, parent, eventAggregator)
        {
            // A missing locate helper stops construction before any child rows are built.
            if (locateHelper == null)
            {
                throw new ArgumentException("DiscoveredDeviceExplorerItem constructor.");
            }

            // Without product info no icon brush is set here, and IconBrush falls back to the base
            // brush.
            if (model.ProductInfo != null)
            {
                SetIconBrushFromTreeViewImage(model.ProductInfo.TreeViewImage);
            }

            // The detail rows are built once here and are not rebuilt later when the model
            // changes.
            PopulateChildren();
            _locateHelper = locateHelper;
        }

        /// <summary>
        /// Loads the assembly named by the product info's DLL file name and reads the image
        /// resource from it. It returns null when either the assembly or the image is missing.
        /// </summary>
        protected override Image GDIImageHook(string treeViewImage)
        {
            Assembly itemAssembly = AssemblyLoader.GetAssembly(_model.ProductInfo.DllFileName);
            if (itemAssembly != null)
            {
                Image itemImage = AssemblyLoader.GetImageFromAssembly(itemAssembly, treeViewImage);
                if (itemImage != null) return itemImage;
            }
            return null;
        }

        /// <summary>
        /// Adds rows in a fixed order: type, serial, MAC, the four network rows, then version.
        /// AreChildrenSorted is false, so this order is the order shown.
        /// </summary>
        private void PopulateChildren()
        {
            // The model's class name is used when it is not blank. It is also used when there is
            // no product info, even if it is blank; in every other case the product info's node
            // class name is used.
            if (!string.IsNullOrWhiteSpace(_model.ClassName) || _model.ProductInfo == null)
            {
                Children.Add(new DeviceInfoExplorerItem("Device Type", _model.ClassName, this));
            }
            else
            {
                Children.Add(new DeviceInfoExplorerItem("Device Type", _model.ProductInfo.NodeClassName, this));
            }
            Children.Add(new DeviceInfoExplorerItem("Serial Number", _model.SerialNo.ToString(), this));

            // The row is added only for exactly six bytes, and each byte is written as two
            // upper-case hex digits. For example, bytes 0,26,43,60,77,94 give "00-1A-2B-3C-4D-5E".
            // Any other length adds no row.
            if (_model.MacAddr != null && _model.MacAddr.Length == 6)
            {
                Children.Add(new DeviceInfoExplorerItem("MAC Address", $@"{_model.MacAddr[0]:X2}-{_model.MacAddr[1]:X2}-{_model.MacAddr[2]:X2}-{_model.MacAddr[3]:X2}-{_model.MacAddr[4]:X2}-{_model.MacAddr[5]:X2}", this));
            }

            // The IP, subnet, gateway and DHCP rows are added together or not at all.
            if (_model.HasTCPNetInfo)
            {
                Children.Add(new DeviceInfoExplorerItem("IP Address", _model.IpAddress.ToString(), this));
                Children.Add(new DeviceInfoExplorerItem("Subnet Mask", _model.SubnetMask.ToString(), this));
                Children.Add(new DeviceInfoExplorerItem("Gateway Address", _model.Gateway.ToString(), this));
                Children.Add(new DeviceInfoExplorerItem("Use DHCP", _model.UseDHCP ? "Yes" : "No", this));
            }

            if (!string.IsNullOrWhiteSpace(_model.SoftwareVersion))
            {
                Children.Add(new DeviceInfoExplorerItem("Software Version", _model.SoftwareVersion, this));
            }
        }

        public override System.Windows.Media.Brush IconBrush
        {
            get
            {
                // A locked device always shows the cached lock brush, even when it has its own
                // product icon.
                if (IsLocked)
                {
                    return _brushCache[29];
                }
                if (_iconBrush != null)
                {
                    return _iconBrush;
                }
                return base.IconBrush;
            }
        }

        public override bool AreChildrenSorted
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when both the DiscoveredDevice and Nodes flags are set. It also
        /// returns false for a device that is already matched, unless ShowMatched is set.
        /// </summary>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            if (!filter.HasFlag(ExplorerFilter.DiscoveredDevice))
            {
                return false;
            }
            if (!filter.HasFlag(ExplorerFilter.Nodes))
            {
                return false;
            }
            if (!filter.HasFlag(ExplorerFilter.ShowMatched) && _model.IsMatched)
            {
                return false;
            }
            return true;
        }

        public override bool IsDragSource
        {
            get
            {
                // A drag is allowed either when the session permits adding devices or when the
                // state machine is in the connected online mode.
                return CanAddNodes || IoC.Get<IStateMachine>().IsInMode(Online.Connected);
            }
        }

        public override string DisplayName
        {
            get
            {
                // The node address is put in front, for example "<address> : <base name>". The
                // setter ignores any value, so the name can only change through the model.
                return _model != null
                    ? HexOrDecimalAddressConverter.ConvertNodeAddress(_model.Address, false) + " : " + base.DisplayName
                    : base.DisplayName;
            }
            set { }
        }


        // Needed for combobox displaying path to controller
        public override string ToString()
        {
            return DisplayName;
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // Setting the same value does nothing, so the locate request goes out only on a
                // real change. It uses the new selection state and has auto-locate checking turned
                // on.
                if (_isSelected != value)
                {
                    base.IsSelected = value;
                    Locate(_isSelected, true);
                }
            }
        }

        /// <summary>
        /// Only a selected node reacts. It passes on the new auto-locate state with checkAutoLocate
        /// false, so the request is not checked against auto-locate again.
        /// </summary>
        public void Handle(LocateStateChangedMessage message)
        {
            if (IsSelected)
            {
                Locate(message.IsAutoLocateOn, false);
            }
        }

        private void Locate(bool locate, bool checkAutoLocate = true)
        {
            // If the model is not a discovered device model, no locate request is sent.
            var m = Model as IDiscoveredDeviceModel;
            if (m != null)
            {
                _locateHelper.LocateDevice(m.Address, locate, checkAutoLocate);
            }
        }

        /// <summary>
        /// The cached verbosity flag is updated only when the base reports that it changed.
        /// DisplayName is refreshed in every case.
        /// </summary>
        public void Handle(ApplicationPreferencesEvent message)
        {
            if (HasDeviceInfoVerbosityChanged)
            {
                _isDisplayingDeviceInfo = TeltaNexApplication.Preferences.AllowDeviceExplorerVerbosity;
            }
            NotifyOfPropertyChange(() => DisplayName);
        }

        public override string AdditionalNameInfo
        {
            get
            {
                var m = _model;
                if (m != null)
                {
                    var high = m.BoxNumHighDigit;
                    var low = m.BoxNumLowDigit;
                    var containerHigh = m.ContainerNumHighDigit;
                    var containerLow = m.ContainerNumLowDigit;
                    // Every one of the four digits must be set, meaning not -1. For example,
                    // container digits 1,2 and box digits 3,4 give "[12 34]". If any digit is -1
                    // the result is an empty string.
                    if (high != -1 && low != -1 && containerHigh != -1 && containerLow != -1)
                            return "[" + containerHigh.ToString() + containerLow.ToString() + " " + high.ToString() + low.ToString() + "]";
                }
                return string.Empty;
            }
        }
    }
}
