/*
 * Builds the shell's mapping from application modes to the view models shown for them. The
 * constructor receives the view models and two association collections through its parameters and
 * stores them in fields. Initialize then registers pairs of mode value and view model in the
 * screen collection, and one mode-to-filter pair in the filter collection. One view model can be
 * registered under several modes, and one mode can receive several view models. Initialize reads
 * fields that the constructor sets, so it only works on a fully constructed instance.
 */
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using PMComponents.Interfaces;
using PMShell;

namespace PMShell
{
    internal class PMModeTransitionManager : IModeTransitionManager, INeedInitialize 
    {
        #region Private Fields

        IExplorer _explorer;
        IAddArrayTemplatesViewModel _addArrayTemplates;
        IPMProducts _addSpeakers;
        IAddAmplifiers _addAmplifiers;
        /// <summary>
        /// Only this field is readonly; the others are plain fields that the constructor assigns
        /// once.
        /// </summary>
        readonly ISetSpeakerTuningsViewModel _setSpeakerTunings;

        ISignalGeneratorViewModel _signalGenerator;

        /// <summary>
        /// Both collections come from outside, so the associations added in Initialize go into
        /// instances that any other holder of the same references can read.
        /// </summary>
        IModeToScreenAssociationCollection _modeToScreen;
        IModeToFilterAssociationCollection _modeToFilter;

        IMatchDevicesToolboxViewModel _matchDevicesToolbox;
        IEQTuningPanelViewModel _eqTuningPanelViewModel;
        IGroupArrayTaperingViewModel _groupArrayTaperingViewModel;
        IGroupingToolboxViewModel _groupingToolBox;
        IPMVenueViewModel _pmVenueViewModel;
        IOnlineDevicesToolboxViewModel _onlineDevicesToolboxViewModel;
        IMeasurementControlPanelViewModel _msrmtControlPanelVM;
        IMeasurementDisplayViewModel _msrmtDisplayVM;

        #endregion

        #region Constructors

        public PMModeTransitionManager(IExplorer explorer, IAddArrayTemplatesViewModel addArrayTemplates, IPMProducts addSpeakers, ISetSpeakerTuningsViewModel setSpeakerTunings,
                                  ISignalGeneratorViewModel signalGenerator, IModeToScreenAssociationCollection modeToScreen, IModeToFilterAssociationCollection modeToFilter,
                                  IMatchDevicesToolboxViewModel matchDevicesToolbox,
                                  IEQTuningPanelViewModel eqTuningPanelViewModel, IGroupArrayTaperingViewModel groupArrayTaperingViewModel,
                                  IPMVenueViewModel pmVenueViewModel, IGroupingToolboxViewModel groupToolBox,
                                  IAddAmplifiers addAmplifiers, IOnlineDevicesToolboxViewModel onlineDevicesToolboxViewModel,
                                  IMeasurementControlPanelViewModel msrmtControlPanelVM, IMeasurementDisplayViewModel msrmtDisplayVM)
        {
            // The guard check runs before any field is assigned, and it receives the class name
            // followed by the injected dependencies.
            GuardClause.Confirm("PMModeTransitionManager", explorer, addArrayTemplates, addSpeakers, setSpeakerTunings, signalGenerator, modeToScreen, modeToFilter,
                                matchDevicesToolbox, eqTuningPanelViewModel, pmVenueViewModel, groupToolBox, addAmplifiers,
                                onlineDevicesToolboxViewModel, msrmtControlPanelVM, msrmtDisplayVM);

            _explorer = explorer;
            _addArrayTemplates = addArrayTemplates;
            _addSpeakers = addSpeakers;
            _setSpeakerTunings = setSpeakerTunings;
            _signalGenerator = signalGenerator;
            _modeToScreen = modeToScreen;
            _modeToFilter = modeToFilter;

            _matchDevicesToolbox = matchDevicesToolbox;
            _eqTuningPanelViewModel = eqTuningPanelViewModel;
            _groupArrayTaperingViewModel = groupArrayTaperingViewModel;
            _groupingToolBox = groupToolBox;
            _pmVenueViewModel = pmVenueViewModel;
            _addAmplifiers = addAmplifiers;
            _onlineDevicesToolboxViewModel = onlineDevicesToolboxViewModel;
            _msrmtControlPanelVM = msrmtControlPanelVM;
            _msrmtDisplayVM = msrmtDisplayVM;
        }

