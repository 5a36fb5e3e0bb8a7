/*
 * Looks up state variables either by key, straight from the flat map, or by address, by first
 * resolving the owning HiQnet object through the object manager and then asking that object for
 * the state variable id. Every lookup returns null instead of throwing when the key, the owning
 * object or the id is absent.
 */
using System;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
	public partial class HiQnetStateVariableCollectionManager : IHiQnetStateVariableCollectionManager
	{
		public int StateVariableCount()
		{
			return this.FlatHiQnetStateVariables.Count;
		}

		public IDeviceStateVariable FindStateVariableByKey(IVenueElementKey key)
		{
			// A null key returns null before the dictionary is touched, because Dictionary throws
			// on a null key.
			if (key == null)
			{
				return null;
			}

			if (FlatHiQnetStateVariables.ContainsKey(key))
			{
				return FlatHiQnetStateVariables[key];
			}

			return null;
		}

		public IDeviceStateVariable FindStateVariableByAddress(IQNetAddress iqAddress, ushort svAddress)
		{
			// If no object has this address, owningObject is null and FindStateVariableInObject
			// returns null.
			IHiQnetObject owningObject = HQObjectManager.FindObjectByAddress(iqAddress);
			return FindStateVariableInObject(owningObject, svAddress);
		}

		public IDeviceStateVariable FindStateVariableByAddress(StateVariableAddress svAddress)
		{
			if(svAddress == null)
				return null;

			return FindStateVariableByAddress(svAddress.ObjectAddress, svAddress.SVID);
		}

		public IDeviceStateVariable FindStateVariableByAddress(IVenueElementKey hiqnetObjectKey, ushort svAddress)
		{
			IHiQnetObject owningObject = HQObjectManager.FindObjectByKey(hiqnetObjectKey);

			return FindStateVariableInObject(owningObject, svAddress);
		}

		/// <summary>
		/// Checks the object's id list before calling GetStateVariable, so an id the object does
		/// not have yields null.
		/// </summary>
		private IDeviceStateVariable FindStateVariableInObject(IHiQnetObject hqObject, ushort svAddress)
		{
			if ((hqObject != null) && (hqObject.GetStateVariableIds().Contains(svAddress)))
			{
				return hqObject.GetStateVariable(svAddress);
			}

			return null;
		}
	}

}
