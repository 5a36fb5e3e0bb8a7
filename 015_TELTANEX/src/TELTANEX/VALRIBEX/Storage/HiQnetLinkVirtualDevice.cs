/*
 * A virtual device whose child objects are link objects (class ID 398), hosted by a node that
 * implements ICanHostHiQnetLinks. The link manager's registry is kept in step with the child
 * collection. Links are registered on AddLink and after FromXml, and unregistered on RemoveLink
 * and Dispose. Adding or removing a link raises a children-changed notification and asks the
 * parent host node to pick a new marker, through DoDeviceNotifications. Notifications after an add
 * are skipped while processing of link events is suspended.
 */
using Storage.Explorer;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using System.Xml;
using System.Collections.Generic;
namespace TELTANEX.VALRIBEX.Storage
{
	public class HiQnetLinkVirtualDevice : VirtualDevice, IHiQnetLinkVirtualDevice, IVirtualDevice
	{
		#region Fields
		protected IHiQnetLinkServicePackage _hqLinkServicePackage;
		#endregion

		#region Constructor
		public HiQnetLinkVirtualDevice (ushort classID, byte index, Node node, IHiQnetLinkServicePackage hqLinkServicePackage)
			: base(classID, index, node)
		{
			// The parent must be a link host, because ParentHostNode casts to ICanHostHiQnetLinks
			// and AddLink and DoDeviceNotifications call through it.
			TelnetLog.Assert(node is ICanHostHiQnetLinks, "Link virtual device was not created correctly");
			this._hqLinkServicePackage = hqLinkServicePackage;
		}

		public override void Dispose ()
		{
			// The removal event is sent first, while the device and its children are still intact.
			this._hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkVirtualDeviceChanged(this.Key, LinkVirtualDeviceChangeType.Remove);
			// ToList fixes the keys to unregister before base.Dispose runs, so the loop below does
			// not depend on what base disposal does to Objects.
			var keysToRemove = this.LinkModels.Select(x => x.Key).ToList();

			base.Dispose();

			foreach (var key in keysToRemove)
			{
					this._hqLinkServicePackage.HQLinkManager.UnregisterLinkModel(key);
			}
		}
		#endregion

		#region Se/Deserialization Methods
		protected override bool CanReadChildrenFromXml ()
		{
			// Don't read children if we're copying
			if (DeserializationGlobalService.IsDeserializationInProgress() && DeserializationGlobalService.Coordinator.CreatingCopy)
			{
				return false;
			}
			return base.CanReadChildrenFromXml();
		}
		#endregion

		protected override Object VirtualDeviceObjectFactory (ushort classID, uint address, Object parent, IVenueElementKey key = null, OptionalObjectParameters optionalParameters = null)
		{
			// Only class ID 398 yields an object; any other ID returns null.
			if (classID == 398)
			{
				return new HiQnetLinkObject(address, parent, this._hqLinkServicePackage, key);
			}
			return null;
		}

		public IHiQnetLinkObject LinkObjectFactory(uint address, IVenueElementKey key = null)
		{
			// The "as" cast returns null if the factory produced nothing or a type that is not a
			// link object.
			return VirtualDeviceObjectFactory(398, address, this, key) as IHiQnetLinkObject;
		}

		public uint GetNextObjectIndex ()
		{
			// One past the highest current address, or 1 when the device has no objects.
			ushort max = this.Objects.Collection.Any() ? (ushort)(this.Objects.Collection.Max( x => x.Address ) + 1) : (ushort)1;
			// Addresses are shifted to zero-based before the index search and shifted back by
			// adding 1. For example, addresses 1, 2 and 4 give the list 0, 1, 3 and max 5.
			return (ushort)(1 + CollectionHelper.GetFirstAvailableIndex( this.Objects.Collection.Select( s => (ushort)(s.Address - 1) ).ToList(), max ));
		}

		public void RemoveLink(IHiQnetLinkObject link)
		{
			Object deviceObject = link as Object;
			// A link not held by this device is neither removed nor unregistered, but the
			// notifications below still fire.
			if (this.Objects.Collection.Contains(deviceObject))
			{
				this.Objects.Collection.Remove(deviceObject);
				deviceObject.Parent = null;
				this._hqLinkServicePackage.HQLinkManager.UnregisterLinkModel(deviceObject.Key);
			}

			this.DoDeviceNotifications();
		}

		public void AddLink(IHiQnetLinkObject link)
		{
			var deviceObject = link as Object;
			// The host node decides by the link's thing type; a refused link is only logged and
			// never added or registered.
			if(this.ParentHostNode.CanAcceptLinkForHiQnetThingType(link.SupportedHQThingType))
			{
				this.Objects.Add(deviceObject);
				deviceObject.Parent = this;
				// Registration pairs the link's key with this device's key, the same pairing
				// FromXml restores after loading.
				this._hqLinkServicePackage.HQLinkManager.RegisterLinkModel(deviceObject.Key, this.Key);
				// Unlike RemoveLink, this notification is skipped while link-event processing is
				// suspended.
				if(!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.ProcessingOfHiQnetLinkEvents))
				{
					DoDeviceNotifications();
				}
			}
			else
			{
				TelnetLog.Fail("Tried to put an unsupported link into a host node");
			}
		}

		private void DoDeviceNotifications()
		{
			FireChangeNotification(this, (ulong)VirtualDeviceChangeTypes.VirtualDeviceChildrenChanged);
			this.ParentHostNode.PickNewMarker("linking changed");
		}

		public IEnumerable<IHiQnetLinkObject> LinkModels
		{
			get
			{
				// ToList returns a snapshot, so callers can iterate it while links are added or
				// removed.
				return this.Objects.Collection.OfType<IHiQnetLinkObject>().ToList();
			}
		}

		public void WriteDeviceConfigXML (ref XElement linksElem)
		{
			foreach (IHiQnetLinkObject linkModel in this.LinkModels)
			{
				linkModel.WriteDeviceConfigXML(ref linksElem);
			}
		}

		public override IObjectExplorerItem MakeExplorerItem (IDeviceExplorerItem deviceExplorerItem, IExplorer explorer, INodeEvents nodeEvents, IWindowGovernor windowGovernor, IPreferences preferences, IStateMachine stateMachine, IDeviceWindowHelper deviceWindowHelper)
		{
			IObjectExplorerItem defaultExplorerItem = new HiQnetLinkVirtualDeviceExplorerItem(new ObjectExplorerItemData(this), deviceExplorerItem, windowGovernor, preferences, stateMachine);
			return defaultExplorerItem;
		}

		#region SafeCutHelper

		// Config processing support

		public List<Object> GetConfigProcessingObjects()
		{
			return this.Objects.Collection.ToList();
		}

		#endregion

		public override void FromXml (XmlTextReader r)
		{
			base.FromXml(r);
			// Links read by base.FromXml are registered here, because loading fills Objects
			// without going through AddLink.
			foreach(var link in LinkModels)
			{
				this._hqLinkServicePackage.HQLinkManager.RegisterLinkModel(link.Key, this.Key);
			}
		}

		public ICanHostHiQnetLinks ParentHostNode
		{
			get
			{
				var parent = this.Parent as ICanHostHiQnetLinks;
				// Without a link-host parent, the assertion fires and null is returned, so callers
				// then fail on the null.
				TelnetLog.Assert(parent != null);
				return parent;
			}
		}
	}
}
