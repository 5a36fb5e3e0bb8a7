/*
 * Returns the band-pass labels a speaker exposes, chosen first by whether it is powered and then
 * by its model. For some passive models, the mode arguments pick between variants. Every result is
 * one of the shared static lists, so callers receive the same instance each time and any change to
 * it is seen by later calls. A model matched by neither switch is reported through TelnetLog.Fail
 * and yields null if Fail returns.
 */
using System.Collections.Generic;
using Foundation;
namespace TELTANEX.VALRIBEX.Storage
{
	public static class BandpassFactory
	{
		/// <summary>
		/// Discrete three-way keeps the two low bands as separate entries; the parallel form below
		/// joins them into one entry.
		/// </summary>
		private static List<string> ThreeWayDiscrete = new List<string> { "L1", "L2", "M", "H" };
		private static List<string> ThreeWayParallel = new List<string> { "L1 + L2", "M", "H" };
		private static List<string> ThreeWayDrivePack = new List<string> { "L", "M", "H" };
		private static List<string> TwoWay = new List<string> { "2W L", "2W MH" };
		private static List<string> OneWayPassive = new List<string> { "L M H" };
		private static List<string> SubParallel = new List<string> { "S1 + S2" };
		private static List<string> SubDiscrete = new List<string> { "S1", "S2" };
		private static readonly List<string> SingleSub = new List<string> {"SUB"};

		/// <summary>
		/// Only the passive branch reads the mode arguments; for powered speakers they have no
		/// effect.
		/// </summary>
		public static List<string> Make(SpeakerModel speaker,
			SubwooferModes subMode,
			LowFrequencyModes lfMode,
			SmallboxModes smallboxMode,
			VTX_V20Modes v20Mode)
		{
			// The same model can give different lists in each branch: VT4888 powered gives L, M,
			// H, while passive gives the discrete or parallel three-way list.
			if (speaker.IsPowered)
			{
				switch (speaker.Model)
				{
					case Model.VT4888:
					case Model.VT4889:
						return ThreeWayDrivePack;
					case Model.VT4887A:
					case Model.SRX812P:
					case Model.SRX815P:
					case Model.SRX835P:
						return TwoWay;
					case Model.VT4882:
					case Model.VT4880A:
					case Model.SRX828SP:
						return SubParallel;
					case Model.VT4881A:
					case Model.SRX818SP:
						return SingleSub;
					default:
						TelnetLog.Fail("Invalid model for powered speaker.");
						break;
				}
			}
			else
			{
				switch (speaker.Model)
				{
					case Model.VT4888:
					case Model.VT4889:
					case Model.VT4889_M4:
					case Model.VTX_V25:
					case Model.VTX_V25_CS:
					case Model.VTX_V25_II:
					case Model.VTX_V25_II_CS:
					case Model.CSX_F35_64:
					case Model.CSX_F35_95:
						return lfMode == LowFrequencyModes.Discrete ? ThreeWayDiscrete : ThreeWayParallel;
					case Model.VTX_V20:
						// With v20Mode ThreeWay and lfMode Discrete the result is L1, L2, M, H;
						// with ThreeWay and any other lfMode it is L1 + L2, M, H; any other
						// v20Mode gives the two-way list.
						return v20Mode == VTX_V20Modes.ThreeWay ?
							lfMode == LowFrequencyModes.Discrete ? ThreeWayDiscrete : ThreeWayParallel :
							TwoWay;
					case Model.VT4887:
					case Model.VT4887A:
					case Model.VTX_F12:
					case Model.VTX_F15:
						return TwoWay;
					case Model.VRX928LA:
					case Model.VRX932LA_1:
					case Model.VRX915M:
					case Model.VTX_M20:
					case Model.VTX_M22:
						// SmallboxModes.TwoWay gives "2W L", "2W MH"; any other value gives the
						// single entry "L M H".
						return smallboxMode == SmallboxModes.TwoWay ? TwoWay : OneWayPassive;
					case Model.VT4886:
						return OneWayPassive;
					case Model.VT4883:
					case Model.VT4882:
					case Model.VT4880:
					case Model.VT4880A:
					case Model.VTX_G28:
					case Model.VTX_S28:
					case Model.VTX_S25:
						// Discrete gives the separate entries S1 and S2; any other value gives the
						// single entry "S1 + S2".
						return subMode == SubwooferModes.Discrete ? SubDiscrete : SubParallel;
					case Model.VT4881A:
					case Model.VTX_F18S:
					case Model.VRX915S:
					case Model.VRX918S:
						return SingleSub;
					default:
						TelnetLog.Fail("Invalid model for passive speaker.");
						break;
				}
			}
			// Reached only from a default case after TelnetLog.Fail, so callers must handle null
			// here.
			return null;
		}
	}
}
