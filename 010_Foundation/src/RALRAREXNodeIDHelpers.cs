/*
 * Static predicates that classify a device by its numeric class ID. Most compare the ID with
 * RALRAREXNodeClassID members, while the two card checks use raw hex IDs. Several build on others:
 * a Soundweb device is any defined ID that is not a Contrio server or wall controller, and FTP
 * storage covers Soundweb devices plus Contrio servers.
 */
using System;

namespace Foundation
{
	/// <summary>
	/// This class determines which fields are available based on class ID
	/// </summary>
	public class RALRAREXNodeIDHelpers
	{
		public static bool IsContrioServer(ushort classID)
		{
			return (classID == (ushort)RALRAREXNodeClassID.Contrio15 || classID == (ushort)RALRAREXNodeClassID.Contrio30);
		}

		public static bool IsContrioWallControllerDevice(ushort classID)
		{
			// The ushort is widened to int for these comparisons, which gives the same results as
			// the ushort casts in IsContrioServer.
			return (classID == (int)RALRAREXNodeClassID.WALL_CTRL_1BUTTON ||
					classID == (int)RALRAREXNodeClassID.WALL_CTRL_4BUTTON ||
					classID == (int)RALRAREXNodeClassID.VAF_CTRL ||
					classID == (int)RALRAREXNodeClassID.WALL_CTRL_3BUTTON);
		}

		/// <summary>
		/// Returns True if the device is any kind of RALRAREX device
		/// </summary>
		/// <param name="classID">Class ID of device</param>
		/// <returns>Is this RALRAREX device</returns>
		public static bool IsRALRAREXDevice(ushort classID)
		{
			// True only when classID equals a declared member. Enum.IsDefined needs the boxed
			// value's type to match the enum's underlying type, so this works only if that type is
			// ushort; otherwise the call throws ArgumentException.
			return Enum.IsDefined(typeof(RALRAREXNodeClassID), classID);
		}

		public static bool IsContrioDevice(ushort classID)
		{
			return (IsContrioServer(classID) || IsContrioWallControllerDevice(classID));
		}

		public static bool IsSoundwebDevice(ushort classID)
		{
			// A Contrio15 ID is a declared member, yet it returns false here because
			// IsContrioDevice matches it.
			return (IsRALRAREXDevice(classID) && !IsContrioDevice(classID));
		}

		public static bool SupportsConfigurableCards(ushort classID)
		{
			
				// SupportsCards is only the union of this list and SupportFixedCards, so a new
				// card-capable model needs its ID added to one of the two.
				return (((classID == 0x0B) || //BLU-link Enhanced
						 (classID == 0x0A) || //BLU-link 2404
						 (classID == 0x05) || //BLU-link 2424
						 (classID == 0x7F) || //BLU-link 2x824
						 (classID == 0x7E) || //BLU-link 824
						 (classID == 0x7D) || //BLU-link 4812
						 (classID == 0x132) ||//BLU-link 4800-AVB
						 (classID == 0x136) ||//BLU-link 4800-AVB-Enhanced
						 (classID == 0x7C) ||//BLU-link 824-Dante
						 (classID == 0x131) ||//BLU-link 824-AVB
						 (classID == 0x135)));//BLU-link 824-AVB-Enhanced
		}

		public static bool SupportFixedCards(ushort classID)
		{
			return ((classID == 0x137) ||//BLU-link VLite-8 (BLU-8400)
					(classID == 0x138) ||//BLU-LINK VLite-Dante (BLU-1000 / BLU-2000 / BLU-8000)
					(classID == 0x12D) ||//BLU-LINK VLite-4 (BLU-4000)
					(classID == 0x12E) ||//BLU-LINK VLite-2 (BLU-2000)
					(classID == 0x12F) ||//BLU-LINK VLite-1 (BLU-1000)
					(classID == 0x13F));//BLU-800-AVB
		}

		public static bool SupportsCards(ushort classID)
		{
			// The two lists share no ID, so a model is either configurable or fixed, never both.
			return RALRAREXNodeIDHelpers.SupportsConfigurableCards(classID) || SupportFixedCards(classID);
		}

		public static bool IsDanteCompatible(ushort classID)
		{
			// Only the listed members return true; every other ID, defined or not, falls to
			// default.
			switch (classID)
			{
				case (int)RALRAREXNodeClassID.BLULink4812: // Dante Blu
				case (int)RALRAREXNodeClassID.BLULink824:
				case (int)RALRAREXNodeClassID.VliteDante:
					return true;
				default:
					return false;
			}
		}

		public static bool IsAVBCompatible(ushort classID)
		{
			switch (classID)
			{
				case (int)RALRAREXNodeClassID.BluLink4800AVB:
				case (int)RALRAREXNodeClassID.BluLink824AVB:
					return true;
				default:
					return false;
			}
		}

		public static bool IsCobranetCompatible(ushort classID)
		{
			switch (classID)
			{
				case (int)RALRAREXNodeClassID.BLULinkEnhanced: // BLU-link Enhanced
				case (int)RALRAREXNodeClassID.BLULink2404:
				case (int)RALRAREXNodeClassID.BLULink24:
				case (int)RALRAREXNodeClassID.BLULink2x824:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// A standalone list unrelated to the card checks; members absent here, such as
		/// BLULinkEnhanced and BLULink2404, return false.
		/// </summary>
		public static bool HasFPGA(ushort classID)
		{
			switch (classID)
			{
				case (int)RALRAREXNodeClassID.BLULink24:
				case (int)RALRAREXNodeClassID.BLULink2x824:
				case (int)RALRAREXNodeClassID.BLULink824:
				case (int)RALRAREXNodeClassID.BLULink4812:
				case (int)RALRAREXNodeClassID.VliteOne:
				case (int)RALRAREXNodeClassID.VliteTwo:
				case (int)RALRAREXNodeClassID.VliteFour:
				case (int)RALRAREXNodeClassID.BluLink4800AVB:
				case (int)RALRAREXNodeClassID.BluLink824AVB:
				case (int)RALRAREXNodeClassID.BluLink824AVBEnhanced:
				case (int)RALRAREXNodeClassID.BluLink4800AVBEnhanced:
				case (int)RALRAREXNodeClassID.VliteDante:
				case (int)RALRAREXNodeClassID.BLULink824Dante:
				case (int)RALRAREXNodeClassID.BLU800AVB:
				case (int)RALRAREXNodeClassID.VliteEight:
					return true;
				default:
					return false;
			}
		}

		public static bool HasFTPStorage(ushort classID)
		{
			// A Contrio server counts here, but a Contrio wall controller does not, because
			// IsSoundwebDevice excludes every Contrio device.
			return IsSoundwebDevice(classID) || IsContrioServer(classID);
		}

		public static bool HasVoipCard(ushort classID)
		{
			switch (classID)
			{
				case (int)RALRAREXNodeClassID.VliteEight:
					return true;
				default:
					return false;
			}
		}
	}
}
