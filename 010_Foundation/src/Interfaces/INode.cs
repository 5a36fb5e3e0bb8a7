using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Marked Flags, yet the values run 0, 1, 2, so NotSupported is 0 and cannot be tested as a
    /// flag.
    /// </summary>
    [Flags]
    public enum MultipleIPEnabledStatus
    {
        /// <summary>
        /// The NIC's index on the Data.Proxies.NIC is not found in any of the two DHCP flags
        /// </summary>
        NotSupported,
        /// <summary>
        /// The NIC's index on the Data.Proxies.NIC is found in one of the two DHCP flags and its enabled value is false
        /// </summary>
        Disabled,
        /// <summary>
        /// The NIC's index on the Data.Proxies.NIC is found in one of the two DHCP flags and its enabled value is true
        /// </summary>
        Enabled
    }

    /// <summary>
    /// Raised with the node whose online status changed.
    /// </summary>
    public delegate void INodeOnlineStatusChangedHandler(INode node);

    /// <summary>
    /// A device node in the venue, combining its network, XML, naming, cut and copy and disposal
    /// contracts.
    /// </summary>
    public interface INode : IAddressableDevice, IVenueDevice, IVenueItem, ISimpleVenueItem, IHaveContainerType, INotifyPropertyChangedEx, IVisible, ICanCutAndCopy, INameable,
        IDisposable, ICanBeExported, IStreamXml, IParameterDatabaseDebug, IBasicDeviceInfo, IHaveVenueData, INodeOperations, INotifyPropertyChanged,
        IQueryFromXmlReason, NodeAddressAccessor, ISupportBLULink, ISupportLoadSaveDeviceFile, IHiQnetThing, IHaveKey<IVenueElementKey>, IHaveChildrenThatNeedSafeCutCheck
    {


        /// <summary>
        /// Used in Version Locking VenueFiles to enforce devices to be the same model.
        /// </summary>
        UInt16 ClassID { get; }
        /// <summary>
        /// 32-bit checksum of the node's state.
        /// </summary>
        UInt32 CalculateCheckSum();
        /// <summary>
        /// Sends presets as well only when told to.
        /// </summary>
        void SendData(bool sendPresets);
        bool SendPresets { get; set; }
        void RequestData();
        void UpdateAll();
        bool Busy { get; set; }
        /// <summary>
        /// Raised when the node goes online or offline.
        /// </summary>
        event INodeOnlineStatusChangedHandler INodeOnlineStatusChanged;
        event NodeDeviceLoadRequestHandler NodeDeviceLoadEvent;
        void SendNMVDAttributes();
        Boolean IsDisposed { get; } // VM is querying from model whether tile is disposed or not by this attribute

        /// <summary>
        /// Current state of the device.
        /// </summary>
        enDeviceState CurrentDeviceState { get; set; }

        /// <summary>
        /// This is the string that is used when loading post 5.2 files as an alternative to ProductName
        /// </summary>
        string ProductExtension { get; }

        /// <summary>
        /// Differentiates between Devices that use the original NetworkFile and ones that subclass it to 
        /// allow the transfer of files to other Devices
        /// </summary>
        Boolean SupportsDeviceFiles();

        /// <summary>
        /// whether is of compatible device class
        /// </summary>
        /// <param name="name">HiQnet DeviceClass name</param>
        /// <returns>
        /// true: if the model name of this device is exactly the same as the parameter
        /// false: otherwise
        /// </returns>
        bool IsClassCompatible(string name);

        Utilities.IQNetAddress IQAddress { get; }
        /// <summary>
        /// Finds the object at the given network address within this node.
        /// </summary>
        ISVParent FindObjectByAddress(Utilities.IQNetAddress addr);
        string GetDefaultFTPUsername();
        string GetDefaultFTPPassword();

        /// <summary>
        /// Passing true subscribes to event log info, false unsubscribes.
        /// </summary>
        void UpdateEventLogInfoSubscriptionState(bool subscribe);

        /// <summary>
        /// Gets or sets a value indicating whether device healing in progress or not
        /// </summary>
        bool IsDeviceHealingInProgress { get; set; }
        /// <summary>
        /// Refreshes the network info of the venue node.
        /// </summary>
        void UpdateVenueNodeNetInfo();

        /// <summary>
        /// Gets the device image for tree-view tile image
        /// </summary>
        System.Drawing.Image TreeViewImage { get; }
    }
}
