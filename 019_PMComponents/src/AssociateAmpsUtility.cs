using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using System.Collections;
using Utilities;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Foundation.Events;
using PMComponents.Interfaces;
using Storage.Models;
using Storage.RackBuilder;
using Storage.Interfaces;
using Utilities;

namespace PMComponents
{
	/// <summary>
	/// Do the heavy lifting for asociating amps with speakers.
	/// </summary>
	public class AssociateAmpsUtility : IAssociateAmpsUtility, IDisposable
	{
		/************************************************************************/
		/* private fields                                                       */
		/************************************************************************/
		private readonly IActiveDocumentTracker _activeDocumentTracker;
		private readonly IEventAggregator _events;
		private readonly IStateMachine _stateMachine;
		private readonly IPMSupportOptions _prefsContainer;
		private readonly IWindowGovernor _windowGoverner;
		private readonly IAddressRacksViewModel _rackAddressViewModel;
		private IPMRackAddressInformation _rackAddressInformation;
		private readonly IPMNodeCollectionFactory _collectionFactory;
		private INodeEvents _nodeEvents;
		private readonly Dictionary<INodeCollection, List<PMRackModel>> _newRacksCreatedDict = new Dictionary<INodeCollection, List<PMRackModel>>();

		public AssociateAmpsUtility(IActiveDocumentTracker activeDocumentTracker, IStateMachine stateMachine,
			IPMSupportOptions prefsContainer, IWindowGovernor windowGoverner, IAddressRacksViewModel rackAddressViewModel,
			IPMRackAddressInformation rackAddressInfo, IEventAggregator events, IPMNodeCollectionFactory collectionFactory,
			INodeEvents nodeEvents)
		{
			GuardClause.Confirm("AssociateAmpsUtility", activeDocumentTracker, stateMachine, prefsContainer, windowGoverner,
				rackAddressViewModel, rackAddressInfo,events, collectionFactory, nodeEvents);

			_activeDocumentTracker = activeDocumentTracker;
			_stateMachine = stateMachine;
			_prefsContainer = prefsContainer;
			_windowGoverner = windowGoverner;
			_rackAddressViewModel = rackAddressViewModel;
			_rackAddressInformation = rackAddressInfo;
			_events = events;
			_collectionFactory = collectionFactory;
			_nodeEvents = nodeEvents;
			// This subscription keeps the rack cache in step with project deletions. Dispose must
			// be called to release it from the shared node events.
			_nodeEvents.NodeCollectionKeyRemoved += _nodeEvents_NodeCollectionKeyRemoved;
		}

		public void Dispose()
		{
			if (_nodeEvents != null)
			{
				_nodeEvents.NodeCollectionKeyRemoved -= _nodeEvents_NodeCollectionKeyRemoved;
			}
		}

		/// <summary>
		/// Associate the currently selected speaker container with amplifiers.
		/// </summary>
		public void AssociateSelectedContainers()
		{
			// Get a list of the currently selected speaker containers (Verified that it actually does more than ONE container.
			List<ICircuitableContainerViewModel> containers = GetSelectedCiruitContainers().Where(viewModel => viewModel != null).ToList();
			AssociateContainers(containers);
		}

		/// <summary>
		/// Associate the passed speaker containers with amplifiers.
		/// </summary>
		/// <param name="containers"></param>
		public void AssociateContainers(List<ICircuitableContainerViewModel> containers)
		{
			IPMPreferences prefs = _prefsContainer.Prefs as IPMPreferences;
			// Asks the user about associated address information.
			if (prefs != null && prefs.SpecifyHiQnetAddOnAutoAmp)
			{
				// If the dialog is cancelled, nothing is changed. This includes the mode switch
				// and the Started event, so no Completed event is needed.
				if (!ShowAddressRackDialog(containers))
				{
					return;
				}
			}
			// Change the mode of the state machine
			_stateMachine.ChangeMode(PMDeviceMode.Normal);
			// Now that all preconditions are met, publish the amplify event.
			_events.Publish(new PMAmplifyEvent
			{
				// Put the application into 'busy' mode
				State = AmplificationState.Started
			});
			// Associate the amps to the speakers.
			AssociateContainersAndAliases(containers);

			// Completed is published after association finishes so that the busy state set by
			// Started is released.
			_events.Publish(new PMAmplifyEvent
			{
				State = AmplificationState.Completed
			});
		}

