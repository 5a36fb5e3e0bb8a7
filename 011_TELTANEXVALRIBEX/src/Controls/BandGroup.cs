/*
 * Holds a list of equalizer bands and gives filtered views of it: bands that are available, in use
 * or reserved, plus a count of the available ones. Each view is a new list built on every read.
 * IsCompatibleWith checks whether another group uses the same filter type class.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Graphs;

namespace TELTANEX.VALRIBEX.Controls
{
	public class BandGroup : Collection<IEqBand>, IBandGroup
	{
		public BandGroup()
		{
			BypassParameters = new List<IDeviceStateVariable>();
		}

		public List<IDeviceStateVariable> BypassParameters { get; private set; }

		public List<IEqBand> AvailableBands
		{
			get { return this.Where(band => band.IsAvailable).ToList(); }
		}

		public List<IEqBand> UsedBands
		{
			get { return this.Where(band => band.IsInUse).ToList(); }
		}

		public int NumberOfBandsAvailable
		{
			get { return this.Count(band => band.IsAvailable); }
		}

		public List<IEqBand> ReservedBands
		{
			get { return this.Where(band => band.IsReserved).ToList(); }
		}

		public bool IsCompatibleWith(IBandGroup other)
		{
			if (other == null || other.Count == 0 || Count == 0)
			{
				return true;
			}
			// Only this group's first band is checked. If its curve parameters are not PEQ_Params,
			// the result is false. If they are, every band of the other group needs non-null
			// parameters with the same svClassID. An empty or null group on either side counts as
			// compatible.
			var thisBand = this[0].PEQCurveParameters as PEQ_Params;
			if (thisBand != null)
			{
				ushort typeClassId = thisBand._FilterTypeSVI.svClassID;
				return other.All(band => band.PEQCurveParameters != null && band.PEQCurveParameters._FilterTypeSVI.svClassID == typeClassId);
			}
			return false;
		}
	}
}