        #endregion
        /// <summary>
        /// seups all the mode views
        /// </summary>
        public void Initialize()
        {
            //associate modes with screens
            _modeToScreen.AddAssociation(PMOfflineDesign.None, _addArrayTemplates);
            // Like None above, ChangingArrayType and UpdatingDesign each map to a single view
            // model: the product list held in _addSpeakers and the amplifiers view model.
            _modeToScreen.AddAssociation(PMOfflineDesign.ChangingArrayType, _addSpeakers);
            _modeToScreen.AddAssociation(PMOfflineDesign.UpdatingDesign, _addAmplifiers);

            // MatchingDevices is registered twice, first with the online devices toolbox and then
            // with the match devices toolbox, in that order.
            _modeToScreen.AddAssociation(PMOnlineControl.MatchingDevices, _onlineDevicesToolboxViewModel);
            _modeToScreen.AddAssociation(PMOnlineControl.MatchingDevices, _matchDevicesToolbox);

            // These two registrations use PMModeFunctions keys rather than the PMOnlineControl or
            // PMOfflineDesign keys used elsewhere.
            _modeToScreen.AddAssociation(PMModeFunctions.TuneFilters, _eqTuningPanelViewModel);
            _modeToScreen.AddAssociation(PMModeFunctions.GroupTaper, _groupArrayTaperingViewModel);

            // The grouping toolbox is the same instance for Grouping, IDFlash, GroupNames and
            // Ungroup, the workflow step below and the three measurement-show modes, so it is
            // registered under eight keys.
            _modeToScreen.AddAssociation(PMOnlineControl.Grouping, _groupingToolBox);
            _modeToScreen.AddAssociation(PMOnlineControl.IDFlash, _groupingToolBox);
            _modeToScreen.AddAssociation(PMOnlineControl.GroupNames, _groupingToolBox);
            _modeToScreen.AddAssociation(PMOnlineControl.Ungroup, _groupingToolBox);

            _modeToScreen.AddAssociation(PMMainWorkflow.GroupingStep, _groupingToolBox);
            // Unlike the other registrations, this call goes to the filter collection. It pairs
            // the Settings mode function with the OnlineExplorer filter and passes true as a third
            // argument.
            _modeToFilter.AddAssociation(PMModeFunctions.Settings, ExplorerFilter.OnlineExplorer, true);


            // Response, Amplitude and Overlay each receive the same three view models in the same
            // order: grouping toolbox, EQ tuning panel and measurement control panel. That makes
            // nine calls for the three modes.
            _modeToScreen.AddAssociation(PMMeasurementShow.Response, _groupingToolBox);
            _modeToScreen.AddAssociation(PMMeasurementShow.Response, _eqTuningPanelViewModel);
            _modeToScreen.AddAssociation(PMMeasurementShow.Response, _msrmtControlPanelVM);
            _modeToScreen.AddAssociation(PMMeasurementShow.Amplitude, _groupingToolBox);
            _modeToScreen.AddAssociation(PMMeasurementShow.Amplitude, _eqTuningPanelViewModel);
            _modeToScreen.AddAssociation(PMMeasurementShow.Amplitude, _msrmtControlPanelVM);
            _modeToScreen.AddAssociation(PMMeasurementShow.Overlay, _groupingToolBox);
            _modeToScreen.AddAssociation(PMMeasurementShow.Overlay, _eqTuningPanelViewModel);
            _modeToScreen.AddAssociation(PMMeasurementShow.Overlay, _msrmtControlPanelVM);

        }
    }
}
