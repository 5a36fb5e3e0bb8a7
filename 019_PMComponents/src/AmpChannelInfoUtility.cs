/*
 * Sends front panel display settings and per-channel label text to amplifier nodes of two specific
 * class names, and switches their outputs on or off. SendParameters writes the display type to
 * every matching node first. It then walks each container's speaker circuits down to their rack
 * bandpasses. For each one it builds a label and writes it to a state variable whose object id
 * depends on the node's class and whose index comes from the channel number. Both public methods
 * find their state variables through GetStateVariable.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Interfaces;
using PMComponents.ViewModels;

namespace PMComponents
{
	public class AmpChannelInfoUtility
	{
		/// <summary>
		/// Front panel display types sent by the device tools refresh commands, in the order of
		/// their menu entries; the speaker tuning labels are type 3, SendParameters' default.
		/// </summary>
		public const byte D2_REFRESH = 0;
		public const byte D2_NTB_REFRESH = 1;
		public const byte D2_TEMP_REFRESH = 2;
		public const byte D2_SPEAKERTUNING_REFRESH = 3;

		public static class ParameterOptions
		{
			/// <summary>
			/// The normal display (type 0), where the amplifiers show their mute and temperature
			/// state instead of channel labels.
			/// </summary>
			public const byte ShowMuteAndTemperatureStateVariables = D2_REFRESH;
		}

		/// <summary>
		/// An oid of 0 selects the node manager's own state variable table. Any other oid is looked
		/// up among the objects of the node's first virtual device.
		/// </summary>
		private static StateVariable GetStateVariable( Node node, uint oid, ushort svid )
		{
			if (oid == 0)
			{
				return node.NodeManager.StateVariables[svid];
			}

			TELTANEX.VALRIBEX.Storage.Object vd = node.VirtualDevices[0].Objects[oid];
			return vd.StateVariables[svid];
		}

		/// <summary>
		/// The display type decides the label content. With the default type 3, labels are built
		/// from the container, circuit group and bandpass names. Every other type writes an empty
		/// label instead.
		/// </summary>
		public static void SendParameters( List<ICircuitableContainerViewModel> containers, byte frontPanelDisplayType = D2_SPEAKERTUNING_REFRESH )
		{
			foreach (IVenueDevice vdev in NodeCollectionManager.Instance.GetAllVenueDevices())
			{
				Node node = vdev as Node;
				if (node != null)
				{
					if (node.ClassName == "Crown I-Tech HD")
					{
						GetStateVariable( node, 1703936u, 18 ).SetValue( null, frontPanelDisplayType );
						// Only display type 0 needs this second variable, which is set to 1
						// alongside the display type.
						if (frontPanelDisplayType == D2_REFRESH)
						{
							GetStateVariable( node, 1703936u, 32 ).SetValue( null, 1 );
						}
					}
					else if (node.ClassName == "Crown ITHD4")
					{
						GetStateVariable( node, 2304256u, 4 ).SetValue( null, frontPanelDisplayType );
						if (frontPanelDisplayType == D2_REFRESH)
						{
							GetStateVariable( node, 2304256u, 11 ).SetValue( null, 1 );
						}
					}
				}
			}

			foreach (var container in containers)
			{
				// Null entries in the list are skipped rather than rejected.
				if (container == null)
				{
					continue;
				}

				DistributedFillViewModel distributedFillViewModel = container as DistributedFillViewModel;
				// This is true only for a distributed fill view model that reports IsGeneric. It
				// is what keeps DPDA circuits from being skipped below.
				bool isGeneric = distributedFillViewModel != null && distributedFillViewModel.IsGeneric;

				// This is an explicit cast, so every non-null container must also implement
				// IRackOrSpeakerCollectionViewModel, or an InvalidCastException is thrown.
				string containerName = ((IRackOrSpeakerCollectionViewModel) container).Model.Name;
				List<ICircuit> circuits = container.CircuitGridModel.GetCircuits();
				foreach (var circuit in circuits)
				{
					SpeakerCircuit speakerCircuit = circuit as SpeakerCircuit;
					if (speakerCircuit != null)
					{
						bool rearFiring = container.CircuitGridModel.IsCircuitRearFiring( speakerCircuit.Id );
						// DPDA speaker circuits get no label unless they sit in a generic
						// distributed fill.
						if( !isGeneric && speakerCircuit.SpeakerModel.IsDPDA )
						{
							continue;
						}
						foreach (var bp in speakerCircuit.Bandpasses)
						{
							RackBandpass rackBandpass = bp.AssociatedBandpass as RackBandpass;
							if (rackBandpass != null)
							{
								IChannelData rackBandpassChannelDataA = rackBandpass;
								int inputNumber = rackBandpassChannelDataA.ChannelNumber;

								// If the bandpass is not a SpeakerBandpass, the id stays empty and
								// the channel text is just "C".
								string circuitID = string.Empty;
								SpeakerBandpass associatedBP = bp as SpeakerBandpass;
								if (associatedBP != null)
								{
									circuitID = MuteMediator.Instance.GroupingToolboxVM.FindCircuitGroupId( associatedBP );
								}
								string channelNumber = string.Format( "C{0}", circuitID );
								string bandpassType = rackBandpass.Type.ToString();

								// Crown I-Tech HD's and I-Tech and I-Tech 4x3500HD are using the same device.Class and SVIDs.
								Node node = NodeCollectionManager.Instance.GetNodeByKey( rackBandpassChannelDataA.DeviceKey ) as Node;
								if (node != null)
								{
									string className = node.ClassName;
									// set values here for I-Tech HD's
									uint oid = 0;
									ushort svid = 0;

									switch (className)
									{
										case "Crown I-Tech HD":
											// index into ingress input channel types
											oid = 1704192u;
											// Channel numbers are treated as starting at 1, so
											// channel 1 maps to state variable index 0.
											svid = (ushort)(inputNumber - 1);
											break;

										case "Crown ITHD4":
											// index into acoustic output channel types
											oid = 2162944u;
											svid = (ushort)(inputNumber - 1);
											break;

										default:
											// not a Crown with front panel
											break;
									}

									StateVariable svDisplayItemText = GetStateVariable( node, oid, svid );
									if (svDisplayItemText != null)
									{
										string frontPanelString;

										if (frontPanelDisplayType == D2_SPEAKERTUNING_REFRESH)
										{
											// Leaves room for the channel text, the bandpass type
											// and two separating spaces within 31 characters. For
											// example, "C3" and a three-letter type give 31-2-3-2
											// = 24. A rear-firing circuit drops that to 19, so a
											// longer container name is cut to 19 characters and
											// the full string is exactly 31.
											int maxLen = 31 - channelNumber.Length - bandpassType.Length - 2;
											if (rearFiring)
												maxLen -= " CARD".Length;
											// The truncated name is stored back into
											// containerName. Later bandpasses of the same
											// container therefore start from the already shortened
											// name.
											if (containerName.Length > maxLen)
												containerName = containerName.Remove( maxLen );
											frontPanelString = containerName + " " + channelNumber + " " + bandpassType;
											if( rearFiring )
												frontPanelString += " CARD";
											TelnetLog.Assert(frontPanelString.Length <= 31);
										}
										else
										{
											frontPanelString = String.Empty;
										}
										svDisplayItemText.SetValue( null, frontPanelString );
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the same flag to index 4 of a fixed set of objects: two for the first class name
		/// and four for the second. Nodes of any other class are left untouched.
		/// </summary>
		public static void SendOutputEnabledParameters( bool enabled )
		{
			foreach (IVenueDevice vdev in NodeCollectionManager.Instance.GetAllVenueDevices())
			{
				Node node = vdev as Node;
				if (node != null)
				{
					switch (node.ClassName)
					{
						case "Crown I-Tech HD":
							GetStateVariable( node, 1316353u, 4 ).SetValue( null, enabled );
							GetStateVariable( node, 1316354u, 4 ).SetValue( null, enabled );
							break;
						case "Crown ITHD4":
							GetStateVariable( node, 1578753u, 4 ).SetValue( null, enabled );
							GetStateVariable( node, 1578754u, 4 ).SetValue( null, enabled );
							GetStateVariable( node, 1578755u, 4 ).SetValue( null, enabled );
							GetStateVariable( node, 1578756u, 4 ).SetValue( null, enabled );
							break;
					}
				}
			}
		}


	}
}
