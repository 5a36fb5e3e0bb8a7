/*
 * Represents a wireless hub on the venue surface and keeps its slots in step with the devices
 * attached to it. Construction registers the hub's address, builds a slot list from the hub's slot
 * items and subscribes to element-removal events; Dispose unsubscribes. Handle reacts to
 * auto-notified state variable changes from a hub, where SVID minus 4 picks the slot. An empty
 * slot receives a found or newly created device through AddDeviceAndInjectEventAggregator, and an
 * occupied slot's device is marked matched and online. When the hub itself is removed, each
 * slotted device is detached and deleted from the venue.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.VELROVEL;
using Foundation.Interfaces.Factories;
using Utilities;
using System.Linq;
using PMComponents;
using System;
using System.Collections.Generic;



namespace Venue.ViewModels
{
	[UseView("DeviceView",false)]
	public class VELROVELHubDeviceViewModel : DeviceViewModel, IAKGHubDeviceViewModel
	{
		#region Fields

		private readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
		private readonly IAKGDeviceModel _deviceModel;
		private readonly IVenueModel _venue;
		private readonly IAKGNodeOperationFactory _velrovelNodeOpFactory;
		private readonly ProductInfoCollection _prodInfoCollection;
		private String _currentSlot;
		private SelectableProperty _slots;
		/// <summary>
		/// Null when the model is not an IAKGHubNode; ShowDeviceView reports that case with a
		/// warning.
		/// </summary>
		private IAKGHubNode device;
		private Boolean _isHubSelected;
		/// <summary>
		/// Backs IsHubAssociated and is one of the two inputs of IsAssociationOn.
		/// </summary>
		private Boolean _isAssociated;
		#endregion
		public VELROVELHubDeviceViewModel(IVenueDevice model, ISurface parent,
			IVenueViewModelFactory viewModelFactory,
			ISurfaceFactory surfaceFactory, IEventAggregator events,
			IControlPanelFactory controlPanelFactory,
			IRouteAudioDeviceHelper routeAudioDeviceHelper,
			ProductInfoCollection prodInfo,
			INodeAggregator nodeAggregator,
			IFormFactory formFactory,
			IStateMachine stateMachine,
			INodeEvents ncmEvents,
			IFTPClientFactory ftpClientFactory,
			INetworkSynchronizationVmFactory synchronizationVmFactory,
			IDeviceStateMediator deviceStateMediator,
			IAKGSvRegistrar registrar,
			IWpfDeviceScreenManager wpfDeviceScreenManager,
			IAKGDeviceModel deviceModel,
			IVenueModel venue,
			IAKGNodeOperationFactory velrovelNodeOpFactory)
            :base(model, parent, viewModelFactory, surfaceFactory,
			events, controlPanelFactory,
			routeAudioDeviceHelper,
			prodInfo, nodeAggregator,
			formFactory, stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator)
		{
			registrar.Register((_model as IAKG4Node).Address, 0);
			
			// Slot choices come from GetSlots and the current choice from CurrentSlot, both passed
			// in as lambdas.
			_slots = new SelectableProperty(this, () => GetSlots(), () => CurrentSlot);
			device = model as IAKGHubNode;
			_wpfDeviceScreenManager = wpfDeviceScreenManager;
			_deviceModel = deviceModel;
			_venue = venue;
			_velrovelNodeOpFactory = velrovelNodeOpFactory;
			_prodInfoCollection = prodInfo;
			// This handler is removed again in Dispose.
			_ncmEvents.ElementRemoving += ncmEvents_ElementRemoving;
		}
		/// <summary>
		/// Receives the removal of any venue item, but acts only when the removed item is a node
		/// whose address equals this hub's.
		/// </summary>
		void ncmEvents_ElementRemoving(IVenueItem item)
		{
			INode node = item as INode;
			if (node != null && node.Address == device.Address)
			{
				// The hub is dropped from the device model first. Then each occupied slot is
				// emptied: its device's hub address is zeroed, the device's channel and venue
				// entry are deleted if the venue still holds it, and the slot's Device is cleared.
				_deviceModel.RemoveHub(this.device.Address);
				device.SlotItems.ForEach(de =>
				{
					if (de.Device != null)
					{
						(de.Device as IAKGNHNode).AssociatedHubAddress = 0;
						IVenueItem existingitem = _venue.Find(de.Device.Key);
						if (existingitem != null)
						{
							_deviceModel.RemoveChannel(de.Device.Address);
							_venue.RemoveAndDeleteDevice(de.Device.Key);
						}
						de.Device = null;
					}
				});
			}
		}
		void ncmEvents_NodeOnline(IDetectedNode node)
		{
		}
		#region private methods

		private  IVenueDevice AddDeviceAndInjectEventAggregator(IAKGSVObject obj, IAKGHubNode hub)
		{
			try
			{
				// Slots begin at SVID 4, so SVID 4 gives slot 0 and SVID 7 gives slot 3.
				// Convert.ToByte throws OverflowException when SVID - 4 falls outside 0 to 255,
				// e.g. SVID 3.
				Byte slotIndex = Convert.ToByte(obj.Address.SVID - 4);
				UInt16 address = 0;
				UInt16 slotAddress = 0;
				UInt16 hubAddress = 0;

				// A true result means a device already in the venue is reused; false means one is
				// created from the unit value. The out values give the device address, the index
				// into the slot list and the hub address.
				Boolean b = _velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.AddNode).Visit(hub, slotIndex, obj, out address, out slotAddress, out hubAddress);

				IVenueDevice dev = null;
				UInt16 nodeType = 0;
				if (b)
				{
					dev = FindExistingVenueDevice(address);
					if (dev != null)
					{
						nodeType = dev.ProductInfo.NodeClassID;

						(dev as INode).IsMatched = true;
						(dev as INode).Online = true;
						(dev as IAKGNHNode).AssociatedHubAddress = hubAddress;
						// The slot list is indexed with slotAddress from AddNode here, not with
						// slotIndex.
						hub.SlotItems[slotAddress].Device = dev as IAKGNHNode;
					}
				}
				else
				{
					IVenueElementKey key = hub.Parent.Key;
					// Unit values 1 to 5 each select a class ID and a product class name as
					// listed. Any other value leaves dev null and nodeType 0.
					switch ((Byte)obj.UnitValue)
					{
						case 1:
							nodeType = 201;
							dev = GetVenueDevice("SR4000", key);
							break;
						case 2:
							nodeType = 202;
							dev = GetVenueDevice("SST4", key);
							break;
						case 3:
							nodeType = 205;
							dev = GetVenueDevice("SR4500", key);
							break;
						case 4:
							nodeType = 206;
							dev = GetVenueDevice("DSR700", key);
							break;
						case 5:
							nodeType = 207;
							dev = GetVenueDevice("DSR800", key);
							break;
						default:
							break;
					}
				}
				// Uses the resulting device's own address if it is an IAKG4Node, otherwise the
				// address returned by AddNode.
				UInt16 addr = 0;
				if (dev is IAKG4Node)
				{
					addr = (dev as IAKG4Node).Address;
				}
				else
				{
					addr = address;
				}
				// Runs on every path, including when dev is null.
				_velrovelNodeOpFactory.GetOperation(VELROVELNodeOperation.InjectEventAggregatorThenRole).Visit(nodeType, hub, slotIndex, addr);
				return dev;
			}
			catch(Exception ex)
			{
				// A bare throw keeps the original stack trace, so errors reach Handle's caller
				// unchanged.
				throw;
			}
		}

		private IVenueDevice FindExistingVenueDevice(UInt16 domainaddress)
		{
			// Only class IDs 200, 201, 202, 205, 206 and 207 are searched, and each whole node
			// address is compared with domainaddress.
			foreach (var vn in _nodeAggregator.Root.AllVenueDevices)
			{
				if (vn is IAKGNHNode)
				{
					if (vn.ProductInfo.NodeClassID == 200		//HUB
						|| vn.ProductInfo.NodeClassID == 201	//SR4000
						|| vn.ProductInfo.NodeClassID == 202	//SST4
						|| vn.ProductInfo.NodeClassID == 207	//DSR800
						|| vn.ProductInfo.NodeClassID == 205	//SR4500
						|| vn.ProductInfo.NodeClassID == 206	//DSR700
					)
					{
						IAKGNHNode nodeType = vn as IAKGNHNode;
						if (nodeType != null && nodeType.Address == domainaddress)
						{
							return vn;
						}
					}
				}
			}
			return null;
		}

		private IVenueDevice GetVenueDevice(String name, IVenueElementKey key = null)
		{
			// Looks up product info by class name and inserts a new device under key, which
			// defaults to the parent key of this view model's model. The device is then marked
			// matched and online.
			IProductInfo productInfo = _prodInfoCollection.GetProdInfoFromClassName(name);
			if (key == null)
			{
				key = (_model as IVenueItem).Parent.Key;
			}
			IVenueDevice result = _venue.CreateAndInsertDevice(productInfo, key);
			(result as INode).IsMatched = true;
			(result as INode).Online = true;
			return result;
		}

		#endregion
		
		
		/// <summary>
		/// Example: a slot with ID 2 holding a device named "X" gives "2 - X", and an empty slot 3
		/// gives "3 - Empty". The local list hides the _slots field.
		/// </summary>
		public IEnumerable<String> GetSlots()
		{
			List<String> _slots = new List<String>();
			device.SlotItems.ForEach(
				s =>
				{
					if (s.Device != null) _slots.Add(s.ID + " - " + s.Device.Name);
					else _slots.Add(s.ID + " - " + "Empty");
				}
			);
			return _slots;
		}

		public override void ShowDeviceView()
		{
			if (device != null)
			{
				// The hub slot screen opens only if at least one slot holds a device; otherwise a
				// warning asks for an association.
				Boolean slotContent = device.SlotItems.Any(i => i.Device != null);
				if (slotContent)
				{
					_wpfDeviceScreenManager.FindOrCreateThenShowVELROVELScreen(ScreenMode.HubSlot);
				}
				else
				{
					var msg = new Dialog<Answer>(DialogType.Warning, "Missing VELROVEL Wireless Device <--> HUB Association!", "Please associate device to this HUB.", Answer.Ok);	
				}
			}
			else
			{
				var msg = new Dialog<Answer>(DialogType.Warning, "Missing VELROVEL Wireless Device <--> HUB Association!", "Please associate this device to HUB. \nChoose HUB and Slot from Property Window", Answer.Ok);				
			}
		}

		#region VELROVEL Association

		/// <summary>
		/// VELROVEL Device only
		/// </summary>
		[Browsable(false)]
		public Boolean IsHubSelected
		{
			set { _isHubSelected = value; }
			get { return _isHubSelected; }
		}

		[Browsable(false)]
		public Boolean IsHubAssociated
		{
			set 
			{ 
				_isAssociated = value;
				// IsAssociationOn reads _isAssociated, so its binding is refreshed here.
				this.NotifyOfPropertyChange(() => IsAssociationOn);
			}
			get { return _isAssociated; }
		}

		#endregion

		[Browsable(false)]
		public override Boolean IsAssociationOn
		{
			get
			{
				// True only when the view model is not selected and the hub is associated.
				if (_isSelected) return false;
				if (!_isAssociated) return false;
				return true;
			}
		}

		[Browsable(false)]
		public String CurrentSlot
		{
			get { return _currentSlot; }
			set { _currentSlot = value; }
		}

		public override Boolean IsSelected
		{
			get
			{
				return base.IsSelected;
			}
			set
			{
				base.IsSelected = value;
				
				// The event's IsAssociated takes _isSelected as it is after the base setter has
				// run. The property grid is then refreshed to reflect it.
				IVenueElementKey key = device.Key;
				_events.Publish(new DeviceAssociationChangedEvent() { IsAssociated = _isSelected, Key = key }, null);

				TeltaNexApplication.PropertyGrid.Refresh();
			}
		}

		public void Handle(VELROVELStateVariableChangedEvent message)
        {
			IAKGSVObject obj = message.SVObject;

			switch ((Byte)obj.UnitValue)
			{
				// These unit values bring no slot change and are ignored.
				case (Byte)UnitValue.None:
				case (Byte)UnitValue.SoftwareVersion:
				case (Byte)UnitValue.SlotIndex:
					break;
				default:
					// Acts only on automatic notifications whose source device is a hub.
					if (obj.Type == eSvChangeType.AutoNotificationChange
						&& obj.Device is IAKGHubNode)
					{
						IAKGHubNode hub = obj.Device as IAKGHubNode;
						Byte slotIndex = Convert.ToByte(obj.Address.SVID - 4);
						// Null when no slot has this ID, and then nothing happens.
						IAKGPropertyItem item = hub.SlotItems.FirstOrDefault(i => i.ID == slotIndex);

						if (item != null && item.Device == null)
						{
							// On success the link is made in both directions: the slot points to
							// the device, and the device records its slot and the hub's address.
							IVenueDevice dev = AddDeviceAndInjectEventAggregator(obj, hub);
							if (dev != null)
							{
								IAKG4Node d = dev as IAKG4Node;
								item.Device = d;
								(d as IAKGNHNode).SlotIndex = item;
								(d as IAKGNHNode).AssociatedHubAddress = hub.Address;
							}
						}
						else if (item != null)
						{
							var v1 = _nodeAggregator.Root.AllVenueDevices;
							// This branch runs only for an occupied slot with the given ID.
							var v = v1.Where(vNode => vNode is INode && item.Device.Address == (vNode as INode).Address)
 								.Select(vNode => vNode as IAKGNHNode);
							// Only the first venue device with the matching address is marked
							// matched and online.
							var first = v.FirstOrDefault();
							if (first != null)
							{
								first.IsMatched = true;
								first.Online = true;
							}
						}
					}
					break;
            }
        }

		public override void Dispose()
		{
			if (_ncmEvents != null)
			{
				// Detaching first keeps the node events from calling into this instance once it is
				// disposed.
				_ncmEvents.ElementRemoving -= ncmEvents_ElementRemoving;
			}

			base.Dispose();
		}

		/// <summary>
		/// Explicit implementation, so IDeviceViewModel callers read and write the base class's
		/// DisplayOptionsProxy.
		/// </summary>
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
	}

}