		/// <summary>
		/// Remove cached collection from newRacks records when the collection removed from project.
		/// </summary>
		/// <param name="key"></param>
		private void _nodeEvents_NodeCollectionKeyRemoved(IVenueElementKey key)
		{
			// The removed key may belong to an array, which is a dictionary key, or to a rack held
			// in one of the lists. Both cases are purged so that stale racks are not positioned or
			// counted later.
			if (key != null && _newRacksCreatedDict != null && _newRacksCreatedDict.Count > 0)
			{
				var collection = _newRacksCreatedDict.Keys.FirstOrDefault(d => d.Key.Equals(key));
				if (collection != null)
				{
					_newRacksCreatedDict.Remove(collection);
				}
				else
				{
					PMRackModel rackModel = null;
					List<INodeCollection> keyToRemoved = new List<INodeCollection>();
					foreach (var d in _newRacksCreatedDict)
					{
						foreach (var value in d.Value)
						{
							if (value.Key.Equals(key))
							{
								rackModel = value;
								keyToRemoved.Add(d.Key);
							}
						}
					}

					// The rack is removed from every array list that held it. Lists left empty are
					// dropped, so the dictionary never holds an empty list after this runs.
					if (rackModel != null)
					{
						foreach (var keyData in keyToRemoved)
						{
							_newRacksCreatedDict[keyData].Remove(rackModel);
							if (_newRacksCreatedDict[keyData].Count == 0)
							{
								_newRacksCreatedDict.Remove(keyData);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the dialog which askes user about destination of racks. This function determinas the number of
		/// amplifiers required for all the racks & then shows the Racks address dialog based on the user settings.
		/// </summary>
		/// <param name="containers"></param>
		private bool ShowAddressRackDialog(List<ICircuitableContainerViewModel> containers)
		{
			// If atleast one new rack needed for any one container of the given collection, then only we show
			// the address rack dialog.
			if (IsNewRacksRequiredForAmplification(containers))
			{
				TelnetLog.Assert(_rackAddressViewModel != null, "NULL FOund");
				_rackAddressViewModel.Initialize(_rackAddressInformation, containers);
				_windowGoverner.ShowDialog(_rackAddressViewModel);
				_rackAddressInformation = _rackAddressViewModel.AssociatedRackAddressInfo;
				return !_rackAddressViewModel.IsOperationCanceled;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Checks whether atleast one unassociated new rack/device needed for given collection.
		/// </summary>
		private bool IsNewRacksRequiredForAmplification(List<ICircuitableContainerViewModel> viewModels)
		{
			// The counts are rebuilt from scratch on each call, so repeated associations do not
			// accumulate.
			_rackAddressInformation.Clear();
			bool isNewRackRequired = false;
			viewModels = this.GetSortedArraysAndAliases(viewModels);
			foreach (var viewModel in viewModels)
			{
				var cgnc = viewModel.Model as CircuitableGriddedNodeCollection;
				if (cgnc != null)
				{
					bool rackUprightOrientation;
					// Passing null racks asks for every template, so the count covers all
					// amplifiers this container could need.
					var templates = SpeakerArrayHelpers.GetNewRackTemplates(cgnc, null/*null indicates that all templates to be returned*/, out rackUprightOrientation, false);
					if (templates.Count != 0)
					{
						isNewRackRequired = true;
					}
					// Each template's device count is added to the bucket of the array's rack
					// side. It is then shown and addressed per side in the dialog.
					foreach (var t in templates)
					{
						// Update the new rack information.
						switch (cgnc.AssociatedRackOrientation)
						{
							case HouseOrientation.Left:
								_rackAddressInformation.HouseLeftAmplifiersCount += t.NumberOfDevices;
								break;
							case HouseOrientation.Right:
								_rackAddressInformation.HouseRightAmplifiersCount += t.NumberOfDevices;
								break;
							case HouseOrientation.Center:
								_rackAddressInformation.HouseCentreAmplifiersCount += t.NumberOfDevices;
								break;
							case HouseOrientation.None:
								_rackAddressInformation.HouseNoneAmplifiersCount += t.NumberOfDevices;
								break;
						}
					}
				}
			}
			return isNewRackRequired;
		}

		#region Associate Containers

		/// <summary>
		/// Associate each of the circuited speaker arrays to amplifier modules.
		/// This is accomplished by:
		/// 1) finding a new rack template that will accomodate a circuit of unassociated bandpasses.
		/// 2) Check to see if any existing racks are capable of accomodating this circuit.
		/// 3) if so, add the unassociated bandpasses in that circuit to that rack 
		/// 4) if not, create a new rack, and associate it. (using the template found in step 1)
		/// </summary>
		/// <param name="models"></param>
		private void AssociateContainersAndAliases(List<ICircuitableContainerViewModel> models)
		{
			// Node initialization, settings requests and message sends are held back while racks
			// are created. They resume when these scopes end, which happens before zooming.
			using (new SuspendAction(SuspendAction.SuspendActionType.NodeInitialization | SuspendAction.SuspendActionType.DeviceSettingsRequest))
			{
				using (new SuspendAction(SuspendAction.SuspendActionType.AllNodeMessageSends))
				{
					var sortedAndUnpackedViewModels = GetSortedArraysAndAliases(models);
					foreach (ICircuitableContainerViewModel viewModel in sortedAndUnpackedViewModels)
					{
						AssociateContainer(viewModel);
					}
				}
			}
			// Zoom fit runs after all racks are placed, so the view includes them.
			IPMPreferences prefs = _prefsContainer.Prefs as IPMPreferences;
			IZoomSupport venueVm = _activeDocumentTracker.ActiveDocument as IZoomSupport;
			if (venueVm != null && prefs != null && prefs.AutomaticZoomFitEnabled)
			{
				// Zoom to fit the surface
				venueVm.ZoomToFit();
			}
		}

		/// <summary>
		/// Sorts the incoming list in order to set the proper 
		/// amplification order.
		/// </summary>
		/// <param name="viewModels"></param>
		/// <returns></returns>
		private List<ICircuitableContainerViewModel> GetSortedArraysAndAliases(List<ICircuitableContainerViewModel> viewModels)
		{
			List<ICircuitableContainerViewModel> allViewModels = new List<ICircuitableContainerViewModel>();
			allViewModels.AddRange(viewModels);
			// Aliases are appended once after the given arrays. Contains uses reference or Equals
			// identity, so an alias that is also selected is not processed twice.
			foreach (ICircuitableContainerViewModel viewModel in viewModels)
			{
				var connected = viewModel.GetAliasedViewModels();
				foreach (ICircuitableContainerViewModel child in connected)
				{
					if (!allViewModels.Contains(child))
					{
						allViewModels.Add(child);
					}
				}
			}


			// Sorted: io first, by amp order, then handle auto 
			List<ICircuitableContainerViewModel> usedOrder = new List<ICircuitableContainerViewModel>();

			// "new"-style processing
			List<ICircuitableContainerViewModel> autoOrder = new List<ICircuitableContainerViewModel>();
			foreach (ICircuitableContainerViewModel viewModel in allViewModels)
			{
				var cgnc = viewModel.Model as CircuitableGriddedNodeCollection;
				// A view model whose model is not a CircuitableGriddedNodeCollection lands in the
				// ordered group. The comparer treats it as equal to everything.
				if (cgnc != null && cgnc.AmplificationOrder == -1)
				{
					autoOrder.Add(viewModel);
				}
				else
				{
					usedOrder.Add(viewModel);
				}
			}
			
			// Insertion sort keeps equal elements in their input order, so ties keep the selection
			// order and aliases stay after their sources.
			TeltaNexCommon.InsertionSort(usedOrder, CompareAmplificationOrder);
			TeltaNexCommon.InsertionSort(autoOrder, CompareHouseOrientation);

			usedOrder.AddRange(autoOrder);

			return usedOrder;
		}

		/// <summary>
		/// Associate the amplifiers by Amplification Order, starting with pre-ordered arrays first.
		/// </summary>
		/// <param name="container"></param>
		private void AssociateContainer(ICircuitableContainerViewModel container)
		{
			CircuitableGriddedNodeCollection cgnc = container.Model as CircuitableGriddedNodeCollection;
			if (cgnc == null)
			{
				return;
			}

			// Arrays whose bandpasses are all associated get no new racks.
			if (!cgnc.HasUnassociatedBandpasses())
			{
				return;
			}

			using (WaitCursor w = new WaitCursor())
			{
				// Gather the existing racks.
				List<PMRackModel> currentRacks = new List<PMRackModel>();

				// Find the ideal amp size & whether or not to use V-RACK2
				bool rackUprightOrientation;
				var newRackTemplates = SpeakerArrayHelpers.GetNewRackTemplates(cgnc,
					currentRacks,
					out rackUprightOrientation,
					false);
				// The auto mode is set from the templates before racks are built from them.
				SetAutoAmplifiedMode(container, newRackTemplates);
				List<PMRackModel> newRacksForContainer = new List<PMRackModel>();
				foreach (var newRackTemplate in newRackTemplates)
				{
					// The factory reads ProductName when the collection is created, so it must be
					// set before each AddNewRack.
					_collectionFactory.ProductName = newRackTemplate.ProductName;
					var newRack = AddNewRack(container, newRackTemplate);
					if (newRack != null)
					{
						newRacksForContainer.Add(newRack);
					}
				}
				currentRacks.AddRange(newRacksForContainer);

				// Determine the order we wish to process the circuits to maximize our ability to fill
				// a rack with all bandpasses in a single circuit.
				// Start with the first circuit (highest impedance)
				List<ICircuit> circuitsInInsideToOutsideOrder = cgnc.GetCircuitsSortedInsideToOutside();
				var generic = cgnc.GetGenericSpeaker();
				foreach (ICircuit circuit in circuitsInInsideToOutsideOrder)
				{
					SpeakerCircuit scircuit = (SpeakerCircuit)circuit;
					// connect its bandpasses to racks.
					foreach (IBandpass bp in scircuit.UnassociatedBandpasses)
					{
						// Need to use currentRacks instead of racks, because new racks are created and nested within this Container() Loop.
						AssociateBandpass(currentRacks, bp, container, rackUprightOrientation, scircuit.AmplifierSide);
						//Setting existing speaker preset to Bandpass, which is newly added to rack.
						if (generic != null)
						{
							LoadPresetsForGenericSpeakers(generic, bp);
						}
					}
				}

				//Address new racks which are newly added to design,based on whether address specified in PM
				//preferences or not.
				if (_rackAddressInformation.IsAddressSpecified && newRacksForContainer.Count > 0)
				{
					this.ReaddressDevicesContainedInRacks(cgnc.AssociatedRackOrientation, newRacksForContainer);
				}
			}
		}

		private void SetAutoAmplifiedMode(ICircuitableContainerViewModel container, List<IRackTemplate> newRackTemplates)
		{
			CircuitableGriddedNodeCollection cgnc = container.Model as CircuitableGriddedNodeCollection;
			if (cgnc == null)
			{
				return;
			}

			VRackOutputWiringModes mode;
			GetVRackWiringMode(cgnc.RackTemplate, out mode);
			// The auto mode changes only when the array's own template uses one of the
			// V-band-by-square wiring modes.
			if (mode == VRackOutputWiringModes.VBandBySq2Ch || mode == VRackOutputWiringModes.VBandBySq4Ch)
			{
				List<VRackOutputWiringModes> wiringModes = new List<VRackOutputWiringModes>();
				foreach (var template in newRackTemplates)
				{
					VRackOutputWiringModes modeTemplate;
					if (GetVRackWiringMode(template, out modeTemplate))
					{
						wiringModes.Add(modeTemplate);
					}
				}
				if (wiringModes.Count > 0)
				{
					// Default to the first. There will likely only be one...
					cgnc.AutoAmplifiedMode = wiringModes.Distinct().First();
				}
			}
		}

		/// <summary>
		/// This returns true only for 2- or 4-channel V-rack templates. Otherwise the mode stays
		/// Unknown.
		/// </summary>
		private bool GetVRackWiringMode(IRackTemplate template, out VRackOutputWiringModes mode)
		{
			mode = VRackOutputWiringModes.Unknown;

			VRack2ChannelTemplate templateVrack2 = template as VRack2ChannelTemplate;
			if (templateVrack2 != null)
			{
				mode = templateVrack2.OutputWiringMode;
				return true;
			}
			VRack4ChannelTemplate templateVrack4 = template as VRack4ChannelTemplate;
			if (templateVrack4 != null)
			{
				mode = templateVrack4.OutputWiringMode;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Readdress the devices contained in the newly created rack as per the input address given in PM preferences.
		/// </summary>
		private void ReaddressDevicesContainedInRacks(HouseOrientation houseOrientation, IList<PMRackModel> newRacks)
		{
			// This value is kept only when the orientation matches none of the cases below.
			ushort startAddress = 1; // "Safe" default

			// This is the total node count over all new racks of this container. It equals the
			// number of addresses this container uses.
			int devices = newRacks.Select(rack => rack.AllNodes).Select(nodes => nodes.Count).Sum();
			// First get the new rack starting address so that we can compute new endAddress (for this container racks).
			switch (houseOrientation)
			{
				case HouseOrientation.Left:
					// The value computed here is the highest address for this container's racks,
					// not the lowest. For example, HouseLeftAddress 10 with 3 new devices gives
					// 12, and the next container on that side starts at 13. The ushort casts wrap
					// silently when the sum passes 65535.
					startAddress = (ushort)(_rackAddressInformation.HouseLeftAddress + devices - 1);
					_rackAddressInformation.HouseLeftAddress = (ushort)(startAddress + 1);
					break;
				case HouseOrientation.Right:
					startAddress = (ushort)(_rackAddressInformation.HouseRightAddress + devices - 1);
					_rackAddressInformation.HouseRightAddress = (ushort)(startAddress + 1);
					break;
				case HouseOrientation.Center:
					startAddress = (ushort)(_rackAddressInformation.HouseCentreAddress + devices - 1);
					_rackAddressInformation.HouseCentreAddress = (ushort)(startAddress + 1);
					break;
				case HouseOrientation.None:
					startAddress = (ushort)(_rackAddressInformation.HouseNoneAddress + devices - 1);
					_rackAddressInformation.HouseNoneAddress = (ushort)(startAddress + 1);
					break;
			}

			// Walking racks and nodes backwards while decrementing from the highest address gives
			// the first node of the first rack the lowest address. With the example above, the
			// three devices become 10, 11 and 12 in rack order.
			for (int i = newRacks.Count - 1; i >= 0 ; i--)
			{
				var allNodes = newRacks[i].AllNodes;
				for (int j = allNodes.Count - 1; j >= 0; j--)
				{
					NodeCollectionManager.Instance.ReaddressDevice(allNodes[j].Address, startAddress--, true);
				}
			}
		}

		/// <summary>
		/// Preset speaker must be applied to amp channel, if Speaker has any preset.
		/// </summary>
		/// <param name="genSpeaker"></param>
		/// <param name="bandpass"></param>
		private void LoadPresetsForGenericSpeakers(IGenericSpeaker genSpeaker, IBandpass bandpass)
		{
			RackBandpass rackBandpass = bandpass.AssociatedBandpass as RackBandpass;
			if (rackBandpass != null)
			{
				GenericSpeakerHelpers.LoadPreset(bandpass, rackBandpass.DeviceKey, rackBandpass.ChannelNumber, genSpeaker);
			}
		}

		/// <summary>
		/// Associates a bandpass with an amp channel in the selected racks. 
		/// Creates new racks as needed.
		/// </summary>
		/// <param name="racks"></param>
		/// <param name="bp"></param>
		/// <param name="container"></param>
		private void AssociateBandpass(IEnumerable<PMRackModel> racks, IBandpass bp, ICircuitableContainerViewModel container, bool doVRack2LRSubs, HouseOrientation ampSide)
		{
			foreach (PMRackModel r in racks.Where(r => r.HasUnassociatedBandpass).ToList())
			{
				CircuitableGriddedNodeCollection collection = container.Model as CircuitableGriddedNodeCollection;
				if (collection != null)
				{
					// Adjust any existing (but moveable) racks to match the orientation of any new arrays, except
					// don't interfere with an AZ-capable rack, or with a rack that already has matching associations.
					if (SpeakerArrayHelpers.SafeToChangeOrientation(r) && !SpeakerArrayHelpers.StageOrientationMatches(collection, r))
					{
						r.AssociationOrientation = collection.AssociatedRackOrientation;
					}

					// First, test to see if the spare channels are available, else use the standard location
					if (collection.UseSpareChannels && SpeakerArrayHelpers.SpareChannelOrientationMatchesRackOrientation(collection, r) ||
						SpeakerArrayHelpers.StageOrientationMatches(collection, r))
					{
						bp.AssociatedBandpass = r.AssociateBandpass(bp, doVRack2LRSubs, ampSide);
						// See if we have successfully associated with a rack.
						if (bp.AssociatedBandpass != null)
						{
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a new rack to the interface and associates it with the viewmodel.
		/// </summary>
		/// <param name="container"></param>
		/// <param name="template"></param>
		/// <returns></returns>
		private PMRackModel AddNewRack(ICircuitableContainerViewModel container, IRackTemplate template)
		{
			/* Setting creation settings to null since device will be placed acc to requirement.
			 * Also, this is to fix the issue when PMTouch UI design is created and user is trying to associate the amps/presets.
			 */
			if (!_newRacksCreatedDict.ContainsKey(container.Model))
			{
				_newRacksCreatedDict.Add(container.Model, new List<PMRackModel>());
			}

			Point p = new Point(0, 0);
			IVenueElementKey parent = NodeCollectionManager.Instance.RootNodeCollection.Key;
			// Setting to null, as this is not used anywhere else with in the project.
			IDeviceCreationSettings settings = null;
			var type = template is VRackTemplate ? DeviceContainerType.V_Rack : DeviceContainerType.Standalone;
			IPMVenueViewModel surface = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
			TelnetLog.Assert(surface != null);
			INodeCollection newCollection = surface.CollectionModel(parent, type, null, null, p);
			
			ICollectionViewModel viewModel = surface.CollectionViewModel(parent, newCollection, p);
			bool visible = viewModel.IsVisible;
			// The rack stays hidden while its products are added and it is positioned. Visibility
			// is restored before ConfigureRackBandpasses, which must run on a visible rack.
			viewModel.IsVisible = false;

			System.Drawing.Point pt = new System.Drawing.Point(0, 0);
			foreach (var productName in template.ProductNames)
			{
				//Temporarily, rename the VRack2 Amplifier product name from "4x3500HD" to "4x3500 HD" .
				//Since "4x3500HD" is not found in ProductInfoCollection. hence it will add "I-TECH HD" product with empty model.
				var name = productName.Replace("4x3500HD", "4x3500 HD");
				IProductInfo pinfo = QuantityItem<IProductInfo>.TheProductInfoCollection.FindProductClassName(name);
				// If all those are used, then default device ContainerType is used.
				if (pinfo.ContainerType == DeviceContainerType.Unknown)
				{
					pinfo.ContainerType = DeviceContainerType.Standalone; // Standalone represents device.
				}
				// Finally have the CollectionModel add
				viewModel.AddProducts(new QuantityItem<IProductInfo>(pinfo), false, ref settings, pt);
				// Each product gets the next row inside the rack.
				pt.Y += 1;
			}
			PMRackModel model = viewModel.Model as PMRackModel;
			if (model != null)
			{
				model.Template = template;
				CircuitableGriddedNodeCollection containerModel = container.Model as CircuitableGriddedNodeCollection;
				if (containerModel != null)
				{
					model.AssociationOrientation = containerModel.AssociatedRackOrientation;
					// Now that the nodecollection (dmrack) has its orientation set, reset its suggested rackoffset
					ResetRackLocationToTemplateRegion(container, _newRacksCreatedDict[container.Model].Count, viewModel);
					_newRacksCreatedDict[container.Model].Add(model);
				}
			}

			viewModel.IsVisible = visible;

			// Configure the new rack so that it is set for the bandpasses.
			// Must be after rack has isVisible set to true.
			this.ConfigureRackBandpasses(model, template.BandpassLabels);

			if (model == null)
			{
				return null;
			}
			model.Template = template;
			VRackTemplate vTemplate = template as VRackTemplate;
			if (vTemplate != null)
			{
				// The wiring mode is derived from the template's bandpass labels, so it follows
				// the channel naming configured above.
				model.OutputWiringMode = VRackTemplate.GetVRackOutputWiringMode(template.BandpassLabels.ToArray());
			}
			SetRackTemplateDevicePowerModels(model);
			
			return model;
		}

		/// <summary>
		/// Set new amps for appropriate room power model amps.
		/// </summary>
		/// <param name="rack"></param>
		private static void SetRackTemplateDevicePowerModels(PMRackModel rack)
		{
			IRackTemplate template = rack.Template;
			if (template == null ||
				template.ProductNames == null || 
				template.ProductNames.Count == 0)
			{
				return;
			}

			for (int i = 0; i < template.ProductNames.Count; i++)
			{
				// Index i must line up across ProductNames, AmplifierModels and AllNodes. This
				// holds only if products were added in template order, one node each.
				if (template.ProductNames[i] == "I-Tech HD Series")
				{
					string modelStr = template.AmplifierModels[i];
					Node amp = rack.AllNodes[i];
					TelnetLog.Assert(amp != null && amp.ProductName == "I-Tech HD Series");
					SetAmpPowerModel(modelStr, amp);
				}
			}
		}

		private static void SetAmpPowerModel(string modelStr, Node device)
		{
			TelnetLog.Assert(device != null);
			TelnetLog.Assert(!String.IsNullOrEmpty(modelStr));
			int model;
			switch (modelStr)
			{
				case "I-T5000":
					model = 0;
					break;
				case "I-T9000":
					model = 1;
					break;
				case "I-T12000":
					model = 2;
					break;
				default:
					// Only these three model strings are accepted. Any other string on an "I-Tech
					// HD Series" entry aborts the whole association with an exception.
					throw new Exception("Amp viewModel not known");
			}
			// This writes the model index into the installed-room state variable, then sends it to
			// the device and notifies clients.
			StateVariable sv = device.NodeManager.Objects[UserRackBuilder.AmplifierObjectId].StateVariables[UserRackBuilder.AmpModelStateVariableId];
			sv.SetValue(null, model);
			sv.FireChangeNotification(null, eSvChangeType.SendDsc | eSvChangeType.NotifyClient);
		}

		/// <summary>
		/// Configures rack channels with the passed labels.
		/// </summary>
		/// <param name="rack"></param>
		/// <param name="bandpassLabels"></param>
		private void ConfigureRackBandpasses(PMRackModel rack, IList<string> bandpassLabels)
		{
			if (rack == null)
			{
				return;
			}

			// Set the sorted bandpass labels to the channel names of the rack.
			int sumChannelCount = 0;
			foreach (var dev in rack.AllVenueDevices)
			{
				var module = dev as Node;
				if (module != null)
				{
					List<string> bandpassLabelForModuleChannels = new List<string>();
					// Labels are consumed in order across modules. For example, two 4-channel
					// modules take labels 0–3 and 4–7. bandpassLabels must hold at least the total
					// channel count, or indexing throws.
					for (int i = sumChannelCount; i < sumChannelCount + module.NumberOfChannels; i++)
					{
						bandpassLabelForModuleChannels.Add(bandpassLabels[i]);
					}
					rack.ConfigureChannels(module, bandpassLabelForModuleChannels);
					sumChannelCount += module.NumberOfChannels;
				}
			}
		}

		/// <summary>
		/// Give the template region of rack a location
		/// </summary>
		/// <param name="viewModel"></param>
		/// <param name="positionInRackRegion"></param>
		private void ResetRackLocationToTemplateRegion(ICircuitableContainerViewModel container, int positionInRackRegion,
			ICollectionViewModel viewModel)
		{
			int rackHeight = (int)viewModel.RectangleBounds.Height;
			CircuitableGriddedNodeCollection cgnc = container.Model as CircuitableGriddedNodeCollection;
			// start out by putting it below its container.
			Point p = cgnc != null && cgnc.SuggestedOffsetFrom == OffsetOrientation.MiddleUpper ?
				container.Location : container.Location + new Vector(0, container.Height);
			// Use the suggestedRackOffset on this viewModel
			Point newRackLocation = p + container.SuggestedRackOffset;
			// Racks of one container stack downward by their own height. This assumes all racks
			// share the height of the current one.
			newRackLocation.Y += positionInRackRegion * rackHeight;

			viewModel.Location = newRackLocation;
		}

		#endregion

		#region Comparers

		/// <summary>
		/// Lower AmplificationOrder sorts first.
		/// </summary>
		public static int CompareAmplificationOrder(ICircuitableContainerViewModel x, ICircuitableContainerViewModel y)
		{
			CircuitableGriddedNodeCollection xcgnc = x.Model as CircuitableGriddedNodeCollection;
			CircuitableGriddedNodeCollection ycgnc = y.Model as CircuitableGriddedNodeCollection;
			if (xcgnc == null || ycgnc == null)
			{
				return 0;
			}
			int xGain = xcgnc.AmplificationOrder;
			int yGain = ycgnc.AmplificationOrder;
			if (xGain > yGain)
			{
				return 1;
			}
			if (xGain < yGain)
			{
				return -1;
			}
			// Equal gaines, one has subs sub is bigger of the two
			var xSpeakers = xcgnc.GetAllModels();
			var ySpeakers = ycgnc.GetAllModels();
			bool xHasSub = xSpeakers.Any(m => m.IsSub);
			bool yHasSub = ySpeakers.Any(m => m.IsSub);
			if (!xHasSub && yHasSub)
			{
				return -1;
			}
			if (xHasSub && !yHasSub)
			{
				return 1;
			}
			return 0;
		}

		public static int CompareHouseOrientation(ICircuitableContainerViewModel x, ICircuitableContainerViewModel y)
		{
			CircuitableGriddedNodeCollection xcgnc = x.Model as CircuitableGriddedNodeCollection;
			CircuitableGriddedNodeCollection ycgnc = y.Model as CircuitableGriddedNodeCollection;
			if (xcgnc == null || ycgnc == null)
			{
				return 0;
			}

			int xSide = (int)xcgnc.AssociatedRackOrientation;
			int ySide = (int)ycgnc.AssociatedRackOrientation;
			// On the same side, Left arrays sort by X descending, so the rightmost comes first.
			// All other sides sort by X ascending. Different sides sort by the integer value of
			// HouseOrientation.
			if (xSide == ySide)
			{
				double xX = x.Location.X;
				double yX = y.Location.X;
				switch (xSide)
				{
					case (int)HouseOrientation.Left:
					{
						if (xX > yX)
						{
							return -1;
						}
						else if (xX < yX)
						{
							return 1;
						}
						return 0;
					}
					default:
					{
						//Far to left + enter from 
						if (xX > yX)
						{
							return 1;
						}
						else if (xX < yX)
						{
							return -1;
						}
						return 0;
					}
				}
			}
			// When the sides differ they are never equal, so the result is only 1 or -1.
			if (xSide > ySide)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		#endregion

		#region Selection

		/// <summary>
		/// Get the view model children that are currently selected on the active document.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<ICircuitableContainerViewModel> GetSelectedCiruitContainers()
		{
			if (_activeDocumentTracker != null && _activeDocumentTracker.ActiveDocument != null)
			{
				IPMVenueViewModel surface = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
				if (surface != null)
				{
					var items = surface.GetSelectedLeafItems();
					// Only selected leaf items that are circuitable containers are returned.
					return items.OfType<ICircuitableContainerViewModel>();
				}
			}
			return Enumerable.Empty<ICircuitableContainerViewModel>();
		}

		#endregion
	}
}
