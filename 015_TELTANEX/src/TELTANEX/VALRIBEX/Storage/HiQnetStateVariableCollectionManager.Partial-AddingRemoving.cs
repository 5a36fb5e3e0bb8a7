/*
 * Keeps one flat map from venue element key to device state variable, plus four tables of
 * callbacks registered per key, and raises added, removing, removed and address-changing
 * notifications. Each notifier first invokes its class-wide event and then every callback
 * registered for that exact key. The add, remove and address-change methods of this class call
 * these notifiers. The single instance is made by CreateInstance and read through Instance, which
 * returns null until then.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;



namespace TELTANEX.VALRIBEX.Storage
{
	public partial class HiQnetStateVariableCollectionManager : IHiQnetStateVariableCollectionManager
	{
		/// <summary>
		/// Holds every registered state variable by its key; the finding methods read it through
		/// FlatHiQnetStateVariables.
		/// </summary>
		private Dictionary<IVenueElementKey, IDeviceStateVariable> _flatHiQnetStateVariables;

		/// <summary>
		/// Per-key callback tables: a callback here fires only for its own key, while the matching
		/// public event fires for every key.
		/// </summary>
		private MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate> _svAddedEventSubscribers;
		private MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate> _svRemovingEventSubscribers;
		private MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate> _svRemovedEventSubscribers;
		private MultiValueDictionary<IVenueElementKey, HiQnetStateVariableAddressChangingHandler> _svAddressChangedEventSubscribers;

		/// <summary>
		/// Singleton slot; it stays null until CreateInstance runs and is set back to null by
		/// DestroyInstance.
		/// </summary>
		private static HiQnetStateVariableCollectionManager _instance;

		/// <summary>
		/// Private, so CreateInstance is the only way to build the object; all five tables start
		/// empty.
		/// </summary>
		private HiQnetStateVariableCollectionManager()
		{
			_flatHiQnetStateVariables = new Dictionary<IVenueElementKey, IDeviceStateVariable>();

			_svAddedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate>();
			_svRemovingEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate>();
			_svRemovedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate>();
			_svAddressChangedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetStateVariableAddressChangingHandler>();
		}

		public static HiQnetStateVariableCollectionManager Instance
		{
			get{ return _instance; }
		}

		/// <summary>
		/// Builds the instance only on the first call and returns true; later calls keep the
		/// existing instance and return false, so the caller can tell whether it made it.
		/// </summary>
		public static bool CreateInstance()
		{
			if (_instance == null)
			{
				_instance = new HiQnetStateVariableCollectionManager();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Protected accessors over the fields; after Dispose they return null, which
		/// ClearCollection checks for.
		/// </summary>
		protected Dictionary<IVenueElementKey, IDeviceStateVariable> FlatHiQnetStateVariables { get { return _flatHiQnetStateVariables; } }
		protected MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate> StateVariableAddedEventSubscribers { get { return _svAddedEventSubscribers; } }
		protected MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate> StateVariableRemovingEventSubscribers { get { return _svRemovingEventSubscribers; } }
		protected MultiValueDictionary<IVenueElementKey, HiQnetStateVariableEventDelegate> StateVariableRemovedEventSubscribers { get { return _svRemovedEventSubscribers; } }
		protected MultiValueDictionary<IVenueElementKey, HiQnetStateVariableAddressChangingHandler> StateVariableAddressChangedEventSubscribers { get { return _svAddressChangedEventSubscribers; } }

		/// <summary>
		/// Resolved from the ServiceLocator on every access rather than cached, so it follows
		/// whatever service is registered at the time of the call.
		/// </summary>
		protected static IHiQnetObjectCollectionManager HQObjectManager { get { return ServiceLocator.Instance.GetService<IHiQnetObjectCollectionManager>(); } }


		#region event IHiQnetStateVariable Added

		public event HiQnetStateVariableEventDelegate HiQnetStateVariableAdded;
		public void SubscribeForHiQnetStateVariableAdded(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableEventDelegate callback)
		{
			this.StateVariableAddedEventSubscribers.Add(hiQnetStateVariableKey, callback);
		}
		/// <summary>
		/// The ContainsKey guard skips RemoveValue when no callback was ever registered for this
		/// key.
		/// </summary>
		public void UnSubscribeFromHiQNetStateVariableAdded(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableEventDelegate callback)
		{
			if (this.StateVariableAddedEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				this.StateVariableAddedEventSubscribers.RemoveValue(hiQnetStateVariableKey, callback);
			}
		}

		/// <summary>
		/// The ToList copy lets a callback subscribe or unsubscribe during dispatch without
		/// changing the list being enumerated. For example, if callbacks A and B are registered for
		/// key K and A unsubscribes itself, B still runs, because the loop walks the copy.
		/// </summary>
		public void NotifyOfHiQnetStateVariableAdded(IVenueElementKey hiQnetStateVariableKey)
		{
			if (this.HiQnetStateVariableAdded != null)
			{
				HiQnetStateVariableAdded(hiQnetStateVariableKey);
			}

			if (StateVariableAddedEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				foreach (HiQnetStateVariableEventDelegate handler in this.StateVariableAddedEventSubscribers[hiQnetStateVariableKey].ToList())
				{
					handler(hiQnetStateVariableKey);
				}
			}
		}

		#endregion

		#region event IHiQnetStateVariable Removing

		public event HiQnetStateVariableEventDelegate HiQnetStateVariableRemoving;
		public void SubscribeForHiQnetStateVariableRemoving(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableEventDelegate callback)
		{
			this.StateVariableRemovingEventSubscribers.Add(hiQnetStateVariableKey, callback);
		}
		public void UnSubscribeFromHiQNetStateVariableRemoving(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableEventDelegate callback)
		{
			if (this.StateVariableRemovingEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				this.StateVariableRemovingEventSubscribers.RemoveValue(hiQnetStateVariableKey, callback);
			}
		}

		/// <summary>
		/// RemoveStateVariable calls this before the entry leaves the map, so handlers can still
		/// look the variable up by key.
		/// </summary>
		private void NotifyOfHiQnetStateVariableRemoving(IVenueElementKey hiQnetStateVariableKey)
		{
			if (this.HiQnetStateVariableRemoving != null)
			{
				HiQnetStateVariableRemoving(hiQnetStateVariableKey);
			}

			if (StateVariableRemovingEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				foreach (HiQnetStateVariableEventDelegate handler in this.StateVariableRemovingEventSubscribers[hiQnetStateVariableKey].ToList())
				{
					handler(hiQnetStateVariableKey);
				}
			}
		}

		#endregion

		#region event IHiQnetStateVariable Removed

		public event HiQnetStateVariableEventDelegate HiQnetStateVariableRemoved;
		public void SubscribeForHiQnetStateVariableRemoved(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableEventDelegate callback)
		{
			this.StateVariableRemovedEventSubscribers.Add(hiQnetStateVariableKey, callback);
		}
		public void UnSubscribeFromHiQNetStateVariableRemoved(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableEventDelegate callback)
		{
			if (this.StateVariableRemovedEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				this.StateVariableRemovedEventSubscribers.RemoveValue(hiQnetStateVariableKey, callback);
			}
		}

		/// <summary>
		/// RemoveStateVariable calls this after the entry is gone, so FindStateVariableByKey
		/// returns null for this key inside these handlers.
		/// </summary>
		private void NotifyOfHiQnetStateVariableRemoved(IVenueElementKey hiQnetStateVariableKey)
		{
			if (this.HiQnetStateVariableRemoved != null)
			{
				HiQnetStateVariableRemoved(hiQnetStateVariableKey);
			}

			if (StateVariableRemovedEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				foreach (HiQnetStateVariableEventDelegate handler in this.StateVariableRemovedEventSubscribers[hiQnetStateVariableKey].ToList())
				{
					handler(hiQnetStateVariableKey);
				}
			}
		}
		#endregion

		#region event IHiQnetStateVariable Address Changing

		/// <summary>
		/// The subscribe and unsubscribe methods below use the address-changed table, which
		/// NotifyOfHiQnetStateVariableAddressChanging dispatches.
		/// </summary>
		public event HiQnetStateVariableAddressChangingHandler HiQnetStateVariableAddressChanging;
		public void SubscribeForHiQnetStateVariableAddressChanged(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableAddressChangingHandler callback)
		{
			this.StateVariableAddressChangedEventSubscribers.Add( hiQnetStateVariableKey, callback );
		}
		public void UnSubscribeFromHiQNetStateVariableAddressChanged(IVenueElementKey hiQnetStateVariableKey, HiQnetStateVariableAddressChangingHandler callback)
		{
			if (this.StateVariableAddressChangedEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				this.StateVariableAddressChangedEventSubscribers.RemoveValue(hiQnetStateVariableKey, callback);
			}
		}

		/// <summary>
		/// Passes the new address to handlers; nothing in the map changes, because it is keyed by
		/// the variable's key, not its address.
		/// </summary>
		private void NotifyOfHiQnetStateVariableAddressChanging(IVenueElementKey hiQnetStateVariableKey, ushort addressNew)
		{
			if (this.HiQnetStateVariableAddressChanging != null)
			{
				this.HiQnetStateVariableAddressChanging(hiQnetStateVariableKey, addressNew);
			}

			if (StateVariableAddressChangedEventSubscribers.ContainsKey(hiQnetStateVariableKey))
			{
				foreach (HiQnetStateVariableAddressChangingHandler handler in this.StateVariableAddressChangedEventSubscribers[hiQnetStateVariableKey].ToList())
				{
					handler(hiQnetStateVariableKey, addressNew);
				}
			}
		}
		#endregion
	}
}
