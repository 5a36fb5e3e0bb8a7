using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
	/// <summary>
	/// Base class to all the LinkControllers in the system, intended to provide most of the functionality an 
	/// inherited link should need.
	/// </summary>
	public abstract class LinkControllerBase : ILinkController, IDisposable, ILinqXml
	{
		/// <summary>
		/// The state variable sent out over the network and read from the XML to determine whether this link controller
		/// should send out messages
		/// </summary>
		private StateVariable _onOffSV; // Saved so we know when to unsubscrube from it.

		/// <summary>
		/// Model representation of the link controller in HiQNet space.
		/// </summary>
		protected IHiQnetLinkObject _linkModel;
		/// <summary>
		/// Link to I'm in an online state, offline state, and have I overridden those transitions.
		/// </summary>
		protected IStateMachine _stateMachine;
		/// <summary>
		/// The discovery manager. If null and this linkcontroller is owned by a server, the system will always behave,
		/// as if this is the owner of the link.
		/// </summary>
		protected IDiscoveryManager _discoveryManager;
		/// <summary>
		/// References to the host hiqnet service package to be used to create and request services HiQNet Services.
		/// </summary>
		protected IHiQnetLinkServicePackage _hqServicePackage;

		/// <summary>
		/// No argument is checked here. ShouldServerOperateLink dereferences _linkModel, so it must
		/// not be null on a server.
		/// </summary>
		public LinkControllerBase(IHiQnetLinkObject linkModel, IHiQnetLinkServicePackage hqLinkServicePackage, IStateMachine stateMachine, IDiscoveryManager discoveryManager)
		{
			_linkModel = linkModel;
			_hqServicePackage = hqLinkServicePackage;
			_stateMachine = stateMachine;
			_discoveryManager = discoveryManager;
		}

		#region Properties and Abstract functions

		/// <summary>
		/// A certain type of device (lazily) expects a RALRAREX type param to be associated with it and not 
		///	just a StateVariable with the RALRAREX Type inside of it. This will be assigned to the StateVariable
		///	created for the LinkController and then added to the XML.
		///  
		/// </summary>
		public abstract UInt16 RALRAREXLinkType 
		{ 
			get; 
		}
		

		/// <summary>
		/// The getter only asserts, so it may return null. The setter accepts only the concrete
		/// StateVariable type, because it needs the SvChanged event.
		/// </summary>
		public virtual IDeviceStateVariable OnOffStateVariable
		{
			get
			{
				TelnetLog.Assert(_onOffSV != null, "No on off state variable has been set");

				return _onOffSV;
			}
			set
			{
				StateVariable v = value as StateVariable;

				if (v == null)
				{
					throw new InvalidCastException("OnOffStateVariable must be of type StateVariable");
				}

				// The previous variable is unhooked first, so replacing it never leaves two
				// handlers attached.
				if (_onOffSV != null)
				{
					_onOffSV.SvChanged -= OnOffChanged;
				}

				_onOffSV = v;
				_onOffSV.SvChanged += OnOffChanged;
			}
		}

		/// <summary>
		/// The LinkController's HiQnet model representation
		/// </summary>
		public IHiQnetLinkObject HQLinkObject
		{
			get
			{
				return _linkModel;
			}
		}
		/// <summary>
		/// Identifies the LinkController during runtime in a dictionary. There's no run code distinction
		/// between setup options yet this enum value will keep you sane when you forget what's what.
		/// </summary>
		public abstract Enum LinkType { get; }

		/// <summary>
		/// Gets the list of all HiQNet Things currently attached to the LinkController
		/// </summary>
		public abstract IEnumerable<IHiQnetThing> GetHQThings();
		/// <summary>
		/// Returns whether or not the linkcontroller, if attached to hqThings, could still perform as having been attached. Like, are 2 of the
		/// things not virtual devices, are all of them not devices. That sort of thing.
		/// </summary>
		public abstract bool HQThingsAreAppropriateForControlType(IEnumerable<IHiQnetThing> hqThings);
		/// <summary>
		/// Attaches a number of HiQNet things to this LinkController object's properties. This may or may not be appropriate to all LinkControllers.
		/// </summary>
		public abstract void AttachHQThings(IEnumerable<IHiQnetThing> hqThings);
		/// <summary>
		/// Detaches a number of HiQNet things from this LinkController object's properties. This may or may not be appropriate to all LinkControllers
		/// </summary>
		public abstract void DetachHQThings(IEnumerable<IHiQnetThing> hqThings);
		/// <summary>
		/// Lets callers check before attaching, separately from
		/// HQThingsAreAppropriateForControlType.
		/// </summary>
		public abstract bool CanAttachHQThings(IEnumerable<IHiQnetThing> candidateHQThingsForAttachment);
		/// <summary>
		/// Writes the model Config generation information (as in, it wants an empty LinkController element) and then invokes
		/// WriteConfigXML on all HiQNet things.
		/// </summary>
		/// <param name="linksElement">The device's Links Element</param>
		public abstract void WriteDeviceConfigXML(ref XElement linksElement);

        public abstract XElement ToXml();
        public abstract void FromXml(XElement r);


		#endregion

		/// <summary>
		/// Called on every SvChanged raised by the current on/off variable.
		/// </summary>
		protected abstract void OnOffChanged(object Sender, StateVariable sv, eSvChangeType type);

		/// <summary>
		/// Assumes OnOffStateVariable was set; otherwise _onOffSV is null here. Subclasses must
		/// detach their things before calling base, or the assert fires.
		/// </summary>
		public virtual void Dispose()
		{
			_onOffSV.SvChanged -= OnOffChanged;

			TelnetLog.Assert(!GetHQThings().Any(), "Controller was not disposed of properly and will leak memory. Attached hiqnet things need to be detached before calling base.");
		}

		#region Convenience Methods For Subclasses
		protected void NotifyOwningVirtualDeviceOfCompileChange(string reason)
		{
			// Only nodes that implement ICanHostHiQnetLinks can pick a new marker. Any other node
			// is logged as a failure and nothing changes.
			ICanHostHiQnetLinks vd = _linkModel.INode as ICanHostHiQnetLinks;

			if (vd != null)
			{
				vd.PickNewMarker(reason);
			}
			else
			{
				TelnetLog.Fail("Only nodes with configurable markers can host links");
			}
		}

		/// <summary>
		/// This method is invoked when the HiQNet thing is about to reference an object that we rely upon in a subject.
		/// The caller will remove this HQ thing from it's internal state.
		/// </summary>
		protected void OnAttachedHQThingDeleting(IVenueElementKey hqThingKey)
		{
			// Only things currently attached to this controller are detached. Keys belonging to
			// other controllers are ignored.
			if (GetHQThings().Any(x => x.Key.Equals(hqThingKey)))
			{
				_hqServicePackage.HQLinkManager.DetachHQThingFromLink(hqThingKey);
			}
		}

		protected bool LinkingSuspended()
		{
			return SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.SVLinking);
		}

		/// <summary>
		/// On a server, the link is ignored unless the server should operate it. On a client, it is
		/// ignored only while simulating and not online.
		/// </summary>
		protected virtual bool ShouldIngoreLink()
		{
			// Server?
			if (ApplicationState.IsServer)
			{
				return !ShouldServerOperateLink();
			}
			// ClientMode? (We're not a server)
			else
			{
				// Ignore this viewerlink message while simulating but not online.
				return _stateMachine.IsInMode(MainWorkflow.Simulate) && !_stateMachine.IsInMode(Foundation.Simulate.Online);
			}
		}
		/// <summary>
		/// If this is the server instance simulating and that the server is the one that owns this device, this is YES.
		/// </summary>
		protected bool IsOwningDeviceContrioServer
		{
			get
			{
				// True only when the link's node is a server device, and false when there is no
				// model.
				return _linkModel != null && (_linkModel.INode as IHiQnetServerDevice) != null;
			}
		}

		private bool ShouldServerOperateLink()
		{
			// With no discovery manager, the server treats itself as the owner of the link.
			bool sharedByServerDevice = true;

			if (_discoveryManager != null)
			{
				sharedByServerDevice = _linkModel.INode.Address == _discoveryManager.NetMessaging.MyAddress.node;
			}
			
			// The server operates the link only when it owns the device, is online, and is not in
			// safe mode.
			return sharedByServerDevice && _stateMachine.IsInMode(Foundation.Online.Online) && !ApplicationState.SafeMode;
		}

		protected bool IsStateVariableSuspended(StateVariable sv)
		{
			// In offline simulation nothing counts as suspended, whatever the link manager
			// reports.
			if (_stateMachine.IsInMode(MainWorkflow.Simulate) && _stateMachine.IsInMode(Foundation.Simulate.Offline))
			{
				return false;
			}
			if (_hqServicePackage.HQLinkManager.IsStateVariableSuspended(sv.Address))
			{
				return true;
			}

			return false;
		}

		#endregion
	}
}
