/*
 * A device view model that serves both hub nodes (class ID 200) and the devices that sit in a
 * hub's slots, and keeps the links between them in step with the network, the venue and the
 * property grid. Node events from the network (online, offline, match changes, address changes,
 * element removal) pass a hub's state on to the devices in its slots. Status state-variable events
 * from a hub fill its empty slots, reusing an existing venue device or creating one. Hub, slot and
 * band choices made in the property grid run through SelectedHUB, SlotIndex and SelectedBand into
 * UpdateAssociation and RemoveAllocateSlotIfAny, which call node operations from the factory and
 * publish DeviceAssociationChangedEvent. These paths share _hubSelected, _slotSelected,
 * _selectedBand and the hub item cache, and SlotIndex accepts a slot only after a band has been
 * chosen.
 */
namespace Venue.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Attributes;
    using Foundation.Events;
    using Foundation.Extensions;
    using Foundation.Interfaces;
    using Foundation.Interfaces.VELROVEL;
    using Foundation.Interfaces.Application;
    using Foundation.Interfaces.Factories;
    using Utilities;
    using TELTANEX.VALRIBEX.Controls;

    [UseView("DeviceView")]
    public class VELROVEL4DeviceViewModel : DeviceViewModel, IAKG4DeviceViewModel,
        IHandle<VELROVELStateVariableChangedEvent>, IHandle<ISessionChangedMessage>, IHandle<BandNameChanged>
    {
        /// <summary>
        /// Venue model used to find, create, insert and delete devices.
        /// </summary>
        private IVenueModel _venue;
        private IAKGPropertyItemFactory _propertyItemFactory;
        private readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
        /// <summary>
        /// Hub item chosen in the property grid, set by SelectedHUB and IsSelected and read by
        /// GetSlots, UpdateAssociation and RemoveHubAssociation.
        /// </summary>
        private IAKGPropertyItem _hubSelected;
        /// <summary>
        /// Slot item chosen in the grid; the SlotIndex getter returns it only while the device has
        /// no stored slot of its own.
        /// </summary>
        private IAKGPropertyItem _slotSelected;
        private bool _isAssociated;
        /// <summary>
        /// Set only for a model that is not class 200 and casts to IAKGNHNode; it stays null for
        /// hub view models.
        /// </summary>
        private IAKGNHNode device;
        private readonly IAKGNodeOperationFactory _velrovelNodeOpFactory;
        private ISessionData _session;
        private readonly ProductInfoCollection _prodInfoCollection;
        private readonly IGetVELROVELStorageInformation _velrovelStorageInfo;
        private bool _isHubSelected;
        /// <summary>
        /// Model address captured in the constructor; Handle compares an IAKGDevice's DomainAddress
        /// against it to pick out the state updates meant for this view model.
        /// </summary>
        private readonly ushort _deviceAddress;
        /// <summary>
        /// Cache of hub property items keyed by hub address, shared by GetHubs, GetPropertyItem,
        /// element removal and address changes.
        /// </summary>
        private  List<IAKGPropertyItem> _hubsPropertyItems = new List<IAKGPropertyItem>();
        /// <summary>
        /// GetSlots falls back to this list when no hub's slots can be resolved.
        /// </summary>
        private  List<IAKGPropertyItem> _selectedHubSlots = new List<IAKGPropertyItem>();
        private readonly IAKGDeviceModel _deviceModel;
        /// <summary>
        /// Backing value for SelectedBand; IsSelected writes it directly so that the setter's
        /// unlink and relink steps do not run.
        /// </summary>
        private string _selectedBand;
        private SelectableProperty _venueHubs;
        private SelectableProperty _slots;

        public VELROVEL4DeviceViewModel(IVenueDevice model,
                                               ISurface parent,
                                               IVenueViewModelFactory viewModelFactory,
                                               ISurfaceFactory surfaceFactory,
                                               IEventAggregator events,
                                               IControlPanelFactory controlPanelFactory,
                                               IRouteAudioDeviceHelper routeAudioDeviceHelper,
                                               ProductInfoCollection prodInfo,
                                               INodeAggregator nodeAggregator,
                                               IFormFactory formFactory,
                                               IStateMachine stateMachine,
                                               INodeEvents ncmEvents,
                                               IFTPClientFactory ftpClientFactory,
                                               INetworkSynchronizationVmFactory synchronizationVmFactory,
                                               IVenueModel venue,
                                               IDeviceStateMediator deviceStateMediator,
                                               IAKGNodeOperationFactory nodeOperationFactory,
                                               ISessionData session,
                                               IAKGSvRegistrar registrar,
                                               IGetVELROVELStorageInformation velrovelStorageinfo,
                                               IAKGPropertyItemFactory propertyItemFactory,
                                               IAKGDeviceModel deviceModel,
                                               IWpfDeviceScreenManager wpfDeviceScreenManager) : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator)
        {
            // These five subscriptions are undone in Dispose; each handler must be removed there
            // as well.
            ncmEvents.ElementRemoving += ncmEvents_ElementRemoving;
            ncmEvents.LegacyNodeAddressChanged += ncmEvents_NodeAddressChanged;
            ncmEvents.NodeOffline += ncmEvents_NodeOffline;
            ncmEvents.NodeOnline += ncmEvents_NodeOnline;
            ncmEvents.IsMatchedChanged += ncmEvents_IsMatchedChanged;
            this._velrovelStorageInfo = velrovelStorageinfo;
            this._venue = venue;
            this._velrovelNodeOpFactory = nodeOperationFactory;
            this._propertyItemFactory = propertyItemFactory;
            this._session = session;
            this._prodInfoCollection = prodInfo;
            _deviceModel = deviceModel;
            _wpfDeviceScreenManager = wpfDeviceScreenManager;
            // Built before the class check, so VenueHubs and SelectedHubSlots exist for hub and
            // slot view models alike.
            InitialiseSelectableProperties();
            // Any device that is not an VELROVEL4 node keeps IsHUB true, so the hub, slot and band
            // properties stay hidden for it.
            IsHUB = true;
            // This local shadows the device field, which is assigned only in the else branch
            // below.
            var device = _model as IAKG4Node;
            
            if (device != null)
            {
                this._deviceAddress = device.Address;
                // A class 200 node is handled as a hub: IsHUB becomes false, which the node and
                // state handlers require, and its address is registered with the registrar.
                if ((_model as IAKG4Node).ClassID == 200)
                {
                    IsHUB = false;
                    
                    registrar.Register((this._model as IAKG4Node).Address, 0);
                }
                else
                { 
                    this.device = this._model as IAKGNHNode;
                    // Band choices come from GetBands, which reads the device field, so BandName
                    // is created only on this slot-device path and is null for hubs.
                    this.BandName = new SelectableProperty(this, () => GetBands(), () => SelectedBand);
                }
            }
        }

        /// <summary>
        /// Builds the hub and slot pickers: hub options come from GetHubs and slot options from
        /// GetSlots, while the current values come from SelectedHUB and SlotIndex.
        /// </summary>
        void InitialiseSelectableProperties()
        {
            this._venueHubs = new SelectableProperty(this, () => GetHubs(), () => SelectedHUB);
            this._slots = new SelectableProperty(this, () => GetSlots(), () => SlotIndex);
        }

        
        /// <summary>
        /// Acts only when this view model is a hub and the node that came online is that hub; every
        /// venue device found in its slots is then marked matched and online.
        /// </summary>
        private void ncmEvents_NodeOnline(IDetectedNode node)
        {
            var _device = _model as IAKGHubNode;            
            if (_device != null && !this.IsHUB && _device.Address == node.NodeAddress)
            {
                // Only slots that hold a device count, and they are matched against venue devices
                // by address.
                var _velrovelNodes = _device.SlotItems.Where(n => n.Device != null).Select(n => n.Device);
                // Any matching venue device that is not an IAKGNHNode comes out null here and is
                // skipped by the check below.
                var _vDevices = from vNode in _nodeAggregator.Root.AllVenueDevices
                                where vNode is INode && _velrovelNodes.Any(nd => nd.Address == (vNode as INode).Address)
                                select vNode as IAKGNHNode;
                foreach (var vd in _vDevices)
                {
                    if (vd != null)
                    {
                        (vd).IsMatched = true;
                        (vd).Online = true;
                        this.NotifyOfPropertyChange(() => this.IPAddress);
                        NotifyOfPropertyChange(() => this.ShowOffline);
                        NotifyOfPropertyChange(() => this.Online);
                    }
                }

            }
        }
        private void ncmEvents_IsMatchedChanged(IAddressableDevice node)
        {
            var _device = _model as IAKGHubNode;
            // Reacts only when this view model is a hub and the node whose match state changed is
            // that hub; each receiver in its slots is then matched and online with it, or
            // unmatched and offline with it.
            if (_device != null && !this.IsHUB && _device.Address == node.Address)
            {
                var _velrovelNodes = _device.SlotItems.Where(n => n.Device != null).Select(n => n.Device);
                var _vDevices = from vNode in _nodeAggregator.Root.AllVenueDevices
                                where vNode is INode && _velrovelNodes.Any(nd => nd.Address == (vNode as INode).Address)
                                select vNode as IAKGNHNode;
                foreach (var vd in _vDevices)
                {
                    if (vd != null)
                    {
                        (vd).IsMatched = node.IsMatched;
                        (vd).Online = node.IsMatched;
                        // These notifications are for this hub view model's own properties and are
                        // raised once for each slot device updated.
                        this.NotifyOfPropertyChange(() => this.IPAddress);
                        NotifyOfPropertyChange(() => this.ShowOffline);
                        NotifyOfPropertyChange(() => this.Online);
                    }
                }

            }
        }
        /// <summary>
        /// Counterpart of the online handler: when this hub goes offline, each venue device in its
        /// slots is marked offline and unmatched.
        /// </summary>
        private void ncmEvents_NodeOffline(IDetectedNode node)
        {
            var _device = _model as IAKGHubNode;
            if (_device != null && !this.IsHUB && _device.Address == node.NodeAddress)
            {
                var _velrovelNodes = _device.SlotItems.Where(n => n.Device != null).Select(n => n.Device);
                var _vDevices = from vNode in _nodeAggregator.Root.AllVenueDevices
                                where vNode is INode && _velrovelNodes.Any(nd => nd.Address == (vNode as INode).Address)
                                select vNode as IAKGNHNode;
                foreach (var vd in _vDevices)
                {
                    if (vd != null)
                    {
                        (vd).Online = false;
                        (vd).IsMatched = false;
                        this.NotifyOfPropertyChange(() => this.IPAddress);
                        NotifyOfPropertyChange(() => this.ShowOffline);
                        NotifyOfPropertyChange(() => this.Online);
                    }
                }
            }
        }
        /// <summary>
        /// Runs for every removed venue item; it clears slot links that point at a removed slot
        /// device, or tears down every slot of a removed hub.
        /// </summary>
        private void ncmEvents_ElementRemoving(IVenueItem item)
        {
            try
            {
                if (item is INode)
                {
                    // The removed node is looked up again by address; when it resolves to neither
                    // a slot device nor a hub, nothing happens.
                    var _velrovelDevice = FindVELROVELDevice((item as INode).Address);
                    var vd = _velrovelDevice as IAKGNHNode;
                    var hub = _velrovelDevice as IAKGHubNode;
                    if (vd != null)
                    {
                        // A removed slot device is cleared from its hub's slot with the RemoveIcon
                        // operation.
                        RemoveVD(vd, true);
                    }
                    if (hub != null)
                    {
                        // For a removed hub, each device in its slots is detached; if the venue
                        // still holds it by key, its channel is removed and it is deleted from the
                        // venue, and the slot is then emptied.
                        this._deviceModel.RemoveHub(hub.Address);
                        hub.SlotItems.ForEach(de =>
                        {
                            if (de.Device != null)
                            {
                                (de.Device as IAKGNHNode).AssociatedHubAddress = 0;
                                var tDevice = _venue.Find(de.Device.Key);
                                if (tDevice != null)
                                {
                                    this._deviceModel.RemoveChannel(de.Device.Address);
                                    _venue.RemoveAndDeleteDevice(de.Device.Key);
                                }
                                de.Device = null;
                            }
                        }
                        );
                        // The hub's property item is dropped from the cache so that the hub
                        // pickers no longer offer it.
                        _hubsPropertyItems.RemoveAll(_hub => _hub.Device.Address == hub.Address);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the removal itself goes on.
                LogException(ex);
            }
        }

        /// <summary>
        /// Detaches a slot device from its hub: it removes the matching channel, clears the slot
        /// with the RemoveIcon or RemoveSlot operation, and resets the device's hub address.
        /// </summary>
        private void RemoveVD(IAKGNHNode device, bool removeIcon)
        {
            IAKGHubNode hub;
            IAKGPropertyItem slotItem;
            // A hub address of 0 means the device is not associated, so nothing is done; the
            // address is also kept when no hub with that address is found.
            if (device.AssociatedHubAddress != 0)
            {
                hub = this.FindHUBFromAddress(device.AssociatedHubAddress);
                if (hub != null)
                {
                    // The slot is found by equality with the device; if no slot holds it, only the
                    // hub address is reset below.
                    slotItem = hub.SlotItems.Where(kvp => kvp.Device != null && kvp.Device.Equals(device)).FirstOrDefault();
                    if (hub != null && slotItem != null)
                    {
                        // A channel is removed only when one has this device's address as its
                        // domain address.
                        if (this._deviceModel.AllChannels.Any(d => d.DomainAddress == device.Address))
                        {
                            this._deviceModel.RemoveChannel(device.Address);
                        }
                        try
                        {
                            // Element removal passes true and the SelectedBand setter passes
                            // false; the slot ID is narrowed to a byte for the operation.
                            if (removeIcon)
                            {
                                this._velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.RemoveIcon).Visit(hub, (byte)slotItem.ID);
                            }
                            else
                            {
                                this._velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.RemoveSlot).Visit(hub, (byte)slotItem.ID);
                            }
                        }
                        catch (Exception __ex)
                        {
                            // A failed node operation is logged, and the slot is still emptied
                            // below so the model does not keep a stale link.
                            LogException(__ex);
                        }
                        slotItem.Device = null;
                    }
                    device.AssociatedHubAddress = 0;
                }
            }
        }

        /// <summary>
        /// Hub items use the hub address as their ID, so the entry for the old address is dropped
        /// and GetHubs adds it again under the new address on its next call.
        /// </summary>
        private void ncmEvents_NodeAddressChanged(ushort nodeAddressOld, ushort nodeAddressNew)
        {

            _hubsPropertyItems.RemoveAll(g => g.ID == nodeAddressOld);
            if (device != null && device.AssociatedHubAddress == nodeAddressOld)
            {
                (device).AssociatedHubAddress = nodeAddressNew;
            }
        }
        /// <summary>
        /// Logs an exception together with the file, method and line of the code that called this
        /// helper.
        /// </summary>
        private static void LogException(Exception ex)
        {
            var st = new System.Diagnostics.StackTrace(0, true);
            // Frame 0 is this method, so frame 1 is its caller; the file name and line number come
            // from debug symbols, and without them they are null and 0.
            var sf = st.GetFrame(1);
            string ErrorMsg = sf.GetFileName() + " - " + sf.GetMethod() + " (Line: " + sf.GetFileLineNumber() + "): " + ex.Message;

            EventLog.TeltaNexLog.Log(0, EventLog.logType.Information, EventLog.logCategory.VenueTree, EventLog.logPriority.Normal, DateTime.Now, "Error at VELROVEL Device Venue", ErrorMsg);
        }
        /// <summary>
        /// Returns the bands stored for this device's class ID; one device name is looked up with
        /// class 100001 in place of its own class ID. It reads the device field, so it needs a
        /// slot-device view model.
        /// </summary>
        IEnumerable<object> GetBands()
        {
             int deviceClass = device.ClassID;
            if(device.Name=="SST4500")
            {
                deviceClass = 100001;
            }
            var bands = _velrovelStorageInfo.GetDeviceBands(deviceClass);
            return bands;
        }



        /// <summary>
        /// Adds an item to the cache for each venue device of class 200, skipping IDs already
        /// present. For example, hubs at addresses 10 and 11 give items 10 and 11, and a second
        /// call adds nothing.
        /// </summary>
        IEnumerable<IAKGPropertyItem> GetHubs()
        {
            foreach (var vNode in _nodeAggregator.Root.AllVenueDevices)
            {
                if (vNode.ProductInfo.NodeClassID == 200)
                {
                    var _item = this._propertyItemFactory.CreatePropertyItem((int)(vNode as INode).Address, VELROVELPropertyType.AKGHUB, vNode as IAKG4Node);
                    if (!((_hubsPropertyItems).Any(i => i.ID == _item.ID)))
                        this._hubsPropertyItems.Add(_item);
                }
            }
            // While the device state is Syncing or Discovering, hubs that are online or discovered
            // are taken out of the offered list.
            if (this.DeviceStateMediator.DeviceState == DeviceStateType.Syncing || this.DeviceStateMediator.DeviceState == DeviceStateType.Discovering)
            {
                this._hubsPropertyItems.RemoveAll(r => r.Device.Online || r.Device.IsDiscovered);
            }
            // Returns the cache itself, so the caller sees any later changes made to it.
            return _hubsPropertyItems;
        }
        /// <summary>
        /// Offers the slots of the selected hub only when a hub is selected, this is a slot-device
        /// view model and the hub is still in the venue; otherwise it offers the fallback list.
        /// </summary>
        IEnumerable<IAKGPropertyItem> GetSlots()
        {
            if (_hubSelected != null)
            {
                if (device != null)
                {
                    var _hub = FindHUBFromAddress(_hubSelected.Device.Address);
                    if (_hub != null)
                    {
                        return _hub.SlotItems;
                    }
                }
            }
            return _selectedHubSlots;


        }
        IAKGHubNode FindHUBFromAddress(ushort address)
        {
            return this.FindVELROVELDevice(address) as IAKGHubNode;
        }
        /// <summary>
        /// Returns the first venue node with this address, or null when there is none or it is not
        /// an IAKG4Node.
        /// </summary>
        IAKG4Node FindVELROVELDevice(ushort address)
        { 
            var qry = from node in _nodeAggregator.Root.AllVenueDevices
                      where node is INode && (node as INode).Address == address
                      select node;
            return qry.FirstOrDefault() as IAKG4Node;
        }

        void UpdateAssociation()
        {
            // Expects a selected hub; a null _hubSelected throws here, and a hub no longer in the
            // venue links nothing.
            var hub = this.FindHUBFromAddress(_hubSelected.Device.Address);
            // The device's current slot is freed and any other occupant is evicted from the chosen
            // slot before the new link is written.
            RemoveAllocateSlotIfAny(hub);
            if (hub != null && _slotSelected != null)
            {
                // The slot, the hub address, the slot item and the band are all stored on the
                // device, and then the Add operation is sent with the model's address.
                hub.SlotItems.Where(i => i == _slotSelected).FirstOrDefault().Device = device;
                device.AssociatedHubAddress = hub.Address;
                device.SlotIndex = _slotSelected;
                device.BandVariantInformation = SelectedBand;
                _velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.Add).Visit(device, (_model as IAKG4Node).Address);
                if (hub != null)
                {
                    _events.Publish(new DeviceAssociationChangedEvent()
                    {
                        IsAssociated = true,
                        Key = hub.Key
                    });
                }
            }
        }

        /// <summary>
        /// Frees the device's own slot on the given hub and evicts whatever device occupies the
        /// chosen slot, sending a RemoveSlot operation for each of them.
        /// </summary>
        void RemoveAllocateSlotIfAny(IAKGHubNode hub)
        {
            if (hub != null)
            {
                // The device's stored slot ID is narrowed to a byte for the operation, so an ID of
                // 3 is sent as slot 3.
                if (device.SlotIndex != null)
                {
                    int index = device.SlotIndex.ID;
                    _velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.RemoveSlot).Visit(hub, (byte)index);
                }

                device.SlotIndex = null;
                // An occupant of the chosen slot loses its hub address and slot item before the
                // slot is cleared.
                if (_slotSelected != null && _slotSelected.Device != null)
                {
                    var d = (_slotSelected.Device as IAKGNHNode);
                    if (d != null)
                    {
                        d.AssociatedHubAddress = 0;
                        d.SlotIndex = null;
                    }
                    this._velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.RemoveSlot).Visit(hub, (byte)_slotSelected.ID);
                    _slotSelected.Device = null;
                }
            }
        }
        /// <summary>
        /// Frees the slots tied to the currently selected hub and announces that the hub is no
        /// longer associated; SelectedHUB calls it before it replaces _hubSelected.
        /// </summary>
        void RemoveHubAssociation()
        {
            if (_hubSelected != null)
            {
                IAKGHubNode hub;
                hub = this.FindHUBFromAddress(_hubSelected.Device.Address);
                if (hub != null)
                {
                    this.RemoveAllocateSlotIfAny(hub);
                    _events.Publish(new DeviceAssociationChangedEvent()
                    {
                        IsAssociated = false,
                        Key = hub.Key
                    });
                }
            }
        }

        /// <summary>
        /// Puts a device into a hub slot reported by a state variable, either reusing an existing
        /// venue device or creating a new one, then sends Add_Slot_Icon and returns the device,
        /// which may be null.
        /// </summary>
        private IVenueDevice AddDeviceAndInjectEventAggregator(IAKGSVObject obj, IAKGHubNode hub)
        {
            try
            {
                // The slot index is SVID minus 4, so SVID 6 gives slot 2; a result outside 0–255
                // makes Convert.ToByte throw.
                var tempslotIndex = Convert.ToByte(obj.Address.SVID - 4);
                ushort deviceaddress = 0;
                ushort DeviceHiqNetAddress;
                ushort slotindex ;
                var operation = _velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.Association);

                // The Association operation reports whether the device is known and returns,
                // through its out values, its network address, its slot index and a hub address.
                bool isResult = operation.Visit(hub, tempslotIndex, obj, out DeviceHiqNetAddress,out slotindex, out deviceaddress);
                IVenueDevice vDevice = null;
                ushort nodeClassId = 0;
                if (isResult) //// found in AllNodes
                {
                     vDevice = FindExistingVenueDevice(DeviceHiqNetAddress);
                    if (vDevice != null)
                    {
                        nodeClassId = vDevice.ProductInfo.NodeClassID;
                        (vDevice as INode).IsMatched = true;
                        (vDevice as INode).Online = true;
                        (vDevice as IAKGNHNode).AssociatedHubAddress = deviceaddress;
                        // An existing device is matched, set online, given the returned hub
                        // address and placed in the slot at the returned index.
                        hub.SlotItems[slotindex].Device = (vDevice as IAKGNHNode);
               
                    }
                }
                else
                { ///// not found, need to create a look a like device if not exists in venue
                    // New devices are inserted under the hub's parent in the venue.
                    var key = hub.Parent.Key;
                    // The unit value selects the class ID and the product class name for the new
                    // device; any other value leaves the device null and the class ID 0.
                    switch ((byte)obj.UnitValue)
                    {
                        case (byte)VELROVELEequalizerType.AKGD240X:
                            nodeClassId = 206;
                            vDevice = GetVenueDevice("DSR700", key);
                            break;
                        case (byte)VELROVELEequalizerType.AKGD160X:
                            nodeClassId = 205;
                            vDevice = GetVenueDevice("SR4500", key);
                            break;
                        case (byte)VELROVELEequalizerType.AKGD105X:
                            nodeClassId = 202;
                            vDevice = GetVenueDevice("SST4", key);
                            break;
                        case (byte)VELROVELEequalizerType.AKGD310X:
                            nodeClassId = 201;
                            vDevice = GetVenueDevice("SR4000", key);
                            break;
                        default:
                            break;
                    }
                }
                // A created IAKG4Node supplies its own address; in every other case the address
                // returned by the Association operation is used.
                ushort hardwareaddress = 0;
                if (vDevice is IAKG4Node)
                {
                    hardwareaddress = (vDevice as IAKG4Node).Address;
                    
                }
                else
                {
                    hardwareaddress = DeviceHiqNetAddress;
                }

                _velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.Add_Slot_Icon)
                                 .Visit(nodeClassId, hub, tempslotIndex,  hardwareaddress);
                return vDevice;
            }
            catch (Exception)
            {
                // Exceptions reach the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Returns the first IAKGNHNode of an accepted class whose address equals the given
        /// address, or null when none does.
        /// </summary>
        private IVenueDevice FindExistingVenueDevice(ushort domainaddress)
        {
            foreach (var vdevice in _nodeAggregator.Root.AllVenueDevices)
            {
                if (vdevice is IAKGNHNode)
                {
                    // Classes 200, 201, 202, 205, 206 and 207 are searched.
                    if (vdevice.ProductInfo.NodeClassID == 200 ||
                        vdevice.ProductInfo.NodeClassID == 201 ||
                        vdevice.ProductInfo.NodeClassID == 202 ||
                        vdevice.ProductInfo.NodeClassID == 207 ||
                        vdevice.ProductInfo.NodeClassID == 205 ||
                        vdevice.ProductInfo.NodeClassID == 206)
                    {
                        IAKGNHNode device = vdevice as IAKGNHNode;
                        // The whole venue address is compared with the domain address.
                        if (device != null && device.Address == domainaddress)
                        {
                            return vdevice;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Creates a venue device from the product info registered for the class name and inserts
        /// it under the given key, or under the model's parent when the key is null. The new device
        /// is then marked matched and online.
        /// </summary>
        private IVenueDevice GetVenueDevice(string name, IVenueElementKey key = null)
        {
            IProductInfo info = this._prodInfoCollection.GetProdInfoFromClassName(name);
            if (key == null)
            {
                key = this._model.Parent.Key;
            }
            var result = this._venue.CreateAndInsertDevice(info, key);
            (result as INode).IsMatched = true;
            (result as INode).Online = true;
            return result;
        }
        /// <summary>
        /// The base class is disposed first, and then the five handlers added in the constructor
        /// are removed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this._ncmEvents.ElementRemoving -= this.ncmEvents_ElementRemoving;
            this._ncmEvents.LegacyNodeAddressChanged -= this.ncmEvents_NodeAddressChanged;
            this._ncmEvents.NodeOffline -= this.ncmEvents_NodeOffline;
            this._ncmEvents.NodeOnline -= this.ncmEvents_NodeOnline;
            this._ncmEvents.IsMatchedChanged -= this.ncmEvents_IsMatchedChanged;
        }
        public void Handle(VELROVELStateVariableChangedEvent message)
        {
            var obj = message.SVObject;
            // State variables whose unit value byte is 0, 63 or 224 are ignored.
            switch ((byte)obj.UnitValue)
            {
                case 0:
                case 63:
                case 224:
                    return;
            }
            // Only Status changes are handled, and other change types are dropped.
            if (obj.Type == eSvChangeType.Status)
            {
                if (obj.Device is IAKGHubNode && !this.IsHUB)
                {
                    var hub = obj.Device as IAKGHubNode;
                    // The slot index comes from SVID minus 4 here as well, so SVID 5 addresses
                    // slot 1.
                    byte _slotIndex = Convert.ToByte(obj.Address.SVID - 4);
                    var _item = hub.SlotItems.FirstOrDefault(i => i.ID == _slotIndex);
                    // An empty slot is filled by AddDeviceAndInjectEventAggregator, and the device
                    // it returns is linked both ways to the slot and the hub.
                    if (_item != null && _item.Device == null)
                    {
                        var d = AddDeviceAndInjectEventAggregator(obj, hub);
                        if (d != null)
                        {
                            IAKG4Node device = d as IAKG4Node;
                            _item.Device = device;
                            (device as IAKGNHNode).SlotIndex = _item;
                            (device as IAKGNHNode).AssociatedHubAddress = hub.Address;
                        }
                    }
                    else if (_item != null)
                    {
                        // Reached when the slot already holds a device; without a matching venue
                        // device nothing is marked.
                        var _vDevices = from vNode in _nodeAggregator.Root.AllVenueDevices
                                        where vNode is INode && _item.Device.Address == (vNode as INode).Address
                                        select vNode as IAKGNHNode;
                        var first = _vDevices.FirstOrDefault();
                        if (first != null)
                        {
                            first.IsMatched = true;
                            first.Online = true;
                        }
                    }
                }
                else if (obj.Device is IAKGDevice)
                {
                    var dev = obj.Device as IAKGDevice;
                    if (dev.DomainAddress == this._deviceAddress)
                    {
                        // The text before the first '-' is removed together with the dash, so
                        // "P-Q-R" becomes "Q-R"; a name without a dash is kept whole.
                        string dataType = dev.BandName.Split(new char[] { '-' }).FirstOrDefault();
                        // This goes through the SelectedBand setter, which can unlink the device
                        // and relink it while it is offline.
                        SelectedBand = (dev.BandName).Replace(dataType + "-", "");
                        var hub = FindHUBFromAddress(dev.HUBAddress);
                        // FindHUBFromAddress returns null when no hub has that address; the
                        // selected hub is then left as it is.
                        if (hub != null)
                            SelectedHUB = GetPropertyItem(hub.Address, "HUB");
                    }
                }
            }

        }
        /// <summary>
        /// Opens the device screen for a slot device that is linked to a hub, or for a hub with at
        /// least one occupied slot; otherwise it creates a warning dialog.
        /// </summary>
        public override void ShowDeviceView()
        {
            var device = this._model as IAKGNHNode;
            IAKGHubNode hub = _model as IAKGHubNode;
            if (device != null)
            {
                var hubVar = FindHUBFromAddress(device.AssociatedHubAddress);
                if (hubVar != null)
                {
                    // Slot IDs start at 0, so the screen opens when any slot of the hub holds
                    // this device.
                    if (hubVar.SlotItems.Any(d => d.Device == device))
                        CreateAndShowScreen();
                }
                else
                {
                    new Dialog<Answer>(DialogType.Warning,
                        "Missing VELROVEL Wireless Device <--> HUB Association!",
                        "Please associate this device to HUB. \nChoose HUB and Slot from Property Window",
                        new[] { Answer.OK });
                }
            }
            // A hub at address 0 gets neither the screen nor the dialog.
            if (hub != null && hub.Address != 0)
            {
                var isChildExists = (hub.SlotItems.Any(i => i.Device != null));
                if (isChildExists)
                {
                    CreateAndShowScreen();
                }
                else
                {
                    new Dialog<Answer>(DialogType.Warning,
                        "Missing VELROVEL Wireless Device <--> HUB Association!",
                        "Please associate device to this HUB.",
                        new[] { Answer.OK });
                }
            }
        }

        private void CreateAndShowScreen()
        {
            this._wpfDeviceScreenManager.FindOrCreateVELROVELScreen(ScreenMode.Control);
        }
        #region Properties

        /// <summary>
        /// Slot devices never offer address editing.
        /// </summary>
        public override bool IsDeviceAddressEditable
        {
            get
            {
                if (_model as IAKGNHNode != null)
                {
                    return false;
                }
                return base.IsDeviceAddressEditable;
            }
        }
        /// <summary>
        /// Slot devices show an empty network address.
        /// </summary>
        public override string HiQNetAddress
        {
            get
            {
                var device = _model as IAKGNHNode;
                if (device != null)
                {
                    return "";
                }
                return base.HiQNetAddress;
            }
            set
            {
                base.HiQNetAddress = value;
            }
        }
        public override string IPAddress
        {
            get
            {
                var device = _model as IAKGNHNode;
                if (device != null)
                {
                    return "";
                }
                return base.IPAddress;
            }
        }

        /// <summary>
        /// No device can be deleted while the device state is Running.
        /// </summary>
        public override bool CanDelete
        {
            get
            {
                if (this.DeviceStateMediator.DeviceState == DeviceStateType.Running)
                {
                    return false;
                }
                else
                {
                    return base.CanDelete;
                }
            }
        }
        /// <summary>
        /// While the device state is Running, a slot device's menu omits Cut, Copy and Delete; a
        /// new read-only wrapper is built on each get.
        /// </summary>
        public override ReadOnlyObservableCollection<IMenuItemViewModel> ContextMenuItems
        {
            get
            {
                if (this.DeviceStateMediator.DeviceState == DeviceStateType.Running)
                {
                    var device = _model as IAKGNHNode;
                    if (device != null)
                    {
                        var filteredItems = new BindableCollection<IMenuItemViewModel>(_contextMenuItems.Where(item => item.Header != "Cut" && item.Header != "Copy" && item.Header != "Delete"));
                        // When filtering leaves an item with an empty header at the front, that
                        // item is removed too.
                        if (filteredItems.Any() && filteredItems[0].Header == string.Empty)
                        {
                            filteredItems.RemoveAt(0);
                        }
                        return new ReadOnlyObservableCollection<IMenuItemViewModel>(filteredItems);
                    }
                }
                return base.ContextMenuItems;
            }
        }

        #region Associated Hub

        /// <summary>
        /// Options come from GetHubs; editing needs the conditions checked by IsConfigureEnabled.
        /// </summary>
        [SituationalVisibility("IsHUB")]
        [Category("General")]
        [PropertyOrder(1)]
        [DisplayName("Associated Hub")]
        [Description("Select Slot for the device")]
        [SituationalReadonly("IsConfigureEnabled")]
        public SelectableProperty VenueHubs
        {
            get { return _venueHubs; }
            set
            {
                _venueHubs = value;
            }
        }
        #endregion

        #region Associated Hub Slots

        /// <summary>
        /// Options come from GetSlots; editing also needs a selected hub, as IsConfigureSlotEnabled
        /// checks.
        /// </summary>
        [Category("General")]
        [PropertyOrder(2)]
        [DisplayName("Associated Hub Slots")]
        [Description("Select Slot for the device")]
        [SituationalVisibility("IsHUB")]
        [SituationalReadonly("IsConfigureSlotEnabled")]
        public SelectableProperty SelectedHubSlots
        {
            get
            {
                return _slots;
            }
            set
            {
                _slots = value;
            }
        }

        #endregion

        #region BandVariant
        /// <summary>
        /// Assigned only in the constructor for slot devices, so it is null for hub view models.
        /// </summary>
        [Category("General")]
        [PropertyOrder(3)]
        [DisplayName("Band Variant")]
        [Description("Band Variant Information")]
        [SituationalReadonly("IsConfigureEnabled")]
        [SituationalVisibility("IsHUB")]
        public SelectableProperty BandName { get; set; }

        /// <summary>
        /// Changing the band of an offline slot device frees its slot, stores the band on the
        /// device, and links it again when a hub and a slot are both chosen.
        /// </summary>
        [Browsable(false)]
        public string SelectedBand
        {
            get
            {
                return _selectedBand;
            }
            set
            {
                if (value != _selectedBand)
                {
                    var device = _model as IAKGNHNode;
                    // Online devices skip the unlink and relink steps, and only their band name
                    // changes.
                    if (device != null && !device.Online)
                    {
                        RemoveVD(device, false);
                    }
                    _selectedBand = value;
                    if (device != null)
                        device.BandName = value;
                    // For example, changing the band from A to B while offline with a hub and slot
                    // chosen frees the slot and then adds the device again with band B.
                    if (this._hubSelected != null && this._slotSelected != null && device != null && !device.Online)
                    {
                        UpdateAssociation();
                    }
                }
            }
        }
        #endregion
        [Browsable(false)]
        public bool IsHUB { get; set; }

        /// <summary>
        /// Editing needs a state other than Running, at least one offered hub, and this view model
        /// as the only selected device.
        /// </summary>
        [Browsable(false)]
        public bool IsConfigureEnabled
        {
            get
            {
                return (this.DeviceStateMediator.DeviceState != DeviceStateType.Running
                    && VenueHubs.ItemsSource.Any()
                    && IsOnlyThisDeviceSelected);
            }
        }
        [Browsable(false)]
        public bool IsConfigureSlotEnabled
        {
            get
            {
                return (this.DeviceStateMediator.DeviceState != DeviceStateType.Running
                    && VenueHubs.ItemsSource.Any()
                    && IsOnlyThisDeviceSelected
                    && this.SelectedHUB != null);
            }
        }

        /// <summary>
        /// True only when exactly one leaf device is selected and that device is this view model.
        /// </summary>
        [Browsable(false)]
        private bool IsOnlyThisDeviceSelected
        {
            get
            {
                var selectedDevices = _parent.GetSelectedLeafItems().OfType<IDeviceViewModel>();
                if (selectedDevices.Count() != 1)
                {
                    return false;
                }
                var deviceDetails =
                    selectedDevices.SingleOrDefault(device => device is IAKG4DeviceViewModel);
                return deviceDetails != null && deviceDetails.Equals(this);
            }
        }

        /// <summary>
        /// A change first removes the association of the previous hub, then stores the new item and
        /// refreshes the slot picker.
        /// </summary>
        [Browsable(false)]
        public IAKGPropertyItem SelectedHUB
        {
            get
            {
                return _hubSelected;
            }
            set
            {
                var preValue = _hubSelected;
                if (value != preValue)
                {
                    // This must run before the field is replaced, because RemoveHubAssociation
                    // reads the previous hub from _hubSelected.
                    this.RemoveHubAssociation();
                    this._hubSelected = value;
                    if (this._hubSelected != null)
                    {
                        Utilities.TeltaNexApplication.PropertyGrid.RefreshProperty(this, "SelectedHubSlots");
                    }
                }
            }
        }

        /// <summary>
        /// Shows the device's stored slot when it has one; setting a slot links the device at once
        /// through UpdateAssociation.
        /// </summary>
        [Browsable(false)]
        public IAKGPropertyItem SlotIndex
        {
            get
            {
                if (device.SlotIndex != null)
                {
                    return device.SlotIndex;
                }
                return _slotSelected;
            }
            set
            {
                if (_slotSelected != value)
                {
                    // A slot is accepted only after a band is set; otherwise a warning dialog is
                    // created and the choice is dropped.
                    if (this.SelectedBand != null)
                    {
                        _slotSelected = value;
                        this.UpdateAssociation();
                    }
                    else
                    {
                        new Dialog<Answer>(DialogType.Warning,
                            "Missing Device Band Type !",
                            "Please select band type for this device. \nChoose from Property Window",
                            new[] { Answer.OK });
                    }
                }
            }
        }
        /// <summary>
        /// Each selection change reloads the band, hub and slot from the device model and then
        /// refreshes the grid.
        /// </summary>
        [Browsable(false)]
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
                if (device != null)
                {
                    this._selectedBand = device.BandName;
                    // Only an empty band is replaced with the first stored band; a null band is
                    // left as it is.
                    if (string.Empty == SelectedBand)
                    {
                        var defaultValue = GetBands().FirstOrDefault();
                        if(defaultValue!=null)
                        this._selectedBand = defaultValue.ToString();
                    }
                    var hub = FindHUBFromAddress(device.AssociatedHubAddress);
                    if (hub != null)
                    {
                        // GetPropertyItem rebuilds the hub cache, so the selected item comes from
                        // a fresh scan.
                        this._hubSelected = GetPropertyItem(device.AssociatedHubAddress, "HUB");
                        // A slot already chosen in this view model is kept, and otherwise the
                        // device's stored slot is used.
                        if (this._slotSelected == null)
                            this._slotSelected = device.SlotIndex;
                        if (this._slotSelected != null)
                        {
                            var i = hub.SlotItems.Where(item => item.ID == this._slotSelected.ID).FirstOrDefault();
                            if (i != null && i.Device as IAKGNHNode == this.device)
                            {
                                IVenueElementKey key = hub.Key;
                                // IsAssociated carries the current selection state, so deselecting
                                // the device publishes false for its hub.
                                _events.Publish(new DeviceAssociationChangedEvent() { IsAssociated = this._isSelected, Key = key });
                            }
                        }
                    }
                    else
                    {
                        // A device with no resolvable hub has both choices cleared.
                        this._hubSelected = null;
                        this._slotSelected = null;
                    }
                }
                NotifyOfPropertyChange(() => IsOnlyThisDeviceSelected);
                NotifyOfPropertyChange(() => IsConfigureEnabled);
                Utilities.TeltaNexApplication.PropertyGrid.RefreshGrid();
            }
        }
        /// <summary>
        /// Clears and rebuilds the hub cache through GetHubs, then returns the hub item with the
        /// given ID or null.
        /// </summary>
        private IAKGPropertyItem GetPropertyItem(int id, string type)
        {
            IAKGPropertyItem selectedValue = null;
            this._hubsPropertyItems.Clear();
            if (_hubsPropertyItems.Count == 0)
                GetHubs();
            selectedValue = (_hubsPropertyItems.Where(_hub => _hub.ID == id).Select(_hub => _hub)).FirstOrDefault();
            if (selectedValue != null)
                return selectedValue;
            else return null;
        }
        [Browsable(false)]
        public bool IsHubSelected
        {
            get
            {
                return _isHubSelected;
            }
            set
            {
                _isHubSelected = value;
            }
        }
        /// <summary>
        /// Setting it raises a change notification for IsAssociationOn.
        /// </summary>
        [Browsable(false)]
        public bool IsHubAssociated
        {
            get
            {
                return _isAssociated;
            }
            set
            {
                _isAssociated = value;
                NotifyOfPropertyChange(() => IsAssociationOn);
            }
        }

        /// <summary>
        /// True only when the device is associated and not selected.
        /// </summary>
        [Browsable(false)]
        public override bool IsAssociationOn
        {
            get
            {
                if (_isSelected)
                    return false;
                if (!_isAssociated)
                    return false;
                return true;
            }
        }
        #endregion

        /// <summary>
        /// A single General category is returned.
        /// </summary>
        public IList<string> GetPropertyCategories()
        {
            var result = new List<string>()
            { 
            TeltaNexStrings.PROPERTY_CATEGORY_GENERAL 
            };
            return result;
        }
        /// <summary>
        /// A band change reported for this slot device's address is applied through the
        /// SelectedBand setter, with its unlink and relink steps.
        /// </summary>
        public void Handle(BandNameChanged message)
        {
            var device = _model as IAKGNHNode;
            if (device != null && device.Address == message.DeviceAddress)
                SelectedBand = message.Name;
        }

        #region ignored properties
        /// <summary>
        /// Forwards the explicit interface member to the base display options.
        /// </summary>
        [Browsable(false)]
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get
            {
                return base.DisplayOptionsProxy;
            }
            set
            {
                base.DisplayOptionsProxy = value;
            }
        }
        #endregion
    }
}
