using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Caliburn.Micro;

using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;

using PMComponents.Controls;
using PMComponents.Interfaces;
using Storage.RackBuilder;

using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// View model for the array configuration dialog.
    /// </summary>
    public class ArrayConfigurationViewModel : Screen
    {
        #region Constants

        private const string NoneStr = "None";
        private const string NewVRack12000Item = "VRack12000";
        private const string NewVRack_4X3500Item = "VRack4x3500";
        private const string CreateCustomRackItem = "Create Custom Rack...";

        private const string InvalidCustomCircuitErrorText = "Invalid custom circuit";
        private const string InvalidRackErrorText = "The selected rack(s) do not amplify the entire array. " +
                                                    "You can select a different rack or add a secondary rack to increase coverage.";
        #endregion

        #region Data members

        private readonly IStateMachine _stateMachine;

        private readonly CircuitableGriddedNodeCollection _model;        
        
        /// <summary>
        /// View model for the array we are circuiting
        /// </summary>
        private readonly ISpeakerCollectionBaseViewModel _viewModel;

        private readonly BasicCircuitModes _topboxCircuitMode;
        private readonly BasicCircuitModes _subwooferCircuitMode;
        private readonly IRackTemplate _savedRackTemplate;
        private readonly IRackTemplate _subTemplate;
        private readonly SubwooferModes _subMode;                   
        private readonly SmallboxModes _smallboxMode;
        private readonly VTX_V20Modes _vtxV20Mode;
        private readonly VRackOutputWiringModes _wiringMode;
        private readonly VRackOutputWiringModes _subWiringMode;
        private readonly IAssociateAmpsUtility _associateAmpsUtility;
        private readonly IGroupingToolboxViewModel _groupingToolboxVM;

        private bool _isLoading = true;
        private bool _isCancelled = true;

        private ObservableCollection<VRackOutputWiringModes> _vrackWiringModes;
        private ObservableCollection<VRackOutputWiringModes> _subVRackWiringModes;

        private string _localName;
        private bool _isCircuitingChanged;

        private readonly string _name;
        private readonly bool _haveTopBox;
        private readonly bool _haveSub;

        private SpeakerOrientation _orientation;
        private readonly SpeakerOrientation _orientationOrig;
        private readonly bool _canRotate;
        private readonly bool _useSpareChannels;
        private readonly HouseOrientation _spareChannelRackOrientation;
        private readonly HouseOrientation _associatedRackOrientation;       
        private readonly SpeakerTuningData _tuningData;
        private readonly IEventAggregator _events;
        private readonly IPMNodeCollectionManager _pmNCM;

        private bool _isGenericSpeakerError;
        private GenericSpeaker _genericSpeaker;
        private bool _hasVRX;
        private bool _hasVTX_M20;

        private readonly SuspendAction _suspend;

        private string _genericSpeakerErrorText;
        private IEnumerable<VRackOutputWiringModes> _rackTemplatesPreviewList;
        private int _rackTemplatesPreviewSelectedIndex;
        private VRackOutputWiringModes? _rackTemplatesPreviewSelectedItem;
        private bool _hasDiscardedData;
        private int _subTemplateSelectedIndex;
        private bool _topBoxCircuitModeVerifyDataDeletion;
        #endregion
               
        #region Construction

        /// <summary>
        /// Accepts the Array model and the view to display.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="collectionVM"></param>
        /// <param name="stateMachine"></param>
        /// <param name="associateAmpsUtility"></param>
        /// <param name="events"></param>
        /// <param name="groupingToolboxVM"></param>
        /// <param name="pmNCM"></param>
        public ArrayConfigurationViewModel( 
            Window owner,
            ISpeakerCollectionBaseViewModel collectionVM,
            IStateMachine stateMachine,
            IAssociateAmpsUtility associateAmpsUtility,
            IEventAggregator events,
            IGroupingToolboxViewModel groupingToolboxVM,
            IPMNodeCollectionManager pmNCM)
        {
            GuardClause.Confirm("ArrayConfigurationDialog", owner, collectionVM, stateMachine, associateAmpsUtility, events, pmNCM);

            _stateMachine = stateMachine;
            _associateAmpsUtility = associateAmpsUtility;
            _events = events;
            _groupingToolboxVM = groupingToolboxVM;
            _pmNCM = pmNCM;

            _model = collectionVM.CircuitGridModel;
            _viewModel = collectionVM;

            _name = _model.Name;
            _localName = _name;

            IHaveICircuits haveCircuits = _model;
            IList<SpeakerModel> speakerModels = haveCircuits.GetAllModels();
            _haveTopBox = speakerModels.FirstOrDefault(m => !m.IsSub) != null;
            _haveSub = speakerModels.FirstOrDefault(m => m.IsSub) != null;

            // Save original values
            _topboxCircuitMode = _model.TopBoxCircuitMode;
            _subwooferCircuitMode = _model.SubwooferCircuitMode;            
            _savedRackTemplate = _model.RackTemplate;
            _subTemplate = _model.SubTemplate;
            _subMode = _model.SubMode;
            _smallboxMode = _model.SmallboxMode;
            _vtxV20Mode = _model.VTX_V20Mode;

            // Tuning data (to revert)
            _tuningData = _model.TuningData;

            if (_model.CanRotate)
            {
                _orientation = _model.IsRotatated ? SpeakerOrientation.Rotated : SpeakerOrientation.Normal;
                _orientationOrig = _orientation;
                _canRotate = true;

                OrientationChoices = new ObservableCollection<SpeakerOrientation>() { SpeakerOrientation.Normal, SpeakerOrientation.Rotated };
            }
            else
            {
                _canRotate = false;
            }

            _useSpareChannels = _model.UseSpareChannels;
            _spareChannelRackOrientation = _model.SpareChannelRackOrientation;
            _associatedRackOrientation = _model.AssociatedRackOrientation;
            _vrackWiringModes = new ObservableCollection<VRackOutputWiringModes>();

            var vTemplate = _savedRackTemplate as VRackTemplate;
            if (vTemplate != null)
            {
                _wiringMode = vTemplate.OutputWiringMode;
                RefreshVRackWiringMode(_vrackWiringModes, _savedRackTemplate);
            }

            _subVRackWiringModes = new ObservableCollection<VRackOutputWiringModes>();
            vTemplate = _subTemplate as VRackTemplate;
            if (vTemplate != null)
            {
                _subWiringMode = vTemplate.OutputWiringMode;
                RefreshVRackWiringMode(_subVRackWiringModes, _subTemplate, true);
            }            

            // Sub circuiting
            SetSubwooferChoices();

            // Smallbox.
            CheckForSmallbox();

            // Check if there is a generic speaker error
            CheckForGenericSpeaker();
            UpdateGenericSpeakerErrorText();

            // Before this runs the preview list is still null, so UpdateAutoRackTemplates returns
            // at once, and no preview item gets selected.
            UpdateAutoRackTemplates();
            SetRackTemplatePreviewSelectedItem();

            // Initialize EQ tree combo box
            _groupingToolboxVM.InitializeTree();

            // The EQ manager data is backed up on open. CloseWindow restores it on both paths.
            groupingToolboxVM.ArrayConfigurationBackup(); // Backup EQ manager data  

            // The Lac data is populated once, when the dialog opens.
            _model.PopulateLacData(); // When opened, send once for Lac data.

            // All events are suspended for the dialog's lifetime, and validation is suspended at
            // the same time. Both are released on OK, on Amplify or on close.
            _suspend = new SuspendAction(SuspendAction.SuspendActionType.AllEvents);

            _events.Publish(new SystemEvents(SystemAction.SuspendValidation));
        }

        /// <summary>
        /// Processes the current state of the model to determine if this configuration can be circuited to amplifiers.
        /// </summary>
        /// <returns>Returns whether the current model configuration can be circuited.</returns>
        private bool IsAmplifiableConfiguration
        {
            get { return _model.GetCircuits().CanBeAmplified(_model.RackTemplate, _model.SubTemplate, _model, _isCircuitingChanged); } 
        }

        #endregion

        #region Public properties

        public string Name
        {
            get { return _localName; }
            set
            {
                _localName = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        /// <summary>
        /// Returns a list of possible orientations for the speaker.
        /// </summary>
        public ObservableCollection<SpeakerOrientation> OrientationChoices { get; private set; }

        /// <summary>
        /// Bound to the VRackOutputWiringModes
        /// </summary>
        public VRackOutputWiringModes VRackWiringMode
        {
            get
            {
                var vTemplate = _model.RackTemplate as VRackTemplate;
                return vTemplate == null ? VRackOutputWiringModes.PowerAmp_1HF : vTemplate.OutputWiringMode;
            }
            set
            {
                var vTemplate = _model.RackTemplate as VRackTemplate;
                if (vTemplate == null) { return; }
                // The new mode is written to the template first because VerifyDataDeletion
                // compares the live model with the saved racks. If the user refuses, the old mode
                // is put back.
                VRackOutputWiringModes tempMode = vTemplate.OutputWiringMode;
                vTemplate.OutputWiringMode = value;

                if (!VerifyDataDeletion())
                {
                    vTemplate.OutputWiringMode = tempMode;
                }

                NotifyOfPropertyChange(() => VRackWiringMode);
            }
        }

        /// <summary>
        /// Bound to combo box.
        /// </summary>
        public ObservableCollection<VRackOutputWiringModes> VRackWiringModes
        {
            get { return _vrackWiringModes; }
        }

        /// <summary>
        /// Bound to yellow VRack dipswitch advanced tab.
        /// </summary>
        public ObservableCollection<VRackOutputWiringModes> SubVRackWiringModes
        {
            get { return _subVRackWiringModes; }
        }

        /// <summary>
        /// Bound to visibility of the advanced tab top box section
        /// </summary>
        public Visibility IsUsingVRackVisibility
        {
            get { return _model.RackTemplate is VRackTemplate ? Visibility.Visible : Visibility.Collapsed;  }
        }

        /// <summary>
        /// Bound to visibility of the advanced tab subwoofer section.
        /// </summary>
        public bool IsSubUsingVRack
        {
            get { return _model.SubTemplate is VRackTemplate; }
        }


        /// <summary>
        /// Returns whether this array contains a VRX or VTX_M20 smallbox.
        /// </summary>
        public bool HasSmallbox
        {
            get { return _hasVRX || _hasVTX_M20; }
        }

        /// <summary>
        /// Returns a label for the smallbox mode selection.
        /// </summary>
        public string SmallboxLabel
        {
            get
            {
                if (_hasVRX)
                {
                    return "VRX Mode";
                }
                if (_hasVTX_M20)
                {
                    return "VTX M20 Mode";
                }
                return string.Empty;
            }
        }

        public bool HasVTXV20 { get; private set; }
        public bool IsWindowRendered { get; set; }

        /// <summary>
        /// Contains the list of available rack templates for the current speaker array.
        /// </summary>
        public IEnumerable<VRackOutputWiringModes> RackTemplatesPreviewList
        {
            get { return _rackTemplatesPreviewList; }
            set
            {
                _rackTemplatesPreviewList = value;
                NotifyOfPropertyChange(() => RackTemplatesPreviewList);
            }
        }        

        public bool IsArrayNonAmplifiable
        {
            get { return !IsAmplifiableConfiguration || _viewModel.HasIllegalCircuitingConfiguration; }
        }

        public bool IsGenericSpeakerError
        {
            get { return _isGenericSpeakerError; }
            set
            {
                if (value != _isGenericSpeakerError)
                {
                    _isGenericSpeakerError = value;
                    NotifyOfPropertyChange("IsGenericSpeakerError");
                }
            }
        }

        public string GenericSpeakerErrorText
        {
            get { return _genericSpeakerErrorText; }
            set
            {
                _genericSpeakerErrorText = value;
                NotifyOfPropertyChange("GenericSpeakerErrorText"); 
            }
        }

        public string ErrorText
        {
            get 
            { 
                bool canNotBeAmplified = !IsAmplifiableConfiguration;
                if (_viewModel.HasIllegalCircuitingConfiguration && !canNotBeAmplified)
                {
                    return InvalidCustomCircuitErrorText;
                }

                if (!_viewModel.HasIllegalCircuitingConfiguration && canNotBeAmplified)
                {
                    return InvalidRackErrorText;
                }

                // when both are true we need a combind error message.
                if(_viewModel.HasIllegalCircuitingConfiguration && canNotBeAmplified)
                {
                    // Both problems at once are reported as a numbered two-line message.
                    return string.Format("1. {0} \n2. {1}", InvalidRackErrorText, InvalidCustomCircuitErrorText);
                }
                
                // lastly when both are false (so there is no problem).
                return (!_viewModel.HasIllegalCircuitingConfiguration && !canNotBeAmplified) ? "" : InvalidRackErrorText;
            }
        }

        public VRackOutputWiringModes? RackTemplatesPreviewSelectedItem
        {
            get { return _rackTemplatesPreviewSelectedItem; }
            set
            {
                VRackOutputWiringModes? temp = _rackTemplatesPreviewSelectedItem;
                VRackOutputWiringModes? temp2 = value;
                // A plain equality check on the underlying values would treat null and the default
                // value as the same. The HasValue comparison keeps them apart.
                if (temp.GetValueOrDefault() != temp2.GetValueOrDefault() || !(temp.HasValue == temp2.HasValue))
                {
                    _rackTemplatesPreviewSelectedItem = value;
                    NotifyOfPropertyChange(() => RackTemplatesPreviewSelectedItem);
                }
            }
        }

        public int RackTemplatesPreviewSelectedIndex
        {
            get { return _rackTemplatesPreviewSelectedIndex; }
            set
            {
                _rackTemplatesPreviewSelectedIndex = value;
                NotifyOfPropertyChange(() => RackTemplatesPreviewSelectedIndex);
            }
        }

        public ImageSource RackImage { get; set; }

        public SpeakerOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (value == _orientation) { return; }
                _orientation = value;
                NotifyOfPropertyChange("Orientation");
            }
        }

        public bool CanRotate
        {
            get { return _canRotate; }
        }

        /// <summary>
        /// Determines whether this collection can be amplified or not.
        /// 
        /// All of the following conditions must be met to satisfy this:
        /// 
        /// 1) The current configuration must be in an amplifiable state.
        /// 2) This collection must have unassociated bandpasses.
        /// 3) This collection must be able to be amplified with generic speakers.
        /// 4) This collections top box circuit mode must not be to be set to 'EQ only' 
        /// </summary>
        /// <returns></returns>
        public bool CanAmplify
        {
            get
            {
                return
                    _viewModel != null &&
                     IsAmplifiableConfiguration &&
                    _model.HasUnassociatedBandpass &&
                    _viewModel.CircuitGridModel.CanBeGenericAmplified &&
                    _model.TopBoxCircuitMode != BasicCircuitModes.EqOnly;
            }           
        }

        /// <summary>
        /// The amplify button is only visible when the app is in show mode.
        /// </summary>
        /// <returns></returns>
        public Visibility ShowAmplifyButton
        {            
            get 
            {
                if (!_stateMachine.IsInMode(PMOfflineDesign.ShowMode))
                {
                    return Visibility.Collapsed;                    
                }
                return Visibility.Visible;
            }
        }

        public bool ShowOrientationOption
        {
            get { return _model.UseSpareChannels; }
        }

        public BasicCircuitModes TopBoxCircuitMode
        {
            get { return _model.TopBoxCircuitMode; }
            set 
            {
                // Save original value in case user cancels
                BasicCircuitModes value1 = _model.TopBoxCircuitMode; 
                
                _model.TopBoxCircuitMode = value;

                _topBoxCircuitModeVerifyDataDeletion = VerifyDataDeletion();

                if (!_topBoxCircuitModeVerifyDataDeletion)
                {
                    _model.TopBoxCircuitMode = value1;
                    return;
                }

                NotifyOfPropertyChange(() => TopBoxCircuitMode); 
            }
        }

        /// <summary>
        /// Bound to visiblity for top box circuiting set up.
        /// </summary>
        public Visibility TopBoxCircuitingVisibility
        {
            get
            {
                bool v0 = _haveTopBox && _genericSpeaker == null;
                return v0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public SmallboxModes SmallboxMode
        {
            get { return _model.SmallboxMode; }
            set
            {                
                _model.SmallboxMode = value;
                NotifyOfPropertyChange(() => SmallboxMode);
            }
        }

        public VTX_V20Modes VTX_V20Mode
        {
            get { return _model.VTX_V20Mode; }
            set
            {
                _model.VTX_V20Mode = value;
                NotifyOfPropertyChange(() => VTX_V20Mode);
            }
        }

        public ObservableCollection<BasicCircuitModes> SubwooferCircuitingChoices { get; set; }

        public BasicCircuitModes SubwooferCircuitMode
        {
            get 
            { 
                // hide eq only for sub only array
                return _haveSub && !_haveTopBox && TopBoxCircuitMode == BasicCircuitModes.EqOnly
                    ? BasicCircuitModes.EqOnly
                    : _model.SubwooferCircuitMode;
            }
            set
            {
                BasicCircuitModes curSubMode = _model.SubwooferCircuitMode;
                // Cleared first so that a stale true from an earlier call can never approve this
                // change. Only the TopBoxCircuitMode setter called below can set it again.
                _topBoxCircuitModeVerifyDataDeletion = false;

                // do not change top box circuit mode with subs
                if (_haveSub && !_haveTopBox)
                {
                    if (value == BasicCircuitModes.EqOnly)
                    {
                        // For a sub-only array, "EQ only" is held as the top box mode with the sub
                        // mode Off. The getter above maps this state back to EqOnly for display.
                        // The sub mode is written first, so that the check the TopBoxCircuitMode
                        // setter runs sees it.
                        _model.SubwooferCircuitMode = BasicCircuitModes.Off;
                        TopBoxCircuitMode = BasicCircuitModes.EqOnly;
                    }
                    else
                    {
                        _model.SubwooferCircuitMode = value;
                        TopBoxCircuitMode = BasicCircuitModes.EqAndOutput;
                    }

                    // The TopBoxCircuitMode setter stores its VerifyDataDeletion result in
                    // _topBoxCircuitModeVerifyDataDeletion, which was reset to false above. A
                    // false value here means the user refused, and the top box setter has already
                    // restored its own mode, so only the subwoofer mode is rolled back.
                    if (!_topBoxCircuitModeVerifyDataDeletion)// TopBoxCircuitMode setter calls VerifyDataDeletion
                    {
                        _model.SubwooferCircuitMode = curSubMode;
                        return;
                    }

                    NotifyOfPropertyChange(() => SubwooferCircuitMode);
                }
                else
                {
                    _model.SubwooferCircuitMode = value;

                    if (!VerifyDataDeletion())
                    {
                        _model.SubwooferCircuitMode = curSubMode;
                    }
                    else
                    {
                        NotifyOfPropertyChange(() => SubwooferCircuitMode);
                    }

                    _topBoxCircuitModeVerifyDataDeletion = false;
                }
            }
        }

        /// <summary>
        /// Bound to visibility of sub section of general tab.
        /// </summary>
        public Visibility SubwooferCircuitingVisibility
        {
            // The sub section shows for a non-generic array with subs whose top box is not EqOnly.
            // It always shows for an array without top boxes.
            get
            {
                // visible when complex sub array (not GS) or the array has subs only.
                // set up as complex sub only when EQ Only mode.
                bool v0 = (_haveSub && _genericSpeaker == null && _model.TopBoxCircuitMode != BasicCircuitModes.EqOnly) || !_haveTopBox;
               return v0 ? Visibility.Visible : Visibility.Collapsed;
            }            
        }

        /// <summary>
        /// Bound to visibility of Sub mode box.
        /// </summary>
        public Visibility SubModeVisibility
        {
            get { return _haveSub ? Visibility.Visible : Visibility.Collapsed; }
        }

        public SubwooferModes SubMode
        {
            get { return _model.SubMode; }
            set
            {
                var currSubMode = _model.SubMode;
                _model.SubMode = value;
                if (!VerifyDataDeletion())
                {
                    _model.SubMode = currSubMode;
                    return;
                }
                NotifyOfPropertyChange(() => SubMode);
            }
        }

        /// <summary>
        /// Collapse the advanced tab for 
        /// VRack2 1B100 and 4B100 Channel.
        /// </summary>
        public Visibility AdvancedTabVisibility
        {
            get
            {
                // Collapse on any 1B100 template, or 4-channel 
                if (_viewModel.CircuitGridModel.RackTemplate is VRackTemplate
                    && (((VRackTemplate)_viewModel.CircuitGridModel.RackTemplate).OutputWiringMode == VRackOutputWiringModes.PreAmp_1B100
                        || (((VRackTemplate)_viewModel.CircuitGridModel.RackTemplate).OutputWiringMode ==
                            VRackOutputWiringModes.PreAmp_4B100)))
                {
                    return Visibility.Collapsed;
                }

                var distributedFillViewModel = _viewModel as DistributedFillViewModel;
                if (distributedFillViewModel != null && distributedFillViewModel.IsGeneric)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public object RackTemplate
        {
            get
            {
                // A VRack is reported as its combo string, so the selected item matches an entry
                // in RackTemplates.
                return _model.RackTemplate is VRack2ChannelTemplate
                    ? NewVRack12000Item
                    : _model.RackTemplate is VRack4ChannelTemplate
                        ? NewVRack_4X3500Item
                        : _model.RackTemplate;
            }            
        }

        /// <summary>
        /// Gets the list of rack templates to populate the top rack combo box.
        /// The top subwoofers rack template has been removed from this list.
        /// </summary>
        public IList<object> RackTemplates
        {
            get
            {
                // TemplateSelectionList builds a new list on each read, so removing the sub
                // template here does not change the sub combo's list.
                IList<object> templates = TemplateSelectionList;
                templates.Remove(_model.SubTemplate);
                return templates;
            }
        }

        public int SubTemplateSelectedIndex
        {
            get { return _subTemplateSelectedIndex; }
            set
            {
                _subTemplateSelectedIndex = value;
                NotifyOfPropertyChange(() => SubTemplateSelectedIndex);
            }
        }

        /// <summary>
        /// Gets the top subwoofers rack template
        /// </summary>
        public IRackTemplate SubTemplate
        {
            get { return _model.SubTemplate; }
            set
            {
                IRackTemplate template = value;
                if (template != null)
                {
                    _model.SubTemplate = template;
                }
            }
        }

        /// <summary>
        /// Returns the list of rack templates to populate the subwoofer rack combo box.
        /// </summary>
        public IList<object> SubTemplates
        {
            get
            {
                IList<object> templates = TemplateSelectionList;
                // "None" is offered only for the sub rack, and the current top rack is left out so
                // both combos never hold the same template.
                templates.Add(NoneStr);
                templates.Remove(_model.RackTemplate);
                return templates;
            }
        }

        /// <summary>
        /// Gets the list of templates which will appear in the rack combo boxes.
        /// </summary>
        private IList<object> TemplateSelectionList
        {
            get
            {
                // The two VRack types appear as string items and are turned into new templates on
                // selection. Stored VRack templates are therefore left out of this list.
                var list = new List<object> { NewVRack12000Item, NewVRack_4X3500Item };
                list.AddRange(RackTemplateManager.Instance.Templates.Where(template => !(template is VRackTemplate)));
                list.Add(CreateCustomRackItem);
                return list;
            }
        }

        public SpeakerTuningData TuningData
        {
            get { return _model.TuningData; }
            set
            {
                _model.TuningData = value;
                NotifyOfPropertyChange(() => TuningData);
            }
        }

        public bool UseSpareChannels
        {
            get { return _model.UseSpareChannels; }
            set
            {
                _model.UseSpareChannels = value;
                NotifyOfPropertyChange(() => UseSpareChannels);
            }
        }

        public HouseOrientation SpareChannelRackOrientation
        {
            get { return _model.SpareChannelRackOrientation; }
            set
            {
                _model.SpareChannelRackOrientation = value;
                NotifyOfPropertyChange(() => SpareChannelRackOrientation);
            }
        }

        public Visibility RackTemplatesPreviewVisibility
        {
            get
            {
                if (AdvancedTabVisibility == Visibility.Collapsed)
                {
                    return Visibility.Collapsed;
                }

                //  hide if there is no choice of racks.
                if (RackTemplatesPreviewList != null)
                {
                    // With only one rack there is nothing to choose, so the preview is hidden.
                    return RackTemplatesPreviewList.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
                }

                return Visibility.Collapsed;
            }
        }

        #endregion

        #region Public methods
      
        /// <summary>
        /// Called when the view has completed the VRack selection data loading. 
        /// This gets called once on first display only.
        /// </summary>
        public void DataLoaded()
        {
            if (_subTemplate is VRack2ChannelTemplate)
            {
                // The sub combo is synced to the saved sub rack after the view has loaded its
                // items. Clearing _isLoading afterwards lets later selection events take effect.
                SubTemplateSelectedIndex = SubTemplates.IndexOf(NewVRack12000Item);
            }
            else if (_subTemplate is VRack4ChannelTemplate)
            {
                SubTemplateSelectedIndex = SubTemplates.IndexOf(NewVRack_4X3500Item);
            }
            else if (_subTemplate != null)
            {
                SubTemplateSelectedIndex = SubTemplates.IndexOf(_subTemplate);
            }
            else if (_subTemplate == null)
            {
                SubTemplateSelectedIndex = SubTemplates.IndexOf(NoneStr);
            }

            _isLoading = false;
        }

        /// <summary>
        /// Updates the UI with the RackTemplatesPreviewList.
        /// </summary>
        public void ComboSelectionChange()
        {           
            // The order matters: the preview list is rebuilt first, then its first entry is
            // selected, and only then are the auto racks resolved from that selection.
            RefreshRackTemplatesPreviewList();
            SetRackTemplatePreviewSelectedItem();
            UpdateAutoRackTemplates();
            FireChangeNotifications();

            _isCircuitingChanged = ChangesAffectCircuiting();                        
        }

        /// <summary>
        /// Closes the window.
        /// 
        /// When cancelling, the dialog result is false and the changes are reverted on deactivation;
        /// otherwise validation is resumed, the changes are applied and the dialog result is true.
        /// </summary>
        /// <param name="isCancelling">Whether we are cancelling.</param>
        public void CloseWindow(bool isCancelling = false)
        {
            // Restore EQ manager
            _groupingToolboxVM.ArrayConfigurationRestore();

            // Cancelling leaves validation suspended here. OnDeactivate then reverts the model and
            // resumes validation.
            if (isCancelling)
            {
                _isCancelled = true;
                TryClose(false);
            }
            else
            {
                _isCancelled = false;
                // The suspend is disposed before FinalizeChanges, so events raised while the
                // changes are applied are not suppressed. OnDeactivate disposes it again on close.
                _suspend.Dispose();    // Resume validation
                _events.Publish(new SystemEvents(SystemAction.ResumeValidation));
                FinalizeChanges();
                TryClose(true);
            }

           // This runs after TryClose, whichever way the dialog closes.
           _events.Publish(new PMArrayConfigDialogChanged() { IsChanged = !isCancelling});
        }

        /// <summary>
        /// Updates the array configuration with all data that might get changed (cancelled) if the user cancels.
        /// </summary>
        private void FinalizeChanges()
        {                      
            // A rename publishes an event with both names, so listeners can rekey on the old name.
            if (!_name.Equals(_localName))
            {
                _events.Publish(new CollectionNameChangedEvent { OldName = _name, NewName = _localName });
                TeltaNexStorage.IsDirty = true;
            }
            
            // This is computed before the changes are applied, while the model can still be
            // compared with the saved state from construction.
            bool reinitialize = ChangesAffectCircuiting();

            if (!_orientationOrig.Equals(_orientation))
            {
                SetSpeakerOrientation(_viewModel, this.Orientation);
            }

            // Aliases are updated before this array is reinitialized. They reinitialize too when
            // reinitialize is true, which drops their group data.
            CopyModelToAlias(reinitialize);

            if (reinitialize)
            {                
                _model.ReInitializeCircuiting();

                // The EQ group mappings tied to this array are cleared, because reinitializing
                // makes them invalid.
                var eqKeys = GroupingToolboxViewModel.FindAllEQRelatedGroupsOfArrayKey(_model);
                foreach (var key in eqKeys)
                {
                    EQTuningPanelViewModel.GroupEQMapping.Remove(key.GuidId);
                }

                TeltaNexStorage.IsDirty = true;
            }
        }

        #endregion

        #region Protected overrides

        protected override void OnDeactivate(bool close)
        {
            if (!close)
            {
                return;
            }

            // Only a cancel, or a close that did not go through OK or Amplify, reverts the model.
            // _isCancelled starts as true.
            if (_isCancelled)
            {
                RevertViewModel();
            }

            if (_suspend != null)
            {
                _suspend.Dispose();
            }

            _events.Publish(new SystemEvents(SystemAction.ResumeValidation));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when the user cancel's.  This method resets any changes made (i.e. restores the array
        /// configuration to its original state).
        /// </summary>
        private void RevertViewModel()
        {
            // Each value is written back only when it differs, which avoids setter side effects on
            // unchanged values.
            if (!_model.TuningData.Equals(_tuningData))
            {
                _model.TuningData = _tuningData;
            }
            if (!_model.TopBoxCircuitMode.Equals(_topboxCircuitMode))
            {
                _model.TopBoxCircuitMode = _topboxCircuitMode;
            }
            if (!_model.SubwooferCircuitMode.Equals(_subwooferCircuitMode))
            {
                _model.SubwooferCircuitMode = _subwooferCircuitMode;
            }
            // The saved rack can be null, while _model.RackTemplate is called without a null
            // check, so a rack is expected to be set at this point.
            if (!_model.RackTemplate.Equals(_savedRackTemplate))
            {
                _model.RackTemplate = _savedRackTemplate;
            }
            if ((_model.SubTemplate != null && !_model.SubTemplate.Equals(_subTemplate)) ||
                _model.SubTemplate == null && _subTemplate != null)
            {
                _model.SubTemplate = _subTemplate;
            }
            if (!_model.SubMode.Equals(_subMode))
            {
                _model.SubMode = _subMode;
            }
            if (!_model.SmallboxMode.Equals(_smallboxMode))
            {
                _model.SmallboxMode = _smallboxMode;
            }
            if (!_model.VTX_V20Mode.Equals(_vtxV20Mode))
            {
                _model.VTX_V20Mode = _vtxV20Mode;
            }
            if (!_model.UseSpareChannels.Equals(_useSpareChannels))
            {
                _model.UseSpareChannels = _useSpareChannels;
            }
            if (!_model.SpareChannelRackOrientation.Equals(_spareChannelRackOrientation))
            {
                _model.SpareChannelRackOrientation = _spareChannelRackOrientation;
            }
            if (!_model.AssociatedRackOrientation.Equals(_associatedRackOrientation))
            {
                _model.AssociatedRackOrientation = _associatedRackOrientation;
            }
            // The orientation only changes this view model here. SetSpeakerOrientation is never
            // called, because nothing was applied to the speakers before OK.
            if (_orientation != _orientationOrig)
            {
                this.Orientation = _orientationOrig;
            }

            // Wiring modes are restored after the templates, so they land on the restored template
            // objects.
            var vTemplate = _model.RackTemplate as VRackTemplate;
            if (vTemplate != null)
            {
                if (!vTemplate.OutputWiringMode.Equals(_wiringMode))
                {
                    vTemplate.OutputWiringMode = _wiringMode;
                }
            }

            vTemplate = _model.SubTemplate as VRackTemplate;
            if (vTemplate != null)
            {
                if (!vTemplate.OutputWiringMode.Equals(_subWiringMode))
                {
                    vTemplate.OutputWiringMode = _subWiringMode;
                }
            }
        }

        /// <summary>
        /// Copies properties from the array being circuited to every array that is linked 
        /// to this array with the exception of the orientation (which is handled separately).
        /// </summary>
        /// <param name="reinitialize">Indicates whether to call ReInitializeCircuiting() - when true, data in the groups attached to this array will be deleted.</param>
        private void CopyModelToAlias(bool reinitialize)
        {
            foreach (ICircuitableContainerViewModel aliasedViewModel in _viewModel.GetAliasedViewModels())
            {
                // The aliased list includes this view model, which FinalizeChanges has already
                // handled.
                if (Equals(aliasedViewModel, _viewModel))
                {
                    continue;
                }
                var circuitableGriddedNodeCollection = aliasedViewModel.Model as CircuitableGriddedNodeCollection;
                if (circuitableGriddedNodeCollection == null)
                {
                    continue;
                }
                if (circuitableGriddedNodeCollection.IsDistributedFill)
                {
                    SetSpeakerOrientation(aliasedViewModel, Orientation);
                }
                if (!circuitableGriddedNodeCollection.UseSpareChannels.Equals(_model.UseSpareChannels))
                {
                    circuitableGriddedNodeCollection.UseSpareChannels = _model.UseSpareChannels;
                }
                if (reinitialize)
                {
                    circuitableGriddedNodeCollection.ReInitializeCircuiting();
                    TeltaNexStorage.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Rotates the photo of the speaker and updates its orientation setting.
        /// </summary>
        /// <param name="viewModel">The DistributedFillViewModel to update</param>
        /// <param name="value">The new orientation setting.</param>
        private void SetSpeakerOrientation(ICircuitableContainerViewModel viewModel, SpeakerOrientation value)
        {
            var speakerCollectionViewModel = viewModel as DistributedFillViewModel;
            if (speakerCollectionViewModel == null)
            {
               return;
            }

            var rotated = value == SpeakerOrientation.Rotated;
            speakerCollectionViewModel.IsRotated = rotated;

            // The tuning data is only moved from Clean to Dirty, so any other status is left as it
            // is.
            if(viewModel.CircuitGridModel.TuningData.Dirty == TuningDataStatus.Clean)
            {
                viewModel.CircuitGridModel.TuningData.Dirty = TuningDataStatus.Dirty;
            }
            
            foreach (IVenueObject vo in viewModel.ContainedDeviceVMs)
            {
                var passive = vo as IPassiveDeviceViewModel;
                if (passive == null) { continue; }

                // The storage is marked dirty only for images whose rotation actually changes.
                if (passive.HasRotatedImage != rotated) { TeltaNexStorage.IsDirty = true; }

                passive.HasRotatedImage = rotated;                                
                passive.SetupImage();

                // update the view
                passive.NotifyOfPropertyChange("ImageHeight");
                passive.NotifyOfPropertyChange("ImageWidth");
                passive.NotifyOfPropertyChange("RectangleBounds");
                passive.NotifyOfPropertyChange("Image");
            }

            // Fills are reversed when rotated
            speakerCollectionViewModel.RepopulateCellsAndUpdateBindings();
            speakerCollectionViewModel.UpdateCellCircuiting();
            speakerCollectionViewModel.RefreshView();
        }

        /// <summary>
        /// Refreshes the list controlling the VRack Wiring Mode combo box.
        /// </summary>
        /// <param name="coll">The observable collection containing the VRack wiring mode.</param>
        /// <param name="template">The possible VRack template containing the collection of VRack wiring modes.</param>
        /// <param name="isSubTemplate">Whether to modify the top or sub VRack Wiring Mode combo box.</param>
        private void RefreshVRackWiringMode(ObservableCollection<VRackOutputWiringModes> coll, IRackTemplate template, bool isSubTemplate = false)
        {
            coll.Clear();
            // A sub VRack never offers the pre-amp modes, which are top-rack only.
            if (template is VRack2ChannelTemplate)
            {
                if (!isSubTemplate)
                {
                    coll.Add(VRackOutputWiringModes.PreAmp_1B100);
                }
                coll.Add(VRackOutputWiringModes.PowerAmp_2Mixed);
                coll.Add(VRackOutputWiringModes.PowerAmp_2HF);
                coll.Add(VRackOutputWiringModes.PowerAmp_2LF);
                coll.Add(VRackOutputWiringModes.PowerAmp_1HF);
                coll.Add(VRackOutputWiringModes.PowerAmp_1LF);
                coll.Add(VRackOutputWiringModes.PowerAmp_1AllHF);
                coll.Add(VRackOutputWiringModes.PowerAmp_1AllLF);
                coll.Add(VRackOutputWiringModes.PowerAmp_1B);
                coll.Add(VRackOutputWiringModes.PowerAmp_1BFirstOut);
                coll.Add(VRackOutputWiringModes.PowerAmp_1BStackFirstOut);
                coll.Add(VRackOutputWiringModes.PowerAmp_1BAltFirstOut);
                coll.Add(VRackOutputWiringModes.PowerAmp_1BStackAltFirstOut);
            }
            else if (template is VRack4ChannelTemplate)
            {
                if (!isSubTemplate)
                {
                    coll.Add(VRackOutputWiringModes.PreAmp_4B100);
                }
                coll.Add(VRackOutputWiringModes.PowerAmp_4F);
                coll.Add(VRackOutputWiringModes.PowerAmp_4HF);
                coll.Add(VRackOutputWiringModes.PowerAmp_4LF);
                coll.Add(VRackOutputWiringModes.PowerAmp_2F);
                coll.Add(VRackOutputWiringModes.PowerAmp_Quad2HF);
                coll.Add(VRackOutputWiringModes.PowerAmp_Quad2LF);
                coll.Add(VRackOutputWiringModes.PowerAmp_Quad1HF);
                coll.Add(VRackOutputWiringModes.PowerAmp_Quad1LF);
                coll.Add(VRackOutputWiringModes.PowerAmp_Quad1AllHF);
                coll.Add(VRackOutputWiringModes.PowerAmp_Quad1AllLF);
                coll.Add(VRackOutputWiringModes.PowerAmp_4BFirstOut);
                coll.Add(VRackOutputWiringModes.PowerAmp_4BStackFirstOut);
                coll.Add(VRackOutputWiringModes.PowerAmp_4BAltFirstOut);
                coll.Add(VRackOutputWiringModes.PowerAmp_4BStackAltFirstOut);
            }
        }

        /// <summary>
        /// Setup the available bass only circuit modes to the sub.
        /// If no other module types are present then EQ/Only is added to the sub list.
        /// </summary>
        private void SetSubwooferChoices()
        {
            SubwooferCircuitingChoices = new ObservableCollection<BasicCircuitModes>();
            if (!_haveSub) { return; }
            SubwooferCircuitingChoices.Add(BasicCircuitModes.Off);
            SubwooferCircuitingChoices.Add(BasicCircuitModes.EqAndOutput);
            SubwooferCircuitingChoices.Add(BasicCircuitModes.OutputOnly);

            if (!_haveTopBox)
            {              
                SubwooferCircuitingChoices.Add(BasicCircuitModes.EqOnly);             
            }
        }

        private void CheckForSmallbox()
        {
            _hasVRX = _model.HasVRXSmallboxes();
            _hasVTX_M20 = _model.HasVTX_M20Smallboxes();
            HasVTXV20 = _model.HasVTX_V20();

            // The V20 mode is hidden and forced to AesInput1 when the array also holds VTX_V25_II
            // speakers of either variant.
            if (!HasVTXV20) { return; }

            var speakerModels = _model.GetAllModels();
            if (!speakerModels.Contains(SpeakerModels.VTX_V25_II) && !speakerModels.Contains(SpeakerModels.VTX_V25_II_CS)) { return; }

            HasVTXV20 = false;
            _model.VTX_V20Mode = VTX_V20Modes.AesInput1;
        }

        private void RefreshRackTemplatesPreviewList()
        {                        
            var previewList = new List<VRackOutputWiringModes>();
            // The list is published before it is filled. Every early return below therefore leaves
            // an empty list rather than the previous one.
            RackTemplatesPreviewList = previewList;

            if(!(_model.RackTemplate is VRack2ChannelTemplate || _model.RackTemplate is VRack4ChannelTemplate))
            {
                return;
            }
            
            // Amplification is forced when circuiting has changed or when no bandpass is left
            // unassociated. The same rule is used in UpdateAutoRackTemplates, so both compute the
            // same rack list.
            var bForceAmplification = ChangesAffectCircuiting() || !_model.HasUnassociatedBandpass;

            var autoAmplifyChoices = _model.GetNewRackTemplates(bForceAmplification);

            if (_model.RackTemplate is VRack4ChannelTemplate)
            {
                // The 4-channel pre-amp mode is added back at the head of the list when missing,
                // so it can always be chosen for a 4-channel rack.
                if (!VRackWiringModes.Contains(VRackOutputWiringModes.PreAmp_4B100))
                {
                    VRackWiringModes.Insert(0, VRackOutputWiringModes.PreAmp_4B100);
                }

                // With no auto rack choice and no spare channels available, the pre-amp mode is
                // switched to a power-amp mode. The preview list stays empty, so the preview combo
                // is hidden.
                if (autoAmplifyChoices.Count == 0 &&
                    !_model.CanUseSpareAmplifierChannels(bForceAmplification))
                {
                    var rack = _model.RackTemplate as VRack4ChannelTemplate;
                    if (rack.OutputWiringMode == VRackOutputWiringModes.PreAmp_4B100)
                    {
                        rack.OutputWiringMode = VRackOutputWiringModes.PowerAmp_Quad2HF;
                    }

                    return;
                }
            }            

            foreach (IRackTemplate irackTemplate in autoAmplifyChoices)
            {
                VRackOutputWiringModes previewMode;
                bool isVRack2Channel;
                if (GetVRackWiringMode(irackTemplate, out previewMode, out isVRack2Channel))
                {
                    previewList.Add(previewMode);
                }
            }

            // Remove the duplicate values.
            RackTemplatesPreviewList = previewList.Distinct();
        }

        private bool GetVRackWiringMode(IRackTemplate template, out VRackOutputWiringModes mode, out bool isVRack2Channel)
        {
            mode = VRackOutputWiringModes.PowerAmp_2HF;
            isVRack2Channel = false;

            var t1 = template as VRack2ChannelTemplate;
            if (t1 != null)
            {
                mode = t1.OutputWiringMode;
                isVRack2Channel = true;
                return true;
            }

            var t2 = template as VRack4ChannelTemplate;
            if (t2 != null)
            {
                mode = t2.OutputWiringMode;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for generic speaker and sets the boolean values to display error dialogs.
        /// </summary>
        private void CheckForGenericSpeaker()
        {
            if (!_model.IsDistributedFill)
            {
                return;
            }

            var productName = _model.ProductName;
            if (!SpeakerArrayHelpers.IsGenericSpeaker(productName))
            {
                return;
            }

            _genericSpeaker = _pmNCM.GetGenericSpeakerFromProductName(productName) as GenericSpeaker;
            // The error is set only for a distributed fill with a generic speaker. _genericSpeaker
            // stays null for every other array.
            IsGenericSpeakerError = _model.CanBeGenericAmplified == false;           
        }

        private void UpdateGenericSpeakerErrorText()
        {
            if (_genericSpeaker != null)
            {
                GenericSpeakerErrorText = string.Format(
                    "The generic speaker \"{0}\" has incompatible presets with selected rack amplifiers.",
                    _genericSpeaker.Name);
            }
        }

        private void UpdateAutoRackTemplates()
        {
            if (RackTemplatesPreviewSelectedItem == null)
            {
                return;
            }

            var selectedWiringMode = RackTemplatesPreviewSelectedItem.Value;

            var bForceAmplification = ChangesAffectCircuiting() || !_model.HasUnassociatedBandpass;
            var rackList = _model.GetNewRackTemplates(bForceAmplification);
            IRackTemplate selectedTemplate = null;
            // The kind of the first auto rack decides which VRack type is searched. Its wiring
            // mode must match the preview selection, or no image is set.
            if (rackList.Count > 0)
            {
                if (rackList[0] is VRack2ChannelTemplate)
                {
                    selectedTemplate = rackList.OfType<VRack2ChannelTemplate>().FirstOrDefault(r => Equals(r.OutputWiringMode, selectedWiringMode));
                }
                else if (rackList[0] is VRack4ChannelTemplate)
                {
                    selectedTemplate = rackList.OfType<VRack4ChannelTemplate>().FirstOrDefault(r => Equals(r.OutputWiringMode, selectedWiringMode));
                }
            }
            else // If no auto amplify racks, then we revert to the template selected.
            {
                selectedTemplate = _model.RackTemplate;
            }

            if (selectedTemplate == null)
            {
                return;
            }
                        
            // The auto-assignment logic is not intened for the Rack Image Builder dialog, so just display the images for the templates of the wiring type.
            if (!IsWindowRendered && !_model.HasUnassociatedBandpass)
            {
                SetAutoRackImage();
            }
            else
            {
                RackImage = selectedTemplate.RackImage;
            }
            
            NotifyOfPropertyChange("RackImage");
        }
        #endregion
        
        #region INotifyProperty members

        /// <summary>
        /// Calls the NotifyOfPropertyChange method for all properties.
        /// </summary>
        public void FireChangeNotifications()
        {            
            RefreshTemplateLists();
            RefreshContainerProperties();
            NotifyOfPropertyChange(() => IsUsingVRackVisibility);
            NotifyOfPropertyChange(() => IsSubUsingVRack);
            NotifyOfPropertyChange(() => IsArrayNonAmplifiable);
            NotifyOfPropertyChange(() => ErrorText);
            NotifyOfPropertyChange("ShowOrientationOption");
            NotifyOfPropertyChange("AdvancedTabVisibility");
            NotifyOfPropertyChange("RackTemplatesPreviewList");
            NotifyOfPropertyChange("RackImage");
            NotifyOfPropertyChange("RackTemplatesPreviewVisibility");
            NotifyOfPropertyChange("TopBoxCircuitingVisibility");
            NotifyOfPropertyChange("SubwooferCircuitingVisibility");
            NotifyOfPropertyChange(() => RackTemplatesPreviewSelectedIndex);
            NotifyOfPropertyChange(() => VRackWiringMode);
            NotifyOfPropertyChange(() => CanAmplify);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Called by the selection changed for the VRack Output Wiring Mode combo box.
        /// 
        /// If the selected mode is one of the 1B100 / 4B100 modes the rack template preview list is repopulated,
        /// Otherwise, the wiring mode is applied to the rack and the rack builder image is updated.
        /// </summary>
        /// <param name="e">Event Args containing the previous selection and the new selection of the combo box.</param>
        public void WiringModeSelectionChanged(SelectionChangedEventArgs e)
        {
            //  If the resulting current selection is empty, return 
            if (e.AddedItems == null || e.AddedItems.Count == 0)
            {
                return;
            }

            var previewMode = e.AddedItems[0] as VRackOutputWiringModes?;
            // The pre-amp modes leave the choice of rack to the preview list. Any other mode is
            // written straight onto the VRack template.
            if (previewMode == VRackOutputWiringModes.PreAmp_1B100 || previewMode == VRackOutputWiringModes.PreAmp_4B100)
            {
                RefreshRackTemplatesPreviewList();
                SetRackTemplatePreviewSelectedItem();
                UpdateAutoRackTemplates();
            }
            else
            {
                //  Update the fields of the rack image builder                                                                       
                var vTemplate = _model.RackTemplate as VRackTemplate;
                if (vTemplate != null && previewMode != null)
                {
                    vTemplate.OutputWiringMode = previewMode.Value;
                }

                // RackImage is read from _model.RackTemplate without a null check, so a rack
                // template is expected to be set here.
                RackImage = _model.RackTemplate.RackImage;
            }

            FireChangeNotifications();
            _isCircuitingChanged = ChangesAffectCircuiting();
        }

        /// <summary>
        /// If there to already existing auto-selected bandpasses this will select the appropriate rack.
        /// Otherwise, configure the build VRack template to display what rack would we selected.
        /// </summary>
        private void SetAutoRackImage()
        {
            // An auto-amplified array still on a pre-amp wiring mode shows the image of a
            // temporary template set to AutoAmplifiedMode. This only applies when that mode is a
            // valid choice in the wiring combo.
            if (_model.HasUnassociatedBandpass == false && _model.RackTemplate is VRackTemplate && !IsWindowRendered &&
                VRackWiringModes.Contains(_model.AutoAmplifiedMode))
            {                
                VRackOutputWiringModes rackMode;
                bool isVRack2Channel = false;
                GetVRackWiringMode(_model.RackTemplate, out rackMode, out isVRack2Channel);
                if (rackMode.Equals(VRackOutputWiringModes.PreAmp_1B100))
                {
                    var defaultTemplate = new VRack2ChannelTemplate { OutputWiringMode = _model.AutoAmplifiedMode };
                    RackImage = defaultTemplate.RackImage;
                }
                else if (rackMode.Equals(VRackOutputWiringModes.PreAmp_4B100))
                {
                    var defaultTemplate = new VRack4ChannelTemplate { OutputWiringMode = _model.AutoAmplifiedMode };
                    RackImage = defaultTemplate.RackImage;
                }
            }
            else
            {
                RackImage = _model.RackTemplate.RackImage;
            }
        }

        /// <summary>
        /// Reinitializes the rack template preview combo box's current selected item - resets to the first 
        /// item of the rack template preview list.
        /// </summary>
        private void SetRackTemplatePreviewSelectedItem()
        {
            if (RackTemplatesPreviewList == null || RackTemplatesPreviewList.Count() <= 0)
            {
                return;
            }

            // The first entry is selected whenever the list is non-empty, so any earlier preview
            // choice is discarded on each refresh.
            if (RackTemplatesPreviewSelectedItem != RackTemplatesPreviewList.First())
            {
                RackTemplatesPreviewSelectedItem = RackTemplatesPreviewList.First();
            }
        }

        /// <summary>
        /// Called when the Top Subwoofers Rack Template combo is changed.
        /// </summary>
        public void SubTemplateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events raised while the view loads its data, or while a control change is
            // suspended, are ignored. DataLoaded clears _isLoading.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.ControlPropertyChanged) || _isLoading || e.AddedItems.Count == 0)
            {
                return;
            }

            var templateCombo = sender as ComboBox;            

            // The custom item is a string sentinel in the list, not a template. Choosing it opens
            // the rack builder, and cancelling the builder puts back the previous selection or
            // clears it.
            if (e.AddedItems[0].Equals(CreateCustomRackItem))
            {
                var rackBuilder = new RackBuilder();

                if (rackBuilder.ShowDialog() == true)
                {                    
                    var newTemplate = new RackTemplate(rackBuilder);

                    RackTemplateManager.Instance.Add(newTemplate);
                    TeltaNexStorage.IsDirty = true;
                    RefreshTemplateLists();
                    _model.SubTemplate = newTemplate;
                    if (templateCombo != null)
                    {
                        templateCombo.SelectedItem = newTemplate;    
                    }                                  
                }
                else
                {
                    //  If there is nothing to revert to, leave the combo box in it's current state and revert the 
                    //  model to it's original value.
                    if (e.RemovedItems.Count == 0)
                    {
                        if (templateCombo != null)
                        {
                            templateCombo.SelectedItem = null;
                        }
                        
                        _model.SubTemplate = null;
                    }
                    else
                    {
                        IRackTemplate selTemplate = e.RemovedItems[0] as IRackTemplate;
                        if (templateCombo != null)
                        {
                            templateCombo.SelectedItem = e.RemovedItems[0];
                        }

                        if (selTemplate != null)
                        {
                            _model.SubTemplate = selTemplate;
                        }
                    }
                }
            }
            else if (e.AddedItems[0].Equals(NewVRack12000Item))
            {
                var template = new VRack2ChannelTemplate();
                _model.SubTemplate = template;

                // Once the window is rendered, a newly chosen sub VRack starts at its default
                // wiring mode. During the initial load it keeps the wiring mode saved when the
                // dialog opened.
                template.OutputWiringMode = IsWindowRendered ? VRackOutputWiringModes.PowerAmp_2HF : _subWiringMode;

                // Order of this call is critical to pick correct index selection.
                RefreshVRackWiringMode(_subVRackWiringModes, template, true);

                // refresh the subwoofer's advanced tab
                NotifyOfPropertyChange(() => SubVRackWiringModes);                
            }
            else if (e.AddedItems[0].Equals(NewVRack_4X3500Item))
            {
                var template = new VRack4ChannelTemplate();
                _model.SubTemplate = template;

                template.OutputWiringMode = IsWindowRendered ? VRackOutputWiringModes.PowerAmp_Quad2HF : _subWiringMode;

                // Order of this call is critical to pick correct index selection.
                RefreshVRackWiringMode(_subVRackWiringModes, template, true);

                // refresh the sub's advanced tab
                NotifyOfPropertyChange(() => SubVRackWiringModes);
            }
            else if (e.AddedItems[0].Equals(NoneStr))
            {
                _model.SubTemplate = null;
            }
            else
            {
                // This resets the previous selected template - evidently this comparison technique works for default rack designs as well.
                var template = e.AddedItems[0] as IRackTemplate;
                _model.SubTemplate = template;
            }
            
            _isCircuitingChanged = ChangesAffectCircuiting();
            FireChangeNotifications();
        }

        /// <summary>
        /// Resets to the selected item to the previous prior to adding or removing the newly added rack item.
        /// </summary>
        /// <param name="e">Contains the added and removed items.</param>
        /// <param name="templateCombo">The combo box to affect.</param>
        private void ResetToLastRackTemplate(SelectionChangedEventArgs e, ComboBox templateCombo)
        {
            IRackTemplate prevTemplate = e.RemovedItems[0] as IRackTemplate;
            templateCombo.SelectedItem = e.RemovedItems[0];
            if (prevTemplate != null && !_model.RackTemplate.Equals(prevTemplate))
            {
                _model.RackTemplate = prevTemplate;
            }
        }

        /// <summary>
        /// Called when the Rack Template combo is changed.
        /// </summary>
        public void RackTemplateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the sub combo, this handler does not check _isLoading, so selection events
            // during loading are processed.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.ControlPropertyChanged) || e.AddedItems.Count == 0)
            {
                return;
            }

            var templateCombo = sender as ComboBox;
            IRackTemplate template;
            IRackTemplate curTemplate = _model.RackTemplate;
            object selectedItem = e.AddedItems[0];
            if (selectedItem.Equals(CreateCustomRackItem))
            {
                var rackBuilder = new RackBuilder();

                if (rackBuilder.ShowDialog() == true)
                {
                    template = new RackTemplate(rackBuilder);

                    RackTemplateManager.Instance.Add(template);
                    TeltaNexStorage.IsDirty = true;
                    RefreshTemplateLists();
                    _model.RackTemplate = template;
                    if(templateCombo != null)
                    {
                        templateCombo.SelectedItem = template;    
                    }                    
                }
                else
                {
                    //  If there is nothing to revert to, leave the combo box in it's current state and revert the 
                    //  model to it's original value.
                    if (e.RemovedItems.Count == 0)
                    {
                        if (templateCombo != null)
                        {
                            // If the builder is cancelled and there was no previous selection, the
                            // rack falls back to a new 2-channel VRack, which still has to pass
                            // the data-deletion check.
                            templateCombo.SelectedItem = NewVRack12000Item;
                        }                        

                        _model.RackTemplate = new VRack2ChannelTemplate();
                        if (!CheckForEQDeletion(curTemplate))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // ControlPropertyChanged is suspended, so setting SelectedItem back does
                        // not run this handler again.
                        using (new SuspendAction(SuspendAction.SuspendActionType.ControlPropertyChanged))
                        {
                            ResetToLastRackTemplate(e, templateCombo);
                        }
                    }
                }
            }
            else if (selectedItem.Equals(NewVRack12000Item) || selectedItem.Equals(NewVRack_4X3500Item))
            {
                // Picking the VRack type already in use is ignored. This relies on the template's
                // ProductName matching the combo item string.
                if (!selectedItem.Equals(_model.RackTemplate.ProductName))
                {
                    if (selectedItem.Equals(NewVRack12000Item))
                    {
                        template = new VRack2ChannelTemplate();
                    }
                    else
                    {
                        template = new VRack4ChannelTemplate();
                    }

                    _model.RackTemplate = template;
                    if (!CheckForEQDeletion(curTemplate))
                    {
                        return;
                    }
                    // This goes through the VRackWiringMode setter, so the data-deletion check
                    // runs again for the wiring mode.
                    VRackWiringMode = (template as VRackTemplate).OutputWiringMode;
                    RefreshVRackWiringMode(_vrackWiringModes, _model.RackTemplate);
                    NotifyOfPropertyChange(() => VRackWiringModes);
                }
            }
            else
            {
                template = selectedItem as IRackTemplate;
                if (!_model.RackTemplate.Equals(template))
                {
                    _model.RackTemplate = template;
                }
                // The deletion check runs even when the template did not change, which passes at
                // once when circuiting is unaffected.
                if (!CheckForEQDeletion(curTemplate))
                {
                    return;
                }
            }

            SetAutoRackImage();

            if (_genericSpeaker != null)
            {
                IsGenericSpeakerError = !_viewModel.CircuitGridModel.CanBeGenericAmplified;
            }
            SetRackTemplatePreviewSelectedItem();
            FireChangeNotifications();
            UpdateAutoRackTemplates();
            _isCircuitingChanged = ChangesAffectCircuiting();
        }

        private bool CheckForEQDeletion(IRackTemplate curRack)
        {
            if (!VerifyDataDeletion())
            {
                // On refusal the previous rack object is put back, so the rack combo rebinds to
                // it.
                _model.RackTemplate = curRack;
                NotifyOfPropertyChange(() => RackTemplate);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called when the rack template preview combo box selection has changed, 
        /// updates the appriorate manufactures rack design template.
        /// </summary>
        public void RackTemplatePreviewSelectionChanged()
        {
            UpdateAutoRackTemplates();
            _isCircuitingChanged = ChangesAffectCircuiting();
        }

        /// <summary>
        /// Checks if data in groups is going to be deleted by the change; if so, displays approriate warning 
        /// and returns whether to continue.
        /// </summary>
        /// <returns>false => to drop change, true => to allow change</returns>
        private bool VerifyDataDeletion()
        {
            // Approval is asked at most once per dialog: once the user accepts a discard,
            // _hasDiscardedData stays true and later changes pass without a prompt. No saved rack
            // template, or no change that affects circuiting, also passes without a prompt.
            if ((_savedRackTemplate == null) || _hasDiscardedData || !ChangesAffectCircuiting())
            {
                return true;
            }

            // The result is kept, so a refusal leaves _hasDiscardedData false and the next change
            // that affects circuiting asks again.
            _hasDiscardedData = _groupingToolboxVM.VerifyDataDeletion(_model, false, false, true);
            return _hasDiscardedData;
        }

        /// <summary>
        /// Launches custom on screen keypad for mouse only users and updates the VM, which is displayed in the Name Box.
        /// </summary>
        public void TextPreviewLeftMouseDown()
        {
            var keypad = new OnScreenKeypad(_localName);

            // A cancelled keypad leaves the name unchanged. A confirmed one stores the value
            // trimmed.
            if (keypad.ShowDialog() != true) { return; }

            Name = keypad.Value.Trim();

            NotifyOfPropertyChange(() => Name);
        }

        /// <summary>
        /// Calls the NotifyOfPropertyChange method for the available VRack templates 
        /// of the VRack Rack Selection combo boxes.
        /// </summary>
        private void RefreshTemplateLists()
        {
            NotifyOfPropertyChange("RackTemplates");
            NotifyOfPropertyChange("SubTemplates");
        }

        /// <summary>
        /// Calls the NotifyOfPropertyChange method for the array configuration dialog.
        /// </summary>
        private void RefreshContainerProperties()
        {
            // These names come from the model's properties, such as "TopBoxCircuitMode", and match
            // this class's properties of the same name.
            NotifyOfPropertyChange(() => _model.TopBoxCircuitMode);
            NotifyOfPropertyChange(() => _model.SubwooferCircuitMode);
            NotifyOfPropertyChange(() => _model.RackTemplate);
            NotifyOfPropertyChange(() => _model.SubMode);
        }

        #endregion

        #region Command handlers

        public void OnOK()
        {
            CloseWindow();
        }

        public void OnCancel()
        {
            CloseWindow(true);
        }

        public void OnAmplify()
        {            
            // Amplify closes the dialog without a cancel, so the changes are kept, the suspend is
            // released, and the aliases take this array's spare-channel setting before
            // FinalizeChanges.
            _suspend.Dispose();
            var aliasedViewModels = _viewModel.GetAliasedViewModels();
            if (aliasedViewModels != null)
            {
                foreach (var model in aliasedViewModels)
                {
                    model.CircuitGridModel.UseSpareChannels = UseSpareChannels;                    
                }
            }

            FinalizeChanges();

            var list = new List<ICircuitableContainerViewModel>() { _viewModel };
            // Only this array is passed. The aliases were updated through FinalizeChanges.
            _associateAmpsUtility.AssociateContainers(list);

            _isCancelled = false;

            _events.Publish(new SystemEvents(SystemAction.ResumeValidation));
            TryClose();
        }

        #endregion

        #region TextBoxHandlers

        public void UpdateBindingsHandler(object sender, SelectionChangedEventArgs e)
        {
            RefreshRackTemplatesPreviewList();
            SetRackTemplatePreviewSelectedItem();
            UpdateAutoRackTemplates();
            FireChangeNotifications();                     
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns true if the current configuration will be different than that in beginning of dialog
        /// (checks the model against the saved racks). 
        /// </summary>
        /// <returns></returns>
        public bool ChangesAffectCircuiting()
        {
            // The order matters only for cost: the cheap mode and reference comparisons run before
            // the rack value comparisons.
            if (!_model.TopBoxCircuitMode.Equals(_topboxCircuitMode) ||
                !_model.SubwooferCircuitMode.Equals(_subwooferCircuitMode) ||
                (_model.SubTemplate != null && !_model.SubTemplate.Equals(_subTemplate)) ||
                (_model.SubTemplate == null && _subTemplate != null) ||
                !_model.SubMode.Equals(_subMode) ||
                !_model.SmallboxMode.Equals(_smallboxMode) ||
                !_model.VTX_V20Mode.Equals(_vtxV20Mode))
            {                    
                return true;
            }
            
            if (!AreEquivalentRacks(_model.RackTemplate, _savedRackTemplate))
            {
                return true;                
            }
                        
            if (!AreEquivalentRacks(_model.SubTemplate, _subTemplate))
            {
                return true;                
            }

            return false;
        }

        /// <summary>
        /// Performs a comparison of two racks by value.
        /// </summary>
        /// <param name="rack1">The rack to compare to.</param>
        /// <param name="rack2">The rack to compare.</param>
        /// <returns>True if two racks are equivalent, otherwise false.</returns>
        private bool AreEquivalentRacks(IRackTemplate rack1, IRackTemplate rack2)
        {
            // A null on either side counts as equivalent. Adding or removing a sub rack is caught
            // by the null checks in ChangesAffectCircuiting, not here.
            if (rack1 == null || rack2 == null)
            {
                return true;
            }

            var rackTemplate = rack1 as VRackTemplate;
            if (rackTemplate != null)
            {
                var vRack2Channel = rack2 as VRackTemplate;
                if (vRack2Channel == null)
                {
                    return false;
                }

                // Two VRacks compare equal when they have the same concrete type and the same
                // BandpassLabels. The object identity and the wiring mode are not compared
                // directly.
                if (rackTemplate.GetType() != vRack2Channel.GetType())
                {
                    return false;
                }

                if (!rackTemplate.BandpassLabels.Equals(vRack2Channel.BandpassLabels))
                {
                    return false;
                }
            }
            else if (!rack1.Equals(rack2))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
