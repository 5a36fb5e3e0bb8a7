using System;
using System.Collections.Generic;

using Foundation;
using Foundation.Interfaces;
using Utilities;


namespace TELTANEX.VALRIBEX.Storage
{
	public partial class HiQnetStateVariableCollectionManager : IHiQnetStateVariableCollectionManager
	{
		/// <summary>
		/// Returns false on a duplicate key and leaves the first entry in place. Subscribers are
		/// notified only after the entry is stored.
		/// </summary>
		public bool AddStateVariable(IDeviceStateVariable hiQnetStateVariable)
		{
			if (FlatHiQnetStateVariables.ContainsKey(hiQnetStateVariable.Key))
			{
				TelnetLog.Fail("Cannot add the same IDeviceStateVariable twice");
				return false;
			}

			FlatHiQnetStateVariables[hiQnetStateVariable.Key] = hiQnetStateVariable;

			NotifyOfHiQnetStateVariableAdded(hiQnetStateVariable.Key);

			return true;
		}

		public bool RemoveStateVariable(IDeviceStateVariable hiQnetStateVariable)
		{
			// A null key is logged and rejected, because the dictionary would throw on it.
			if (hiQnetStateVariable.Key == null)
			{
				TelnetLog.Fail("HiQnetParameter key is null --> Name: {0}, Address: {1}, Type: {2}", hiQnetStateVariable.Name, hiQnetStateVariable.ID.ToString(), hiQnetStateVariable.GetType().ToString());
				return false;
			}

			if (FlatHiQnetStateVariables.ContainsKey(hiQnetStateVariable.Key))
			{
				// Order matters: Removing fires while the entry still exists, then Removed fires
				// after the entry is deleted.
				NotifyOfHiQnetStateVariableRemoving(hiQnetStateVariable.Key);

				FlatHiQnetStateVariables.Remove(hiQnetStateVariable.Key);

				NotifyOfHiQnetStateVariableRemoved(hiQnetStateVariable.Key);

				return true;
			}

			return false;
		}


		/// <summary>
		/// The registry key does not change; only subscribers are told the new address.
		/// </summary>
		public void StateVariableAddressChanged(IDeviceStateVariable hiQnetStateVariable, ushort newAddress)
		{
			NotifyOfHiQnetStateVariableAddressChanging(hiQnetStateVariable.Key, newAddress);
		}

		public static bool DestroyInstance()
		{
			if (_instance != null)
			{
				_instance.Dispose();			// inlining this means it can't be unit tested correctly
				_instance = null;
				return true;
			}

			return false;
		}

		/// <summary>
		/// After this call every member that touches the nulled collections throws, except
		/// ClearCollection, which checks for null.
		/// </summary>
		public void Dispose()
		{
			this._flatHiQnetStateVariables = null;
			this._svAddedEventSubscribers = null;
			this._svRemovingEventSubscribers = null;
			this._svRemovedEventSubscribers = null;
			this._svAddressChangedEventSubscribers = null;
		}

		/// <summary>
		/// This is intended to be run only to clear out the venue object.
		/// The Venueparameters class retains the contents of the flatparameters,
		/// despite don't actually being a true venue parameter. This class must
		/// be cleared on a venue change. This function will do that.
		/// </summary>
		public void ClearCollection()
		{
			// The null checks let this run safely after Dispose. Subscriber lists are cleared as
			// well, so all subscriptions are lost.
			if(this.FlatHiQnetStateVariables != null)
				this.FlatHiQnetStateVariables.Clear();

			if(this.StateVariableAddedEventSubscribers != null)
				this.StateVariableAddedEventSubscribers.Clear();

			if (this.StateVariableRemovingEventSubscribers != null)
				this.StateVariableRemovingEventSubscribers.Clear();

			if (this.StateVariableRemovedEventSubscribers != null)
				this.StateVariableRemovedEventSubscribers.Clear();

			if (this.StateVariableAddressChangedEventSubscribers != null)
				this.StateVariableAddressChangedEventSubscribers.Clear();
		}
	}
}
