/*
 * Keeps the static grouping tree behind the grouping toolbox and drives the toolbox's editing
 * workflow on top of it. Speaker templates live in AllTemplates, and each is linked to its parent
 * by ParentGuid. GroupingMap maps each tree view model to its bandpasses, and
 * BandpassToGroupingItemMap is its inverse, used to restyle mute buttons whenever a bandpass's
 * muting changes. The instance side reacts to state-machine mode messages, tree selection and the
 * New/Edit/Duplicate/Rename/Delete/OK/Cancel buttons, switching Mode to enable buttons and to
 * choose single or multiple bandpass selection. Static XML readers and writers persist the
 * templates, circuit groups and user groups. Because most state is static, every instance and
 * every static helper reads and writes the same collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Controls;
using PMComponents.Interfaces;
using PMComponents.Views;
using Utilities;
// ReSharper disable PossibleUnintendedReferenceComparison
namespace PMComponents.ViewModels
{
	public sealed class GroupingToolboxViewModel : Screen, IGroupingToolboxViewModel, IHaveCustomVisibilityConditions, IWindowViewModel, IHaveDockingPrecedence, IHandleModeChanged<IModeChangedMessage>, IGroupingSelector, IHandle<SelectionEvent>, IDisposable, IReapOnlyOnApplicationClose
	{
		#region Public Fields
		/// <summary>
		/// Fixed id for the root "Venue" template; master templates are the ones whose ParentGuid
		/// equals it.
		/// </summary>
		public static readonly Guid VenueGroupingGuid = new Guid("00000000000000000000000000000001");
		/// <summary>
		/// Fixed id for the root "User Groups" template; user groups created here are given it as
		/// their parent id.
		/// </summary>
		public static readonly Guid UserGroupingGuid = new Guid("00000000000000000000000000000002");
		/// <summary>
		/// Display name of the user-groups root; IsSelectedItemValid rejects any item with this
		/// name.
		/// </summary>
		private const string USER_GROUPS = "User Groups";
		#endregion

		#region Private Fields
		private readonly GroupTemplateViewModel _venueItem;
		private readonly GroupTemplateViewModel _userGroupsItem;
		/// <summary>
		/// Group currently under edit, set by OnEdit and cleared by OnDelete; the Editing
		/// instruction text embeds it.
		/// </summary>
		private CircuitBandpassGroupViewModel _beingEdited;
		/// <summary>
		/// Snapshot of the edited group's model taken in OnEdit; OnCancel puts it back, and OnOK or
		/// OnDelete discard it.
		/// </summary>
		private CircuitBandpassGroup _beingEditedModelCopy;
		private readonly IStateMachine _stateMachine;
		private readonly IEventAggregator _eventAggregator;
		private static IPMVenueItemMediator _pmVenueMediator;
		private SignalGeneratorViewModel _sigGenVM;
		private readonly IWindowRemote _remote;
		private GroupingToolboxView _view;
		/// <summary>
		/// Private snapshot filled by ArrayConfigurationBackup and copied back by
		/// ArrayConfigurationRestore.
		/// </summary>
		private readonly GroupingMap _backupMap = new GroupingMap();
		/// <summary>
		/// Mute-button styles are static so the static DetermineAndUpdateMuteIconStyle can use
		/// them; they start empty and are replaced from the view's resources once a view attaches.
		/// </summary>
		private static Style _mixedStateStyle1 = new Style();
		private static Style _mixedStateStyle2 = new Style();
		private static Style _normalStateStyle = new Style();
		#endregion
		#region Public Properties and Fields
		/// <summary>
		/// Shared map from every tree view model to its bandpass list; nearly every static and
		/// instance method reads or edits it.
		/// </summary>
		public static GroupingMap GroupingMap = new GroupingMap();
		/// <summary>
		/// Inverse of GroupingMap: bandpass to every view model that includes it. Rebuilt by
		/// UpdateBandpassToGroupingMap and extended by UpdateButtonMap.
		/// </summary>
		public static readonly Dictionary<IBandpass, List<GroupingItemViewModel>> BandpassToGroupingItemMap = new Dictionary<IBandpass, List<GroupingItemViewModel>>();
		public static List<SpeakerTemplate> AllTemplates = new List<SpeakerTemplate>();
		public static List<CircuitBandpassGroup> UserGroups = new List<CircuitBandpassGroup>();
		/// <summary>
		/// Walks up the template chain starting at groupId, the starting template included, adding
		/// each template found and then moving to its ParentGuid. It stops as soon as no template
		/// in AllTemplates has the current id, so an unknown groupId gives an empty list.
		/// </summary>
		public static List<SpeakerTemplate> AllParentsOfGroup(Guid groupId)
		{
			List<SpeakerTemplate> template = new List<SpeakerTemplate>();
			SpeakerTemplate next;
			while ((next = AllTemplates.FirstOrDefault(t => t.GuidId == groupId)) != null)
			{
				template.Add(next);
				groupId = next.ParentGuid;
			}
			return template;
		}



		/// <summary>
		/// Returns true without asking when the array has nothing to lose: no EQ-related groups, no
		/// circuits with LAC EQs, and no delay or gain settings. Otherwise it asks the user and
		/// returns true only for Yes.
		/// </summary>
		public bool VerifyDataDeletion(CircuitableGriddedNodeCollection cgnc, bool needsInit = false, bool isDeletion = false, bool isArrayConfiguration = false)
		{
			if (needsInit)
			{
				// Rebuilds the tree first when the caller asks for it, so the group lookup below
				// sees current GroupingMap contents.
				InitializeTree();
			}
			List<IGroupingItemModel> groups = FindAllEQRelatedGroupsOfArrayKey(cgnc);
			// LAC data is populated before the circuits with LAC EQs are queried on the next line.
			cgnc.PopulateLacData();
			List<ICircuit> lacCircuits = cgnc.CircuitsWithLacEQs(-1);
			bool hasDelayGain = cgnc.HasDelayOrGainSettings(-1);

			if (groups.Count == 0 && lacCircuits.Count == 0 && !hasDelayGain)
			{
				return true;
			}

			return VerifyLacAndEqDeletions(isDeletion, isArrayConfiguration);
		}

		/// <summary>
		/// Shows a Yes/No warning box and reports whether the user chose Yes; any other result
		/// counts as declining.
		/// </summary>
		public static bool VerifyLacAndEqDeletions(bool isDeletion = false, bool isArrayConfiguration = false)
		{
			string message = GetVerifyDeletionString(isDeletion, isArrayConfiguration);
			WPFMessageBoxResult result = WPFMessageBox.Show(
				TeltaNexStrings.APP_NAME,
				message,
				WPFMessageBoxButtons.YesNo,
				WPFMessageBoxImage.Warning
			);

			return result == WPFMessageBoxResult.Yes;
		}

		/// <summary>
		/// For example, isDeletion true and isArrayConfiguration false gives "...This deletion will
		/// result in their loss." with no Cancel hint. isArrayConfiguration true adds a paragraph
		/// saying Cancel can still undo the change.
		/// </summary>
		private static string GetVerifyDeletionString(bool isDeletion, bool isArrayConfiguration)
		{
			return "There are existing EQs, Delays and/or Gains that have been set for this array." +
				"\nThis" + (isDeletion ? " deletion" : " change") + " will result in their loss.\n\n" +
				(isArrayConfiguration ? "If you select YES you can still avoid losing these settings by pressing the Cancel button after this message closes.\n\n" : string.Empty) +
				"Do you wish to continue?";
		}

		/// <summary>
		/// Starts from every group related to the array key and keeps only those tied to EQ. A
		/// group is kept if it is a circuit group containing all bandpasses of some circuit with
		/// LAC EQs, or if its id has an entry in EQTuningPanelViewModel.GroupEQMapping.
		/// </summary>
		public static List<IGroupingItemModel> FindAllEQRelatedGroupsOfArrayKey(CircuitableGriddedNodeCollection cgnc)
		{
			List<IGroupingItemModel> groups = GroupsRelatedToArrayKey(cgnc.Key);
			List<ICircuit> lacCircuits = cgnc.CircuitsWithLacEQs(-1);
			// itemsToRemove is the same list as groups; the loop iterates a ToList copy so that
			// removing from groups during iteration does not invalidate the enumerator.
			List<IGroupingItemModel> itemsToRemove = groups;
			foreach (IGroupingItemModel model in itemsToRemove.ToList())
			{
				CircuitBandpassGroup circuitGroup = model as CircuitBandpassGroup;
				if (circuitGroup == null || !lacCircuits.Any(c => c.Bandpasses.All(bp => circuitGroup.Bandpasses.Contains(bp))))
				{
					if (!EQTuningPanelViewModel.GroupEQMapping.ContainsKey(model.GuidId))
					{
						groups.Remove(model);
					}
				}
			}

			return groups.Distinct().ToList();
		}

		/// <summary>
		/// Collects the first template that owns the key, the children GroupingMap reports for it,
		/// and every ancestor up to a template whose ParentGuid is empty or whose parent is
		/// missing. The result has duplicates removed; an unowned key gives an empty list.
		/// </summary>
		public static List<IGroupingItemModel> GroupsRelatedToArrayKey(IVenueElementKey key)
		{
			List<IGroupingItemModel> groups = new List<IGroupingItemModel>();
			SpeakerTemplate template = AllTemplates.FirstOrDefault(t => t.ArrayChildrenKeys.Contains(key));
			if (template == null)
			{
				return groups;
			}

			groups.Add(template);
			List<IGroupingItemModel> children = GroupingMap.FindChildrenOfGroup(template);
			children.ForEach(groups.Add);

			SpeakerTemplate nextParent;
			while (template.ParentGuid != Guid.Empty
				&& (nextParent = AllTemplates.FirstOrDefault(t => t.GuidId == template.ParentGuid)) != null)
			{
				groups.Add(nextParent);
				template = nextParent;
			}

			return groups.Distinct().ToList();
		}

		/// <summary>
		/// Gathers the speaker arrays of the template that owns the key. When that template is not
		/// directly under Venue, it also adds the arrays of every sibling template sharing the same
		/// parent. Arrays under a master template's direct children are therefore grouped together
		/// for delays, while a master template stands alone.
		/// </summary>
		public static List<ICircuitableContainerViewModel> AssociatedArraysForDelays(IVenueElementKey key)
		{
			List<ICircuitableContainerViewModel> arraysForDelays = new List<ICircuitableContainerViewModel>();
			SpeakerTemplate template = AllTemplates.FirstOrDefault(t => t.ArrayChildrenKeys.Contains(key));
			if (template == null)
			{
				return arraysForDelays;
			}

			arraysForDelays.AddRange(template.GetSpeakerArrays());
			if (template.ParentGuid != VenueGroupingGuid)
			{
				// find all the speaker arrays children of the parent of the array
				IEnumerable<SpeakerTemplate> siblings = AllTemplates.Where(t => t != template && t.ParentGuid == template.ParentGuid);
				foreach (SpeakerTemplate sibling in siblings)
				{
					arraysForDelays.AddRange(sibling.GetSpeakerArrays());
				}
			}

			return arraysForDelays;
		}

		/// <summary>
		/// Finds all groups that currently reference a bandpass.
		/// </summary>
		/// <param name="bandpass"></param>
		/// <param name="includeBandpassGroups">
		/// If true, also includes circuit groups ("Circuit 1", etc.) in the list.
		/// </param>
		/// <returns></returns>
		public static List<IGroupingItemModel> FindGroupsContainingBandpass(IBandpass bandpass, bool includeBandpassGroups = false)
		{
			// As the code stands, an entry is included when the flag is set, when its key is not a
			// circuit-group view model, or when its model name contains "Circuit". Without the
			// flag, only circuit-group view models whose name lacks "Circuit" are skipped.
			List<IGroupingItemModel> groups = new List<IGroupingItemModel>();

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				List<IBandpass> bandpasses = pair.Value;
				if (bandpasses.Contains(bandpass))
				{
					if (includeBandpassGroups || !(pair.Key is CircuitBandpassGroupViewModel) || pair.Key.Model.Name.Contains("Circuit"))
					{
						groups.Add(pair.Key.Model);
					}
				}
			}

			return groups;
		}

		public static SpeakerTemplate GetTemplate(Guid guid)
		{
			// SingleOrDefault returns null when no template matches and throws if more than one
			// template shares the id.
			return AllTemplates.SingleOrDefault(t => t.GuidId == guid);
		}

		/// <summary>
		/// Removes every template except the two roots, then empties GroupingMap and UserGroups;
		/// BandpassToGroupingItemMap is left as it is.
		/// </summary>
		public static void Reset()
		{
			List<SpeakerTemplate> items =
				AllTemplates.Where(x => x.GuidId != VenueGroupingGuid && x.GuidId != UserGroupingGuid).ToList();

			items.ForEach(item => AllTemplates.Remove(item));
			GroupingMap.Map.Clear();
			UserGroups.Clear();
		}

		/// <summary>
		/// Master templates are the direct children of the Venue root.
		/// </summary>
		public List<SpeakerTemplate> GetMasterTemplates()
		{
			return AllTemplates.Where(t => t.ParentGuid == VenueGroupingGuid).ToList();
		}

		/// <summary>
		/// Creates the template under the given parent id and registers it in the shared list; the
		/// caller must supply a parent that exists for tree walks to reach it.
		/// </summary>
		public static SpeakerTemplate AddTemplate(string name, Guid parent)
		{
			SpeakerTemplate template = new SpeakerTemplate(name, parent);
			AllTemplates.Add(template);
			return template;
		}

		public static SpeakerTemplate AddMasterTemplate(string name)
		{
			SpeakerTemplate template = new SpeakerTemplate(name, VenueGroupingGuid);
			AllTemplates.Add(template);
			return template;
		}

		/// <summary>
		/// Requires stateMachine, events and pmVenueMediator to pass GuardClause. It subscribes to
		/// the aggregator and to each mode it must react to, then builds the two root nodes with
		/// their fixed ids.
		/// </summary>
		public GroupingToolboxViewModel(IStateMachine stateMachine,
			ICommonRemoteFactory commonRemoteFactory,
			IEventAggregator events,
			IPMVenueItemMediator pmVenueMediator)
		{
			GuardClause.Confirm("Grouping Tool Box", new object[] {
				stateMachine,
				events,
				pmVenueMediator
			});

			// The remote is built from a factory delegate that returns this instance.
			_remote = commonRemoteFactory.CreateRemote(() => this);
			_stateMachine = stateMachine;
			_eventAggregator = events;

			_pmVenueMediator = pmVenueMediator;
			// Subscribing here routes SelectionEvent messages to Handle(SelectionEvent).
			_eventAggregator.Subscribe(this);

			_stateMachine.Subscribe(this, PMOnlineControl.PMPlayback);
			_stateMachine.Subscribe(this, PMOnlineControl.PMSignalGenerator);
			_stateMachine.Subscribe(this, PMOnlineControl.PMRTADiagnostics);
			_stateMachine.Subscribe(this, PMOnlineControl.PMTransferRTAFunction);
			_stateMachine.Subscribe(this, PMModeFunctions.PMArrayTaperingMode);
			_stateMachine.Subscribe(this, PMModeFunctions.PMEQTuningMode);
			_stateMachine.Subscribe(this, PMOnlineControl.PMMeasurementTool);
			_stateMachine.Subscribe(this, PMMainWorkflow.PMEQTuningArrayTapering);
			_stateMachine.Subscribe(this, PMModeFunctions.PMArrayConfiguration);
			_stateMachine.Subscribe(this, PMModeFunctions.PMLoudspeakerControllers);
			_stateMachine.Subscribe(this, PMModeFunctions.PMManageGroups);
			_stateMachine.Subscribe(this, PMModeFunctions.PMMinConfigCircuitShape);
			_stateMachine.Subscribe(this, PMMeasurementShow.PMIsolatingDevices);

			// _mode starts as MakeNew, so this assignment is a real change and runs the AtRest
			// branch of the Mode setter, setting the initial button states. _eventAggregator is
			// already assigned, so the selection-mode message is published.
			Mode = Modes.AtRest;
			DisplayName = "Grouping Toolbox";

			SpeakerTemplate venueItem = new SpeakerTemplate("Venue", Guid.Empty) { GuidId = VenueGroupingGuid };
			// Both roots get a null parent view model and share the static GroupingMap.
			_venueItem = new GroupTemplateViewModel(venueItem, null, GroupingMap);
			AllTemplates.Add(venueItem);

			SpeakerTemplate userGroupsItem = new SpeakerTemplate(USER_GROUPS, Guid.Empty)
			{
				GuidId = UserGroupingGuid
			};

			_userGroupsItem = new GroupTemplateViewModel(userGroupsItem, null, GroupingMap);
			AllTemplates.Add(userGroupsItem);

			VenueGroups = new List<GroupTemplateViewModel> {
				_venueItem,
				_userGroupsItem
			};
			// Styles and the view reference are only available once the view attaches; Dispose
			// removes this handler.
			ViewAttached += _viewAttached;
		}

		public void Dispose()
		{
			ViewAttached -= _viewAttached;
		}

		/// <summary>
		/// Ignores views of any other type. Otherwise it keeps the view, loads the three
		/// mute-button styles from its resources, and restyles every mapped item, because items
		/// styled earlier used the empty placeholder styles.
		/// </summary>
		private void _viewAttached(object sender, ViewAttachedEventArgs e)
		{
			GroupingToolboxView view = e.View as GroupingToolboxView;
			if (view == null)
			{
				return;
			}

			_view = view;

			// The resource lookup with a cast throws if a key is missing or the resource is not a
			// Style.
			_mixedStateStyle1 = (Style)view.Resources["GroupingsToolboxMixedStateToggleButton1"];
			_mixedStateStyle2 = (Style)view.Resources["GroupingsToolboxMixedStateToggleButton2"];
			_normalStateStyle = (Style)view.Resources["GroupingsToolboxToggleButton"];
			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				DetermineAndUpdateMuteIconStyle(pair.Key);
			}
		}

		public GroupingToolboxView View
		{
			get { return _view; }
			set
			{
				_view = value;
				NotifyOfPropertyChange(() => View);
			}
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the venue groups.
		/// </summary>
		/// <value>
		/// The venue groups.
		/// </value>
		public List<GroupTemplateViewModel> VenueGroups { get; set; }
        /// <summary>
        /// Visible only while the state machine is in the playback mode;
        /// Handle(IModeChangedMessage) raises its change notification after every mode message.
        /// </summary>
        public Visibility EditPanelVisibility
        {
		    get
		    {
		        if (!_stateMachine.IsInMode(PMOnlineControl.PMPlayback))
		        {
		            return Visibility.Collapsed;
		        }

		        return Visibility.Visible;
		    }
		}

	    /// <summary>
	    /// Visible only while in the signal generator mode, re-read after each mode message like
	    /// EditPanelVisibility.
	    /// </summary>
	    public Visibility SigGenVisibility
	    {
            get
            {
                if (!_stateMachine.IsInMode(PMOnlineControl.PMSignalGenerator))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
	    }
        /// <summary>
        /// Resolved from the service locator on every access, not cached.
        /// </summary>
        private IPMVenueViewModel _pmVenueViewModel => ServiceLocator.Instance.GetService<IPMVenueViewModel>();

	    /// <summary>
	    /// Null until a view is attached; every tree-walking helper checks for this and does
	    /// nothing.
	    /// </summary>
	    public TreeView Tree
		{
			get
			{
				if (View == null)
				{
					return null;
				}
				return View.TreeView;
			}
		}

		public GroupingItemViewModel ParentVM { get; private set; }
		#endregion

		#region Properties
		/// <summary>
		/// True when either the RTA transfer mode or the combined EQ-tuning/array-tapering workflow
		/// is active, and array tapering mode is active as well.
		/// </summary>
		private bool IsInGroupArrayTaperingMode => (_stateMachine.IsInMode(PMOnlineControl.PMTransferRTAFunction) ||
		                                            _stateMachine.IsInMode(PMMainWorkflow
			                                            .PMEQTuningArrayTapering)) &&
		                                           _stateMachine.IsInMode(PMModeFunctions.PMArrayTaperingMode);
		/// <summary>
		/// True when either RTA diagnostics or the combined EQ-tuning/array-tapering workflow is
		/// active, and EQ tuning mode is active as well.
		/// </summary>
		private bool IsInGroupEQMode => (_stateMachine.IsInMode(PMOnlineControl.PMRTADiagnostics) ||
		                                 _stateMachine.IsInMode(PMMainWorkflow.PMEQTuningArrayTapering)) &&
		                                _stateMachine.IsInMode(PMModeFunctions.PMEQTuningMode);
		/// <summary>
		/// Resolved lazily. If the service is not a SignalGeneratorViewModel, the field stays null
		/// and the lookup runs again on the next access.
		/// </summary>
		public SignalGeneratorViewModel SigGenVM
		{
			get
			{
				if (_sigGenVM == null)
				{
					_sigGenVM = ServiceLocator.Instance.GetService<ISignalGeneratorViewModel>() as SignalGeneratorViewModel;
					NotifyPropertyChanged("SigGenVM");
				}
				return _sigGenVM;
			}
		}
		#endregion

		#region IGroupingSelectorImpl
		/// <summary>
		/// Backing event for SelectionChanged; HandleTreeSelectionChange raises it with whether a
		/// master template was selected.
		/// </summary>
		private event GroupingSelectionChangedEvent _selectionChanged;
		public event GroupingSelectionChangedEvent SelectionChanged
		{
			add { _selectionChanged += value; }
			remove { _selectionChanged -= value; }
		}

		public event EventHandler ButtonPressedEvent;
		public bool IsNewMode => Mode == Modes.MakeNew;
		/// <summary>
		/// Traced cases: no selection gives false; a template other than the User Groups root gives
		/// true; the User Groups root gives false; a circuit group under the User Groups root gives
		/// false; a circuit group under any other parent gives true.
		/// </summary>
		public bool IsVenueGroupItemSelected
		{
			get
			{
				if (SelectedVM == null)
				//if no selection
				{
					return false;
				}
				CircuitBandpassGroupViewModel cbg = SelectedVM as CircuitBandpassGroupViewModel;
				GroupTemplateViewModel cbgParent = cbg?.Parent as GroupTemplateViewModel;
				GroupTemplateViewModel template = SelectedVM as GroupTemplateViewModel;
				if (cbg == null && SelectedVM != _userGroupsItem)
				{
					return true;
				}
				return (cbg == null || cbgParent != _userGroupsItem)
				       && template != _userGroupsItem;
			}
		}

		public GroupingItemViewModel SelectedVM
		{
			get
			{
				if (Tree == null)
				{
					return null;
				}
				return Tree.SelectedItem != null ? Tree.SelectedItem as GroupingItemViewModel : null;
			}
		}
		public IGroupingItemModel SelectedModel => SelectedVM?.Model;

		/// <summary>
		/// Returns the parent's SpeakerTemplate, or null when nothing is selected or the parent is
		/// not a template view model.
		/// </summary>
		public IGroupingItemModel ParentModel
		{
			get
			{
				if (SelectedVM == null)
				{
					return null;
				}
				SpeakerTemplate parentModel = null;
				GroupTemplateViewModel viewModel = SelectedVM.Parent as GroupTemplateViewModel;
				if (viewModel != null)
				{
					parentModel = viewModel.Model as SpeakerTemplate;
				}
				return parentModel;
			}
		}

		/// <summary>
		/// The selection must have children or be a user group. Then it must have at least one
		/// bandpass, every bandpass must be associated, and every associated bandpass must have EQ
		/// entries in the amplifier SV table.
		/// </summary>
		public bool IsValidEQTuningSelection
		{
			get
			{

				CircuitBandpassGroupViewModel circuitBandpassGroupViewModel = SelectedVM as CircuitBandpassGroupViewModel;
				if (
					(
						SelectedVM != null && SelectedVM.Children.Count > 0
					) ||
					(
						IsUserGroup(circuitBandpassGroupViewModel)
					)
					)
				{

					if (GroupSelectionIsFullyAssociated())
					{
						return GroupSelectionHasValidEQSVs(); ;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Only venue-side selections qualify. A template with at least one array key passes at
		/// once; a circuit group whose name contains "Circuit" passes only if all its bandpasses
		/// are associated and have EQ entries.
		/// </summary>
		public bool IsValidArrayTaperingSelection
		{
			get
			{
				if (!IsVenueGroupItemSelected)
				{
					return false;
				}

                GroupTemplateViewModel model = SelectedVM as GroupTemplateViewModel;
                if (model != null)
                {
                    SpeakerTemplate speakerModel = model.Model as SpeakerTemplate;
                    bool hasChildren = (speakerModel.ArrayChildrenKeys.Count() > 0);
                    if (hasChildren)
                    {
                        return true;
                    }
                }


                CircuitBandpassGroupViewModel circuitBandpassGroupViewModel = SelectedVM as CircuitBandpassGroupViewModel;
			    if (circuitBandpassGroupViewModel != null && circuitBandpassGroupViewModel.Name.Contains("Circuit"))
				{
				    if (GroupSelectionIsFullyAssociated())
				    {
				        return GroupSelectionHasValidEQSVs();
				    }
                }


                return false;
			}
		}
		#endregion

		#region General View Properties
		/// <summary>
		/// Applies the action to the item and then recursively to each child container.
		/// ContainerFromItem returns null for children whose containers have not been generated,
		/// such as those under collapsed nodes; the null check at the top skips them.
		/// </summary>
		private void PerformActionOnTreeviewItemAndChildren(TreeViewItem item, Action<TreeViewItem> action)
		{
			if (item == null)
			{
				return;
			}

			action(item);
			//recursively perform action on children
			if (!item.HasItems)
			{
				return;
			}

			foreach (object itemChild in item.Items)
			{
				TreeViewItem itemChildTvi = item.ItemContainerGenerator.ContainerFromItem(itemChild) as TreeViewItem;
				PerformActionOnTreeviewItemAndChildren(itemChildTvi, action);
			}
		}

		/// <summary>
		/// HandleTreeSelectionChange reads this flag; BandpassSelectionChanged clears it briefly so
		/// deselecting the tree does not also clear the venue's bandpass selection.
		/// </summary>
		private bool _clearBandpassesInTreeSelectChange = true;
		#endregion
		#region View Enabling

		private bool _newEnabled;

		/// <summary>
		/// The enabling properties below raise change notifications through NotifyPropertyChanged,
		/// which fires the PropertyChanged event declared in this class.
		/// </summary>
		public bool NewEnabled
		{
			get { return _newEnabled; }
			set
			{
				_newEnabled = value;
				NotifyPropertyChanged("NewEnabled");
			}
		}

		private bool _editEnabled;

		public bool EditEnabled
		{
			get { return _editEnabled; }
			set
			{
				_editEnabled = value;
				NotifyPropertyChanged("EditEnabled");
			}
		}

		private bool _delEnabled;

		public bool DelEnabled
		{
			get { return _delEnabled; }
			set
			{
				_delEnabled = value;
				NotifyPropertyChanged("DelEnabled");
			}
		}

		private bool _dupEnabled;

		public bool DupEnabled
		{
			get { return _dupEnabled; }
			set
			{
				_dupEnabled = value;
				NotifyPropertyChanged("DupEnabled");
			}
		}

		private bool _renameEnabled;

		public bool RenameEnabled
		{
			get { return _renameEnabled; }
			set
			{
				_renameEnabled = value;
				NotifyPropertyChanged("RenameEnabled");
			}
		}

		private bool _okEnabled;

		public bool OkEnabled
		{
			get { return _okEnabled; }
			set
			{
				_okEnabled = value;
				NotifyPropertyChanged("OkEnabled");
			}
		}

		private bool _cancelEnabled;

		public bool CancelEnabled
		{
			get { return _cancelEnabled; }
			set
			{
				_cancelEnabled = value;
				NotifyPropertyChanged("CancelEnabled");
			}
		}

		public string Instructions { get; set; }
		private List<CircuitBandpassGroup> _backupUserGroups;

		/// <summary>
		/// Forwards the routed command's sender and arguments unchanged to any ButtonPressedEvent
		/// subscribers.
		/// </summary>
		public void ButtonPressed(object sender, ExecutedRoutedEventArgs e)
		{
			if (ButtonPressedEvent != null)
			{
				ButtonPressedEvent(sender, e);
			}
		}
		#endregion

		#region IHandle
		/// <summary>
		/// Any selection message may reset the mode or re-evaluate the OK button.
		/// </summary>
		public void Handle(SelectionEvent events)
		{
			CheckOkEnablingAfterCheckReset();
		}

		/// <summary>
		/// On entering a mode, it refreshes item enabling and toggle visibility, and rebuilds the
		/// tree when the mode is the measurement tool. On leaving EQ or tapering inside the
		/// combined workflow, it refreshes enabling only. It then decides whether to clear
		/// selections, and finally re-selects the selected group's bandpasses and refreshes the two
		/// panel visibilities.
		/// </summary>
		public void Handle(IModeChangedMessage message)
		{
			IModeEnteredMessage enteredMessage = message as IModeEnteredMessage;
			if (enteredMessage != null)
			{
				UpdateGroupEnabling();

				if (enteredMessage.CallingMode.Equals(PMOnlineControl.PMMeasurementTool))
				{
					InitializeTree();
				}
				UpdateToggleButtonVisibility();
			}
			else if (_stateMachine.IsInMode(PMMainWorkflow.PMEQTuningArrayTapering))
			{
				IModeLeftMessage leftMessage = message as IModeLeftMessage;
				if (leftMessage != null)
				{
					bool leftEQ = leftMessage.CallingMode.Equals(PMModeFunctions.PMEQTuningMode);
					bool leftTaper = leftMessage.CallingMode.Equals(PMModeFunctions.PMArrayTaperingMode);
					if (leftEQ || leftTaper)
					{
						UpdateGroupEnabling();
					}
				}
			}

			// Selections are cleared on mode changes except when moving into device isolation or
			// while in run show.
			bool resetOnDeviceIsolationEnter = true;
			IModeEnteringMessage enteringMessage = message as IModeEnteringMessage;
			if (enteringMessage != null && enteringMessage.CallingMode.Equals(PMMeasurementShow.PMIsolatingDevices))
			{
				resetOnDeviceIsolationEnter = false;
			}

			IModeLeavingMessage leavingMessage = message as IModeLeavingMessage;
			if (leavingMessage != null && leavingMessage.ModesEntering.Contains(PMMeasurementShow.PMIsolatingDevices))
			{
				resetOnDeviceIsolationEnter = false;
			}

			//during run show the above checks are not sufficient because the transition is to the PMRunShow
			//MainWorkflow Mode and therefore the above checks are bypassed.  Check for in run show mode separately
			if (_stateMachine.IsInMode(PMMainWorkflow.PMRunShow))
			{    //multiple PMModes need to be allowed here for visibility reasons
				resetOnDeviceIsolationEnter = false;
			}


			// Even when a reset applies, messages for RTA transfer or RTA diagnostics, and
			// selections valid for group EQ or tapering, keep the current selection.
			if (resetOnDeviceIsolationEnter)
			{
				Enum currMessageMode = message.CallingMode;
				if (!currMessageMode.Equals(PMOnlineControl.PMTransferRTAFunction)
				    && !currMessageMode.Equals(PMOnlineControl.PMRTADiagnostics)
				    && !IsValidEQTuningSelection && !IsValidArrayTaperingSelection)
				{
					ClearVenueSelectionAndHighlight();
					ClearTreeViewSelections();
				}
			}

			// Outside group EQ mode the venue selection is made to match the selected group's
			// bandpasses again, since the reset above may have cleared it.
			if ((!IsInGroupEQMode
				&& SelectedVM != null
				&& SelectedVM.Model != null
				&& SelectedVM.Model.Bandpasses != null
				&& SelectedVM.Model.Bandpasses.Count > 0 )
				)
			{
				SelectedVM.Model.Bandpasses.ForEach( (bp) => { bp.Select(); });
			}
			NotifyPropertyChanged("EditPanelVisibility");
		    NotifyPropertyChanged("SigGenVisibility");
		}
		#endregion

		#region Public Methods

		#region Button Map
		/// <summary>
		/// Initializes the tree.
		/// </summary>
		public void InitializeTree()
		{
			// Rebuilds the tree from scratch. GroupingMap.BackupMap is called before the map is
			// emptied, both roots reload their children, and only the Venue root gets its own map
			// entry. The inverse map is then rebuilt, every item is restyled, and each bandpass
			// gets a fresh muting subscription.
			BandpassToGroupingItemMap.Clear();
			GroupingMap.BackupMap();
			GroupingMap.Map.Clear();
			_venueItem.Children.Clear();
			_userGroupsItem.Children.Clear();

			_venueItem.ExpandSubTree();
			_venueItem.LoadChildren();
			GroupingMap.Map.Add(_venueItem, _venueItem.Model.Bandpasses);

			_userGroupsItem.ExpandSubTree();
			_userGroupsItem.LoadChildren();

			UpdateBandpassToGroupingMap();
			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				DetermineAndUpdateMuteIconStyle(pair.Key);
			}
			List<IBandpass> keys = BandpassToGroupingItemMap.Keys.ToList();
			foreach (IBandpass t in keys)
			{
				// Removing before adding leaves exactly one subscription per bandpass however many
				// times the tree is rebuilt.
				t.BandpassMutingChanged -= BandpassMutingChanged;
				t.BandpassMutingChanged += BandpassMutingChanged;
			}
		}

		/// <summary>
		/// Inverts GroupingMap. For example, A with {bp1, bp2} and B with {bp2} gives bp1 mapped to
		/// [A] and bp2 mapped to [A, B]; an item listing a bandpass twice appears twice in that
		/// bandpass's list.
		/// </summary>
		public static void UpdateBandpassToGroupingMap()
		{
			BandpassToGroupingItemMap.Clear();
			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				List<IBandpass> bandpasses = pair.Value;
				foreach (IBandpass bp in bandpasses)
				{
					if (!BandpassToGroupingItemMap.ContainsKey(bp))
					{
						BandpassToGroupingItemMap.Add(bp, new List<GroupingItemViewModel>());
					}
					BandpassToGroupingItemMap[bp].Add(pair.Key);
				}
			}
		}

		/// <summary>
		/// Removes the key from the first template that owns it. If that template still has keys,
		/// nothing else changes. Otherwise the template and its map entries are removed, and each
		/// ancestor below Venue is removed in turn until one is found that still has a child
		/// template or is missing.
		/// </summary>
		public void PurgeKey(IVenueElementKey key)
		{
			SpeakerTemplate template = AllTemplates.FirstOrDefault(t => t.ArrayChildrenKeys.Contains(key));
			if (template == null)
			{
				return;
			}

			template.ArrayChildrenKeys.Remove(key);
			Guid parentGuid = template.ParentGuid;
			if (template.ArrayChildrenKeys.Count != 0)
			{
				return;
			}

			var referencingTemplates = GroupingMap.Map.Where(x => x.Key.Model.GuidId == template.GuidId);
			referencingTemplates.ToList().ForEach(item => GroupingMap.Map.Remove(item.Key));
			AllTemplates.Remove(template);

			// Example: Venue > Master > Sub, where Sub has just lost its last key. Sub is removed,
			// then Master is removed if no template still names it as parent, and the walk stops
			// on reaching Venue.
			while (parentGuid != VenueGroupingGuid)
			{
				if (AllTemplates.Any(x => x.ParentGuid == parentGuid))
				{
					return;
				}

				template = GetTemplate(parentGuid);
				if (template == null)
				{
					return;
				}

				referencingTemplates = GroupingMap.Map.Where(x => x.Key.Model.GuidId == template.GuidId);
				referencingTemplates.ToList().ForEach(item => GroupingMap.Map.Remove(item.Key));
				parentGuid = template.ParentGuid;
				AllTemplates.Remove(template);
			}
		}
		#endregion

		/// <summary>
		/// Only the top-level tree items are asked to update; nested items are not visited here.
		/// </summary>
		private void UpdateToggleButtonVisibility()
		{
			if (Tree == null)
			{
				return;
			}

			foreach (GroupingItemViewModel vm in Tree.Items.OfType<GroupingItemViewModel>())
			{
				vm.UpdateVisibility();
			}
		}

		/// <summary>
		/// Restyles every tree item that includes the bandpass whose muting changed, using the
		/// inverse map.
		/// </summary>
		private void BandpassMutingChanged(IBandpass bandpass)
		{
			List<GroupingItemViewModel> keys = BandpassToGroupingItemMap[bandpass];
			if (!keys.Any())
			{
				return;
			}
			keys.ForEach(DetermineAndUpdateMuteIconStyle);
		}

		/// <summary>
		/// Updates the button map for the VM
		/// </summary>
		/// <param name="bandpasses"></param>
		/// <param name="vm"></param>
		public void UpdateButtonMap(List<IBandpass> bandpasses, GroupingItemViewModel vm)
		{
			foreach (IBandpass bp in bandpasses)
			{
				if (BandpassToGroupingItemMap.ContainsKey(bp))
				{
					List<GroupingItemViewModel> items = BandpassToGroupingItemMap[bp];
					if (!items.Contains(vm))
					{
						items.Add(vm);
					}
				}
				else
				{
					BandpassToGroupingItemMap.Add(bp, new List<GroupingItemViewModel>(new[] { vm }));
				}
			}
			if (!GroupingMap.Map.ContainsKey(vm))
			{
				GroupingMap.Map.Add(vm, bandpasses);
			}
		}

		#region Tree/Selection Events
		public void TreeSelectionChange(RoutedPropertyChangedEventArgs<object> e)
		{
			HandleTreeSelectionChange(e.NewValue);
		}

		public void ManualTreeSelectionChange(object selectedItem)
		{
			HandleTreeSelectionChange(selectedItem);
		}

		/// <summary>
		/// Handles the tree selection change.
		/// </summary>
		/// <param name="selectedItem">The selected item.</param>
		private void HandleTreeSelectionChange(object selectedItem)
		{
            // The wait cursor is disposed on every exit path, including the early returns.
            using (new WaitCursor())
            {
				if (selectedItem == null || Tree == null)
				{
					return;
				}

				// All item-specific buttons are switched off first and re-enabled below only for
				// the selection types that allow them.
				DelEnabled = false;
				EditEnabled = false;
				OkEnabled = false;
				CancelEnabled = false;
				RenameEnabled = false;
				DupEnabled = false;
				GroupTemplateViewModel gtvm = selectedItem as GroupTemplateViewModel;

				// disable selection of user groups tree
				if (gtvm != null && gtvm == _userGroupsItem)
				{
					gtvm.IsSelected = false;
					return;
				}

				CircuitBandpassGroupViewModel circuitBandpassGroupViewModel = selectedItem as CircuitBandpassGroupViewModel;
				bool isVenue = gtvm != null && gtvm.Name.Equals("Venue");
				bool isUserGroup = IsUserGroup(circuitBandpassGroupViewModel);
				bool isCircuitGroup = circuitBandpassGroupViewModel != null && !isUserGroup;

				if (isUserGroup)
				{
					// Only user groups can be deleted, edited or duplicated; renaming is also
					// allowed for them.
					DelEnabled = EditEnabled = RenameEnabled = DupEnabled = true;
				}

				// Venue-side templates other than Venue itself can be renamed, but circuit groups
				// cannot.
				if (!isVenue && IsVenueGroupItemSelected && !isCircuitGroup)
				{
					RenameEnabled = true;
				}

				if (_clearBandpassesInTreeSelectChange)
				{
					_pmVenueViewModel.UnselectAllBandpasses();
				}

				if (gtvm != null)
				{
					// In group EQ mode a template selection clears the venue highlight and keeps
					// only the tree selection; otherwise the template's bandpasses are selected in
					// the venue.
					if (IsInGroupEQMode)
					{
						_pmVenueViewModel.UnselectAllBandpasses(true);
						gtvm.IsSelected = true;
					}
					else
					{
						gtvm.Model.Bandpasses.ForEach( (bp) => { bp.Select(); } );
					}
				}
				else if (circuitBandpassGroupViewModel != null)
				{
					circuitBandpassGroupViewModel.Bandpasses.ForEach((bp) => { bp.Select(); });
				}

				// A master template is one directly under Venue; subscribers receive this flag
				// only when the selection is a grouping item.
				bool isMasterTemplateSelected = gtvm != null && gtvm.Model != null && gtvm.Model.ParentGuid == VenueGroupingGuid;
				if (_selectionChanged != null)
				{
					GroupingItemViewModel groupitem = selectedItem as GroupingItemViewModel;
					if (groupitem != null)
					{
						_selectionChanged(isMasterTemplateSelected);
					}
				}

                // The shell, run-show ribbon and venue view re-query their group EQ, tapering and
                // measurement commands, because those depend on the new selection.
                IPMShell shell = ServiceLocator.Instance.GetService<IPMShell>();
                shell.NotifyOfPropertyChange("CanShowGroupEQ");
                shell.NotifyOfPropertyChange("CanShowGroupArrayTapering");

                IPMRunShowRibbonViewModel rs = ServiceLocator.Instance.GetService<IPMRunShowRibbonViewModel>();
                rs.NotifyOfPropertyChange("CanShowGroupEQ");

                ServiceLocator.Instance.GetService<IPMVenueViewModel>().NotifyOfPropertyChange("CanOpenMeasurementMode");
            }
		}

		/// <summary>
		/// Anything that is not a grouping item, or any item named "User Groups", is treated as not
		/// selectable.
		/// </summary>
		public bool IsSelectedItemValid(object item)
		{
			GroupingItemViewModel viewModel = item as GroupingItemViewModel;
			if (viewModel == null || viewModel.Name.Equals(USER_GROUPS))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A circuit group counts as a user group only when its parent view model is the User
		/// Groups root.
		/// </summary>
		private bool IsUserGroup(CircuitBandpassGroupViewModel vm)
		{
			if (vm == null)
			{
				return false;
			}

			GroupTemplateViewModel parent = vm.Parent as GroupTemplateViewModel;
			if (parent == null)
			{
				return false;
			}
			return parent == _userGroupsItem;
		}

		/// <summary>
		/// Prompts for a name with "Group of N item(s)" as the default; cancelling or clearing the
		/// name aborts without change. Otherwise it builds a user group over the source's
		/// bandpasses, registers it in UserGroups and GroupingMap, and adds it under the User
		/// Groups root.
		/// </summary>
		private void CreateNewUserGroup(CircuitBandpassGroupViewModel usergrp)
		{
			string name = ModifyGroupName(GetDefaultGroupName(usergrp.Bandpasses));
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			CircuitBandpassGroup userGroup = new CircuitBandpassGroup(name, usergrp.Model.Bandpasses, UserGroupingGuid)
			{
				IsUserGroup = true
			};
			CircuitBandpassGroupViewModel vm = new CircuitBandpassGroupViewModel(userGroup, usergrp.Parent as GroupTemplateViewModel);
			UserGroups.Add(userGroup);
			// The value stored is the new group's bandpass list, so mute styling for this entry
			// is computed from that list.
			GroupingMap.Map.Add(vm, userGroup.Bandpasses);
			_userGroupsItem.Children.Add(vm);
			_userGroupsItem.LoadChildren();
		}

		/// <summary>
		/// Every user group sharing at least one bandpass with the list is dropped. For each such
		/// group, every GroupingMap entry of any kind whose list shares a bandpass with the list is
		/// removed too.
		/// </summary>
		public void ClearAffectedUserGroups(List<IBandpass> bandpasses)
		{
			foreach (CircuitBandpassGroup group in UserGroups.ToList())
			{
				if (group.Bandpasses.Any(bandpasses.Contains))
				{
					UserGroups.Remove(group);
					var referencingTemplates = GroupingMap.Map.ToList()
						.Where(pair => pair.Value.Any(bandpasses.Contains));

					foreach (var pair in referencingTemplates)
					{
						GroupingMap.Map.Remove(pair.Key);
					}
				}
			}
		}

		/// <summary>
		/// A user group is dropped when any of its bandpasses is not a SpeakerBandpass or has been
		/// disposed; map entries whose lists hold a null bandpass are then removed.
		/// </summary>
		public void ValidateUserGroups()
		{
			foreach (CircuitBandpassGroup group in UserGroups.ToList())
			{

				if (group.Bandpasses.Select(bandpass => bandpass as SpeakerBandpass).Any(sbp => sbp == null || sbp.Disposed))
				{
					UserGroups.Remove(group);
					var referencingTemplates = GroupingMap.Map.ToList()
						.Where(pair => pair.Value.Any(bp => bp == null));
					foreach (var pair in referencingTemplates)
					{
						GroupingMap.Map.Remove(pair.Key);
					}
				}
			}
		}

		/// <summary>
		/// Clears the current venue selection and highlight first, so that only the given
		/// bandpasses end up selected.
		/// </summary>
		private void SelectInVenueView(List<IBandpass> bandpasses)
		{
			_pmVenueViewModel.UnselectAllBandpasses(true);
			bandpasses.ForEach((bp) => { bp.Select(); });
		}

		/// <summary>
		/// Templates are always skipped. In group EQ mode only user groups are enabled; in tapering
		/// mode only items whose name contains "Circuit"; in any other mode every group is enabled.
		/// Group EQ mode wins if both modes are active.
		/// </summary>
		public void UpdateGroupEnabling()
		{
			if (GroupingMap == null)
			{
				return;
			}

			bool isArrayTapering = IsInGroupArrayTaperingMode;
			bool isGroupEq = IsInGroupEQMode;

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				if (pair.Key is GroupTemplateViewModel)
				{
					continue;
				}

				if (isGroupEq)
				{
					pair.Key.IsEnabled = pair.Key.Model.IsUserGroup;
				}
				else if (isArrayTapering)
				{
					pair.Key.IsEnabled = pair.Key.Name.Contains("Circuit");
				}
				else
				{
					pair.Key.IsEnabled = true;
				}
			}
		}


		/// <summary>
		/// Finds the circuit group id.
		/// </summary>
		/// <param name="bandpass">The bandpass.</param>
		/// <returns></returns>
		public string FindCircuitGroupId(SpeakerBandpass bandpass)
		{
			if (GroupingMap == null)
			{
				return string.Empty;
			}

			foreach (
				KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map.Where(pair => pair.Key.Name.Contains("Circuit") && !pair.Key.Model.IsUserGroup).Where(pair => pair.Value.Contains(bandpass)))
			{
				return pair.Key.Name.Remove(0, 8);
			}

			return string.Empty;
		}
		#endregion

		/// <summary>
		/// An empty selection or a group with no bandpasses gives false; otherwise every bandpass
		/// must be associated.
		/// </summary>
		public bool GroupSelectionIsFullyAssociated()
		{
			if (SelectedVM == null)
			{
				return false;
			}

			List<IBandpass> bandpasses = SelectedVM.Model.Bandpasses;
			if (bandpasses.Count > 0)
			{
				return bandpasses.All(bp => bp.IsAssociated);
			}
			return false;
		}

		/// <summary>
		/// Unlike GroupSelectionIsFullyAssociated, a group with no bandpasses gives true here,
		/// because All is true for an empty list.
		/// </summary>
		public bool GroupSelectionHasValidEQSVs()
		{
			if (SelectedVM == null)
			{
				return false;
			}

			List<IBandpass> bandpasses = SelectedVM.Model.Bandpasses;
			return bandpasses.All(bp => bp.IsAssociated && BandpassHasValidEQSVs(bp));
		}

		/// <summary>
		/// A bandpass qualifies when its associated bandpass is channel data and the SV table has
		/// at least one EQ band for that device and channel. The bands fetched for the check are
		/// disposed once counted.
		/// </summary>
		private bool BandpassHasValidEQSVs( IBandpass bandpass)
		{
			IChannelData channelData = bandpass.AssociatedBandpass as IChannelData;
			if (channelData == null)
			{
				return false;
			}

			BandGroup eqBands = PMAmplifierSVTable.GetBandsForChannel(channelData.DeviceKey, channelData.ChannelNumber);
			bool validEQSVs = eqBands.Count > 0;
			foreach (EqBand eqBand in eqBands.Cast<EqBand>())
			{
				eqBand.Dispose();
			}

			return validEQSVs;
		}

		#endregion

		#region Fields and Properties
		/// <summary>
		/// Starts as MakeNew so that the constructor's switch to AtRest runs the setter's body.
		/// </summary>
		private Modes _mode = Modes.MakeNew;
		/// <summary>
		/// Only in playback mode, and only when not creating or editing a group, does a selection
		/// change force the toolbox back to AtRest; it returns true when that happened.
		/// </summary>
		private bool CheckForReset()
		{
			if (!_stateMachine.IsInMode(PMOnlineControl.PMPlayback) || (Mode == Modes.MakeNew || Mode == Modes.Editing))
			{
				return false;
			}

			Mode = Modes.AtRest;
			return true;
		}

		/// <summary>
		/// Setting the current value again does nothing. A change sets the bandpass selection mode
		/// and the button states that belong to the new mode.
		/// </summary>
		public Modes Mode
		{
			get { return _mode; }
			set
			{
				if (_mode == value)
				{
					return;
				}

				_mode = value;
				switch (_mode)
				{
					case Modes.AtRest:
						SetBandpassSelectionMode(SelectionMode.Single);
						NewEnabled = true;
						DelEnabled = false;
						OkEnabled = false;
						CancelEnabled = false;
						EditEnabled = false;
						DupEnabled = false;
						RenameEnabled = false;
						Instructions = string.Empty;
						// Returns to rest with nothing selected in the tree.
						ClearTreeViewSelections();
						break;
					case Modes.Selecting:
						SetBandpassSelectionMode(SelectionMode.Single);
						NewEnabled = true;
						DelEnabled = true;
						OkEnabled = false;
						CancelEnabled = false;
						EditEnabled = true;
						DupEnabled = true;
						RenameEnabled = true;
						break;
					case Modes.MakeNew:
						SetBandpassSelectionMode(SelectionMode.Multiple);
						// A new group starts from empty tree and venue selections, with
						// multi-select on so the user can pick its bandpasses.
						ClearSelections();
						Instructions = "Select Items For New User Group";
						NewEnabled = false;
						DelEnabled = false;
						OkEnabled = false;
						CancelEnabled = true;
						EditEnabled = false;
						DupEnabled = false;
						RenameEnabled = false;
						_pmVenueViewModel.UnselectAll();
						break;
					case Modes.Editing:
					// Duplicating shares the Editing button layout and instruction text.
					case Modes.Duplicating:
						SetBandpassSelectionMode(SelectionMode.Multiple);
						Instructions = "Editing selection for \"" + _beingEdited + "\"";
						NewEnabled = false;
						DelEnabled = false;
						EditEnabled = false;
						DupEnabled = false;
						RenameEnabled = false;
						OkEnabled = true;
						CancelEnabled = true;
						break;
					default:
						break;

				}
			}
		}
		#endregion

		/// <summary>
		/// Also re-enables the top-level tree items that OnNew and OnEdit disabled.
		/// </summary>
		public void ResetEditGroupsMode()
		{
			Mode = Modes.AtRest;
			EnableVenueItemSelection(true);
		}

		/// <summary>
		/// In Editing mode the tree selection is left alone. Otherwise, when the selected venue
		/// bandpasses differ from the selected group's, the tree is deselected while the flag keeps
		/// the venue selection. For example, a group {bp1, bp2} with only bp1 selected has
		/// different counts, so the tree is cleared.
		/// </summary>
		public void BandpassSelectionChanged()
		{
			CheckOkEnablingAfterCheckReset();
			if (SelectedVM == null)
			{
				return;
			}

			List<IBandpass> groupBandpasses = SelectedVM.Model.Bandpasses;
			List<SpeakerBandpass> venueBandpasses = _pmVenueMediator.GetSpeakerBandpasses().Where(bp => bp.IsSelected).Select(bp => bp as SpeakerBandpass).ToList();
			if (Mode == Modes.Editing)
			{
				return;
			}
			if (groupBandpasses.Count!=venueBandpasses.Count || groupBandpasses.Any(bp => !venueBandpasses.Contains(bp)))
			{
				_clearBandpassesInTreeSelectChange = false;
				ClearTreeViewSelections();
				_clearBandpassesInTreeSelectChange = true;
			}
		}

		/// <summary>
		/// When no reset happened and the toolbox is creating or editing a group, OK requires at
		/// least one selected bandpass and no selected amplifiers.
		/// </summary>
		private void CheckOkEnablingAfterCheckReset()
		{
			if (CheckForReset())
			{
				return;
			}

			if (Mode == Modes.MakeNew || Mode == Modes.Editing)
			{
				OkEnabled = _pmVenueMediator.GetAllBandpasses().Any(bp => bp.IsSelected) && _pmVenueMediator.SelectedAmps.Count == 0;
			}
		}

		private void ClearSelections()
		{
			ClearTreeViewSelections();
			ClearVenueSelectionAndHighlight();
		}

		private void ClearVenueSelectionAndHighlight()
		{
			_pmVenueViewModel.UnselectAllBandpasses(true);
			_pmVenueViewModel.UnselectAll();
		}

		/// <summary>
		/// Deselects every generated tree item from each top-level item downward.
		/// </summary>
		private void ClearTreeViewSelections()
		{
			if (Tree == null)
			{
				return;
			}

			foreach (object item in Tree.Items)
			{
				TreeViewItem tvi = Tree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
				PerformActionOnTreeviewItemAndChildren(tvi, o => o.IsSelected = false);
			}
		}

		/// <summary>
		/// Only the top-level items with generated containers are switched; their descendants are
		/// not visited.
		/// </summary>
		private void EnableVenueItemSelection(bool enableItems)
		{
			if (Tree == null)
			{
				return;
			}

			foreach (object item in Tree.Items)
			{
				TreeViewItem tvi = Tree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
				if (tvi != null)
				{
					GroupingItemViewModel vm = tvi.DataContext as GroupingItemViewModel;
					if (vm != null)
					{
						vm.IsEnabled = enableItems;
					}
				}
			}
		}

		/// <summary>
		/// For example, three bandpasses give "Group of 3 item(s)".
		/// </summary>
		private static string GetDefaultGroupName(List<IBandpass> groupableItems)
		{
			return "Group of " + groupableItems.Count + " item" + "(s)";
		}

		/// <summary>
		/// Shows the on-screen keypad prefilled with the name; any result other than confirmation
		/// returns an empty string, which callers treat as cancelled.
		/// </summary>
		private string ModifyGroupName(string name)
		{
			OnScreenKeypad osk = new OnScreenKeypad(name, true);
			bool? result = osk.ShowDialog();
			return (result.HasValue && result.Value) ? osk.Value : string.Empty;
		}

		/// <summary>
		/// Publishes a multi-select request that is enabled for Multiple and disabled for any other
		/// mode.
		/// </summary>
		private void SetBandpassSelectionMode(SelectionMode selectMode)
		{
			if (_eventAggregator != null)
			{
				_eventAggregator.Publish(new PMEnableBandpassMultiSelect { enable = (selectMode == SelectionMode.Multiple) });
			}
		}

		/// <summary>
		/// Collects selected bandpasses from every circuit of every circuitable container, in
		/// container and circuit order; a bandpass shared by two circuits appears twice.
		/// </summary>
		private List<IBandpass> GetSelectedBandpasses()
		{
			List<IBandpass> bandpasses = new List<IBandpass>();
			IEnumerable<ICircuitableContainerViewModel> circuitableContainerViewModels = _pmVenueMediator.CircuitableContainers;
			foreach (ICircuitableContainerViewModel circuitableContainerViewModel in circuitableContainerViewModels)
			{
				bandpasses.AddRange(circuitableContainerViewModel.CircuitGridModel.GetCircuits().SelectMany(circuit => circuit.Bandpasses, (circuit, bandpass) => new { circuit, bandpass }).Where(a => a.bandpass.IsSelected).Select(a => a.bandpass));
			}
			return bandpasses;
		}
		#region Array Configuration
		/// <summary>
		/// Copies each bandpass list of both live maps into the private backup so later edits to
		/// the live lists do not reach it; the view-model keys themselves are shared.
		/// </summary>
		public void ArrayConfigurationBackup()
		{
			_backupMap.Map.Clear();
			_backupMap.PrevMap.Clear();

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				List<IBandpass> clone = new List<IBandpass>();
				clone.AddRange(pair.Value);
				_backupMap.Map.Add(pair.Key, clone);
			}

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.PrevMap)
			{
				List<IBandpass> clone = new List<IBandpass>();
				clone.AddRange(pair.Value);
				_backupMap.PrevMap.Add(pair.Key, clone);
			}

			// This stores a copy of the list, so later additions to or removals from UserGroups
			// do not alter the backup.
			_backupUserGroups = new List<CircuitBandpassGroup>(UserGroups);
		}

		/// <summary>
		/// Copies the backup lists back into fresh lists so the backup stays reusable for another
		/// restore; UserGroups is pointed at the backed-up list itself.
		/// </summary>
		public void ArrayConfigurationRestore()
		{
			GroupingMap.Map.Clear();
			GroupingMap.PrevMap.Clear();

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in _backupMap.Map)
			{
				List<IBandpass> clone = new List<IBandpass>();
				clone.AddRange(pair.Value);
				GroupingMap.Map.Add(pair.Key, clone);
			}

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in _backupMap.PrevMap)
			{
				List<IBandpass> clone = new List<IBandpass>();
				clone.AddRange(pair.Value);
				GroupingMap.PrevMap.Add(pair.Key, clone);
			}

			UserGroups = _backupUserGroups;
		}
		#endregion

		/// <summary>
		/// In MakeNew, cancelling the name prompt returns at once and leaves the toolbox in
		/// MakeNew; confirming adds the group. In Editing, the selected bandpasses replace the
		/// group's list and the cancel snapshot is dropped. Both paths mark storage dirty, then
		/// return to rest and clear the venue selection.
		/// </summary>
		public void OnOK()
		{
			List<IBandpass> bps = GetSelectedBandpasses();
			switch (Mode)
			{
				case Modes.MakeNew:
					string name = ModifyGroupName(GetDefaultGroupName(bps));
					if (string.IsNullOrEmpty(name))
					{
						return;
					}
					CircuitBandpassGroup userGroup = new CircuitBandpassGroup(name, bps, UserGroupingGuid);
					UserGroups.Add(userGroup);
					_userGroupsItem.LoadChildren();
					TeltaNexStorage.IsDirty = true;
					break;
				case Modes.Editing:
					_beingEdited.Model.Bandpasses = bps;
					_beingEditedModelCopy = null;
					TeltaNexStorage.IsDirty = true;
					break;
			}
			Mode = Modes.AtRest;
			EnableVenueItemSelection(true);
			ClearVenueSelectionAndHighlight();
		}

		/// <summary>
		/// Restores the model snapshot taken by OnEdit, if any, before returning to rest, so edits
		/// made in the venue during Editing are thrown away.
		/// </summary>
		public void OnCancel()
		{
			EnableVenueItemSelection(true);
			if (_beingEditedModelCopy != null)
			{
				_beingEdited.Model = _beingEditedModelCopy;
			}
			_beingEditedModelCopy = null;
			ResetEditGroupsMode();
			ClearVenueSelectionAndHighlight();
		}

		/// <summary>
		/// Top-level tree items are disabled while a new group is being picked.
		/// </summary>
		public void OnNew()
		{
			Mode = Modes.MakeNew;
			EnableVenueItemSelection(false);
			ClearVenueSelectionAndHighlight();
		}

		/// <summary>
		/// Does nothing without a tree, a selection, or rename permission. Only a non-empty name
		/// that differs from the old one under case-sensitive comparison is applied and marks
		/// storage dirty.
		/// </summary>
		public void OnRename()
		{
			if (Tree == null || SelectedModel == null || !RenameEnabled)
			{
				return;
			}
			string name = SelectedModel.Name;
			string result = ModifyGroupName(name);
			if (!string.IsNullOrEmpty(result) && !string.Equals(result, name, StringComparison.InvariantCulture))
			{
				SelectedVM.Name = result;
				TeltaNexStorage.IsDirty = true;
			}
			Mode = Modes.AtRest;
			ClearVenueSelectionAndHighlight();
		}

		/// <summary>
		/// Only circuit-group models can be deleted. The group leaves GroupingMap, UserGroups and
		/// the User Groups root, the edit state is cleared, and the inverse map is rebuilt so mute
		/// updates no longer reach the removed item.
		/// </summary>
		public void OnDelete()
		{
			if (Tree == null || SelectedVM == null)
			{
				return;
			}
			CircuitBandpassGroup userGroup = SelectedVM.Model as CircuitBandpassGroup;
			if (userGroup == null)
			{
				return;
			}
			GroupingMap.Map.Remove(SelectedVM);
			UserGroups.Remove(userGroup);
			_userGroupsItem.Children.Remove(SelectedVM);
			_beingEditedModelCopy = null;
			_beingEdited = null;
			UpdateBandpassToGroupingMap();
			_eventAggregator.Publish(new UserGroupEvent { Mode = Modes.Deleted });
			Mode = Modes.AtRest;
			TeltaNexStorage.IsDirty = true;
		}

		/// <summary>
		/// Passes briefly through Selecting and always ends at AtRest; only a selected circuit
		/// group is duplicated.
		/// </summary>
		public void OnDuplicate()
		{
			if (Tree == null)
			{
				return;
			}
			Mode = Modes.Selecting;
			CircuitBandpassGroupViewModel groupToDuplicate = null;
			if (Tree.SelectedItem != null)
			{
				groupToDuplicate = Tree.SelectedItem as CircuitBandpassGroupViewModel;
			}
			if (groupToDuplicate != null)
			{
				CreateNewUserGroup(groupToDuplicate);
				ClearVenueSelectionAndHighlight();
				TeltaNexStorage.IsDirty = true;
			}
			Mode = Modes.AtRest;
		}

		/// <summary>
		/// Records the selected circuit group and a snapshot of its model for OnCancel, then
		/// selects its bandpasses in the venue and disables the top-level tree items. Mode is set
		/// to Editing before the snapshot, so the instruction text names the group.
		/// </summary>
		public void OnEdit()
		{
			if (Tree == null)
			{
				return;
			}
			_beingEdited = SelectedVM as CircuitBandpassGroupViewModel;
			if (_beingEdited == null)
			{
				return;
			}
			Mode = Modes.Editing;
			_beingEditedModelCopy = new CircuitBandpassGroup(_beingEdited.Model.Name, _beingEdited.Model.Bandpasses, _beingEdited.Model.ParentGuid)
			{
				IsUserGroup = _beingEdited.Model.IsUserGroup,
				GuidId = _beingEdited.Model.GuidId
			};
			SelectInVenueView(_beingEdited.Model.Bandpasses);
			EnableVenueItemSelection(false);
		}
		#region IWindowViewModel
		public IWindowRemote Remote => _remote;
		/// <summary>
		/// Docked on the left and not brought forward when first shown.
		/// </summary>
		public DockManagerSettings DefaultDisplaySettings => new DockManagerSettings
		(
		selectWhenShown: false,
		initialLocation: Infragistics.Windows.DockManager.PaneLocation.DockedLeft
		);

	    public DocumentOrderOptions DockOrder => DocumentOrderOptions.None;
	    public IVenueElementKey AssociatedElementKey => null;
	    public bool ReplacesViewsOfSameOrder => false;
	    #endregion
		#region IHasUIVisibility
		public bool CustomVisibilityCondition => true;
		#endregion
		#region INotifyPropertyChanged
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
			}
		}
		#endregion

		/// checks to see if all the things are muted, sets the graphic accordingly
		public static void DetermineAndUpdateMuteIconStyle(GroupingItemViewModel vm)
		{
			if (!GroupingMap.Map.ContainsKey(vm))
			{
				return;
			}
			List<IBandpass> bandpasses = GroupingMap.Map[vm];
			int mutedChildren = bandpasses.Count(bp => bp.IsMuted);
			if (mutedChildren == bandpasses.Count)
			{
				vm.ButtonChecked = false;
				vm.ButtonStyle = _normalStateStyle;
			}
			else if (mutedChildren == 0)
			{
				vm.ButtonChecked = true;
				vm.ButtonStyle = _normalStateStyle;
			}
			else
			{
				vm.ButtonStyle = vm.ButtonChecked ? _mixedStateStyle2 : _mixedStateStyle1;
			}
		}

		/// <summary>
		/// Writes every template, roots included, with its name, ids and array keys. It then writes
		/// every non-user group whose name contains "Circuit", with its parent template id and the
		/// ids of its SpeakerBandpass members; other bandpass types are left out.
		/// </summary>
		public static void WriteVenueGroups(XmlTextWriter writer)
		{
			writer.WriteStartElement("VenueGroups");

			foreach (SpeakerTemplate speakerTemplate in AllTemplates)
			{
				writer.WriteStartElement("SpeakerTemplate");
				writer.WriteAttributeString("Name", speakerTemplate.Name);
				writer.WriteAttributeString("GuidId", speakerTemplate.GuidId.ToString());
				writer.WriteAttributeString("ParentGuid", speakerTemplate.ParentGuid.ToString());

				foreach (var arrayKey in speakerTemplate.ArrayChildrenKeys)
				{
					writer.WriteStartElement("ArrayKey");
					writer.WriteAttributeString("Key", arrayKey.ToXmlAttributeString());
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				CircuitBandpassGroupViewModel cbgVM = pair.Key as CircuitBandpassGroupViewModel;
				if (cbgVM == null || cbgVM.Model.IsUserGroup || !cbgVM.Name.Contains("Circuit"))
				{
					continue;
				}

				writer.WriteStartElement("CircuitGroup");
				writer.WriteAttributeString("Name", cbgVM.Name);
				writer.WriteAttributeString("GuidId", cbgVM.Model.GuidId.ToString());

				GroupTemplateViewModel parentVM = cbgVM.Parent as GroupTemplateViewModel;
				if (parentVM != null)
				{
					writer.WriteAttributeString("ParentGuid", parentVM.Model.GuidId.ToString());
				}

				foreach (IBandpass b in cbgVM.Model.Bandpasses)
				{
					SpeakerBandpass bandpass = b as SpeakerBandpass;
					if (bandpass == null)
					{
						continue;
					}

					writer.WriteStartElement("Bandpass");
					writer.WriteAttributeString("GuidId", bandpass.GuidId.ToString());
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Replaces AllTemplates with the templates in the element, roots included, since the
		/// writer saves them too. After all templates are loaded it resolves their bandpasses into
		/// GroupingMap, rebuilds each container's aliased arrays, and finally reads the circuit
		/// groups. A malformed id string makes the Guid constructor throw.
		/// </summary>
		public static void ReadVenueGroups(XElement groupingTreeElement)
		{
			AllTemplates.Clear();

			IEnumerable<XElement> speakerTemplateElements = groupingTreeElement.Elements("SpeakerTemplate");
			List<GroupTemplateViewModel> templateVMs = new List<GroupTemplateViewModel>();
			foreach (XElement speakerTemplateElement in speakerTemplateElements)
			{
				SpeakerTemplate speakerTemplate = new SpeakerTemplate("", System.Guid.Empty);
				XAttribute nameAtt = speakerTemplateElement.Attribute("Name");
				if (nameAtt != null)
				{
					speakerTemplate.Name = nameAtt.Value;
				}
				XAttribute guidIdAtt = speakerTemplateElement.Attribute("GuidId");
				if (guidIdAtt != null)
				{
					speakerTemplate.GuidId = new Guid(guidIdAtt.Value);
				}
				XAttribute parentGuidIdAtt = speakerTemplateElement.Attribute("ParentGuid");
				Guid parentGuid = System.Guid.Empty;
				if (parentGuidIdAtt != null)
				{
					speakerTemplate.ParentGuid = new Guid(parentGuidIdAtt.Value);
				}

				IVenueElementKeyFactory keyFactory = ServiceLocator.Instance.GetService<IVenueElementKeyFactory>();
				IEnumerable<XElement> keyChildren = speakerTemplateElement.Elements("ArrayKey");
				foreach (XElement keyChild in keyChildren)
				{
					XAttribute keyVal = keyChild.Attribute("Key");
					if (keyVal != null)
					{
						speakerTemplate.ArrayChildrenKeys.Add(keyFactory.MakeKeyFromString(keyVal.Value, VenueElementKeyType.Array));
					}

				}

				AllTemplates.Add(speakerTemplate);

				// set up the view model
				GroupTemplateViewModel parentVM = null;
				if (parentGuid != VenueGroupingGuid)
				{
					GroupTemplateViewModel templateVM = templateVMs.Find(t => t.Model.GuidId == parentGuid);
					if (templateVM != null)
					{
						parentVM = templateVM;
					}
				}
				GroupTemplateViewModel newVM = new GroupTemplateViewModel(speakerTemplate, parentVM, GroupingMap);
				templateVMs.Add(newVM);
			}

			foreach (GroupTemplateViewModel templateVM in templateVMs)
			{
				SpeakerTemplate model = templateVM.Model as SpeakerTemplate;
				TelnetLog.Assert(model != null);
				// Bandpasses are fetched only after every template has been read.
				templateVM.Model.Bandpasses = model.GetBandpasses();
				GroupingMap.Map.Add(templateVM, templateVM.Model.Bandpasses);
			}

			// must do all groups after all SpeakerTemplates have been loaded into GroupingMap
			// as circuitable arrays may reference them
			PMComponents.Interfaces.IPMVenueItemMediator mediator = ServiceLocator.Instance.GetService<PMComponents.Interfaces.IPMVenueItemMediator>();
			IEnumerable<PMComponents.Interfaces.ICircuitableContainerViewModel> arrayVMs = mediator.CircuitableContainers;
			foreach (PMComponents.Interfaces.ICircuitableContainerViewModel containerVM in arrayVMs)
			{
				CircuitableGriddedNodeCollection container = containerVM.Model as CircuitableGriddedNodeCollection;
				if (container != null)
				{
					// Aliased arrays are rebuilt from their stored keys; keys that do not resolve
					// to a circuitable collection are skipped.
					container.AliasedArrays.Clear();
					foreach (IVenueElementKey key in container.AliasedArrayKeys)
					{
						var aliasedNode = mediator.GetModelWithKey(key) as CircuitableGriddedNodeCollection;
						if (aliasedNode != null)
						{
							container.AliasedArrays.Add(aliasedNode);
						}
					}
				}
			}

			IEnumerable<XElement> bandpassGroupChildren = groupingTreeElement.Elements("CircuitGroup");
			foreach (XElement bandpassGroupElement in bandpassGroupChildren)
			{
				List<IBandpass> bandpasses = new List<IBandpass>();
				// Each circuit group is attached to the template view model whose id matches its
				// saved ParentGuid; with no match the parent is null.
				CircuitBandpassGroup tmp = new CircuitBandpassGroup("", bandpasses, System.Guid.Empty);
				XAttribute nameAtt = bandpassGroupElement.Attribute("Name");
				if (nameAtt != null)
				{
					tmp.Name = nameAtt.Value;
				}
				XAttribute guidIdAtt = bandpassGroupElement.Attribute("GuidId");
				if (guidIdAtt != null)
				{
					tmp.GuidId = new Guid(guidIdAtt.Value);
				}
				XAttribute parentGuidAtt = bandpassGroupElement.Attribute("ParentGuid");
				Guid parentGuid = Guid.Empty;

				if (parentGuidAtt != null)
				{
					parentGuid = new Guid(parentGuidAtt.Value);
				}
				tmp.ParentGuid = parentGuid;

				IEnumerable<XElement> bandpassChildren = bandpassGroupElement.Elements("Bandpass");
				foreach (XElement bandpassElement in bandpassChildren)
				{
					XAttribute bandpassGuid = bandpassElement.Attribute("GuidId");
					PMVenueItemMediator mediatorLocalMethods = ServiceLocator.Instance.GetService<PMComponents.Interfaces.IPMVenueItemMediator>() as PMVenueItemMediator;
					if (bandpassGuid != null && mediatorLocalMethods != null)
					{
						IBandpass bp = mediatorLocalMethods.GetSpeakerBandpass(new Guid(bandpassGuid.Value));
						tmp.Bandpasses.Add(bp);
					}
				}

				GroupTemplateViewModel parentVM = templateVMs.Find(t => t.Model.GuidId == parentGuid);
				CircuitBandpassGroupViewModel vm = new CircuitBandpassGroupViewModel(tmp, parentVM);
				GroupingMap.Map.Add(vm, vm.Model.Bandpasses);
			}
		}
		/// <summary>
		/// Only view models whose model is a circuit group flagged as a user group are written,
		/// each with its name, id and the ids of its SpeakerBandpass members.
		/// </summary>
		public static void WriteUserGroups(XmlTextWriter writer)
		{
			writer.WriteStartElement("UserGroups");

			foreach (KeyValuePair<GroupingItemViewModel, List<IBandpass>> pair in GroupingMap.Map)
			{
				CircuitBandpassGroup userGroup = pair.Key.Model as CircuitBandpassGroup;
				if (userGroup == null || !userGroup.IsUserGroup)
				{
					continue;
				}

				writer.WriteStartElement("UserGroup");
				writer.WriteAttributeString("Name", userGroup.Name);
				writer.WriteAttributeString("GuidId", userGroup.GuidId.ToString());

				foreach (IBandpass bandpass in userGroup.Bandpasses)
				{
					SpeakerBandpass b = bandpass as SpeakerBandpass;
					if (b == null)
					{
						continue;
					}

					writer.WriteStartElement("Bandpass");
					writer.WriteAttributeString("GuidId", b.GuidId.ToString());
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Each saved user group is rebuilt with its name, id and resolved bandpasses and added to
		/// UserGroups; no GroupingMap entry is created here.
		/// </summary>
		public static void ReadUserGroups(XElement groupingTreeElement)
		{
			IEnumerable<XElement> bandpassGroupChildren = groupingTreeElement.Elements("UserGroup");
			foreach (XElement bandpassGroupElement in bandpassGroupChildren)
			{
				List<IBandpass> bandpasses = new List<IBandpass>();
				CircuitBandpassGroup userGroup = new CircuitBandpassGroup("", bandpasses, VenueGroupingGuid);
				XAttribute nameAtt = bandpassGroupElement.Attribute("Name");
				if (nameAtt != null)
				{
					userGroup.Name = nameAtt.Value;
				}
				XAttribute guidIdAtt = bandpassGroupElement.Attribute("GuidId");
				if (guidIdAtt != null)
				{
					userGroup.GuidId = new Guid(guidIdAtt.Value);
				}

				IEnumerable<XElement> bandpassChildren = bandpassGroupElement.Elements("Bandpass");
				foreach (XElement bandpassElement in bandpassChildren)
				{
					XAttribute bandpassGuid = bandpassElement.Attribute("GuidId");
					PMVenueItemMediator mediatorLocalMethods = ServiceLocator.Instance.GetService<PMComponents.Interfaces.IPMVenueItemMediator>() as PMVenueItemMediator;
					if (bandpassGuid != null && mediatorLocalMethods != null)
					{
						IBandpass bp = mediatorLocalMethods.GetSpeakerBandpass(new Guid(bandpassGuid.Value));
						userGroup.Bandpasses.Add(bp);
					}
				}

				UserGroups.Add(userGroup);
			}
		}

		/// <summary>
		/// An observable collection that delivers change notifications on each handler's own
		/// dispatcher thread.
		/// </summary>
		public class MtObservableCollection<T> : ObservableCollection<T>
		{
			public override event NotifyCollectionChangedEventHandler CollectionChanged;

			protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
			{
				NotifyCollectionChangedEventHandler eh = CollectionChanged;
				if (eh == null)
				{
					return;
				}
				// A handler whose target is a dispatcher object on another thread is invoked
				// asynchronously at data-bind priority with a Reset event, not the original
				// arguments, so it must re-read the whole collection. All other handlers receive
				// the original event synchronously.
				foreach (NotifyCollectionChangedEventHandler d in eh.GetInvocationList())
				{
					DispatcherObject dispObj = d.Target as DispatcherObject;
					if (dispObj != null)
					{
						Dispatcher dispatcher = dispObj.Dispatcher;
						if (dispatcher != null && !dispatcher.CheckAccess())
						{
							dispatcher.BeginInvoke(
								(Action)(() => d(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))),
								DispatcherPriority.DataBind);
							continue;
						}
					}
					d(this, e);
				}
			}
		}
	}
}
